using System;
using System.Text;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// UTC time type  
    /// UTC time alaný  
    /// </summary>
    public class AsnUtcTime : AsnType
    {
        #region DataMembers

        private DateTime? time;
        private DateTime? def; //default 

        #endregion

        #region Constructors


        /// <summary>
        /// Constructs utc time type instance  
        /// Hiç deðeri olmayan utc time type objesi üretir
        /// </summary>
        public AsnUtcTime()
            : this(null)
        {
            // Runs after the chained constructor set it true, so a plain instance counts as having
            // no default.
            hasDefault = false;
        }

        /// <summary>
        /// Constructs utc time type instance with a given default value 
        /// Default deðeri verilen utc time type örneði üretir
        /// </summary>
        /// <param name="t"></param>
        public AsnUtcTime(DateTime? t)
        {

            // Goes through the Value setter so the 1950 to 2049 range check and the change of
            // local time to UTC also apply to the default.
            if (t != null)
                Value = (DateTime)t;
            else
                time = null;
            hasDefault = true;
            // Must come after time is set, since the default copies the value already normalized
            // to UTC.
            def = time;

            // Universal primitive tag 23 is UTCTime.
            tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 23);
        }

        #endregion

        #region Methods



        /// <summary>
        /// helper method to stringify DateTime type
        /// datetime tipini stringe çevirmekte yararlý yardýmcý metod
        /// </summary>
        /// <param name="time">values</param>
        /// <returns>encodede bytes</returns>
        private string toUtcString(DateTime time)
        {
            string retVal = "";

            retVal +=
                //Year
                (time.Year > 2009 || time.Year < 2000 ? (time.Year % 100).ToString() : "0" + time.Year % 100)
                //Month
                + (time.Month >= 10 ? time.Month.ToString() : "0" + time.Month)
                //Day
                + (time.Day >= 10 ? time.Day.ToString() : "0" + time.Day)
                //Hour
                + (time.Hour >= 10 ? time.Hour.ToString() : "0" + time.Hour)
                //Minute
                + (time.Minute >= 10 ? time.Minute.ToString() : "0" + time.Minute)
                //Second
                + (time.Second >= 10 ? time.Second.ToString() : "0" + time.Second)
                //Z => use utc (zero offset)
                + "Z";

            return retVal;
        }

        /// <summary>
        /// helper method to return Date Time objekt from string
        /// stringden datetime objesine dönüþtürme yardýmcý metodu
        /// </summary>
        /// <param name="timeString"></param>
        /// <returns></returns>
        private DateTime toDateTime(string timeString)
        {
            char[] input = timeString.ToCharArray();
            // Two-digit years map to 1950 through 2049, e.g. 49 gives 2049 and 50 gives 1950,
            // matching the range the setter allows.
            int year = int.Parse(input[0] + "" + input[1]) + 1900;
            int month = int.Parse(input[2] + "" + input[3]);
            int day = int.Parse(input[4] + "" + input[5]);
            int hour = int.Parse(input[6] + "" + input[7]);
            int minute = int.Parse(input[8] + "" + input[9]);
            int second = int.Parse(input[10] + "" + input[11]);

            if (year < 1950) year += 100;

            // Reads only the first 12 characters as YYMMDDhhmmss, so the content must have seconds
            // and the text after them is ignored.
            return new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
        }
    
        #endregion

        #region Interface implementations

        internal override bool AtDefault()
        {
            if (def == null)
                return false;
            else if (time == def)
                return true;
            else return false;
        }

        /// <summary>
        /// time property
        /// time propertysi
        /// </summary>
        public DateTime Value
        {
            get
            {
                try
                {
                    DateTime retVal = (time == null && AtDefault() ? (DateTime)def : (DateTime)time);

                    // The ticks are rewrapped so the value is always returned with UTC kind.
                    return new DateTime(retVal.Ticks, DateTimeKind.Utc);
                }
                catch//type conversion error
                {
                    throw new AsnUninitializedException();
                }
            }

            set
            {
                // UTCTime holds only two year digits, so years outside 1950 to 2049 cannot
                // round-trip.
                if (value.Year > 2049 || value.Year < 1950)
                    throw new AsnOutofRangeException();
                else if (value.Kind == DateTimeKind.Local)
                    time = value.ToUniversalTime();
                else
                    time = value;
            }

        }



        /// <summary>
        /// Encoding scheme of Asn for UTC time
        /// </summary>
        /// <returns>Encoded version of an instance</returns>
        public override byte[] Encode()
        {
            if (time == null)
                throw new AsnUninitializedException();


            byte[] contentBytes = ASCIIEncoding.ASCII.GetBytes(toUtcString((DateTime)time));

            byte[] output = combineEncodings(contentBytes);

            return output;
        }

        /// <summary>
        /// Decoding encoded asn elements
        /// </summary>
        /// <param name="octets">encoded element</param>
        /// <returns>decoded element</returns>
        internal override void Decode(Asn1Stream str)
        {
            byte[] tmp = GenericDecode(str);

            time = toDateTime(ASCIIEncoding.ASCII.GetString(tmp));
        }

        public override byte[] BerEncode()
        {
            if (time == null)
                return combineEncodings(new byte[0]);


            byte[] contentBytes = ASCIIEncoding.ASCII.GetBytes(toUtcString((DateTime)time));

            return combineEncodings(contentBytes);
        }

        #endregion

    }
}
