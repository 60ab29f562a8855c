using System;
using System.Globalization;
using System.Text;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// GeneralizedTime type (universal tag 24)
    /// GeneralizedTime alanı
    /// </summary>
    public class AsnGeneralizedTime : AsnType
    {
        #region DataMembers

        private DateTime? time;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a generalized time instance with no value
        /// Değeri olmayan generalized time objesi üretir
        /// </summary>
        public AsnGeneralizedTime()
        {
            // A null time means no value. Encode and Value throw in that state, and BerEncode
            // writes empty content.
            time = null;
            // Universal primitive tag 24 is GeneralizedTime.
            tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, (int)UniversalTag.GeneralizedTime);
        }

        #endregion

        #region Methods

        /// <summary>
        /// DER form: YYYYMMDDhhmmss, then a fraction of a second without trailing zeros when there
        /// is one, then Z.
        /// </summary>
        private static string toGeneralizedString(DateTime time)
        {
            // The invariant culture keeps the Gregorian calendar and ASCII digits whatever the
            // thread culture is.
            string retVal = time.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            // Ticks are 100 ns, so the fraction has up to seven digits. For example, 1234500 ticks
            // pads to "1234500" and trims to ".12345", and 5000 ticks gives ".0005".
            long fraction = time.Ticks % TimeSpan.TicksPerSecond;
            if (fraction != 0)
                retVal += "." + fraction.ToString("0000000", CultureInfo.InvariantCulture).TrimEnd('0');
            return retVal + "Z";
        }

        /// <summary>
        /// Reads YYYYMMDDhh[mm[ss]][(.|,)fraction][Z|(+|-)hh[mm]]. A time without Z or an offset is
        /// taken as UTC.
        /// </summary>
        private static DateTime toDateTime(string s)
        {
            try
            {
                int i = 0;
                // A short or non-numeric string throws here, and the catch below turns that into
                // AsnInvalidData.
                int year = int.Parse(s.Substring(0, 4), CultureInfo.InvariantCulture);
                int month = int.Parse(s.Substring(4, 2), CultureInfo.InvariantCulture);
                int day = int.Parse(s.Substring(6, 2), CultureInfo.InvariantCulture);
                int hour = int.Parse(s.Substring(8, 2), CultureInfo.InvariantCulture);
                int minute = 0, second = 0;
                i = 10;
                // Minutes and then seconds are read only when two more characters exist and the
                // first is a digit. Otherwise they stay 0.
                if (i + 2 <= s.Length && char.IsDigit(s[i]))
                {
                    minute = int.Parse(s.Substring(i, 2), CultureInfo.InvariantCulture);
                    i += 2;
                    if (i + 2 <= s.Length && char.IsDigit(s[i]))
                    {
                        second = int.Parse(s.Substring(i, 2), CultureInfo.InvariantCulture);
                        i += 2;
                    }
                }
                DateTime ret = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);

                if (i < s.Length && (s[i] == '.' || s[i] == ','))
                {
                    int start = ++i;
                    while (i < s.Length && char.IsDigit(s[i]))
                        i++;
                    string digits = s.Substring(start, i - start);
                    if (digits.Length == 0)
                        throw new AsnInvalidData();
                    // The fraction belongs to the last unit written (seconds, minutes or hours).
                    double unitTicks = start == 15 ? TimeSpan.TicksPerSecond
                        : start == 13 ? TimeSpan.TicksPerMinute : TimeSpan.TicksPerHour;
                    // For example, a fraction after hhmm starts at index 13. ".5" then adds half a
                    // minute, which is 30 seconds.
                    double frac = double.Parse("0." + digits, CultureInfo.InvariantCulture);
                    // Rounding to the nearest tick drops any precision finer than 100 ns.
                    ret = ret.AddTicks((long)Math.Round(frac * unitTicks));
                }

                if (i < s.Length)
                {
                    if (s[i] == 'Z')
                        i++;
                    else if (s[i] == '+' || s[i] == '-')
                    {
                        int sign = s[i] == '+' ? 1 : -1;
                        // For example, 12:00 with +0130 becomes 10:30 UTC. When no minutes follow
                        // the hours, the offset minutes are 0.
                        int offsetHours = int.Parse(s.Substring(i + 1, 2), CultureInfo.InvariantCulture);
                        int offsetMinutes = s.Length >= i + 5 ? int.Parse(s.Substring(i + 3, 2), CultureInfo.InvariantCulture) : 0;
                        // Local time minus its offset gives UTC.
                        ret = ret.AddMinutes(-sign * (offsetHours * 60 + offsetMinutes));
                        i = s.Length;
                    }
                }
                // Any characters left over, such as text after Z, are rejected.
                if (i != s.Length)
                    throw new AsnInvalidData();
                return ret;
            }
            catch (AsnException)
            {
                // AsnInvalidData thrown above passes through with its own type rather than being
                // wrapped again.
                throw;
            }
            catch (Exception)
            {
                throw new AsnInvalidData();
            }
        }

        #endregion

        #region Interface implementations

        internal override bool AtDefault()
        {
            // GeneralizedTime has no DEFAULT, so it is never treated as omitted.
            return false;
        }

        /// <summary>
        /// time property, always of UTC kind
        /// time propertysi
        /// </summary>
        public DateTime Value
        {
            get
            {
                if (time == null)
                    throw new AsnUninitializedException();
                // The value is rebuilt as Utc kind, so a stored Unspecified value reads back as
                // UTC without shifting.
                return new DateTime(((DateTime)time).Ticks, DateTimeKind.Utc);
            }
            set
            {
                // Only Local values are converted. Unspecified values are stored unchanged and
                // then treated as UTC.
                if (value.Kind == DateTimeKind.Local)
                    time = value.ToUniversalTime();
                else
                    time = value;
            }
        }

        public override byte[] Encode()
        {
            if (time == null)
                throw new AsnUninitializedException();

            return combineEncodings(Encoding.ASCII.GetBytes(toGeneralizedString((DateTime)time)));
        }

        internal override void Decode(Asn1Stream str)
        {
            byte[] tmp = GenericDecode(str);

            time = toDateTime(Encoding.ASCII.GetString(tmp));
        }

        public override byte[] BerEncode()
        {
            // Unlike Encode, a missing value does not throw here.
            if (time == null)
                return combineEncodings(new byte[0]);

            return combineEncodings(Encoding.ASCII.GetBytes(toGeneralizedString((DateTime)time)));
        }

        #endregion
    }
}
