/*
 * Base for each single certificate check. Process judges one certificate, and a check can queue
 * further certificates through addCertificate, which CertificateValidator then validates
 * recursively with the same instance. CertificateValidationSet.GetList supplies the signature info
 * and configuration before Process runs.
 */
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Config;
using System.Collections.Generic;

namespace CalvoTec
{
    internal abstract class ValidationMemberBase : IConfigurable
    {
        protected SignatureInfo signatureInfo;

        public abstract Result Process(CertificateInfo certInfo);

        private WelvirexConfig config;
        public WelvirexConfig Config
        {
            get { return config ?? WelvirexConfig.DefaultConfig; }
            set { config = value; }
        }
        
        /// <summary>
        /// Created empty in the constructor and never reassigned, so CertificatesToBeValidated is
        /// never null.
        /// </summary>
        private List<CertificateTypeAndInfo> certificatesToBeValidated;

        /// <summary>
        /// With no signature info attached, members behave as if checking an unsigned (None) one.
        /// </summary>
        protected SignatureType signatureType
        {
            get { return signatureInfo == null ? SignatureType.None : signatureInfo.SignatureType; }
        }

        /// <summary>
        /// Virtual, so a derived check can do more when GetList hands over the signature info.
        /// </summary>
        internal virtual void SetSignatureInfo(SignatureInfo signatureInfo)
        {
            this.signatureInfo = signatureInfo;
        }

        protected ValidationMemberBase()
        {
            certificatesToBeValidated = new List<CertificateTypeAndInfo>();
        }

        protected void addCertificate(CertificateType type, CertificateInfo value)
        {
            certificatesToBeValidated.Add(new CertificateTypeAndInfo(type, value));
        }

        protected void addCertificate(CertificateTypeAndInfo certInf)
        {
            certificatesToBeValidated.Add(certInf);
        }

        internal List<CertificateTypeAndInfo> CertificatesToBeValidated
        {
            get { return certificatesToBeValidated; }
        }
    }
}
