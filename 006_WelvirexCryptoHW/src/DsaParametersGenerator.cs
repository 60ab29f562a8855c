using System;
using Org.BouncyCastle.Security;

namespace Welvirex.CryptoHW
{
    /// <summary>
    /// DSA alan parametrelerini (p, q, g) yazılımda üretir; işi BouncyCastle'ın üreticisi yapar.
    /// </summary>
    public class DsaParametersGenerator
    {
        private readonly Org.BouncyCastle.Crypto.Generators.DsaParametersGenerator generator =
            new Org.BouncyCastle.Crypto.Generators.DsaParametersGenerator();

        /// <summary>
        /// size: p'nin bit uzunluğu, certainty: asallık testinin kesinliği. Rastgelelik kriptografik
        /// bir kaynaktan alınır; verilen System.Random kullanılmaz.
        /// </summary>
        public void Init(int size, int certainty, Random random)
        {
            generator.Init(size, certainty, new SecureRandom());
        }

        public DsaParameters GenerateParameters()
        {
            Org.BouncyCastle.Crypto.Parameters.DsaParameters p = generator.GenerateParameters();
            DsaValidationParameters validation = null;
            if (p.ValidationParameters != null)
                validation = new DsaValidationParameters(p.ValidationParameters.GetSeed(), p.ValidationParameters.Counter);
            return new DsaParameters(p.P, p.Q, p.G, validation);
        }
    }
}
