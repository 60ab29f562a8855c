/*
 * A country name is held as a PrintableString.
 */
namespace BelmeTo.X509 
{
  public class CountryName : AsnPrintableString
  {
    public CountryName ()
      : base()
    {
    }
  }
}
