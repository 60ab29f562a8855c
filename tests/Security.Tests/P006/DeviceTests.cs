using System.Security.Cryptography;
using System.Text;
using BelmeTo.Pkcs1;
using BelmeTo.X509;
using Security.Tests.Helpers;
using SeltaTo;
using SeltaTo.DataTypes;
using SeltaTo.Exceptions;
using SeltaTo.Flags;
using Welvirex.CryptoHW;
using Welvirex.CryptoHW.Encryption;
using Xunit;
using ZalneRio;

namespace Security.Tests.P006
{
    /// <summary>The jobs of 006 on the stand-in token (SoftHSM2 behind the kernel32 shim and the ABI adapter).</summary>
    [Collection("Token")]
    public class DeviceTests
    {
        /// <summary>
        /// The dotted capital 'İ' makes the signed data multi-byte UTF-8.
        /// </summary>
        private static readonly byte[] data = Encoding.UTF8.GetBytes("İmzalanacak veri / data to be signed");

        [Fact]
        public void Module_ListsSlotsTokensAndCertificates()
        {
            CertificateInfo cert;
            using (var token = new LoggedInToken())
            {
                // The key pair is made on the token, and the certificate issued for it is stored
                // beside it.
                cert = TestCertificates.Issue(new RsaKeyGenerator(token.Device).Generate(new RsaKeyGenerationParameters(2048)), "Liste");
                // Only Error fails, so any other result code passes.
                Assert.NotEqual(ResultCode.Error, new TokenObjectManager(token.Device).AddCertificate(cert).Code);
            }

            // A new Device opened after the first is disposed must still list the certificate, so
            // it outlived that session.
            using (var device = new Device(Token.AdapterPath, true))
            {
                Assert.Equal("SoftHSM", device.DeviceInfo.ManufacturerID);
                Assert.Equal("2.40", device.DeviceInfo.Version);
                Assert.True(device.Slots.Length >= 2); // the token and SoftHSM2's free slot
                Slot slot = LoggedInToken.FindSlot(device);
                Assert.StartsWith("SoftHSM slot", slot.Description);
                Assert.Contains(slot.Certificates, c => c.RawData.SequenceEqual(cert.RawData));
                Assert.Single(device.FindCertificatesByCommonName("Liste"));
            }
        }

        [Fact]
        public void Login_WrongPin_Logout_PinChange_UnblockWithSoPin()
        {
            using (var device = new Device(Token.AdapterPath, true))
            {
                Slot slot = LoggedInToken.FindSlot(device);
                // A wrong PIN returns false instead of throwing, and keeps the error text per slot
                // id for GetLoginError.
                Assert.False(device.Login(slot, "999999"));
                Assert.Equal(new PinIncorrectException().Message, device.GetLoginError(slot.Id));
                // At the Capi level the same wrong PIN throws PinIncorrectException.
                Assert.Throws<PinIncorrectException>(() => device.Capi.Login(device.Capi.OpenSession(slot.Id, false), SeltaTo.Flags.CKU.USER, "999999"));

                Assert.True(device.Login(slot, Token.UserPin));
                Assert.True(device.HasSession());
                device.Logout();
                Assert.False(device.HasSession());

                // PIN changes are undone in finally, so later tests can still log in with
                // Token.UserPin.
                var manager = new TokenManager(device);
                try
                {
                    Assert.Equal(ResultCode.Successful, manager.SetPin(slot, Token.UserPin, "654321").Code);
                    // Once SetPin succeeds, the old PIN is refused.
                    Assert.False(device.Login(slot, Token.UserPin));
                    Assert.True(device.Login(slot, "654321"));
                    device.Logout();

                    // A PIN other than Token.SoPin must not reset the user PIN.
                    Assert.NotEqual(ResultCode.Successful, manager.InitializePin(slot, "00000000", "111111").Code);
                    Assert.Equal(ResultCode.Successful, manager.InitializePin(slot, Token.SoPin, "111111").Code);
                    Assert.True(device.Login(slot, "111111"));
                    // The PKCS#11 token serial number field is 16 characters wide.
                    Assert.Equal(16, manager.GetSerialNumber(device.HSession).Length);
                    device.Logout();
                }
                finally
                {
                    // This runs even when an assertion failed midway, so the token always ends
                    // with Token.UserPin.
                    device.Logout();
                    manager.InitializePin(slot, Token.SoPin, Token.UserPin);
                }
                // Proves the reset in finally took effect.
                Assert.True(device.Login(slot, Token.UserPin));
                device.Logout();
            }
        }

        [Fact]
        public void LoginAgainWithoutLogout_AndSlot2LogoutThenDispose()
        {
            using (var token = new LoggedInToken())
            {
                // The second login replaces the first session instead of meeting its login.
                Assert.True(token.Device.Login(token.Slot, Token.UserPin), token.Device.GetLoginError(token.Slot.Id));
                Assert.True(token.Device.HasSession());
            }
            // The Device2 API must also accept a second login on an already logged-in slot.
            using (var device = new Device2(Token.AdapterPath, true))
            {
                Slot2 slot = device.Slots[0];
                Assert.True(slot.Login(Token.UserPin).IsSuccesful);
                Assert.True(slot.Login(Token.UserPin).IsSuccesful);
                Assert.NotNull(slot.Certificates);
                slot.Logout();
                slot.Dispose(); // as a using block does after Logout
            }
        }

        [Fact]
        public void TokenObjects_ImportPfx_AddCertificate_ListAndDelete()
        {
            // A unique temporary file, deleted in finally.
            string pfxPath = Path.Combine(Path.GetTempPath(), "token-test-" + Guid.NewGuid() + ".pfx");
            File.WriteAllBytes(pfxPath, TestCertificates.NewPfx("Pfx Kullanici", "pfx-sifre", out _, out byte[] pfxCertificate));
            try
            {
                using (var token = new LoggedInToken())
                {
                    var objects = new TokenObjectManager(token.Device);
                    var imported = new CertificateInfo(pfxCertificate);
                    // The import stores both the certificate and its private key on the token.
                    objects.PfxImportToHSM(pfxPath, "pfx-sifre");
                    Assert.True(objects.CertificateInCard(imported));
                    Assert.True(objects.HasPrivateKey(imported, token.Slot.Id));

                    // Both checks after the delete show the key pair went with the certificate.
                    Assert.NotEqual(ResultCode.Error, objects.DeleteCertificateAndRSAKeypair(imported).Code);
                    Assert.False(objects.CertificateInCard(imported));
                    Assert.False(objects.HasPrivateKey(imported, token.Slot.Id));

                    CertificateInfo added = TestCertificates.Issue(new RsaKeyGenerator(token.Device).Generate(new RsaKeyGenerationParameters(1024)), "Eklenen");
                    Assert.NotEqual(ResultCode.Error, objects.AddCertificate(added).Code);
                    Assert.True(objects.HasPrivateKey(added, token.Slot.Id));
                    // The message reports the count, so exactly one certificate was removed.
                    Assert.Equal("1 tane sertifika silindi.", objects.DeleteCertificate(added).Message);
                    Assert.False(objects.CertificateInCard(added));
                }
            }
            finally
            {
                File.Delete(pfxPath);
            }
        }

        [Fact]
        public void KeyGenerators_MakeKeyPairsAndSecretKeysOnTheToken()
        {
            using (var token = new LoggedInToken())
            {
                Device device = token.Device;
                SubjectPublicKeyInfo rsa = new RsaKeyGenerator(device).Generate(new RsaKeyGenerationParameters(2048));
                var rsaKey = new RsaPublicKey();
                rsaKey.Decode(rsa.SubjectPublicKey.OctetString);
                // The modulus must be exactly 2048 bits long.
                Assert.Equal(2048, Welvirex.Math.Compare.GetLengthOfInteger(rsaKey.Modulus.OctetString));

                SubjectPublicKeyInfo dsa = new DsaKeyGenerator(device).Generate(new DsaKeyGenerationParameters(DsaKeyGenTypes.FipsPnq1024Q160N));
                Assert.Equal("1.2.840.10040.4.1", dsa.Algorithm.Algorithm.Value);
                // P, Q, G and y are positive DER INTEGERs, as a CA reads them (the token gives them unsigned).
                var bcDsa = Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo.GetInstance(dsa.Encode());
                // Every parameter and y must have sign +1. Unsigned bytes with the top bit set
                // would read as negative without a leading zero byte.
                Assert.All(Org.BouncyCastle.Asn1.Asn1Sequence.GetInstance(bcDsa.Algorithm.Parameters).Cast<Org.BouncyCastle.Asn1.Asn1Encodable>().Append(bcDsa.ParsePublicKey()),
                    i => Assert.Equal(1, Org.BouncyCastle.Asn1.DerInteger.GetInstance(i).Value.SignValue));
                SubjectPublicKeyInfo ec = new EcDsaKeyGenerator(device).Generate(new EcDsaKeyGenerationParameters(EcDsaKeyGenerationParameterType.secp256r1));
                // 65 bytes are one prefix byte plus 32 bytes each for X and Y.
                Assert.Equal(65, ec.SubjectPublicKey.OctetString.Length); // uncompressed P-256 point

                // A random label, so keys left by earlier runs cannot satisfy Contains.
                string aes = "aes-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                Assert.Equal(aes, new AesKeyGenerator(device).GenerateKey(new AesKeyGenerationParameters(aes)));
                Assert.Contains(aes, new AesKeyGenerator(device).GetExistingKeyLabels());
                Assert.Contains(aes, new AesEncryptor(device).GetLabelOfSymmetricKeys());

                string des3 = "3des-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                Assert.Equal(des3, new TripleDesKeyGenerator(device).GenerateKey(new TripleDesKeyGenerationParameters(des3)));
                Assert.Contains(des3, new TripleDesEncryptor(device).GetLabelOfSymmetricKeys());
                // The AES encryptor lists AES keys only, never 3DES ones.
                Assert.DoesNotContain(des3, new AesEncryptor(device).GetLabelOfSymmetricKeys());
            }
        }

        [Fact]
        public void SignOnToken_RsaPkcs1_RsaPss_Dsa_EcDsa_VerifiedByZalveRia()
        {
            using (var token = new LoggedInToken())
            {
                Device device = token.Device;
                var factory = new DeviceSignFactory(device);
                var verifier = new ZalveRia.VerificationProvider();
                var keys = new[]
                {
                    new RsaKeyGenerator(device).Generate(new RsaKeyGenerationParameters(2048)),
                    new PssKeyGenerator(device).Generate(new RsaKeyGenerationParameters(2048)),
                    new DsaKeyGenerator(device).Generate(new DsaKeyGenerationParameters(DsaKeyGenTypes.FipsPnq1024Q160N)),
                    new EcDsaKeyGenerator(device).Generate(new EcDsaKeyGenerationParameters(EcDsaKeyGenerationParameterType.secp256r1)),
                };
                foreach (SubjectPublicKeyInfo key in keys)
                {
                    CertificateInfo cert = TestCertificates.Issue(key, "Imzaci");
                    ISignatureProvider signer = factory.GetInstance(cert);
                    Assert.NotNull(signer);
                    if (key.Algorithm.Algorithm.Value == "1.2.840.10040.4.1")
                        signer.SetDigest(new DotNetSha1Digestor()); // the DSA signer signs SHA-1 only
                    SubjectPublicKeyInfo spki = cert.ToAsnCertificate().TbsCertificate.SubjectPublicKeyInfo;
                    for (int i = 0; i < 8; i++) // r or s with the top bit set, and one with it clear, turn up in nearly every run
                    {
                        byte[] signature = signer.Sign(data);
                        Result result = verifier.Verify(data, signature, signer.Algorithm, signer.Digest.Algorithm, spki);
                        Assert.True(result.Code == ResultCode.Successful, key.Algorithm.Algorithm.Value + ": " + result.Message);
                        // RSA OIDs sit under 1.2.840.113549. Only DSA and ECDSA signatures are DER
                        // sequences of r and s, where integer encoding matters.
                        if (!key.Algorithm.Algorithm.Value.StartsWith("1.2.840.113549")) // DSA and ECDSA: a strict DER reader too
                        {
                            var bc = Org.BouncyCastle.Security.SignerUtilities.GetSigner(signer.Algorithm.Algorithm.Value);
                            bc.Init(false, Org.BouncyCastle.Security.PublicKeyFactory.CreateKey(spki.Encode()));
                            bc.BlockUpdate(data, 0, data.Length);
                            Assert.True(bc.VerifySignature(signature), key.Algorithm.Algorithm.Value + ": " + Convert.ToHexString(signature));
                        }
                    }
                    byte[] changed = (byte[])data.Clone();
                    changed[0] ^= 1;
                    // The signature over the original data must fail against data with one flipped
                    // bit.
                    Assert.NotEqual(ResultCode.Successful, verifier.Verify(changed, signer.Sign(data), signer.Algorithm, signer.Digest.Algorithm, spki).Code);
                }
            }
        }

        [Fact]
        public void SignOnToken_Dsa2048WithQ256()
        {
            var pg = new Org.BouncyCastle.Crypto.Generators.DsaParametersGenerator(new Org.BouncyCastle.Crypto.Digests.Sha256Digest());
            // 2048-bit p with 256-bit q, made in software with SHA-256 so the token is given
            // parameters beyond its 1024/160 default.
            pg.Init(new Org.BouncyCastle.Crypto.Parameters.DsaParameterGenerationParameters(2048, 256, 80, new Org.BouncyCastle.Security.SecureRandom()));
            var p = pg.GenerateParameters();
            using (var token = new LoggedInToken())
            {
                Device device = token.Device;
                byte[] id = Guid.NewGuid().ToByteArray();
                // Session objects with the same CKA_ID on both halves, the usual PKCS#11 way to
                // pair a public key with its private key.
                var kp = device.Capi.GenerateKeyPair(device.HSession, new Mechanism(CKM.DSA_KEY_PAIR_GEN),
                    new[] { new CkAttribute(CKA.PRIME, p.P.ToByteArrayUnsigned()), new CkAttribute(CKA.SUBPRIME, p.Q.ToByteArrayUnsigned()),
                        new CkAttribute(CKA.BASE, p.G.ToByteArrayUnsigned()), new CkAttribute(CKA.TOKEN, false), new CkAttribute(CKA.ID, id) },
                    new[] { new CkAttribute(CKA.TOKEN, false), new CkAttribute(CKA.PRIVATE, true),
                        new CkAttribute(CKA.SIGN, true), new CkAttribute(CKA.ID, id) });
                // CKA_VALUE of a DSA public key is y as unsigned big-endian bytes, read here as
                // positive.
                var y = new Org.BouncyCastle.Math.BigInteger(1, device.Capi.GetBinary(device.HSession, kp.HPublicKey, CKA.VALUE));
                var spki = new Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo(new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.IdDsa,
                    new Org.BouncyCastle.Asn1.X509.DsaParameter(p.P, p.Q, p.G)), new Org.BouncyCastle.Asn1.DerInteger(y));
                var cert = new CertificateInfo(TestCertificates.Issue(spki.GetDerEncoded(), "Dsa Imzaci"));
                ISignatureProvider signer = new DeviceSignFactory(device).GetInstance(cert);
                // A SHA-1 digest of 160 bits is shorter than q, so the whole digest is signed,
                // while r and s are up to 32 bytes.
                signer.SetDigest(new DotNetSha1Digestor());
                byte[] signature = signer.Sign(data);
                var bc = Org.BouncyCastle.Security.SignerUtilities.GetSigner("SHA1withDSA");
                bc.Init(false, Org.BouncyCastle.Security.PublicKeyFactory.CreateKey(spki));
                bc.BlockUpdate(data, 0, data.Length);
                Assert.True(bc.VerifySignature(signature), Convert.ToHexString(signature));
            }
        }

        [Fact]
        public void DigestOnDevice_EqualsSoftwareDigest()
        {
            using (var token = new LoggedInToken())
            {
                var factory = new DeviceDigestFactory(token.Device);
                // Each device digest must match the .NET one. SHA-224 is checked against
                // DotNetSha224Digestor, since .NET has no SHA-224 class.
                Assert.Equal(SHA1.HashData(data), factory.GetInstance(new DigestParameters("1.3.14.3.2.26")).Digest(data));
                Assert.Equal(SHA256.HashData(data), factory.GetInstance(new DigestParameters("2.16.840.1.101.3.4.2.1")).Digest(data));
                Assert.Equal(SHA384.HashData(data), factory.GetInstance(new DigestParameters("2.16.840.1.101.3.4.2.2")).Digest(data));
                Assert.Equal(SHA512.HashData(data), factory.GetInstance(new DigestParameters("2.16.840.1.101.3.4.2.3")).Digest(data));
                Assert.Equal(new DotNetSha224Digestor().Digest(data), factory.GetInstance(new DigestParameters("2.16.840.1.101.3.4.2.4")).Digest(data));
            }
        }

        [Fact]
        public void EncryptOnToken_Aes_TripleDes_RsaDecryption()
        {
            using (var token = new LoggedInToken())
            {
                Device device = token.Device;
                string aes = "aes-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                new AesKeyGenerator(device).GenerateKey(new AesKeyGenerationParameters(aes));
                var aesEncryptor = new AesEncryptor(device);
                byte[] aesCipher = aesEncryptor.Encrypt(aes, data);
                // The cipher can be longer than the data, so only its first data.Length bytes are
                // compared.
                Assert.NotEqual(data, aesCipher.Take(data.Length));
                Assert.Equal(data, aesEncryptor.Decrypt(aes, aesCipher));

                string des3 = "3des-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                new TripleDesKeyGenerator(device).GenerateKey(new TripleDesKeyGenerationParameters(des3));
                var desEncryptor = new TripleDesEncryptor(device);
                Assert.Equal(data, desEncryptor.Decrypt(des3, desEncryptor.Encrypt(des3, data)));

                var rsaKey = new RsaPublicKey();
                rsaKey.Decode(new RsaKeyGenerator(device).Generate(new RsaKeyGenerationParameters(2048)).SubjectPublicKey.OctetString);
                using (RSA rsa = RSA.Create())
                {
                    // DER adds a zero byte before a modulus with its top bit set (257 bytes for
                    // 2048 bits). RSAParameters wants the 256 bytes without it.
                    rsa.ImportParameters(new RSAParameters
                    {
                        Modulus = rsaKey.Modulus.OctetString.SkipWhile(b => b == 0).ToArray(),
                        Exponent = rsaKey.PublicExponent.OctetString,
                    });
                    // Encrypted in software with PKCS#1 v1.5 padding. The token must find and use
                    // the matching private key to decrypt.
                    byte[] cipher = rsa.Encrypt(data, RSAEncryptionPadding.Pkcs1);
                    Assert.Equal(data, new RsaDecryption(device).Decrypt(cipher, rsaKey));
                }
            }
        }
    }
}
