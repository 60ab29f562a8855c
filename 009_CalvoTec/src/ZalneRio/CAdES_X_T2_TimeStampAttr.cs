/*
 * Wraps a time-stamp token as a CAdES-X type 2 attribute. Token handling comes from TimeStampAttr,
 * and only the OID differs. TimeStampAttributeFactory builds it for CAdES_X_T2.
 */
using BelmeTo.X509;

namespace ZalneRio
{
    internal class CAdES_X_T2_TimeStampAttr : TimeStampAttr
    {
        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.26"; }
        }

        public CAdES_X_T2_TimeStampAttr(byte[] tstBytes)
            : base(tstBytes)
        {
        }


        public CAdES_X_T2_TimeStampAttr(TimeStampToken tst)
            : base(tst)
        {
        }
    }
}
