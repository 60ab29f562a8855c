/*
 * Implements a currency code CHOICE that is either alphabetic, read as a PrintableString, or
 * numeric, read as an INTEGER. Their universal tag numbers 19 and 2 map to type codes 0 and 1.
 */
using System;
using BelmeTo.Exceptions;

namespace BelmeTo.X509
{
    public class Iso4217CurrencyCode : AsnChoice
    {
        protected override void SetType(AsnTag tmp)
        {
            // Any other tag leaves type as it was.
            if (tmp.TagNumber == 19) // printable string
                type = 0;
            if (tmp.TagNumber == 2) // integer
                type = 1;
        }

        public Iso4217CurrencyCodeType Type
        {
            get
            {
                return (Iso4217CurrencyCodeType)type;
            }
        }

        protected override AsnType CreateExpectedAsnObject(AsnTag tmp)
        {
            if (tmp.TagNumber == 19) // printable string
                return new AsnPrintableString();
            if (tmp.TagNumber == 2) // integer
                return new AsnInteger();
            // Any other tag yields null instead of an exception.
            return null;
        }

        public override void SetValueAndType(AsnType asnValue, int type)
        {
            // Only the two known types are checked against their classes; e.g. numeric requires an
            // AsnInteger, or a general Exception is thrown.
            switch ((Iso4217CurrencyCodeType)type)
            {
                case Iso4217CurrencyCodeType.alphabetic:
                    {
                        if (!(asnValue is AsnPrintableString))
                            throw new Exception("beklenmedik tip");
                        break;
                    }
                case Iso4217CurrencyCodeType.numeric:
                    {
                        if (!(asnValue is AsnInteger))
                            throw new Exception("beklenmedik tip");
                        break;
                    }
            }
            value = asnValue;
            this.type = type;
        }


    }
}
