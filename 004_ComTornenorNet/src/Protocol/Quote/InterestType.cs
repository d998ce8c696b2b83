/*
 * Request type codes as 16-bit values, backed by ushort so each fits a two-byte field; several
 * answer classes cite the same codes in their summaries, such as 0x0902 for server time and 0x0601
 * for ticks.
 */
namespace Com.Tornenor.Net.Protocol.Quote
{
    /// <summary>
    /// 请求类型.
    /// </summary>
    public enum InterestType : ushort
    {
        QUOTE_REQ_INIT_SERVERINFO = 0x0101,
        QUOTE_REQ_STOCK_DATA = 0x0201,
        QUOTE_REQ_USER_DEFINE_DATA = 0x0203,
        QUOTE_REQ_SERVER_CALC_DATA = 0x0207,
        QUOTE_REQ_STOCK_TREND = 0x0301,
        QUOTE_REQ_HISTORY_STOCK_TREND = 0x0304,
        QUOTE_REQ_STOCK_DAY_DATA = 0x0402,
        QUOTE_REQ_TICK_DATA = 0x0601,
        QUOTE_REQ_AVAILABLE_DATA = 0x0603,
        QUOTE_REQ_STOCK_EXT_DATA = 0x0606,
        QUOTE_DATA_CURRENTIME_TICK = 0x0612,
        QUOTE_REQ_SERVERTIME = 0x0902,
        QUOTE_SUBSCRIBE = 0x0A01
    }
}
