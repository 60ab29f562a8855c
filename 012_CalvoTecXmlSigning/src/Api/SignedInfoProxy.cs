/*
 * Calls SignedXml's non-public GetC14NDigest method through reflection, with the method looked up
 * once in the static constructor, and returns the byte array it produces for the given hash
 * algorithm.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace CalvoTec.XmlSigning.Api
{
    static class SignedInfoProxy
    {
        private static MethodInfo getC14NDigestMethod;

        static SignedInfoProxy()
        {
            Type signedXmlType = typeof(SignedXml);
            Type hashAlgorithmType = typeof(HashAlgorithm);

            getC14NDigestMethod = signedXmlType.GetMethod("GetC14NDigest", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, new Type[] { hashAlgorithmType }, null);
        }

        public static byte[] GetDigestedOutput(SignedXml signedXml, HashAlgorithm digestor)
        {
            return (byte[])getC14NDigestMethod.Invoke(signedXml, new Object[] { digestor });
        }
    }
}
