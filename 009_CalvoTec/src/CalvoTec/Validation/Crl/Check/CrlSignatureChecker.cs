/*
 * Checks the signature of a DER-encoded CRL by finding the certificate that issued it and
 * verifying the list with that certificate. When the signature embeds certificates, the issuer is
 * looked up among them. Otherwise it may be fetched through the current certificate's
 * DownloadIssuerCert, and failing that it is looked up in the root source by the CRL's authority
 * key identifier. The result is a success carrying the verifier's result as an inner result, or a
 * failure when no issuer certificate is found.
 */
using System;

using BelmeTo;
using BelmeTo.X509;
using BelmeTo.Extras;
using ZalneRio;
using CalvoTec.Validation.Root;

namespace CalvoTec.Validation.Crl.Check
{
    internal class CrlSignatureChecker : SignatureCheckerBase
    {
        private CertificateInfo currCert;

        internal CrlSignatureChecker(SignatureInfo signatureInfo, CertificateInfo currCert) : 
            base(signatureInfo)
        {
            this.currCert = currCert;
        }

        public override Result Check(byte[] crl)
        {
            Result checkResult = new Result(this, ResultCode.Success);

            CertificateListLite certificateList = new CertificateListLite();
            certificateList.Decode(crl);

            AuthorityKeyIdentifier authorityKeyIdentifier = new AuthorityKeyIdentifier();
            // The CRL's authority key identifier, Base64-encoded, is the lookup key used below
            // when the issuer is not resolved from currCert.
            authorityKeyIdentifier.Decode(BelmeTo.Utils.GetExtensionByOid(certificateList.TbsCertList.CrlExtensions, CrlExtensions.AuthorityKeyIdentifier).ExtnValue.Octet);

            RootSource rs = null;
            CertificateInfo certInfo = null;

            if (signatureInfo.CertificateValues != null && signatureInfo.CertificateValues.Count > 0)
            {
                rs = new RootSource(this.signatureInfo);
                // With embedded certificates, a known current certificate is resolved through its
                // issuer; otherwise the key identifier is used.
                if (this.currCert != null)
                    certInfo = rs.GetIssuerCert(this.currCert);
                else
                    certInfo = rs.GetCert(Convert.ToBase64String(authorityKeyIdentifier.KeyIdentifier.Octet)); 
            }
            else
            {
                rs = new RootSource();
                // A download is tried only when the config allows it and a current certificate
                // exists. A null download falls through to the key identifier lookup.
                if (Config.DownloadESHSCert && this.currCert != null)
                    certInfo = this.currCert.DownloadIssuerCert(Config.GetCertProxy());

                if (certInfo == null)
                    certInfo = rs.GetCert(Convert.ToBase64String(authorityKeyIdentifier.KeyIdentifier.Octet));
            }

            if (certInfo == null)
                return ResultReturner.ReturnFailed(checkResult, "SİL imzacı sertifikası bulunamadı!");
            else
                checkResult.Message = "SİL imzacı sertifikası bulundu!";

            CrlVerifier crlVerifier = new CrlVerifier(certificateList, certInfo.ToAsnCertificate());
            // The verification outcome is added as an inner result, so checkResult's own code
            // stays Success here. Callers must read the inner result to learn whether the
            // signature held.
            checkResult.AddInnerResult(crlVerifier.Verify(Config.VerificationProvider));

            return checkResult;
        }
    }
}
