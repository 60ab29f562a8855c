/*
 * Models a signed certificate list as a TbsCertListLite body, the signature AlgorithmIdentifier
 * and the signature bit string, all required and registered in that order.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.Extras
{
    public class CertificateListLite : AsnSequence
    {
        private TbsCertListLite tbsCertList;
        public TbsCertListLite TbsCertList
        {
            get { return tbsCertList; }
        }
        private AlgorithmIdentifier signatureAlgorithm;
        public AlgorithmIdentifier SignatureAlgorithm
        {
            get { return signatureAlgorithm; }
        }
        private AsnBitString signature;
        public AsnBitString Signature
        {
            get { return signature; }
        }
        public CertificateListLite()
            : base()
        {
            // The fields are assigned here, not at declaration, and must exist before they are
            // added to members.
            tbsCertList = new TbsCertListLite();
            signatureAlgorithm = new AlgorithmIdentifier();
            signature = new AsnBitString();
            members.Add(tbsCertList);
            members.Add(signatureAlgorithm);
            members.Add(signature);
        }
    }
}
