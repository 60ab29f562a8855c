/*
 * Selects the signer that XmlSigner.Create builds: Store = 1, Device = 2, Mobile = 3.
 */
namespace CalvoTec.XmlSigning.Api
{
    public enum SigningMode
    {
        Store = 1,
        Device,
		Mobile
    }
}
