using Com.Tornenor.Net.Protocol.Quote.Realtime;

namespace Com.Tornenor.Net.Protocol.Quote.ReportSort
{
    /// <summary>
    /// 排名应答 (0x0203), 包体与 AnsRealTime 相同: i16 个数, i16 保留, 按请求排好序的 RealTimeData × 个数.
    /// </summary>
    public class AnsReportData : AnsRealTime
    {
        public AnsReportData(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {
        }
    }
}
