/*
 * Parses a history-trend answer. The bytes after the base parsing go to HisTrendData, together
 * with the code from this answer's DataHead.PrivateKey, which decides the kind of snapshot built
 * in the head.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Trend
{
    /// <summary>
    /// 历史分时应答
    /// </summary>
     /// <remarks>
     /// 772(0x304)
     /// </remarks>
    public class AnsHisTrend : QuoteAnswerData
    {
        public AnsHisTrend(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {

        }

        public AnsHisTrend(DataHead dataHead, byte[] buffer, int offset = 0) : base(dataHead, buffer, offset)
        {

        }

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);

            HisTrend = new HisTrendData(buffer, offset, this.DataHead.PrivateKey);
        }

        public HisTrendData HisTrend
        {
            get;
            private set;
        }
    }
}
