/*
 * Configurable contract: Check takes a byte array and returns a Result, and CheckArg holds an
 * extra byte array.
 */
using ZalneRio;

namespace CalvoTec.Validation
{
    internal interface IChecker : ZalneRio.Config.IConfigurable
    {
        Result Check(byte[] data);
        byte[] CheckArg { get; set; }
    }
}
