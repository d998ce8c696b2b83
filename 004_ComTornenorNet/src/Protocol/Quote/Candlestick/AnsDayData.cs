/*
 * Parses a period answer. After the base parsing it reads a 32-bit count, then decodes that many
 * 32-byte StockCompDayDataEx records laid back to back into Data.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Candlestick
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 周期数据应答
    /// </summary>
    /// <remarks>
    /// 1026(0x402)
    /// </remarks>
    public class AnsDayData : QuoteAnswerData
    {
        public AnsDayData(byte[] buffer, int offset = 0) : base(buffer, offset)
        {

        }

        public AnsDayData(DataHead dataHead, byte[] buffer, int offset = 0) : base(dataHead, buffer, offset)
        {

        }

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);

            Size = buffer.GetInt32(ref offset);
            // Capacity is capped by how many whole records the rest of the buffer holds, so a
            // large or negative count does not preallocate. For example, Size 1000 with 320 bytes
            // left gives capacity 10, and Size -1 gives 0 and skips the loop.
            Data = new List<StockCompDayDataEx>(Math.Max(0, Math.Min(Size, (buffer.Length - offset) / StockCompDayDataEx.LENGTH)));
            for (int i = 0; i < Size; ++i)
            {
                var day = new StockCompDayDataEx(buffer, offset);
                offset += StockCompDayDataEx.LENGTH;
                Data.Add(day);
            }
        }

        /// <summary>
        /// 获取或设置返回的数量
        /// </summary>
        public int Size
        {
            get;
            protected set;
        }

        /// <summary>
        /// 获取或设置数据
        /// </summary>
        public List<StockCompDayDataEx> Data
        {
            get;
            protected set;
        }

    }
}
