namespace BelmeTo.CMS
{
    /// <summary>
    /// SET OF RevocationInfoChoice.
    /// </summary>
    public class RevocationInfoChoices : AsnSetOf<RevocationInfoChoice>
    {
        public RevocationInfoChoices()
            : base()
        { }
    }
}
