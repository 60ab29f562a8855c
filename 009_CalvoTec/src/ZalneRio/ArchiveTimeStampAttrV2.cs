/*
 * Handles the token the same way as TimeStampAttr under a different OID. TimeStampAttributeFactory
 * returns this class, not ArchiveTimeStampAttr, for the Archive type.
 */
using BelmeTo.X509;

namespace ZalneRio
{

    internal class ArchiveTimeStampAttrV2 : TimeStampAttr
    {
        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.48"; }
        }

        public ArchiveTimeStampAttrV2(byte[] tstBytes)
            : base(tstBytes)
        {
        }

        public ArchiveTimeStampAttrV2(TimeStampToken tst)
            : base(tst)
        {
        }
    }
}
