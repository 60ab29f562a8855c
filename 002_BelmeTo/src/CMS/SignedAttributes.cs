using BelmeTo.X509;

namespace BelmeTo.CMS
{
    /// <summary>
    /// SET SIZE (1..MAX) OF Attribute. The signature is computed over this SET as encoded with its
    /// universal tag; in a SignerInfo it is tagged [0] IMPLICIT.
    /// </summary>
    public class SignedAttributes : AsnSetOf<Attribute>
    {
        public SignedAttributes()
            : base()
        { }
    }
}
