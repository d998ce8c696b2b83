/*
 * Answer whose body is wrapped in a QuoteValueData, created by the Construct hook that
 * QuoteAnswerData's constructor calls at the offset just past the head. QuoteValueData's
 * constructor reads no bytes, so every value property stays 0 unless set later.
 */
using System;

namespace Com.Tornenor.Net.Protocol.Quote.Value
{
    public class AnsValue : QuoteAnswerData
    {
        public AnsValue(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {

        }

        public AnsValue(DataHead dataHead, byte[] buffer, int offset = 0)
            : base(dataHead, buffer, offset)
        {

        }

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);
            // This runs inside the base constructor, before any AnsValue constructor body.
            QuoteValueData = new QuoteValueData(buffer, offset);
        }

        public QuoteValueData QuoteValueData { get; private set; }
    }

    public class QuoteValueData
    {
        public Int64 Time { get; set; }
        public Int64 Total { get; set; }
        public Single TotalMoney { get; set; }
        public Int64 NewPrice { get; set; }
        public Int64 PreMaxPrice { get; set; }
        public Int64 PreMinPrice { get; set; }
        public Int64 TickCount { get; set; }
        public QuoteValueData(byte[] buffer, int offset)
        {
        }
    }

}
