/*
 * Produces DSA signatures with a device private key located from the signing certificate's domain
 * parameters and public value. Algorithm maps the digest identifier to a DSA signature identifier.
 * Sign hashes the data, has the device sign the hash and re-encodes the raw r and s halves as an
 * ASN.1 DSS signature value. The parameters are loaded at construction when a certificate is
 * given, otherwise on the first Sign.
 */
using System;

using Welvirex.CryptoHW;
using ZalneRio;
using BelmeTo;
using BelmeTo.X9;
using BelmeTo.X509;
using BelmeTo.CMS;
using SeltaTo;
using SeltaTo.Flags;
using SeltaTo.DataTypes;

namespace Welvirex.CryptoHW.Signing
{
	public class DsaSigner : DeviceSigner
	{		
		public DsaSigner(
			Device device, CertificateInfo signingCertificate) : base(device, signingCertificate)
		{
			LoadParams();
		}
		
		public DsaSigner(
			Device device) : base(device)
		{			
		}
				
		/// <value>SignatureAlgorithmIdentifier</value>
		public override SignatureAlgorithmIdentifier Algorithm
		{
			get 
			{
				SignatureAlgorithmIdentifier algorithm = new SignatureAlgorithmIdentifier();

				// SHA-1, SHA-224 and SHA-256 identifiers are mapped, and any other digest throws.
				switch (Digest.Algorithm.Algorithm.Value) 
				{					
					case ("1.3.14.3.2.26"):
						algorithm.Algorithm.Value = "1.2.840.10040.4.3";
					break;
					case ("2.16.840.1.101.3.4.2.4"):						
						algorithm.Algorithm.Value = "2.16.840.1.101.3.4.3.1";
						break;
					case ("2.16.840.1.101.3.4.2.1"):						
						algorithm.Algorithm.Value = "2.16.840.1.101.3.4.3.2";						
						break;
					default:
						throw new Exception("NotSupportedDigestAlgorithm");
				}

				algorithm.Parameters.RawData = null;

				return algorithm;
			}
		}

		public override byte[] Sign(byte[] dataToBeSigned)
		{			
            // Only the SHA-1 identifier passes here, even though Algorithm also maps SHA-224 and
            // SHA-256.
            if (Digest.Algorithm.Algorithm.Value != "1.3.14.3.2.26")
            {
                throw new Exception("sadece sha1 destekleniyor");
            }

			if ((dssParams == null) || (pk == null))
			{
				LoadParams();
			}
            uint privateKeyPtr;
            privateKeyPtr = CapiHelper.GetDsaPrivateKey(device.capi, device.hSession, dssParams.P.OctetString, dssParams.Q.OctetString,
                dssParams.G.OctetString, pk.OctetString);
            Mechanism signMec = new Mechanism(CKM.DSA);
			byte[] hashToBeEncrypted = computeHashToBeEcrypted(dataToBeSigned);

            device.capi.SignInit(device.hSession, signMec, privateKeyPtr);
			byte[] signedDataRawFormat = device.capi.Sign(device.hSession, hashToBeEncrypted); // raw gelen veri

            // A 40-byte output gives 20-byte r and s; BigInteger with sign 1 reads each half as
            // positive, and ToByteArray adds a leading zero when the top bit is set, as DER
            // integers need.
            byte[] r = new byte[signedDataRawFormat.Length / 2];
            byte[] s = new byte[signedDataRawFormat.Length / 2];
            for (int i = 0; i < signedDataRawFormat.Length / 2; i++)
            {
                r[i] = signedDataRawFormat[i];
                s[i] = signedDataRawFormat[i + signedDataRawFormat.Length / 2]; // s, imzanın ikinci yarısında
            }

            DssSigValue dss = new DssSigValue
            {
                R = { OctetString = new Org.BouncyCastle.Math.BigInteger(1, r).ToByteArray() },
                S = { OctetString = new Org.BouncyCastle.Math.BigInteger(1, s).ToByteArray() }
            };

			return dss.Encode();
		}

		#region Private Methods
		
		protected void LoadParams()
		{
			// P, Q and G come from the public key algorithm parameters and the public value from
			// the subject public key; all four are needed to find the private key.
			Certificate certificate = SigningCertificate.ToAsnCertificate();
			dssParams = new DssParms();
			dssParams.Decode(certificate.TbsCertificate.SubjectPublicKeyInfo.Algorithm.Parameters.Encode());
            pk = new DsaPublicKey();
            pk.Decode(certificate.TbsCertificate.SubjectPublicKeyInfo.SubjectPublicKey.OctetString);
		}

		#endregion

		#region Parameters

        protected DssParms dssParams;
        protected DsaPublicKey pk;
		
		#endregion
	}
}
