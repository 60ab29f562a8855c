using System.Collections.Generic;
using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class KeyUsageBuilder : ExtensionBuilder
    {
        protected override string Oid
        {
            get { return "2.5.29.15"; }
        }

        public List<KeyUsageFlags> KeyUsages { get; private set; }


        /// <summary>
        /// Private, so callers must choose criticality through the public constructor.
        /// </summary>
        private KeyUsageBuilder()
        {
            KeyUsages = new List<KeyUsageFlags>();
        }


        public KeyUsageBuilder(bool isCritical) : this()
        {
            IsCritical = isCritical;
        }

        protected override byte[] GetEncoded()
        {
            // An empty list encodes a value of zero. Repeated flags have no further effect,
            // because OR is idempotent.
            long flags = 0x00;
            foreach (var flag in KeyUsages)
            {
                int value = (int)flag;
                flags |= value;
            }

            BelmeTo.X509.KeyUsage keyusage = new BelmeTo.X509.KeyUsage();
            keyusage.ValueAsInteger = flags;
            return keyusage.Encode();
        }
    }
}
