/*
 * Turns a DER-encoded ASN.1 string of one of four universal types into a .NET string, or wraps an
 * AsnString that is already decoded; GetValue then reads the wrapped value.
 */
using BelmeTo;
using System;

namespace ZalneRio.Parsing
{
    public class AsnStringParser
    {
        AsnString str;

        public AsnStringParser(AsnString str)
        {
            this.str = str;
        }

        public AsnStringParser(byte[] data)
        {
            // The data is decoded twice: first as an open type only to read its tag, then again by
            // the concrete string class chosen from that tag.
            AsnOpenType cc = new AsnOpenType();
            cc.Decode(data);
            int tag = cc.Tag.TagNumber;
            switch (tag)
            {
                case (int)Asn1.UniversalTag.BMPString:
                    str = new AsnBmpString();
                    break;
                case (int)Asn1.UniversalTag.IA5String:
                    str = new AsnIA5String();
                    break;
                case (int)Asn1.UniversalTag.UTF8String:
                    str = new AsnUtf8String();
                    break;
                case (int)Asn1.UniversalTag.PrintableString:
                    str = new AsnPrintableString();
                    break;
                default:
                    throw new Exception("Bilinmeyen tip");
            }
            str.Decode(data);
        }

        public string GetValue()
        {
            return str.Value;
        }
    }
}
