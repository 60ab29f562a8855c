/*
 * Declares a single verification step that returns a Result computed from the provider it is
 * given.
 */
namespace ZalneRio.BasicInterfaces
{
    public interface IVerifier
    {
        Result Verify(IVerificationProvider provider);
    }
}
