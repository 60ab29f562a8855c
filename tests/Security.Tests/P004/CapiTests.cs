using SeltaTo;
using SeltaTo.DataTypes;
using SeltaTo.Exceptions;
using SeltaTo.Flags;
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
            // Reading Token.Folder first makes sure the folder exists, so the load fails on the
            // missing file alone.
            _ = Token.Folder; // places the kernel32 stand-in
            // The message must name the file that failed to load.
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
                // The specific exception is caught as its base CardusException to show the base
                // still carries the PKCS#11 return code.
                CardusException e = Assert.Throws<CryptokiAlreadyInitializedException>(() => capi.Initialize());
                Assert.Equal(SeltaTo.Flags.CKR.CRYPTOKI_ALREADY_INITIALIZED, e.ReturnCode);
                // After Finalize_, Initialize is accepted again on the same instance, and the slot
                // query shows the restart works.
                capi.Finalize_();
                capi.Initialize();
                Assert.NotEmpty(capi.GetSlotList(true));
            }
            finally
            {
                capi.Dispose();
            }
            // A fresh, never-initialized Capi is refused, which shows Dispose left the module
            // uninitialized for the next user.
            Assert.Throws<CardusException>(() => new Capi(Token.AdapterPath).GetSlotList(true));
        }

        [Fact]
        public void Decrypt_WithPaddedMechanism_ReturnsThePlaintextLength()
        {
            var capi = new Capi(Token.AdapterPath);
            capi.Initialize();
            try
            {
                uint slot = capi.GetSlotList(true).First(s => System.Text.Encoding.UTF8.GetString(capi.GetTokenInfo(s).label).Trim() == Token.Label);
                uint session = capi.OpenSession(slot, false);
                capi.Login(session, CKU.USER, Token.UserPin);
                uint key = capi.GenerateKey(session, new Mechanism(CKM.AES_KEY_GEN), new[]
                {
                    new CkAttribute(CKA.CLASS, CKO.SECRET_KEY), new CkAttribute(CKA.KEY_TYPE, CKK.AES), new CkAttribute(CKA.TOKEN, false),
                    new CkAttribute(CKA.ENCRYPT, true), new CkAttribute(CKA.DECRYPT, true), new CkAttribute(CKA.VALUE_LEN, 16u)
                });
                // The 16-byte IV is one AES block.
                var cbcPad = new Mechanism(CKM.AES_CBC_PAD, new byte[16]);
                byte[] plain = System.Text.Encoding.UTF8.GetBytes("düz metin");
                capi.EncryptInit(session, cbcPad, key);
                // "düz metin" is 10 UTF-8 bytes ('ü' takes two), so padding gives a 16-byte
                // cipher.
                byte[] cipher = capi.Encrypt(session, plain);
                // The size query gives the cipher length; the plaintext is shorter.
                capi.DecryptInit(session, cbcPad, key);
                // Decrypt must trim the 16 bytes back to the 10 plaintext bytes, not return the
                // padded block.
                Assert.Equal(plain, capi.Decrypt(session, cipher));
                capi.CloseSession(session);
            }
            finally
            {
                capi.Dispose();
            }
        }
    }
}
