using System.Text;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// Arbitrary size integer type  
    /// Arbitrary boyutlu tamsayýlar için kullanýlýr
    /// </summary>
    public class AsnInteger : AsnType
    {
        #region Datamembers

        /// <summary>
        /// Current value; null means unset, and Encode then throws rather than writing anything.
        /// </summary>
        protected int? integer;
        /// <summary>
        /// Default given to the constructor; AtDefault compares the current value against it.
        /// </summary>
        protected int? def;//default  

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs asn1 type for arbitrary size(decimal) integeres  
        /// Arbitrary boyutlu (ondalýksýz) tamsayýlar için nesne oluþturur
        /// </summary>
        public AsnInteger()
            : this(null)
        {
            // Runs after the chained constructor set it true, so a plain instance counts as having
            // no default.
            hasDefault = false;
        }

        /// <summary>
        /// Constructs asn1 type for arbitrary size(decimal) integeres with given default value  
        /// Arbitrary boyutlu (ondalýksýz) tamsayýlar için verilen deðeri default olarak ayarlayan nesne oluþturur
        /// </summary>
        /// <param name="i">default</param>
        public AsnInteger(int? i)
        {
            integer = i;
            def = i;

            // Universal class, primitive form, tag number 2 is the INTEGER tag.
            tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 2);

            hasDefault = true;
        }

        #endregion

        #region Interface implementations

        /// <summary>
        /// Encoding scheme of Asn for Integers
        /// </summary>
        /// <returns>Encoded version of an instance</returns>
        public override byte[] Encode()
        {
            byte[] contentBytes = new byte[1];

            if (integer == null)
                throw new AsnUninitializedException();

            // Zero falls through both branches and encodes as the single content byte 0x00.
            if (integer > 0)
            {
                // Each mask covers a byte plus the sign bit of the byte below, so a leading 0x00
                // is kept when the top bit would read as negative, e.g. 128 becomes 00 80 and 127
                // stays 7F.
                if ((integer & 0xFF800000) != 0) contentBytes = new byte[4];
                else if ((integer & 0x00FF8000) != 0) contentBytes = new byte[3];
                else if ((integer & 0x0000FF80) != 0) contentBytes = new byte[2];
                else contentBytes = new byte[1];

                // Writes the bytes most significant first, as the encoding requires.
                for (int i = 0; i < contentBytes.Length; i++)
                    contentBytes[i] = (byte)((integer & (0xFF << (contentBytes.Length - i - 1) * 8)) >> (contentBytes.Length - i - 1) * 8);

                return combineEncodings(contentBytes);
            }
            else if (integer < 0)
            {
                int test = -1;

                // Counts the leading 0xFF bytes that can be dropped while keeping the sign bit
                // set, e.g. -128 becomes 80 and -129 becomes FF 7F.
                if ((integer | 0x007FFFFF) != test)
                    contentBytes = new byte[4];
                else if ((integer | 0x00007FFF) != test)
                    contentBytes = new byte[3];
                else if ((integer | 0x0000007F) != test)
                    contentBytes = new byte[2];
                else contentBytes = new byte[1];

                for (int i = 0; i < contentBytes.Length; i++)
                    contentBytes[i] = (byte)((integer & (0xFF << (contentBytes.Length - i - 1) * 8)) >> (contentBytes.Length - i - 1) * 8);
            }

            return combineEncodings(contentBytes);
        }

        /// <summary>
        /// checks whether the current value equals the default value
        /// </summary>
        /// <returns>true if a default exists and the value equals it</returns>
        internal override bool AtDefault()
        {
            if (def == null) return false;
            else if (integer == def) return true;
            else return false;
        }

        public int Value
        {
            get
            {
                try
                {
                    // A null nullable cast to int throws here; the catch turns that into an
                    // uninitialized error.
                    return (int)(AtDefault() && integer == null ? def : integer);
                }
                catch//type conversion error
                {
                    throw new AsnUninitializedException();
                } 
            }

            set
            {
                integer = value;
            }
        }

        /// <summary>
        /// Decoding an encoded member
        /// </summary>
        /// <param name="octets">encoded member</param>
        /// <returns>decoded member</returns>
        internal override void Decode(Asn1Stream str)
        {
            prepareToDecode(str);

            byte current = 0;

            // Bytes are read big-endian and shifted in one by one; the first byte is
            // sign-extended, so a one-byte FF reads back as -1.
            integer = 0;

            for (int i = 0; i < length.Length; i++)
            {
                current = str.ReadByte();
                integer = (i == 0 ? (int)(sbyte)current : (integer | current));

                if (i != length.Length - 1)
                    integer = integer << 8; 
            }
        }

        public override byte[] BerEncode()
        {
            byte[] contentBytes = new byte[1];

            // With no value, the BER form writes empty content instead of throwing.
            if (integer == null)
                contentBytes = new byte[0];

            if (integer > 0)
            {
                if ((integer & 0xFF800000) != 0) contentBytes = new byte[4];
                else if ((integer & 0x00FF8000) != 0) contentBytes = new byte[3];
                else if ((integer & 0x0000FF80) != 0) contentBytes = new byte[2];
                else contentBytes = new byte[1];

                for (int i = 0; i < contentBytes.Length; i++)
                    contentBytes[i] = (byte)((integer & (0xFF << (contentBytes.Length - i - 1) * 8)) >> (contentBytes.Length - i - 1) * 8);

                return combineEncodings(contentBytes);
            }
            else if (integer < 0)
            {
                int test = -1;

                if ((integer | 0x007FFFFF) != test)
                    contentBytes = new byte[4];
                else if ((integer | 0x00007FFF) != test)
                    contentBytes = new byte[3];
                else if ((integer | 0x0000007F) != test)
                    contentBytes = new byte[2];
                else contentBytes = new byte[1];

                for (int i = 0; i < contentBytes.Length; i++)
                    contentBytes[i] = (byte)((integer & (0xFF << (contentBytes.Length - i - 1) * 8)) >> (contentBytes.Length - i - 1) * 8);
            }

            return combineEncodings(contentBytes);

        }

        #endregion
    }
}
