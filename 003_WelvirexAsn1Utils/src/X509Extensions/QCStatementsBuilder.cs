/*
 * Builds the qcStatements extension from a list the caller fills. Each statement's wrapped object
 * is added to one sequence in list order, and that sequence's encoding becomes the extension
 * value.
 */
using System.Collections.Generic;
using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class QCStatementsBuilder : ExtensionBuilder
    {
        public List<QCStatement> Statements { get; private set; }

        public QCStatementsBuilder(bool isCritical)
        {
            this.IsCritical = isCritical;
            this.Statements = new List<QCStatement>();
        }

        protected override string Oid
        {
            // Standard OID of the qcStatements private extension.
            get { return "1.3.6.1.5.5.7.1.3"; }
        }

        protected override byte[] GetEncoded()
        {
            QCStatements qs = new QCStatements();
            foreach (QCStatement st in this.Statements)
            {
                qs.Add(st.ToAsn());
            }

            return qs.Encode();
        }
    }
}
