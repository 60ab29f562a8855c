using BelmeTo.X509;

namespace BelmeTo
{
    /// <summary>
    /// Implements RelativeDistinguishedName. A simple field in a Name.
    /// It differentiates a subject and an object from another one.
    /// </summary>
    public class RelativeDistinguishedName : AsnSetOf<AttributeTypeAndValue>
    {
        /// <summary>
        /// Initializes RelativeDistinguishedName with size of int.MaxValue
        /// The base class's constructor will initialize this value to int.MaxValue
        /// when no parameter is passed.
        /// </summary>
        public RelativeDistinguishedName()
        {
        }

    }
}
