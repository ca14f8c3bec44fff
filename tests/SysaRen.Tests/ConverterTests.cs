/*
 * Checks conversions between DateTime and the internal day and second counts, and that values
 * outside the accepted range throw ArgumentOutOfRangeException.
 */
using System;
using LANVELIN.MultiValue;
using Xunit;

namespace SysaRen.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void InternalDatesAndTimesRoundTrip()
        {
            Assert.Equal(new DateTime(1967, 12, 31), Converter.FromInternalDate(0));
            // Converting to an internal date drops the time of day, so 13:05 comes back as
            // midnight.
            Assert.Equal(new DateTime(2000, 1, 1), Converter.FromInternalDate(Converter.ToInternalDate(new DateTime(2000, 1, 1, 13, 5, 0))));
            // Time is seconds since midnight: 13 × 3600 + 5 × 60 = 47100.
            Assert.Equal(47100, Converter.ToInternalTime(new DateTime(2000, 1, 1, 13, 5, 0)));
            // The seconds are a full day past 47100, yet the result stays on day 1 at 13:05, so
            // whole days in the seconds are not carried into the date.
            Assert.Equal(new DateTime(1968, 1, 1, 13, 5, 0), Converter.FromInternalDateTime(1, 47100 + Converter.SecondsPerDay));
            Assert.Equal(new DateTime(1968, 1, 1, 12, 0, 0), Converter.FromInternalDateTime(Converter.ToInternalDateTime(new DateTime(1968, 1, 1, 12, 0, 0))));
        }

        [Fact]
        public void DatesOutOfRangeThrow()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => Converter.FromInternalDate(Converter.MaxInternalDate + 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => Converter.FromInternalTime(-1));
            Assert.Throws<ArgumentOutOfRangeException>(() => Converter.FromInternalDateTime(Converter.MinInternalDate - 1, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => Converter.FromInternalDateTime(2933629.0));
        }
    }
}
