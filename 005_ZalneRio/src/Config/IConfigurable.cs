/*
 * Marks types that carry a WelvirexConfig settings object that callers can both read and replace.
 */
namespace ZalneRio.Config
{
    public interface IConfigurable
    {
        WelvirexConfig Config { get; set; }
    }
}
