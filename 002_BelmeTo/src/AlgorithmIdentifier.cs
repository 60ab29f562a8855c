/*
 * Pairs an algorithm OID with optional parameters of any type, held as raw bytes in an open type,
 * in that member order.
 */
namespace BelmeTo 
{
  public class AlgorithmIdentifier : AsnSequence
  {
    private AsnOid algorithm = new AsnOid();
    private AsnOpenType parameters = new AsnOpenType();
    
    public AsnOid Algorithm
    {
      get
      {
        return algorithm;
      }
    }
    public AsnOpenType Parameters
    {
        get
        {
            return parameters;
        }
    }

    public AlgorithmIdentifier()
    {
        parameters.SetAsOptional();
        members.Add(algorithm);
      members.Add(parameters);
    }
  }
}
