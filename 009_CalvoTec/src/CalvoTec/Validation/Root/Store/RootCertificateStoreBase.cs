/*
 * Keeps certificates in a map from base64 subject key identifier to certificate and answers
 * issuer, chain and issuer-serial lookups over it; subclasses fill the map. Issuer lookup takes
 * the subject's authority key identifier in the same base64 form and looks up that key. Chain
 * building repeats the issuer lookup upward until it reaches a self-issued certificate or a miss.
 * Issuer-serial lookup instead scans every stored certificate.
 */
using System;
using System.Collections.Generic;
using ZalneRio;
using ZalneRio.Parsing;
using ZalneRio.Config;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace CalvoTec.Validation.Root.Store
{
    internal abstract class RootCertificateStoreBase : ZalneRio.Config.IConfigurable
    {
        private WelvirexConfig config;
        /// <summary>
        /// Each key is the base64 of the decoded subject key identifier octets, or the empty string
        /// for a certificate without that extension.
        /// </summary>
        protected Dictionary<string, CertificateInfo> subCertMap;

        public WelvirexConfig Config
        {
            get { return (config == null) ? WelvirexConfig.DefaultConfig : config; }
            set { config = value; }
        }

        /// <summary>
        /// A new list on each call, so callers may change it without touching the map.
        /// </summary>
        internal List<CertificateInfo> RootCerts
        {
            get
            {
                return new List<CertificateInfo>(subCertMap.Values);
            }
        }

        protected RootCertificateStoreBase()
        {
            subCertMap = new Dictionary<string, CertificateInfo>();
        }

        protected string getSubjectKey(CertificateInfo ci)
        {
            return Convert.ToBase64String(ci.ToAsnCertificate().TbsCertificate.Subject.Encode());
        }

        /// <summary>
        /// Unlike GetSKIString, this encodes the raw extension value without decoding it as a
        /// SubjectKeyIdentifier, so its result is not interchangeable with the map keys.
        /// </summary>
        protected string getSubjectKeyId(CertificateInfo ci)
        {
            BelmeTo.X509.Extension ext = BelmeTo.Utils.GetExtensionByOid(ci.ToAsnCertificate().TbsCertificate.Extensions, "2.5.29.14");
            return ext == null ? "" : Convert.ToBase64String(ext.ExtnValue.Octet);
        }

        /// <summary>
        /// Uses the same base64-of-key-octets form as GetSKIString, so a subject's AKI string
        /// equals its issuer's map key.
        /// </summary>
        protected string GetAKIString(BelmeTo.X509.Certificate cert)
        {
            BelmeTo.X509.Extension ext = BelmeTo.Utils.GetExtensionByOid(cert.TbsCertificate.Extensions, "2.5.29.35");
            if (ext == null)
                return "";
            AuthorityKeyIdentifier aki = new AuthorityKeyIdentifier();
            aki.Decode(ext.ExtnValue.Octet);
            return Convert.ToBase64String(aki.KeyIdentifier.Octet);

        }

        protected string GetSKIString(BelmeTo.X509.Certificate cert)
        {
            BelmeTo.X509.Extension ext = BelmeTo.Utils.GetExtensionByOid(cert.TbsCertificate.Extensions, "2.5.29.14");
            if (ext == null)
                return "";
            SubjectKeyIdentifier ski = new SubjectKeyIdentifier();
            ski.Decode(ext.ExtnValue.Octet);
            return Convert.ToBase64String(ski.Octet);

        }


        /// <summary>
        /// Example: for leaf L issued by intermediate I, which is issued by self-signed root R, the
        /// result is [I, R]. Recursion stops when the found issuer's subject and issuer names are
        /// equal. If an issuer is missing from the store, the chain found so far is returned.
        /// </summary>
        internal virtual List<CertificateInfo> GetRootCertChain(CertificateInfo cert)
        {
            List<CertificateInfo> certChain = new List<CertificateInfo>();
            CertificateInfo issuerCert = GetIssuerCert(cert);
            if (issuerCert != null)
            {
                certChain.Add(issuerCert);
                if (issuerCert.SubjectX500Name != issuerCert.IssuerX500Name)
                {
                    certChain.AddRange(GetRootCertChain(issuerCert));
                }
            }
            return certChain;
        }

        internal virtual CertificateInfo GetIssuerCert(CertificateInfo subjectCert)
        {
            return GetIssuerCert(subjectCert.ToAsnCertificate());
        }

        internal virtual CertificateInfo GetIssuerCert(BelmeTo.X509.Certificate subjectCert)
        {

            string keyIdentifier = GetAKIString(subjectCert);

            // With no authority key identifier, a self-issued certificate's own subject key identifier
            // is looked up, which finds a self-signed root in the store.
            if (keyIdentifier == "")
            {
                if (!BelmeTo.Utils.AreEqual(subjectCert.TbsCertificate.Subject.Encode(), subjectCert.TbsCertificate.Issuer.Encode()))
                    return null;
                // If the self-issued certificate also lacks a subject key identifier, the key
                // stays empty and matches whatever certificate is stored under the empty key.
                keyIdentifier = GetSKIString(subjectCert);
            }

            return GetCert(keyIdentifier);


        }

        /// <summary>
        /// A missing key gives null. A null keyIdentifier makes the dictionary throw.
        /// </summary>
        internal virtual CertificateInfo GetCert(string keyIdentifier)
        {
            if (subCertMap.ContainsKey(keyIdentifier))
            {

                return subCertMap[keyIdentifier];

            }
            return null;
        }

        internal virtual string GetStoreType()
        {
            return "";
        }

        /// <summary>
        /// Matches by re-encoding each stored certificate's issuer with an explicit
        /// context-specific tag 4 and comparing it, together with the encoded serial number, with
        /// the IssuerSerial encodings. The first stored certificate that matches both is returned.
        /// </summary>
        internal virtual CertificateInfo GetRootCert(IssuerSerial issuerSerial)
        {

            // Only the first name in the IssuerSerial's issuer list is used.
            byte[] issuerBytes = issuerSerial.Issuer[0].Value.Encode();


            byte[] serialBytes = issuerSerial.SerialNumber.Encode();

            byte[] bcIssuerBytes = null;
            byte[] bcSerialBytes = null;

            BelmeTo.X509.Certificate cert = null;

            foreach (CertificateInfo rootCert in RootCerts)
            {
                try
                {
                    cert = rootCert.ToAsnCertificate();

                    BelmeTo.Name issuerName = new BelmeTo.Name();
                    issuerName.Decode(cert.TbsCertificate.Issuer.Encode());
                    issuerName.SetExplicitTagged(BelmeTo.AsnClass.ContextSpecific, 4);
                    bcIssuerBytes = issuerName.Encode();

                    bcSerialBytes = cert.TbsCertificate.SerialNumber.Encode();

                    if (BelmeTo.Utils.AreEqual(issuerBytes, bcIssuerBytes)
                        && BelmeTo.Utils.AreEqual(serialBytes, bcSerialBytes))
                    {
                        return rootCert;
                    }


                }
                catch { }
            }

            // Null when no stored certificate matches. Certificates that throw during the
            // comparison are skipped.
            return null;
        }


    }
}
