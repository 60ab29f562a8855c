namespace BelmeTo.X9
{
    /// <summary>
    /// Class definition is taken from X9.62-2005.
    /// </summary>
    public class FieldElement : AsnOctetString
    {
        /// <summary>
        /// A field element is kept as an octet string.
        /// </summary>
        public FieldElement()
        {
        }
    }
}
