/*
 * Code-behind for a five-level bid/ask panel that shows buy and sell prices and volumes plus the
 * up and down limit prices of one security. The constructor fills every field with placeholders
 * and subscribes to Tick messages through the MVVM Light Messenger, pushing each onto the UI
 * thread. GotTick only updates the panel when the tick's code matches RelatedSecurity, which Init
 * sets and Reset clears. Non-zero prices are coloured against the previous close by SetColor, and
 * a zero price is shown as "-". Pressing a level's border raises BidAskDoubleClick with that
 * level's displayed price text.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Quote.Common;
using Media = System.Windows.Media;
using Input = System.Windows.Input;

namespace Tornenor.Quote.View.BidAsk
{
    /// <summary>
    /// OrderBidAsk.xaml 的交互逻辑
    /// </summary>
    public partial class OrderBidAsk : QuoteViewBase
    {
        /// <summary>
        /// Receives exactly the text shown in the clicked price block, so it can be a placeholder
        /// such as "--" or "-" rather than a number.
        /// </summary>
        public event StringParamDelegate BidAskDoubleClick;

        /// <summary>
        /// Reset runs first so every block shows "--" before any message can arrive.
        /// CheckBeginInvokeOnUI runs the update directly when already on the UI thread and
        /// otherwise queues it there, because the TextBlocks may only be touched from that thread.
        /// </summary>
        public OrderBidAsk()
        {
            InitializeComponent();
            this.Reset();
            Messenger.Default.Register<Tick>(this, tick => DispatcherHelper.CheckBeginInvokeOnUI(() => GotTick(tick, false)));
        }

        /// <summary>
        /// Null until Init and again after Reset; while null, every tick is ignored.
        /// </summary>
        private Security RelatedSecurity { get; set; }

        /// <summary>
        /// A null security is ignored and the previous one is kept. If the security already carries
        /// a current tick, the panel is filled at once instead of waiting for the next message.
        /// </summary>
        public void Init(Security security)
        {
            if (security != null)
            {
                this.RelatedSecurity = security;
                if (security.CurrentTick != null)
                {
                    this.GotTick(security.CurrentTick, false);
                }
            }
        }

        /// <summary>
        /// isAutoPush is not used here. Each of the ten price levels follows the same pattern: an
        /// exact 0 means no quote and shows "-" in QuoteValueBrush; otherwise the price is
        /// formatted for the security and coloured by SetColor. The count next to it is always
        /// written with the invariant culture, even when the price is 0.
        /// </summary>
        public override void GotTick(Tick tick, bool isAutoPush)
        {
            if (this.RelatedSecurity != null && this.RelatedSecurity.Code == tick.Code)
            {
                // Exact comparison with 0; any non-zero value, however small, is formatted as a
                // real price.
                if (double.Equals(tick.BuyPrice1, 0d))
                {
                    this.buyPrice1.Text = "-";
                    this.buyPrice1.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Media.Brush;
                }
                else
                {
                    this.buyPrice1.Text = CommonUtil.FormatPrice(tick.BuyPrice1, this.RelatedSecurity);
                    this.SetColor(this.buyPrice1, tick.BuyPrice1, this.RelatedSecurity.PrevClose);
                }
                this.buyCount1.Text = tick.BuyCount1.ToString(CultureInfo.InvariantCulture);

                if (double.Equals(tick.BuyPrice2, 0d))
                {
                    this.buyPrice2.Text = "-";
                    this.buyPrice2.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Media.Brush;
                }
                else
                {
                    this.buyPrice2.Text = CommonUtil.FormatPrice(tick.BuyPrice2, this.RelatedSecurity);
                    this.SetColor(this.buyPrice2, tick.BuyPrice2, this.RelatedSecurity.PrevClose);
                }
                this.buyCount2.Text = tick.BuyCount2.ToString(CultureInfo.InvariantCulture);

                if (double.Equals(tick.BuyPrice3, 0d))
                {
                    this.buyPrice3.Text = "-";
                    this.buyPrice3.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Media.Brush;
                }
                else
                {
                    this.buyPrice3.Text = CommonUtil.FormatPrice(tick.BuyPrice3, this.RelatedSecurity);
                    this.SetColor(this.buyPrice3, tick.BuyPrice3, this.RelatedSecurity.PrevClose);
                }
                this.buyCount3.Text = tick.BuyCount3.ToString(CultureInfo.InvariantCulture);

                if (double.Equals(tick.BuyPrice4, 0d))
                {
                    this.buyPrice4.Text = "-";
                    this.buyPrice4.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Media.Brush;
                }
                else
                {
                    this.buyPrice4.Text = CommonUtil.FormatPrice(tick.BuyPrice4, this.RelatedSecurity);
                    this.SetColor(this.buyPrice4, tick.BuyPrice4, this.RelatedSecurity.PrevClose);
                }
                this.buyCount4.Text = tick.BuyCount4.ToString(CultureInfo.InvariantCulture);

                if (double.Equals(tick.BuyPrice5, 0d))
                {
                    this.buyPrice5.Text = "-";
                    this.buyPrice5.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Media.Brush;
                }
                else
                {
                    this.buyPrice5.Text = CommonUtil.FormatPrice(tick.BuyPrice5, this.RelatedSecurity);
                    this.SetColor(this.buyPrice5, tick.BuyPrice5, this.RelatedSecurity.PrevClose);
                }
                this.buyCount5.Text = tick.BuyCount5.ToString(CultureInfo.InvariantCulture);


                // Sell levels mirror the buy levels above, using the same previous-close reference
                // for colour.
                if (double.Equals(tick.SellPrice1, 0d))
                {
                    this.sellPrice1.Text = "-";
                    this.sellPrice1.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Media.Brush;
                }
                else
                {
                    this.sellPrice1.Text = CommonUtil.FormatPrice(tick.SellPrice1, this.RelatedSecurity);
                    this.SetColor(this.sellPrice1, tick.SellPrice1, this.RelatedSecurity.PrevClose);
                }
                this.sellCount1.Text = tick.SellCount1.ToString(CultureInfo.InvariantCulture);

                if (double.Equals(tick.SellPrice2, 0d))
                {
                    this.sellPrice2.Text = "-";
                    this.sellPrice2.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Media.Brush;
                }
                else
                {
                    this.sellPrice2.Text = CommonUtil.FormatPrice(tick.SellPrice2, this.RelatedSecurity);
                    this.SetColor(this.sellPrice2, tick.SellPrice2, this.RelatedSecurity.PrevClose);
                }
                this.sellCount2.Text = tick.SellCount2.ToString(CultureInfo.InvariantCulture);

                if (double.Equals(tick.SellPrice3, 0d))
                {
                    this.sellPrice3.Text = "-";
                    this.sellPrice3.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Media.Brush;
                }
                else
                {
                    this.sellPrice3.Text = CommonUtil.FormatPrice(tick.SellPrice3, this.RelatedSecurity);
                    this.SetColor(this.sellPrice3, tick.SellPrice3, this.RelatedSecurity.PrevClose);
                }
                this.sellCount3.Text = tick.SellCount3.ToString(CultureInfo.InvariantCulture);

                if (double.Equals(tick.SellPrice4, 0d))
                {
                    this.sellPrice4.Text = "-";
                    this.sellPrice4.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Media.Brush;
                }
                else
                {
                    this.sellPrice4.Text = CommonUtil.FormatPrice(tick.SellPrice4, this.RelatedSecurity);
                    this.SetColor(this.sellPrice4, tick.SellPrice4, this.RelatedSecurity.PrevClose);
                }
                this.sellCount4.Text = tick.SellCount4.ToString(CultureInfo.InvariantCulture);

                if (double.Equals(tick.SellPrice5, 0d))
                {
                    this.sellPrice5.Text = "-";
                    this.sellPrice5.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Media.Brush;
                }
                else
                {
                    this.sellPrice5.Text = CommonUtil.FormatPrice(tick.SellPrice5, this.RelatedSecurity);
                    this.SetColor(this.sellPrice5, tick.SellPrice5, this.RelatedSecurity.PrevClose);
                }
                this.sellCount5.Text = tick.SellCount5.ToString(CultureInfo.InvariantCulture);

                // Limit prices are read from RelatedSecurity, not from the tick, and keep the red
                // and green brushes set in Reset because nothing here recolours them.
                this.upPrice.Text = CommonUtil.FormatPrice(this.RelatedSecurity.UpPrice, this.RelatedSecurity);
                this.downPrice.Text = CommonUtil.FormatPrice(this.RelatedSecurity.DownPrice, this.RelatedSecurity);
            }
        }

        /// <summary>
        /// Red when value is above the reference, green when below, normal when equal; with a
        /// previous close of 10.00, a price of 10.05 shows red and 9.98 shows green. The brushes
        /// are looked up by key on each call, and the as-cast leaves the foreground null if a
        /// resource has another type.
        /// </summary>
        private void SetColor(TextBlock block, double value, double reference)
        {
            if (value > reference)
            {
                block.Foreground = CoreResource.FindRsource("BidAskRedBrush") as Media.Brush;
            }
            else if (value < reference)
            {
                block.Foreground = CoreResource.FindRsource("BidAskGreenBrush") as Media.Brush;
            }
            else
            {
                block.Foreground = CoreResource.FindRsource("BidAskNormalBrush") as Media.Brush;
            }
        }

        /// <summary>
        /// Clears the security and returns the panel to its initial state: "--" in every block, the
        /// amount brush on counts, the normal brush on prices, red for the up limit and green for
        /// the down limit. After this, GotTick does nothing until Init is called again.
        /// </summary>
        public void Reset()
        {
            this.RelatedSecurity = null;
            this.buyPrice1.Text = "--";
            this.buyPrice2.Text = "--";
            this.buyPrice3.Text = "--";
            this.buyPrice4.Text = "--";
            this.buyPrice5.Text = "--";
            this.sellPrice1.Text = "--";
            this.sellPrice2.Text = "--";
            this.sellPrice3.Text = "--";
            this.sellPrice4.Text = "--";
            this.sellPrice5.Text = "--";
            this.buyCount1.Text = "--";
            this.buyCount2.Text = "--";
            this.buyCount3.Text = "--";
            this.buyCount4.Text = "--";
            this.buyCount5.Text = "--";
            this.sellCount1.Text = "--";
            this.sellCount2.Text = "--";
            this.sellCount3.Text = "--";
            this.sellCount4.Text = "--";
            this.sellCount5.Text = "--";
            this.upPrice.Text = "--";
            this.downPrice.Text = "--";
            // Count colours are set only here; GotTick changes count text but never their brush.
            this.sellCount1.Foreground = CoreResource.FindRsource("BidAskAmountBrush") as Media.Brush;
            this.sellCount2.Foreground = CoreResource.FindRsource("BidAskAmountBrush") as Media.Brush;
            this.sellCount3.Foreground = CoreResource.FindRsource("BidAskAmountBrush") as Media.Brush;
            this.sellCount4.Foreground = CoreResource.FindRsource("BidAskAmountBrush") as Media.Brush;
            this.sellCount5.Foreground = CoreResource.FindRsource("BidAskAmountBrush") as Media.Brush;
            this.buyCount1.Foreground = CoreResource.FindRsource("BidAskAmountBrush") as Media.Brush;
            this.buyCount2.Foreground = CoreResource.FindRsource("BidAskAmountBrush") as Media.Brush;
            this.buyCount3.Foreground = CoreResource.FindRsource("BidAskAmountBrush") as Media.Brush;
            this.buyCount4.Foreground = CoreResource.FindRsource("BidAskAmountBrush") as Media.Brush;
            this.buyCount5.Foreground = CoreResource.FindRsource("BidAskAmountBrush") as Media.Brush;
            this.buyPrice1.Foreground = CoreResource.FindRsource("BidAskNormalBrush") as Media.Brush;
            this.buyPrice2.Foreground = CoreResource.FindRsource("BidAskNormalBrush") as Media.Brush;
            this.buyPrice3.Foreground = CoreResource.FindRsource("BidAskNormalBrush") as Media.Brush;
            this.buyPrice4.Foreground = CoreResource.FindRsource("BidAskNormalBrush") as Media.Brush;
            this.buyPrice5.Foreground = CoreResource.FindRsource("BidAskNormalBrush") as Media.Brush;
            this.sellPrice1.Foreground = CoreResource.FindRsource("BidAskNormalBrush") as Media.Brush;
            this.sellPrice2.Foreground = CoreResource.FindRsource("BidAskNormalBrush") as Media.Brush;
            this.sellPrice3.Foreground = CoreResource.FindRsource("BidAskNormalBrush") as Media.Brush;
            this.sellPrice4.Foreground = CoreResource.FindRsource("BidAskNormalBrush") as Media.Brush;
            this.sellPrice5.Foreground = CoreResource.FindRsource("BidAskNormalBrush") as Media.Brush;
            this.upPrice.Foreground = CoreResource.FindRsource("BidAskRedBrush") as Media.Brush;
            this.downPrice.Foreground = CoreResource.FindRsource("BidAskGreenBrush") as Media.Brush;
        }

        /// <summary>
        /// Skips raising when there are no subscribers.
        /// </summary>
        private void OnBidAskDoubleClick(string price)
        {
            if (this.BidAskDoubleClick != null)
            {
                this.BidAskDoubleClick(price);
            }
        }

        /// <summary>
        /// Maps the pressed Border, by its name, to the price block of the same level and raises
        /// BidAskDoubleClick with that block's current text. The click count is not checked here,
        /// so each left press raises it. A sender that is not a Border is ignored.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, Input.MouseButtonEventArgs e)
        {
            var block = sender as Border;
            if (block != null)
            {
                switch (block.Name)
                {
                    // Each case name must match the name of a Border wired to this handler; any
                    // other name matches no case and nothing is raised.
                    case "borderSell5":
                        this.OnBidAskDoubleClick(this.sellPrice5.Text);
                        break;
                    case "borderSell4":
                        this.OnBidAskDoubleClick(this.sellPrice4.Text);
                        break;
                    case "borderSell3":
                        this.OnBidAskDoubleClick(this.sellPrice3.Text);
                        break;
                    case "borderSell2":
                        this.OnBidAskDoubleClick(this.sellPrice2.Text);
                        break;
                    case "borderSell1":
                        this.OnBidAskDoubleClick(this.sellPrice1.Text);
                        break;
                    case "borderBuy1":
                        this.OnBidAskDoubleClick(this.buyPrice1.Text);
                        break;
                    case "borderBuy2":
                        this.OnBidAskDoubleClick(this.buyPrice2.Text);
                        break;
                    case "borderBuy3":
                        this.OnBidAskDoubleClick(this.buyPrice3.Text);
                        break;
                    case "borderBuy4":
                        this.OnBidAskDoubleClick(this.buyPrice4.Text);
                        break;
                    case "borderBuy5":
                        this.OnBidAskDoubleClick(this.buyPrice5.Text);
                        break;
                    case "borderUpPrice":
                        this.OnBidAskDoubleClick(this.upPrice.Text);
                        break;
                    case "borderDownPrice":
                        this.OnBidAskDoubleClick(this.downPrice.Text);
                        break;
                }
            }
        }
    }
}
