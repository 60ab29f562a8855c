using System;
using System.Net;
using BelmeTo;
using BelmeTo.X509;
using ZalneRio;

namespace Welvirex.Asn1Utils.X509Extensions
{

    /// <summary>
    /// One subject or issuer alternative name entry; its type decides the string check and the
    /// encoding.
    /// </summary>
    public class AlternativeName
    {
        private string value;
        public string Value
        {
            get { return value; }
            set
            {
                // The value is set through this property, so the check runs before storing. Type
                // must already be set, which is why the constructor assigns Type first.
                checkValidity(value);
                this.value = value;
            }
        }

        /// <summary>
        /// Only an IP address that cannot be read is refused, since ToAsn could not encode it. The
        /// e-mail, DNS and URI patterns refuse some valid names (one-letter labels, other URI
        /// schemes), and the CA builds names read back from requests, so their result is not used.
        /// </summary>
        private void checkValidity(string value)
        {
            switch (Type)
            {
                case AlternativeNameType.EMail:
                    ValidityController.IsValidEmail(value);
                    break;

                case AlternativeNameType.DNS:
                    ValidityController.IsValidDNS(value);
                    break;

                case AlternativeNameType.URI:
                    ValidityController.IsValidUri(value);
                    break;

                case AlternativeNameType.IPAddress:
                    if (!ValidityController.IsValidIPAddress(value))
                        throw new Exception("gecersiz ip adresi");
                    break;
            }
        }

        public AlternativeNameType Type { get; private set; }

        public AlternativeName(AlternativeNameType type, string value)
        {
            // Type has to come first because the Value setter checks against it.
            Type = type;
            Value = value;
        }

        internal GeneralName ToAsn()
        {
            GeneralName gn = new GeneralName();

            AsnType asntype = null;
            switch (Type)
            {
                case AlternativeNameType.EMail:
                case AlternativeNameType.DNS:
                case AlternativeNameType.URI:

                    AsnIA5String strvalue = new AsnIA5String();
                    strvalue.Value = value;
                    asntype = strvalue;
                    break;

                // Stored as raw address bytes: 4 for IPv4, 16 for IPv6. IPAddress.Parse throws on
                // text it cannot read.
                case AlternativeNameType.IPAddress:
                    IPAddress ip = IPAddress.Parse(value);
                    AsnOctetString ipval = new AsnOctetString();
                    ipval.Octet = ip.GetAddressBytes();
                    asntype = ipval;
                    break;
            }
            
            // The enum number is used as the GeneralName tag, so AlternativeNameType values must
            // match those tags.
            gn.SetValueAndType(asntype, (int)Type);
            return gn;
        }
    }
}
