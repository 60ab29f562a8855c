/*
 * Creates qualified-certificate statements through static factories. Each factory fixes a
 * statement OID and, where the statement needs it, fills StatementInfo by decoding a separately
 * encoded value into that open field. The constructor is private, so instances come only from
 * these factories. ToAsn hands the wrapped library object to QCStatementsBuilder.
 */
using BelmeTo.X509;
using BelmeTo;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class QCStatement
    {
        BelmeTo.X509.QCStatement qc;
        private QCStatement(BelmeTo.X509.QCStatement qc)
        {
            this.qc = qc;
        }

        public static QCStatement CreateQcCompliance()
        {
            // Only the statement id is set, and StatementInfo is left untouched, as for the SSCD
            // statement.
            return new QCStatement(new BelmeTo.X509.QCStatement() { StatementId = { Value = "0.4.0.1862.1.1" } });
        }

        /// <summary>
        /// The limit is amount times ten to the exponent; for example, amount 5 with exponent 3
        /// means 5000 in the chosen currency.
        /// </summary>
        public static QCStatement CreateQcLimitValue(CurrencyType type, int amount, int exponent)
        {
            BelmeTo.X509.QCStatement qc = new BelmeTo.X509.QCStatement() { StatementId = { Value = "0.4.0.1862.1.2" } };
            QcEuLimitValue qlv = new QcEuLimitValue();

            AsnPrintableString s = new AsnPrintableString();
            // The currency is the enum member's name as a PrintableString, for example EUR.
            s.Value = type.ToString();
            qlv.Currency.Decode(s.Encode());
            qlv.Amount.Value = amount;
            qlv.Exponent.Value = exponent;
            qc.StatementInfo.Decode(qlv.Encode());

            return new QCStatement(qc);
        }

        public static QCStatement CreateQcEuRetentionPeriod(int years)
        {
            BelmeTo.X509.QCStatement qc = new BelmeTo.X509.QCStatement() { StatementId = { Value = "0.4.0.1862.1.3" } };
            QcEuRetentionPeriod qep = new QcEuRetentionPeriod();
            // The years value is stored as given; this method applies no range check.
            qep.Value = years;
            qc.StatementInfo.Decode(qep.Encode());

            return new QCStatement(qc);
        }

        public static QCStatement CreateQcSSCD()
        {
            return new QCStatement(new BelmeTo.X509.QCStatement() { StatementId = { Value = "0.4.0.1862.1.4" } });
        }

        public static QCStatement CreateTK()
        {
            // StatementInfo is a fixed UTF8String that takes no caller input.
            BelmeTo.X509.QCStatement qc = new BelmeTo.X509.QCStatement() { StatementId = { Value ="2.16.792.1.61.0.1.5070.1.1" } };
            AsnUtf8String s = new AsnUtf8String();
            s.Value = "Bu sertifika, 5070 sayılı Elektronik İmza Kanununa göre nitelikli elektronik sertifikadır.";
            qc.StatementInfo.Decode(s.Encode());

            return new QCStatement(qc);
        }

        /// <summary>
        /// Returns the wrapped instance itself, not a copy.
        /// </summary>
        internal BelmeTo.X509.QCStatement ToAsn()
        {
            return this.qc;
        }
    }
}
