using System;
using System.Diagnostics.CodeAnalysis;

namespace CalvoTec
{
    /// <summary>
    /// Contains type of certificates.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
    public enum CertificateType
    {
        /// <summary>
        /// Enum member containing signing certificate.
        /// </summary>
        SigningCertificate = 0,
        /// <summary>
        /// Enum member containing crl signer certificate.
        /// </summary>
        CrlSignerCertificate = 1,
        /// <summary>
        /// Enum member containing ocsp signer certificate.
        /// </summary>
        OcspSignerCertificate = 2,
        /// <summary>
        /// Enum member containing timestamping certificate.
        /// </summary>
        TimeStampingCertificate = 3,
        /// <summary>
        /// Enum member containing root certificate.
        /// </summary>
        RootCertificate = 4
    }
}
