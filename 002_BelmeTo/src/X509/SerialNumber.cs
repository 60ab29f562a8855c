/*
 * A serial number held as a PrintableString, not as an integer.
 */
namespace BelmeTo.X509 
{
  public class SerialNumber : AsnPrintableString
  {
    public SerialNumber ()
      : base()
    {
    }
  }
}
