/*
 * Pairs a certificate with the role it is checked in, plus an optional date that, when set,
 * replaces the signature's control time during validation.
 */
using ZalneRio;
using System;

namespace CalvoTec
{
    internal class CertificateTypeAndInfo
    {
        internal CertificateType Type { get; private set; }
        internal CertificateInfo Value { get; private set; }

        internal DateTime? CheckForDate { get; set; }

        internal CertificateTypeAndInfo(CertificateType type, CertificateInfo value)
        {
            Type = type;
            Value = value;
        }
    }
}
