/*
 * Hosts an order view in a window and passes ticks and quick-trade fields on to OrderView. It
 * calls OrderView.UnRegister when the window closes, and Escape closes the window. A side panel is
 * shown and hidden by the "OpenViewStoryboard" and "CloseViewStoryboard" resources, and each
 * storyboard's Completed handler swaps which of the open and close buttons is visible.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Expression.Controls;

namespace WelreTro.View.Order
{
    /// <summary>
    /// FloatOrder.xaml 的交互逻辑
    /// </summary>
    public partial class FloatOrder : FXWindow
    {
        /// <summary>
        /// FloatOrder
        /// </summary>
        public FloatOrder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// FloatOrder.
        /// </summary>
        public FloatOrder(FlashTradeField? field)
        {
            InitializeComponent();

            // The nullable field lets callers open the window empty. A field is passed to
            // QuickTrade at construction only when one is supplied.
            if (field != null)
            {
                OrderView.QuickTrade(field.Value);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // This runs on every close, including the close started by Escape in OnKeyDown.
            OrderView.UnRegister();
            base.OnClosed(e);
        }

        public void GotTick(Tick tick, bool isAutoPush)
        {
            OrderView.GotTick(tick, isAutoPush);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Handled is set before Close so later handlers that check it skip the key.
                // base.OnKeyDown still runs afterwards.
                e.Handled = true;
                Close();
            }
            base.OnKeyDown(e);
        }

        private void StoryboardClose_Completed(object sender, EventArgs e)
        {
            // The buttons are swapped only when an animation finishes, so the clicked button stays
            // visible while it plays.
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
            //执行关闭动画
            var sb = FindResource("CloseViewStoryboard") as Storyboard;
            // FindResource throws if the key is not found. If the resource is not a Storyboard,
            // the as-cast yields null and Begin is skipped.
            sb?.Begin();
        }

        private void ButtonOpenPanel_OnClick(object sender, RoutedEventArgs e)
        {
            //执行打开动画
            var sb = FindResource("OpenViewStoryboard") as Storyboard;
            sb?.Begin();
        }

        private void OnQueryOrderViewQuickTrade(object sender, QuickTradeEventArgs args)
        {
            OrderView.QuickTrade(args.Field);
            // Marking the routed event handled stops it from travelling further once this window
            // has applied the field.
            args.Handled = true;
        }
    }
}
