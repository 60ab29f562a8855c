using System;
using BelmeTo.X509;

namespace BelmeTo.CMS
{
    /// <summary>
    /// <pre>
    /// RevocationInfoChoice ::= CHOICE {
    ///   crl CertificateList,
    ///   other [1] IMPLICIT OtherRevocationInfoFormat }
    /// </pre>
    /// Type -1 is the untagged CRL; other (type 1) is held raw.
    /// </summary>
    public class RevocationInfoChoice : AsnChoice
    {
        protected override void SetType(AsnTag tmp)
        {
            // An untagged CRL maps to -1, so it cannot clash with a context tag number.
            type = (tmp.Class == AsnClass.Context_Specific) ? tmp.TagNumber : -1;
        }

        protected override AsnType CreateExpectedAsnObject(AsnTag tmp)
        {
            // A universal SEQUENCE is a CertificateList, and [1] is kept raw as a constructed open
            // type. Any other tag gives null.
            if (tmp.Class == AsnClass.Universal && tmp.TagNumber == (int)UniversalTag.Sequence)
                return new CertificateList();
            if (tmp.Class == AsnClass.Context_Specific && tmp.TagNumber == 1)
            {
                AsnOpenType other = new AsnOpenType();
                other.SetImplicitTagged(AsnClass.Context_Specific, AsnStructure.Constructed, 1);
                return other;
            }
            return null;
        }

        public override void SetValueAndType(AsnType asnValue, int type)
        {
            // Values of type 1 receive their [1] tag here, so callers pass them untagged.
            if (type == -1)
            {
                if (!(asnValue is CertificateList))
                    throw new Exception("beklenmedik tip");
            }
            else if (type == 1)
                asnValue.SetImplicitTagged(AsnClass.Context_Specific, 1);
            else
                throw new Exception("beklenmedik tip");
            value = asnValue;
            this.type = type;
        }
    }
}
