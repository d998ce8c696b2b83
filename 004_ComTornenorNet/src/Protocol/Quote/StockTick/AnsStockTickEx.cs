/*
 * Reads a per-price tick answer: a 16-bit count, two reserved bytes, then that many 12-byte
 * PriceTickData records.
 */
using System.Collections.Generic;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.StockTick
{
    /// <summary>
    /// 当日分价成交应答 (0x0612), 代码在 DataHead.PrivateKey, 包体: i16 个数, i16 保留, PriceTickData × 个数.
    /// </summary>
    public class AnsStockTickEx : QuoteAnswerData
    {
        public AnsStockTickEx(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {
        }

        protected override void Construct(byte[] buffer, int offset)
        {
            Size = buffer.GetInt16(ref offset);
            offset += 2;
            Data = new List<PriceTickData>();
            // Records are 12 bytes apart; with Size 3 they start 4, 16 and 28 bytes past the
            // original offset. A zero or negative Size leaves Data empty.
            for (int i = 0; i < Size; i++)
            {
                Data.Add(new PriceTickData(buffer, offset));
                offset += PriceTickData.LENGTH;
            }
        }

        public short Size { get; private set; }

        public List<PriceTickData> Data { get; private set; }
    }
}
