/*
 * Market codes taken from QuoteConstants as ushort constants, so they compile to the protocol
 * values. StockETFExchange combines the BOURSE_STOCK_SH and KIND_ETF bits with a bitwise OR.
 */
using Com.Tornenor.Net.Protocol.Quote;

namespace Tornenor.Base.Common
{
    /// <summary>
    /// 市场类型, 即证券的 CodeType; 行情列表按它分组.
    /// </summary>
    public class MarketType
    {
        public const ushort Index = QuoteConstants.MARKET_WF_INDEX;
        public const ushort Sh = QuoteConstants.MARKET_WF_SHARE;
        public const ushort Sp = QuoteConstants.MARKET_WF_SP;
        public const ushort Portfolio = QuoteConstants.MARKET_WF_SELF;
        public const ushort StockETFExchange = QuoteConstants.BOURSE_STOCK_SH | QuoteConstants.KIND_ETF;
    }
}
