/*
 * Carries RevocationValues as the attribute value. The values are decoded from bytes at
 * construction, so bad input throws there, or wrapped as given. Value encodes them again on every
 * read.
 */
using BelmeTo.ESF;

namespace ZalneRio
{
    internal class RevocationValuesAttr : Pkcs9Attribute
    {
        RevocationValues revValues;

        public RevocationValuesAttr(byte[] revValuesData)
        {
            revValues = new RevocationValues();
            revValues.Decode(revValuesData);
        }

        public RevocationValuesAttr(RevocationValues revValues)
        {
            this.revValues = revValues;
        }

        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.24"; }
        }


        protected override byte[] Value
        {
            get { return revValues.Encode(); }
        }


    }
}
