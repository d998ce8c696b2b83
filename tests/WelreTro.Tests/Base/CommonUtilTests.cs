/*
 * Pins CommonUtil's formatting and parsing helpers, and the CandleList high and low scan, to
 * concrete values. The cases cover prices, percentages, large amounts with unit characters, packed
 * integer dates and times, reply-row lookups and decimal parsing. Every case calls the helpers on
 * fixed input, so no state carries from one to another.
 */
using System.Collections.Generic;
using Tornenor.Base.Common;
using Tornenor.Base.Util;
using Xunit;

namespace WelreTro.Tests.Base
{
    public class CommonUtilTests
    {
        [Fact]
        public void PriceUsesTheSecurityDecimalsAndRoundsHalfAwayFromZero()
        {
            // Three decimals come from the Security, so 12.3455 gives 12.346. A null Security, or
            // none at all, falls back to two decimals. The double nearest 2.675 lies just below
            // it, yet the expected text is 2.68.
            Assert.Equal("12.346", CommonUtil.FormatPrice(12.3455, new Security { Decimals = 3 }));
            Assert.Equal("2.68", CommonUtil.FormatPrice(2.675, null));
            Assert.Equal("-1.50", CommonUtil.FormatPrice(-1.5));
            // Half away from zero: 2.5 to no decimals gives 3, where banker's rounding would give
            // 2.
            Assert.Equal(3.0, CommonUtil.FormatPriceDouble(2.5, 0));
        }

        [Theory]
        [InlineData(0.0525, "5.25%")]
        [InlineData(-0.1, "-10.00%")]
        [InlineData(double.PositiveInfinity, "--")]
        public void PercentOfARatio(double ratio, string expected)
        {
            Assert.Equal(expected, CommonUtil.FormatPercent(ratio));
        }

        [Fact]
        public void LargeAmountsInTenThousandsAndHundredMillions()
        {
            // 123456 / 10000 = 12.3456, shown with one decimal before 万; 123456789 / 100000000 =
            // 1.23456789, shown with two before 亿.
            Assert.Equal("12.3万", CommonUtil.FormatPriceBy10Thousand(123456, 1));
            Assert.Equal("1.23亿", CommonUtil.FormatPriceBy100Million(123456789));
        }

        [Fact]
        public void DatesWithAndWithoutTime()
        {
            // Eight digits read as yyyyMMdd and twelve as yyyyMMddHHmm. FormatTime pads HHmm, so
            // 930 reads 09:30, and FormatSec adds the colon and two-digit seconds.
            Assert.Equal("2024-05-03", CommonUtil.FormatDate(20240503));
            Assert.Equal("2024-05-03 09:35", CommonUtil.FormatDate(202405030935));
            Assert.Equal(9, CommonUtil.GetDate(202405030935).Hour);
            Assert.Equal("五", CommonUtil.FormatDayOfWeek(20240503));
            Assert.Equal("09:30", CommonUtil.FormatTime(930));
            Assert.Equal("09:30:07", CommonUtil.FormatTime(930) + CommonUtil.FormatSec(7));
        }

        [Theory]
        [InlineData(999, 959)]
        [InlineData(-5, 2355)]
        [InlineData(1430, 1430)]
        public void ShiftedTimeIsNormalised(int time, int expected)
        {
            // 999, which is 1000 less one in HHmm arithmetic, becomes 959. -5, five minutes before
            // midnight, wraps to 2355, and a valid 1430 stays as it is.
            Assert.Equal(expected, CommonUtil.Convert2Integer(time));
        }

        [Fact]
        public void ReplyFieldsAndNumbersFallBackWhenMissing()
        {
            var row = new Dictionary<string, string> { { "BANK", "ICBC" } };
            Assert.Equal("ICBC", CommonUtil.GetDicValueByKey(row, "BANK"));
            // A key missing from the row yields an empty string, and non-numeric text such as --
            // parses as 0.
            Assert.Equal(string.Empty, CommonUtil.GetDicValueByKey(row, "MONEY_TYPE"));
            Assert.Equal(12.5m, CommonUtil.GetDecimalValue("12.5"));
            Assert.Equal(0m, CommonUtil.GetDecimalValue("--"));
        }

        [Theory]
        [InlineData(0, 2, 7.0, 1.0)]
        [InlineData(2, 10, 9.0, 2.0)]
        [InlineData(3, 3, 0.0, 0.0)]
        public void CandleExtremesEndBeforeStartPlusCount(int start, int end, double highest, double lowest)
        {
            // (2, 10) runs past the four bars and covers bars 2 and 3, giving highest 9 and lowest
            // 2; an empty range gives 0 for both.
            var list = new CandleList(4);
            new[] { 5.0, 7.0, 9.0, 4.0 }.CopyTo(list.Highs, 0);
            new[] { 3.0, 1.0, 2.0, 4.0 }.CopyTo(list.Lows, 0);
            // end is start + count: (0, 2) takes bars 0 and 1, (3, 3) none

            Assert.Equal(highest, list.GetHighestPrice(start, end));
            Assert.Equal(lowest, list.GetLowestPrice(start, end));
        }
    }
}
