/*
 * Models an RSA public key as a sequence of the modulus followed by the public exponent, both big
 * integers created at construction and neither optional.
 */
namespace BelmeTo.Pkcs1
{
    public class RsaPublicKey : AsnSequence
    {
        private AsnBigInteger modulus = new AsnBigInteger();

        public AsnBigInteger Modulus
        {
            get { return modulus; }
        }
        private AsnBigInteger publicExponent = new AsnBigInteger();

        public AsnBigInteger PublicExponent
        {
            get { return publicExponent; }
        }

        public RsaPublicKey()
            : base()
        {
            this.members.Add(modulus);
            this.members.Add(publicExponent);
        }
    }
}
