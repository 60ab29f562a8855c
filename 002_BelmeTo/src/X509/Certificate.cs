/*
 * Groups the to-be-signed body, the signature algorithm and the signature bit string as the three
 * members of a certificate, in that order. Callers reach each part through its getter and change
 * it in place.
 */
namespace BelmeTo.X509 
{
  public class Certificate : AsnSequence
  {
    private TBSCertificate tbsCertificate = new TBSCertificate();
    private AlgorithmIdentifier signatureAlgorithm = new AlgorithmIdentifier();
    private AsnBitString signatureValue = new AsnBitString();

    public TBSCertificate TbsCertificate
    {
      get
      {
        return tbsCertificate;
      }
    }

    public AlgorithmIdentifier SignatureAlgorithm
    {
      get
      {
        return signatureAlgorithm;
      }
    }

    public AsnBitString SignatureValue
    {
      get
      {
        return signatureValue;
      }
    }

    public Certificate()
    {
      members.Add(tbsCertificate);
      members.Add(signatureAlgorithm);
      members.Add(signatureValue);
    }
  }
}
