/*
 * Models one trade row in the tick-detail list, built either from a pushed Tick or from a queried
 * SimpleTick. Each constructor derives the row's own volume and trade count by subtracting the
 * previous Deal's running totals, so callers must pass the previous row (or null for the first) in
 * time order. The direction is then set from the price move against that previous row. The string
 * indexer and GetBrush turn a column title into display text and colour for the grid.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Quote.Core;
using Tornenor.Quote.View.BidAsk;

namespace Tornenor.Quote
{
    /// <summary>
    /// 一笔成交(分笔明细的一行), 由推送的 Tick 或查询到的 SimpleTick 与前一笔的累计量相减得出.
    /// TotalVolume 为累计手数; TotalNum 为去重用的累计数: Tick 为累计成交量(股), SimpleTick 为累计笔数.
    /// 价格高于前一笔为主买, 低于为主卖, 相同时沿用前一笔.
    /// </summary>
    public class Deal
    {
        /// <summary>
        /// Copied from the security at construction so the price column can be formatted later
        /// without holding the Security.
        /// </summary>
        private readonly int _decimals;

        /// <summary>
        /// 推送的行情, 一次变化记为一笔
        /// </summary>
        public Deal(Tick tick, Deal pre, double prevClose, Security security)
        {
            Price = tick.NewPrice;
            PreClose = prevClose;
            TotalVolume = tick.TotalByHand;
            TotalNum = (long)tick.Total;
            // With no previous row, the tick's own current volume is used; otherwise the
            // difference of running hand totals, e.g. 1500 - 1200 = 300 hands.
            Volume = pre == null ? tick.CurrentByHand : TotalVolume - pre.TotalVolume;
            // A pushed tick is one change, so it always counts as a single trade.
            Transaction = 1;
            // Sec stays 0 here because only the minute is taken from the tick time.
            Min = QuoteComm.Instance().ClockOf(security.CodeType, tick.Time);
            Sec = 0;
            _decimals = security.Decimals;
            // Must run after Price is assigned, because DealTypeOf compares this Price with
            // pre.Price.
            Type = DealTypeOf(pre);
        }

        /// <summary>
        /// 分笔成交, Time 为 HHmmss, Total 为累计手数
        /// </summary>
        public Deal(SimpleTick tick, Deal pre, double prevClose, Security security)
        {
            Price = tick.Price;
            PreClose = prevClose;
            TotalVolume = tick.Total;
            TotalNum = tick.TotalNum;
            // The first queried row takes the whole running total as its own volume.
            Volume = pre == null ? TotalVolume : TotalVolume - pre.TotalVolume;
            Transaction = pre == null ? TotalNum : TotalNum - pre.TotalNum;
            // HHmmss splits into HHmm and seconds, e.g. 093015 gives Min 930 and Sec 15.
            Min = tick.Time / 100;
            Sec = tick.Time % 100;
            _decimals = security.Decimals;
            Type = DealTypeOf(pre);
        }

        public double Price { get; private set; }

        public double PreClose { get; private set; }

        public DealType Type { get; private set; }

        /// <summary>
        /// 本笔手数
        /// </summary>
        public long Volume { get; private set; }

        /// <summary>
        /// 本笔成交笔数
        /// </summary>
        public long Transaction { get; private set; }

        public long TotalVolume { get; private set; }

        public long TotalNum { get; private set; }

        /// <summary>
        /// 成交时刻 HHmm
        /// </summary>
        public int Min { get; private set; }

        public int Sec { get; private set; }

        /// <summary>
        /// 列"时间", "价格", "手数", "类型", "笔数"的显示文字
        /// </summary>
        public string this[string col]
        {
            get
            {
                switch (col)
                {
                    case "时间":
                        return CommonUtil.FormatTime(Min);
                    case "价格":
                        return CommonUtil.FormatPrice(Price, _decimals);
                    case "手数":
                        return Volume.ToString(CultureInfo.InvariantCulture);
                    case "类型":
                        // Reads the Description attribute on the enum member named by Type; a
                        // member without one shows as an empty string.
                        var attribute = (DescriptionAttribute)System.Attribute.GetCustomAttribute(
                            typeof(DealType).GetField(Type.ToString()), typeof(DescriptionAttribute));
                        return attribute == null ? string.Empty : attribute.Description;
                    case "笔数":
                        return Transaction.ToString(CultureInfo.InvariantCulture);
                    // Any unknown column title yields an empty cell rather than an error.
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// 列的画刷: 价格按与昨收比较, 手数和类型按买卖方向
        /// </summary>
        public Brush GetBrush(string col)
        {
            switch (col)
            {
                case "价格":
                    return QuoteUtil.GetPriceColor(Price, PreClose);
                case "手数":
                case "类型":
                    // Buy is red and Sell green; Other, and any column not listed, falls back to
                    // the normal brush.
                    if (Type == DealType.Buy)
                    {
                        return CoreResource.FindRsource("BidAskRedBrush") as Brush;
                    }
                    if (Type == DealType.Sell)
                    {
                        return CoreResource.FindRsource("BidAskGreenBrush") as Brush;
                    }
                    return CoreResource.FindRsource("BidAskNormalBrush") as Brush;
                default:
                    return CoreResource.FindRsource("BidAskNormalBrush") as Brush;
            }
        }

        /// <summary>
        /// The first row has no reference price and is Other. An unchanged price inherits the
        /// previous direction, so a run of equal prices keeps the last move's side: after a Buy at
        /// 10.00, another 10.00 is also Buy, and 9.99 becomes Sell.
        /// </summary>
        private DealType DealTypeOf(Deal pre)
        {
            if (pre == null)
            {
                return DealType.Other;
            }
            if (Price > pre.Price)
            {
                return DealType.Buy;
            }
            if (Price < pre.Price)
            {
                return DealType.Sell;
            }
            return pre.Type;
        }
    }
}
