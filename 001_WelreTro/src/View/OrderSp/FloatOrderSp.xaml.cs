/*
 * A floating order window with the same fund-account binding, quick-trade prefill and Escape
 * handling as FlashOrderSp, plus tick forwarding to its order view and a collapsible panel. The
 * panel's open and close buttons start storyboards taken from resources. Each storyboard's
 * Completed handler swaps which button is visible, so the buttons change only after the animation
 * ends.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Expression.Controls;
using GalaSoft.MvvmLight.Messaging;
using WelreTro.Common;
using WelreTro.Core;

namespace WelreTro.View.OrderSp
{
    /// <summary>
    ///     FloatOrderSp.xaml 的交互逻辑
    /// </summary>
    public partial class FloatOrderSp : FXWindow
    {
        public FloatOrderSp()
        {
            InitializeComponent();
            FundAccount = CoreCache.Instance().CurrentUserInfo[TransferTradeField.THIRD_SYSTEM_ID];
        }

        public FloatOrderSp(FlashTradeField? field)
        {
            InitializeComponent();
            // FundAccount is captured at construction from the current user info.
            // MultiTradeContainer matches it when it shows, hides or closes float windows.
            FundAccount = CoreCache.Instance().CurrentUserInfo[TransferTradeField.THIRD_SYSTEM_ID];
            if (field != null)
            {
                OrderView.QuickTrade(field.Value);
            }
        }
        public string FundAccount { get; set; }

        #region 事件

        protected override void OnClosed(EventArgs e)
        {
            OrderView.UnRegister();
            base.OnClosed(e);
        }

        public void GotTick(Tick tick, bool isAutoPush)
        {
            // Ticks and the auto-push flag are passed through unchanged to the order view.
            OrderView.GotTick(tick, isAutoPush);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape is marked handled and closes the window; base key handling still runs
                // afterwards.
                e.Handled = true;
                Close();
            }
            base.OnKeyDown(e);
        }

        private void StoryboardClose_Completed(object sender, EventArgs e)
        {
            ButtonOpenPanel.Visibility = Visibility.Visible;
            ButtonClosePanel.Visibility = Visibility.Collapsed;
        }

        private void StoryboardOpen_Completed(object sender, EventArgs e)
        {
            ButtonOpenPanel.Visibility = Visibility.Collapsed;
            ButtonClosePanel.Visibility = Visibility.Visible;
        }

        private void ButtonClosePanel_OnClick(object sender, RoutedEventArgs e)
        {
            // If the resource is not a Storyboard, the cast yields null and the click does
            // nothing.
            var storyboard = FindResource("ClosePanelStoryboard") as Storyboard;
            if (storyboard != null)
            {
                storyboard.Begin();
            }
        }

        private void ButtonOpenPanel_OnClick(object sender, RoutedEventArgs e)
        {
            var storyboard = FindResource("OpenPanelStoryboard") as Storyboard;
            if (storyboard != null)
            {
                storyboard.Begin();
            }
        }

        #endregion

        private void OnQueryOrderViewQuickTrade(object sender, QuickTradeEventArgs args)
        {
            // Setting Handled after filling the order view stops the routed quick-trade event from
            // reaching further handlers.
            OrderView.QuickTrade(args.Field);
            args.Handled = true;
        }
    }
}
