/*
 * Implements the DistributionPointName CHOICE between a full GeneralNames list and a name relative
 * to the CRL issuer. The chosen alternative is identified by its context tag number. Both the
 * decode path and SetValueAndType give the held object an implicit context-specific tag equal to
 * the type code.
 */
using System;
using BelmeTo.Exceptions;

namespace BelmeTo.X509
{
    /// <summary>
    /// <pre>
    /// DistributionPointName ::= CHOICE {
    /// fullName                [0]     GeneralNames,
    /// nameRelativeToCRLIssuer [1]     RelativeDistinguishedName }
    /// </pre>
    /// </summary>
    /// 
    public class DistributionPointName : AsnChoice
    {
        public DistributionPointNameType Type
        {
            get
            {
                return (DistributionPointNameType)type;
            }
        }

        protected override void SetType(AsnTag tmp)
        {
            type = tmp.TagNumber;
        }

        protected override AsnType CreateExpectedAsnObject(AsnTag tmp)
        {
            DistributionPointNameType dpt = (DistributionPointNameType)tmp.TagNumber;
            switch (dpt)
            {
                case DistributionPointNameType.GeneralNames:
                    {
                        // The new object is stored in value as well as returned, so the choice
                        // already holds it before decoding fills it.
                        value = new GeneralNames();
                        break;
                    }
                case DistributionPointNameType.RelativeDistinguishedName:
                    {
                        value = new RelativeDistinguishedName();
                        break;
                    }
                default:
                    // An unknown tag returns null and leaves value unchanged.
                    return null;
            }
            // The type code is reused as the implicit tag: a tag number n yields an object tagged
            // [n], so that object's own decode matches the same context tag.
            value.SetImplicitTagged(AsnClass.Context_Specific, (int)dpt);
            return value;
        }

        public override void SetValueAndType(AsnType asnValue, int type)
        {
            switch ((DistributionPointNameType)type)
            {
                case DistributionPointNameType.GeneralNames:
                    {
                        if (!(asnValue is GeneralNames))
                            throw new Exception("tip deger uyumsuzlugu");
                        break;
                    }
                case DistributionPointNameType.RelativeDistinguishedName:
                    {
                        if (!(asnValue is RelativeDistinguishedName))
                            throw new Exception("tip deger uyumsuzlugu");
                        break;
                    }
                default:
                    throw new Exception("beklenmedik tip");
            }
            value = asnValue;
            // The caller's object is re-tagged in place, with the type code as its context tag.
            value.SetImplicitTagged(AsnClass.Context_Specific, type);
            this.type = type;
        }
    }
}
