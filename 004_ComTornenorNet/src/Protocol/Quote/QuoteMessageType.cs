/*
 * Two 16-bit message type codes, backed by ushort like InterestType.
 */
namespace Com.Tornenor.Net.Protocol.Quote
{
    /// <summary>
    /// 消息类型.
    /// </summary>
    public enum QuoteMessageType : ushort
    {
        GENERAL_SORT = 0x0205,
        QUOTE_DATA_BASE = 0x0801
    }
}
