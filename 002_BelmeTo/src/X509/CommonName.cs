/*
 * A common name is held as a UTF8String.
 */
namespace BelmeTo.X509 
{
  /// <summary>
  /// RDN
  /// </summary>
  public class CommonName : AsnUtf8String
  {
    public CommonName ()
      :base()
    {
    }
  }
}
