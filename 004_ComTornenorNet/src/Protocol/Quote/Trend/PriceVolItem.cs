/*
 * One 8-byte trend point holding price and total volume. It is either built from two values or
 * read from a buffer, and AnsTrendData steps through these LENGTH bytes apart.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Trend
{
    using Com.Tornenor.Net.Utilities;

    /// <summary>
    /// 成交价量子项
    /// </summary>
    public class PriceVolItem
    {
        public const int LENGTH = 8;

        /// <summary>
        /// Builds a point from values already known, with no buffer involved.
        /// </summary>
        public PriceVolItem(uint newPrice, uint total)
        {
            this.NewPrice = newPrice;
            this.Total = total;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="buffer">数据缓冲区</param>
        /// <param name="offset">偏移</param>
        public PriceVolItem(byte[] buffer, int offset = 0)
        {
            // Checks that 8 bytes are available from offset before the two 32-bit fields are read.
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);

            NewPrice = buffer.GetUInt32(ref offset);
            Total = buffer.GetUInt32(ref offset);
        }

        /// <summary>
        /// 成交价
        /// </summary>
        public uint NewPrice
        {
            get;
            private set;
        }

        /// <summary>
        /// 总量
        /// </summary>
        public uint Total
        {
            get;
            private set;
        }
    }
}
