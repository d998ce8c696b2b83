/*
 * Reads one 16-byte tick: time, price, cumulative volume and cumulative trade count, each a 32-bit
 * value.
 */
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.StockTick
{
    /// <summary>
    /// 一笔成交, 16 字节: i32 Time (HHmmss), u32 Price, u32 Total(累计成交量), u32 TotalNum(累计成交笔数).
    /// </summary>
    public class StockTickData
    {
        public const int LENGTH = 16;

        public StockTickData(byte[] buffer, int offset = 0)
        {
            // The span is checked as a whole first. Fields then follow in a fixed order, 4 bytes
            // each, so Price sits at offset + 4 and TotalNum at offset + 12.
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            Time = buffer.GetInt32(ref offset);
            Price = buffer.GetUInt32(ref offset);
            Total = buffer.GetUInt32(ref offset);
            TotalNum = buffer.GetUInt32(ref offset);
        }

        public int Time { get; private set; }

        public uint Price { get; private set; }

        public uint Total { get; private set; }

        public uint TotalNum { get; private set; }
    }
}
