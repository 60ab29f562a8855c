/*
 * Produces an attribute whose value is a SigningCertificateV2 holding one ESSCertIDv2. That ID is
 * built for the certificate set through Cert or CertBytes, using the digestor fixed at
 * construction. A certificate must be set before Value is read.
 */
using BelmeTo.CMS;
using BelmeTo.X509;

namespace ZalneRio
{
    public class SigningCertificateV2Attr : Pkcs9Attribute
    {
        private IDigest digestor;
        private Certificate cert;

        internal SigningCertificateV2Attr()
            : this(new DotNetSha256Digestor())
        {
        }
            
        public SigningCertificateV2Attr(IDigest digestor)
        {
            // A digestor with the SHA-1 OID is refused at construction, so the attribute never
            // carries a hash made with that algorithm.
            if (digestor.Algorithm.Algorithm.Value == "1.3.14.3.2.26") throw new System.Exception("beklenmeyen algoritma: SHA-1");
            this.digestor = digestor;
        }

        public SigningCertificateV2Attr(IDigest digestor, byte[] certBytes) : this(digestor)
        {
            this.CertBytes = certBytes;
        }


        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.47"; }
        }

        protected override byte[] Value
        {
            get
            {
                SigningCertificateV2 scv2 = new SigningCertificateV2();
                // The value is built on every read, so replacing the certificate later changes the
                // encoded value.
                scv2.Certs.Add(EssCertIDv2Generator.GenerateESSCertId(cert, digestor));
                return scv2.Encode();
            }
        }

        public Certificate Cert
        {
            set
            {
                cert = value;
            }
        }

        public byte[] CertBytes
        {
            set
            {
                // Decodes the bytes at once and replaces any certificate set through Cert.
                // Malformed bytes throw here.
                cert = new Certificate();
                cert.Decode(value);
            }
        }

        public IDigest Digestor
        {
            get { return digestor; }
        }


    }
}
