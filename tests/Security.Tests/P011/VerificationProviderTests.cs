using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;
using ZalneRio;
using ZalveRia;
using BcAlgorithmIdentifier = Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier;

namespace Security.Tests.P011
{
    /// <summary>
    /// Job: verify signatures with ZalveRia.VerificationProvider; BouncyCastle makes keys and
    /// signatures, the provider gets them as DER through BelmeTo.
    /// </summary>
    public class VerificationProviderTests
    {
        static readonly byte[] Data = Encoding.UTF8.GetBytes("İmzalanacak veri / data to be signed");

        /// <summary>
        /// One RSA pair is shared by all RSA cases. EC and DSA keys are made on each call.
        /// </summary>
        static readonly AsymmetricCipherKeyPair RsaKeys = TestPki.RsaKeys();

        /// <summary>
        /// Returns the signature, the algorithm identifier a verifier would receive, and the public
        /// key. An unknown kind throws ArgumentException.
        /// </summary>
        static (byte[] sig, BcAlgorithmIdentifier alg, AsymmetricKeyParameter pub) Sign(string kind)
        {
            switch (kind)
            {
                case "RSA-SHA1":
                case "RSA-SHA256":
                    {
                        string name = kind == "RSA-SHA1" ? "SHA-1withRSA" : "SHA-256withRSA";
                        var oid = kind == "RSA-SHA1" ? PkcsObjectIdentifiers.Sha1WithRsaEncryption : PkcsObjectIdentifiers.Sha256WithRsaEncryption;
                        ISigner s = SignerUtilities.GetSigner(name);
                        s.Init(true, RsaKeys.Private);
                        s.BlockUpdate(Data, 0, Data.Length);
                        return (s.GenerateSignature(), new BcAlgorithmIdentifier(oid, DerNull.Instance), RsaKeys.Public);
                    }
                case "RSA-PSS":
                    {
                        // PSS with SHA-256 and a 32-byte salt. The parameters below must declare
                        // the same hash, MGF1 over SHA-256, salt 32 and trailer 1, or they would
                        // describe a different scheme from the one signed.
                        var pss = new PssSigner(new RsaEngine(), new Sha256Digest(), 32);
                        pss.Init(true, RsaKeys.Private);
                        pss.BlockUpdate(Data, 0, Data.Length);
                        var sha256 = new BcAlgorithmIdentifier(NistObjectIdentifiers.IdSha256, DerNull.Instance);
                        var param = new RsassaPssParameters(sha256,
                            new BcAlgorithmIdentifier(PkcsObjectIdentifiers.IdMgf1, sha256), new DerInteger(32), new DerInteger(1));
                        return (pss.GenerateSignature(), new BcAlgorithmIdentifier(PkcsObjectIdentifiers.IdRsassaPss, param), RsaKeys.Public);
                    }
                case "ECDSA-P256":
                    {
                        var keys = TestPki.EcKeys("P-256");
                        ISigner s = SignerUtilities.GetSigner("SHA-256withECDSA");
                        s.Init(true, keys.Private);
                        s.BlockUpdate(Data, 0, Data.Length);
                        // The ECDSA and DSA identifiers carry no parameters, while the RSA ones
                        // carry NULL.
                        return (s.GenerateSignature(), new BcAlgorithmIdentifier(X9ObjectIdentifiers.ECDsaWithSha256), keys.Public);
                    }
                case "DSA-SHA1":
                    {
                        var keys = TestPki.DsaKeys();
                        ISigner s = SignerUtilities.GetSigner("SHA-1withDSA");
                        s.Init(true, keys.Private);
                        s.BlockUpdate(Data, 0, Data.Length);
                        return (s.GenerateSignature(), new BcAlgorithmIdentifier(X9ObjectIdentifiers.IdDsaWithSha1), keys.Public);
                    }
            }
            throw new ArgumentException(kind);
        }

        [Theory]
        [InlineData("RSA-SHA1")]
        [InlineData("RSA-SHA256")]
        [InlineData("RSA-PSS")]
        [InlineData("ECDSA-P256")]
        [InlineData("DSA-SHA1")]
        public void VerifiesSignatureAndRefusesAChangedByte(string kind)
        {
            var (sig, bcAlg, pub) = Sign(kind);
            var alg = new BelmeTo.AlgorithmIdentifier();
            // The provider takes BelmeTo types, so BouncyCastle's DER is decoded into them rather
            // than handed over as objects.
            alg.Decode(bcAlg.GetDerEncoded());
            var spki = new BelmeTo.X509.SubjectPublicKeyInfo();
            spki.Decode(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(pub).GetDerEncoded());

            IVerificationProvider provider = new VerificationProvider();
            Result ok = provider.Verify(Data, sig, alg, spki);
            Assert.True(ok.Code == ResultCode.Successful, ok.Message);

            byte[] changed = (byte[])Data.Clone();
            // Flips the lowest bit of byte 3 of the data; the data, the signature and the key stay
            // as they were.
            changed[3] ^= 0x01;
            Assert.NotEqual(ResultCode.Successful, provider.Verify(changed, sig, alg, spki).Code);

            byte[] changedSig = (byte[])sig.Clone();
            // Flips the last signature byte, with data and key unchanged.
            changedSig[changedSig.Length - 1] ^= 0x01;
            Assert.NotEqual(ResultCode.Successful, provider.Verify(Data, changedSig, alg, spki).Code);
        }

        [Fact]
        public void RefusesKeyOrAlgorithmThatDoNotFit()
        {
            var (rsaSig, rsaAlg, rsaPub) = Sign("RSA-SHA256");
            var (ecSig, ecAlg, ecPub) = Sign("ECDSA-P256");
            var rsaSpki = new BelmeTo.X509.SubjectPublicKeyInfo();
            rsaSpki.Decode(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(rsaPub).GetDerEncoded());
            var ecSpki = new BelmeTo.X509.SubjectPublicKeyInfo();
            ecSpki.Decode(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(ecPub).GetDerEncoded());
            var alg = new BelmeTo.AlgorithmIdentifier();
            alg.Decode(rsaAlg.GetDerEncoded());
            IVerificationProvider provider = new VerificationProvider();

            // An RSA signature algorithm over an EC key.
            Assert.NotEqual(ResultCode.Successful, provider.Verify(Data, rsaSig, alg, ecSpki).Code);

            // A signature algorithm the provider does not know.
            var unknown = new BelmeTo.AlgorithmIdentifier();
            // An OID assigned here by hand; only its being unknown to the provider matters.
            unknown.Algorithm.Value = "1.2.3.4";
            Assert.NotEqual(ResultCode.Successful, provider.Verify(Data, rsaSig, unknown, rsaSpki).Code);

            // ecdsa-with-SHA256 declared with a SHA-1 digest (CMS form, separate identifiers).
            var sid = new BelmeTo.CMS.SignatureAlgorithmIdentifier();
            sid.Decode(ecAlg.GetDerEncoded());
            var sha1 = new BelmeTo.CMS.DigestAlgorithmIdentifier();
            sha1.Algorithm.Value = "1.3.14.3.2.26";
            var sha256 = new BelmeTo.CMS.DigestAlgorithmIdentifier();
            sha256.Algorithm.Value = "2.16.840.1.101.3.4.2.1";
            // The same ECDSA signature must pass with the matching SHA-256 digest. So the SHA-1
            // failure comes from the mismatch, not from a bad signature.
            Assert.NotEqual(ResultCode.Successful, provider.Verify(Data, ecSig, sid, sha1, ecSpki).Code);
            Assert.Equal(ResultCode.Successful, provider.Verify(Data, ecSig, sid, sha256, ecSpki).Code);
        }
    }
}
