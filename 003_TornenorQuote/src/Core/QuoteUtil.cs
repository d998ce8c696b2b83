/*
 * Formats quote values for display and picks theme brushes for them, for use by the real-time
 * quote panel and the intraday chart. The colour helpers return red, green or neutral brushes from
 * CoreResource. The count, money and ratio helpers scale numbers into 万, 亿 or 千亿 units and show a
 * default string for zero. The bar helpers turn a CandleList into a BarCollectionImpl through
 * Period2BarInterval and AddBar, and add extensions for validity checks and high/low lookups over
 * index ranges.
 */
using System;
using System.Windows.Media;
using Tornenor.Base.Core;
using Tornenor.Base.Common;
using Tornenor.Base.Util;
using Tornenor.Base.API;

namespace Tornenor.Quote.Core
{
    //实时行情和分时图中的公共方法
    public static class QuoteUtil
    {

        //分时图和实时行情委比用，大于0红，小于0绿，等于0为白色，资金流向白色
        public static Brush GetPriceColor(double price, double basePrice)
        {
            // A zero price means no data, so it gets the neutral brush whatever the base is.
            // Otherwise, against a base of 10, a price of 10.5 is red and 9.8 is green.
            if (price == 0)
            {
                return CoreResource.FindRsource("QuoteValueBrush") as Brush;
            }
            else if (price > basePrice)
            {
                return CoreResource.FindRsource("QuoteValueRedBrush") as Brush;
            }
            else if (price < basePrice)
            {
                return CoreResource.FindRsource("QuoteValueGreenBrush") as Brush;
            }
            else
            {
                return CoreResource.FindRsource("QuoteValueBrush") as Brush;
            }
        }
        //根据涨跌幅度百分比获取颜色  //大于0为红色，小于0为绿色，等于0为白色
        public static Brush GetPriceRiseDownPerColor(double aRiseDownPerValue)
        {
            // Only the sign decides: 0.01 gives red, -0.01 gives green and exactly 0 gives the
            // neutral brush.
            if (aRiseDownPerValue > 0)
            {
                return CoreResource.FindRsource("QuoteValueRedBrush") as Brush;
            }
            else if (aRiseDownPerValue < 0)
            {
                return CoreResource.FindRsource("QuoteValueGreenBrush") as Brush;
            }
            else
            {
                return CoreResource.FindRsource("QuoteValueBrush") as Brush;
            }
        }
        
        //获取现价或是涨跌额
        public static string GetPrice(double price, int decimals, bool hasdefaultStr = true)
        {
            // NaN always shows "--". Zero shows "--" only when hasdefaultStr is true; otherwise it
            // falls through and prints as 0 with the given decimals.
            if (double.IsNaN(price))
            {
                return "--";
            }
            if (price == 0)
            {
                if (hasdefaultStr)
                {
                    return "--";
                }
            }
            // Halves round away from zero before fixed-point formatting, e.g. -2.5 with 0 decimals
            // gives "-3".
            return Math.Round(price, decimals, MidpointRounding.AwayFromZero).ToString("F" + decimals);
        }

        //获取涨跌幅速度
        public static string GetPriceRiseDownPer(double aRiseDownPerValue)
        {
            // The input is in hundredths of a percent, e.g. 356 becomes "3.56%".
            string aRiseDownPer = Math.Round(aRiseDownPerValue / 100, 2).ToString("0.00");
            aRiseDownPer = aRiseDownPer + "%";
            return aRiseDownPer;
        }

        //获取涨跌幅
        public static string GetPriceRiseDownPer(double aNewPrice, double aPrevClose, string defaultStr = "-")
        {
            // Returns the change in percent without a % sign, e.g. new 11 against previous close
            // 10 gives "10.00". A zero on either price gives defaultStr.
            string aRiseDownPer = "";
            if (aNewPrice == 0 || aPrevClose == 0)
                aRiseDownPer = defaultStr;
            else
            {
                var value = (aNewPrice - aPrevClose) / aPrevClose;
                if (value >= 0)
                {
                    var a1 = Math.Round(value * 100, 2);
                    aRiseDownPer += a1.ToString("0.00");
                }
                else
                {
                    aRiseDownPer = Math.Round(value * 100, 2).ToString("0.00");
                    // A tiny negative change can round to zero and print unsigned, so the minus is
                    // forced back to keep it marked as a fall.
                    if (!(aRiseDownPer.Contains("-")))
                    {
                        aRiseDownPer = "-" + aRiseDownPer;
                    }
                }
            }
            return aRiseDownPer;
        }

        //获取手数
        public static string GetHand(double hand)
        {
            string aChengJiaoLiang;
            // At least 10,000,000 is shown in 亿 (25,000,000 gives "0.25亿"). From 1,000,000 it is
            // shown in whole 万 (3,456,789 gives "346万"). Anything smaller is shown as a whole
            // number.
            if ((hand / 10000) >= 1000)
            {
                var chengjiaoliang = hand / 100000000;
                aChengJiaoLiang = chengjiaoliang.ToString("0.00");
                aChengJiaoLiang += "亿";
            }//大于100万小于1000万
            else if ((hand / 10000) < 1000 && (hand / 10000) >= 100)
            {
                aChengJiaoLiang = (hand / 10000).ToString("0");
                aChengJiaoLiang += "万";
            }
            else
                aChengJiaoLiang = (hand).ToString("0");
            return aChengJiaoLiang;

        }
        //处理成交额
        public static string GetTotalMoney(double aTotalMoney, int times = 1, string defaultStr = "-")
        {
            // Zero goes straight to defaultStr; otherwise the amount is multiplied by times before
            // DealMoney picks the unit.
            string aChengJiaoE = aTotalMoney == 0 ? defaultStr : DealMoney(aTotalMoney * times, defaultStr);
            return aChengJiaoE;
        }

        //处理换手值
        public static string GetHuanShou(double circulateStockAmount, double aTotal, string defaultStr = "-")
        {
            // Turnover is volume over circulating shares times 100, e.g. 500 over 10000 gives
            // "5.00". Zero circulating shares, or a result within 0.001 of zero, shows defaultStr.
            double aHuanShouValue = circulateStockAmount == 0 ? 0 : aTotal / circulateStockAmount * 100;
            string aHuanShou = Math.Abs(aHuanShouValue - 0) < 0.001 ? defaultStr : aHuanShouValue.ToString("0.00");
            return aHuanShou;
        }

        //处理振幅
        public static string GetZF(double aMaxPrice, double aMinPrice, double aPrevClose, string defaultStr = "-")
        {
            // Amplitude is the high-low range over the previous close, in percent. High 11, low 9
            // and previous close 10 give "20.00"; a zero close or zero range gives defaultStr.
            double aZFValue = aPrevClose == 0 ? 0 : (aMaxPrice - aMinPrice) / aPrevClose;
            string aZF = aZFValue == 0 ? defaultStr : (aZFValue * 100).ToString("0.00");
            return aZF;
        }


        //量比 5日总成交量/5日总时间/当前时间
        public static string GetLiangBi(int fiveDayVol, int time, double aTotal, double timeNum, string defaultStr = "-")
        {
            // Raising time to at least 1 avoids dividing by zero, so only fiveDayVol decides
            // whether a ratio is computed.
            if (time == 0)
            {
                time = 1; //当前时间为0时  变为1
            }
            double liangBivalue = 0; //量比的值

             if (fiveDayVol != 0 && time != 0)
            {
                // E.g. aTotal 1200, timeNum 240, fiveDayVol 2400 and time 60 give 2, shown as
                // "2.00". A zero result shows defaultStr.
                liangBivalue = (aTotal * timeNum / fiveDayVol / time);
            }
            string aLianBi = liangBivalue == 0 ? defaultStr : liangBivalue.ToString("0.00");
            return aLianBi;
        }

        /// <summary>
        /// Takes a ratio already scaled by 100, e.g. 150 gives "1.50".
        /// </summary>
        public static string GetLiangBi(double valueLiangBi)
        {
            return Math.Round(valueLiangBi / 100, 2).ToString("0.00");
        }
        //根据数量处理 成交量、增仓 内外盘
        public static String DealCount(double aCount, int aDecimalCount = 2, string defaultStr = "-")
        {
            // The unit is chosen by magnitude, but the signed value is what gets divided, so
            // negatives keep their sign.
            var tempCount = Math.Abs(aCount);

            string str;
            string aDecimal = "0.00"; //小数点后的位数  2  保留两位小数  实时行情用
            // aDecimalCount affects only the plain-number branch. Values other than 0, 1 or 2 keep
            // two decimals, and 0 uses an empty format, which falls back to general formatting.
            if (aDecimalCount == 0)  //k线图持仓量用
                aDecimal = "";
            else if (aDecimalCount == 1)  //分时图委比用
                aDecimal = "0.0";
            else if (aDecimalCount == 2)   //实时行情
                aDecimal = "0.00";
            // Above 100,000,000,000 the value is shown in 千亿, above 100,000,000 in 亿, and above
            // 100,000 in 万, e.g. 250000 gives "25.00万". Exactly 100,000 stays a plain number.
            if (tempCount > 100000000000)
            {
                var dcount = aCount / 100000000000;
                str = dcount.ToString("0.00");
                str += "千亿"; //大于1000亿
            }
            else if (tempCount > 100000000)
            {
                var dcount = aCount / 100000000;
                str = dcount.ToString("0.00");
                str += "亿"; //大于1亿
            }
            else if (tempCount > 100000)
            {
                str = (aCount / 10000).ToString("0.00");
                str += "万"; //大于10万小于1亿
            }
            else
            {
                if (aCount == 0)
                    str = defaultStr;
                else
                    str = aCount.ToString(aDecimal);
            }

            return str;
        }

        //处理成交额
        public static string DealMoney(double money, string defaultStr = "-")
        {
            string aProMoney;
            var promoney = Math.Abs(money);
            // Uses the same thresholds as DealCount, but with two decimals for 千亿 and 亿, one for 万
            // (250000 gives "25.0万") and none for plain amounts.
            if (promoney > 100000000000)
            {
                double dmoney = money / 100000000000;
                aProMoney = dmoney.ToString("F2");
                aProMoney += "千亿"; //大于千亿
            }
            else if (promoney > 100000000)
            {
                double dmoney = money / 100000000;
                aProMoney = dmoney.ToString("F2");
                aProMoney += "亿"; //大于一亿
            }
            else if (promoney > 100000)
            {
                aProMoney = (money / 10000).ToString("F1");
                aProMoney += "万"; //大于十万小于一亿
            }
            else
            {
                if (money == 0)
                    aProMoney = defaultStr;
                else
                    aProMoney = money.ToString("F0");
            }
            return aProMoney;
        }

        /// <summary>
        /// Walks the candle arrays up to ItemCount, splitting each converted date into yyyyMMdd and
        /// HHmmss integers, casting prices to decimal and truncating volume to long. Bars are
        /// appended in index order with data index 0.
        /// </summary>
        public static IBarCollection AnsDayData2BarCollection(CandleList candleList, int period, string symbol)
        {
            // An unrecognised period gives BarInterval.NONE, which is still used for the
            // collection and for every bar.
            var intervalType = Period2BarInterval(period);

            var barCollection = new BarCollectionImpl(intervalType, symbol);
            for (int i = 0; i < candleList.ItemCount; i++)
            {
                var Date = CommonUtil.GetDate(candleList.Dates[i]);
                int aDate = int.Parse(Date.ToString("yyyyMMdd"));
                int aTime= int.Parse(Date.ToString("HHmmss"));
                var bar = new BarImpl((decimal)candleList.Opens[i], (decimal)candleList.Highs[i],
                    (decimal)candleList.Lows[i], (decimal)candleList.Closes[i], (long)(candleList.Vols[i]),
                    aDate, aTime, symbol, intervalType.ToValue());
                AddBar(barCollection, bar, 0);
            }
            return barCollection;
        }
        /// <summary>
        /// Maps the numeric period codes to bar intervals; any other code returns NONE.
        /// </summary>
        public static BarInterval Period2BarInterval(Int32 period)
        {
            switch (period)
            {
                case 192: //1分钟
                    return BarInterval.Minute;
                case 48: //5分钟
                    return BarInterval.Minute5;
                case 64: //15分钟
                    return BarInterval.Minute15;
                case 80: //30分钟
                    return BarInterval.Minute30;
                case 96: //60分钟
                    return BarInterval.Minute60;
                case 16: //日线
                    return BarInterval.Day;
                case 128: //周线
                    return BarInterval.Week;
                case 144: //月线
                    return BarInterval.Month;
                default:
                    return BarInterval.NONE;
            }
        }
        public static int ToValue(this BarInterval barInterval)
        {
            return (int)barInterval;
        }

        /// <summary>
        /// Lets callers append through the instance by forwarding to the static
        /// BarCollectionImpl.AddBar.
        /// </summary>
        public static void AddBar(this BarCollectionImpl barCollectionImpl, IBar bar, int instdataidx)
        {
            BarCollectionImpl.AddBar(barCollectionImpl, bar, instdataidx);
        }

        public static bool NullOrInvalid(this IBarCollection barCollection)
        {
            if (barCollection == null || !barCollection.IsValid)
                return true;
            return false;
        }

        public static double GetHighOfHigh(this IBarCollection barCollection, int start, int end)
        {
            // end is clamped to the last index and then passed as end + 1 with the bar count;
            // start is passed unchanged.
            if (end > barCollection.Count - 1)
            {
                end = barCollection.Count - 1;
            }
            return MathUtil.GetHighest(barCollection.HighDouble(), start, end + 1, barCollection.Count);
        }

        public static double GetLowOfLow(this IBarCollection barCollection, int start, int end)
        {
            // Mirrors GetHighOfHigh on the low series, with the same clamping of end.
            if (end > barCollection.Count - 1)
            {
                end = barCollection.Count - 1;
            }
            return MathUtil.GetLowest(barCollection.LowDouble(), start, end + 1, barCollection.Count);
        }
    }
}
