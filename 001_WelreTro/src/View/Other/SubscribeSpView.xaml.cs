/*
 * Code-behind that passes key and button events to SubscribeSpViewModel and shows the dialogs the
 * view model asks for. Pressing Enter in the code box resets the form except the symbol and then
 * queries subscription info; the button sends the amount.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Expression;
using Tornenor.Expression.Controls;
using WelreTro.Common;
using WelreTro.ViewModel;

namespace WelreTro.View.Other
{
    /// <summary>
    /// 新股申购
    /// </summary>
    public partial class SubscribeSpView : CommonQuoteView
    {
        private readonly SubscribeSpViewModel _viewModel = new SubscribeSpViewModel();

        public SubscribeSpView()
        {
            InitializeComponent();
            // Copied after InitializeComponent; the same id is the Messenger token below, so
            // dialogs sent for other views are not shown here.
            _viewModel.UniqueId = UniqueId;
            DataContext = _viewModel;
            // The view model asks for the subscription confirmation under this view's UniqueId.
            Messenger.Default.Register<DialogMessage>(this, UniqueId, dlgmsg => SynContext.Post(state =>
                dlgmsg.ProcessCallback(FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.None, null)), null));
        }

        private void textStockCode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                _viewModel.ResetExceptSymbol.Execute(null);
                _viewModel.SendReqSpQuerySubscribeInfo();
                // Marks Enter as handled so it goes no further.
                e.Handled = true;
            }
        }

        private void subscribeButton_Click(object sender, RoutedEventArgs e)
        {
            // An empty amount box sends nothing; the value is formatted with the invariant culture
            // so the decimal point does not depend on the user's locale.
            if (numericUpDownAmount.Value != null)
            {
                _viewModel.SendReqSpNewSubscribe(numericUpDownAmount.Value.Value.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
