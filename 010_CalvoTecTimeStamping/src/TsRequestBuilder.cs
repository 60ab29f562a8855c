using System;
using System.Text;
using BelmeTo.X509.TimeStamp;
using ZalneRio;
using BelmeTo;
namespace CalvoTec.TimeStamping
{
    /// <summary>
    /// Data and Digestor must be set before BuildRequest is called; a null digest throws.
    /// </summary>
    class TsRequestBuilder : ZalneRio.IRequestBuilder
    {
        private byte[] data;
        private IDigest digest;
        private string nonce;

        public byte[] Data
        {
            set { data = value; }
        }

        public IDigest Digestor
        {
            set { digest = value; }
        }

        public string Nonce
        {
            get { return nonce; }
            set { nonce = value; }
        }

        public byte[] BuildRequest()
        {
                TimeStampReq req = new TimeStampReq();

                req.Nonce.Value = createNonce();
                // Stored so the caller can read the nonce back through Nonce after building.
                nonce = req.Nonce.Value;
                req.CertReq.Value = true;
                req.Version.Value = 1;


                req.MessageImprint.HashedMessage.Octet = digest.Digest(data); //gövdenin hash'i..
                // Copies the digest's AlgorithmIdentifier into the request by encoding and then
                // decoding it.
                req.MessageImprint.HashAlgorithm.Decode(digest.Algorithm.Encode()); //algoritma


                return req.Encode();
        }

        private string createNonce()
        {

            byte[] randomBytes = new byte[9];
            using (System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                random.GetBytes(randomBytes);
            }
            string s = "";
            foreach (byte b in randomBytes)
            {
                // Bytes get no zero padding: 0x0A and 0xFF give "a" and "ff", which becomes "AFF"
                // after ToUpper. So the nonce is 9 to 18 hex digits long.
                s = s + Convert.ToString(b, 16);
            }

            // A zero in front keeps the nonce positive: a first digit 8 to F would set the sign
            // bit, and "FF8…" is not a minimal INTEGER, which a time stamp server refuses.
            return "0" + s.ToUpper();
        }
    }
}
