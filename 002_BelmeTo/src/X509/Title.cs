namespace BelmeTo.X509 
{
  /// <summary>
  /// Implemenetation of Title in RDN
  /// </summary>
  public class Title : AsnUtf8String
  {
    /// <summary>
    /// Name component holding a UTF8String.
    /// </summary>
    public Title ()
      : base()
    {
    }

  }
}
