/*
 * Same layout as the 32-bit period answer, except that each record is a 40-byte
 * StockCompDayDataBigInt whose Money and Total are 64-bit. After the base parsing a 32-bit count
 * is read, and that many records follow at a 40-byte stride.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Candlestick
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 周期数据应答(BigInt)
    /// </summary>
    /// <remarks>
    /// 1026(0x402) bigint
    /// </remarks>
    public class AnsDayDataBigInt : QuoteAnswerData
    {
        public AnsDayDataBigInt(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {
        }

        public AnsDayDataBigInt(DataHead dataHead, byte[] buffer, int offset = 0)
            : base(dataHead, buffer, offset)
        {

        }

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);

            Size = buffer.GetInt32(ref offset);
            // Preallocation is bounded by the whole 40-byte records left. For example, 100 bytes
            // left with Size 5 gives capacity 2, while the loop still tries all 5 and each
            // record's CheckBuffer sees the short buffer.
            Data = new List<StockCompDayDataBigInt>(Math.Max(0, Math.Min(Size, (buffer.Length - offset) / StockCompDayDataBigInt.LENGTH)));
            for (int i = 0; i < Size; ++i)
            {
                var day = new StockCompDayDataBigInt(buffer, offset);
                offset += StockCompDayDataBigInt.LENGTH;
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
        public List<StockCompDayDataBigInt> Data
        {
            get;
            protected set;
        }
    }
}
