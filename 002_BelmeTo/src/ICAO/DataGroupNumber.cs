/*
 * Models a data group number as an integer, with named constants dataGroup1 to dataGroup16 for the
 * values 1 to 16. The type itself adds no range check, so other integers are not rejected here.
 */
using BelmeTo;

namespace BelmeTo.ICAO
{
    public class DataGroupNumber : AsnInteger
    {
        public const int dataGroup1 = 1;
        public const int dataGroup2 = 2;
        public const int dataGroup3 = 3;
        public const int dataGroup4 = 4;
        public const int dataGroup5 = 5;
        public const int dataGroup6 = 6;
        public const int dataGroup7 = 7;
        public const int dataGroup8 = 8;
        public const int dataGroup9 = 9;
        public const int dataGroup10 = 10;
        public const int dataGroup11 = 11;
        public const int dataGroup12 = 12;
        public const int dataGroup13 = 13;
        public const int dataGroup14 = 14;
        public const int dataGroup15 = 15;
        public const int dataGroup16 = 16;

        public DataGroupNumber()
            : base()
        { }
    }
}
