/*
 * A request body part; implementations size GetBytes' array from Length.
 */
namespace Com.Tornenor.Net.Protocol.Quote
{
    /// <summary>
    /// 请求包体的一部分.
    /// </summary>
    public interface IQuoteRequest
    {
        int Length { get; }

        byte[] GetBytes();
    }
}
