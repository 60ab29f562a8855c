using BelmeTo.X509;

namespace BelmeTo.CMS
{
    /// <summary>
    /// SET SIZE (1..MAX) OF Attribute, tagged [1] IMPLICIT in a SignerInfo.
    /// </summary>
    public class UnsignedAttributes : AsnSetOf<Attribute>
    {
        public UnsignedAttributes()
            : base()
        { }

        /// <summary>
        /// Removes every attribute of the given type.
        /// </summary>
        public void RemoveAttributes(string oid)
        {
            Utils.RemoveAttributesByOid(this, oid);
        }
    }
}
