using System;
using System.Collections.Generic;
using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class ExtendedKeyUsageBuilder : ExtensionBuilder
    {
        protected override string Oid
        {
            get { return "2.5.29.37"; }
        }

        public ExtendedKeyUsageBuilder(bool isCritical)
        {
            IsCritical = isCritical;

            KeyUsages = new List<ExtendedKeyUsage>();
        }

        public List<ExtendedKeyUsage> KeyUsages { get; private set; }


        /// <summary>
        /// This is the reverse of the mapping in GetEncoded, covering the same seven OIDs. For
        /// example, "1.3.6.1.5.5.7.3.1" returns serverAuth.
        /// </summary>
        public static ExtendedKeyUsage ToEnum(String oid)
        {
            switch (oid)
            {
                case "1.3.6.1.5.5.7.3.2":
                    return ExtendedKeyUsage.clientAuth;

                case "1.3.6.1.5.5.7.3.1":
                    return ExtendedKeyUsage.serverAuth;

                case "2.5.29.37.0":
                    return ExtendedKeyUsage.anyExtendedKeyUsage;

                case "1.3.6.1.5.5.7.3.3":
                    return ExtendedKeyUsage.codeSigning;

                case "1.3.6.1.5.5.7.3.4":
                    return ExtendedKeyUsage.emailProtection;

                case "1.3.6.1.5.5.7.3.8":
                    return ExtendedKeyUsage.timeStamping;

                case "1.3.6.1.5.5.7.3.9":
                    return ExtendedKeyUsage.OCSPSigning;

                default:
                    throw new Exception("Beklenmedik Tip");
            }
        }

        protected override byte[] GetEncoded()
        {
            ExtKeyUsageSyntax exOids = new ExtKeyUsageSyntax();
            // Each list entry becomes its own KeyPurposeId, so a value listed twice is encoded
            // twice.
            foreach (var kul in KeyUsages)
            {
                KeyPurposeId eoid = new KeyPurposeId();
                switch (kul)
                {
                    case ExtendedKeyUsage.anyExtendedKeyUsage:
                        // 2.5.29.37.0 is the anyExtendedKeyUsage purpose.
                        eoid.Value = "2.5.29.37.0";
                        break;

                    case ExtendedKeyUsage.serverAuth:
                        eoid.Value = "1.3.6.1.5.5.7.3.1";
                        break;

                    case ExtendedKeyUsage.clientAuth:
                        eoid.Value = "1.3.6.1.5.5.7.3.2";
                        break;

                    case ExtendedKeyUsage.codeSigning:
                        eoid.Value = "1.3.6.1.5.5.7.3.3";
                        break;

                    case ExtendedKeyUsage.emailProtection:
                        eoid.Value = "1.3.6.1.5.5.7.3.4";
                        break;

                    case ExtendedKeyUsage.timeStamping:
                        eoid.Value = "1.3.6.1.5.5.7.3.8";
                        break;

                    case ExtendedKeyUsage.OCSPSigning:
                        eoid.Value = "1.3.6.1.5.5.7.3.9";
                        break;
                }
                exOids.Add(eoid);
            }

            return exOids.Encode();
        }
    }
}
