namespace BelmeTo 
{
  /// <summary>
  /// Used X500 Directory systems
  /// </summary>
  public class SequenceOfOpenType : AsnSequenceOf<AsnOpenType>
  {
    /// <summary>
    /// SEQUENCE OF open types; its members are kept as raw content bytes.
    /// </summary>
    public SequenceOfOpenType ()
    {
    }
  }
}
