/*
 * A statement OID followed by optional statement information of any type, kept as raw bytes in an
 * open type, in that member order.
 */
namespace BelmeTo.X509
{
    public class QCStatement : AsnSequence
    {
        private AsnOid statementId = new AsnOid();
        private AsnOpenType statementInfo = new AsnOpenType();

        public AsnOid StatementId
        {
            get
            {
                return statementId;
            }
        }

        public AsnOpenType StatementInfo
        {
            get
            {
                return statementInfo;
            }
        }

        public QCStatement()
        {
            statementInfo.SetAsOptional();
            members.Add(statementId);
            members.Add(statementInfo);
        }
    }
}
