/*
 * Checks that date text such as 2026-12-13 14:30 gives its local-time file time and its hour, and
 * that text that is no date makes both calls throw FormatException.
 */
using System;
using Xunit;

namespace sollatix.cslib.Tests
{
    public class AdditionalFunctionsTests
    {
        [Fact]
        public void ParsesDateTextToLocalFileTimeAndHour()
        {
            Assert.Equal(new DateTime(2026, 12, 13, 14, 30, 0, DateTimeKind.Local).ToFileTime(), AdditionalFunctions.ParseDateToFileTime("2026-12-13 14:30"));
            Assert.Equal(14, AdditionalFunctions.ParseDateToHour("2026-12-13 14:30"));
        }

        [Fact]
        public void TextThatIsNoDateThrows()
        {
            Assert.Throws<FormatException>(() => AdditionalFunctions.ParseDateToFileTime("no date"));
            Assert.Throws<FormatException>(() => AdditionalFunctions.ParseDateToHour("no date"));
        }
    }
}
