using System;
using BelmeTo.X509;

namespace BelmeTo.CMS
{
    /// <summary>
    /// <pre>
    /// SignerIdentifier ::= CHOICE {
    ///   issuerAndSerialNumber IssuerAndSerialNumber,
    ///   subjectKeyIdentifier [0] SubjectKeyIdentifier }
    /// </pre>
    /// </summary>
    public class SignerIdentifier : AsnChoice
    {
        /// <summary>
        /// This casts the stored choice index back to the enum. It is only meaningful after a value
        /// has been set or decoded.
        /// </summary>
        public SignerIdentifierType Type
        {
            get { return (SignerIdentifierType)type; }
        }

        protected override void SetType(AsnTag tmp)
        {
            // Every context-specific tag counts as subjectKeyIdentifier here. Only [0] yields an
            // object in CreateExpectedAsnObject.
            type = (tmp.Class == AsnClass.Context_Specific)
                ? (int)SignerIdentifierType.subjectKeyIdentifier
                : (int)SignerIdentifierType.issuerAndSerialNumber;
        }

        /// <summary>
        /// A SEQUENCE is the issuer and serial; [0] is the key identifier; any other tag gives null.
        /// </summary>
        protected override AsnType CreateExpectedAsnObject(AsnTag tmp)
        {
            if (tmp.Class == AsnClass.Universal && tmp.TagNumber == (int)UniversalTag.Sequence)
                return new IssuerAndSerialNumber();
            if (tmp.Class == AsnClass.Context_Specific && tmp.TagNumber == 0)
            {
                SubjectKeyIdentifier ski = new SubjectKeyIdentifier();
                ski.SetImplicitTagged(AsnClass.Context_Specific, 0);
                return ski;
            }
            return null;
        }

        public override void SetValueAndType(AsnType asnValue, int type)
        {
            // The value must match the chosen alternative. A mismatched pair or an unknown type
            // throws before anything is stored.
            switch ((SignerIdentifierType)type)
            {
                case SignerIdentifierType.issuerAndSerialNumber:
                    if (!(asnValue is IssuerAndSerialNumber))
                        throw new Exception("beklenmedik tip");
                    break;
                case SignerIdentifierType.subjectKeyIdentifier:
                    if (!(asnValue is SubjectKeyIdentifier))
                        throw new Exception("beklenmedik tip");
                    // The [0] tag is applied here, so callers pass a plain SubjectKeyIdentifier.
                    asnValue.SetImplicitTagged(AsnClass.Context_Specific, 0);
                    break;
                default:
                    throw new Exception("beklenmedik tip");
            }
            value = asnValue;
            this.type = type;
        }
    }
}
