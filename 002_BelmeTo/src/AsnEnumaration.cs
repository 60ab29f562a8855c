using System.Text;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// Numerical types with value assignment
    /// Numerik işlemlerde işlevleriyle deger olarak isimlendirilebilen tipler
    /// </summary>
    public abstract class AsnEnumaration : AsnInteger
    {
        #region AbstractMembers

        /// <summary>
        /// Method of Assigning Enumaration to given type 
        /// Enumarasyonu deger olarak atayan metod
        /// </summary>
        protected abstract void doEnumaration();

        /// <summary>
        /// returns the enumaration of the type
        /// Tipin deger olarak assign edildiği enumu döndürür.
        /// </summary>
        /// <returns></returns>
        protected abstract int getEnumaration();
        #endregion

        #region Constructors

        /// <summary>
        /// Nothing to do constructor
        /// hiç bir þey yapmayan constructor
        /// </summary>
        public AsnEnumaration()
        {
            // Universal primitive tag 10 is ENUMERATED, replacing the INTEGER tag the base
            // constructor set.
            tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 10);
        }

        #endregion

        #region Interface implementations

        internal override bool AtDefault()
        {
            // Defaults are ignored for enumerations, whatever the base integer holds.
            return false;
        }

        /// <summary>
        /// Decoding member
        /// üyeyi çözümleyen metodtur
        /// </summary>
        /// <param name="queue">Incoming member</param>
        /// <returns></returns>
        internal override void Decode(Asn1Stream queue)
        {
            base.Decode(queue);
            // The derived class maps the decoded integer onto its own enum value.
            doEnumaration();
        }

        /// <summary>
        /// Encoding of type and member to byte array
        /// tip ve üyeyi byte dizisine kodlayan metod
        /// </summary>
        /// <returns></returns>
        public override byte[] Encode()
        {
            // The integer is refreshed from the enum before each encode, so changes made through
            // Value alone are overwritten.
            this.Value = getEnumaration();
            return base.Encode();
        }

        #endregion

    }
}
