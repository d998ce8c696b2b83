/*
 * Hosts a buy panel and a sell panel in the same place, with two toggle buttons and the F1/F2 keys
 * choosing which one is shown. ButtonClick marks the chosen button and swaps the panels'
 * visibility. The QuickTrade overloads call it first and then pass a symbol or flash-trade field
 * on to the panels. Panel visibility is the state everything else reads: SetPrice uses it to route
 * a price to whichever panel is showing. A separate button opens a new FloatOrder window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tornenor.Base.Common;
using Tornenor.Quote;
using WelreTro.Common;
using TornenorControl;

namespace WelreTro.View.Order
{
    /// <summary>
    /// OrderView.xaml 的交互逻辑
    /// </summary>
    public partial class OrderView : CommonQuoteView
    {
        public OrderView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Backing dependency property for ShowAddWindow, registered with a default of true so XAML
        /// bindings and styles can set it.
        /// </summary>
        public static readonly DependencyProperty ShowAddWindowProperty =
            DependencyProperty.Register("ShowAddWindow", typeof(Boolean), typeof(OrderView), new PropertyMetadata(true));

        public Boolean ShowAddWindow
        {
            get { return (Boolean) GetValue(ShowAddWindowProperty); }
            set { SetValue(ShowAddWindowProperty, value); }
        }

        private bool _hasSwitched = true;

        private void ButtonClick(Object sender, RoutedEventArgs e)
        {
            ButtonClick(sender, e, null);
        }

        /// <summary>
        /// Only the two known buttons change anything; any other sender, or a null one, is ignored
        /// after the event is marked handled. Hidden rather than Collapsed keeps each panel's
        /// layout space, so switching sides does not resize the view.
        /// </summary>
        public void ButtonClick(Object sender, RoutedEventArgs e, QuickTradeField? field)
        {
            if (e != null) e.Handled = true;
            var but = sender as UserButton;

            if (but != null)
            {
                if (but == buyButton)
                {
                    buyButton.Marked = true;
                    sellButton.Marked = false;
                    orderBuyView.Visibility = Visibility.Visible;
                    orderSellView.Visibility = Visibility.Hidden;
                }
                else if (but == sellButton)
                {
                    buyButton.Marked = false;
                    sellButton.Marked = true;
                    orderBuyView.Visibility = Visibility.Hidden;
                    orderSellView.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Both child panels are unregistered before the base class runs its own unregistration.
        /// </summary>
        public override void UnRegister()
        {
            orderBuyView.UnRegister();
            orderSellView.UnRegister();
            base.UnRegister();
        }

        public override void GotTick(Tick tick, bool isAutoPush)
        {
            
        }

        /// <summary>
        /// The buy panel is checked first, and if neither panel is visible the price is dropped.
        /// </summary>
        private void SetPrice(string price)
        {
            if (orderBuyView.Visibility == Visibility.Visible)
            {
                orderBuyView.SetPrice(price);
            }
            else if (orderSellView.Visibility == Visibility.Visible)
            {
                orderSellView.SetPrice(price);    
            }
        }

        public void QuickTrade(QuickTradeField field)
        {
            if (field.Direction == BuyOrSell.Buy)
            {
                ButtonClick(buyButton, null, field);
                // The symbol is set through the dispatcher at ContextIdle priority, so it runs
                // only after the visibility switch just made and any higher-priority pending work
                // have been processed.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                                            (Action)
                                            (() => orderBuyView.SetSymbol(field.Symbol)));

            }
            else if (field.Direction == BuyOrSell.Sell)
            {
                ButtonClick(sellButton, null, field);
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                                        (Action)
                                        (() => orderSellView.SetSymbol(field.Symbol)));
            }
        }

        /// <summary>
        /// The visible side receives the whole flash-trade field while the other side gets only its
        /// symbol, so both panels end up on the same symbol.
        /// </summary>
        public void QuickTrade(FlashTradeField field)
        {
            if (field.Direction == BuyOrSell.Buy)
            {
                ButtonClick(buyButton,null);
                orderBuyView.SetFlashTrade(field);
                orderSellView.SetSymbol(field.Symbol);
            }
            else if (field.Direction == BuyOrSell.Sell)
            {
                ButtonClick(sellButton, null);
                orderBuyView.SetSymbol(field.Symbol);
                orderSellView.SetFlashTrade(field);
            }
        }

        private void ButtonNewOrder_Click(object sender, RoutedEventArgs e)
        {
            CreateFloatOrder();
        }

        private void CreateFloatOrder()
        {
            var floatOrder = new FloatOrder();
            // Lets this modeless WPF window receive keyboard input correctly when it runs inside a
            // Windows Forms message loop.
            System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(floatOrder);
            floatOrder.Show();
        }
        /// <summary>
        /// F1 brings up the buy side and F2 the sell side through QuickTrade; base.OnKeyDown still
        /// runs after either key.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F1:
                    QuickTrade(new QuickTradeField() { Direction = BuyOrSell.Buy ,Symbol = String.Empty});
                    e.Handled = true;
                    break;
                case Key.F2:
                    QuickTrade(new QuickTradeField() { Direction = BuyOrSell.Sell, Symbol = String.Empty });
                    e.Handled = true;
                    break;
            }

            base.OnKeyDown(e);
        }
    }
}
