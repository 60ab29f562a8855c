using System;
using BelmeTo.X509;

namespace BelmeTo.CMS
{
    /// <summary>
    /// <pre>
    /// CertificateChoices ::= CHOICE {
    ///   certificate Certificate,
    ///   extendedCertificate [0] IMPLICIT ExtendedCertificate,
    ///   v1AttrCert [1] IMPLICIT AttributeCertificateV1,
    ///   v2AttrCert [2] IMPLICIT AttributeCertificateV2,
    ///   other [3] IMPLICIT OtherCertificateFormat }
    /// </pre>
    /// Type -1 is the untagged certificate; the tagged alternatives keep their tag number as type
    /// and are held raw.
    /// </summary>
    public class CertificateChoices : AsnChoice
    {
        protected override void SetType(AsnTag tmp)
        {
            type = (tmp.Class == AsnClass.Context_Specific) ? tmp.TagNumber : -1;
        }

        protected override AsnType CreateExpectedAsnObject(AsnTag tmp)
        {
            if (tmp.Class == AsnClass.Universal && tmp.TagNumber == (int)UniversalTag.Sequence)
                return new Certificate();
            if (tmp.Class == AsnClass.Context_Specific && tmp.TagNumber <= 3)
            {
                AsnOpenType other = new AsnOpenType();
                other.SetImplicitTagged(AsnClass.Context_Specific, AsnStructure.Constructed, tmp.TagNumber);
                return other;
            }
            return null;
        }

        public override void SetValueAndType(AsnType asnValue, int type)
        {
            if (type == -1)
            {
                if (!(asnValue is Certificate))
                    throw new Exception("beklenmedik tip");
            }
            else if (type >= 0 && type <= 3)
                asnValue.SetImplicitTagged(AsnClass.Context_Specific, type);
            else
                throw new Exception("beklenmedik tip");
            value = asnValue;
            this.type = type;
        }
    }
}
