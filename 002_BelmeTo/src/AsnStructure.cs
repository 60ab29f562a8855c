namespace BelmeTo
{
    /// <summary>
    /// Primitive or constructed encoding. The values are bit 6 of the identifier octet.
    /// </summary>
    public enum AsnStructure
    {
        Primitive = 0x00,
        Constructed = 0x20,

        PRIMITIVE = Primitive
    }
}
