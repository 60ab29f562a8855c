/*
 * Builds the subject key identifier extension from a digest of the subject public key bits
 * captured at construction. GetEncoded computes the digest on the shared CommonDevice when one
 * exists, and otherwise falls back to the .NET digestor.
 */
using BelmeTo.X509;
using Welvirex.CryptoHW;
using Welvirex.CryptoHW.Digestion;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class SubjectKeyIdentifierBuilder : ExtensionBuilder
    {
        private byte[] data;
        
        public SubjectKeyIdentifierBuilder(bool isCritical, SubjectPublicKeyInfo spki)
        {
            this.IsCritical = isCritical;
            // Only the key bits are kept, without the algorithm identifier, so the identifier
            // depends on the key alone.
            this.data = spki.SubjectPublicKey.OctetString;
        }

        protected override string Oid
        {
            get { return "2.5.29.14"; }
        }
        protected override byte[] GetEncoded()
        {
            SubjectKeyIdentifier v = new SubjectKeyIdentifier();
            // The device is checked each time GetEncoded runs, not once at construction.
            if (CommonDevice.Instance == null)
            {
                v.Octet = new ZalneRio.DotNetSha1Digestor().Digest(this.data);
            }
            else
            {
                v.Octet = new Sha1Digestor(CommonDevice.Instance).Digest(this.data);
            }
            return v.Encode();
        }
    }
}
