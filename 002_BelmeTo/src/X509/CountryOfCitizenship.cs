/*
 * A country of citizenship is held as a PrintableString.
 */
namespace BelmeTo.X509 
{
  public class CountryOfCitizenship : AsnPrintableString
  {
    public CountryOfCitizenship ()
    {
    }
  }
}
