using Xunit;

namespace Security.Tests.Helpers
{
    /// <summary>
    /// All tests that use the stand-in token (Helpers/Token.cs) carry [Collection("Token")]:
    /// the module is process-wide (C_Initialize/C_Finalize), so they run one after another.
    /// </summary>
    [CollectionDefinition("Token")]
    public class TokenCollection
    {
    }
}
