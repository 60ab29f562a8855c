namespace BelmeTo.X509 
{
  /// <summary>
  /// Used in Name definition
  /// </summary>
  public class LocalityName : AsnUtf8String
  {
    /// <summary>
    /// Name component holding a UTF8String.
    /// </summary>
    public LocalityName ()
      : base()
    {
    }
  }
}
