/*
 * Assembles an X.509 Name one member at a time. Each AddMember call appends a new RDN that holds
 * exactly one attribute, so the order of calls is the order of RDNs in the encoding. DerEncode
 * encodes the current state. ToName hands back an independent copy.
 */
using System;
using BelmeTo;
using BelmeTo.X509;
using ZalneRio;

namespace Welvirex.Asn1Utils
{
    public class NameBuilder
    {
        private Name name;

        public NameBuilder()
        {
            name = new Name();
        }

        /// <summary>
        /// Picks the string subclass that carries each name type's own ASN.1 string encoding. A
        /// type not listed throws.
        /// </summary>
        private static AsnString getAsnType(NameType type)
        {
            AsnString str;
            switch (type)
            {

                case NameType.CommonName:
                    str = new CommonName();
                    break;

                case NameType.Surname:
                    str = new Surname();
                    break;

                case NameType.SerialNumber:
                    str = new SerialNumber();

                    break;

                case NameType.CountryName:
                    str = new CountryName();
                    break;

                case NameType.LocalityName:
                    str = new LocalityName();
                    break;

                case NameType.StateOrProvinceName:
                    str = new StateOrProvinceName();
                    break;

                case NameType.StreetAddress:
                    str = new StreetAddress();
                    break;

                case NameType.OrganizationName:
                    str = new OrganizationName();
                    break;

                case NameType.OrganizationalUnitName:
                    str = new OrganizationUnitName();
                    break;

                case NameType.Title:
                    str = new Title();
                    break;

                case NameType.Description:
                    str = new Description();
                    break;

                default:
                    throw new Exception("bilinmeyen attribute");
            }

            return str;
        }


        public Byte[] DerEncode()
        {
            return name.Encode();
        }


        public Name ToName()
        {
            Name ret = new Name();
            // The round trip through encoding gives a separate Name, so later AddMember calls do
            // not change a Name already returned.
            ret.Decode(name.Encode());
            return ret;
        }


        public void AddMember(NameType type, String value)
        {
            RelativeDistinguishedName rd = new RelativeDistinguishedName();
            AttributeTypeAndValue attr = new AttributeTypeAndValue();
            attr.AttributeType.Value = String.Format("{0}.{1}", "2.5.4", (int)type);

            AsnString stype = getAsnType(type);
            stype.Value = value;

            attr.AttributeValue = stype;
            rd.Add(attr);
            name.Add(rd);
        }


        /// <summary>
        /// Adds a prebuilt attribute, such as one from AttrAndValue, as its own single-attribute
        /// RDN.
        /// </summary>
        public void AddMember(AttrAndValue attr)
        {
            RelativeDistinguishedName rd = new RelativeDistinguishedName();

            rd.Add(attr.ToAttributeAndTypeValue());
            name.Add(rd);
        }
    }
}
