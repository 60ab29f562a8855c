namespace BelmeTo 
{
  /// <summary>
  /// Basic Asn1 element to represent name in
  /// X500 Systems
  /// </summary>
  public class Name : RDNSequence
  {
    /// <summary>
    /// Name adds nothing over RDNSequence.
    /// </summary>
    public Name ()
      : base()
    {
    }
  }
}
