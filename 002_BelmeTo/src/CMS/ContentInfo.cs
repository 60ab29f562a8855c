namespace BelmeTo.CMS
{
    /// <summary>
    /// <pre>
    /// ContentInfo ::= SEQUENCE {
    ///   contentType ContentType,
    ///   content [0] EXPLICIT ANY DEFINED BY contentType }
    /// </pre>
    /// The content is kept raw; decode it with the type named by ContentType.
    /// </summary>
    public class ContentInfo : AsnSequence
    {
        private ContentType contentType = new ContentType();
        public ContentType ContentType
        {
            get { return contentType; }
        }
        private AsnOpenType content = new AsnOpenType();
        /// <summary>
        /// Encodes with its [0] wrapper, so a content type tagged [0] EXPLICIT decodes it directly.
        /// </summary>
        public AsnOpenType Content
        {
            get { return content; }
        }

        public ContentInfo()
            : base()
        {
            content.SetExplicitTagged(AsnClass.Context_Specific, 0);
            members.Add(contentType);
            members.Add(content);
        }
    }
}
