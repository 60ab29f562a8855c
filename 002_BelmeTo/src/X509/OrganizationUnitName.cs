using BelmeTo.X509;

namespace BelmeTo.X509 
{
  /// <summary>
  /// Implementation of OrganizationUnitName field
  /// </summary>
  public class OrganizationUnitName : AsnUtf8String
  {
    /// <summary>
    /// Name component holding a UTF8String.
    /// </summary>
    public OrganizationUnitName ()
      : base()
    {
    }
  }
}
