/*
 * Holds a fixed-length intraday series as parallel arrays, one slot per minute, all sized once by
 * the constructor and indexed by the same minute position. GetHighestPrice and GetLowestPrice
 * share Extreme, which clamps the requested range and scans the prices. For non-index securities
 * it also scans the average line, which gives the vertical range a chart needs.
 */
using System;

namespace Tornenor.Base.Common
{
    /// <summary>
    /// 分时序列, 每分钟一项. 均价对股票为成交均价, 对指数为领先指标.
    /// </summary>
    public class TrendList
    {
        /// <summary>
        /// count must not be negative. The arrays are only assigned here, so writers must keep
        /// their indexes below ItemCount.
        /// </summary>
        public TrendList(int count)
        {
            ItemCount = count;
            Times = new int[count];
            Prices = new double[count];
            AvgPrices = new double[count];
            Vols = new double[count];
            Amounts = new double[count];
        }

        public int ItemCount { get; private set; }

        /// <summary>
        /// 证券代码, 取自应答的 DataHead.PrivateKey
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 时间 HHmm
        /// </summary>
        public int[] Times { get; private set; }

        public double[] Prices { get; private set; }

        public double[] AvgPrices { get; private set; }

        public double[] Vols { get; private set; }

        public double[] Amounts { get; private set; }

        /// <summary>
        /// start 到 end(含, 截到最后一项)之间价格线的最高值. 股票的均价线画在同一坐标上, 一并计入;
        /// 指数的领先指标不计入. 区间为空时返回 0.
        /// </summary>
        public double GetHighestPrice(int start, int end, bool isIndex)
        {
            return Extreme(start, end, isIndex, true);
        }

        public double GetLowestPrice(int start, int end, bool isIndex)
        {
            return Extreme(start, end, isIndex, false);
        }

        /// <summary>
        /// Worked example: Prices {10,12,9}, AvgPrices {11,0,13}, start -5, end 7, not an index.
        /// The range clamps to 0..2. The highest is 13, taken from the last average. The lowest is
        /// 9, and the zero average is skipped.
        /// </summary>
        private double Extreme(int start, int end, bool isIndex, bool highest)
        {
            // Clamping lets callers pass a visible window that runs past either end of the data.
            if (start < 0)
            {
                start = 0;
            }
            if (end > ItemCount - 1)
            {
                end = ItemCount - 1;
            }
            // This also covers ItemCount 0, where end becomes -1 and 0 is returned.
            if (start > end)
            {
                return 0;
            }
            // Seeding from the first real price, not from 0, keeps a lowest-price scan from being
            // pulled to zero.
            var result = Prices[start];
            for (int i = start; i <= end; i++)
            {
                result = highest ? Math.Max(result, Prices[i]) : Math.Min(result, Prices[i]);
                // Zero average entries are skipped so minutes without an average value do not drag
                // the lowest result to 0.
                if (!isIndex && AvgPrices[i] > 0)
                {
                    result = highest ? Math.Max(result, AvgPrices[i]) : Math.Min(result, AvgPrices[i]);
                }
            }
            return result;
        }
    }
}
