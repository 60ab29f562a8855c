namespace BelmeTo.CMS
{
    /// <summary>
    /// Object identifier naming the type of a content (RFC 5652 5.1).
    /// </summary>
    public class ContentType : AsnOid
    {
        public ContentType()
            : base()
        { }
    }
}
