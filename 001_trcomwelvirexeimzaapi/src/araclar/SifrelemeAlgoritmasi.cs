/*
 * Nine values 0 to 8 with TANIMSIZ = 0; SifrelemeParametreleri casts them straight to
 * EncryptionAlgorithm.
 */
namespace tr.com.welvirex.eimza.api.araclar
{
	public enum SifrelemeAlgoritmasi
	{
        TANIMSIZ = 0,
        DES = 1,
		RC2 = 2,
		Rijndael = 3,
        TripleDES = 4,
        RSA = 5,
        DSA = 6,
        ECDSA = 7,
        RSAPSS = 8
	}
}
