/*
 * Maps the requested digest algorithm type to a new IDigest built on .NET hashing classes, giving
 * a fresh digestor on every call and keeping no state between calls.
 */
using System;

namespace ZalneRio
{
    public class DotNetDigestFactory : IDigestFactory
    {
        public IDigest GetInstance(DigestParameters digestParams)
        {
            switch (digestParams.DigestType)
            {
                case DigestAlgorithmType.Sha1:
                    return new DotNetSha1Digestor();
                case DigestAlgorithmType.Sha256:
                    return new DotNetSha256Digestor();
                case DigestAlgorithmType.Sha384:
                    return new DotNetSha384Digestor();
                case DigestAlgorithmType.Sha512:
                    return new DotNetSha512Digestor();
                case DigestAlgorithmType.MD5:
                    return new DotNetMd5Digestor();
                case DigestAlgorithmType.Sha224:
                    return new DotNetSha224Digestor();
                case DigestAlgorithmType.Ripemd160:
                    return new DotNetRipemd160Digestor();
            }

            // Reached only when DigestType matches none of the seven cases, so the caller gets a
            // plain Exception rather than a null digestor.
            throw new Exception("özet algoritması desteklenmiyor");
        }
    }

}
