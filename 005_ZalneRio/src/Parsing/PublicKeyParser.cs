using BelmeTo.Pkcs1;

namespace ZalneRio.Parsing
{
    /// <summary>
    /// Bu sınıf public key bilgisinin binary 
    /// haliyle girdi olarak alıp, 
    /// Modulus ve PublicExponent bilgisini
    /// binary halinde ifade eder.
    /// Sınıf oluşturulurken modulus ve publickey bilgileri parse edilmektedir.
    /// </summary>
    public class PublicKeyParser
    {
        /// <summary>
        /// Constructor metodu içerisinde parse işlemleri gerçekleştirilyor. 
        /// </summary>
        /// <param name="encodedRsaPublicKey"></param>
        public PublicKeyParser(byte[] encodedRsaPublicKey)
        {
            // Decoding happens eagerly, so a malformed key throws from the constructor rather than
            // from Modulus or PublicExponent.
            rsa = new RsaPublicKey();
            rsa.Decode(encodedRsaPublicKey);
        }
        private RsaPublicKey rsa;

        /// <summary>
        /// RSA Public keyin modulus değeri
        /// </summary>
        public byte[] Modulus { get { return rsa.Modulus.OctetString; } }
        /// <summary>
        /// RSA public keyin public exponent değeri
        /// </summary>
        public byte[] PublicExponent { get { return rsa.PublicExponent.OctetString; } }
    }
}
