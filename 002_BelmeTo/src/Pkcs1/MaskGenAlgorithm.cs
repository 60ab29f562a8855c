/*
 * Wraps AlgorithmIdentifier like HashAlgorithm: the one-argument constructor registers a default
 * value, while Encode and Decode only delegate to the base class.
 */
namespace BelmeTo.Pkcs1
{
    public class MaskGenAlgorithm : AlgorithmIdentifier
    {
        /*1.2.840.113549.1.1.8*/
        public MaskGenAlgorithm(MaskGenAlgorithm defVal)
            : this()
        {
            SetDefaultValue(defVal);
        }

        public MaskGenAlgorithm()
            : base()
        {
        }
        public override byte[] Encode()
        {
            
            return base.Encode();
            
        }
        internal override void Decode(Asn1Stream str)
        {
            base.Decode(str);
            
        }
    }
}
