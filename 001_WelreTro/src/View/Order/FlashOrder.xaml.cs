/*
 * Hosts an order view in a window that opens either blank or prefilled with a flash-trade field.
 * It unhooks the view when the window closes and closes on Escape.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tornenor.Expression.Controls;
using Tornenor.Base.Common;
using GalaSoft.MvvmLight.Messaging;

namespace WelreTro.View.Order
{
    /// <summary>
    /// FlashOrder.xaml 的交互逻辑
    /// </summary>
    public partial class FlashOrder : FXWindow
    {
        public FlashOrder()
        {
            InitializeComponent();
        }

        public FlashOrder(FlashTradeField? field)
        {
            InitializeComponent();
            // A null field leaves the view blank. Otherwise the nullable value is unwrapped and
            // passed to the view's quick-trade setup.
            if (field != null)
                OrderView.QuickTrade((FlashTradeField)field);
        }

        protected override void OnClosed(EventArgs e)
        {
            // The view is unregistered before the base close handling runs.
            OrderView.UnRegister();
            base.OnClosed(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Marking the key handled stops it from travelling further once the window closes.
                e.Handled = true;
                this.Close();
            }
            base.OnKeyDown(e);
        }
    }
}
