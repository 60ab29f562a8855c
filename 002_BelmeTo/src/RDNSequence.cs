namespace BelmeTo 
{
  /// <summary>
  /// Implementation of RDNSequence. Defines distinguishing fields
  /// which links objects and subjects. Is a field of Name.
  /// </summary>
  public class RDNSequence : AsnSequenceOf<RelativeDistinguishedName>
  {
    /// <summary>
    /// An ordered SEQUENCE OF relative distinguished names.
    /// </summary>
    public RDNSequence ()
      : base()
    {
    }
  }
}
