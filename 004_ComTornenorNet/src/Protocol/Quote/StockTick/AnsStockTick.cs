/*
 * Reads a tick answer: a 16-bit count, two reserved bytes, then that many 16-byte StockTickData
 * records, kept in the order they appear.
 */
using System.Collections.Generic;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.StockTick
{
    /// <summary>
    /// 分笔成交应答 (0x0601/0x0603/0x0604), 代码在 DataHead.PrivateKey, 包体: i16 个数, i16 保留,
    /// StockTickData × 个数 (时间先后).
    /// </summary>
    public class AnsStockTick : QuoteAnswerData
    {
        public AnsStockTick(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {
        }

        protected override void Construct(byte[] buffer, int offset)
        {
            Size = buffer.GetInt16(ref offset);
            offset += 2;
            Ticks = new List<StockTickData>();
            // With Size 2, ticks start 4 and 20 bytes past the original offset. A zero or negative
            // Size gives an empty list, not null.
            for (int i = 0; i < Size; i++)
            {
                Ticks.Add(new StockTickData(buffer, offset));
                offset += StockTickData.LENGTH;
            }
        }

        public short Size { get; private set; }

        public List<StockTickData> Ticks { get; private set; }
    }
}
