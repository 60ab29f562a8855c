/*
 * Checks the signature of a basic OCSP response against each certificate embedded in that
 * response. The constructor decodes the raw bytes once, so malformed input fails at construction.
 * Verify decodes the same bytes again as a generic sequence to get the encoding of the signed
 * part, then tries each embedded certificate's public key through the provider. The first
 * certificate that verifies is exposed through CertificateInfo, which stays null until Verify
 * succeeds.
 */
using BelmeTo;
using BelmeTo.X509;
using ZalneRio.BasicInterfaces;
using System;

namespace ZalneRio
{
    public class BasicOcspResponseVerifier : IVerifier
    {
        private byte[] data;
        private BasicOCSPResponse basicOcspResponse;

        private CertificateInfo certInfo;
        public CertificateInfo CertificateInfo
        {
            get { return certInfo; }
        }

        public BasicOcspResponseVerifier(byte[] data)
        {
            this.data = data;

            try
            {
                basicOcspResponse = new BasicOCSPResponse();
                basicOcspResponse.Decode(data); // Were are decoding whole data...
            }
            catch (Exception)
            {

                throw new Exception("OCSP Response u decode edilemiyor");
            }

        }

        public Result Verify(IVerificationProvider provider)
        {

            SequenceOfOpenType respsData = new SequenceOfOpenType();
            respsData.Decode(this.data);

            // Element 0 of the outer sequence is the signed response data, and its encoding is the
            // input the signature is checked over.
            byte[] rdata = respsData[0].Encode();


            bool isVerified = false;
            foreach (Certificate cert in basicOcspResponse.Certs)
            {
                try
                {
                    isVerified = provider.Verify(rdata,
                        basicOcspResponse.Signature.OctetString,
                        basicOcspResponse.SignatureAlgorithm, cert.TbsCertificate.SubjectPublicKeyInfo)
                        .Code == ResultCode.Success;

                }
                catch (Exception)
                {
                    // An exception from the provider for one certificate counts as a non-match, so
                    // the remaining certificates are still tried.
                    continue;
                }

                if (isVerified)
                {
                    certInfo = new CertificateInfo(cert);
                    return new Result(this, "Ocsp cevabı üzerindeki imza kriptografik olarak geçerli", ResultCode.Success);
                }
            }

            return ResultReturner.ReturnFailed(new Result(this, ResultCode.Success), "Ocsp cevabı üzerindeki imza kriptografik olarak geçersiz", ResultCode.Failed);
        }
    }
}
