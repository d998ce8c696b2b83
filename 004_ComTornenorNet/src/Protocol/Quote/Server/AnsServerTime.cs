/*
 * Reads the server time answer body as two 32-bit ints.
 */
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.Server
{
    /// <summary>
    /// 服务器时间应答 (0x0902), 包体: i32 Date (yyyyMMdd), i32 Time (HHmmss).
    /// </summary>
    public class AnsServerTime : QuoteAnswerData
    {
        public AnsServerTime(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {
        }

        protected override void Construct(byte[] buffer, int offset)
        {
            // Date comes before Time; each read moves the local offset 4 bytes.
            Date = buffer.GetInt32(ref offset);
            Time = buffer.GetInt32(ref offset);
        }

        public int Date { get; private set; }

        public int Time { get; private set; }
    }
}
