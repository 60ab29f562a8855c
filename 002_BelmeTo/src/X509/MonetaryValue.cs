/*
 * A currency code, an amount and an exponent, added as members in that order. The properties can
 * be set only from inside the class.
 */
namespace BelmeTo.X509
{
    public class MonetaryValue : AsnSequence
    {
        public Iso4217CurrencyCode Currency { get; private set; }
        public AsnInteger Amount { get; private set; }
        public AsnInteger Exponent { get; private set; }
        public MonetaryValue()
        {

            Currency = new Iso4217CurrencyCode();
            Amount = new AsnInteger();
            Exponent = new AsnInteger();
            members.Add(Currency);
            members.Add(Amount);
            members.Add(Exponent);
        }
    }
}
