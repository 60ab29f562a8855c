/*
 * Holds an ASN.1 value of any type as its raw content bytes, together with the tag and length read
 * before them. Unless an implicit tag is set, Decode reads whichever tag is present. It then
 * checks the length against the rest of the stream and copies that many bytes into rawData. Encode
 * and BerEncode pass rawData to combineEncodings.
 */
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// Corresponds to open type defined in X.680,
    /// "any type". This class is meant to be used
    /// with X.500 Directory Systems
    /// </summary>
    public class AsnOpenType : AsnType
    {
        /// <summary>
        /// Holds the type which is any type
        /// </summary>
        protected byte[] rawData;

        public AsnOpenType()
        {
            tag = new AsnTag();
            rawData = new byte[] { };
        }


        internal override bool AtDefault()
        {
            return false;
        }

        public override byte[] Encode()
        {
            if (rawData == null)
            {
                throw new AsnUninitializedException();
            }
            return combineEncodings(rawData);
        }

        public byte[] RawData
        {
            get { return rawData; }
            set { rawData = value; }
        }

        internal override void Decode(Asn1Stream str)
        {
            // An empty remainder means the value is absent: the tag is reset and rawData becomes
            // null, so Encode then throws and BerEncode returns the null encoding.
            if (str.Position == str.Length)
            {
                tag = new AsnTag();
                rawData = null;
                return;
            }
            prepareToDecode(str);

            // A negative length, or one longer than what is left, is rejected; e.g. a length of 10
            // with 6 bytes left throws.
            if (length.Length < 0 || length.Length > str.Length - str.Position)
                throw new AsnUnmatchException("Length exceeds the remaining data");

            rawData = new byte[length.Length];
            str.Read(rawData, 0, rawData.Length);
        }

        internal void prepareToDecode(Asn1Stream str)
        {

            // With an explicit tag, the outer tag and length are read first, and control falls
            // through to read the inner tag and length.
            if (state == TagState.Explicit)
            {
                ExplicitTag.MatchTag(str);
                explicitLength = new AsnLength();
                explicitLength.Decode(str);

            }
            else if (state == TagState.Implicit)
            {
                Tag.MatchTag(str);
                length = new AsnLength();
                length.Decode(str);
                return;
            }
            Tag.Decode(str);
            length = new AsnLength();
            length.Decode(str);

        }

        public override byte[] BerEncode()
        {
            if (rawData == null)
                return NullBerEncoding();
            return combineEncodings(rawData);
        }
    }
}
