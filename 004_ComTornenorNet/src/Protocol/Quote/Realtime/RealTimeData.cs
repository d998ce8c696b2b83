/*
 * Parses one real-time quote record from three consecutive blocks: the code, the 24-byte auxiliary
 * data, and a snapshot whose layout the code's Kind selects.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Realtime
{
    /// <summary>
    /// 一条实时行情: CodeInfo (8 字节), StockOtherData (24 字节), 按代码品种的快照 (112 字节,
    /// 见 AbstractRealTimeData.CreateEntity); Length 为三者之和.
    /// </summary>
    public class RealTimeData
    {
        public RealTimeData(byte[] buffer, int offset = 0)
        {
            CodeInfo = new CodeInfo(buffer, offset);
            OtherData = new StockOtherData(buffer, offset + CodeInfo.LENGTH);
            // false, because the code has already been read; the same CodeInfo object is passed
            // on, so the snapshot shares this instance.
            RealTime = AbstractRealTimeData.CreateEntity(CodeInfo, buffer, offset + CodeInfo.LENGTH + StockOtherData.LENGTH, false);
        }

        public CodeInfo CodeInfo { get; private set; }

        public StockOtherData OtherData { get; private set; }

        public AbstractRealTimeData RealTime { get; private set; }

        public int Length
        {
            // CodeInfo.LENGTH + 24 + 112, whichever layout was chosen.
            get { return CodeInfo.LENGTH + StockOtherData.LENGTH + RealTime.Length; }
        }
    }
}
