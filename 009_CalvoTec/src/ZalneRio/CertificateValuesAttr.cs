/*
 * Holds a CertificateValues structure and uses its encoding as the attribute value. The byte-array
 * constructor decodes at once, so malformed input throws at construction. Value encodes the
 * structure again on every read.
 */
using BelmeTo.ESF;

namespace ZalneRio
{
    internal class CertificateValuesAttr : Pkcs9Attribute
    {
        private CertificateValues certValues;

        public CertificateValuesAttr(byte[] certValues)
        {
            this.certValues = new CertificateValues();
            this.certValues.Decode(certValues);
        }

        public CertificateValuesAttr(CertificateValues certValues)
        {
            this.certValues = certValues;
        }

        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.23"; }
        }


        protected override byte[] Value
        {
            get { return certValues.Encode(); }
        }
    }
}
