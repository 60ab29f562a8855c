/*
 * A place of birth is held as a UTF8String.
 */
namespace BelmeTo.X509 
{
  public class PlaceOfBirth : AsnUtf8String
  {
    public PlaceOfBirth ()
    {
    }
  }
}
