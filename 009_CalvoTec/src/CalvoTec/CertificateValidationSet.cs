/*
 * Builds the ordered list of checks run against one certificate, picking a fixed recipe by the
 * certificate's role: signer, MaliMuhurMu signer, CRL signer, OCSP signer, time-stamping, root or
 * sub-root. GetList chooses the recipe and may put a reference-value check in front of it for
 * long-term signature formats. It also drops the signing-certificate reference check when a bare
 * certificate is validated through a SignatureInfoProxy. Finally it hands every member the
 * signature info and this set's configuration. In the signer, MaliMuhurMu, CRL, time-stamp and
 * sub-root recipes, the revocation step depends on which revocation sources the certificate lists,
 * and the configured RevocationCheck is used only when both CRL and OCSP sources exist. Order
 * matters, because CertificateValidator stops at the first failing member.
 */
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Config;
using CalvoTec.Validation;
using CalvoTec.Validation.Root.Check;
using System;
using System.Collections.Generic;

namespace CalvoTec
{
    internal class CertificateValidationSet : IConfigurable
    {
        private WelvirexConfig config;
        public WelvirexConfig Config
        {
            // An unset config is not an error: the shared default configuration is returned until
            // something assigns one.
            get { return config ?? WelvirexConfig.DefaultConfig; }
            set { config = value; }
        }

        #region Creation Methods

        /// <summary>
        /// Recipe for an ordinary signing certificate. The qualification, signing-certificate
        /// reference and non-repudiation checks are each switched by Config; after them come the
        /// signature check, validity at the given time, the digital-signature key usage check and,
        /// if the certificate lists any revocation source, a revocation check.
        /// </summary>
        public List<ValidationMemberBase> SignerCertificateMembers(DateTime time, IVerificationProvider verifier, CertificateInfo certificateInfo)
        {
            List<ValidationMemberBase> v = new List<ValidationMemberBase>();
            // Either qualification flag enables the same single QualificationCheck, which is added
            // once even when both flags are set.
            if (Config.TKQualificationCheck || Config.ETSIQualificationCheck)
            {
                v.Add(new QualificationCheck());
            }
            if (Config.SigningCertificateReferenceCheck)
            {
                v.Add(new SigningCertificateCheck());
            }
            if (Config.NonRepudiationCheck)
            {
                v.Add(new KeyUsageCheck(KeyUsageFlags.NonRepudiation));
            }
            v.Add(new CertificateSignatureCheck(verifier));
            v.Add(new ValidityTimeCheck(time));
            v.Add(new KeyUsageCheck(KeyUsageFlags.DigitalSignature));

            // Presence is judged by null only, so any non-null value counts as a source.
            bool hasCRLs = certificateInfo.CRLDistributionPoints != null;
            bool hasOCSP = certificateInfo.OCSPAddresses != null;

            // Type selection example: with CRL points set and OCSP null, types starts as CRL_OCSP
            // and the second test sets it to CRL. OCSP alone gives OCSP. Only with both sources
            // does CRL_OCSP survive, and then the configured RevocationCheck replaces it. With
            // neither source, no revocation check is added.
            if (hasCRLs || hasOCSP)
            {
                RevocationCheckTypes types = RevocationCheckTypes.CRL_OCSP;
                if (!hasCRLs)
                {
                    types = RevocationCheckTypes.OCSP;
                }
                if (!hasOCSP)
                {
                    types = RevocationCheckTypes.CRL;
                }

                if (types == RevocationCheckTypes.CRL_OCSP)
                {
                    types = Config.RevocationCheck;
                }
                v.Add(CertificateRevocationCheckFactory.GetInstance(types, time, verifier, false));
            }
            return v;
        }

        /// <summary>
        /// Same as the signer recipe without the qualification and non-repudiation checks; GetList
        /// chooses it when the signing certificate's MaliMuhurMu flag is set.
        /// </summary>
        public List<ValidationMemberBase> MaliMuhurCertificateMembers(DateTime time, IVerificationProvider verifier, CertificateInfo certificateInfo)
        {
            List<ValidationMemberBase> v = new List<ValidationMemberBase>();
            
            if (Config.SigningCertificateReferenceCheck)
            {
                v.Add(new SigningCertificateCheck());
            }
            v.Add(new CertificateSignatureCheck(verifier));
            v.Add(new ValidityTimeCheck(time));
            v.Add(new KeyUsageCheck(KeyUsageFlags.DigitalSignature));

            bool hasCRLs = certificateInfo.CRLDistributionPoints != null;
            bool hasOCSP = certificateInfo.OCSPAddresses != null;

            if (hasCRLs || hasOCSP)
            {
                RevocationCheckTypes types = RevocationCheckTypes.CRL_OCSP;
                if (!hasCRLs)
                {
                    types = RevocationCheckTypes.OCSP;
                }
                if (!hasOCSP)
                {
                    types = RevocationCheckTypes.CRL;
                }

                if (types == RevocationCheckTypes.CRL_OCSP)
                {
                    types = Config.RevocationCheck;
                }
                v.Add(CertificateRevocationCheckFactory.GetInstance(types, time, verifier, false));
            }
            return v;
        }

        /// <summary>
        /// Time-stamping recipe, which requires the timeStamping extended key usage instead of a
        /// key usage bit. Unlike the signer recipe, a non-root certificate gets a revocation check
        /// even when it lists no sources: then both flags are false, the first test sets OCSP and
        /// the second overwrites it with CRL.
        /// </summary>
        private List<ValidationMemberBase> TimeStampCertificateMembers(DateTime time, IVerificationProvider verifier, CertificateInfo certificateInfo)
        {
            List<ValidationMemberBase> v = new List<ValidationMemberBase>();
            v.Add(new CertificateSignatureCheck(verifier));
            v.Add(new ValidityTimeCheck(time));
            v.Add(new ExtendedKeyUsageCheck(ExtKeyUsageType.timeStamping));

            bool hasCRLs = certificateInfo.CRLDistributionPoints != null;
            bool hasOCSP = certificateInfo.OCSPAddresses != null;
            if (!certificateInfo.IsRoot || hasCRLs || hasOCSP)
            {
                RevocationCheckTypes types = RevocationCheckTypes.CRL_OCSP;
                if (!hasCRLs)
                {
                    types = RevocationCheckTypes.OCSP;
                }
                if (!hasOCSP)
                {
                    types = RevocationCheckTypes.CRL;
                }

                if (types == RevocationCheckTypes.CRL_OCSP)
                {
                    types = Config.RevocationCheck;
                }
                v.Add(CertificateRevocationCheckFactory.GetInstance(types, time, verifier, false));
            }
            
            // A root time-stamping certificate also gets a basic-constraints check, appended after
            // the revocation step.
            if (certificateInfo.IsRoot)
            {
                v.Add(new BasicConstraintsCheck(true));
            }

            return v;
        }

        /// <summary>
        /// OCSP responder recipe, which requires the OCSPSigning extended key usage. Its revocation
        /// check is always of CRL type, never OCSP, whichever sources are listed. Here basic
        /// constraints come before revocation, the reverse of the time-stamp and CRL recipes.
        /// </summary>
        private List<ValidationMemberBase> OcspCertificateMembers(DateTime time, IVerificationProvider verifier, CertificateInfo certificateInfo)
        {
            List<ValidationMemberBase> v = new List<ValidationMemberBase>();
            v.Add(new CertificateSignatureCheck(verifier));
            v.Add(new ValidityTimeCheck(time));
            v.Add(new ExtendedKeyUsageCheck(ExtKeyUsageType.OCSPSigning));
            if (certificateInfo.IsRoot)
            {
                v.Add(new BasicConstraintsCheck(true));
            }
            if (!certificateInfo.IsRoot || certificateInfo.CRLDistributionPoints != null || certificateInfo.OCSPAddresses != null)
            {
                // Kök sertifika ise ve hem CRL hem OCSP bilgisi yoksa bu check'e gerek yok
                v.Add(CertificateRevocationCheckFactory.GetInstance(RevocationCheckTypes.CRL, time, verifier, false));
            }

            return v;
        }


        /// <summary>
        /// CRL issuer recipe, which requires the CrlSign key usage; its revocation and root
        /// handling follow the time-stamping recipe step for step.
        /// </summary>
        private List<ValidationMemberBase> CrlCertificateMembers(DateTime time, IVerificationProvider verifier, CertificateInfo certificateInfo)
        {
            List<ValidationMemberBase> v = new List<ValidationMemberBase>();
            v.Add(new CertificateSignatureCheck(verifier));
            v.Add(new ValidityTimeCheck(time));
            v.Add(new KeyUsageCheck(KeyUsageFlags.CrlSign));

            bool hasCRLs = certificateInfo.CRLDistributionPoints != null;
            bool hasOCSP = certificateInfo.OCSPAddresses != null;
            if (!certificateInfo.IsRoot || hasCRLs || hasOCSP)
            {
                RevocationCheckTypes types = RevocationCheckTypes.CRL_OCSP;
                if (!hasCRLs)
                {
                    types = RevocationCheckTypes.OCSP;
                }
                if (!hasOCSP)
                {
                    types = RevocationCheckTypes.CRL;
                }

                if (types == RevocationCheckTypes.CRL_OCSP)
                {
                    types = Config.RevocationCheck;
                }
                v.Add(CertificateRevocationCheckFactory.GetInstance(types, time, verifier, false));
            }
            
            if (certificateInfo.IsRoot)
            {
                v.Add(new BasicConstraintsCheck(true));
            }
            
            return v;
        }

        /// <summary>
        /// Trust-anchor recipe for a self-rooted certificate. KeyCertSign usage and basic
        /// constraints are always checked, revocation only when a source is listed, and
        /// TrustedRootsCheck runs last.
        /// </summary>
        private List<ValidationMemberBase> RootCertificateMembers(DateTime time, IVerificationProvider verifier, CertificateInfo certificateInfo)
        {
            List<ValidationMemberBase> v = new List<ValidationMemberBase>();
            v.Add(new CertificateSignatureCheck(verifier));
            v.Add(new ValidityTimeCheck(time));
            v.Add(new KeyUsageCheck(KeyUsageFlags.KeyCertSign));
            v.Add(new BasicConstraintsCheck(true));

            bool hasCRLs = certificateInfo.CRLDistributionPoints != null;
            bool hasOCSP = certificateInfo.OCSPAddresses != null;
            if (hasCRLs || hasOCSP)
            {
                RevocationCheckTypes types = RevocationCheckTypes.CRL_OCSP;
                if (!hasCRLs)
                {
                    types = RevocationCheckTypes.OCSP;
                }
                if (!hasOCSP)
                {
                    types = RevocationCheckTypes.CRL;
                }
                // Unlike the other recipes, having both sources passes CRL_OCSP straight through
                // instead of substituting Config.RevocationCheck.
                v.Add(CertificateRevocationCheckFactory.GetInstance(types, time, verifier, false));
            }
            v.Add(new TrustedRootsCheck());
            return v;
        }

        /// <summary>
        /// Recipe for a RootCertificate-typed entry whose IsRoot is false. Because !IsRoot already
        /// holds, the revocation check is always added, and there is no trusted-roots check.
        /// </summary>
        private List<ValidationMemberBase> SubRootCertificateMembers(DateTime time, IVerificationProvider verifier, CertificateInfo certificateInfo)
        {
            List<ValidationMemberBase> v = new List<ValidationMemberBase>();
            v.Add(new CertificateSignatureCheck(verifier));
            v.Add(new ValidityTimeCheck(time));
            v.Add(new KeyUsageCheck(KeyUsageFlags.KeyCertSign));
            v.Add(new BasicConstraintsCheck(true));

            bool hasCRLs = certificateInfo.CRLDistributionPoints != null;
            bool hasOCSP = certificateInfo.OCSPAddresses != null;
            if (!certificateInfo.IsRoot || hasCRLs || hasOCSP)
            {
                RevocationCheckTypes types = RevocationCheckTypes.CRL_OCSP;
                if (!hasCRLs)
                {
                    types = RevocationCheckTypes.OCSP;
                }
                if (!hasOCSP)
                {
                    types = RevocationCheckTypes.CRL;
                }

                if (types == RevocationCheckTypes.CRL_OCSP)
                {
                    types = Config.RevocationCheck;
                }
                v.Add(CertificateRevocationCheckFactory.GetInstance(types, time, verifier, false));
            }
            return v;
        }

        /// <summary>
        /// Builds the full member list for one certificate; the check time is the entry's
        /// CheckForDate when set, otherwise the signature's control time.
        /// </summary>
        internal List<ValidationMemberBase> GetList(CertificateTypeAndInfo certificate, SignatureInfo signatureInfo)
        {
            List<ValidationMemberBase> v = new List<ValidationMemberBase>();
            var time = certificate.CheckForDate ?? signatureInfo.GetControlTime();

            // Only signer and time-stamping entries of signatures that are not
            // XmlTimeStampSignatureInfo, in the ESX_L, ESX_L_T1, ESX_L_T2 or ESA formats, get a
            // CertificateReferenceValueCheck, placed ahead of the recipe's checks.
            if (certificate.Type == CertificateType.SigningCertificate || certificate.Type == CertificateType.TimeStampingCertificate)
            {
                if (!(signatureInfo is XmlTimeStampSignatureInfo))
                {
                    if (signatureInfo.SignatureType == SignatureType.ESX_L ||
                        signatureInfo.SignatureType == SignatureType.ESX_L_T1 ||
                        signatureInfo.SignatureType == SignatureType.ESX_L_T2 ||
                        signatureInfo.SignatureType == SignatureType.ESA)
                    {
                        v.Add(new CertificateReferenceValueCheck());
                    }
                }
            }
            switch (certificate.Type)
            {
                case CertificateType.SigningCertificate:
                    if (certificate.Value.MaliMuhurMu)
                    {
                        v.AddRange(MaliMuhurCertificateMembers(time, this.Config.VerificationProvider, certificate.Value));
                    }
                    else
                    {
                        v.AddRange(SignerCertificateMembers(time, this.Config.VerificationProvider, certificate.Value));
                    }
                    break;
                case CertificateType.CrlSignerCertificate:
                    v.AddRange(CrlCertificateMembers(time, this.Config.VerificationProvider, certificate.Value));
                    break;
                case CertificateType.OcspSignerCertificate:
                    v.AddRange(OcspCertificateMembers(time, this.Config.VerificationProvider, certificate.Value));
                    break;
                case CertificateType.TimeStampingCertificate:
                    v.AddRange(TimeStampCertificateMembers(time, this.Config.VerificationProvider, certificate.Value));
                    break;
                case CertificateType.RootCertificate:
                    // RootCertificate entries split on IsRoot: a self-rooted one gets the
                    // trust-anchor recipe, and anything else gets the sub-root recipe.
                    if (certificate.Value.IsRoot)
                    {
                        v.AddRange(RootCertificateMembers(time, this.Config.VerificationProvider, certificate.Value));
                    }
                    else
                    {
                        v.AddRange(SubRootCertificateMembers(time, this.Config.VerificationProvider, certificate.Value));
                    }
                    break;
                default:
                    // Any other type falls back to the signer recipe. Replacing v loses nothing,
                    // because the reference-value check is only added for the two types handled
                    // above.
                    v = SignerCertificateMembers(time, this.Config.VerificationProvider, certificate.Value);
                    break;
            }
            // CertificateValidator's static Validate wraps a lone certificate in a
            // SignatureInfoProxy, so the signing-certificate reference check is dropped for it.
            // Only the first match is removed, and the recipes add at most one.
            if (signatureInfo is SignatureInfoProxy)
            {
                for (int i = 0; i < v.Count; i++)
                {
                    if (v[i] is SigningCertificateCheck)
                    {
                        v.RemoveAt(i);
                        break;
                    }
                }
            }
            // CertificateValidator copies its config into this set before calling GetList, so
            // settings pass from the validator to the set and then to each member here.
            foreach (ValidationMemberBase validationMemberBase in v)
            {
                validationMemberBase.SetSignatureInfo(signatureInfo);
                WelvirexConfig.CopyConfig(this, validationMemberBase);
            }
            
            return v;
        }
        #endregion
    }
}
