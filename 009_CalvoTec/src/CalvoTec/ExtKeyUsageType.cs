using System;
using System.Diagnostics.CodeAnalysis;

namespace CalvoTec
{
    /// <summary>
    /// Contains the KeyUsageType enumeration.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
    public enum ExtKeyUsageType
    {
        /// <summary>
        /// Enum member containing OID: 1.3.6.1.5.5.7.3.1 "serverAuth"
        /// </summary>
        serverAuth = 1,
        /// <summary>
        /// Enum member containing OID: 1.3.6.1.5.5.7.3.2 "clientAuth"
        /// </summary>
        clientAuth = 2,
        /// <summary>
        /// Enum member containing OID: 1.3.6.1.5.5.7.3.3 "codeSigning"
        /// </summary>
        codeSigning = 3,
        /// <summary>
        /// Enum member containing OID: 1.3.6.1.5.5.7.3.4 "emailProtection"
        /// </summary>
        emailProtection = 4,
        /// <summary>
        /// Enum member containing OID: 1.3.6.1.5.5.7.3.8 "timeStamping"
        /// </summary>
        timeStamping = 8,
        /// <summary>
        /// Enum member containing OID: 1.3.6.1.5.5.7.3.9 "OCSPSigning"
        /// </summary>
        OCSPSigning = 9

    }
}
