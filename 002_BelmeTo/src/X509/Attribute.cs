using System;

namespace BelmeTo.X509 
{
    /// <summary>
    /// Implementation of Attribute type defined in
    /// rfc2459. Attribute can have multiple values
    /// pointed by one type object identifier and 
    /// forms the building block of <b>CMS</b>
    /// </summary>
    public class Attribute : AsnSequence 
  {
    private AsnOid type;
    private AsnSetOf<AsnOpenType> values = new AsnSetOf<AsnOpenType>();
    
    public AsnOid Type 
    {
      get 
      {
        return type;
      }
    }
    
    public AsnSetOf<AsnOpenType> Values 
    {
      get 
      {
        return values;
      }
    }

    /// <summary>
    /// Type is followed by a SET OF values whose members are sorted by their encodings.
    /// </summary>
    public Attribute()
    {
        type = new AsnOid();
        members.Add(type);
        members.Add(values);
    }
  }
}
