/*
 * Stores candles column by column: the constructor gives every array the same length, and callers
 * fill the elements in place, since only the array references are fixed. The range methods pass
 * the highs, lows or volumes to MathUtil and map its empty-range sentinel to 0.
 */
using System;
using Tornenor.Base.Util;

namespace Tornenor.Base.Common
{
    /// <summary>
    /// K线序列, 各数组按下标对应同一根K线.
    /// </summary>
    [Serializable]
    public class CandleList
    {
        public CandleList(int count)
        {
            ItemCount = count;
            // A count of 0 gives empty arrays; a negative count throws OverflowException when the
            // first array is allocated.
            Dates = new long[count];
            Opens = new double[count];
            Highs = new double[count];
            Lows = new double[count];
            Closes = new double[count];
            Vols = new double[count];
            Amounts = new double[count];
        }

        public int ItemCount { get; private set; }

        /// <summary>
        /// 日期, 按 CommonUtil.GetDate 的格式
        /// </summary>
        public long[] Dates { get; private set; }

        public double[] Opens { get; private set; }

        public double[] Highs { get; private set; }

        public double[] Lows { get; private set; }

        public double[] Closes { get; private set; }

        public double[] Vols { get; private set; }

        public double[] Amounts { get; private set; }

        /// <summary>
        /// 下标 start 到 end(不含)之间的最高价, 调用方传入 start + 个数; end 截到根数.
        /// 区间为空时返回 0.
        /// </summary>
        public double GetHighestPrice(int start, int end)
        {
            return Extreme(MathUtil.GetHighest(Highs, start, end, ItemCount));
        }

        public double GetLowestPrice(int start, int end)
        {
            return Extreme(MathUtil.GetLowest(Lows, start, end, ItemCount));
        }

        public double GetHighestVolume(int start, int end)
        {
            return Extreme(MathUtil.GetHighest(Vols, start, end, ItemCount));
        }

        /// <summary>
        /// MathUtil 对空区间给出 double.MinValue 或 double.MaxValue, 这里换成 0.
        /// </summary>
        private static double Extreme(double value)
        {
            // Because of this mapping, an empty range and a range whose extreme really is 0 both
            // return 0, and so would a real value equal to either sentinel.
            return value == double.MinValue || value == double.MaxValue ? 0 : value;
        }
    }
}
