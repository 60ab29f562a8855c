using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using BelmeTo;
using BelmeTo.X509;
using ZalneRio.Parsing;

namespace ZalneRio
{
    /// <summary>
    /// Sertifika bilgilerini okumak için: the DER bytes of one X.509 certificate and the values
    /// read from them.
    /// </summary>
    public class CertificateInfo
    {
        // Financial seal ("mali mühür") certificate policy and key purpose.
        private const string MaliMuhurPolicyOid = "2.16.792.1.2.1.1.5.7.50.1";
        private const string MaliMuhurKeyPurposeOid = "2.16.792.1.2.1.1.5.7.50.1";

        private byte[] rawData;
        private Certificate certificate;

        public CertificateInfo(byte[] rawData)
        {
            certificate = new Certificate();
            certificate.Decode(rawData);
            this.rawData = rawData;
        }

        public CertificateInfo(Certificate certificate)
            : this(certificate.Encode())
        {
        }

        /// <summary>
        /// DER encoding of the certificate.
        /// </summary>
        public byte[] RawData
        {
            get { return rawData; }
        }

        public Certificate ToAsnCertificate()
        {
            return certificate;
        }

        /// <summary>
        /// The first value of the given attribute in the subject, or null when it is absent.
        /// DistinguishedName gives the whole name.
        /// </summary>
        public string GetSubjectName(NameType type)
        {
            return getName(certificate.TbsCertificate.Subject, type);
        }

        public string GetIssuerName(NameType type)
        {
            return getName(certificate.TbsCertificate.Issuer, type);
        }

        private static string getName(Name name, NameType type)
        {
            if (type == NameType.DistinguishedName)
                return toX500Name(name);
            return new NameParser(name).GetNameValue(type);
        }

        /// <summary>
        /// The name as "CN=..,O=..,C=..", last RDN first, as the XML signature code writes it.
        /// </summary>
        private static string toX500Name(Name name)
        {
            StringBuilder result = new StringBuilder();
            for (int i = name.Count - 1; i >= 0; i--)
            {
                RdnParser rdnParser = new RdnParser(name[i]);
                for (int j = 0; j < name[i].Count; j++)
                {
                    string oid = ((AsnOid)name[i][j].AttributeType).Value;
                    result.AppendFormat("{0}={1},", RdnParser.GetShortDNString(oid), rdnParser.GetString(oid));
                }
            }
            return result.ToString().TrimEnd(',', ' ');
        }

        public string SubjectX500Name
        {
            get { return toX500Name(certificate.TbsCertificate.Subject); }
        }

        public string IssuerX500Name
        {
            get { return toX500Name(certificate.TbsCertificate.Issuer); }
        }

        /// <summary>
        /// Serial number in hexadecimal.
        /// </summary>
        public string SerialNumber
        {
            get { return certificate.TbsCertificate.SerialNumber.Value; }
        }

        /// <summary>
        /// The emailAddress attribute of the subject, else the first rfc822Name of the subject
        /// alternative name; null when neither is present.
        /// </summary>
        public string EMail
        {
            get
            {
                string[] mails = new NameParser(certificate.TbsCertificate.Subject).GetString("1.2.840.113549.1.9.1");
                if (mails.Length > 0)
                    return mails[0];

                Extension ext = getExtension("2.5.29.17");
                if (ext == null)
                    return null;
                GeneralNames names = new GeneralNames();
                names.Decode(ext.ExtnValue.Octet);
                foreach (GeneralName name in names)
                {
                    if (name.Type == GeneralNameType.rfc822Name)
                        return new GeneralNameParser(name).GetValues()[0];
                }
                return null;
            }
        }

        public DateTime NotBefore
        {
            get { return certificate.TbsCertificate.Validity.NotBefore.Value; }
        }

        public DateTime NotAfter
        {
            get { return certificate.TbsCertificate.Validity.NotAfter.Value; }
        }

        /// <summary>
        /// Self-issued: the subject and issuer names are the same.
        /// </summary>
        public bool IsRoot
        {
            get
            {
                return BelmeTo.Utils.AreEqual(certificate.TbsCertificate.Subject.Encode(),
                    certificate.TbsCertificate.Issuer.Encode());
            }
        }

        /// <summary>
        /// A root or an intermediate CA: self-issued, or basic constraints with cA set.
        /// </summary>
        public bool IsSubOrMainRoot
        {
            get
            {
                if (IsRoot)
                    return true;
                Extension ext = getExtension("2.5.29.19");
                if (ext == null)
                    return false;
                BasicConstraints bc = new BasicConstraints();
                bc.Decode(ext.ExtnValue.Octet);
                return bc.CA.Value;
            }
        }

        /// <summary>
        /// The extended key usage lists id-kp-OCSPSigning.
        /// </summary>
        public bool IsOCSPSigningCertificate
        {
            get { return hasKeyPurpose("1.3.6.1.5.5.7.3.9"); }
        }

        /// <summary>
        /// The certificate carries the id-pkix-ocsp-nocheck extension.
        /// </summary>
        public bool OcspNoCheck
        {
            get { return getExtension("1.3.6.1.5.5.7.48.1.5") != null; }
        }

        /// <summary>
        /// Addresses of all CRL distribution points; null when the extension is absent.
        /// </summary>
        public string[] CRLDistributionPoints
        {
            get
            {
                Extension ext = getExtension("2.5.29.31");
                if (ext == null)
                    return null;
                CRLDistributionPoints dps = new CRLDistributionPoints();
                dps.Decode(ext.ExtnValue.Octet);
                List<string> result = new List<string>();
                foreach (DistributionPoint dp in dps)
                {
                    string[] names = new DistributionPointParser(dp).DistributionPointName;
                    if (names != null)
                        result.AddRange(names);
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// OCSP responder addresses of the authority information access; null when absent.
        /// </summary>
        public string[] OCSPAddresses
        {
            get
            {
                AuthorityInfoAccessSyntax aia = getAuthorityInfoAccess();
                if (aia == null)
                    return null;
                return new AuthorityInfoAccessParser(aia).AuthorityInfoOCSPAddresses;
            }
        }

        /// <summary>
        /// Downloads the issuer certificate from the CA issuer addresses of the authority
        /// information access; null when there is none or no address answers with a certificate.
        /// </summary>
        public CertificateInfo DownloadIssuerCert(IWebProxy proxy)
        {
            AuthorityInfoAccessSyntax aia = getAuthorityInfoAccess();
            if (aia == null)
                return null;
            foreach (string url in new AuthorityInfoAccessParser(aia).AuthorityInfoCAIssuerAddresses)
            {
                if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    continue;
                try
                {
                    WebClient web = new WebClient();
                    if (proxy != null)
                        web.Proxy = proxy;
                    byte[] data = web.DownloadData(url);
                    string text = Encoding.ASCII.GetString(data);
                    // A PEM file is turned into DER first.
                    if (text.Contains("-----BEGIN CERTIFICATE-----"))
                    {
                        int start = text.IndexOf("-----BEGIN CERTIFICATE-----") + 27;
                        int end = text.IndexOf("-----END CERTIFICATE-----", start);
                        data = Convert.FromBase64String(text.Substring(start, end - start));
                    }
                    return new CertificateInfo(data);
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// The limit of the QC statement 0.4.0.1862.1.2 (QcEuLimitValue); null when absent or in
        /// a currency MonetaryValue does not know.
        /// </summary>
        public MonetaryValue GetMonetaryLimit()
        {
            Extension ext = getExtension("1.3.6.1.5.5.7.1.3");
            if (ext == null)
                return null;
            QCStatements statements = new QCStatements();
            statements.Decode(ext.ExtnValue.Octet);
            foreach (QCStatement statement in statements)
            {
                if (statement.StatementId.Value == "0.4.0.1862.1.2" && statement.StatementInfo.RawData != null)
                {
                    QcEuLimitValue limit = new QcEuLimitValue();
                    limit.Decode(statement.StatementInfo.Encode());
                    return MonetaryValue.FromQcLimitValue(limit);
                }
            }
            return null;
        }

        public bool ContainsMaliMuhurInCP
        {
            get
            {
                Extension ext = getExtension("2.5.29.32");
                if (ext == null)
                    return false;
                CertificatePolicies policies = new CertificatePolicies();
                policies.Decode(ext.ExtnValue.Octet);
                foreach (PolicyInformation policy in policies)
                {
                    if (policy.PolicyIdentifier.Value == MaliMuhurPolicyOid)
                        return true;
                }
                return false;
            }
        }

        public bool ContainsMaliMuhurInExtKeyUsage
        {
            get { return hasKeyPurpose(MaliMuhurKeyPurposeOid); }
        }

        public bool MaliMuhurMu
        {
            get { return ContainsMaliMuhurInCP && ContainsMaliMuhurInExtKeyUsage; }
        }

        private Extension getExtension(string oid)
        {
            Extensions extensions = certificate.TbsCertificate.Extensions;
            if (extensions == null || extensions.Count == 0)
                return null;
            return extensions[oid];
        }

        private AuthorityInfoAccessSyntax getAuthorityInfoAccess()
        {
            Extension ext = getExtension("1.3.6.1.5.5.7.1.1");
            if (ext == null)
                return null;
            AuthorityInfoAccessSyntax aia = new AuthorityInfoAccessSyntax();
            aia.Decode(ext.ExtnValue.Octet);
            return aia;
        }

        private bool hasKeyPurpose(string oid)
        {
            Extension ext = getExtension("2.5.29.37");
            if (ext == null)
                return false;
            ExtKeyUsageSyntax eku = new ExtKeyUsageSyntax();
            eku.Decode(ext.ExtnValue.Octet);
            foreach (KeyPurposeId purpose in eku)
            {
                if (purpose.Value == oid)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Two certificates are equal when their encodings are.
        /// </summary>
        public override bool Equals(object obj)
        {
            CertificateInfo other = obj as CertificateInfo;
            if (other == null)
                return false;
            return BelmeTo.Utils.AreEqual(rawData, other.rawData);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (byte b in rawData)
                hash = hash * 31 + b;
            return hash;
        }
    }
}
