namespace ZalneRio
{
    /// <summary>
    /// Base of the key generation parameter objects; generators test the concrete type.
    /// </summary>
    public abstract class KeyGenerationParameters
    {
    }
}
