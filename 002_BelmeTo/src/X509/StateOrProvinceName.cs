/*
 * A state or province name is held as a UTF8String.
 */
namespace BelmeTo.X509 
{
  public class StateOrProvinceName : AsnUtf8String
  {
    public StateOrProvinceName ()
      : base()
    {
    }
  }
}
