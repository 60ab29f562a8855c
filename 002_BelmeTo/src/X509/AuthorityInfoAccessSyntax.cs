using BelmeTo.X509;

namespace BelmeTo.X509
{
    /// <summary>
    /// SEQUENCE SIZE (1..MAX) OF AccessDescription
    /// </summary>
    public class AuthorityInfoAccessSyntax : AsnSequenceOf<AccessDescription>
    {
    }
}
