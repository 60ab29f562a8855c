/*
 * Implements the DisplayText CHOICE among four string types, keyed by the tag number of the chosen
 * alternative. During decoding, SetType records the tag number and CreateExpectedAsnObject creates
 * the object for it. SetValueAndType is the write path: it checks that the supplied object suits
 * the requested type before storing both.
 */
using System;
using BelmeTo.Exceptions;

namespace BelmeTo.X509
{
    /// <summary>
    /// <pre>
    /// DisplayText ::= CHOICE {
    /// ia5String        IA5String,
    /// visibleString    VisibleString,
    /// bmpString        BMPString,
    /// utf8String       UTF8String }
    /// </pre>
    /// </summary>
    public class DisplayText : AsnChoice
    {
        public DisplayText()
        {
        }

        protected override void SetType(AsnTag tmp)
        {
            type = tmp.TagNumber;
        }

        protected override AsnType CreateExpectedAsnObject(AsnTag tmp)
        {
            // The raw tag number is cast straight to DisplayTextType, so only tags whose numbers
            // equal a DisplayTextType value reach a case.
            DisplayTextType dt = (DisplayTextType)tmp.TagNumber;
            switch (dt)
            {
                case DisplayTextType.IA5String:
                    {
                        return new AsnIA5String();
                    }
                case DisplayTextType.VisibleString:
                    {
                        // A VisibleString is not parsed into a string class; it is kept as an open
                        // type holding its raw bytes.
                        return new AsnOpenType();
                    }
                case DisplayTextType.BmpString:
                    {
                        return new AsnBmpString();
                    }
                case DisplayTextType.Utf8String:
                    {
                        return new AsnUtf8String();
                    }
                default:
                    // Any other tag stops decoding with AsnUnmatchException.
                    throw new AsnUnmatchException("generalname: beklenmedik etiket");
            }
        }

        public DisplayTextType Type
        {
            get
            {
                return (DisplayTextType)type;
            }
        }

        public override void SetValueAndType(AsnType asnValue, int type)
        {
            // Each type code accepts only its matching class, and VisibleString takes an
            // AsnOpenType. A mismatch throws a general Exception and leaves the current value
            // untouched.
            switch ((DisplayTextType)type)
            {
                case DisplayTextType.IA5String:
                    {
                        if (!(asnValue is AsnIA5String))
                            throw new Exception("tip deger uyumsuzlugu");
                        break;
                    }
                case DisplayTextType.VisibleString:
                    {
                        if (!(asnValue is AsnOpenType))
                            throw new Exception("tip deger uyumsuzlugu");
                        break;
                    }
                case DisplayTextType.BmpString:
                    {
                        if (!(asnValue is AsnBmpString))
                            throw new Exception("tip deger uyumsuzlugu");
                        break;
                    }
                case DisplayTextType.Utf8String:
                    {
                        if (!(asnValue is AsnUtf8String))
                            throw new Exception("tip deger uyumsuzlugu");
                        break;
                    }
                default:
                    // An unknown type code throws before anything is stored.
                    throw new AsnUnmatchException("generalname: beklenmedik etiket");
            }
            value = asnValue;
            this.type = type;
        }
    }
}
