/*
 * Builds the encoded signing-certificate attribute value from a certificate hash given by the
 * caller, with an optional issuer name and serial. Value encodes only the hash, while FullValue
 * also passes issuer name and serial to EssCertIDGenerator. Both wrap one ESSCertID in a
 * SigningCertificate and return its encoding.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using BelmeTo.CMS;
using BelmeTo.X509;
using ZalneRio;

namespace CalvoTec.Mobile
{
	public class MobileSigningCertificateAttribute : SigningCertificateAttr
	{

		private readonly byte[] certHash;
		private readonly String certSerial;
        private readonly byte[] issuerName;

		/// <summary>
		/// Issuer name and serial stay null here, so FullValue would pass nulls to the generator.
		/// </summary>
		public MobileSigningCertificateAttribute(byte[] sha1CertHash) : this( sha1CertHash, null, null)
		{
		}

        public MobileSigningCertificateAttribute(byte[] sha1CertHash, byte[] issuerName, String certSerial)
		{
			this.certHash = sha1CertHash;
			this.issuerName = issuerName;
			this.certSerial = certSerial;
		}

		/// <summary>
		/// Ignores issuerName and certSerial even when they were supplied.
		/// </summary>
		protected override byte[] Value
		{
			get
			{
                var signingCert = EssCertIDGenerator.GenerateESSCertIdForMobile(certHash);
				var signingCertificate = new SigningCertificate();
				signingCertificate.Certs.Add( signingCert );
				return signingCertificate.Encode();
			}
		}

		protected byte[] FullValue
		{
			get
			{
				var signingCert = EssCertIDGenerator.GenerateESSCertIdForMobile(certHash, issuerName, certSerial);
				var signingCertificate = new SigningCertificate();
				signingCertificate.Certs.Add( signingCert );
				return signingCertificate.Encode();
			}
		}
	}
}
