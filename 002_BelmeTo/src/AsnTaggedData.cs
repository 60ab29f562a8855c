/*
 * Wraps a value whose content is kept only as raw bytes. Decode stores the content returned by
 * GenericDecode. Encode and BerEncode both rebuild the encoding from RawData through
 * combineEncodings and throw AsnUninitializedException while RawData is null.
 */
namespace BelmeTo
{
    public class AsnTaggedData : AsnType
    {
        public byte[] RawData
        {
            get;
            set;
        }
        internal override bool AtDefault()
        {
            return false;
        }

        public override byte[] Encode()
        {
            if (RawData == null)
                throw new BelmeTo.Exceptions.AsnUninitializedException();
            return combineEncodings(RawData);
        }
        public override byte[] BerEncode()
        {
            if (RawData == null)
                throw new BelmeTo.Exceptions.AsnUninitializedException();
            return combineEncodings(RawData);
        }
        internal override void Decode(Asn1Stream str)
        {
            RawData = GenericDecode(str);
        }
        public AsnTaggedData()
            : base()
        { }
    }
}
