/*
 * Base for quote requests about one code, which serialize themselves and report their length.
 */
namespace Com.Tornenor.Net.Protocol.Quote
{
    public abstract class SingleCodeRequest : IQuoteRequest
    {
        public abstract byte[] GetBytes();
        
        public abstract int Length { get; }

        public CodeInfo CodeInfo
        {
            get;
            protected set;
        }
    }
}
