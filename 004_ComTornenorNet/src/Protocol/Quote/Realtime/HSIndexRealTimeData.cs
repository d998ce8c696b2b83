using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.Realtime
{
    /// <summary>
    /// 指数快照, 112 字节: 公共 24 字节 (见 AbstractRealTimeData), i16 RiseCount(上涨家数),
    /// i16 FallCount(下跌家数), i16 EqualCount(平盘家数), 其余 82 字节保留.
    /// </summary>
    public class HSIndexRealTimeData : AbstractRealTimeData
    {
        public HSIndexRealTimeData(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {
            offset += 24;
            RiseCount = buffer.GetInt16(ref offset);
            FallCount = buffer.GetInt16(ref offset);
            EqualCount = buffer.GetInt16(ref offset);
        }

        public short RiseCount { get; private set; }

        public short FallCount { get; private set; }

        public short EqualCount { get; private set; }
    }
}
