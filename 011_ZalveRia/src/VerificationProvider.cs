using System;
using ZalneRio;
using BelmeTo.CMS;
using BelmeTo.X509;
using AlgorithmIdentifier = BelmeTo.AlgorithmIdentifier;

namespace ZalveRia
{
	/// <summary>
	/// Software verification of RSA PKCS#1 v1.5, RSASSA-PSS, ECDSA (named curves) and DSA
	/// signatures. Digests come from the digest factory, .NET digestors unless another is set.
	/// </summary>
	public class VerificationProvider : IVerificationProvider
	{
		IDigestFactory digestFactory;

		public VerificationProvider()
		{
			digestFactory = new DotNetDigestFactory();
		}

		public IDigestFactory DigestFactory
		{
			get { return digestFactory; }
		}

		public void SetDigestFactory(IDigestFactory digestor)
		{
			digestFactory = digestor;
		}

		/// <summary>
		/// The signature algorithm picks the verifier; any error, a key that does not fit or a
		/// signature that does not match gives a failed result.
		/// </summary>
		public Result Verify(byte[] pData, byte[] signatureBytes, SignatureAlgorithmIdentifier signatureAlgoritm,
			DigestAlgorithmIdentifier digestAlgorithm, SubjectPublicKeyInfo spki)
		{
			Result result = new Result(this, ResultCode.InComplete);
			try
			{
				string oid = signatureAlgoritm.Algorithm.Value;
				IVerifySignature verifier;
				if(Utils.IsRsaPkcs1(oid))
					verifier = VerifyFactory.CreateRsaVerifier(spki, signatureAlgoritm, digestAlgorithm, digestFactory);
				else if(Utils.IsRsaPss(oid))
					verifier = VerifyFactory.CreatePssVerifier(spki, signatureAlgoritm, digestAlgorithm, digestFactory);
				else if(oid.StartsWith("1.2.840.10045.4."))
					verifier = VerifyFactory.CreateEcDsaVerifier(spki, signatureAlgoritm, digestAlgorithm, digestFactory);
				else if(oid.StartsWith("1.2.840.10040.4.3") || oid.StartsWith("2.16.840.1.101.3.4.3."))
					verifier = VerifyFactory.CreateDsaVerifier(spki, signatureAlgoritm, digestAlgorithm, digestFactory);
				else
					return ResultReturner.ReturnFailed(result, "desteklenmeyen imza algoritmasi: " + oid);

				if(!verifier.Verify(pData, signatureBytes))
					return ResultReturner.ReturnFailed(result, "İmza kriptografik olarak geçerli değil");
			}
			catch(Exception e)
			{
				return ResultReturner.ReturnFailed(result, "İmza doğrulanamadı: " + e.Message);
			}
			result.Code = ResultCode.Successful;
			result.Message = "İmza kriptografik olarak geçerli";
			return result;
		}

		/// <summary>
		/// A combined signature algorithm (e.g. sha256WithRSAEncryption, as in certificates, CRLs
		/// and OCSP responses) is split into its key and digest parts.
		/// </summary>
		public Result Verify(byte[] pData, byte[] signatureBytes, AlgorithmIdentifier signatureAlgoritm,
			SubjectPublicKeyInfo spki)
		{
			SignatureAlgorithmIdentifier sid;
			DigestAlgorithmIdentifier did;
			try
			{
				sid = SignatureAlgorithmUtil.GetSigAlgId(signatureAlgoritm);
				did = SignatureAlgorithmUtil.GetDigestAlgId(signatureAlgoritm);
			}
			catch(Exception e)
			{
				return ResultReturner.ReturnFailed(new Result(this), "İmza doğrulanamadı: " + e.Message);
			}
			return Verify(pData, signatureBytes, sid, did, spki);
		}
	}
}
