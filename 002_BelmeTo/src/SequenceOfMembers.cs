using System.Collections.Generic;

namespace BelmeTo 
{
  /// <summary>
  /// Provides a "SEQUENCE OF mixed types" support similar
  /// to SequenceOfOpenType.
  /// </summary>
  public class SequenceOfMembers : AsnSequence
  {
    /// <summary>
    /// Exposes the live member list, so callers add members of any type directly.
    /// </summary>
    public SequenceOfMembers ()
    {
    }

    public List<AsnType> Members
    {
        get 
        {
            return members;
        }
    }
    
  }
}
