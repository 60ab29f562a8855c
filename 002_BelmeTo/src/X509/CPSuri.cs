using BelmeTo.Exceptions;
using BelmeTo.X509;

namespace BelmeTo.X509
{
    /// <summary>
    /// Implementation of CPSuri
    /// </summary>
    public class CPSuri : AsnIA5String
    {
        /// <summary>
        /// A CPS pointer held as an IA5String.
        /// </summary>
        public CPSuri()
            : base()
        {
        }
    }
}
