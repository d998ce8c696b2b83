/*
 * Decodes one 40-byte period record. Five unsigned 32-bit values come first, then two unsigned
 * 64-bit totals, then one signed 32-bit value; they are read in that order and each read moves the
 * local offset forward.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Candlestick
{
    using Com.Tornenor.Net.Utilities;

    /// <summary>
    /// 周期数据 结构(BigInt)
    /// </summary>
    public class StockCompDayDataBigInt
    {
        /// <summary>
        /// 5*4 + 2*8 + 4 = 40 bytes, which is the stride AnsDayDataBigInt steps by between records.
        /// </summary>
        public const int LENGTH = 40;

        public StockCompDayDataBigInt(byte[] buffer, int offset = 0)
        {
            // Checks that LENGTH bytes are available from offset before any field is read.
            BufferUtilities.CheckBuffer(buffer, this.GetType(), offset, LENGTH);

            Date = buffer.GetUInt32(ref offset);
            OpenPrice = buffer.GetUInt32(ref offset);
            MaxPrice = buffer.GetUInt32(ref offset);
            MinPrice = buffer.GetUInt32(ref offset);
            ClosePrice = buffer.GetUInt32(ref offset);
            Money = buffer.GetUInt64(ref offset);
            Total = buffer.GetUInt64(ref offset);
            NationalDebtRatio = buffer.GetInt32(ref offset);
        }

        public uint Date
        {
            get;
            protected set;
        }
        public uint OpenPrice
        {
            get;
            protected set;
        }
        public uint MaxPrice
        {
            get;
            protected set;
        }
        public uint MinPrice
        {
            get;
            protected set;
        }
        public uint ClosePrice
        {
            get;
            protected set;
        }
        public ulong Money
        {
            get;
            protected set;
        }
        public ulong Total
        {
            get;
            protected set;
        }
        public int NationalDebtRatio
        {
            get;
            protected set;
        }
    }
}
