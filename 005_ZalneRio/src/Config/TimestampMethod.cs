/*
 * Names two time-stamp sources: CertificateAuthority is zero and WelvirexService is one.
 */
namespace ZalneRio.Config
{
    public enum TimestampMethod
    {
        CertificateAuthority = 0,
        WelvirexService
    }
}
