namespace CalvoTec.Validation.Root.Store
{
    /// <summary>
    /// Represents a store for root certificates from an external DLL.
    /// </summary>
    internal partial class ExternalDLLRootCertificateStore
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalDLLRootCertificateStore"/> class.
        /// </summary>
        public ExternalDLLRootCertificateStore()
        {
            
        }
    }
}
