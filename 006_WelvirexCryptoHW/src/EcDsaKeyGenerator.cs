/*
 * Generates an EC key pair on the token for a named curve and returns the public key as a
 * SubjectPublicKeyInfo. The curve OID goes into the public key template, and both keys share one
 * random ID and label. After generation, the public point and curve parameters are read back from
 * the token to fill in the result. The Device's current session is used, so login has to come
 * first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalneRio;
using SeltaTo;
using SeltaTo.DataTypes;
using SeltaTo.Flags;
using SeltaTo.Exceptions;
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.X9;

namespace Welvirex.CryptoHW
{
	public class EcDsaKeyGenerator : IAsymmetricKeyGenerator
	{
		Device device;
		const string SecP256r1ExplicitEncoding = "MIHUAgEBMCwGByqGSM49AQECIQD/////AAAAAQAAAAAAAAAAAAAAAP///////////////zBbBCD/////AAAAAQAAAAAAAAAAAAAAAP///////////////AQgWsY12Ko6k+ez671VdpiGvGUdBrDMU7D2O848PifSYEsDFQDEnTYIhucEk2pmeOETnSa3gZ9+kAQhA2sX0fLhLEJH+Lzm5WOkQPJ3A32BLeszoPShOUXYmMKWAiEA/////wAAAAD//////////7zm+q2nF56E87nKwvxjJVE=";
		const string SecP224r1ExplicitEncoding = "MIHcAgEBMCgGByqGSM49AQECHQD/////////////////////AAAAAAAAAAAAAAABMFMEHP////////////////////7///////////////4EHLQFCoUMBLOr9UEyVlBEsLfXv9i6Jws5QyNV/7QDFQC9cTRHmdXH/NxFtZ+juauPapSLxQQ5BLcODL1rtL9/MhOQuUoDwdNWwhEiNDKA1hFcHSG9N2OItfcj+0wi3+bNQ3WgWgdHZETVgZmFAH40Ah0A//////////////////8WouC48D4T3SlFXFwqPQ==";

		public EcDsaKeyGenerator(Device device) 
		{
			this.device = device;
		}

		public SubjectPublicKeyInfo Generate(KeyGenerationParameters keyGenParams)
		{
			EcDsaKeyGenerationParameters p = keyGenParams as EcDsaKeyGenerationParameters;
			AsnOid oid = new AsnOid();
			Mechanism mechanism;
			// Only the two listed curves set the OID; any other KeyType value leaves it without a
			// value.
			switch(p.KeyType)
			{
				case EcDsaKeyGenerationParameterType.secp224r1:
				{
					oid.Value = "1.3.132.0.33";
					Convert.FromBase64String(SecP224r1ExplicitEncoding);
					break;
				}
				case EcDsaKeyGenerationParameterType.secp256r1:
					oid.Value = "1.2.840.10045.3.1.7";
					Convert.FromBase64String(SecP256r1ExplicitEncoding);
					break;
			}
			
			mechanism = new Mechanism(CKM.EC_KEY_PAIR_GEN);

			string guid = Guid.NewGuid().ToString();
			List<byte> bl = new List<byte>(Encoding.UTF8.GetBytes(guid));
			// A GUID's text form is 36 ASCII characters, so the label is its first 20 bytes. The
			// 16-byte keyId, taken from a second GUID, ties the two keys together.
			byte[] labelId = bl.GetRange(0, 20).ToArray();
			byte[] keyId = Guid.NewGuid().ToByteArray();

			// Both templates mark the keys as token objects, so they stay on the device after the
			// session closes.
			CkAttribute[] publicKeyTemplate = new CkAttribute[] {
				new CkAttribute(CKA.TOKEN, true),
				new CkAttribute(CKA.VERIFY, true) ,
				new CkAttribute(CKA.ENCRYPT, true),
				new CkAttribute(CKA.ID, keyId),
				new CkAttribute(CKA.LABEL, labelId),
				new CkAttribute(CKA.EC_PARAMS, oid.Encode())
				};
			
			CkAttribute[] privateKeyTemplate = new CkAttribute[] {
				new CkAttribute(CKA.TOKEN, true),
				new CkAttribute(CKA.SIGN, true) ,
				new CkAttribute(CKA.DECRYPT, true),
				new CkAttribute(CKA.PRIVATE, true),
				new CkAttribute(CKA.ID, keyId),
				new CkAttribute(CKA.LABEL, labelId)
				};
			KeyPairHandler keyPair;
			try	
			{
				keyPair = device.capi.GenerateKeyPair(device.hSession, mechanism, publicKeyTemplate, privateKeyTemplate);
                SubjectPublicKeyInfo info = new SubjectPublicKeyInfo();
				ECPoint pt = new ECPoint();
                // EC_POINT is decoded first, and only its inner octets become the subject public
                // key.
                pt.Decode(CapiHelper.GetBinary(device.capi, device.hSession, keyPair.HPublicKey, CKA.EC_POINT));
				info.SubjectPublicKey.OctetString = pt.Octet;
				info.Algorithm.Algorithm.Value = "1.2.840.10045.2.1";
				// The parameters come from what the token stored, not from the local oid.
				info.Algorithm.Parameters.Decode(CapiHelper.GetBinary(device.capi, device.hSession, keyPair.HPublicKey, CKA.EC_PARAMS));
                return info;
			}
			catch(Exception ex)
			{
				// Any failure, including one while reading the key back, is replaced by a single
				// generic message.
				throw new Exception("anahtar üretilemedi");
			}
		}
	}
}
