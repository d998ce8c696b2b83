/*
 * Hosts a buy order panel, a sell order panel and a bid/ask ladder, and shows one panel at a time
 * through two toggle buttons. When either panel changes symbol, the ladder reloads from the quote
 * cache's security table. Double-clicking the ladder sends its price to whichever panel is
 * visible. Quick trades come from F1/F2, from outside callers or from flash trade fields; each
 * switches the side first and then passes on the symbol. The view opens on the buy side, and
 * UnRegister releases both panels before the base class.
 */
using Tornenor.Base.Common;
namespace WelreTro.View.OrderSp
{
    using System.Windows;
    using System.Windows.Input;

    using Tornenor.Base.API;

    using WelreTro.Common;

    using TornenorControl;
    using System.Windows.Forms.Integration;
    using Tornenor.Quote.Core;
    using Tornenor.Indicator;
    using Tornenor.Base;
    using System.Windows.Controls;

    /// <summary>
    /// OrderSpView.xaml 的交互逻辑
    /// </summary>
    public partial class OrderSpView : CommonQuoteView
    {
        /// <summary>
        /// Defaults to true when no value has been set or bound.
        /// </summary>
        public static readonly DependencyProperty ShowAddWindowProperty =
            DependencyProperty.Register("ShowAddWindow", typeof(bool), typeof(OrderSpView), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether ShowAddWindow.
        /// </summary>
        public bool ShowAddWindow
        {
            get { return (bool)GetValue(ShowAddWindowProperty); }
            set { SetValue(ShowAddWindowProperty, value); }
        }

        public OrderSpView()
            : base()
        {
            InitializeComponent();
            // Both panels feed the one shared ladder, so it follows whichever panel last changed
            // symbol, even a hidden one.
            this.orderBuyView.SymbolChanged += new SymDelegate(SymChanged);
            this.orderSellView.SymbolChanged += new SymDelegate(SymChanged2);
            this.orderBidAsk.BidAskDoubleClick += new StringParamDelegate(SetPrice);

            // A direct call with a null event selects the buy side at startup, and the null check
            // below allows this.
            this.ButtonClick(this.buyButton, null);
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            // Forwards with no quick trade field; the overload's body never reads the field.
            this.ButtonClick(sender,e,(QuickTradeField?)null);
        }

        /// <summary>
        /// ButtonClick
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        public void ButtonClick(object sender, RoutedEventArgs e,QuickTradeField? field)
        {
            // The event is null when the method is called from code rather than from a click.
            if (e != null)
            {
                e.Handled = true;
            }

            // A sender that is not one of the two UserButtons leaves the marks and visibility
            // unchanged.
            var btn = sender as UserButton;
            if (btn != null)
            {
                if (btn == this.buyButton)
                {
                    this.buyButton.Marked = true;
                    this.sellButton.Marked = false;
                    this.orderBuyView.Visibility = Visibility.Visible;
                    this.orderSellView.Visibility = Visibility.Collapsed;
                }

                if (btn == this.sellButton)
                {
                    this.buyButton.Marked = false;
                    this.sellButton.Marked = true;
                    this.orderBuyView.Visibility = Visibility.Collapsed;
                    this.orderSellView.Visibility = Visibility.Visible;
                }
            }
        }

        public override void UnRegister()
        {
            this.orderBuyView.UnRegister();
            this.orderSellView.UnRegister();
            base.UnRegister();
        }

        public override void GotTick(Tick tick, bool isAutoPush)
        {
        }

        /// <summary>
        /// The price string is passed on unchanged, and it is dropped if neither panel is visible.
        /// </summary>
        void SetPrice(string price)
        {
            if (this.orderBuyView.Visibility == Visibility.Visible)
            {
                this.orderBuyView.SetPrice(price);
            }
            else if (this.orderSellView.Visibility == Visibility.Visible)
            {
                this.orderSellView.SetPrice(price);
            }
        }
        public void QuickTrade(QuickTradeField field)
        {
            // A direction other than Buy or Sell does nothing.
            if(field.Direction == BuyOrSell.Buy)
            {
                ButtonClick(this.buyButton, null, field);
                // Setting the symbol is queued at ContextIdle, so it runs only after pending
                // higher-priority dispatcher work, such as layout from the visibility change, has
                // finished.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,(System.Action)delegate(){
                    this.orderBuyView.SetSymbol(field.Symbol, null);
                });
            }
            else if(field.Direction == BuyOrSell.Sell)
            {
                ButtonClick(this.sellButton, null, field);
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,(System.Action)delegate(){
                    this.orderSellView.SetSymbol(field.Symbol, null);
                });
            }
        }

        public void QuickTrade(FlashTradeField field)
        {
            // The chosen side's panel gets the full flash trade, while the opposite panel gets
            // only the symbol with the field.
            if (field.Direction == BuyOrSell.Buy)
            {
                ButtonClick(this.buyButton, null);
                this.orderBuyView.SetFlashTrade(field);
                this.orderSellView.SetSymbol(field.Symbol,field);
                
            }
            else if (field.Direction == BuyOrSell.Sell)
            {
                ButtonClick(this.sellButton, null);
                this.orderBuyView.SetSymbol(field.Symbol,field);
                this.orderSellView.SetFlashTrade(field);
                
            }
        }

        void SymChanged2(string symbol)
        {
            // A symbol found in the cache loads its security into the ladder; any other symbol
            // clears the ladder.
            if (Tornenor.Quote.Core.QuoteCacheInstance.Instance().AllSecurities.ContainsKey(symbol))
            {
                this.orderBidAsk.Init(Tornenor.Quote.Core.QuoteCacheInstance.Instance().AllSecurities[symbol]);
            }
            else
            {
                this.orderBidAsk.Reset();
            }
        }

        void SymChanged(string symbol)
        {
            if (Tornenor.Quote.Core.QuoteCacheInstance.Instance().AllSecurities.ContainsKey(symbol))
            {
                this.orderBidAsk.Init(Tornenor.Quote.Core.QuoteCacheInstance.Instance().AllSecurities[symbol]);
            }
            else
            {
                this.orderBidAsk.Reset();
            }
        }


        private void ButtonNewOrder_Click(object sender, RoutedEventArgs e)
        {
            CreateFloatOrder();
        }

        void CreateFloatOrder()
        {
            // Each click opens a new modeless window, and the interop call lets that WPF window
            // receive keyboard input when it is hosted from a Windows Forms message loop.
            FloatOrderSp win = new FloatOrderSp();
            ElementHost.EnableModelessKeyboardInterop(win);
            win.Show();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch(e.Key)
            {
                case Key.F1:
                    // F1 opens a buy quick trade and F2 a sell quick trade, both with an empty
                    // symbol; the base handler still runs after the key is marked handled.
                    this.QuickTrade(new QuickTradeField{ Direction = BuyOrSell.Buy , Symbol = string.Empty});
                    e.Handled = true;
                    break;
                case Key.F2:
                    this.QuickTrade(new QuickTradeField { Direction = BuyOrSell.Sell, Symbol = string.Empty });
                    e.Handled = true;
                    break;
            }
            base.OnKeyDown(e);
        }
    }
}
