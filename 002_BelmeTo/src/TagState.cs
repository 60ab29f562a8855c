namespace BelmeTo
{
    /// <summary>
    /// Tagging state of a type: its own tag, an implicit tag replacing it, or an explicit tag
    /// wrapping it.
    /// </summary>
    public enum TagState
    {
        Normal,
        Implicit,
        Explicit
    }
}
