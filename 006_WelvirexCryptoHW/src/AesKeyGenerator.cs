/*
 * Creates AES secret keys on the token and lists the labels of the secret keys already stored
 * there. Both methods call the module through device.capi on device.hSession. The Device must
 * therefore have an open, logged-in session, such as the one Login sets up, before either method
 * is called.
 */
using System;
using System.Text;
using ZalneRio;
using SeltaTo;
using SeltaTo.DataTypes;
using SeltaTo.Flags;
using SeltaTo.Exceptions;

namespace Welvirex.CryptoHW
{
	public class AesKeyGenerator : ISymmetricKeyGenerator
	{
		private Device device;
		public AesKeyGenerator(Device device)
		{
			this.device = device;
		}
		public string[] GetExistingKeyLabels()
		{
			CkAttribute[] template = new CkAttribute[1] { new CkAttribute(CKA.CLASS, CKO.SECRET_KEY) };
			// Init, FindObjects and Final must run in this order on one session. At most 10000
			// handles come back, and a token with no secret keys yields an empty array.
			device.capi.FindObjectsInit(device.hSession, template);
			uint[] objects = device.capi.FindObjects(device.hSession, 10000);
			device.capi.FindObjectsFinal(device.hSession);

			string[] t = new string[objects.Length];
			for (int i = 0; i < objects.Length; i++)
				t[i] = CapiHelper.GetLabel(device.capi, device.hSession, objects[i]);

			return t;
		}
		public string GenerateKey(KeyGenerationParameters keyGenParams)
		{
			if (keyGenParams is AesKeyGenerationParameters)
			{
				AesKeyGenerationParameters a = keyGenParams as AesKeyGenerationParameters;
				// The label is forced to exactly 20 characters. For example, "abc" becomes "abc"
				// followed by 17 spaces, and a 25-character label keeps its first 20. The caller
				// gets back the unpadded a.Label.
				string label = a.Label.PadRight(20, ' ');
				if (label.Length > 20)
					label = label.Substring(0, 20);

				byte[] labelID = System.Text.Encoding.ASCII.GetBytes(label);
				byte[] keyID = Guid.NewGuid().ToByteArray();
				Mechanism mechanism = new Mechanism(CKM.AES_KEY_GEN);
				// The key length comes from the maximum key size the mechanism reports, not from
				// the parameters.
				MechanismInfo info = device.capi.GetMechanismInfo(device.slotId, mechanism.mechanism);
				CkAttribute[] template = new CkAttribute[10]{
					new CkAttribute(CKA.CLASS, CKO.SECRET_KEY) ,
					new CkAttribute(CKA.KEY_TYPE, CKK.AES),
					new CkAttribute(CKA.TOKEN, true),
					new CkAttribute(CKA.SENSITIVE, true),
					new CkAttribute(CKA.ENCRYPT, true),
					new CkAttribute(CKA.DECRYPT,true),
					new CkAttribute(CKA.LABEL, labelID),
					new CkAttribute(CKA.ID, keyID),
					new CkAttribute(CKA.VALUE_LEN, info.ulMaxKeySize),
					new CkAttribute(CKA.PRIVATE, true)
				};

				device.capi.GenerateKey(device.hSession, mechanism, template);
				return a.Label;
			}
			throw new Exception("Parametre tipi uygun degil");
		}
	}
}
