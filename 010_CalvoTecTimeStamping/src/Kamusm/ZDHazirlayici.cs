/*
 * Produces two things for one hash: the DER time-stamp request returned by hazirla, and an
 * Identity string read afterwards through getKimlikBilgisi. For the Identity string, an AES-256
 * key is derived from the ASCII password with PKCS#5 v2 over a random 8-byte salt and 100
 * iterations. The hash is encrypted in CBC mode with PKCS#7 padding under a random 16-byte IV.
 * User number, salt, iteration count, IV and ciphertext are wrapped in an ESYAReqExt, and its
 * encoding is hex-encoded. The key and iv fields are shared state that _kimlikBilgisiOlustur fills
 * before createCipher reads them.
 */
using System;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.IO;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using System.IO;

namespace CalvoTec.TimeStamping.Kamusm
{
    
    /// <summary>
    /// Builds an RFC 3161 request, under the given digest OID, for a hash that is already
    /// computed. As a side effect it builds the hex Identity string from the password
    /// and that hash.
    /// </summary>
    public class ZDHazirlayici
    {
        /// <summary>
        /// key is replaced by the derived key and iv is filled in place with random bytes on each
        /// _kimlikBilgisiOlustur call. createCipher runs only after both are filled, so their
        /// initial contents are not used.
        /// </summary>
        private byte[] key = new byte[16];
        private byte[] iv = new byte[16];
        /// <summary>
        /// The iteration count is also written into ESYAReqExt, and the key size in bits sets the
        /// AES key length: 256 bits, or 32 bytes.
        /// </summary>
        private int mIterationCount = 100;
        private int mKeySize = 256;
        
        private byte[] mDamgalanacak;
        private int mKullaniciNo;
        private string mParola;
        private string mKimlikBilgisi;
        private string mOzetAlgoritmasi;

        private TimeStampRequest mTSRequest;
        /// <summary>
        /// Requested policy OID, written into each request by hazirla.
        /// </summary>
        public DerObjectIdentifier TSP_id_ts_policy = new DerObjectIdentifier("2.16.792.1.2.1.1.5.7.3.1");

        /// <summary>
        /// aOzetAlgoritmasi is the OID of the digest that produced aDamgalanacak.
        /// </summary>
        public ZDHazirlayici(byte[] aDamgalanacak, int aKullaniciNo, string aParola, string aOzetAlgoritmasi)
        {
            mDamgalanacak = aDamgalanacak;
            mKullaniciNo = aKullaniciNo;
            mParola = aParola;
            mOzetAlgoritmasi = aOzetAlgoritmasi;
        }

        public byte[] hazirla()
        {
            try
            {
                TimeStampRequestGenerator tsq = new TimeStampRequestGenerator();
                // Built before the request so that getKimlikBilgisi, which only returns this
                // stored value, has something to return; before hazirla runs it returns null.
                mKimlikBilgisi = _kimlikBilgisiOlustur(mDamgalanacak);

                // Asks the server to include its signing certificate in the returned token.
                tsq.SetCertReq(true);

                tsq.SetReqPolicy(TSP_id_ts_policy.ToString());               

                // The input bytes are sent as the hashed message under the identifier of the
                // digest that produced them.
                mTSRequest = tsq.Generate(mOzetAlgoritmasi, mDamgalanacak, BigInteger.ValueOf(20));

                // Encodes the request, including the constant nonce 20 given to Generate.
                return mTSRequest.GetEncoded();
            }
            catch (Exception ex)
            {
                // A failure while building either the identity or the request is rethrown as a
                // plain Exception with only the inner message.
                throw new Exception("Hazirla fonksiyonunda hata olustu: " + ex.Message);
            }

        }

        public string getKimlikBilgisi()
        {
            return mKimlikBilgisi;
        }

        private String _kimlikBilgisiOlustur(byte[] aOzet)
        {
            try
            {
                // Salt and IV come from a new SecureRandom on each call, so two requests for the
                // same hash and password still give different Identity strings.
                byte[] salt = new byte[8];
                SecureRandom secRan = new SecureRandom();
                secRan.NextBytes(salt);
                secRan.NextBytes(iv);

                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                
                // ASCIIEncoding turns each character outside ASCII into '?', so passwords that
                // differ only in such characters derive the same key.
                byte[] passwordBytes = asciiEncoding.GetBytes(mParola);

                byte[] messageDigest = aOzet;
                Pkcs5S2ParametersGenerator Generator = new Pkcs5S2ParametersGenerator();

                Generator.Init(passwordBytes, salt, mIterationCount);

                // With mKeySize 256 the derived key is 32 bytes. The cast holds because
                // GenerateDerivedMacParameters returns a KeyParameter.
                KeyParameter cipherParameters = (KeyParameter)(Generator.GenerateDerivedMacParameters(mKeySize));

                // assign key to AES key array
                key = cipherParameters.GetKey();

                // read clear bytes
                MemoryStream in1 = new MemoryStream(messageDigest, false);

                // write encrypted bytes
                MemoryStream out1 = new MemoryStream();

                // create cipher
                IBufferedCipher cipher = createCipher(true);

                // Reading from the CipherStream yields the encrypted hash. PKCS#7 always adds
                // padding, so a 32-byte SHA-256 hash becomes 48 bytes and a 20-byte SHA-1 hash
                // becomes 32.
                CipherStream cipherStream = new CipherStream(in1, cipher, null);

                // encrpyt them
                int numRead = 0;

                // build output stream1 which is encrypted content
                while ((numRead = cipherStream.ReadByte()) >= 0)
                {
                    out1.WriteByte((byte)numRead);
                }
                out1.Close();
                cipherStream.Close();

                Byte[] intermediate = out1.ToArray();

                // Members go in this order: user number, salt, iteration count, IV, ciphertext.
                CalvoTec.TimeStamping.KamusmV2.ESYAReqExt eTsRequesrEx = new CalvoTec.TimeStamping.KamusmV2.ESYAReqExt(mKullaniciNo, salt, mIterationCount, iv, intermediate);

                //****************************kodlama
                Byte[] msgBytes = eTsRequesrEx.Encode();
                StringBuilder sb1 = new StringBuilder();

                // convert
                for (int i = 0; i < msgBytes.Length; i++)
                {
                    // Each byte becomes two lowercase hex digits, for example 0x0A gives "0a", so
                    // the string is twice the length of the encoding.
                    sb1.Append(msgBytes[i].ToString("x2"));
                }

                // generate ESYAReqEx
                return sb1.ToString();

            }
            catch (Exception e)
            {
                throw new Exception("_kimlikBilgisiOlustur Fonksiyonunda hata olustu: " + e.Message);
            }
        }

        public TimeStampRequest getTSRequest()
        {
            return mTSRequest;
        }

        private IBufferedCipher createCipher(Boolean forEncryption)
        {
            try
            {
                // build cipher
                IBufferedCipher out1 = new PaddedBufferedBlockCipher(new CbcBlockCipher(new AesEngine()), new Pkcs7Padding());

                // Takes the first mKeySize / 8 = 32 bytes of key as the AES key, and all 16 bytes
                // of iv.
                KeyParameter key1 = ParameterUtilities.CreateKeyParameter("AES", key, 0, mKeySize / 8);

                out1.Init(true, new ParametersWithIV(key1, iv, 0, 16));

                return out1;
            }
            catch (Exception e)
            {
                throw new Exception("createCipher fonksiyonunda hata olustu: " + e.Message);
            }
        }
    }
}
