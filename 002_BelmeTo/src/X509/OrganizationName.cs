using BelmeTo.X509;

namespace BelmeTo.X509 
{
  /// <summary>
  /// Implementation of OrganizationName field which is used in Name definition of
  /// an X509 system
  /// </summary>
  public class OrganizationName : AsnUtf8String
  {
    /// <summary>
    /// Name component holding a UTF8String.
    /// </summary>
    public OrganizationName ()
    :base()
    {
    }
  }
}
