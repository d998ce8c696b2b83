/*
 * Shows one security's ten-level order book, its day statistics and, through TradeDetails, its
 * trade list. The constructor builds the book rows, and Init binds a security and must come first:
 * GotTick drops every tick until RelatedSecurity is set, and ShowTick reads its PrevClose. Each
 * update refreshes the shown fields from the shared Tick, forwards the data to TradeDetails, then
 * recounts outside and inside volume from TradeDetails' deal list, so that recount always follows
 * the list update. GotSimpleTick does not check the code and trusts the caller to send the bound
 * security's data.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;

namespace Tornenor.Quote.View.BidAsk
{
    /// <summary>
    /// 一个品种的五档买卖盘、当日行情和成交明细. 内外盘按明细中主卖、主买的手数累计.
    /// </summary>
    public partial class BidAskSecurityView : UserControl
    {
        /// <summary>
        /// Asks run from level five down to level one, then bids from one to five, so the best ask
        /// and best bid meet in the middle; the price and count arrays in ShowTick must keep this
        /// same order.
        /// </summary>
        private static readonly string[] BookLabels = { "卖五", "卖四", "卖三", "卖二", "卖一", "买一", "买二", "买三", "买四", "买五" };

        private readonly TextBlock[] _bookPrices = new TextBlock[BookLabels.Length];
        private readonly TextBlock[] _bookCounts = new TextBlock[BookLabels.Length];

        public BidAskSecurityView()
        {
            InitializeComponent();
            // Each row gets a label in column 0, a price in column 1 and a volume in column 2; the
            // price and volume blocks are kept for ShowTick.
            for (int i = 0; i < BookLabels.Length; i++)
            {
                BookGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                AddToBook(new TextBlock { Text = BookLabels[i], Style = (Style)FindResource("FieldText") }, i, 0);
                _bookPrices[i] = AddToBook(new TextBlock { Style = (Style)FindResource("ValueText") }, i, 1);
                _bookCounts[i] = AddToBook(new TextBlock { Style = (Style)FindResource("ValueText") }, i, 2);
            }
            // Called after the loop because Reset walks the filled _bookPrices and _bookCounts
            // arrays.
            Reset();
        }

        /// <summary>
        /// 最近一次的行情
        /// </summary>
        public Tick Tick { get; private set; }

        private Security RelatedSecurity { get; set; }

        /// <summary>
        /// 切换品种: 显示缓存的行情, 清空成交明细并经 callback 请求该品种的明细
        /// </summary>
        public void Init(Security security, SymDelegate callback)
        {
            RelatedSecurity = security;
            Reset();
            // Falls back to a Tick carrying only the code when nothing is cached, so ShowTick
            // always has a Tick to read.
            Tick = security.CurrentTick ?? new Tick { Code = security.Code, CodeType = security.CodeType };
            ShowTick();
            TradeDetails.Init(security, callback);
            ShowInsideOutside();
        }

        public void GotTick(Tick tick, bool isAutoPush)
        {
            // Ignores ticks that arrive before Init or that belong to another security.
            if (RelatedSecurity == null || RelatedSecurity.Code != tick.Code)
            {
                return;
            }
            Tick = tick;
            ShowTick();
            TradeDetails.GotTick(tick, isAutoPush);
            ShowInsideOutside();
        }

        public void GotSimpleTick(List<SimpleTick> list)
        {
            TradeDetails.GotSimpleTick(list);
            ShowInsideOutside();
        }

        private TextBlock AddToBook(TextBlock block, int row, int column)
        {
            Grid.SetRow(block, row);
            Grid.SetColumn(block, column);
            BookGrid.Children.Add(block);
            return block;
        }

        private void Reset()
        {
            Tick = null;
            // Sets every book cell and statistic back to "--" in the default value colour; this is
            // what change and increase keep when ShowTick skips them.
            foreach (var block in _bookPrices.Concat(_bookCounts).Concat(new[] { newPrice, averagePrice, change, open, increase, maxPrice, total, minPrice, amount, outside, inside }))
            {
                block.Text = "--";
                block.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush;
            }
        }

        private void ShowTick()
        {
            var tick = Tick;
            var prevClose = RelatedSecurity.PrevClose;
            var prices = new[] { tick.SellPrice5, tick.SellPrice4, tick.SellPrice3, tick.SellPrice2, tick.SellPrice1,
                                 tick.BuyPrice1, tick.BuyPrice2, tick.BuyPrice3, tick.BuyPrice4, tick.BuyPrice5 };
            var counts = new[] { tick.SellCount5, tick.SellCount4, tick.SellCount3, tick.SellCount2, tick.SellCount1,
                                 tick.BuyCount1, tick.BuyCount2, tick.BuyCount3, tick.BuyCount4, tick.BuyCount5 };
            for (int i = 0; i < prices.Length; i++)
            {
                ShowPrice(_bookPrices[i], prices[i], prevClose);
                // A zero price means the level is empty, so its volume is shown as "-" as well.
                _bookCounts[i].Text = prices[i] == 0 ? "-" : counts[i].ToString(CultureInfo.InvariantCulture);
                _bookCounts[i].Foreground = CoreResource.FindRsource("BidAskAmountBrush") as Brush;
            }

            ShowPrice(newPrice, tick.NewPrice, prevClose);
            ShowPrice(open, tick.Open, prevClose);
            ShowPrice(maxPrice, tick.MaxPrice, prevClose);
            ShowPrice(minPrice, tick.MinPrice, prevClose);
            // 均价 = 成交额 / 成交量(股); 指数没有均价
            ShowPrice(averagePrice, RelatedSecurity.IsIndex() || tick.Total <= 0 ? 0 : tick.TotalAmount / tick.Total, prevClose);
            // Without a last price or a previous close, change and increase keep their earlier
            // text instead of showing a meaningless difference.
            if (tick.NewPrice > 0 && prevClose > 0)
            {
                change.Text = CommonUtil.FormatPrice(tick.NewPrice - prevClose, RelatedSecurity);
                increase.Text = CommonUtil.FormatPercent((tick.NewPrice - prevClose) / prevClose);
                // Takes the colour ShowPrice just chose for the last price, so all three move
                // together.
                change.Foreground = increase.Foreground = newPrice.Foreground;
            }
            total.Text = tick.TotalByHand.ToString(CultureInfo.InvariantCulture);
            // Amounts of 100,000,000 or more use the hundred-million unit, 10,000 or more the
            // ten-thousand unit, and anything smaller is printed as-is.
            amount.Text = tick.TotalAmount >= 100000000 ? CommonUtil.FormatPriceBy100Million(tick.TotalAmount)
                : tick.TotalAmount >= 10000 ? CommonUtil.FormatPriceBy10Thousand(tick.TotalAmount, 0)
                : tick.TotalAmount.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 价格为 0 表示没有, 显示 "-"; 否则高于昨收红色, 低于绿色
        /// </summary>
        private void ShowPrice(TextBlock block, double price, double prevClose)
        {
            if (price == 0)
            {
                block.Text = "-";
                block.Foreground = CoreResource.FindRsource("BidAskNormalBrush") as Brush;
                return;
            }
            block.Text = CommonUtil.FormatPrice(price, RelatedSecurity);
            // A price equal to the previous close keeps the normal colour.
            var key = price > prevClose ? "BidAskRedBrush" : price < prevClose ? "BidAskGreenBrush" : "BidAskNormalBrush";
            block.Foreground = CoreResource.FindRsource(key) as Brush;
        }

        private void ShowInsideOutside()
        {
            long buy = 0, sell = 0;
            // Recounts the whole list on every update; Other rows count toward neither side.
            foreach (var deal in TradeDetails._dealList)
            {
                if (deal.Type == DealType.Buy)
                {
                    buy += deal.Volume;
                }
                else if (deal.Type == DealType.Sell)
                {
                    sell += deal.Volume;
                }
            }
            // Outside volume is the active-buy total in red; inside volume is the active-sell
            // total in green.
            outside.Text = buy.ToString(CultureInfo.InvariantCulture);
            outside.Foreground = CoreResource.FindRsource("BidAskRedBrush") as Brush;
            inside.Text = sell.ToString(CultureInfo.InvariantCulture);
            inside.Foreground = CoreResource.FindRsource("BidAskGreenBrush") as Brush;
        }
    }
}
