/*
 * Parses the shared head of a fixed 112-byte quote snapshot and picks which concrete snapshot to
 * build for a code. CreateEntity can first read a CodeInfo from the buffer, then chooses the index
 * or stock subclass by the code's Kind. Each subclass constructor calls the base constructor,
 * which passes the whole LENGTH span to CheckBuffer and reads the six shared fields; the subclass
 * then reads its own fields from offset + 24. The code is attached only after construction.
 */
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.Realtime
{
    /// <summary>
    /// 112 字节的实时快照, 小端: u32 Open, u32 MaxPrice, u32 MinPrice, u32 NewPrice, u32 Total(成交量),
    /// float Money(成交额), 其后 88 字节由子类按品种解析 (指数见 HSIndexRealTimeData, 其他见 HSStockRealTimeData).
    /// </summary>
    public abstract class AbstractRealTimeData
    {
        public const int LENGTH = 112;

        protected AbstractRealTimeData(byte[] buffer, int offset)
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            // The six shared fields are 4 bytes each, 24 bytes in all; for example, with offset 40
            // they fill bytes 40 to 63, and a subclass starts reading at 64.
            Open = buffer.GetUInt32(ref offset);
            MaxPrice = buffer.GetUInt32(ref offset);
            MinPrice = buffer.GetUInt32(ref offset);
            NewPrice = buffer.GetUInt32(ref offset);
            Total = buffer.GetUInt32(ref offset);
            Money = buffer.GetSingle(ref offset);
        }

        /// <summary>
        /// 按代码的品种建快照: 指数(Kind 0)为 HSIndexRealTimeData, 其他为 HSStockRealTimeData.
        /// hasCodeInfo 为 true 时快照前紧跟 8 字节 CodeInfo, 代码从缓冲区读取.
        /// </summary>
        public static AbstractRealTimeData CreateEntity(CodeInfo code, byte[] buffer, int offset, bool hasCodeInfo)
        {
            // With hasCodeInfo set, the code parameter is replaced by the one read here and the
            // snapshot starts CodeInfo.LENGTH bytes later; without it, the snapshot starts at
            // offset itself.
            if (hasCodeInfo)
            {
                code = new CodeInfo(buffer, offset);
                offset += CodeInfo.LENGTH;
            }
            AbstractRealTimeData data;
            // A null code, or any Kind other than KIND_INDEX, yields the stock layout.
            if (code != null && code.Kind == QuoteConstants.KIND_INDEX)
            {
                data = new HSIndexRealTimeData(buffer, offset);
            }
            else
            {
                data = new HSStockRealTimeData(buffer, offset);
            }
            // It is set here rather than in the constructors, so CodeInfo is still null while a
            // subclass constructor runs.
            data.CodeInfo = code;
            return data;
        }

        public CodeInfo CodeInfo { get; protected set; }

        public uint Open { get; private set; }

        public uint MaxPrice { get; private set; }

        public uint MinPrice { get; private set; }

        public uint NewPrice { get; private set; }

        public uint Total { get; private set; }

        public float Money { get; private set; }

        /// <summary>
        /// This is always 112 for both layouts, whatever part of it a subclass reads, so a record's
        /// full width is skipped.
        /// </summary>
        public int Length
        {
            get { return LENGTH; }
        }
    }
}
