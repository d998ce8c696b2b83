namespace Tornenor.Quote.View.Trend
{
    /// <summary>
    /// 分时图上一个点的价格信息
    /// </summary>
    public class TrendPrice
    {
        /// <summary>
        /// 时间 HHmm
        /// </summary>
        public int Time { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public double Price { get; set; }

        /// <summary>
        /// 昨收
        /// </summary>
        public double Last { get; set; }

        /// <summary>
        /// 均价
        /// </summary>
        public double Average { get; set; }

        /// <summary>
        /// 该分钟成交量
        /// </summary>
        public double Volume { get; set; }

        /// <summary>
        /// 该分钟成交额
        /// </summary>
        public double Amount { get; set; }
    }
}
