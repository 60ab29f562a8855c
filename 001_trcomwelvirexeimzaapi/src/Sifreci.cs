using System;
using Welvirex.Pki.Encryption;
using Welvirex.Pki.Encryption.Interfaces;
using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api
{
    /// <summary>
    /// Simetrik şifreleme, çözme ve simetrik şifreleme anahtarı oluşturmayı sağlayan sınıftır.
    /// </summary>
    public sealed class Sifreci
    {
        /// <summary>
        /// Built once from the constructor parameters and reused for every Sifrele and SifreCoz
        /// call on this instance.
        /// </summary>
        private IEncryption encryptor;
       

        /// <summary>
        /// Şifreleme nesnesi oluşturmayı sağlayan yapıcı metottur.
        /// </summary>
        /// <param name="parametreler">Şifreleme için gerekli parametreler.</param>
        public Sifreci(SifrelemeParametreleri parametreler)
        {
            this.encryptor = EncryptionFactory.CreateEncryptor(parametreler.Parameters);
        }
        
        /// <summary>
        /// Byte dizini şifreleyen metottur.
        /// </summary>
        /// <param name="sifrelenecekVeri">Şifrelenecek veri.</param>
        /// <returns>Şifreli veri.</returns>
        public Byte[] Sifrele(Byte[] sifrelenecekVeri)
        {
            return EncryptionManager.Encrypt(sifrelenecekVeri, this.encryptor);
        }
        
        /// <summary>
        /// Şifreli veriyi çözen metottur.
        /// </summary>
        /// <param name="sifreliVeri">Şifreli veri.</param>
        /// <returns>Plain(Sade) veri.</returns>
        public Byte[] SifreCoz(Byte[] sifreliVeri)
        {
            // Decryption uses the same encryptor, so the instance must be created with the
            // parameters used for encryption.
            return EncryptionManager.Decrypt(sifreliVeri, this.encryptor);
        }


        /// <summary>
        /// Simetrik şifreleme için gerekli olan anahtar üretilir.
        /// </summary>
        /// <param name="algoritma">Şifreleme algoritması</param>
        /// <returns>Anahtar</returns>
        public static String SimetrikSifrelemeAnahtariOlustur(SifrelemeAlgoritmasi algoritma)
        {
            // SifrelemeAlgoritmasi is cast straight to EncryptionAlgorithm, so both enums must
            // keep the same numeric values.
            return SymmetricEncryptionString.GenerateKeyAndIV((Welvirex.Pki.Encryption.EncryptionAlgorithm)algoritma);
        }
    }

}
