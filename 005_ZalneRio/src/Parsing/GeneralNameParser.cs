/*
 * Converts one X.509 GeneralName into zero or more strings according to its choice type, casting
 * the choice value to the ASN.1 type each alternative carries.
 */
using BelmeTo;
using BelmeTo.X509;
using System;
using System.Collections.Generic;

namespace ZalneRio.Parsing
{
    public class GeneralNameParser
    {
        GeneralName generalName;

        public GeneralNameParser(GeneralName generalName)
        {
            this.generalName = generalName;
        }


        public string[] GetValues()
        {
            List<string> s = new List<string>();
            GeneralNameType t = generalName.Type;
            switch (t)
            {
                // otherName gives an empty array.
                case GeneralNameType.otherName:
                    break;
                // rfc822Name and dNSName are both IA5 strings, so their text is returned as is.
                case GeneralNameType.rfc822Name:
                case GeneralNameType.dNSName:
                    AsnIA5String ia5 = (AsnIA5String)generalName.Value;
                    s.Add(ia5.Value);
                    break;
                case GeneralNameType.directoryName:
                    // A directory name yields one string per attribute value across all its RDNs,
                    // through NameParser.
                    NameParser name = new NameParser((Name)generalName.Value);
                    s.AddRange(name.GetString());
                    break;
                // ediPartyName, like otherName and any unknown type, adds nothing.
                case GeneralNameType.ediPartyName:
                    break;
                case GeneralNameType.uniformResourceIdentifier:
                    AsnIA5String ia51 = (AsnIA5String)generalName.Value;
                    s.Add(ia51.Value);
                    break;
                case GeneralNameType.iPAddress:
                    AsnOctetString octetString = (AsnOctetString)generalName.Value;
                    s.Add(Convert.ToBase64String(octetString.Octet));
                    break;
                case GeneralNameType.registeredID:
                    // registeredID returns the dotted OID text.
                    AsnOid oid = (AsnOid)generalName.Value;
                    s.Add(oid.Value);
                    break;
                default:
                    break;
            }
            return s.ToArray();
        }
    }
}
