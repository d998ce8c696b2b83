using Tornenor.Base.Common;

namespace Tornenor.Quote.View.Candle
{
    /// <summary>
    /// 一根K线的价格信息, 供价格信息框显示.
    /// </summary>
    public class CandlePrice
    {
        /// <summary>
        /// Takes bar index of the list; Last is the close of the bar before it, or the bar's own
        /// open for the first bar. CurrencyShare is the security's tradable share count.
        /// </summary>
        public CandlePrice(CandleList list, int index, Security security)
        {
            Date = list.Dates[index];
            Open = list.Opens[index];
            High = list.Highs[index];
            Low = list.Lows[index];
            Close = list.Closes[index];
            Last = index > 0 ? list.Closes[index - 1] : list.Opens[index];
            Volume = list.Vols[index];
            Amount = list.Amounts[index];
            CurrencyShare = security != null ? security.CurrencyShare : (double?)null;
        }

        public long Date { get; private set; }

        public double Open { get; private set; }

        public double High { get; private set; }

        public double Low { get; private set; }

        public double Close { get; private set; }

        /// <summary>
        /// 前一根K线的收盘价
        /// </summary>
        public double Last { get; private set; }

        public double Volume { get; private set; }

        public double Amount { get; private set; }

        public double? CurrencyShare { get; private set; }
    }
}
