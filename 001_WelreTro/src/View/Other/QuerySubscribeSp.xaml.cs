/*
 * Shows a subscription history window with three tabs: subscribe, distribution and success. Each
 * tab has its own list and its own view-model request. Click marks one tab button, shows only its
 * list and sends that tab's query, and refresh re-sends the query for whichever list is visible. A
 * broadcast refresh message triggers the same refresh, but only while the logged-in fund account
 * matches the one captured when the view was built. The close, minimise and maximise buttons
 * forward window commands to MessageCenter.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Windows;
using System.Windows.Controls;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using WelreTro.Common;
using WelreTro.Core;
using WelreTro.ViewModel;
using TornenorControl;

namespace WelreTro.View.Other
{
    /// <summary>
    /// QuerySubscribeSp.xaml 的交互逻辑
    /// </summary>
    public partial class QuerySubscribeSp : CommonQuoteView
    {
        private QuerySubscribeSpViewModel ViewModel { get; set; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QuerySubscribeSp()
        {
            InitializeComponent();
            
            // The view model gets this view's UniqueId so its requests carry the same identity as
            // the view.
            this.ViewModel = new QuerySubscribeSpViewModel();
            this.DataContext = ViewModel;
            this.ViewModel.UniqueId = this.UniqueId;
            // The fund account is read once here. Later account switches do not update it, which
            // is what the message filter below relies on.
            this.FundAccount = CoreCache.Instance().CurrentUserInfo[RspMsgFieldDef.FundAccount];

            this.IsVisibleChanged += (sender, e) =>
                {
                    if ((bool)e.NewValue)
                    {
                        // The subscribe tab is opened only when no tab is marked, which in
                        // practice means the first show. Later shows keep the tab the user last
                        // chose and do not re-query.
                        if (!buttonHisSubscribe.Marked && !buttonHisDistribution.Marked && !buttonHisSuccess.Marked)
                        {
                            Click(buttonHisSubscribe, null);

                        }
                    }
                };           
            Messenger.Default.Register<CtrlMessage>(this, (message) =>
            {
                if (message.Type == MessageType.RefreshCurQuerySpSubscribe)
                {
                    // The message can arrive off the UI thread, so the refresh, which reads
                    // control visibility, is marshalled to the UI first.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // A view created under a different fund account ignores the message, so it
                        // never refreshes with another account's data.
                        if (FundAccount == CoreCache.Instance().CurrentUserInfo[RspMsgFieldDef.FundAccount])
                        {
                            refresh_Click(null,null);
                        }
                    });
                }
            });
             
        }
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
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

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            // Click keeps exactly one list visible, so normally one request goes out. If no tab
            // was ever selected, nothing is sent.
            if (listViewHisSubscribe.Visibility == Visibility.Visible)
            {
                ViewModel.SendReqSpQuerySubscribe();
            }
            if (listViewHisDistribution.Visibility == Visibility.Visible)
            {
                ViewModel.SendReqSpQuerySubscribeDistribution();
            }
            if (listViewHisSuccess.Visibility == Visibility.Visible)
            {
                ViewModel.SendReqSpQuerySubscribeSuccess();
            }
        }
	
	#region Tag Page
        private void Click(object sender, RoutedEventArgs e)
        {
            // Any sender other than the three tab buttons, including null, falls through all
            // branches and changes nothing.
            UserButton senderButton = sender as UserButton;
            if (senderButton == buttonHisSubscribe)
            {
                // Each branch sets all three marks and all three visibilities, so exactly one tab
                // stays marked and visible no matter which tab was active before.
                buttonHisSubscribe.Marked = true;
                buttonHisDistribution.Marked = false;
                buttonHisSuccess.Marked = false;

                listViewHisSubscribe.Visibility = Visibility.Visible;
                listViewHisDistribution.Visibility = Visibility.Collapsed;
                listViewHisSuccess.Visibility = Visibility.Collapsed;
                ViewModel.SendReqSpQuerySubscribe();
            }
            else if (senderButton == buttonHisDistribution)
            {
                buttonHisSubscribe.Marked = false;
                buttonHisDistribution.Marked = true;
                buttonHisSuccess.Marked = false;
                listViewHisSubscribe.Visibility = Visibility.Collapsed;
                listViewHisDistribution.Visibility = Visibility.Visible;
                listViewHisSuccess.Visibility = Visibility.Collapsed;
                ViewModel.SendReqSpQuerySubscribeDistribution();
            }
            else if (senderButton == buttonHisSuccess)
            {
                buttonHisSubscribe.Marked = false;
                buttonHisDistribution.Marked = false;
                buttonHisSuccess.Marked = true;

                listViewHisSubscribe.Visibility = Visibility.Collapsed;
                listViewHisDistribution.Visibility = Visibility.Collapsed;
                listViewHisSuccess.Visibility = Visibility.Visible;
                ViewModel.SendReqSpQuerySubscribeSuccess();
            }
        }

        #endregion
    }
}
