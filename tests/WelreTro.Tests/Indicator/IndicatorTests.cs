/*
 * Runs every indicator the loader knows over the same fourteen daily bars, comparing chosen points
 * of each output series with values worked out by hand. Each case creates a fresh indicator by
 * name and sets int parameters by reflection from a Name=value list. It then calls Caculate and
 * reads the named series, where NaN marks a bar still inside the warm-up window.
 */
using System;
using System.Linq;
using Tornenor.Base.API;
using Tornenor.Indicator.Core;
using Xunit;

namespace WelreTro.Tests.Indicator
{
    public class IndicatorTests
    {
        // 14 daily bars: close, high = close + up, low = close - down, volume.
        private static readonly double[] Close = { 10, 11, 12, 11, 13, 14, 13, 15, 16, 15, 17, 18, 17, 19 };
        /// <summary>
        /// Highs run 11, 11.5, 13, 13, 13.5, 15, 14.5, 15.5, 17, 17, 18, 18.5, 18, 20. WR at bar 9
        /// over ten bars has highest high 17, lowest low 9 and close 15, so (17 - 15) / (17 - 9) *
        /// 100 = 25.
        /// </summary>
        private static readonly double[] Up = { 1, 0.5, 1, 2, 0.5, 1, 1.5, 0.5, 1, 2, 1, 0.5, 1, 1 };
        /// <summary>
        /// Lows run 9, 10, 11.5, 10.5, 11, 13, 12.5, 14, 14.5, 14.5, 16, 16, 16, 18.5. KDJ at bar 8
        /// over nine bars: RSV = (16 - 9) / (17 - 9) * 100 = 87.5, K = (87.5 + 2 * 50) / 3 = 62.5,
        /// D = (62.5 + 2 * 50) / 3 = 54.17.
        /// </summary>
        private static readonly double[] Down = { 1, 1, 0.5, 0.5, 2, 1, 0.5, 1, 1.5, 0.5, 1, 2, 1, 0.5 };
        /// <summary>
        /// OBV starts at 100 and adds or takes away each later volume as the close rises or falls,
        /// ending at 1000 on bar 13. VRSI at bar 6 sees volume changes +100, -50, +150, -50, -150,
        /// +300, so 550 up out of 800 moved gives 68.75.
        /// </summary>
        private static readonly long[] Volume = { 100, 200, 150, 300, 250, 100, 400, 350, 200, 150, 300, 250, 500, 450 };

        /// <summary>
        /// Lets a case write its warm-up expectation as NaN.
        /// </summary>
        private const double NaN = double.NaN;

        /// <summary>
        /// Builds a new day-interval collection for 600000 on each call, one bar per array entry,
        /// in order.
        /// </summary>
        private static IBarCollection Bars()
        {
            var bars = new BarCollectionImpl(BarInterval.Day, "600000");
            for (int i = 0; i < Close.Length; i++)
            {
                var close = (decimal)Close[i];
                // The first and fourth prices are both the close. The date rises by one per bar,
                // and every bar shares the time 150000.
                var bar = new BarImpl(close, close + (decimal)Up[i], close - (decimal)Down[i], close, Volume[i],
                    20240101 + i, 150000, "600000", (int)BarInterval.Day);
                BarCollectionImpl.AddBar(bars, bar, 0);
            }

            return bars;
        }

        [Fact]
        public void LoaderFindsEveryIndicatorByName()
        {
            var names = new[] { "BBI", "BIAS", "CCI", "CR", "DMA", "DMI", "EXPMA", "KDJ", "MA", "MACD", "MTM", "OBV",
                "PSY", "ROC", "RSI", "VRSI", "WR" };

            // Ordinal sorting makes the check independent of the dictionary's order; adding or
            // renaming an indicator means updating this list.
            Assert.Equal(names, IndicatorLoader.Instance().IndicatorDictionary.Keys.OrderBy(name => name, StringComparer.Ordinal));
        }

        // An empty parameter list keeps the defaults; "Name=value,..." sets [IndicatorParam] properties.
        [Theory]
        [InlineData("BBI", "", "BbiSeries", 13, NaN)]
        [InlineData("BBI", "FirstPeriod=2,SecondPeriod=3,ThirdPeriod=4,FourthPeriod=5", "BbiSeries", 3, NaN)]
        [InlineData("BBI", "FirstPeriod=2,SecondPeriod=3,ThirdPeriod=4,FourthPeriod=5", "BbiSeries", 4, 11.7875)]
        [InlineData("BBI", "FirstPeriod=2,SecondPeriod=3,ThirdPeriod=4,FourthPeriod=5", "BbiSeries", 13, 17.7375)]
        [InlineData("BIAS", "", "Bias1Series", 4, NaN)]
        [InlineData("BIAS", "", "Bias1Series", 5, 18.309859154929573)]
        [InlineData("BIAS", "", "Bias2Series", 11, 30.909090909090907)]
        [InlineData("BIAS", "", "Bias3Series", 13, NaN)]
        [InlineData("CCI", "", "CciSeries", 12, NaN)]
        [InlineData("CCI", "", "CciSeries", 13, 137.77777777777783)]
        [InlineData("DMI", "", "PdiSeries", 13, NaN)]
        [InlineData("DMI", "Period=3,SmoothingPeriod=3", "PdiSeries", 2, NaN)]
        [InlineData("DMI", "Period=3,SmoothingPeriod=3", "PdiSeries", 3, 27.58620689655173)]
        [InlineData("DMI", "Period=3,SmoothingPeriod=3", "MdiSeries", 4, 11.650485436893204)]
        [InlineData("DMI", "Period=3,SmoothingPeriod=3", "AdxSeries", 4, NaN)]
        [InlineData("DMI", "Period=3,SmoothingPeriod=3", "AdxSeries", 5, 39.48436916178852)]
        [InlineData("DMI", "Period=3,SmoothingPeriod=3", "AdxrSeries", 6, NaN)]
        [InlineData("DMI", "Period=3,SmoothingPeriod=3", "AdxrSeries", 7, 37.593447358307834)]
        [InlineData("DMI", "Period=3,SmoothingPeriod=3", "AdxSeries", 13, 86.78146448172873)]
        [InlineData("DMI", "Period=3,SmoothingPeriod=3", "AdxrSeries", 13, 75.55438299872068)]
        [InlineData("DMA", "", "DddSeries", 13, NaN)]
        [InlineData("DMA", "Short=2,Long=4,AmaPeriod=3", "DddSeries", 2, NaN)]
        [InlineData("DMA", "Short=2,Long=4,AmaPeriod=3", "DddSeries", 3, 0.5)]
        [InlineData("DMA", "Short=2,Long=4,AmaPeriod=3", "AmaSeries", 4, NaN)]
        [InlineData("DMA", "Short=2,Long=4,AmaPeriod=3", "AmaSeries", 5, 0.5833333333333334)]
        [InlineData("DMA", "Short=2,Long=4,AmaPeriod=3", "AmaSeries", 13, 0.6666666666666666)]
        [InlineData("CR", "", "CrSeries", 13, NaN)]
        [InlineData("CR", "Period=3,ShortMaPeriod=2,MidMaPeriod=3,LongMaPeriod=4", "CrSeries", 2, NaN)]
        [InlineData("CR", "Period=3,ShortMaPeriod=2,MidMaPeriod=3,LongMaPeriod=4", "CrSeries", 3, 270.0)]
        [InlineData("CR", "Period=3,ShortMaPeriod=2,MidMaPeriod=3,LongMaPeriod=4", "CrSeries", 13, 200.0)]
        [InlineData("CR", "Period=3,ShortMaPeriod=2,MidMaPeriod=3,LongMaPeriod=4", "Ma1Series", 4, NaN)]
        [InlineData("CR", "Period=3,ShortMaPeriod=2,MidMaPeriod=3,LongMaPeriod=4", "Ma1Series", 5, 250.38461538461547)]
        [InlineData("CR", "Period=3,ShortMaPeriod=2,MidMaPeriod=3,LongMaPeriod=4", "Ma2Series", 7, 248.97435897435903)]
        [InlineData("CR", "Period=3,ShortMaPeriod=2,MidMaPeriod=3,LongMaPeriod=4", "Ma3Series", 7, NaN)]
        [InlineData("CR", "Period=3,ShortMaPeriod=2,MidMaPeriod=3,LongMaPeriod=4", "Ma3Series", 13, 291.26623376623354)]
        [InlineData("CR", "Period=10", "Ma1Series", 13, NaN)]
        [InlineData("EXPMA", "", "Exp1Series", 0, 10.0)]
        [InlineData("EXPMA", "", "Exp1Series", 1, 10.153846153846153)]
        [InlineData("EXPMA", "", "Exp1Series", 13, 15.412856748619296)]
        [InlineData("EXPMA", "", "Exp2Series", 13, 12.04965777966987)]
        [InlineData("KDJ", "", "KSeries", 7, NaN)]
        [InlineData("KDJ", "", "KSeries", 8, 62.5)]
        [InlineData("KDJ", "", "DSeries", 8, 54.166666666666664)]
        [InlineData("KDJ", "", "KSeries", 13, 82.0487948265726)]
        [InlineData("KDJ", "", "DSeries", 13, 75.47227121301195)]
        [InlineData("KDJ", "", "JSeries", 13, 95.20184205369392)]
        [InlineData("MACD", "", "DifSeries", 0, 0.0)]
        [InlineData("MACD", "", "MacdSeries", 1, 0.12763532763532623)]
        [InlineData("MACD", "", "DifSeries", 13, 2.0101248299354495)]
        [InlineData("MACD", "", "DeaSeries", 13, 1.368171198648192)]
        [InlineData("MACD", "", "MacdSeries", 13, 1.2839072625745152)]
        [InlineData("MTM", "", "MtmSeries", 11, NaN)]
        [InlineData("MTM", "", "MtmSeries", 12, 7.0)]
        [InlineData("MTM", "", "MtmMaSeries", 13, NaN)]
        [InlineData("MTM", "Lag=2,MaPeriod=3", "MtmMaSeries", 3, NaN)]
        [InlineData("MTM", "Lag=2,MaPeriod=3", "MtmMaSeries", 4, 1.0)]
        [InlineData("MTM", "Lag=2,MaPeriod=3", "MtmMaSeries", 13, 1.3333333333333333)]
        [InlineData("MA", "", "Ma1Series", 3, NaN)]
        [InlineData("MA", "", "Ma1Series", 4, 11.4)]
        [InlineData("MA", "", "Ma2Series", 13, 15.7)]
        [InlineData("MA", "", "Ma4Series", 13, NaN)]
        [InlineData("OBV", "", "ObvSeries", 0, 100.0)]
        [InlineData("OBV", "", "ObvSeries", 13, 1000.0)]
        [InlineData("OBV", "", "MaObvSeries", 13, NaN)]
        [InlineData("OBV", "MaPeriod=3", "MaObvSeries", 1, NaN)]
        [InlineData("OBV", "MaPeriod=3", "MaObvSeries", 2, 283.3333333333333)]
        [InlineData("OBV", "MaPeriod=3", "MaObvSeries", 13, 866.6666666666666)]
        [InlineData("PSY", "", "PsySeries", 11, NaN)]
        [InlineData("PSY", "", "PsySeries", 12, 66.66666666666666)]
        [InlineData("PSY", "", "PsymaSeries", 13, NaN)]
        [InlineData("PSY", "Period=2,MaPeriod=2", "PsySeries", 3, 50.0)]
        [InlineData("PSY", "Period=2,MaPeriod=2", "PsymaSeries", 2, NaN)]
        [InlineData("PSY", "Period=2,MaPeriod=2", "PsymaSeries", 3, 75.0)]
        [InlineData("PSY", "Period=2,MaPeriod=2", "PsymaSeries", 4, 50.0)]
        [InlineData("ROC", "", "RocSeries", 11, NaN)]
        [InlineData("ROC", "", "RocSeries", 12, 70.0)]
        [InlineData("ROC", "", "RocSeries", 13, 72.72727272727273)]
        [InlineData("ROC", "Period=2,MaPeriod=3", "RocMaSeries", 3, NaN)]
        [InlineData("ROC", "Period=2,MaPeriod=3", "RocMaSeries", 4, 9.444444444444441)]
        [InlineData("ROC", "Period=2,MaPeriod=3", "RocMaSeries", 13, 8.518518518518517)]
        [InlineData("RSI", "", "Rsi1Series", 5, NaN)]
        [InlineData("RSI", "", "Rsi1Series", 6, 71.42857142857143)]
        [InlineData("RSI", "", "Rsi1Series", 13, 77.12898644691982)]
        [InlineData("RSI", "", "Rsi2Series", 12, 73.33333333333333)]
        [InlineData("RSI", "", "Rsi3Series", 13, NaN)]
        [InlineData("VRSI", "", "Rsi1Series", 5, NaN)]
        [InlineData("VRSI", "", "Rsi1Series", 6, 68.75)]
        [InlineData("VRSI", "", "Rsi1Series", 13, 63.70235653892762)]
        [InlineData("VRSI", "", "Rsi2Series", 12, 63.33333333333334)]
        [InlineData("VRSI", "", "Rsi3Series", 13, NaN)]
        [InlineData("WR", "", "Wr1Series", 8, NaN)]
        [InlineData("WR", "", "Wr1Series", 9, 25.0)]
        [InlineData("WR", "", "Wr1Series", 13, 11.11111111111111)]
        [InlineData("WR", "", "Wr2Series", 5, 16.666666666666664)]
        public void IndicatorOutputMatchesHandValue(string name, string parameters, string output, int index, double expected)
        {
            var bars = Bars();
            // The bars are the only constructor argument.
            var indicator = IndicatorLoader.Instance().CreateIndicator(name, new object[] { bars });
            // RemoveEmptyEntries turns the empty string into no assignments, so the defaults stay.
            foreach (var assignment in parameters.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = assignment.Split('=');
                // The text before = picks the public property, and the text after it is parsed as
                // int. A name with no matching property makes GetProperty return null, and
                // SetValue then throws.
                indicator.GetType().GetProperty(pair[0]).SetValue(indicator, int.Parse(pair[1]));
            }

            // Outputs are read only after Caculate has filled them.
            indicator.Caculate();

            // The series is fetched by its property name. DMA with Short=2 and Long=4 gives
            // DddSeries 11.5 - 11 = 0.5 at bar 3, and AmaSeries averages 0.5, 0.25 and 1 to 0.5833
            // at bar 5.
            var series = (ISeries)indicator.GetType().GetProperty(output).GetValue(indicator);
            // Every output holds one value per bar, warm-up bars included.
            Assert.Equal(bars.Count, series.Count);
            // Warm-up follows the periods. MTM by default compares with the close twelve bars
            // back, so bar 11 has no value and bar 12 gives 17 - 10 = 7. ROC there is (17 - 10) /
            // 10 * 100 = 70.
            if (double.IsNaN(expected))
            {
                // The message shows the value found when a warm-up bar holds a number.
                Assert.True(double.IsNaN(series[index]), output + "[" + index + "] = " + series[index]);
            }
            else
            {
                // Compared to nine decimal places. MA at bar 4 is (10 + 11 + 12 + 11 + 13) / 5 =
                // 11.4, and BBI with periods 2 to 5 at bar 4 is (12 + 12 + 11.75 + 11.4) / 4 =
                // 11.7875. EXPMA at bar 1 is 10 + (11 - 10) * 2 / 13. For CR with Period=3 at bar
                // 3, highs above the previous bar's (H + L + C) / 3 sum to 4.5 and lows below it
                // to 1.667, giving 270.
                Assert.Equal(expected, series[index], 9);
            }
        }
    }
}
