/*
 * A country of residence is held as a PrintableString.
 */
namespace BelmeTo.X509 
{
  public class CountryOfResidence : AsnPrintableString
  {
    public CountryOfResidence ()
    {
    }
  }
}
