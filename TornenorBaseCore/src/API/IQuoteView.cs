/*
 * The view raises events to request trend, candle, real-time and tick data, to move to other views
 * and to edit the portfolio; the owner pushes data back through the Got methods.
 */
using System.Collections.Generic;
using Com.Tornenor.Net.Protocol.Quote.Candlestick;
using Tornenor.Base.Common;

namespace Tornenor.Base.API
{
    /// <summary>
    /// 行情界面: 通过事件发出请求和跳转, 通过 Got* 接收行情.
    /// </summary>
    public interface IQuoteView
    {
        event SymDelegate RequestTrend;
        event SymBarIntervalDelegate RequestCandle;
        event SymDelegate RequestRealTime;
        event SymDelegate RequestLimitTick;
        event SymDelegate RequestStockTick;
        event SymDelegate ForwardTrend;
        event SymBarIntervalDelegate ForwardCandle;
        event VoidDelegate ForwardQuoteList;
        event SymDelegate AddPortfolio;
        event SymDelegate RemovePortfolio;
        /// <summary>
        /// CheckPortfolio returns a bool, so the view can ask whether a symbol is already in the
        /// portfolio.
        /// </summary>
        event PortfolioDelegate CheckPortfolio;

        void SetFocus();

        void GotTick(Tick tick, bool isAutoPush);

        void GotSimpleTick(List<SimpleTick> list);

        void GotTrend(TrendList list);

        void GotCandle(AnsDayData list);

        void RefreshPage();
    }
}
