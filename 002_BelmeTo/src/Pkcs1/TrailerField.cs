/*
 * Models the trailer field as an integer; TrailerFieldBC holds the value 1.
 */
using BelmeTo;

namespace BelmeTo.Pkcs1
{
    public class TrailerField : AsnInteger
    {
        public static int TrailerFieldBC = 1;
        public TrailerField(int i)
            : base(i)
        {
        }
    }
}
