/*
 * An order window tied to the fund account of the user logged in when it is created. It can open
 * prefilled with a flash trade, closes on Escape, and unregisters its order view when closed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Expression.Controls;
using GalaSoft.MvvmLight.Messaging;
using WelreTro.Common;
using WelreTro.Core;

namespace WelreTro.View.OrderSp
{
    /// <summary>
    ///     FlashOrderSp.xaml 的交互逻辑
    /// </summary>
    public partial class FlashOrderSp : FXWindow
    {
        public FlashOrderSp()
        {
            InitializeComponent();
            // FundAccount is read once here; MultiTradeContainer compares it with container keys
            // to show, hide or close this window.
            FundAccount = CoreCache.Instance().CurrentUserInfo[TransferTradeField.THIRD_SYSTEM_ID];
        }

        public FlashOrderSp(FlashTradeField? field)
        {
            InitializeComponent();
            FundAccount = CoreCache.Instance().CurrentUserInfo[TransferTradeField.THIRD_SYSTEM_ID];
            // A null field opens an empty order view.
            if (field != null)
            {
                OrderView.QuickTrade(field.Value);
            }
        }

        public string FundAccount { get; set; }

        #region 事件

        protected override void OnClosed(EventArgs e)
        {
            // The order view is unregistered before the base close handling runs.
            OrderView.UnRegister();
            base.OnClosed(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                Close();
            }
            base.OnKeyDown(e);
        }

        #endregion
    }
}
