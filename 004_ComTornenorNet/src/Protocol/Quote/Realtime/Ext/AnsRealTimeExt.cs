namespace Com.Tornenor.Net.Protocol.Quote.Realtime.Ext
{
    /// <summary>
    /// 实时行情表扩展应答 (0x020F), 包体与 AnsRealTime 相同: i16 个数, i16 保留, RealTimeData × 个数.
    /// </summary>
    public class AnsRealTimeExt : AnsRealTime
    {
        public AnsRealTimeExt(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {
        }
    }
}
