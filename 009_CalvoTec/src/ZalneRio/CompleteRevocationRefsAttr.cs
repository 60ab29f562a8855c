/*
 * Carries CompleteRevocationRefs as the attribute value. The refs are decoded from bytes in the
 * constructor, so bad input throws there, or taken as an object. Each read of Value encodes the
 * structure again.
 */
using BelmeTo.ESF;


namespace ZalneRio
{
    internal class CompleteRevocationRefsAttr : Pkcs9Attribute
    {
        CompleteRevocationRefs revRefs;

        public CompleteRevocationRefsAttr(byte[] revRefsData)
        {
            revRefs = new CompleteRevocationRefs();
            revRefs.Decode(revRefsData);
        }

        public CompleteRevocationRefsAttr(CompleteRevocationRefs revRefs)
        {
            this.revRefs = revRefs;
        }

        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.22"; }
        }

        protected override byte[] Value
        {
            get { return revRefs.Encode(); }
        }


    }
}
