/*
 * Wraps a PKCS#10 certification request, either built in memory or decoded from bytes, and keeps
 * its subject and alternative name parsed into Bilgi.
 */
using BelmeTo.pkcs10;
using ZalneRio.Parsing;
using ZalveRia;

namespace tr.com.welvirex.eimza.api.pki
{
    public class SertifikaTalebi
    {
        internal SertifikaTalebi(CertificationRequest certReq)
        {
            Pkcs10Request = certReq;
            Bilgi = SertifikaTalepBilgisi.FromCertificationRequest(Pkcs10Request);
        }
        public SertifikaTalebi(byte[] pkcs10)
        {
            Pkcs10Request = new CertificationRequest();
            Pkcs10Request.Decode(pkcs10);
            Bilgi = SertifikaTalepBilgisi.FromCertificationRequest(Pkcs10Request);
        }
        internal CertificationRequest Pkcs10Request { get; private set; }
        public SertifikaTalepBilgisi Bilgi { get; private set; }
        /// <summary>
        /// Re-encoded on each read, so it reflects the current request object.
        /// </summary>
        public byte[] Pkcs10 { get { return Pkcs10Request.Encode(); } }
        public araclar.KontrolBilgisi GecerliliginiKontrolEt()
        {
            // Checks the request's own signature by verifying the encoded request info with the
            // public key the request contains.
            return new araclar.KontrolBilgisi(new VerificationProvider().Verify(Pkcs10Request.CertificationRequestInfo.Encode(), Pkcs10Request.Signature.OctetString, Pkcs10Request.SignatureAlgorithm, Pkcs10Request.CertificationRequestInfo.SubjectPKInfo));
        }
    }
}
