/*
 * Reads the 24-byte auxiliary block of a quote record: time, current volume, and outside and
 * inside volumes, each a 4-byte value.
 */
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.Realtime
{
    /// <summary>
    /// 辅助数据, 24 字节, 小端: i32 Time (HHmmss), u32 Current(现手), u32 Outside(外盘), u32 Inside(内盘),
    /// 8 字节保留.
    /// </summary>
    public class StockOtherData
    {
        public const int LENGTH = 24;

        public StockOtherData(byte[] buffer, int offset = 0)
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            // Only the first 16 bytes are read; LENGTH still counts the trailing 8 so that a
            // record's later blocks are placed past them.
            Time = buffer.GetInt32(ref offset);
            Current = buffer.GetUInt32(ref offset);
            Outside = buffer.GetUInt32(ref offset);
            Inside = buffer.GetUInt32(ref offset);
        }

        public int Time { get; private set; }

        public uint Current { get; private set; }

        public uint Outside { get; private set; }

        public uint Inside { get; private set; }
    }
}
