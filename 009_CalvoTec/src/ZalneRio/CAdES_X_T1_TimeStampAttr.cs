/*
 * Wraps a time-stamp token as a CAdES-X type 1 attribute. Decoding and encoding come from
 * TimeStampAttr, and only the OID differs. TimeStampAttributeFactory builds it for CAdES_X_T1.
 */
using BelmeTo.X509;

namespace ZalneRio
{
    internal class CAdES_X_T1_TimeStampAttr : TimeStampAttr
    {


        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.25"; }
        }

        public CAdES_X_T1_TimeStampAttr(byte[] tstBytes)
            : base(tstBytes)
        {
        }

        public CAdES_X_T1_TimeStampAttr(TimeStampToken tst)
            : base(tst)
        {
        }
    }
}
