/*
 * Models a signing time as a Time value with nothing added.
 */
namespace BelmeTo.CMS
{
    public class SigningTime : Time
    {
        public SigningTime():base()
        { }
    }
}
