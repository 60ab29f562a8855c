/*
 * Reuses TimeStampAttr's token decoding and encoding and changes only the attribute OID, so an
 * archive time-stamp token is written under its own attribute type.
 */
using BelmeTo.X509;

namespace ZalneRio
{
    internal class ArchiveTimeStampAttr : TimeStampAttr
    {


        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.27"; }
        }

        public ArchiveTimeStampAttr(byte[] tstBytes)
            : base(tstBytes)
        {
        }

        public ArchiveTimeStampAttr(TimeStampToken tst)
            : base(tst)
        {
        }
    }
}
