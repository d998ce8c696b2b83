/*
 * Switches a trading query panel among five areas: cancellable orders, orders, trades, assets with
 * positions, and asset transfer. Each switch marks the clicked tab button and unmarks the others.
 * Refresh runs the query command of each visible area's view model, while a tab switch sends its
 * query straight through CoreComm. Dialog messages tagged with the order or position view model
 * are shown on the UI thread, and each result is returned to the message's callback. A refresh
 * broadcast is honoured only while the logged-in client matches the one captured at construction.
 * The position context menu turns view-model buy and sell messages into a bubbling QuickTrade
 * routed event.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tornenor.Base.Core;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Base.Common;
using Tornenor.Expression.Controls;
using WelreTro.Core;
using Tornenor.Expression;
using WelreTro.Common;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.API;
using TornenorControl;

namespace WelreTro.View.Order
{
    /// <summary>
    /// QueryOrder.xaml 的交互逻辑
    /// </summary>
    public partial class QueryOrder : CommonQuoteView
    {
        /// <summary>
        /// The metadata gives this property a default of true. Nothing in this file reads it.
        /// </summary>
        public bool NotFloat
        {
            get { return (bool)GetValue(NotFloatProperty); }
            set { SetValue(NotFloatProperty, value); }
        }

        // Using a DependencyProperty as the backing store for NotFloat.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty NotFloatProperty =
            DependencyProperty.Register("NotFloat", typeof(bool), typeof(QueryOrder), new FrameworkPropertyMetadata(true));

        public QueryOrder()
        {
            InitializeComponent();
            // The starting state matches the position tab of Click: the position button is marked
            // and only the asset panel is visible. The action and refresh enabled states are not
            // set here.
            buttonPosition.Marked = true;
            listViewCancelOrder.Visibility = Visibility.Collapsed;
            listViewOrder.Visibility = Visibility.Collapsed;
            listViewTrade.Visibility = Visibility.Collapsed;
            AssetStackPanel.Visibility = Visibility.Visible;
            AssetTransferPanel.Visibility = Visibility.Collapsed;
            // With only the asset panel visible, this first refresh runs the asset and position
            // queries. It runs before FundAccount is assigned.
            refresh_Click(null, null);
            // The client id captured here is compared against the current user when a refresh
            // broadcast arrives.
            FundAccount = CoreCache.Instance().CurrentUserInfo["CLIENT_ID"];
            // The order view model is the registration token, so this handler only gets dialog
            // messages sent with that token.
            Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.DialogMessage>(this, listViewOrder.DataContext  as ViewModel.OrderViewModel, msg =>
                {
                    // CheckBeginInvokeOnUI runs the lambda at once on the UI thread and posts it
                    // to the dispatcher from any other thread.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        Window thewindow = Window.GetWindow(this);
                        // Inside a FloatOrder the dialog is owned by that window; elsewhere it has
                        // no owner. Either way the result is passed to the callback.
                        if (thewindow is View.Order.FloatOrder)
                        {
                            msg.ProcessCallback(FXMessageManager.Instance().Show(msg.Content, msg.Caption, msg.Button, msg.Icon, MsgDirection.None, thewindow));
                        }
                        else
                            msg.ProcessCallback(FXMessageManager.Instance().Show(msg.Content, msg.Caption, msg.Button, msg.Icon, MsgDirection.None, null));
                    });
                });

            // This repeats the dialog handling above, keyed on the position view model instead, so
            // either view model can raise prompts.
            Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.DialogMessage>(this, listViewPosition.DataContext as ViewModel.PositionViewModel, msg =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Window thewindow = Window.GetWindow(this);
                    if (thewindow is View.Order.FloatOrder)
                    {
                        msg.ProcessCallback(FXMessageManager.Instance().Show(msg.Content, msg.Caption, msg.Button, msg.Icon, MsgDirection.None, thewindow));
                    }
                    else
                        msg.ProcessCallback(FXMessageManager.Instance().Show(msg.Content, msg.Caption, msg.Button, msg.Icon, MsgDirection.None, null));
                });
            });
            // Control messages are registered without a token. Only the refresh-query-share type
            // is acted on.
            Messenger.Default.Register<CtrlMessage>(this, message =>
                    {
                        if (message.Type == MessageType.RefreshCurQueryShare)
                        {
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                {
                                    // Suppose the view was built for client A and the user is now
                                    // B. The comparison fails, so the broadcast is ignored and A's
                                    // data is not reloaded into B's session.
                                    if (FundAccount == CoreCache.Instance().CurrentUserInfo["CLIENT_ID"])
                                        refresh_Click(null, null);
                                });
                        }
                    });
        }

        /// <summary>
        /// The accessors map the CLR event onto the routed event, so handlers can also be attached
        /// on ancestor elements.
        /// </summary>
        public event QuickTradeDelegate QuickTrade
        {
            add { AddHandler(QuickTradeEvent, value); }
            remove { RemoveHandler(QuickTradeEvent, value); }
        }
        /// <summary>
        /// Bubble routing lets the hosting window or any ancestor handle a quick trade raised from
        /// this view.
        /// </summary>
        public static readonly RoutedEvent QuickTradeEvent =
     EventManager.RegisterRoutedEvent("QuickTrade", RoutingStrategy.Bubble,
     typeof(QuickTradeDelegate), typeof(QueryOrder));
        void RaiseQuickTradeEvent(QuickTradeField field)
        {
            // The view is set as the event source, and the field carries the order details to the
            // handler.
            QuickTradeEventArgs args = new QuickTradeEventArgs(QuickTradeEvent, this);
            args.Field = field;
            RaiseEvent(args);
        }
        /// <summary>
        /// Each area is checked separately, not with else-if, and only visible areas query. The
        /// asset branch also refreshes the position list. When the transfer panel is visible
        /// nothing is queried, which matches refresh being disabled there.
        /// </summary>
        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            if (listViewCancelOrder.Visibility == Visibility.Visible)
            {
                ViewModel.OrderViewModel vm = listViewCancelOrder.DataContext as ViewModel.OrderViewModel;
                if (vm != null)
                    vm.ReqQueryCancelOrder.Execute(null);
            }
            if (listViewOrder.Visibility == Visibility.Visible)
            {
                ViewModel.OrderViewModel vm = listViewOrder.DataContext as ViewModel.OrderViewModel;
                if (vm != null)
                    vm.ReqQueryOrder.Execute(null);
            }
            if (listViewTrade.Visibility == Visibility.Visible)
            {
                ViewModel.TradeViewModel vm = listViewTrade.DataContext as ViewModel.TradeViewModel;
                if (vm != null)
                    vm.ReqQueryTrade.Execute(null);
            }
            if (AssetStackPanel.Visibility == Visibility.Visible)
            {
                ViewModel.AssetViewModel vm = AssetStackPanel.DataContext as ViewModel.AssetViewModel;
                if (vm != null)
                    vm.ReqQueryAsset.Execute(null);

                ViewModel.PositionViewModel vm1 = listViewPosition.DataContext as ViewModel.PositionViewModel;
                if (vm1 != null)
                    vm1.ReqQueryPosition.Execute(null);
            }
        }

        /// <summary>
        /// The else-if chain runs at most one cancel action. The trade, asset and transfer areas
        /// have no branch, which matches Click disabling the action button for them.
        /// </summary>
        private void action_Click(object sender, RoutedEventArgs e)
        {
            if (listViewCancelOrder.Visibility == Visibility.Visible)
            {
                ViewModel.OrderViewModel vm1 = listViewCancelOrder.DataContext as ViewModel.OrderViewModel;
                if (vm1 != null)
                    vm1.ReqOrderActionInCancelOrder.Execute(null);
            }
            else if (listViewOrder.Visibility == Visibility.Visible)
            {
                ViewModel.OrderViewModel vm2 = listViewOrder.DataContext as ViewModel.OrderViewModel;
                if (vm2 != null)
                    vm2.ReqOrderActionInOrder.Execute(null);
            }
        }

        /// <summary>
        /// Tabs are identified by comparing the button's content with localized resource strings,
        /// so the check depends on the current language resources. The first matching branch wins.
        /// The transfer tab is matched by its Tag instead. A click that matches nothing changes no
        /// state.
        /// </summary>
        private void Click(object sender, RoutedEventArgs e)
        {
            
            if (sender is UserButton)
            {
                String text = (string)(sender as UserButton).Content;
                if (text == CoreResource.GetString("ucQueryMenu.ActionQuery.Header"))
                {
                    (sender as UserButton).Marked = true;
                    buttonOrder.Marked = false;
                    buttonTrade.Marked = false;
                    buttonPosition.Marked = false;
                    buttonAssetTransfer.Marked = false;
                    listViewCancelOrder.Visibility = Visibility.Visible;
                    listViewOrder.Visibility = Visibility.Collapsed;
                    listViewTrade.Visibility = Visibility.Collapsed;
                    AssetStackPanel.Visibility = Visibility.Collapsed;
                    AssetTransferPanel.Visibility = Visibility.Collapsed;
                    action.IsEnabled = true;
                    refresh.IsEnabled = true;
                    // The tab switch sends its query through CoreComm with an empty argument, not
                    // through the view-model command that refresh uses.
                    CoreComm.Instance().ReqQueryCancelOrder("");
                }
                else if (text == CoreResource.GetString("ucQueryMenu.OrderQuery.Header"))
                {
                    (sender as UserButton).Marked = true;
                    buttonAction.Marked = false;
                    buttonTrade.Marked = false;
                    buttonPosition.Marked = false;
                    buttonAssetTransfer.Marked = false;
                    listViewTrade.Visibility = Visibility.Collapsed;
                    listViewCancelOrder.Visibility = Visibility.Collapsed;
                    listViewOrder.Visibility = Visibility.Visible;
                    AssetStackPanel.Visibility = Visibility.Collapsed;
                    AssetTransferPanel.Visibility = Visibility.Collapsed;
                    action.IsEnabled = true;
                    refresh.IsEnabled = true;
                    CoreComm.Instance().ReqQueryOrder("");
                }
                else if (text == CoreResource.GetString("ucQueryMenu.TradeQuery.Header"))
                {
                    (sender as UserButton).Marked = true;
                    buttonAction.Marked = false;
                    buttonOrder.Marked = false;
                    buttonPosition.Marked = false;
                    buttonAssetTransfer.Marked = false;
                    listViewCancelOrder.Visibility = Visibility.Collapsed;
                    listViewOrder.Visibility = Visibility.Collapsed;
                    listViewTrade.Visibility = Visibility.Visible;
                    AssetStackPanel.Visibility = Visibility.Collapsed;
                    AssetTransferPanel.Visibility = Visibility.Collapsed;
                    // The action button is disabled here because action_Click has no trade branch.
                    action.IsEnabled = false;
                    refresh.IsEnabled = true;
                    CoreComm.Instance().ReqQueryTrade("");
                }
                else if (text == CoreResource.GetString("ucQueryMenu.PositionQuery.Header"))
                {
                    (sender as UserButton).Marked = true;
                    buttonAction.Marked = false;
                    buttonOrder.Marked = false;
                    buttonTrade.Marked = false;
                    buttonAssetTransfer.Marked = false;
                    listViewCancelOrder.Visibility = Visibility.Collapsed;
                    listViewOrder.Visibility = Visibility.Collapsed;
                    listViewTrade.Visibility = Visibility.Collapsed;

                    AssetStackPanel.Visibility = Visibility.Visible;
                    AssetTransferPanel.Visibility = Visibility.Collapsed;
                    action.IsEnabled = false;
                    refresh.IsEnabled = true;
                    CoreComm.Instance().ReqQueryAsset("");
                    // The position tab requests both assets and positions, passing this view's
                    // UniqueId with the position request.
                    CoreComm.Instance().ReqQueryPosition("", this.UniqueId);
                }
                else if ((sender as UserButton).Tag as string == "AssetTransferPanel")
                {
                    (sender as UserButton).Marked = true;
                    buttonAction.Marked = false;
                    buttonOrder.Marked = false;
                    buttonTrade.Marked = false;
                    buttonPosition.Marked = false;
                    listViewCancelOrder.Visibility = Visibility.Collapsed;
                    listViewOrder.Visibility = Visibility.Collapsed;
                    listViewTrade.Visibility = Visibility.Collapsed;

                    AssetStackPanel.Visibility = Visibility.Collapsed;
                    AssetTransferPanel.Visibility = Visibility.Visible;
                    action.IsEnabled = false;
                    // Both buttons are disabled here; refresh_Click would query nothing while only
                    // this panel is visible.
                    refresh.IsEnabled = false;
                }
            }
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // This does not close the window directly. It posts a control message to
            // MessageCenter, and whatever handles that message decides what to do; the minimize
            // and maximize buttons work the same way.
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.CloseTrade, null));
        }

        private void buttonMinimize_Click(object sender, RoutedEventArgs e)
        {
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.CollapseTrade, null));
        }

        private void buttonMaximize_Click(object sender, RoutedEventArgs e)
        {
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.MaximizeTrade, null));
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the asset query window as a modal dialog owned by the main window. ShowDialog
            // blocks this handler until that window closes.
            QueryAsset view = new QueryAsset()
            {
                Owner = Application.Current.MainWindow
            };
            view.ShowDialog();
        }

        private void MenuItem_Buy_Click(object sender, RoutedEventArgs e)
        {
            // Buy acts only while the position list is visible and has a view model. A null
            // message raises nothing. The message data is cast to QuickTradeField and bubbled as
            // QuickTrade.
            if (listViewPosition.Visibility == Visibility.Visible)
            {
                ViewModel.PositionViewModel vm = listViewPosition.DataContext as ViewModel.PositionViewModel;
                if (vm != null)
                {
                    CtrlMessage message = vm.GetQuickBuyMessage();
                    if (message != null)
                    {
                        RaiseQuickTradeEvent((QuickTradeField)message.Data);
                    }
                }
            }
        }

        private void MenuItem_Sell_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors the buy handler, using the sell message from the position view model.
            if (listViewPosition.Visibility == Visibility.Visible)
            {
                ViewModel.PositionViewModel vm = listViewPosition.DataContext as ViewModel.PositionViewModel;
                if (vm != null)
                {
                    CtrlMessage message = vm.GetQuickSellMessage();
                    if (message != null)
                    {
                        RaiseQuickTradeEvent((QuickTradeField)message.Data);
                    }
                }
            }
        }

        /// <summary>
        /// The override is empty, so search responses are ignored by this view.
        /// </summary>
        public override void ResSpOpenSearch(WfDataSet dataset)
        {

        }
    }
}
