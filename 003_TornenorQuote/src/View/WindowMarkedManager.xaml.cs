/*
 * Runs the window that manages marked codes. It creates its view model, binds it, sorts it, and
 * then keeps it up to date from marked-code messages on the MVVM Light messenger. The market
 * buttons work as toggles, and each button's Focusable flag holds its on/off state. Turning a
 * button on adds that type's entries and re-sorts. Turning it off removes them. Context-menu
 * commands act only when the view model has a selection: they either remove the checked codes
 * through the portfolio manager or assign a new marked type.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Base.Common;
using Tornenor.Expression.Controls;
using Tornenor.Quote.Core;
using Tornenor.Quote.Model;
using Tornenor.Quote.ViewModel;
using MessageType = Tornenor.Base.Common.MessageType;


namespace Tornenor.Quote.View
{
    /// <summary>
    /// WindowMarkedManager.xaml 的交互逻辑
    /// </summary>
    public partial class WindowMarkedManager : FXWindow
    {
        public WindowMarkedManager()
        {
            InitializeComponent();

            ViewModel = new WindowMarkedManagerViewModel();
            DataContext = ViewModel;
            // Sorts once at startup, so the list begins sorted before any change message arrives.
            ViewModel.Sort();

            // The handler is registered with this window as recipient, which lets OnClosed drop it
            // with a single Unregister call.
            Messenger.Default.Register<CtrlMessage>(this, message =>
            {
                if (message.Type == MessageType.MarkedChange)
                {
                    var data = (MarkedCodeInfo)message.Data;
                    ViewModel.ChangeMarkedDataList(data);
                    // Only a change whose MarkedType is 0 re-sorts the list. Changes of other
                    // types update the data without a sort here.
                    if (data.MarkedType == 0)
                    {
                        ViewModel.Sort();
                    }
                }
                else if (message.Type == MessageType.MarkedRemove)
                {
                    var model = (MarkedCodeInfo)message.Data;
                    ViewModel.RemoveMarkedCodeInfoList(model);
                }
            });
        }

        /// <summary>
        /// Holds the view model that the constructor creates and binds; every handler below goes
        /// through it.
        /// </summary>
        public WindowMarkedManagerViewModel ViewModel;

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            // Unregistering stops messages from reaching the view model of a window that has
            // closed.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
        }

        private void MarkedBtnClick(object sender, RoutedEventArgs e)
        {
            // MarketBtn0 to MarketBtn6 map to marked types 0 to 6 in order.
            if (sender == MarketBtn0)
            {
                SetMarketBtn(MarketBtn0, 0);
            }
            else if (sender == MarketBtn1)
            {
                SetMarketBtn(MarketBtn1, 1);
            }
            else if (sender == MarketBtn2)
            {
                SetMarketBtn(MarketBtn2, 2);
            }
            else if (sender == MarketBtn3)
            {
                SetMarketBtn(MarketBtn3, 3);
            }
            else if (sender == MarketBtn4)
            {
                SetMarketBtn(MarketBtn4, 4);
            }
            else if (sender == MarketBtn5)
            {
                SetMarketBtn(MarketBtn5, 5);
            }
            else if (sender == MarketBtn6)
            {
                SetMarketBtn(MarketBtn6, 6);
            }
            else if (sender == AllSelectedBtn)
            {
                ViewModel.SetAllCheckd();
            }
            else if (sender == NoAllSelectedBtn)
            {
                ViewModel.SetAllUnCheckd();
            }
            else if (sender == CloseBtn)
            {
                Close();
            }
        }
        private void SetMarketBtn(Button btn, int type)
        {
            // Focusable false means the type is off. The first click on MarketBtn2 adds type 2,
            // sorts, turns the text red and focuses the button. The next click removes type 2 and
            // turns it black again. Removal does not re-sort.
            if (!btn.Focusable)
            {
                ViewModel.AddMarkedListByType(type);
                ViewModel.Sort();
                btn.Focusable = true;
                btn.Foreground = DrawingColors.GetBrush("#FF0000");
                btn.Focus();
            }
            else
            {
                ViewModel.RemoveMarkedListByType(type);
                btn.Focusable = false;
                btn.Foreground = DrawingColors.GetBrush("#000000");
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Every menu command does nothing unless the view model reports a selected item.
            if(!ViewModel.HasSelectedItem())
                return ;

            if (sender == MarkCodeCancelItem)
            {
                // The checked items are copied first, so the loop walks a fixed snapshot and not
                // DataList itself.
                var list= ViewModel.DataList.Where(t => t.IsMarkedCodeChecked).ToList();

                foreach (var windowMarkedManagerModel in list)
                {
                    if (windowMarkedManagerModel.IsMarkedCodeChecked)
                    {
                        PortfolioManager.Instance().RemoveMarked(windowMarkedManagerModel.MarkedCode);
                    }
                }
            }
            else if (sender == MarkCode1Item)
            {
                // MarkCode1Item to MarkCode6Item map to types 1 to 6; MarkCodeTextItem maps to
                // type 0.
                ViewModel.ReSetMarkedType(1);
            }
            else if (sender == MarkCode2Item)
            {
                ViewModel.ReSetMarkedType(2);
            }
            else if (sender == MarkCode3Item)
            {
                ViewModel.ReSetMarkedType(3);
            }
            else if (sender == MarkCode4Item)
            {
                ViewModel.ReSetMarkedType(4);
            }
            else if (sender == MarkCode5Item)
            {
                ViewModel.ReSetMarkedType(5);
            }
            else if (sender == MarkCode6Item)
            {
                ViewModel.ReSetMarkedType(6);
            }
            else if (sender == MarkCodeTextItem)
            {
                ViewModel.ReSetMarkedType(0);
            }

        }

        private void MarkCodeItem_OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            // Keeps the submenu from opening when there are no marked codes to act on.
            if (ViewModel.DataList.Count == 0)
            {
                MarkCodeItem.IsSubmenuOpen = false;
            }
        }


    }
}
