using Welvirex.Asn1Utils.X509Extensions;
using System;

namespace tr.com.welvirex.eimza.api.pki
{
    /// <summary>
    /// Anahtar - değer şeklinde nitelik tutan yapı
    /// </summary>
    public class NitelikIbaresi
    {
        /// <summary>
        /// Set only by the factory methods below, so every instance carries exactly one statement.
        /// </summary>
        internal QCStatement QCStatement { get; private set; }

        /// <summary>
        /// Protected so instances come only from the factory methods, which always set QCStatement.
        /// </summary>
        protected NitelikIbaresi()
        { }

        /// <summary>
        /// Parasal sınır bildirimine sahip niteliği oluşturur
        /// </summary>
        /// <param name="limitDegeri">Sınır tutarı</param>
        /// <param name="birim">Para birimi</param>
        public static NitelikIbaresi ParaLimiti(int limitDegeri, ParaBirimi birim)
        {
            // The amount is split into a mantissa and a power-of-ten exponent by stripping
            // trailing zeros. For example, 25000 gives mantissa 25 and exponent 3, meaning 25 ×
            // 10^3. A value with no trailing zeros, such as 1234, keeps exponent 0.
            string tutar = limitDegeri.ToString();
            int virgulSonrasi = tutar.Length - tutar.TrimEnd('0').Length;
            // A limit of 0 trims to an empty string, and Convert.ToInt32 then throws a
            // FormatException.
            int tamKisimTutar = Convert.ToInt32(tutar.TrimEnd('0'));

            // This cast relies on ParaBirimi and CurrencyType sharing the same underlying numeric
            // values.
            Welvirex.Asn1Utils.X509Extensions.CurrencyType birimEnum = (Welvirex.Asn1Utils.X509Extensions.CurrencyType)((int)birim);
            return new NitelikIbaresi() { QCStatement = QCStatement.CreateQcLimitValue(birimEnum, tamKisimTutar, virgulSonrasi) };
        }

        /// <summary>
        /// eIDAS düzenlemesine Uygunluk niteliğini 
        /// </summary>
        public static NitelikIbaresi Uygunluk()
        {
            return new NitelikIbaresi() { QCStatement = QCStatement.CreateQcCompliance() };
        }

        /// <summary>
        /// Koruma süresi niteliği
        /// </summary>
        /// <param name="yil">Süre</param>
        public static NitelikIbaresi KorumaSuresi(int yil)
        {
            return new NitelikIbaresi() { QCStatement = QCStatement.CreateQcEuRetentionPeriod(yil) };
        }

        /// <summary>
        /// SSCD niteliği
        /// </summary>
        public static NitelikIbaresi SSCD()
        {
            return new NitelikIbaresi() { QCStatement = QCStatement.CreateQcSSCD() };
        }

        /// <summary>
        /// TSE 13039-1 Kriterlerini sağlayan güvenli donanım niteliği
        /// </summary>
        public static NitelikIbaresi TK()
        {
            return new NitelikIbaresi() { QCStatement = QCStatement.CreateTK() };
        }
    }
}
