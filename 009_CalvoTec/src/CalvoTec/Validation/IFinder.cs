/*
 * Configurable contract: a parameterless Find returns a SearchResult, and FindArg holds a byte
 * array.
 */
namespace CalvoTec.Validation
{
    internal interface IFinder : ZalneRio.Config.IConfigurable
    {
        SearchResult Find();
        byte[] FindArg { get; set; }
    }
}
