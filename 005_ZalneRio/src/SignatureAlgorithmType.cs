/*
 * Lists signature algorithm choices as RSA, RSA-PSS, DSA or ECDSA paired with a digest, numbered
 * from zero in declaration order.
 */
namespace ZalneRio
{
    public enum SignatureAlgorithmType : int
    {
        RSAwithMD5,
        RSAwithSHA1,
        RSAPSSwithSHA1,
        RSAwithSHA256,
        RSAPSSwithSHA256,
        RSAwithSHA384,
        RSAPSSwithSHA384,
        RSAwithSHA512,
        RSAPSSwithSHA512,
        DSAwithSHA1,
        ECDSAwithSHA1
    }
}
