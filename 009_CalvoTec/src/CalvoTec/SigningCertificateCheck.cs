/*
 * Confirms that the signature's signed signing-certificate attribute holds a hash of the signer's
 * certificate, trying the version-one attribute before version two.
 */
using System;
using BelmeTo;
using ZalneRio;
using BelmeTo.CMS;
using cms = BelmeTo.X509;
using System.Security.Cryptography;

namespace CalvoTec
{
	class SigningCertificateCheck : ValidationMemberBase
	{
		//bu metot sertifikanın imza ile eşlşip eşleşmediğini kontrol eder
		public override Result Process(CertificateInfo certInfo)
		{
			// The certInfo argument is not used; the hash is always taken over
			// signatureInfo.Certificate.
			Result mainResult = new Result(this);

			cms.Attribute attrib = null;

			// When both attributes are present, only the version-one attribute, matched with
			// SHA-1, is checked.
			attrib = signatureInfo.GetSignedAttribute("1.2.840.113549.1.9.16.2.12");
			if (attrib == null)
			{
				attrib = signatureInfo.GetSignedAttribute("1.2.840.113549.1.9.16.2.47");
				if (attrib == null)
				{
					return mainResult.ReturnFailed("İmzacı sertifika referansı bulunamadı", ResultCode.Failed);
				}
			}

			try
			{
				if (attrib.Type.Value == "1.2.840.113549.1.9.16.2.47")
				{
					foreach (AsnOpenType attribOpenValue in attrib.Values)
					{
						SigningCertificateV2 certV2 = new SigningCertificateV2();
						certV2.Decode(attribOpenValue.Encode());

						foreach (ESSCertIDv2 certIDV2 in certV2.Certs)
						{
							DigestAlgorithmIdentifier digAlgIdentifier = new DigestAlgorithmIdentifier();
							// SHA-256 is the default when the cert ID omits its hash algorithm, as
							// ESSCertIDv2 allows.
							digAlgIdentifier.Algorithm.Value = "2.16.840.1.101.3.4.2.1";
							if (certIDV2.HashAlgorithm.Algorithm.Value != null)
							{
								digAlgIdentifier.Algorithm.Value = certIDV2.HashAlgorithm.Algorithm.Value;
							}

							DotNetDigestFactory factory = new DotNetDigestFactory();
							// The digest is recomputed for each cert ID because each one may name
							// a different algorithm.
							byte[] digestValue = factory.GetInstance(new DigestParameters(digAlgIdentifier)).Digest(signatureInfo.Certificate.RawData);

							// A match on any cert ID in any attribute value is enough to pass; it
							// need not be the first cert ID.
							if (BelmeTo.Utils.AreEqual(digestValue,
								((AsnOctetString)certIDV2.CertHash).Octet))
							{
								mainResult.Message = "Sertifika Özet Kontrolü Başarılı.";
								return mainResult;
							}
						}
					}
				}
				else
				{
					// Version-one cert IDs are always SHA-1, so the digest is computed once,
					// before the loops.
					byte[] certDigestValue = new DotNetSha1Digestor().Digest(signatureInfo.Certificate.RawData);
					foreach (AsnOpenType attribOpenValue in attrib.Values)
					{
						SigningCertificate cert = new SigningCertificate();
						cert.Decode(attribOpenValue.Encode());

						foreach (ESSCertID certID in cert.Certs)
						{
							if (BelmeTo.Utils.AreEqual(certDigestValue,
								((AsnOctetString)certID.CertHash).Octet))
							{
								mainResult.Message = "Sertifika Özet Kontrolü Başarılı.";
								return mainResult;
							}
						}
					}
				}
			}
			catch (Exception exp)
			{
				// Decode or digest errors make the check fail with the exception message.
				return mainResult.ReturnFailed("Sertifika özet kontrolü tamamlanamadı: " + exp.Message, ResultCode.Failed);
			}

			return mainResult.ReturnFailed("Sertifika özetleri imzalama sertifikası ile uyuşmuyor.");
		}
	}
}
