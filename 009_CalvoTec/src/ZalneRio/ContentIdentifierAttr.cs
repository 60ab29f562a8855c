/*
 * Exposes a ContentIdentifier as an attribute whose value is its encoding. The identifier can be
 * given ready-made, built from raw bytes, or set later through the property.
 */
using BelmeTo.ESF;

namespace ZalneRio
{
    public class ContentIdentifierAttr : Pkcs9Attribute
    {
        private ContentIdentifier contentIdentifier;

        public ContentIdentifier ContentIdentifier
        {
            get { return contentIdentifier; }
            set { contentIdentifier = value; }
        }

        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.7"; }
        }


        protected override byte[] Value
        {
            get { return contentIdentifier.Encode(); }
        }

        public ContentIdentifierAttr() { }
        public ContentIdentifierAttr(ContentIdentifier ci)
        {
            contentIdentifier = ci;
        }

        /// <summary>
        /// The bytes become the identifier's octet content exactly as passed, and nothing about
        /// them is checked.
        /// </summary>
        public ContentIdentifierAttr(byte[] ci)
        {
            contentIdentifier = new ContentIdentifier();
            contentIdentifier.Octet = ci;
        }
    }
}
