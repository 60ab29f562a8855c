/*
 * Holds a monetary limit as an integer amount, an exponent and a currency. Because the constructor
 * is private, instances come only from a decoded qualified-certificate limit value.
 */
using System;

namespace ZalneRio
{
    public class MonetaryValue
    {
        protected int amount;
        protected int exponent;
        protected CurrencyType type;

        public int Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        public int Exponent
        {
            get { return exponent; }
            set { exponent = value; }
        }

        public CurrencyType Type
        {
            get { return type; }
            set { type = value; }
        }

        private MonetaryValue() { }

        internal static MonetaryValue FromQcLimitValue(Asn1.X509.QcEuLimitValue lim)
        {
            MonetaryValue mv = new MonetaryValue();
            mv.Amount = lim.Amount.Value;
            mv.Exponent = lim.Exponent.Value;
            // The currency is read as a printable string. TRY and TLY both map to CurrencyType.TRY
            // and TRL maps to CurrencyType.TRL; any other code makes the method return null
            // instead of a partly filled object.
            string str = ((Asn1.AsnPrintableString)((Asn1.X509.MonetaryValue)lim).Currency.Value).Value;
            if (str == "TRY" || str == "TLY")
                mv.Type = CurrencyType.TRY;
            else if (str == "TRL")
                mv.Type = CurrencyType.TRL;
            else return null;

            return mv;
        }
    }
}
