/*
 * Base for the extension builders. Each subclass supplies its OID and encoded value. ToExtension
 * puts them together with the criticality flag into an X.509 Extension.
 */
using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public abstract class ExtensionBuilder
    {
        protected abstract string Oid { get; }
        

        protected abstract byte[] GetEncoded();


        public bool IsCritical { get; set; }


        public BelmeTo.X509.Extension ToExtension()
        {
            // GetEncoded is called anew on each ToExtension call, so later changes to a builder's
            // lists show up in the next extension built.
            return new BelmeTo.X509.Extension()
            {
                Critical = { Value = IsCritical },
                ExtId = { Value = Oid },
                ExtnValue = { Octet = GetEncoded() }
            };
        }
    }
}
