/*
 * Exposes a ContentHints structure as an attribute whose value is its encoding. The structure can
 * be passed in, built from a content type and description string, or assigned later through the
 * property.
 */
using BelmeTo.ESF;

namespace ZalneRio
{
    public class ContentHintsAttr : Pkcs9Attribute
    {
        private ContentHints contentHints;

        public ContentHints ContentHints
        {
            get { return contentHints; }
            set { contentHints = value; }
        }

        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.4"; }
        }


        protected override byte[] Value
        {
            get { return contentHints.Encode(); }
        }

        public ContentHintsAttr() { }
        public ContentHintsAttr(ContentHints ci)
        {
            contentHints = ci;
        }

        /// <summary>
        /// Both strings are written directly into a new structure's content type and description
        /// fields, with no checks.
        /// </summary>
        public ContentHintsAttr(string contentTypeStr, string contentDescrStr)
        {
            contentHints = new ContentHints();
            contentHints.ContentType.Value = contentTypeStr;
            contentHints.ContentDescription.Value = contentDescrStr;
        }
    }
}
