/*
 * Holds revocation values: CRLs as a sequence of CertificateList, OCSP responses as a sequence of
 * BasicOCSPResponse, and other values as OtherRevVals.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class RevocationValues : AsnSequence
    {
        private AsnSequenceOf<CertificateList> crlVals = new AsnSequenceOf<CertificateList>();
        public AsnSequenceOf<CertificateList> CrlVals
        {
            get { return crlVals; }
        }
        private AsnSequenceOf<BasicOCSPResponse> ocspVals = new AsnSequenceOf<BasicOCSPResponse>();
        public AsnSequenceOf<BasicOCSPResponse> OcspVals
        {
            get { return ocspVals; }
        }
        private OtherRevVals otherRevVals = new OtherRevVals();
        public OtherRevVals OtherRevVals
        {
            get { return otherRevVals; }
        }

        public RevocationValues()
            : base()
        {
            // All three members are optional, so an empty RevocationValues is a valid value.
            crlVals.SetAsOptional();
            ocspVals.SetAsOptional();
            otherRevVals.SetAsOptional();
            // Explicit context-specific tags [0], [1] and [2] keep the optional members apart; a
            // value holding only OCSP responses has just its [1]-tagged member.
            crlVals.SetExplicitTagged(AsnClass.Context_Specific, 0);
            ocspVals.SetExplicitTagged(AsnClass.Context_Specific, 1);
            otherRevVals.SetExplicitTagged(AsnClass.Context_Specific, 2);
            members.Add(crlVals);
            members.Add(ocspVals);
            members.Add(otherRevVals);
        }
    }
}
