/*
 * Models a certification request as the request body, the signature AlgorithmIdentifier and the
 * signature bit string, all required and registered in that order. The body carries the subject
 * and public key, and the signature is kept as a bit string.
 */
using BelmeTo;
using BelmeTo.CMS;
using BelmeTo.X509;

namespace BelmeTo.pkcs10
{
    public class CertificationRequest : AsnSequence
    {
        private CertificationRequestInfo certificationRequestInfo = new CertificationRequestInfo();
        public CertificationRequestInfo CertificationRequestInfo
        {
            get { return certificationRequestInfo; }
        }
        private AlgorithmIdentifier signatureAlgorithm = new AlgorithmIdentifier();
        public AlgorithmIdentifier SignatureAlgorithm
        {
            get { return signatureAlgorithm; }
        }
        private AsnBitString signature = new AsnBitString();
        public AsnBitString Signature
        {
            get { return signature; }
        }
        public CertificationRequest()
            : base()
        {
            members.Add(certificationRequestInfo);
            members.Add(signatureAlgorithm);
            members.Add(signature);
        }
    }
}
