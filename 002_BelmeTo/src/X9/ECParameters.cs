using System;
using BelmeTo.X9;
using BelmeTo.Exceptions;

namespace BelmeTo.X9
{
    /// <summary>
    /// <code>
    /// ECParameters ::= CHOICE {
    ///      namedCurve         OBJECT IDENTIFIER
    ///      -- implicitCurve   NULL
    ///      -- specifiedCurve  SpecifiedECDomain -- excluded
    ///    } -- of course, implicitCurve and specifiedCurve are to be used
    ///      -- to indicate ECPVKs for "other" curves; all of which are
    ///      -- explicitly excluded from this version of this standard
    /// </code>
    /// </summary>
    public class ECParameters : AsnChoice
    {
        public ECParametersType Type
        {
            get
            {
                return (ECParametersType)type;
            }
        }
        /// <summary>
        /// The tag number is stored as the type, so the enum values must equal the tag numbers.
        /// </summary>
        protected override void SetType(AsnTag tmp)
        {
            type = tmp.TagNumber;
        }
        /// <summary>
        /// An unknown tag throws AsnUninitializedException rather than an unmatch error.
        /// </summary>
        protected override AsnType CreateExpectedAsnObject(AsnTag tmp)
        {
            ECParametersType tp = (ECParametersType)tmp.TagNumber;
            switch (tp)
            {
                case ECParametersType.NamedCurve:
                    {
                        return new AsnOid();
                    }
                case ECParametersType.SpecifiedCurve:
                    {
                        return new SpecifiedCurve();
                    }
                case ECParametersType.ImplicitCurve:
                    {
                        return new AsnNull();
                    }
                default:
                    throw new AsnUninitializedException();
            }
        }

        /// <summary>
        /// The value's own tag number must equal the type, so the value must carry its tag before
        /// this call.
        /// </summary>
        public override void SetValueAndType(AsnType asnValue, int type)
        {
            if (asnValue.Tag.TagNumber != type)
                throw new Exception("tip deger uyumsuzlugu");
            this.type = type;
            value = asnValue;
        }
    }
}
