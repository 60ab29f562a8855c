/*
 * Wraps AlgorithmIdentifier; the one-argument constructor builds an empty instance and registers
 * the given one as its default value.
 */
namespace BelmeTo.Pkcs1
{
    public class HashAlgorithm : AlgorithmIdentifier
    {
        /*1.3.14.3.2.26*/
        public HashAlgorithm(HashAlgorithm defVal)
            : this()
        {
            SetDefaultValue(defVal);
        }

        public HashAlgorithm()
            : base()
        {
        }
        public override byte[] Encode()
        {
            
            return base.Encode();
            
        }
    }
}
