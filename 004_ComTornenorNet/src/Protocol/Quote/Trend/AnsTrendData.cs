/*
 * Parses an intraday trend answer at fixed positions: a 16-bit count, 2 skipped bytes, a 24-byte
 * StockOtherData, a 112-byte snapshot, then count 8-byte PriceVolItem points. The points therefore
 * start 140 bytes past the offset.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Trend
{
    using System;
    using System.Collections.Generic;
    using Com.Tornenor.Net.Protocol.Quote;
    using Com.Tornenor.Net.Protocol.Quote.Realtime;

    /// <summary>
    /// 分时走势应答
    /// </summary>
     /// <remarks>
     /// 840(0x348) 指数
     /// 890(0x37a) 股票
     /// 768(0x300) 走势和盘前数据
     /// </remarks>
    public class AnsTrendData : AbstractTrend
    {
        public AnsTrendData() : base()
        {
            
        }

        public AnsTrendData(byte[] buffer, int offset = 0) : base(buffer, offset)
        {

        }

        public AnsTrendData(DataHead dataHead, byte[] buffer, int offset = 0) : base(dataHead, buffer, offset)
        {

        }

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);

            Size = buffer.GetInt16(ref offset);
            offset += 2;

            OtherData = new StockOtherData(buffer, offset);
            // The offset moves by a fixed 24 here and 112 below, not by each object's own size, so
            // both parts must keep those lengths.
            offset += 24;

            // The snapshot type is chosen from DataHead.PrivateKey, so the header has to be in
            // place before this step.
            RealTime = AbstractRealTimeData.CreateEntity(this.DataHead.PrivateKey, buffer, offset, false);
            offset += 112;

            // Capacity is capped by the whole 8-byte items in the rest of the buffer. For example,
            // Size 241 needs 1928 bytes after the 140-byte prefix.
            PriceVolItems = new List<PriceVolItem>(Math.Max(0, Math.Min(Size, (buffer.Length - offset) / PriceVolItem.LENGTH)));
            for (int i = 0; i < Size; ++i)
            {
                var item = new PriceVolItem(buffer, offset);
                offset += PriceVolItem.LENGTH;
                PriceVolItems.Add(item);
            }
        }

        /// <summary>
        /// 实际返回的数据量
        /// </summary>
        public short Size
        {
            get;
            protected set;
        }

        /// <summary>
        /// 辅助数据
        /// </summary>
        public StockOtherData OtherData
        {
            get;
            protected set;
        }
    }
}
