namespace BelmeTo
{
    /// <summary>
    /// Tag class. The values are the class bits of the identifier octet (bits 8 and 7), because
    /// AsnTag ORs them into the octet and casts the masked octet back.
    /// </summary>
    public enum AsnClass
    {
        Universal = 0x00,
        Application = 0x40,
        Context_Specific = 0x80,
        Private = 0xC0,

        // Other spellings used by callers.
        UNIVERSAL = Universal,
        ContextSpecific = Context_Specific,
        CONTEXT_SPECIFIC = Context_Specific
    }
}
