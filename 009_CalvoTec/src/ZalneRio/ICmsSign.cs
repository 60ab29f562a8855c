namespace ZalneRio
{
    /// <summary>
    /// A type that supports generalized CMS signature.  
    /// </summary>
    /// <remarks>
    /// Caller need to construct the singed attribute to be singed 
    /// </remarks>
    public interface ICmsSign
    {
        /// <summary>
        /// Generate the CMS signature with input signed attribute 
        /// </summary>
        /// <param name="signatureProvider">Signature Info</param>
        /// <param name="signedAttrs">Signed Attributes</param>
        /// <remarks>
        /// Caller need provide the signed attribute 
        /// </remarks>
        void UnsafeSign(ISignatureProvider signatureProvider, System.Collections.Generic.List<Pkcs9Attribute> signedAttrs);
    }
}
