/*
 * Creates persistent triple-DES secret keys on the token in the device's session and lists the
 * labels of secret keys already there.
 */
using System;
using System.Text;
using ZalneRio;
using SeltaTo;
using SeltaTo.DataTypes;
using SeltaTo.Flags;
using BelmeTo.X509;
using BelmeTo;

namespace Welvirex.CryptoHW
{
    public class TripleDesKeyGenerator : ISymmetricKeyGenerator
    {
        private Device device;
        public TripleDesKeyGenerator(Device device)
        {
            this.device = device;
        }

        public string[] GetExistingKeyLabels()
        {
            CkAttribute[] cka = new CkAttribute[]{
                    new CkAttribute(CKA.CLASS,CKO.SECRET_KEY),
                  };

            device.capi.FindObjectsInit(device.hSession, cka);
            // Up to 10000 handles come back in one call. The search matches every secret key
            // object, not only DES3 keys, so labels of other key types appear too.
            uint[] keys = device.capi.FindObjects(device.hSession, 10000);
            device.capi.FindObjectsFinal(device.hSession);

            string[] rt = new string[keys.Length];
            for (int i = 0; i < keys.Length; i++)
            {
                rt[i] = CapiHelper.GetLabel(device.capi, device.hSession, keys[i]);
            }

            return rt;
        }

        public string GenerateKey(KeyGenerationParameters keyGenParams)
        {
            if (keyGenParams is TripleDesKeyGenerationParameters)
            {
                var keyParams = keyGenParams as TripleDesKeyGenerationParameters;
                // The stored label is always exactly 20 ASCII characters: "abc" gets 17 trailing
                // spaces, and a 25-character label loses its last 5. PadRight never shortens,
                // which is why the separate cut follows.
                string lbl = keyParams.Label.PadRight(20, ' ');
                if (lbl.Length > 20)
                {
                    lbl = lbl.Substring(0, 20);
                }
                // ASCII encoding turns any non-ASCII character into '?'.
                byte[] CKA_LABEL = Encoding.ASCII.GetBytes(lbl);
                byte[] CKA_ID_privatekey = System.Guid.NewGuid().ToByteArray();

                Mechanism m = new Mechanism(CKM.DES3_KEY_GEN);
                // A DES3 key has a fixed length, so the template carries no CKA_VALUE_LEN
                // (PKCS#11 forbids it for DES3 keys).
                MechanismInfo mi = device.capi.GetMechanismInfo(device.slotId, m.mechanism);
                var tmp = new CkAttribute[] { new CkAttribute(CKA.CLASS, CKO.SECRET_KEY), 
                new CkAttribute(CKA.KEY_TYPE, CKK.DES3), 
                new CkAttribute(CKA.TOKEN, true), 
                new CkAttribute(CKA.LABEL, CKA_LABEL), 
                new CkAttribute(CKA.ENCRYPT, true), 
                new CkAttribute(CKA.DECRYPT, true), 
                new CkAttribute(CKA.ID, CKA_ID_privatekey)
            };
                device.capi.GenerateKey(device.hSession, m, tmp);

                // Returns the label as the caller gave it, which differs from the stored one when
                // it was padded or cut.
                return keyParams.Label;
            }
            // Any other parameter type throws.
            throw new Exception("Parametre tipi uygun degil");



        }
    }
}
