using System;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X509.Qualified;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;

namespace Security.Tests
{
    /// <summary>What an issued certificate carries; unset fields are left out.</summary>
    public sealed class CertOptions
    {
        public bool IsCa;
        public int? PathLength;
        /// <summary>BouncyCastle KeyUsage bits, e.g. KeyUsage.DigitalSignature | KeyUsage.NonRepudiation.</summary>
        public int? KeyUsage;
        public KeyPurposeID[] ExtendedKeyUsages;
        public bool ExtendedKeyUsageCritical;
        public string CrlUrl;
        public string OcspUrl;
        public string CaIssuersUrl;
        public string[] PolicyOids;
        public string Email;
        /// <summary>QC statements (id-pe-qcStatements), e.g. TestPki.QcLimit("TRY", 1000, 0).</summary>
        public QCStatement[] QcStatements;
        public DateTime? NotBefore;
        public DateTime? NotAfter;
        public BigInteger Serial;
        public string SignatureAlgorithm;
        /// <summary>Any further extension: (oid, critical, value).</summary>
        public List<(string Oid, bool Critical, Asn1Encodable Value)> Extensions = new();
        /// <summary>Last word on the generator before signing.</summary>
        public Action<X509V3CertificateGenerator> Customize;
    }
}
