/*
 * Reads one 12-byte per-price summary: price, volume and trade count, three 32-bit values in a
 * row.
 */
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.StockTick
{
    /// <summary>
    /// 一个价位的当日成交汇总, 12 字节: u32 Price, u32 Volume(成交量), u32 Count(成交笔数).
    /// </summary>
    public class PriceTickData
    {
        public const int LENGTH = 12;

        public PriceTickData(byte[] buffer, int offset = 0)
        {
            // The full 12-byte span goes to CheckBuffer before any field is read.
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            Price = buffer.GetUInt32(ref offset);
            Volume = buffer.GetUInt32(ref offset);
            Count = buffer.GetUInt32(ref offset);
        }

        public uint Price { get; private set; }

        public uint Volume { get; private set; }

        public uint Count { get; private set; }
    }
}
