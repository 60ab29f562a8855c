/*
 * DER sequence of the user number, salt, iteration count, IV and encrypted hash, encoded in the
 * order the constructor adds them. ZDHazirlayici hex-encodes it into the Identity header.
 */
using BelmeTo;

namespace CalvoTec.TimeStamping.KamusmV2
{
    public class ESYAReqExt : AsnSequence
    {
        public ESYAReqExt(int userName, byte[] salt, int iterationCount, byte[] iv, byte[] encryptedMessageImprint)
        {
            members.Add(new AsnInteger(userName));
            members.Add(new AsnOctetString(salt));
            members.Add(new AsnInteger(iterationCount));
            members.Add(new AsnOctetString(iv));
            members.Add(new AsnOctetString(encryptedMessageImprint));
        }
    }
}
