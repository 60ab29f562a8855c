/*
 * Carries CompleteCertificateRefs as the attribute value. The refs are either decoded from bytes
 * at construction, where malformed input throws, or wrapped as given. Value encodes the structure
 * again on each read.
 */
using BelmeTo.ESF;

namespace ZalneRio
{
    internal class CompleteCertificateRefsAttr : Pkcs9Attribute
    {
        private CompleteCertificateRefs certRefs;

        public CompleteCertificateRefsAttr(byte[] certRefsData)
        {
            certRefs = new CompleteCertificateRefs();
            certRefs.Decode(certRefsData);
        }

        public CompleteCertificateRefsAttr(CompleteCertificateRefs certRefs)
        {
            this.certRefs = certRefs;
        }

        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.21"; }
        }

        protected override byte[] Value
        {
            get { return certRefs.Encode(); }
        }


    }
}
