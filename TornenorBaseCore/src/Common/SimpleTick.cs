namespace Tornenor.Base.Common
{
    /// <summary>
    /// 一笔分笔成交. Total 与 TotalNum 为截至该笔的累计量, 据此去重和求单笔量.
    /// </summary>
    public class SimpleTick
    {
        public string Code { get; set; }

        /// <summary>
        /// 成交时间 HHmmss
        /// </summary>
        public int Time { get; set; }

        public double Price { get; set; }

        /// <summary>
        /// 累计成交量(手)
        /// </summary>
        public long Total { get; set; }

        /// <summary>
        /// 累计成交笔数
        /// </summary>
        public long TotalNum { get; set; }
    }
}
