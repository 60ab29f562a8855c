namespace BelmeTo.X509 
{
  /// <summary>
  /// Surname data type
  /// </summary>
  public class Surname : AsnUtf8String
  {
    /// <summary>
    /// Name component holding a UTF8String.
    /// </summary>
    public Surname ()
      :base()
    {
    }
  }
}
