/*
 * Inputs for EncryptionFactory. Device and LabelOfKey serve device work, certificate bytes and
 * PfxPassword serve RSA, and SymmetricEncryptionString serves software symmetric keys.
 */
namespace Welvirex.Pki.Encryption
{
    public class EncryptionParams
    {
        public EncryptionMode EncryptionMode {get;set;}
        public EncryptionAlgorithm EncryptionAlgorithm { get; set; }
        public Welvirex.CryptoHW.Device Device { get; set; }
        public byte[] EncryptionCertificateData { get; set; }
        public string PfxPassword {get;set;}
        public string LabelOfKey { get; set; }
        public string SymmetricEncryptionString { get; set; }
    }
}
