namespace SeltaTo.DataTypes {
    /// <summary>
    /// Üretilen anahtar çiftinin handle değerleri.
    /// </summary>
    public class KeyPairHandler {
        public uint HPublicKey;
        public uint HPrivateKey;
    }
}
