/*
 * Wraps one X.509 AttributeTypeAndValue built from an OID and a value. The OID picks the string
 * type that a plain string is encoded as.
 */
using System;
using BelmeTo;

namespace Welvirex.Asn1Utils
{
    public class AttrAndValue
    {
        private AttributeTypeAndValue attr;

        public AttrAndValue(String oid, AsnType value)
        {
            attr = new AttributeTypeAndValue();
            attr.AttributeType.Value = oid;
            // The value is encoded and then decoded into AttributeValue, so any AsnType can be
            // stored without knowing its concrete class.
            attr.AttributeValue.Decode(value.Encode());
        }


        /// <summary>
        /// Returns the wrapped instance itself, so changes made by the caller show through this
        /// object.
        /// </summary>
        public AttributeTypeAndValue ToAttributeAndTypeValue()
        {
            return attr;
        }


        public AttrAndValue(String oid, String value)
        {
            attr = new AttributeTypeAndValue();
            attr.AttributeType.Value = oid;

            switch (oid)
            {
                // These OIDs are encoded as UTF8String.
                case "2.5.4.3":
                case "2.5.4.4":
                case "2.5.4.7":
                case "2.5.4.9":
                case "2.5.4.12":
                case "2.5.4.13":
                case "2.5.4.10":
                case "2.5.4.11":
                    {
                        AsnUtf8String ai5Value = new AsnUtf8String();
                        ai5Value.Value = value;
                        attr.AttributeValue.Decode(ai5Value.Encode());
                        break;
                    }

                // These OIDs are encoded as PrintableString.
                case "2.5.4.5":
                case "2.5.4.6":
                    {
                        AsnPrintableString ai5Value = new AsnPrintableString();
                        ai5Value.Value = value;
                        attr.AttributeValue.Decode(ai5Value.Encode());
                        break;
                    }

            }
        }
    }
}
