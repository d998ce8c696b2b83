using Tornenor.Base.Util;
using Xunit;

namespace WelreTro.Tests.Indicator
{
    public class MathUtilTests
    {
        [Fact]
        public void KdjStartsFromFiftyAndTakesFiftyForAFlatWindow()
        {
            double[] high = { 5, 5, 5, 8 };
            double[] low = { 5, 5, 5, 4 };
            double[] close = { 5, 5, 5, 7 };

            MathUtil.CalcKdj(3, 2, 2, close, high, low, out double[] k, out double[] d, out double[] j);

            // bar 2: flat window, RSV 50 -> K = D = J = 50.
            // bar 3: RSV = (7 - 4) / (8 - 4) * 100 = 75; K = (75 + 50) / 2 = 62.5;
            //        D = (62.5 + 50) / 2 = 56.25; J = 3 * 62.5 - 2 * 56.25 = 75.
            Assert.True(double.IsNaN(k[1]));
            Assert.Equal(new[] { 50, 62.5 }, new[] { k[2], k[3] });
            Assert.Equal(new[] { 50, 56.25 }, new[] { d[2], d[3] });
            Assert.Equal(new[] { 50, 75.0 }, new[] { j[2], j[3] });
        }

        [Fact]
        public void RsiSeedsWithTheMeanChangeThenSmooths()
        {
            double[] close = { 10, 10, 10, 12, 11 };

            MathUtil.CalcRsi(2, 3, 5, close, out double[] rsi1, out double[] rsi2, out double[] rsi3);

            // n = 2, changes 0, 0, +2, -1.
            // bar 2: no movement -> 0, as TA-Lib gives it. bar 3: up (0 + 2) / 2 = 1, move 1 -> 100.
            // bar 4: up (0 + 1) / 2 = 0.5, move (1 + 1) / 2 = 1 -> 50.
            Assert.True(double.IsNaN(rsi1[1]));
            Assert.Equal(new[] { 0.0, 100, 50 }, new[] { rsi1[2], rsi1[3], rsi1[4] });
            // n = 3 at bar 3: up 2 / 3, move 2 / 3 -> 100; n = 5 never fills.
            Assert.Equal(100, rsi2[3], 9);
            Assert.True(double.IsNaN(rsi3[4]));
        }

        [Fact]
        public void HighestAndLowestSkipNaNAndEndBeforeStartPlusCount()
        {
            double[] vals = { 1, double.NaN, 7, 3, 9 };

            // start 1 + 3 items: indexes 1..3, the 9 at index 4 lies past the end
            Assert.Equal(7, MathUtil.GetHighest(vals, 1, 4, 5));
            Assert.Equal(3, MathUtil.GetLowest(vals, 1, 4, 5));
            // end past the data is clamped to count: only 4 items count
            Assert.Equal(7, MathUtil.GetHighest(vals, 2, 12, 4));
            Assert.Equal(double.MinValue, MathUtil.GetHighest(vals, 1, 1, 5));
        }
    }
}
