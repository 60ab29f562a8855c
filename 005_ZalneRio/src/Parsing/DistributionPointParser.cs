/*
 * Reads a CRL distribution point and turns its fullName form into plain strings by running each
 * GeneralName through GeneralNameParser; the wrapped DistributionPoint is set once, in the
 * constructor.
 */
using BelmeTo;
using BelmeTo.X509;
using System;
using System.Collections.Generic;

namespace ZalneRio.Parsing
{
    public class DistributionPointParser
    {
        DistributionPoint dp;
        public DistributionPointParser(DistributionPoint dp)
        {
            this.dp = dp;
        }

        public string[] DistributionPointName
        {
            get
            {
                DistributionPointNameType t = dp.DistributionPoint_.Type;
                switch (t)
                {
                    case DistributionPointNameType.fullName:
                        // For fullName the choice value is a GeneralNames sequence. Each name may
                        // add zero or more strings, so the array length need not match the name
                        // count, and the array is rebuilt on every get.
                        GeneralNames name = (GeneralNames)((AsnChoice)dp.DistributionPoint_).Value;
                        List<string> s = new List<string>();
                        foreach (var n in name)
                        {
                            GeneralNameParser p = new GeneralNameParser(n);
                            s.AddRange(p.GetValues());
                        }
                        return s.ToArray();
                    case DistributionPointNameType.nameRelativeToCRLIssuer:
                        RdnParser rp = new RdnParser((RelativeDistinguishedName)((AsnChoice)dp.DistributionPoint_).Value);

                        return null;

                }
                return null;
            }
        }

        public ReasonFlags Reasons
        {
            get { return null; }
        }

        public GeneralNames CrlIssuer
        {
            get { return null; }
        }
    }
}
