using System;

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
            return Extreme(Highs, start, end, true);
        }

        public double GetLowestPrice(int start, int end)
        {
            return Extreme(Lows, start, end, false);
        }

        public double GetHighestVolume(int start, int end)
        {
            return Extreme(Vols, start, end, true);
        }

        private double Extreme(double[] values, int start, int end, bool highest)
        {
            if (start < 0)
            {
                start = 0;
            }
            if (end > ItemCount)
            {
                end = ItemCount;
            }
            if (start >= end)
            {
                return 0;
            }
            var result = values[start];
            for (int i = start + 1; i < end; i++)
            {
                result = highest ? Math.Max(result, values[i]) : Math.Min(result, values[i]);
            }
            return result;
        }
    }
}
