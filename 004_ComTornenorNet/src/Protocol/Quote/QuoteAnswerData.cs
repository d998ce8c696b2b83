/*
 * Quote answer messages built empty, from a type code, or from a buffer whose parsed head is
 * followed by a body that subclasses read by overriding Construct.
 */
namespace Com.Tornenor.Net.Protocol.Quote
{
    public class QuoteAnswerData : QuoteMessage
    {
        public QuoteAnswerData()
        {
            DataHead = new DataHead();
        }
        public QuoteAnswerData(ushort type)
        {
            DataHead = new DataHead(type);
        }

        public QuoteAnswerData(DataHead dataHead, byte[] buffer, int offset = 0)
        {
            DataHead = dataHead;
            Stream = buffer;
            // Construct is called from the constructor, so an override runs before the subclass
            // constructor body. The body starts DataHeadLength bytes past offset.
            Construct(buffer, offset + DataHead.DataHeadLength);
        }

        public QuoteAnswerData(byte[] buffer, int offset = 0)
            : this(new DataHead(buffer, offset), buffer, offset)
        {

        }

        protected virtual void Construct(byte[] buffer, int offset)
        {

        }
    }
}
