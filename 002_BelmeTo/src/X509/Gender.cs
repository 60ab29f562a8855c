/*
 * Gender is held as a PrintableString.
 */
namespace BelmeTo.X509 
{
  public class Gender : AsnPrintableString
  {
    public Gender ()
    {
    }
  }
}
