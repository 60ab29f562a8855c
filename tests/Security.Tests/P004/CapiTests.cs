using SeltaTo;
using SeltaTo.Exceptions;
using Security.Tests.Helpers;
using Xunit;

namespace Security.Tests.P004
{
    /// <summary>Error paths of Capi that 006's Device and 001's card listing rest on (stand-in token).</summary>
    [Collection("Token")]
    public class CapiTests
    {
        [Fact]
        public void MissingModule_GivesModuleNotLoaded()
        {
            _ = Token.Folder; // places the kernel32 stand-in
            var e = Assert.Throws<ModuleNotLoadedException>(() => new Capi(Path.Combine(Token.Folder, "no-such-module.so")));
            Assert.Contains("no-such-module.so", e.Message);
        }

        [Fact]
        public void SecondInitialize_GivesAlreadyInitialized_AndFinalizeLetsItStartAgain()
        {
            var capi = new Capi(Token.AdapterPath);
            capi.Initialize();
            try
            {
                CardusException e = Assert.Throws<CryptokiAlreadyInitializedException>(() => capi.Initialize());
                Assert.Equal(SeltaTo.Flags.CKR.CRYPTOKI_ALREADY_INITIALIZED, e.ReturnCode);
                capi.Finalize_();
                capi.Initialize();
                Assert.NotEmpty(capi.GetSlotList(true));
            }
            finally
            {
                capi.Dispose();
            }
            Assert.Throws<CardusException>(() => new Capi(Token.AdapterPath).GetSlotList(true));
        }
    }
}
