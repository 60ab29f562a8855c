/*
 * Builds the encoded signing-certificate-v2 attribute value from a caller-supplied certificate
 * hash and digest algorithm identifier, with an optional issuer name and serial. Value adds issuer
 * name and serial only when both are set, while FullValue always passes all four to
 * EssCertIDv2Generator. Either way one ESSCertIDv2 is wrapped in a SigningCertificateV2 and
 * encoded.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using BelmeTo.CMS;
using BelmeTo.X509;
using ZalneRio;

namespace CalvoTec.Mobile
{
	public class MobileSigningCertificateV2Attribute : SigningCertificateV2Attr
	{
		private readonly byte[] certHash;
        private readonly String digestor;
		private readonly String certSerial;
        private readonly byte[] issuerName;

		/// <summary>
		/// Defaults the digest algorithm to OID 2.16.840.1.101.3.4.2.1, the SHA-256 identifier.
		/// </summary>
		public MobileSigningCertificateV2Attribute( byte[] certHash ) : this( certHash, "2.16.840.1.101.3.4.2.1", null, null )
		{
		}

        public MobileSigningCertificateV2Attribute(byte[] certHash, String digestor) : this( certHash, digestor, null, null)
		{
		}

        /// <summary>
        /// The hash must have been computed with the algorithm named by digestor, since only the
        /// identifier is stored alongside it.
        /// </summary>
        public MobileSigningCertificateV2Attribute(byte[] sha1CertHash, String digestor, byte[] issuerName, String certSerial)
		{
			this.certHash = sha1CertHash;
			this.digestor = digestor;
			this.issuerName = issuerName;
			this.certSerial = certSerial;
		}
		
		protected override byte[] Value
		{
			get
			{
				ESSCertIDv2 signingCert;
				
				// Both are required: a serial without an issuer name, or the reverse, falls back
				// to the hash-only form.
				if (issuerName != null && certSerial != null)
				{
                    signingCert = EssCertIDv2Generator.GenerateESSCertIdForMobile(certHash, digestor, issuerName, certSerial);
				}
				else
				{
					signingCert = EssCertIDv2Generator.GenerateESSCertIdForMobile(certHash, digestor);
				}

				var signingCertificate = new SigningCertificateV2();
				signingCertificate.Certs.Add(signingCert);
				return signingCertificate.Encode();
			}
		}

		protected byte[] FullValue
		{
			get
			{
                var signingCert = EssCertIDv2Generator.GenerateESSCertIdForMobile(certHash, digestor, issuerName, certSerial);
				var signingCertificate = new SigningCertificateV2();
				signingCertificate.Certs.Add(signingCert);
				return signingCertificate.Encode();
			}
		}
	}
}
