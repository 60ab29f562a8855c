namespace CalvoTec.XmlSigning
{
    using System;

    /// <summary>
    /// Will return a complete instance, ready for signing !
    /// </summary>
    public static class XmlSignerFactory
    {
        /// <summary>
        /// This is the only access point for obtaining an XmlSigner instance (for creating signatures)
        /// </summary>
        /// <param name="signingParams">Signingparams encapsualting the signing cert. ect. ect. (gazillion of other stuff that I do NOT mention!)</param>
        /// <returns>An instance ready for usage</returns>
        public static XmlSigner CreateSigner(XmlSigningParams signingParams)
        {
            // A null argument is rejected before the mode is read.
            if (signingParams == null)
            {
                throw new ArgumentNullException("signingParams");
            }
            
            switch (signingParams.SigningMode)
            {
                case SigningMode.Store:
                    return new XmlStoreSigner(signingParams);
                case SigningMode.Device:
                    return new XmlDeviceSigner(signingParams);
                default:
                    // An undefined enum value, such as one cast from an integer, ends up here.
                    throw new Exception("Unknown XmlSigner SigningType: " + signingParams.SigningMode.ToString());
            }           
        }

    }
}
