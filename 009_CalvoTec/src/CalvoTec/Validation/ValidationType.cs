/*
 * Internal three-value enumeration; values are numbered implicitly from zero, so Crl is zero.
 */
using System.Diagnostics.CodeAnalysis;

namespace CalvoTec.Validation
{
    internal enum ValidationType
    {
        Crl,
        Ocsp,
        RootCertificate
    }
}
