/*
 * Turns prices, ratios, packed dates and HHmm times into display text, and turns key presses and
 * reply fields into plain values. Every price-like output goes through FormatPrice(double, int),
 * which clamps the decimal count and rounds with FormatPriceDouble before printing, so the
 * percent, 万 and 亿 forms share one rounding rule. FormatDate and FormatDayOfWeek both unpack the
 * long through GetDate, which tells the two date layouts apart by whether the value has more than
 * eight digits. The class holds no state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using Tornenor.Base.Common;

namespace Tornenor.Base.Util
{
    /// <summary>
    /// 价格, 百分比, 日期和时间的显示格式.
    /// 日期为 long: 日线 yyyyMMdd, 分钟线 yyyyMMddHHmm; 时间为 int HHmm.
    /// </summary>
    public static class CommonUtil
    {
        private const int DefaultDecimals = 2;
        /// <summary>
        /// Indexed by DayOfWeek, where Sunday is 0, so the string must start with Sunday's
        /// character.
        /// </summary>
        private const string WeekDays = "日一二三四五六";

        /// <summary>
        /// 按证券的小数位数显示价格; 证券为 null 时保留两位.
        /// </summary>
        public static string FormatPrice(double value, Security security)
        {
            return FormatPrice(value, security == null ? DefaultDecimals : security.Decimals);
        }

        public static string FormatPrice(double value)
        {
            return FormatPrice(value, DefaultDecimals);
        }

        /// <summary>
        /// 四舍五入到 decimals 位并补足小数位, 如 (3.14159, 2) 为 "3.14", (2, 3) 为 "2.000".
        /// </summary>
        public static string FormatPrice(double value, int decimals)
        {
            decimals = ClampDecimals(decimals);
            // The invariant culture always gives '.' as the separator. Rounding is done first, so
            // the shown digits follow FormatPriceDouble's midpoint rule.
            return FormatPriceDouble(value, decimals).ToString("F" + decimals, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 四舍五入(中点远离零)到 decimals 位, 如 (2.675, 2) 为 2.68.
        /// </summary>
        public static double FormatPriceDouble(double value, int decimals)
        {
            decimals = ClampDecimals(decimals);
            // Casting NaN, an infinity or a value past decimal's range to decimal throws. These
            // values take the double path instead.
            if (double.IsNaN(value) || double.IsInfinity(value) || Math.Abs(value) >= 7.9e27)
            {
                return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
            }
            // The cast to decimal keeps about 15 significant digits, so 2.675 becomes exactly
            // 2.675 and rounds up to 2.68. Rounding the double directly could see 2.67499… and
            // give 2.67.
            return (double)Math.Round((decimal)value, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 比例显示为百分数, 两位小数, 如 0.0525 为 "5.25%"; 不是有限数(如除以 0)时为 "--".
        /// </summary>
        public static string FormatPercent(double ratio)
        {
            if (double.IsNaN(ratio) || double.IsInfinity(ratio))
            {
                return "--";
            }
            // 0.0525 * 100 may come out slightly off 5.25, and the two-decimal rounding brings it
            // back to "5.25".
            return FormatPrice(ratio * 100, 2) + "%";
        }

        /// <summary>
        /// 以万为单位, 如 (123456, 1) 为 "12.3万".
        /// </summary>
        public static string FormatPriceBy10Thousand(double value, int decimals)
        {
            return FormatPrice(value / 10000, decimals) + "万";
        }

        /// <summary>
        /// 以亿为单位, 两位小数, 如 123456789 为 "1.23亿".
        /// </summary>
        public static string FormatPriceBy100Million(double value)
        {
            return FormatPrice(value / 100000000, 2) + "亿";
        }

        /// <summary>
        /// yyyyMMdd 或 yyyyMMddHHmm 转为时间.
        /// </summary>
        public static DateTime GetDate(long date)
        {
            // 99999999 is the largest eight-digit value, so anything above it is read as
            // yyyyMMddHHmm. For example, 202405030935 splits into day 20240503 and time 935, which
            // is 09:35. Out-of-range parts, such as a zero month, make the DateTime constructor
            // throw.
            if (date > 99999999)
            {
                var day = date / 10000;
                var time = date % 10000;
                return new DateTime((int)(day / 10000), (int)(day / 100 % 100), (int)(day % 100), (int)(time / 100), (int)(time % 100), 0);
            }
            return new DateTime((int)(date / 10000), (int)(date / 100 % 100), (int)(date % 100));
        }

        /// <summary>
        /// 如 20240503 为 "2024-05-03", 202405030935 为 "2024-05-03 09:35".
        /// </summary>
        public static string FormatDate(long date)
        {
            var time = GetDate(date);
            return time.ToString(date > 99999999 ? "yyyy-MM-dd HH:mm" : "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 星期几的汉字, 如 20240503(星期五)为 "五".
        /// </summary>
        public static string FormatDayOfWeek(long date)
        {
            return WeekDays[(int)GetDate(date).DayOfWeek].ToString();
        }

        /// <summary>
        /// HHmm 显示为 "HH:mm", 如 930 为 "09:30".
        /// </summary>
        public static string FormatTime(int time)
        {
            return (time / 100).ToString("00") + ":" + (time % 100).ToString("00");
        }

        /// <summary>
        /// 秒显示为 ":ss", 接在 FormatTime 之后.
        /// </summary>
        public static string FormatSec(int second)
        {
            return ":" + second.ToString("00");
        }

        /// <summary>
        /// 把按整数加减过的 HHmm 规整为合法的 HHmm: 负数加一天(2400), 分钟位超过 59 时向小时借位,
        /// 如 1000 - 1 = 999 为 959, 0 - 5 = -5 为 2355.
        /// </summary>
        public static int Convert2Integer(int time)
        {
            // A trace of -5: adding 2400 gives 2395, whose minute part 95 is 60 or more, and 2395
            // - 40 = 2355.
            if (time < 0)
            {
                time += 2400;
            }
            if (time % 100 >= 60)
            {
                time -= 40;
            }
            return time;
        }

        /// <summary>
        /// 字符串转为数值, 不是数值时为 0.
        /// </summary>
        public static decimal GetDecimalValue(string value)
        {
            decimal result;
            // NumberStyles.Number accepts a sign, a decimal point and thousands separators but no
            // exponent. "1,234.5" gives 1234.5, while "1e3" or null gives 0.
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result) ? result : 0m;
        }

        /// <summary>
        /// 取应答行中的字段, 行为 null 或没有该字段时为空串.
        /// </summary>
        public static string GetDicValueByKey(Dictionary<string, string> dictionary, string key)
        {
            string value;
            if (dictionary != null && key != null && dictionary.TryGetValue(key, out value))
            {
                // A key that is present but holds null also yields the empty string.
                return value ?? string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// 按键对应的代码字符: 字母(按 Shift 与大写锁定定大小写)或数字, 其他键为空串.
        /// </summary>
        public static string ResolveKeyInput(KeyEventArgs e)
        {
            var key = e.Key;
            if (key >= Key.A && key <= Key.Z)
            {
                // Exclusive or: Shift with Caps Lock on gives lower case, as a physical keyboard
                // does.
                var upper = ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                            ^ e.KeyboardDevice.IsKeyToggled(Key.CapsLock);
                // A to Z, D0 to D9 and NumPad0 to NumPad9 are contiguous in WPF's Key enum, so the
                // offset from the first key gives the character.
                var letter = (char)('a' + (key - Key.A));
                return (upper ? char.ToUpperInvariant(letter) : letter).ToString();
            }
            if (key >= Key.D0 && key <= Key.D9)
            {
                return ((char)('0' + (key - Key.D0))).ToString();
            }
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
            {
                return ((char)('0' + (key - Key.NumPad0))).ToString();
            }
            return string.Empty;
        }

        private static int ClampDecimals(int decimals)
        {
            // Math.Round on double accepts only 0 to 15 digits, and a negative count would throw.
            // Clamping keeps both the double and the decimal calls valid.
            return Math.Max(0, Math.Min(15, decimals));
        }
    }
}
