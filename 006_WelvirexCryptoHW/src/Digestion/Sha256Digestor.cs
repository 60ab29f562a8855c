/*
 * Fixes the device digest to SHA-256 with a 32-byte output; RsaPssSigner uses that length for both
 * the hash and the salt.
 */
using ZalneRio;
using BelmeTo.CMS;
using BelmeTo.X509;
using SeltaTo;
using SeltaTo.Flags;
using SeltaTo.DataTypes;

namespace Welvirex.CryptoHW.Digestion
{
    public class Sha256Digestor : DeviceDigest
    {
        public Sha256Digestor(Device device) : base(device)
        {
        }

        protected override Mechanism digestMec
        {
            get
            {
                return new Mechanism(CKM.SHA256);
            }
        }

        public override DigestAlgorithmIdentifier Algorithm 
        {
            get 
            { 
                DigestAlgorithmIdentifier result = new DigestAlgorithmIdentifier(); 
                // The DSA and ECDSA signers compare against this exact string to pick their
                // SHA-256 signature identifiers.
                result.Algorithm.Value = "2.16.840.1.101.3.4.2.1"; 
                return result; 
            }
        }

        public override int DigestLength 
        { 
            get 
            { 
                return 32; 
            }
        }
    }
}
