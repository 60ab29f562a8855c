namespace ZalneRio.Base
{
    /// <summary>
    /// Marks a signature provider that signs an already computed XML-DSig digest.
    /// </summary>
    public interface IXmlSignatureProvider
    {
    }
}
