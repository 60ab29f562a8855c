/*
 * Maps certificate-related enum values from the X.509 and OCSP layers to display strings held in
 * the CalvoTec.Resources classes, for showing in the UI. The four static methods are independent
 * and share no state. Each starts from String.Empty and replaces it only when the value equals one
 * of its listed members. It then returns that string, so an unlisted value gives an empty string
 * rather than an exception.
 */
using System;
using ZalneRio;
using BelmeTo.X509;
using CalvoTec.Resources;
using KeyUsage = CalvoTec.Resources.KeyUsage;
using OCSPResponseStatus = CalvoTec.Resources.OCSPResponseStatus;

namespace CalvoTec
{
    /// <summary>
    /// Helper routines for handling enums in UI.
    /// </summary>
    class EnumHelper
    {
        /// <summary>
        /// Returns key usage display name for given key usage.
        /// </summary>
        /// <param name="keyUsage">TKeyUsage value</param>
        /// <returns>Key usage display name</returns>
        public static string GetKeyUsageName(KeyUsageFlags keyUsage)
        {
            // Stays empty for any value not named in a case below. That includes a value combining
            // several flags, unless the enum defines a member equal to that combination.
            string keyUsageName = String.Empty;
            // Matching is by exact equality with one enum member, so there is one display name per
            // case and never a joined list of names.
            switch (keyUsage)
            {
                case KeyUsageFlags.DigitalSignature:
                    keyUsageName = KeyUsage.DigitalSignature;
                    break;
                case KeyUsageFlags.NonRepudiation:
                    keyUsageName = KeyUsage.NonRepudiation;
                    break;
                case KeyUsageFlags.KeyEncipherment:
                    keyUsageName = KeyUsage.KeyEncipherment;
                    break;
                case KeyUsageFlags.DataEncipherment:
                    keyUsageName = KeyUsage.DataEncipherment;
                    break;
                case KeyUsageFlags.KeyAgreement:
                    keyUsageName = KeyUsage.KeyAgreement;
                    break;
                case KeyUsageFlags.KeyCertSign:
                    keyUsageName = KeyUsage.KeyCertSign;
                    break;
                case KeyUsageFlags.CrlSign:
                    // The enum member CrlSign maps to the resource entry spelled CRLSign; the
                    // names differ only in casing.
                    keyUsageName = KeyUsage.CRLSign;
                    break;
                case KeyUsageFlags.EncipherOnly:
                    keyUsageName = KeyUsage.EncipherOnly;
                    break;
                case KeyUsageFlags.DecipherOnly:
                    keyUsageName = KeyUsage.DecipherOnly;
                    break;
                default:
                    break;
            }
            return keyUsageName;
        }

        /// <summary>
        /// Returns extended key usage display name for given extended key usage.
        /// </summary>
        /// <param name="extendedKeyUsage">TExtendedKeyUsage value</param>
        /// <returns>Extended key usage display name</returns>
        public static string GetExtendedKeyUsageName(ExtKeyUsageType extendedKeyUsage)
        {
            // Only the six listed purposes get a name; any other ExtKeyUsageType value returns
            // String.Empty.
            string extKeyUsageName = String.Empty;
            switch (extendedKeyUsage)
            {
                case ExtKeyUsageType.serverAuth:
                    extKeyUsageName = ExtendedKeyUsage.serverAuth;
                    break;
                case ExtKeyUsageType.clientAuth:
                    extKeyUsageName = ExtendedKeyUsage.clientAuth;
                    break;
                case ExtKeyUsageType.codeSigning:
                    extKeyUsageName = ExtendedKeyUsage.codeSigning;
                    break;
                case ExtKeyUsageType.emailProtection:
                    extKeyUsageName = ExtendedKeyUsage.emailProtection;
                    break;
                case ExtKeyUsageType.timeStamping:
                    extKeyUsageName = ExtendedKeyUsage.timeStamping;
                    break;
                case ExtKeyUsageType.OCSPSigning:
                    extKeyUsageName = ExtendedKeyUsage.OCSPSigning;
                    break;
                default:
                    break;
            }
            return extKeyUsageName;
        }

        /// <summary>
        /// Returns certificate status display name for given certificate status.
        /// </summary>
        /// <param name="certStatus">TCertStatus value</param>
        /// <returns>Certificate status display name</returns>
        public static string GetCertificateStatusName(CertStatusType certStatus)
        {
            // Three statuses are mapped. Anything else, for example a value cast from an integer
            // outside the enum, returns String.Empty.
            string certificateStatus = String.Empty;
            switch (certStatus)
            {
                case CertStatusType.Good:
                    certificateStatus = CertificateStatus.Good;
                    break;
                case CertStatusType.Revoked:
                    certificateStatus = CertificateStatus.Revoked;
                    break;
                case CertStatusType.Unknown:
                    certificateStatus = CertificateStatus.Unknown;
                    break;
                default:
                    break;
            }
            return certificateStatus;
        }

        /// <summary>
        /// Returns ocsp response display name for given ocsp response.
        /// </summary>
        /// <param name="ocspResponseStatus">OCSPResponseStatusFlags value</param>
        /// <returns>OCSP response status display name</returns>
        public static string GetOcspResposeStatusName(OCSPResponseStatusFlags ocspResponseStatus)
        {
            // Six response statuses are mapped to resource strings; an unmatched status returns
            // String.Empty.
            string ocspResponseStatusName = String.Empty;
            switch (ocspResponseStatus)
            {
                case OCSPResponseStatusFlags.successful:
                    // OCSPResponseStatus here is the resource class from the alias above, not the
                    // enum being switched on.
                    ocspResponseStatusName = OCSPResponseStatus.successful;
                    break;
                case OCSPResponseStatusFlags.malformedRequest:
                    ocspResponseStatusName = OCSPResponseStatus.malformedRequest;
                    break;
                case OCSPResponseStatusFlags.internalError:
                    ocspResponseStatusName = OCSPResponseStatus.internalError;
                    break;
                case OCSPResponseStatusFlags.tryLater:
                    ocspResponseStatusName = OCSPResponseStatus.tryLater;
                    break;
                case OCSPResponseStatusFlags.sigRequired:
                    ocspResponseStatusName = OCSPResponseStatus.sigRequired;
                    break;
                case OCSPResponseStatusFlags.unauthorized:
                    ocspResponseStatusName = OCSPResponseStatus.unauthorized;
                    break;
                default:
                    break;
            }
            return ocspResponseStatusName;
        }
    }
}
