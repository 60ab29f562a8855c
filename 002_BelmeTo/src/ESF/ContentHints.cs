/*
 * Gives a content type preceded by an optional UTF-8 description; members are registered
 * description first, then content type.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class ContentHints : AsnSequence
    {
        private AsnUtf8String contentDescription = new AsnUtf8String();
        public AsnUtf8String ContentDescription
        {
            get { return contentDescription; }
        }
        private ContentType contentType = new ContentType();
        public ContentType ContentType
        {
            get { return contentType; }
        }

        public ContentHints()
            : base()
        {
            // Only the description is optional; the content type is not marked optional.
            contentDescription.SetAsOptional();
            members.Add(contentDescription);
            members.Add(contentType);
        }
    }
}
