namespace CalvoTec.XmlSigning
{
    using System;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;

    internal static class SignedInfoProxy
    {
        /// <summary>
        /// Reflected once. GetC14NDigest is non-public on SignedXml, so a framework without that
        /// exact signature leaves this null.
        /// </summary>
        private static MethodInfo getC14NDigestMethod;
        
        static SignedInfoProxy()
        {
            Type signedXmlType = typeof(SignedXml);
            Type hashAlgType = typeof(HashAlgorithm);

            getC14NDigestMethod = signedXmlType.GetMethod(
                    "GetC14NDigest",
                    BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod,
                    null,
                    new System.Type[] { hashAlgType },
                    null);
        }
        
        /// <summary>
        /// Bring the underlying magic into a usable initiation point holding
        /// the horrible ugly usage, correcting that from this level on no reflection
        /// issue is of an concern, or could possible break.
        /// </summary>
        /// <param name="signedXml">The SignedXml that holds this info</param>
        /// <param name="digestor">The hashing algorithm (of crypto expl.)</param>
        /// <returns>Correctly computed hash</returns>
        public static byte[] GetDigestedOutput(SignedXml signedXml, HashAlgorithm digestor)
        {
            // This canonicalizes the SignedInfo of the given SignedXml and hashes it with the
            // digestor. The bytes it returns are what gets signed, not the referenced element's
            // digest.
            return (byte[])getC14NDigestMethod.Invoke(signedXml, new object[] { digestor });
        }    
    }
}
