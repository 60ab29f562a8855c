namespace BelmeTo.X509 
{
  /// <summary>
  /// Basic type definition for street address
  /// </summary>
  public class StreetAddress : AsnUtf8String
  {
    /// <summary>
    /// Name component holding a UTF8String.
    /// </summary>
    public StreetAddress ()
      : base()
    {
    }
  }
}
