/*
 * Extracts address strings from an authority information access extension. It filters the access
 * descriptions on their access-method OID and flattens each matching access location through
 * GeneralNameParser. Each property walks the whole sequence again on every get and returns a new
 * array, which is empty when nothing matches.
 */
using BelmeTo.X509;
using System.Collections.Generic;

namespace ZalneRio.Parsing
{
    public class AuthorityInfoAccessParser
    {
        AuthorityInfoAccessSyntax authorityInfoAccessSyntax;

        public AuthorityInfoAccessParser(AuthorityInfoAccessSyntax authorityInfoAccessSyntax)
        {
            this.authorityInfoAccessSyntax = authorityInfoAccessSyntax;
        }

        public string[] AuthorityInfoAccessAddresses
        {
            get
            {
                List<string> result = new List<string>();
                foreach (var accessDesc in authorityInfoAccessSyntax)
                {
                    // 1.3.6.1.5.5.7.48.1 is the id-ad-ocsp access method. A URI location adds one
                    // string, while a directory-name location adds one string per name attribute.
                    if (accessDesc.AccessMethod.Value.Equals("1.3.6.1.5.5.7.48.1"))
                    {
                        GeneralNameParser gnp = new GeneralNameParser(accessDesc.AccessLocation);
                        var str = gnp.GetValues();
                        result.AddRange(str);
                    }
                }
                return result.ToArray();
            }
        }

        public string[] AuthorityInfoCAIssuerAddresses
        {
            get
            {
                List<string> result = new List<string>();
                foreach (var accessDesc in authorityInfoAccessSyntax)
                {
                    // 1.3.6.1.5.5.7.48.2 is id-ad-caIssuers, so this property lists the locations
                    // where issuer certificates can be fetched.
                    if (accessDesc.AccessMethod.Value.Equals("1.3.6.1.5.5.7.48.2"))
                    {
                        GeneralNameParser gnp = new GeneralNameParser(accessDesc.AccessLocation);
                        var str = gnp.GetValues();
                        result.AddRange(str);
                    }
                }
                return result.ToArray();
            }
        }

        public string[] AuthorityInfoOCSPAddresses
        {
            get
            {
                List<string> result = new List<string>();
                foreach (var accessDesc in authorityInfoAccessSyntax)
                {
                    // Filters on id-ad-ocsp and returns the OCSP responder locations in the order
                    // they appear in the extension.
                    if (accessDesc.AccessMethod.Value.Equals("1.3.6.1.5.5.7.48.1"))
                    {
                        GeneralNameParser gnp = new GeneralNameParser(accessDesc.AccessLocation);
                        var str = gnp.GetValues();
                        result.AddRange(str);
                    }
                }
                return result.ToArray();
            }
        }
    }
}
