/*
 * Lists currency codes; QCStatement writes a member's name as the currency string.
 */
namespace Welvirex.Asn1Utils.X509Extensions
{
    public enum CurrencyType
    {
        TRY,
        EUR,
        USD,
        TRL
    }
}
