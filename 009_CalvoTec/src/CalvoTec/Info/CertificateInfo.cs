/*
 * Copies selected subject fields, the issuer name, the e-mail and the validity window out of a
 * ZalneRio.CertificateInfo into a plain object that XmlSerializer writes under a "cert" root.
 * Create is the only path that fills it from a real certificate. The settable properties and the
 * empty constructor let XmlSerializer rebuild it from XML.
 */
using System;
using System.Xml.Serialization;

namespace CalvoTec.Info
{
    /// <summary>
    /// Flat, XML-serializable view of a certificate, filled from ZalneRio.CertificateInfo.
    /// </summary>
    [XmlRoot("cert"), Serializable]
    public class CertificateInfo
    {
        protected string commonName;
        protected string serialNumber;
        protected string email;
        protected string organizationalUnit;
        protected string organization;
        protected string country;
        protected string issuerX500Name;
        protected DateTime validFrom;
        protected DateTime validTo;

        public string CommonName
        {
            get { return commonName; }
            set { commonName = value; }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        public string OrganizationalUnit
        {
            get { return organizationalUnit; }
            set { organizationalUnit = value; }
        }

        public string Organization
        {
            get { return organization; }
            set { organization = value; }
        }

        public string Country
        {
            get { return country; }
            set { country = value; }
        }

        public string IssuerX500Name
        {
            get { return issuerX500Name; }
            set { issuerX500Name = value; }
        }

        public DateTime ValidFrom
        {
            get { return validFrom; }
            set { validFrom = value; }
        }

        public DateTime ValidTo
        {
            get { return validTo; }
            set { validTo = value; }
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to deserialize. Without it,
        /// DocumentInfo.FromXml fails for any XML that contains a certificate.
        /// </summary>
        public CertificateInfo()
        {
        }

        /// <summary>
        /// Every subject field comes from GetSubjectName with a NameType, so SerialNumber holds the
        /// subject's SERIAL_NUMBER name attribute. A field missing from the subject gets whatever
        /// GetSubjectName returns for it. The argument must be non-null because its members are
        /// read directly.
        /// </summary>
        internal static CertificateInfo Create(ZalneRio.CertificateInfo certificateInfo)
        {
            return new CertificateInfo
            {
                CommonName = certificateInfo.GetSubjectName(ZalneRio.NameType.CN),
                Organization = certificateInfo.GetSubjectName(ZalneRio.NameType.O),
                OrganizationalUnit =
                    certificateInfo.GetSubjectName(ZalneRio.NameType.OU),
                SerialNumber = certificateInfo.GetSubjectName(ZalneRio.NameType.SERIAL_NUMBER),
                Country = certificateInfo.GetSubjectName(ZalneRio.NameType.C),
                Email = certificateInfo.EMail,
                ValidFrom = certificateInfo.NotBefore,
                ValidTo = certificateInfo.NotAfter,
                IssuerX500Name = certificateInfo.IssuerX500Name
            };
        }
    }
}
