namespace BelmeTo.CMS
{
    /// <summary>
    /// <pre>
    /// EncapsulatedContentInfo ::= SEQUENCE {
    ///   eContentType ContentType,
    ///   eContent [0] EXPLICIT OCTET STRING OPTIONAL }
    /// </pre>
    /// A detached signature has no eContent: leave Octet null.
    /// </summary>
    public class EncapsulatedContentInfo : AsnSequence
    {
        private ContentType eContentType = new ContentType();
        public ContentType EContentType
        {
            get { return eContentType; }
        }
        private AsnOctetString eContent = new AsnOctetString();
        public AsnOctetString EContent
        {
            get { return eContent; }
        }

        public EncapsulatedContentInfo()
            : base()
        {
            eContent.SetAsOptional();
            eContent.SetExplicitTagged(AsnClass.Context_Specific, 0);
            members.Add(eContentType);
            members.Add(eContent);
        }
    }
}
