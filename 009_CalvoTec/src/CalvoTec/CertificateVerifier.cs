/*
 * Checks a certificate's signature cryptographically against its issuer's public key. Verify first
 * finds the issuer through the given root store, or by download for an external store when
 * enabled, then hands the encoded TBS part, the signature value and the algorithm to the
 * verification provider.
 */
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.BasicInterfaces;
using CalvoTec.Validation.Root.Store;

namespace CalvoTec
{
    class CertificateVerifier : IVerifier
    {
        private CertificateInfo issuerCert;
        private CertificateInfo subjectCert;
        private RootCertificateStoreBase store;

        internal CertificateInfo Certificate
        {
            get { return subjectCert; }
        }

        /// <summary>
        /// Holds the issuer found by the most recent Verify; it is null before Verify runs or when
        /// no issuer was found.
        /// </summary>
        internal CertificateInfo Root
        {
            get { return issuerCert; }
        }

        internal CertificateVerifier(CertificateInfo subjectCert, RootCertificateStoreBase store)
        {
            this.subjectCert = subjectCert;
            this.store = store;
        }

        public Result Verify(IVerificationProvider provider)
        {
            Result r = new Result(this, ResultCode.SUCCESSFUL);
            Certificate sertifika = subjectCert.ToAsnCertificate();
            issuerCert = GetIssuerCert(store, subjectCert);

            if (issuerCert == null) // Kök sertifikayı kendimiz store'dan bulamadık
            {
                // A missing issuer is reported as SECOND_TRY, except for store type ARSIV, which
                // yields INTERNAL_ERROR.
                ResultCode resultCode = ResultCode.SECOND_TRY;
                if (store.GetStoreType() == "ARSIV")
                {
                    resultCode = ResultCode.INTERNAL_ERROR;
                }
                return ResultReturner.ReturnFailed(r, "Kök sertifika store'da bulunamadi! (" + store.GetStoreType() + ")", resultCode);
            }
            // The provider's own result replaces r, so its code decides success, and only the
            // message is set below.
            r = provider.Verify(sertifika.TbsCertificate.Encode(), sertifika.SignatureValue.OctetString, sertifika.SignatureAlgorithm, issuerCert.ToAsnCertificate().TbsCertificate.SubjectPublicKeyInfo);
            if (r.Code == ResultCode.SUCCESSFUL)
            {
                r.Message = "Sertifika imzası kriptografik geçerli";
                return r;
            }
            else
            {
                return ResultReturner.ReturnFailed(r, "Sertifika imzası kriptografik olarak geçerli değil!");
            }
        }

        /// <summary>
        /// For an external store with DownloadESHSCert enabled, a downloaded issuer is used first
        /// and a null download falls back to the store lookup; any other store is only looked up.
        /// </summary>
        private CertificateInfo GetIssuerCert(RootCertificateStoreBase s, CertificateInfo c)
        {
            if (s is ExternalRootCertificateStore)
            {
                if (s.Config.DownloadESHSCert)
                {
                    CertificateInfo ci = c.DownloadIssuerCert(s.Config.GetCertProxy());
                    if (ci != null)
                    {
                        return ci;
                    }
                }
                return s.GetIssuerCert(c);
            }
            else
            {
                return s.GetIssuerCert(c);
            }
        }
    }
}
