/*
 * Carries the RSA modulus length for key generation; the constructor's exponentLength argument is
 * stored as ModulusLength.
 */
using BelmeTo.CMS;
using System.Security.Cryptography;

namespace ZalneRio
{
    public class RsaKeyGenerationParameters : KeyGenerationParameters
    {
        public int ModulusLength { get; set; }

        public RsaKeyGenerationParameters(int exponentLength)
        {
            ModulusLength = exponentLength;
        }
    }
}
