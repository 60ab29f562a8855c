// Stand-in for the time-stamp authorities the library's clients (010_CalvoTecTimeStamping) post to:
// RFC 3161 over HTTP (application/timestamp-query -> application/timestamp-reply) signed with the
// test PKI's TSA certificate for the imprint asked (nonce echoed, certificate included when asked);
// the generic account check (Basic authorisation or the t_username/t_password headers of
// TimeStampRequestSender), the KamuSM Identity header check (as Kamusm/KamusmV2 ZDHazirlayici build
// it), and the XML time-stamp service that WelvirexTsHandler posts the raw data to.
using System.Text;
using System.Security;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cmp;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;

namespace StandIn
{
    public class TimeStampAuthority
    {
        private readonly StandInPki pki;
        private long serial = 1;

        public TimeStampAuthority(StandInPki pki)
        {
            this.pki = pki;
        }

        /// <summary>
        /// Checks the generic sender's account: "Authorization: Basic base64(user:password)" (ISO-8859-1) or the headers
        /// t_username / t_password. True when the PKI sets no TSA user.
        /// </summary>
        public bool CheckAccount(string authorization, string headerUser, string headerPassword)
        {
            if (pki.TsaUser == null)
                return true;
            string user = headerUser, password = headerPassword;
            if (authorization != null && authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                string pair;
                try
                {
                    pair = Encoding.Latin1.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                }
                catch (FormatException)
                {
                    return false;
                }
                int i = pair.IndexOf(':');
                if (i < 0)
                    return false;
                user = pair.Substring(0, i);
                password = pair.Substring(i + 1);
            }
            return user == pki.TsaUser && password == (pki.TsaPassword ?? "");
        }

        /// <summary>
        /// Checks a KamuSM Identity header against the imprint of the request: hex of DER SEQUENCE { INTEGER customer
        /// number, OCTET STRING salt, INTEGER iterations, OCTET STRING iv, OCTET STRING AES-256-CBC/PKCS7 of the
        /// imprint }, the key PBKDF2-HMAC-SHA1 over the ASCII password. Returns null when valid, else why not.
        /// </summary>
        public string CheckIdentity(string identity, byte[] imprint)
        {
            if (string.IsNullOrEmpty(identity))
                return "Identity header missing";
            try
            {
                var seq = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(Hex.Decode(identity)));
                int customer = DerInteger.GetInstance(seq[0]).IntValueExact;
                byte[] salt = Asn1OctetString.GetInstance(seq[1]).GetOctets();
                int iterations = DerInteger.GetInstance(seq[2]).IntValueExact;
                byte[] iv = Asn1OctetString.GetInstance(seq[3]).GetOctets();
                byte[] encrypted = Asn1OctetString.GetInstance(seq[4]).GetOctets();
                if (customer != pki.KamusmCustomerNo)
                    return "Unknown customer number " + customer;
                var kdf = new Pkcs5S2ParametersGenerator();
                kdf.Init(Encoding.ASCII.GetBytes(pki.KamusmPassword ?? ""), salt, iterations);
                var key = (KeyParameter)kdf.GenerateDerivedMacParameters(256);
                var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new AesEngine()), new Pkcs7Padding());
                cipher.Init(false, new ParametersWithIV(key, iv));
                byte[] plain;
                try
                {
                    plain = cipher.DoFinal(encrypted);
                }
                catch (InvalidCipherTextException)
                {
                    return "Identity does not decrypt (wrong password)";
                }
                if (!plain.SequenceEqual(imprint))
                    return "Identity does not match the imprint (wrong password)";
                return null;
            }
            catch (Exception e)
            {
                return "Identity header invalid: " + e.Message;
            }
        }

        /// <summary>RFC 3161 answer for a DER TimeStampReq; a check that returns a reason (not null) gives a rejection response.</summary>
        public byte[] Answer(byte[] requestBytes, Func<TimeStampRequest, string> check = null)
        {
            TimeStampRequest request;
            try
            {
                request = new TimeStampRequest(requestBytes);
            }
            catch (Exception)
            {
                return ResponseGenerator().GenerateFailResponse(PkiStatus.Rejection, PkiFailureInfo.BadDataFormat,
                    "Request is not a TimeStampReq").GetEncoded();
            }
            string reason = check == null ? null : check(request);
            if (reason != null)
                return ResponseGenerator().GenerateFailResponse(PkiStatus.Rejection, PkiFailureInfo.BadRequest, reason).GetEncoded();
            return ResponseGenerator().Generate(request, NextSerial(), DateTime.UtcNow).GetEncoded();
        }

        /// <summary>
        /// The XML time-stamp service: the body is the data itself; it is hashed with SHA-256 and stamped. Returns
        /// &lt;r&gt;&lt;Code&gt;0&lt;/Code&gt;&lt;Message&gt;Base64 of the TimeStampToken&lt;/Message&gt;&lt;/r&gt;, or a
        /// nonzero Code with the reason as Message.
        /// </summary>
        public string AnswerXml(byte[] data)
        {
            string code, message;
            if (data == null || data.Length == 0)
            {
                code = "1";
                message = "Zaman damgalanacak veri yok";
            }
            else
            {
                byte[] hash = DigestUtilities.CalculateDigest("SHA-256", data);
                var requestGenerator = new TimeStampRequestGenerator();
                requestGenerator.SetCertReq(true);
                var request = requestGenerator.Generate(TspAlgorithms.Sha256, hash);
                request.Validate(TspAlgorithms.Allowed, null, null);
                TimeStampToken token = TokenGenerator().Generate(request, NextSerial(), DateTime.UtcNow);
                code = "0";
                message = Convert.ToBase64String(token.GetEncoded());
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><r><Code>" + code + "</Code><Message>" +
                SecurityElement.Escape(message) + "</Message></r>";
        }

        private BigInteger NextSerial()
        {
            return BigInteger.ValueOf(Interlocked.Increment(ref serial));
        }

        private TimeStampTokenGenerator TokenGenerator()
        {
            if (pki.Tsa == null)
                throw new InvalidOperationException("The PKI has no TSA credential");
            var gen = new TimeStampTokenGenerator(pki.Tsa.PrivateKey, pki.Tsa.Certificate, TspAlgorithms.Sha256, pki.TsaPolicy);
            gen.Resolution = Resolution.R_MILLISECONDS;
            gen.SetCertificates(CollectionUtilities.CreateStore<X509Certificate>(pki.ChainOf(pki.Tsa.Certificate)));
            return gen;
        }

        private TimeStampResponseGenerator ResponseGenerator()
        {
            return new TimeStampResponseGenerator(TokenGenerator(), TspAlgorithms.Allowed);
        }
    }
}
