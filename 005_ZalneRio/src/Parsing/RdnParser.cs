using System.Collections.Generic;
using BelmeTo;

namespace ZalneRio.Parsing
{
    /// <summary>
    /// rdn - extension kitaplığı ile uyumlu çalışıyor.
    /// </summary>
    public class RdnParser
    {
        public RdnParser(RelativeDistinguishedName rdn)
        {
            this.rdn = rdn;
        }

        private RelativeDistinguishedName rdn;

        /// <summary>
        /// shortname (CN,L,ST,SERIALNUMBER,O,T,OU,C,STREET,DC,UID) haline çevrilmiş oid ile return değerini getirir.
        /// aranılan oid değeri yoksa null döner.
        /// </summary>
        /// <param name="oid"></param>
        /// <returns></returns>
        public string GetString(string oid)
        {
            // Returns the first matching attribute only; a multi-valued RDN with the same type
            // twice yields just the first value.
            for (int i = 0; i < rdn.Count; i++)
            {
                // The cast assumes every AttributeType is an AsnOid; any other type throws an
                // InvalidCastException.
                if (((AsnOid)rdn[i].AttributeType).Value == oid)
                {
                    // The value is re-encoded and parsed again so that the string parser can
                    // handle every ASN.1 string type the same way.
                    AsnStringParser ustr = new AsnStringParser(rdn[i].AttributeValue.Encode());
                    return ustr.GetValue();
                }
            }

            // Null means the oid is absent; callers must tell this apart from an empty string
            // value.
            return null;
        }

        /// <summary>
        /// List string olarak oids içindeki tüm String tipindeki tüm bilgileri getirir.
        /// </summary>
        /// <returns></returns>
        public string[] GetString()
        {
            // Values come back in RDN order, with no oid attached, so the caller cannot map a
            // value back to its type.
            List<string> result = new List<string>();
            for (int i = 0; i < rdn.Count; i++)
            {
                AsnStringParser ustr = new AsnStringParser(rdn[i].AttributeValue.Encode());
                result.Add(ustr.GetValue());
            }

            return result.ToArray();
        }

        /// <summary>
        /// OID değeri short_nameye dönüştürülür.
        /// CN,L,ST,SERIALNUMBER,O,T,OU,C,STREET,DC,UID
        /// </summary>
        /// <param name="oid"></param>
        /// <returns></returns>
        public static string GetShortDNString(string oid)
        {
            switch (oid)
            {
                case "2.5.4.3":
                    //common name
                    return "CN";
                case "2.5.4.7":
                    //locality name
                    return "L";
                case "2.5.4.8":
                    //state or province name
                    return "ST";
                case "2.5.4.5":
                    //serial number 
                    return "SERIALNUMBER";
                case "2.5.4.10":
                    //organization name
                    return "O";
                case "2.5.4.12":
                    //title
                    return "T";
                case "2.5.4.11":
                    //organizational unit name
                    return "OU";
                case "2.5.4.6":
                    //country's two letter code
                    return "C";
                case "2.5.4.9":
                    //street
                    return "STREET";
                case "0.9.2342.19200300.100.1.25":
                    //domain component
                    return "DC";
                case "0.9.2342.19200300.100.1.1":
                    //user id
                    return "UID";
                // An unknown oid gives an empty string, not null, so callers checking only for
                // null will treat it as a known short name.
                default:
                    return string.Empty;
            }
        }
    }
}
