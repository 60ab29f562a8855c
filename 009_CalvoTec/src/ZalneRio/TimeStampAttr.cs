/*
 * Base class for the time-stamp attributes. It holds one TimeStampToken, either decoded from bytes
 * at construction or taken as given, and returns the token's encoding as Value. Subclasses
 * override only the OID.
 */
using BelmeTo.X509;

namespace ZalneRio
{
    internal class TimeStampAttr : Pkcs9Attribute
    {
        private TimeStampToken tst;

        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.14"; }
        }

        protected override byte[] Value
        {
            get { return tst.Encode(); }
        }


        public TimeStampAttr(byte[] tstBytes)
        {
            tst = new TimeStampToken();
            tst.Decode(tstBytes);
        }

        public TimeStampAttr(TimeStampToken tst)
        {
            this.tst = tst;
        }
    }
}
