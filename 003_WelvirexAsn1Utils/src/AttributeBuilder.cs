/*
 * Creates a single-valued X.509 Attribute from an OID and any ASN.1 value.
 */
using System;
using BelmeTo;

namespace Welvirex.Asn1Utils
{
    public class AttributeBuilder
    {
        /// <summary>
        /// Farkli tiplerdeki veriden tek degerli attribute nesnesi olusturur.
        /// </summary>
        public static BelmeTo.X509.Attribute Create(String oid, AsnType singleValue)
        {
            BelmeTo.X509.Attribute attr = new BelmeTo.X509.Attribute();
            attr.Type.Value = oid;

            AsnOpenType svalue = new AsnOpenType();
            // Encoding the value and decoding it into an open type lets one attribute carry a
            // value of any ASN.1 type.
            svalue.Decode(singleValue.Encode());

            attr.Values.Add(svalue);

            return attr;
        }
    }
}
