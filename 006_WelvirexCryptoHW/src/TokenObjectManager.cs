/*
 * Manages objects on a PKCS#11-style cryptographic token: it finds, adds and destroys certificates
 * and RSA keys, and imports PFX key material as token objects. Every method calls device.capi with
 * device.hSession from the Device given to the constructor, so that session must already be open
 * and usable before any call. Certificates are matched by comparing their encoded value with
 * CertificateInfo.RawData byte for byte. Keys are matched by the modulus and public exponent
 * decoded from a certificate. The delete methods report counts through Result.Message and stop at
 * the first object that cannot be destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BelmeTo;
using SeltaTo;
using SeltaTo.Flags;
using SeltaTo.DataTypes;
using ZalneRio;
using Welvirex.Math.Encoders;
using BelmeTo.X509;
using Welvirex.Math;
using SeltaTo.CardusNative;
using BelmeTo.Pkcs1;
using Welvirex.CryptoHW.Encryption;

namespace Welvirex.CryptoHW
{
    public class TokenObjectManager
    {
        /// <summary>
        /// Used by every method for both the object interface (capi) and the session handle; it is
        /// set once in the constructor and never replaced.
        /// </summary>
        private Device device;

        public TokenObjectManager(Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// Destroys every token certificate whose value equals certInfo.RawData, then at most one
        /// RSA private key and one RSA public key whose modulus and exponent match the
        /// certificate's public key. If a certificate cannot be destroyed, a failed Result comes
        /// back at once and no keys are touched.
        /// </summary>
        public Result DeleteCertificateAndRSAKeypair(CertificateInfo certInfo)
        {
             Result result = new Result(this);

            uint[] hUserCertificateObjects = CapiHelper.GetObjects(device.capi, device.hSession, CKO.CERTIFICATE);


            int silinenCertSayisi = 0;
            // Decoded before any deletion, because the modulus and exponent are still needed to
            // find the key objects after the certificate objects are gone.
            RsaPublicKey RSAPublicKey = new RsaPublicKey();
            RSAPublicKey.Decode(certInfo.ToAsnCertificate().TbsCertificate.SubjectPublicKeyInfo.SubjectPublicKey.OctetString);

            // Every matching certificate is destroyed, not just the first, so a certificate stored
            // more than once is removed in each copy.
            foreach (uint hCert in hUserCertificateObjects)
            {
                if (BelmeTo.Utils.AreEqual(CapiHelper.GetValue(device.capi, device.hSession, hCert), certInfo.RawData))
                {
                    try
                    {
                        device.capi.DestroyObject(device.hSession, hCert);
                        silinenCertSayisi++;
                    }
                    catch (Exception ex)
                    {
                        // Certificates destroyed before the failure stay destroyed, and the count
                        // reached so far is not reported.
                        return ResultReturner.ReturnFailed(result, "Silme Hatası. " + ex.Message);
                    }
                }
            }

            // Example: two matching certificates and both keys found give "2 tane sertifika
            // silindi. RSA Kapalı Anahtar Silindi. RSA Açık Anahtar Silindi."; with no matching
            // certificate the count is 0 and the key lookups still run.
            result.Message = silinenCertSayisi + " tane sertifika silindi.";

            // GetRsaPrivateKey returns a single handle, or CK_INVALID_HANDLE when nothing matches,
            // so at most one private key is removed per call.
            uint hObject = CapiHelper.GetRsaPrivateKey(device.capi, device.hSession, RSAPublicKey.Modulus.OctetString, RSAPublicKey.PublicExponent.OctetString);
            if (hObject != Consts.CK_INVALID_HANDLE)
            {
                // Not inside a try block, so a failure here reaches the caller as an exception
                // rather than as a failed Result.
                device.capi.DestroyObject(device.hSession, hObject);
                result.Message += " RSA Kapalı Anahtar Silindi.";
            }

            hObject = CapiHelper.GetRsaPublicKey(device.capi, device.hSession, RSAPublicKey.Modulus.OctetString, RSAPublicKey.PublicExponent.OctetString);
            if (hObject != Consts.CK_INVALID_HANDLE)
            {
                device.capi.DestroyObject(device.hSession, hObject); result.Message += " RSA Açık Anahtar Silindi."; 
            }

            return result;
        }

        /// <summary>
        /// Uses the same certificate matching and deletion as DeleteCertificateAndRSAKeypair and
        /// leaves every key object on the token.
        /// </summary>
        public Result DeleteCertificate(CertificateInfo certInfo)
        {
            Result result = new Result(this);

            uint[] hUserCertificateObjects = CapiHelper.GetObjects(device.capi, device.hSession, CKO.CERTIFICATE);


            int silinenCertSayisi = 0;
            foreach (uint hCert in hUserCertificateObjects)
            {
                if (BelmeTo.Utils.AreEqual(CapiHelper.GetValue(device.capi, device.hSession, hCert), certInfo.RawData))
                {
                    try
                    {
                        device.capi.DestroyObject(device.hSession, hCert);
                        silinenCertSayisi++;
                    }
                    catch (Exception ex)
                    {
                        return ResultReturner.ReturnFailed(result, "Silme Hatası. " + ex.Message);
                    }
                }
            }

            result.Message = silinenCertSayisi + " tane sertifika silindi.";

            return result;
        }


        /// <summary>
        /// Reads the value of each certificate object in turn and stops at the first one whose
        /// bytes equal certInfo.RawData; a token with no certificates gives false.
        /// </summary>
        public bool CertificateInCard(CertificateInfo certInfo)
        {
            Result result = new Result(this);

            uint[] hUserCertificateObjects = CapiHelper.GetObjects(device.capi, device.hSession, CKO.CERTIFICATE);
            

            foreach (uint hCert in hUserCertificateObjects)
            {
                if (BelmeTo.Utils.AreEqual(CapiHelper.GetValue(device.capi, device.hSession, hCert), certInfo.RawData))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stores the certificate as a persistent X.509 certificate object. If an RSA public key on
        /// the token has the same modulus and exponent, the certificate takes that key's ID and
        /// label so the two can be paired; otherwise both get fresh random bytes. Any exception,
        /// from the key lookup or from object creation, becomes a failed Result.
        /// </summary>
        public Result AddCertificate(CertificateInfo certificate)
        {
            Result result = new Result(this);

            try
            {
                ///////////Aynı key var mı diye kontrol ediliyor ve ID ve Label alınıyor.///////////
                uint[] hPublicKeyObjects = CapiHelper.GetObjects(device.capi, device.hSession, CKO.PUBLIC_KEY, CKK.RSA);
                byte[] objId = null;
                byte[] label = null;
                foreach (uint hPubKey in hPublicKeyObjects)
                {
                    if (compareKey(hPubKey, certificate, "RSA"))
                    {
                        // Despite the variable names, objId holds the key's CKA.LABEL and label
                        // holds its CKA.ID; the template below swaps them back, so the
                        // certificate's ID comes from the key's ID and its label from the key's
                        // label.
                        objId = CapiHelper.GetBinary(device.capi, device.hSession, hPubKey, CKA.LABEL);
                        label = CapiHelper.GetBinary(device.capi, device.hSession, hPubKey, CKA.ID);
                        break;
                    }
                }
                // Each value falls back to the 16 bytes of a new GUID, so when no key matches, the
                // ID and the label are unrelated random values.
                if (objId == null) objId = Guid.NewGuid().ToByteArray();
                if (label == null) label = Guid.NewGuid().ToByteArray();
                ///////////Aynı key var mı diye kontrol ediliyor ve ID ve Label alınıyor.///////////

                CkAttribute[] certificateAttr = new CkAttribute[]{
                        new CkAttribute(CKA.CLASS,CKO.CERTIFICATE),
                        new CkAttribute(CKA.CERTIFICATE_TYPE, CKC.X_509),
                        new CkAttribute(CKA.TOKEN, true),
                        new CkAttribute(CKA.ID, label),
                        new CkAttribute(CKA.LABEL, objId),
                        new CkAttribute(CKA.SUBJECT, certificate.ToAsnCertificate().TbsCertificate.Subject.Encode()),
                        new CkAttribute(CKA.VALUE, certificate.RawData)
                };
                // CKA.TOKEN true makes the object persist on the token after the session ends.
                // This method does not look for an identical certificate that is already stored.
                device.capi.CreateObject(device.hSession, certificateAttr);

                return result;
            }
            catch (Exception ex)
            {
                return ResultReturner.ReturnFailed(result, "Hata oluştu: " + ex.Message);
            }
        }

        /// <summary>
        /// Private Key Access Token içerisinde bulunmuyor ise Yok olarak belirlendi.
        /// daha sonra slotu silici fonksyionlara cagırırken bu fonksiyon kontrol edilerek cagırılabilir.
        /// </summary>
        public bool HasPrivateKey(CertificateInfo certInfo,uint slotId)
        {
            // A private key is looked up only when the certificate itself is on the token; if the
            // certificate is absent, the result is false without any key check.
            if (CertificateInCard(certInfo)) 
            {
                Certificate cert = certInfo.ToAsnCertificate();
                RsaPublicKey rsaPubKey = new RsaPublicKey();
                rsaPubKey.Decode(cert.TbsCertificate.SubjectPublicKeyInfo.SubjectPublicKey.OctetString);
                // The key is found by the RSA numbers decoded from the certificate, so any private
                // key with the same modulus and exponent counts, whatever its ID or label.
                uint hPriKey = CapiHelper.GetRsaPrivateKey(device.capi, device.hSession, rsaPubKey.Modulus.OctetString, rsaPubKey.PublicExponent.OctetString);
                return hPriKey != Consts.CK_INVALID_HANDLE;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when the key object's CKA.MODULUS and CKA.PUBLIC_EXPONENT match the
        /// certificate's RSA public key under Compare.IsSameInteger. Reading these attributes
        /// assumes hKey is an RSA key; AddCertificate meets this by searching with CKK.RSA. The
        /// certificate is parsed again on each call.
        /// </summary>
        bool compareKey(uint hKey, CertificateInfo certificate, string keyType)
        {
            byte[] publicExponent = CapiHelper.GetBinary(device.capi, device.hSession, hKey, CKA.PUBLIC_EXPONENT);
            byte[] modulus = CapiHelper.GetBinary(device.capi, device.hSession, hKey, CKA.MODULUS);
            String oid = certificate.ToAsnCertificate().TbsCertificate.SubjectPublicKeyInfo.Algorithm.Algorithm.Value;
            RsaPublicKey RSAPublicKey = new RsaPublicKey();
            RSAPublicKey.Decode(certificate.ToAsnCertificate().TbsCertificate.SubjectPublicKeyInfo.SubjectPublicKey.OctetString);
            if (Compare.IsSameInteger(RSAPublicKey.Modulus.OctetString, modulus) &&
                Compare.IsSameInteger(RSAPublicKey.PublicExponent.OctetString, publicExponent))
                return true;
            return false;
        }




        /// <summary>
        /// Destroys every object the session's search returns, with no class filter, so
        /// certificates, keys and any other objects are all removed and all counted. At the first
        /// object that cannot be destroyed it returns a failed Result, and the objects destroyed
        /// before it stay gone.
        /// </summary>
        public Result ClearAllObjects()
        {
            int silinen = 0;
            Result result = new Result(this);
            uint[] hAllObjects = CapiHelper.GetObjects(device.capi, device.hSession);
            foreach (uint hObj in hAllObjects)
            {
                try
                {
                    device.capi.DestroyObject(device.hSession, hObj);
                    silinen++;
                }
                catch (Exception ex)
                {
                    return ResultReturner.ReturnFailed(result, "Silme Hatası. " + ex.Message);
                }
            }

            result.Message = silinen + " tane sertifika silindi.";

            return result;
        }

        /// <summary>
        /// Destroys every secret key object and stops at the first failure in the same way as the
        /// other bulk deletes.
        /// </summary>
        public Result DeleteAllSecretKeys()
        {
            int silinen = 0;
            Result result = new Result(this);
            uint[] hAllObjects = CapiHelper.GetObjects(device.capi, device.hSession, CKO.SECRET_KEY);
            foreach (uint hObj in hAllObjects)
            {
                try
                {
                    device.capi.DestroyObject(device.hSession, hObj);
                    silinen++;
                }
                catch (Exception ex)
                {
                    return ResultReturner.ReturnFailed(result, "Silme Hatası. " + ex.Message);
                }
            }

            result.Message = silinen + " tane gizli anahtar silindi.";

            return result;
        }

        /// <summary>
        /// Destroys all private keys first, then all public keys, each found by its own object
        /// search, and puts both counts in one message. Example: three of each give "3 tane kapali
        /// anahtar silindi. 3 tane acik anahtar silindi."
        /// </summary>
        public Result DeleteAllKeyPairs()
        {
            int silinen = 0;
            Result result = new Result(this);
            uint[] hAllPriKeys = CapiHelper.GetObjects(device.capi, device.hSession, CKO.PRIVATE_KEY);
            foreach (uint hObj in hAllPriKeys)
            {
                try
                {
                    device.capi.DestroyObject(device.hSession, hObj);
                    silinen++;
                }
                catch (Exception ex)
                {
                    return ResultReturner.ReturnFailed(result, "Silme Hatası. " + ex.Message);
                }
            }

            result.Message = silinen + " tane kapali anahtar silindi. ";
            // Reset so that the second count covers public keys only.
            silinen = 0;
            uint[] hAllPubKeys = CapiHelper.GetObjects(device.capi, device.hSession, CKO.PUBLIC_KEY);
            foreach (uint hObj in hAllPubKeys)
            {
                try
                {
                    device.capi.DestroyObject(device.hSession, hObj);
                    silinen++;
                }
                catch (Exception ex)
                {
                    // A failure here returns only after every private key has already been
                    // destroyed.
                    return ResultReturner.ReturnFailed(result, "Silme Hatası. " + ex.Message);
                }
            }

            result.Message += silinen + " tane acik anahtar silindi.";

            return result;
        }

        /// <summary>
        /// Destroys every certificate object whatever its value, whereas DeleteCertificate removes
        /// only those that match RawData.
        /// </summary>
        public Result DeleteAllCertificates()
        {
            int silinen = 0;
            Result result = new Result(this);
            uint[] hAllObjects = CapiHelper.GetObjects(device.capi, device.hSession, CKO.CERTIFICATE);
            foreach (uint hObj in hAllObjects)
            {
                try
                {
                    device.capi.DestroyObject(device.hSession, hObj);
                    silinen++;
                }
                catch (Exception ex)
                {
                    return ResultReturner.ReturnFailed(result, "Silme Hatası. " + ex.Message);
                }
            }

            result.Message = silinen + " tane sertifika silindi.";

            return result;
        }

        /// <summary>
        /// Loads a PFX from a fixed file and passes only its public modulus and exponent, together
        /// with the data, to RsaDecryption, which works through the device. The private key in the
        /// PFX does not take part in the decryption.
        /// </summary>
        public byte[] PfxRSADecrypt(byte[] encryptedData)
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2 pfxCert2 = new System.Security.Cryptography.X509Certificates.X509Certificate2("C:\\Users\\testuser\\Downloads\\Testkullanici1.pfx", "PFX_PASSWORD", System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
            System.Security.Cryptography.RSA privateKey = pfxCert2.PrivateKey as System.Security.Cryptography.RSA;
            System.Security.Cryptography.RSAParameters privateParams = privateKey.ExportParameters(true);

            System.Security.Cryptography.RSA publicKey = pfxCert2.PublicKey.Key as System.Security.Cryptography.RSA;
            System.Security.Cryptography.RSAParameters publicParams = publicKey.ExportParameters(false);


            RsaDecryption dec = new RsaDecryption(device);
            RsaPublicKey key = new RsaPublicKey();
            key.Modulus.OctetString = publicParams.Modulus;
            key.PublicExponent.OctetString = publicParams.Exponent;
            
            return dec.Decrypt(encryptedData, key);
        }

        /// <summary>
        /// Encrypts a fixed UTF-8 string with the PFX certificate's public key. The false argument
        /// selects PKCS#1 v1.5 padding rather than OAEP. The cast throws InvalidCastException if
        /// the key object is not an RSACryptoServiceProvider.
        /// </summary>
        public byte[] PfxRSAEncrypt()
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2 pfxCert2 = new System.Security.Cryptography.X509Certificates.X509Certificate2("C:\\Users\\testuser\\Downloads\\Testkullanici1.pfx", "PFX_PASSWORD", System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
            System.Security.Cryptography.RSA privateKey = pfxCert2.PrivateKey as System.Security.Cryptography.RSA;
            System.Security.Cryptography.RSAParameters privateParams = privateKey.ExportParameters(true);

            System.Security.Cryptography.RSA publicKey = pfxCert2.PublicKey.Key as System.Security.Cryptography.RSA;
            System.Security.Cryptography.RSAParameters publicParams = publicKey.ExportParameters(false);

            System.Security.Cryptography.RSACryptoServiceProvider rsa = (System.Security.Cryptography.RSACryptoServiceProvider)pfxCert2.PublicKey.Key;

            return rsa.Encrypt(System.Text.Encoding.UTF8.GetBytes("denememe"), false);
        }

        /// <summary>
        /// Writes the PFX's RSA private key to the token as a persistent, sensitive private key
        /// object that can decrypt and sign; no public key object or certificate object is created.
        /// </summary>
        public void PfxTest()
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2 pfxCert2 = new System.Security.Cryptography.X509Certificates.X509Certificate2("C:\\Users\\testuser\\Downloads\\Testkullanici1.pfx", "PFX_PASSWORD", System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
            System.Security.Cryptography.RSA privateKey = pfxCert2.PrivateKey as System.Security.Cryptography.RSA;
            System.Security.Cryptography.RSAParameters privateParams = privateKey.ExportParameters(true);

            System.Security.Cryptography.RSA publicKey = pfxCert2.PublicKey.Key as System.Security.Cryptography.RSA;
            System.Security.Cryptography.RSAParameters publicParams = publicKey.ExportParameters(false);

            // A GUID string in its default form is 36 ASCII characters, so UTF-8 gives 36 bytes.
            // The first 20 are kept: 8 hex digits, a dash, 4 digits, a dash, 4 digits, a dash and
            // one more digit.
            List<byte> byteList = new List<byte>(System.Text.Encoding.UTF8.GetBytes(Guid.NewGuid().ToString()));
            byte[] id = byteList.GetRange(0, 20).ToArray();
            byte[] label = Guid.NewGuid().ToByteArray();
            // The .NET CRT values map one to one onto token attributes: D to PRIVATE_EXPONENT, P
            // and Q to PRIME_1 and PRIME_2, DP and DQ to EXPONENT_1 and EXPONENT_2, InverseQ to
            // COEFFICIENT. The 20-byte id serves as both LABEL and SUBJECT, and the 16-byte GUID
            // serves as ID.
            CkAttribute[] template = new CkAttribute[]{
                new CkAttribute(CKA.CLASS, CKO.PRIVATE_KEY),
                new CkAttribute(CKA.KEY_TYPE, CKK.RSA),
                new CkAttribute(CKA.TOKEN,true),
                new CkAttribute(CKA.LABEL, id),
                new CkAttribute(CKA.SUBJECT, id),
                new CkAttribute(CKA.ID, label),
                new CkAttribute(CKA.SENSITIVE,true),
                new CkAttribute(CKA.DECRYPT,true),
                new CkAttribute(CKA.SIGN,true),
                new CkAttribute(CKA.MODULUS,privateParams.Modulus),
                new CkAttribute(CKA.PUBLIC_EXPONENT,publicParams.Exponent),
                new CkAttribute(CKA.PRIVATE_EXPONENT,privateParams.D),
                new CkAttribute(CKA.PRIME_1, privateParams.P),
                new CkAttribute(CKA.PRIME_2, privateParams.Q),
                new CkAttribute(CKA.EXPONENT_1,privateParams.DP),
                new CkAttribute(CKA.EXPONENT_2, privateParams.DQ),
                new CkAttribute(CKA.COEFFICIENT,privateParams.InverseQ)
            };

            device.capi.CreateObject(device.hSession, template);
        }

        public void CreatePfxTest()
        {
            System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider(1024);
        }


            /// <summary>
            /// Imports a PFX read from a fixed file, creating the same three objects as
            /// PfxImportToHSM does for a path and password given by the caller.
            /// </summary>
            public void PfxImportTest()
            {
                
                System.Security.Cryptography.X509Certificates.X509Certificate2 pfxCert2 = new System.Security.Cryptography.X509Certificates.X509Certificate2("C:\\WELVIREX\\pfx\\kds.pfx", "PFX_PASSWORD", System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
                System.Security.Cryptography.RSA privateKey = pfxCert2.PrivateKey as System.Security.Cryptography.RSA;
                System.Security.Cryptography.RSAParameters privateParams = privateKey.ExportParameters(true);

                System.Security.Cryptography.RSA publicKey = pfxCert2.PublicKey.Key as System.Security.Cryptography.RSA;
                System.Security.Cryptography.RSAParameters publicParams = publicKey.ExportParameters(false);

                List<byte> byteList = new List<byte>(System.Text.Encoding.Unicode.GetBytes(Guid.NewGuid().ToString()));
                byte[] label = System.Text.Encoding.ASCII.GetBytes(pfxCert2.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName,false));
                byte[] serialNo = pfxCert2.GetSerialNumber();
                CkAttribute[] template = new CkAttribute[]{
                    new CkAttribute(CKA.CLASS, CKO.PRIVATE_KEY),
                    new CkAttribute(CKA.KEY_TYPE, CKK.RSA),
                    new CkAttribute(CKA.TOKEN,true),
                    new CkAttribute(CKA.LABEL, label),
                    new CkAttribute(CKA.SUBJECT, label),
                    new CkAttribute(CKA.ID, serialNo),
                    new CkAttribute(CKA.SENSITIVE,true),
                    new CkAttribute(CKA.DECRYPT,true),
                    new CkAttribute(CKA.SIGN,true),
                    new CkAttribute(CKA.MODULUS,privateParams.Modulus),
                    new CkAttribute(CKA.PUBLIC_EXPONENT,privateParams.Exponent),
                    new CkAttribute(CKA.PRIVATE_EXPONENT,privateParams.D),
                    new CkAttribute(CKA.PRIME_1, privateParams.P),
                    new CkAttribute(CKA.PRIME_2, privateParams.Q),
                    new CkAttribute(CKA.EXPONENT_1,privateParams.DP),
                    new CkAttribute(CKA.EXPONENT_2, privateParams.DQ),
                    new CkAttribute(CKA.COEFFICIENT,privateParams.InverseQ)
                };

                device.capi.CreateObject(device.hSession, template);

                CkAttribute[] publickeytemplate = new CkAttribute[]{
                    new CkAttribute(CKA.CLASS, CKO.PUBLIC_KEY),
                    new CkAttribute(CKA.KEY_TYPE, CKK.RSA),
                    new CkAttribute(CKA.TOKEN,true),
                    new CkAttribute(CKA.LABEL, label),
                    new CkAttribute(CKA.WRAP,true),
                    new CkAttribute(CKA.ENCRYPT,true),
                    new CkAttribute(CKA.MODULUS,publicParams.Modulus),
                    new CkAttribute(CKA.PUBLIC_EXPONENT,publicParams.Exponent)               
                };

                device.capi.CreateObject(device.hSession, publickeytemplate);

                CkAttribute[] certtemplate = new CkAttribute[]{
                    new CkAttribute(CKA.CLASS, CKO.CERTIFICATE),
                    new CkAttribute(CKA.CERTIFICATE_TYPE, CKC.X_509),
                    new CkAttribute(CKA.TOKEN,true),
                    new CkAttribute(CKA.LABEL, label),
                    new CkAttribute(CKA.SUBJECT,pfxCert2.SubjectName.RawData),
                    new CkAttribute(CKA.ID, serialNo),
                    new CkAttribute(CKA.VALUE,pfxCert2.RawData)
                };

                device.capi.CreateObject(device.hSession, certtemplate);
            }

            /// <summary>
            /// Imports an RSA PFX as three persistent token objects, in this order: private key,
            /// public key, certificate. All three share a label taken from the subject's simple
            /// name, and the private key and certificate share the serial number as CKA.ID, so they
            /// can be found together. Nothing is rolled back: if a later CreateObject throws, the
            /// objects already created stay on the token.
            /// </summary>
            public void PfxImportToHSM(string pfxPath, string pfxSifre)
            {

                // The Exportable flag lets ExportParameters(true) return the private components;
                // without it, exporting the private parameters throws.
                System.Security.Cryptography.X509Certificates.X509Certificate2 pfxCert2 = new System.Security.Cryptography.X509Certificates.X509Certificate2(pfxPath, pfxSifre, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
                // The as cast gives null for a non-RSA key, and the next line then throws
                // NullReferenceException.
                System.Security.Cryptography.RSA privateKey = pfxCert2.PrivateKey as System.Security.Cryptography.RSA;
                System.Security.Cryptography.RSAParameters privateParams = privateKey.ExportParameters(true);

                System.Security.Cryptography.RSA publicKey = pfxCert2.PublicKey.Key as System.Security.Cryptography.RSA;
                System.Security.Cryptography.RSAParameters publicParams = publicKey.ExportParameters(false);

                List<byte> byteList = new List<byte>(System.Text.Encoding.Unicode.GetBytes(Guid.NewGuid().ToString()));
                // Encoding.ASCII turns each non-ASCII character into '?', so a name containing a
                // Turkish letter gets '?' at that position in the label.
                byte[] label = System.Text.Encoding.ASCII.GetBytes(pfxCert2.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false));
                // GetSerialNumber returns the serial in little-endian byte order, so CKA.ID holds
                // the bytes in reverse of the serial's usual written form.
                byte[] serialNo = pfxCert2.GetSerialNumber();
                CkAttribute[] template = new CkAttribute[]{
                    new CkAttribute(CKA.CLASS, CKO.PRIVATE_KEY),
                    new CkAttribute(CKA.KEY_TYPE, CKK.RSA),
                    new CkAttribute(CKA.TOKEN,true),
                    new CkAttribute(CKA.LABEL, label),
                    new CkAttribute(CKA.SUBJECT, label),
                    new CkAttribute(CKA.ID, serialNo),
                    new CkAttribute(CKA.SENSITIVE,true),
                    new CkAttribute(CKA.DECRYPT,true),
                    new CkAttribute(CKA.SIGN,true),
                    new CkAttribute(CKA.MODULUS,privateParams.Modulus),
                    new CkAttribute(CKA.PUBLIC_EXPONENT,privateParams.Exponent),
                    new CkAttribute(CKA.PRIVATE_EXPONENT,privateParams.D),
                    new CkAttribute(CKA.PRIME_1, privateParams.P),
                    new CkAttribute(CKA.PRIME_2, privateParams.Q),
                    new CkAttribute(CKA.EXPONENT_1,privateParams.DP),
                    new CkAttribute(CKA.EXPONENT_2, privateParams.DQ),
                    new CkAttribute(CKA.COEFFICIENT,privateParams.InverseQ)
                };

                device.capi.CreateObject(device.hSession, template);

                // The public key gets the same label as the private key but no CKA.ID, and it may
                // encrypt and wrap.
                CkAttribute[] publickeytemplate = new CkAttribute[]{
                    new CkAttribute(CKA.CLASS, CKO.PUBLIC_KEY),
                    new CkAttribute(CKA.KEY_TYPE, CKK.RSA),
                    new CkAttribute(CKA.TOKEN,true),
                    new CkAttribute(CKA.LABEL, label),
                    new CkAttribute(CKA.WRAP,true),
                    new CkAttribute(CKA.ENCRYPT,true),
                    new CkAttribute(CKA.MODULUS,publicParams.Modulus),
                    new CkAttribute(CKA.PUBLIC_EXPONENT,publicParams.Exponent)               
                };

                device.capi.CreateObject(device.hSession, publickeytemplate);

                // SUBJECT holds the DER-encoded subject name and VALUE the whole encoded
                // certificate; CertificateInCard compares VALUE against RawData, so it finds this
                // certificate when RawData holds the same encoding.
                CkAttribute[] certtemplate = new CkAttribute[]{
                    new CkAttribute(CKA.CLASS, CKO.CERTIFICATE),
                    new CkAttribute(CKA.CERTIFICATE_TYPE, CKC.X_509),
                    new CkAttribute(CKA.TOKEN,true),
                    new CkAttribute(CKA.LABEL, label),
                    new CkAttribute(CKA.SUBJECT,pfxCert2.SubjectName.RawData),
                    new CkAttribute(CKA.ID, serialNo),
                    new CkAttribute(CKA.VALUE,pfxCert2.RawData)
                };

                device.capi.CreateObject(device.hSession, certtemplate);
                
            }
    }
}
