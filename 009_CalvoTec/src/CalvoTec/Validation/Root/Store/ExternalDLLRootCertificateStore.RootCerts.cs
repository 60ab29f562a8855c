namespace CalvoTec.Validation.Root.Store
{
    internal partial class ExternalDLLRootCertificateStore
    {
        /// <summary>
        /// Trusted root certificates built into the library, each the Base64 of its DER encoding.
        /// The source tree ships no roots, so the list is empty: roots come from RootBase or
        /// BinaryRawRootCerts.
        /// </summary>
        internal static string[] ROOT_CERTS = new string[0];
    }
}
