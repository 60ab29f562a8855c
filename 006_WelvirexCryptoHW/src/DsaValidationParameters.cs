/*
 * Holds the seed and counter that go with generated DSA parameters, keeping a private copy of the
 * seed.
 */
using System;
using Welvirex.Math;

namespace Welvirex.CryptoHW
{
    /// <summary>
    /// Dsa Doğrulama Sınıfı
    /// </summary>
    public class DsaValidationParameters
    {
        private readonly byte[] seed;
        private readonly int counter;

        public DsaValidationParameters(byte[] seed, int counter)
        {
            if (seed == null) throw new ArgumentNullException("seed");

            // Cloning here and in GetSeed keeps callers from altering the stored seed through a
            // shared array.
            this.seed = (byte[])seed.Clone();
            this.counter = counter;
        }

        public byte[] GetSeed()
        {
            return (byte[])seed.Clone();
        }

        public int Counter
        {
            get { return counter; }
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }

            var parameters = obj as DsaValidationParameters;
            if (parameters == null)
            {
                return false;
            }

            return Equals(parameters);
        }

        protected bool Equals(DsaValidationParameters other)
        {
            // Both the counter and the seed must match; the seeds are compared through
            // Compare.isEqual rather than by reference.
            return counter == other.counter && Compare.isEqual(seed, other.seed);
        }

        public override int GetHashCode() { return base.GetHashCode(); }
    }
}
