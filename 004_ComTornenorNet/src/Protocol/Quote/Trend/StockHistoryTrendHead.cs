/*
 * Decodes the 124-byte history-trend head: a date, the previous close, a 112-byte real-time
 * snapshot whose type is chosen from the passed code, and then a 16-bit count.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Trend
{
    using System;
    using Com.Tornenor.Net.Protocol.Quote.Realtime;
    using Com.Tornenor.Net.Utilities;

    /// <summary>
    /// 历史分时头
    /// </summary>
    public class StockHistoryTrendHead
    {
        /// <summary>
        /// Only 4+4+112+2 = 122 bytes are read. The last 2 of the 124 are not, and Alignment is
        /// never assigned, so it stays 0.
        /// </summary>
        public const int LENGTH = 124;

        public StockHistoryTrendHead(byte[] buffer, int offset, CodeInfo codeInfo)
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            Date = buffer.GetUInt32(ref offset);
            PrevClose = buffer.GetUInt32(ref offset);
            RealData = AbstractRealTimeData.CreateEntity(codeInfo, buffer, offset, false);
            // The offset skips a fixed 112 bytes past the snapshot, whatever entity CreateEntity
            // returns.
            offset += 112;
            Size = buffer.GetInt16(ref offset);
        }

        public uint Date
        {
            get;
            protected set;
        }
        /// <summary>
        /// 实时快照数据
        /// </summary>
        public AbstractRealTimeData RealData
        {
            get;
            protected set;
        }
        public short Size
        {
            get;
            private set;
        }
        public short Alignment
        {
            get;
            private set;
        }
        public UInt32 PrevClose
        {
            get;
            private set;
        }
    }
}
