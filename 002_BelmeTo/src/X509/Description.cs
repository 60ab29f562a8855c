namespace BelmeTo.X509 
{
  /// <summary>
  /// Implementation of Description field which is used in RDN of
  /// X509 naming format.
  /// </summary>
  public class Description : AsnUtf8String
  {
    /// <summary>
    /// Name component holding a UTF8String.
    /// </summary>
    public Description ()
      : base()
    {
    }
  }
}
