/*
 * Immutable holder for DSA domain parameters P, Q and G plus optional validation data. The
 * constructor rejects null P, Q or G, so the getters never return null for those three.
 */
using System;
using Welvirex.Math;
using Org.BouncyCastle.Math;

namespace Welvirex.CryptoHW
{
    /// <summary>
    /// Dsa Parametre sınıfı.
    /// </summary>
    public class DsaParameters
    {
        private readonly BigInteger p;
        private readonly BigInteger q;
        private readonly BigInteger g;
        private readonly DsaValidationParameters validation;

        public DsaParameters(BigInteger p, BigInteger q, BigInteger g)
            : this(p, q, g, null)
        {
        }

        /// <summary>
        /// parameters may be null, which is what the three-argument constructor passes.
        /// </summary>
        public DsaParameters(BigInteger p, BigInteger q, BigInteger g, DsaValidationParameters parameters)
        {
            if (p == null)
                throw new ArgumentNullException("p");
            if (q == null)
                throw new ArgumentNullException("q");
            if (g == null)
                throw new ArgumentNullException("g");

            this.p = p;
            this.q = q;
            this.g = g;
            validation = parameters;
        }

        public BigInteger P
        {
            get { return p; }
        }

        public BigInteger Q
        {
            get { return q; }
        }

        public BigInteger G
        {
            get { return g; }
        }

        public DsaValidationParameters ValidationParameters
        {
            get { return validation; }
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }

            var parameters = obj as DsaParameters;
            if (parameters == null)
            {
                return false;
            }

            return Equals(parameters);
        }

        /// <summary>
        /// Validation data is not compared, so two sets with the same P, Q and G are equal even
        /// when only one of them has a seed and counter.
        /// </summary>
        protected bool Equals(DsaParameters other)
        {
            return p.Equals(other.p) && q.Equals(other.q) && g.Equals(other.g);
        }

        public override int GetHashCode()
        {
            // XOR of the three hashes stays consistent with Equals, since it also ignores the
            // validation data.
            return p.GetHashCode() ^ q.GetHashCode() ^ g.GetHashCode();
        }
    }
}
