/*
 * Trade container that sends quick-trade requests to the single-product order view. Requests come
 * from the F1 and F2 keys or from a quick-trade event, and every one passes through QuickTrade.
 * QuickTrade selects the single-product tab before handing the request to that tab's order view.
 */
namespace WelreTro.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Tornenor.Base.API;
    using Tornenor.Base.Common;
    using WelreTro.Common;
    using WelreTro.View.OrderSp;

    /// <summary>
    /// TradeContainer.xaml 的交互逻辑
    /// </summary>
    public partial class TradeContainer : CommonQuoteView
    {
        public string TradeType { get; set; }
        public bool CanForwardQuoteList { get; set; }

        public TradeContainer()
        {
            InitializeComponent();
            CanForwardQuoteList = true;
        }

        /// <summary>
        /// 快速下单
        /// </summary>
        /// <param name="field"></param>
        public void QuickTrade(QuickTradeField field)
        {
            // The tab is switched first so the order view receiving the request is the one on
            // screen.
            tabSpControl.SelectedItem = SingleProductTab;
            orderSpView.QuickTrade(field);
        }

        /// <summary>
        /// 响应键盘后快速下  买/卖  快捷键
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.KeyEventArgs"/> that contains the event data.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                // F1 sends a buy and F2 a sell, each with an empty symbol rather than a chosen
                // one.
                case Key.F1:
                    QuickTrade(new QuickTradeField { Direction = BuyOrSell.Buy, Symbol = string.Empty });
                    e.Handled = true;
                    break;

                case Key.F2:
                    QuickTrade(new QuickTradeField { Direction = BuyOrSell.Sell, Symbol = string.Empty });
                    e.Handled = true;
                    break;
            }

            // The base handler runs for every key, including F1 and F2 after they are marked
            // handled.
            base.OnKeyDown(e);
        }

        public override void ResSpOpenSearch(WfDataSet dataset)
        {
        }

        // 快速下单
        private void OnQueryOrderQuickTrade(object sender, QuickTradeEventArgs e)
        {
            // Marking the arguments handled records that this container has acted on the request.
            QuickTrade(e.Field);
            e.Handled = true;
        }
    }
}
