/*
 * Decodes one 32-byte period record as eight 4-byte fields read in order, each read advancing the
 * local offset. The last field is signed and the rest are unsigned.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Candlestick
{
    using Com.Tornenor.Net.Utilities;

    /// <summary>
    /// 周期数据 结构
    /// </summary>
    public class StockCompDayDataEx
    {
        /// <summary>
        /// 8 fields * 4 bytes = 32, the stride AnsDayData steps by. Unlike in the BigInt record,
        /// Money and Total are 32-bit here.
        /// </summary>
        public const int LENGTH = 32;

        public StockCompDayDataEx(byte[] buffer, int offset = 0)
        {
            // Checks that 32 bytes are available from offset before any field is read.
            BufferUtilities.CheckBuffer(buffer, this.GetType(), offset, LENGTH);

            Date = buffer.GetUInt32(ref offset);
            OpenPrice = buffer.GetUInt32(ref offset);
            MaxPrice = buffer.GetUInt32(ref offset);
            MinPrice = buffer.GetUInt32(ref offset);
            ClosePrice = buffer.GetUInt32(ref offset);
            Money = buffer.GetUInt32(ref offset);
            Total = buffer.GetUInt32(ref offset);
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
        public uint Money
        {
            get;
            protected set;
        }
        public uint Total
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
