/*
 * Groups a signature provider, an algorithm identifier and a signing certificate string as public
 * fields.
 */
using System;
using ZalneRio;

namespace CalvoTec.Signing
{
    public class SigningParameters
    {
        public ISignatureProvider Signer;
        public String AlgorithmOid;
        public String SigningCertificate;
    }
}
