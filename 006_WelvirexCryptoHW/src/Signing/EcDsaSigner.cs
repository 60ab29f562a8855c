/*
 * Produces ECDSA signatures with the device private key matching the signing certificate's subject
 * public key info. Algorithm maps the digest identifier to an ECDSA signature identifier. Sign
 * hashes the data, signs the hash on the device and re-encodes the raw halves as an ASN.1 ECDSA
 * signature value. SigningCertificate must be available before Sign, since this constructor takes
 * none.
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
	public class EcDsaSigner : DeviceSigner
	{		
		public EcDsaSigner(Device device) : base(device)
		{
		}

		/// <value>SignatureAlgorithmIdentifier</value>
		public override SignatureAlgorithmIdentifier Algorithm
		{
			get 
			{
				SignatureAlgorithmIdentifier algorithm = new SignatureAlgorithmIdentifier();

				// The SHA-1 and SHA-224 through SHA-512 identifiers are mapped, and others throw.
				switch (Digest.Algorithm.Algorithm.Value) 
				{					
					case ("1.3.14.3.2.26"):						
						algorithm.Algorithm.Value = "1.2.840.10045.4.1";
						break;
					case ("2.16.840.1.101.3.4.2.4"):						
						algorithm.Algorithm.Value = "1.2.840.10045.4.3.1";
						break;
					case ("2.16.840.1.101.3.4.2.1"):						
						algorithm.Algorithm.Value = "1.2.840.10045.4.3.2";
						break;
                    case ("2.16.840.1.101.3.4.2.2"):
                        algorithm.Algorithm.Value = "1.2.840.10045.4.3.3";
                        break;
                    case ("2.16.840.1.101.3.4.2.3"):
                        algorithm.Algorithm.Value = "1.2.840.10045.4.3.4";
                        break;
					default:
						throw new Exception("desteklenmeyen ozet algoritmasi");
				}

				algorithm.Parameters.RawData = null;

				return algorithm;
			}
		}


        public override byte[] Sign(byte[] dataToBeSigned)
		{			
            uint privateKeyPtr;

            Certificate certificate = SigningCertificate.ToAsnCertificate();

            privateKeyPtr = CapiHelper.GetEcdsaPrivateKey(device.capi, device.hSession, certificate.TbsCertificate.SubjectPublicKeyInfo);

            Mechanism signMec = new Mechanism(CKM.ECDSA);
			byte[] hashToBeEncrypted = computeHashToBeEcrypted(dataToBeSigned);

            device.capi.SignInit(device.hSession, signMec, privateKeyPtr);
            byte[] dssRawData = device.capi.Sign(device.hSession, hashToBeEncrypted);

            // For a 64-byte output each half is 32 bytes, copied into 33-byte arrays from index 1,
            // so r[0] and s[0] stay zero; that leading zero does not change the positive value
            // BigInteger reads.
            int paddedHalfLength = dssRawData.Length / 2 + 1;

            byte[] r = new byte[paddedHalfLength];
            byte[] s = new byte[paddedHalfLength];

            for (int i = 0; i < paddedHalfLength - 1; i++)
            {
                r[i + 1] = dssRawData[i];
                s[i + 1] = dssRawData[i + paddedHalfLength - 1];
            }

			// ToByteArray gives the minimal signed form, so extra zeros are dropped but one is
			// kept when the top bit is set.
			EcDsaSigValue ecdsa = new EcDsaSigValue
			{
				R = { OctetString = new Org.BouncyCastle.Math.BigInteger(1, r).ToByteArray() },
				S = { OctetString = new Org.BouncyCastle.Math.BigInteger(1, s).ToByteArray() }
			};

            return ecdsa.Encode();
		}
	}
}
