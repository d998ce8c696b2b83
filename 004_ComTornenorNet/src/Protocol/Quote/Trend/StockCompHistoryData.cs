/*
 * Decodes one 20-byte history-trend record, read in this order: price, total, average price as a
 * 32-bit float, then the buy count and sell count.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Trend
{
    using System;
    using Com.Tornenor.Net.Utilities;

    /// <summary>
    /// 单只股票的历史分时
    /// </summary>
    public class StockCompHistoryData
    {
        /// <summary>
        /// Four 4-byte integers plus one 4-byte float give 20 bytes, the step HisTrendData uses
        /// between records.
        /// </summary>
        public const int LENGTH = 20;

        public StockCompHistoryData(byte[] buffer, int offset = 0)
        {
            // Checks that 20 bytes are available before reading. HisTrendData only calls this when
            // at least 20 bytes remain.
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);

            NewPrice = buffer.GetUInt32(ref offset);
            Total = buffer.GetUInt32(ref offset);
            AvgPrice = buffer.GetSingle(ref offset);
            BuyCount = buffer.GetUInt32(ref offset);
            SellCount = buffer.GetUInt32(ref offset);
        }

        /// <summary>
        /// 成交价
        /// </summary>
        public UInt32 NewPrice
        {
            get;
            protected set;
        }

        /// <summary>
        /// 总手
        /// </summary>
        public UInt32 Total
        {
            get;
            protected set;
        }

        /// <summary>
        /// 成交均价
        /// </summary>
        public float AvgPrice
        {
            get;
            protected set;
        }

        /// <summary>
        /// 买盘，主动性买盘
        /// </summary>
        public UInt32 BuyCount
        {
            get;
            protected set;
        }

        /// <summary>
        /// 卖盘，主动性卖盘
        /// </summary>
        public UInt32 SellCount
        {
            get;
            protected set;
        }
    }
}
