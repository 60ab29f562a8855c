/*
 * Enum with two members: Store = 1 and Device = 2.
 */
namespace CalvoTec.XmlSigning
{
    public enum SigningMode
    {
        Store = 1,
        Device,
    }
}
