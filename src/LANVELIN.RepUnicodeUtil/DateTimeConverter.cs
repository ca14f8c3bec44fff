using System;

namespace LANVELIN.MultiValue
{
    /// <summary>
    /// Provides methods to convert from multi-value date time values to and from <see cref="DateTime"/> values.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Base date used to convert the MV date time values to and from <see cref="DateTime"/> values.
        /// </summary>                
        public static readonly DateTime BaseDate = new DateTime(1967, 12, 31);

        /// <summary>
        /// Earliest date supported by MV/BASIC.
        /// </summary>
        public const int MinInternalDate = -718430;

        /// <summary>
        /// Latest date supported by MV/BASIC.
        /// </summary>
        public const int MaxInternalDate = 2933628;

        /// <summary>
        /// The number of seconds in a day.
        /// </summary>
        public const int SecondsPerDay = 86400;

        /// <summary>
        /// Converts a multi-value internal date to a <see cref="DateTime"/> value.
        /// </summary>
        /// <param name="internalDateFormat">A number between -718430.0 and 2933628.0 representing the internal MV/BASIC date format.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="internalDateFormat"/> is less than -718430.0 or greater than 2933628.0.</exception>        
        public static DateTime FromInternalDate(int internalDateFormat)
        {
            if (internalDateFormat < MinInternalDate || internalDateFormat > MaxInternalDate)
                throw new ArgumentOutOfRangeException(nameof(internalDateFormat), $"Internal date format must be between {MinInternalDate} and {MaxInternalDate} to successfully convert to DateTime.");

            // Day 0 is BaseDate itself, 31 Dec 1967, and day 1 is 1 Jan 1968; negative values
            // count backwards.
            return BaseDate.AddDays(internalDateFormat);
        }

        /// <summary>
        /// Converts a <see cref="DateTime"/> value to a multi-value date.
        /// </summary>
        /// <param name="datetime">A <see cref="DateTime"/> value representing the date.</param>
        /// <returns>A number representing the internal MV/BASIC date format.</returns>
        public static int ToInternalDate(DateTime datetime) => (datetime.Date - BaseDate).Days;

        /// <summary>
        /// Converts a multi-value internal time to a <see cref="DateTime"/> value.
        /// </summary>
        /// <param name="internalTimeFormat">A number between 0 and 86399 representing the internal MV/BASIC time format.</param>
        /// <returns>
        /// A <see cref="DateTime"/> value representing the time.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="internalTimeFormat"/> is less than zero.</exception>
        public static DateTime FromInternalTime(int internalTimeFormat)
        {
            if (internalTimeFormat < 0)
                throw new ArgumentOutOfRangeException(nameof(internalTimeFormat), $"Internal time format must be greater than or equal to zero in order to successfully convert to DateTime.");

            // Values of a day or more wrap, e.g. 90000 gives 01:00:00. The date part of the result
            // is always BaseDate, so only its time of day carries meaning.
            return BaseDate.AddSeconds(internalTimeFormat % SecondsPerDay);
        }

        /// <summary>
        /// Converts a <see cref="DateTime"/> value to multi-value time.
        /// </summary>
        /// <param name="datetime">A <see cref="DateTime"/> value representing the time.</param>
        /// <returns>A number representing the internal MV/BASIC time format.</returns>
        public static int ToInternalTime(DateTime datetime) => datetime.Second + (datetime.Minute * 60) + (datetime.Hour * 3600);

        /// <summary>
        /// Converts a multi-value internal date and time to a <see cref="DateTime"/> value.
        /// </summary>
        /// <param name="internalDateFormat">A number between -718430 and 2933628 representing the internal MV/BASIC date format.</param>
        /// <param name="internalTimeFormat">A number between 0 and 86399 representing the internal MV/BASIC time format.</param>
        /// <returns>
        /// A <see cref="DateTime"/> value representing the date and time.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="internalDateFormat"/> is less than -718430.0 or greater than 2933628.0.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="internalTimeFormat"/> is less than zero.</exception>
        public static DateTime FromInternalDateTime(int internalDateFormat, int internalTimeFormat)
        {
            if (internalDateFormat < MinInternalDate || internalDateFormat > MaxInternalDate)
                throw new ArgumentOutOfRangeException(nameof(internalDateFormat), $"Internal date format must be between {MinInternalDate} and {MaxInternalDate} to successfully convert to DateTime.");

            if (internalTimeFormat < 0)
                throw new ArgumentOutOfRangeException(nameof(internalTimeFormat), $"Internal time format must be greater than or equal to zero in order to successfully convert to DateTime.");

            DateTime result = BaseDate;
            result = result.AddDays(internalDateFormat);
            // The time is wrapped to under a day before it is added, so it never moves the date,
            // e.g. (1, 90000) gives 1 Jan 1968 01:00.
            result = result.AddSeconds(internalTimeFormat % SecondsPerDay);
            return result;
        }

        /// <summary>
        /// Converts a multi-value internal date and time to a <see cref="DateTime"/> value.
        /// </summary>
        /// <param name="internalDateTimeFormat">A number between -718430.0 and 2933628.0 representing the internal MV/BASIC date and time format.</param>
        /// <returns>
        /// A <see cref="DateTime"/> value representing the date and time.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="internalDateTimeFormat"/> is less than -718430.0 or greater than 2933628.0.</exception>
        public static DateTime FromInternalDateTime(double internalDateTimeFormat)
        {
            // The upper bound is exclusive and one day past MaxInternalDate, so any fraction of
            // the last supported day is accepted.
            if (internalDateTimeFormat < MinInternalDate || internalDateTimeFormat >= 2933629.0)
                throw new ArgumentOutOfRangeException(nameof(internalDateTimeFormat), $"Internal date format must be between {MinInternalDate}.0 and {MaxInternalDate}.99999999999 to successfully convert to DateTime.");

            // The whole part counts days from BaseDate and the fraction is the time of day, e.g.
            // 1.5 is 1 Jan 1968 12:00.
            DateTime result = BaseDate + TimeSpan.FromDays(internalDateTimeFormat);
            // A result already on a whole second needs no rounding.
            if (result.Millisecond == 0)
                return result;

            // Rounds to the nearest whole second, e.g. 12:00:00.700 becomes 12:00:01 and
            // 12:00:00.300 becomes 12:00:00. Within a second of DateTime.MaxValue it truncates
            // instead, since adding milliseconds past MaxValue would throw.
            return (result.Millisecond >= 500 && result < DateTime.MaxValue.AddSeconds(-1)) ?
                    result.AddMilliseconds(1000 - result.Millisecond) :
                    result.AddMilliseconds(-result.Millisecond);
        }

        /// <summary>
        /// Converts a <see cref="DateTime"/> value to a multi-value date and time.
        /// </summary>
        /// <param name="datetime">A <see cref="DateTime"/> value representing the time.</param>
        /// <returns>A number representing the internal MV/BASIC date and time format.</returns>
        public static double ToInternalDateTime(DateTime datetime) => (datetime - BaseDate).TotalDays;
    }
}
