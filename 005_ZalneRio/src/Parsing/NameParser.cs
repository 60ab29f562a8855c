/*
 * Queries an X.509 Name by walking its RDNs in order and handing each one to RdnParser, either for
 * one attribute OID or for every attribute value.
 */
using BelmeTo;
using System;
using System.Collections.Generic;

namespace ZalneRio.Parsing
{
    public class NameParser
    {
        Name name;
        public NameParser(Name name)
        {
            this.name = name;
        }

        public string[] GetString(string oid)
        {
            List<string> s = new List<string>();

            foreach (var rdn in name)
            {
                RdnParser parser = new RdnParser(rdn);
                string str = parser.GetString(oid);
                // An RDN without the requested attribute gives null or an empty string and is
                // dropped, so the array holds only real matches.
                if (!String.IsNullOrEmpty(str))
                    s.Add(str);
            }
            return s.ToArray();
        }

        public string[] GetString()
        {
            List<string> s = new List<string>();

            foreach (var rdn in name)
            {
                RdnParser parser = new RdnParser(rdn);
                s.AddRange(parser.GetString());
            }
            return s.ToArray();
        }

        public string GetNameValue(NameType type)
        {
            string oid = String.Format("{0}.{1}", "2.5.4", (int)type);
            string[] str = GetString(oid);

            if (str == null || str.Length == 0)
                return null;
            return str[0];
        }
    }
}
