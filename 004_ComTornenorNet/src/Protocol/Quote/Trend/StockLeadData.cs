/*
 * One 16-byte pre-market pair read from a buffer: price, total, the lead value and two trend
 * counters. The parameterless constructor leaves every field at 0.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Trend
{
    /// <summary>
    /// 盘前和现价对
    /// </summary>
    public class StockLeadData
    {
        /// <summary>
        /// Only 4+4+2+2+2 = 14 bytes are read, but AnsLeadData still steps 16 bytes per item, so
        /// the last 2 bytes of each item go unread.
        /// </summary>
        public const int LENGTH = 16;

        public StockLeadData()
        {
            
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="buffer">数据缓冲区</param>
        /// <param name="offset">偏移</param>
        public StockLeadData(byte[] buffer, int offset = 0)
        {
            // Fields are read in wire order, and each read advances the local offset.
            NewPrice = buffer.GetUInt32(ref offset);
            Total = buffer.GetUInt32(ref offset);

            NLead = buffer.GetInt16(ref offset);
            RiseTrend = buffer.GetUInt16(ref offset);
            FallTrend = buffer.GetUInt16(ref offset);
        }

        /// <summary>
        /// 成交价/指数
        /// </summary>
        public uint NewPrice
        {
            get;
            private set;
        }

        /// <summary>
        /// 总量
        /// </summary>
        public uint Total
        {
            get;
            private set;
        }

        /// <summary>
        /// 盘前价格 * 1000
        /// </summary>
        public short NLead
        {
            get;
            private set;
        }

        /// <summary>
        /// 暂时不用（挖掘机/大盘云图相关）
        /// </summary>
        public ushort RiseTrend
        {
            get;
            private set;
        }

        /// <summary>
        /// 同上
        /// </summary>
        public ushort FallTrend
        {
            get;
            private set;
        }
    }
}
