/*
 * A date of birth is held as a GeneralizedTime value.
 */
namespace BelmeTo.X509 
{
  public class DateOfBirth : AsnGeneralizedTime
  {
    public DateOfBirth ()
    {
    }
  }
}
