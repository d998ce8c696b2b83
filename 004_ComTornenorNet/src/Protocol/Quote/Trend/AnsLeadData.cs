/*
 * Parses a pre-market answer with this layout: an HSIndexRealTimeData snapshot, a 16-bit count, 2
 * skipped bytes, then that many 16-byte StockLeadData pairs.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Trend
{
    using System;
    using System.Collections.Generic;
    using Com.Tornenor.Net.Protocol.Quote;
    using Com.Tornenor.Net.Protocol.Quote.Realtime;

    /// <summary>
    /// 盘前数据应答
    /// </summary>
     /// <remarks>
     /// 840(0x348) 指数
     /// 890(0x37a) 股票
     /// 768(0x300) 走势和盘前数据
     /// </remarks>
    public class AnsLeadData : AbstractTrend
    {
        public AnsLeadData(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {

        }

        public AnsLeadData(DataHead dataHead, byte[] buffer, int offset = 0) : base(dataHead, buffer, offset)
        {

        }

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);

            //指数
            RealData = new HSIndexRealTimeData(buffer, offset);
            // The snapshot's own Length decides where the count starts, so this offset follows
            // whatever size HSIndexRealTimeData reports.
            offset += RealData.Length;

            Size = buffer.GetInt16(ref offset);

            // The two bytes after the count are skipped unread.
            offset += 2;

            // Capacity is capped by the whole 16-byte items left. For example, Size 300 with 800
            // bytes left gives 50, and a negative Size gives 0 with no items read.
            Data = new List<StockLeadData>(Math.Max(0, Math.Min(Size, (buffer.Length - offset) / StockLeadData.LENGTH)));
            for (int i = 0; i < Size; ++i)
            {
                var leadData = new StockLeadData(buffer, offset);
                offset += StockLeadData.LENGTH;
                Data.Add(leadData);
            }
        }

        public HSIndexRealTimeData RealData
        {
            get;
            protected set;
        }

        public short Size
        {
            get;
            protected set;
        }

        public List<StockLeadData> Data
        {
            get;
            protected set;
        }

        public AnsTrendData TrendData
        {
            get;
            protected set;
        }
    }
}
