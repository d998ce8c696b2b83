/*
 * Handles the form for entering a sell order: symbol box, order-type combo, price and quantity
 * boxes, and a sell button. Keyboard and focus events drive the view model's commands:
 * SymbolInputDone, ResetExceptSymbol, FlashSell and OrderInsert. Enter moves focus from the symbol
 * to price or quantity, and then submits the order. Dialog and focus requests arrive through the
 * default Messenger, registered under this view's UniqueId. A flash-trade field stored by
 * SetFlashTrade is applied, and then cleared, the next time the view becomes visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Order;
using Tornenor.Expression;
using Tornenor.Expression.Controls;
using WelreTro.Common;
using WelreTro.ViewModel;

namespace WelreTro.View.Order
{
    /// <summary>
    /// OrderSellView.xaml 的交互逻辑
    /// </summary>
    public partial class OrderSellView
    {
        /// <summary>
        /// OrderSellView
        /// </summary>
        public OrderSellView()
        {
            InitializeComponent();
            // The view model gets the same id used as the token in the Register calls below, and
            // those registrations receive only messages sent with this token.
            ModelOrderSellView.UniqueId = UniqueId;
            Messenger.Default.Register<DialogMessage>(this, UniqueId, dlgmsg =>
            {
                // The dialog is shown inside SynContext.Post, and the user's answer is returned to
                // the sender through ProcessCallback, not as a return value.
                SynContext.Post(state =>
                {
                    var parent = Window.GetWindow(this);
                    // There are four cases. Inside a FloatOrder, that window is passed as the
                    // dialog's owner; otherwise null is passed. A caption equal to the localized
                    // "ConfirmThisTrade" string gets MsgDirection.Sell, and any other caption gets
                    // MsgDirection.None.
                    var result = !(parent is FloatOrder)
                        ? (dlgmsg.Caption == CoreResource.GetString("ConfirmThisTrade") ? FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.Sell, null) : FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.None, null))
                        : (dlgmsg.Caption == CoreResource.GetString("ConfirmThisTrade") ? FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.Sell, parent) : FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.None, parent));
                    dlgmsg.ProcessCallback(result);
                }, null);
            });

            Messenger.Default.Register<NotificationMessage>(this, UniqueId, (message) =>
            {
                if (message.Notification.Equals("ResetAndSetFocusToPrice"))
                {
                    // CheckBeginInvokeOnUI runs the focus change at once on the UI thread, or
                    // queues it there if the message came from another thread. Notifications other
                    // than these two names are ignored.
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        numericUpDownPrice.Focus();
                    });
                }
                else if (message.Notification.Equals("SetFocusToSymbol"))
                {
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        textSymbol.Focus();
                    });
                }
            });

            IsVisibleChanged += (sender, e) =>
            {
                // Only a change to visible triggers work; hiding the view does nothing.
                if ((bool)e.NewValue)
                {
                    // ContextIdle priority waits until higher-priority dispatcher work such as
                    // input and rendering is done, so focus is set after the view is shown.
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(() =>
                    {
                        // With no pending flash trade, the symbol box is focused and selected, the
                        // other fields are cleared, and SymbolChanged is raised with the current
                        // text. Otherwise FlashSell runs and the field is cleared so it applies
                        // only once. Type index 0 is then selected, which enables the price box,
                        // and focus moves to quantity.
                        if (ModelOrderSellView.TradeField == null)
                        {
                            textSymbol.Focus();
                            textSymbol.CaretIndex = textSymbol.Text.Length;
                            textSymbol.SelectAll();
                            ResetExceptSymbol();
                            // This return leaves only the dispatched lambda.
                            if (SymbolChanged == null) return;
                            SymbolChanged(textSymbol.Text);
                        }
                        else
                        {
                            ModelOrderSellView.FlashSell.Execute(null);
                            ModelOrderSellView.TradeField = null;
                            comboBoxType.SelectedIndex = 0;
                            numericUpDownQuantity.Focus();
                        }
                    }));
                }
            };
        }

        /// <summary>
        /// Raised with the symbol text on every text change, and when the view becomes visible
        /// without a flash trade.
        /// </summary>
        public event SymDelegate SymbolChanged;

        public override void Reset()
        {
            Reset(string.Empty);
        }

        private void Reset(string symbol)
        {
            // If the text actually changes, textSymbol_TextChanged also runs and clears the other
            // fields before ResetExceptSymbol runs here.
            textSymbol.Text = symbol;
            ResetExceptSymbol();
        }

        private void ResetExceptSymbol()
        {
            ModelOrderSellView.ResetExceptSymbol.Execute(null);
        }

        public void SetSymbol(string symbol)
        {
            if (string.IsNullOrEmpty(symbol))
            {
                //symbol为空，则直接执行选择symbol
                textSymbol.Focus();
            }
            else
            {
                if (textSymbol.Text == symbol)
                {
                    //值一样不会引发 TextChanged，因此主动调用 SymbolInputDone
                    ModelOrderSellView.SymbolInputDone.Execute(null);
                    //光标跳到商品价格
                    numericUpDownPrice.Focus();
                }
                else
                {
                    // A different value raises TextChanged, so textSymbol_TextChanged decides what
                    // runs next. For example, a six-character symbol triggers SymbolInputDone and
                    // moves focus to price.
                    textSymbol.Text = symbol;
                }
            }
        }

        public string GetSymbol()
        {
            var symbol = textSymbol.Text;
            // Only six-character text counts as a complete symbol. For example, "12345" returns an
            // empty string, while a six-character text is returned unchanged.
            return (!String.IsNullOrEmpty(symbol) && symbol.Length == 6) ? symbol : string.Empty;
        }

        public void SetPrice(string price)
        {
            // Ignored while the price box is disabled, which happens for any order type other than
            // index 0. Text that does not parse as a double is also ignored.
            if (!numericUpDownPrice.IsEnabled) return;
            double d;
            if (double.TryParse(price, out d))
            {
                numericUpDownPrice.Focus();
                numericUpDownPrice.Value = d;
                numericUpDownPrice.Focus();
            }
        }


        public void SetFlashTrade(FlashTradeField field)
        {
            // The field is only stored here; FlashSell runs the next time the view becomes
            // visible.
            ModelOrderSellView.TradeField = field;
        }

        private void textSymbol_KeyDown(object sender, KeyEventArgs e)
        {
            //判断长度
            if (textSymbol.SelectionLength == 0 && textSymbol.Text.Length >= 6 && e.Key != Key.F1 && e.Key != Key.F2)
            {
                e.Handled = true;
            }

            if (e.Key == Key.Return)
            {
                ModelOrderSellView.SymbolInputDone.Execute(null);
                // With no selected property, or when it equals PublicResource.IsForeignExchange,
                // focus goes to price; otherwise price is skipped and focus goes to quantity.
                if (ModelOrderSellView.SelectedProp == null ||
                    ModelOrderSellView.SelectedProp.Value == PublicResource.IsForeignExchange)
                {
                    numericUpDownPrice.Focus();
                }
                else
                {
                    numericUpDownQuantity.Focus();
                }
                e.Handled = true;
            }
        }

        private void textSymbol_TextChanged(object sender, TextChangedEventArgs e)
        {
            string symbol = textSymbol.Text;
            if (SymbolChanged != null)
            {
                // Raised for every edit, before the length check, so listeners also see partial
                // symbols.
                SymbolChanged(symbol);
            }
            // Exactly six characters finishes input and moves to price. Any other length clears
            // the other fields and passes null to SetQuickPrices.
            if (symbol.Length == 6)
            {
                ModelOrderSellView.SymbolInputDone.Execute(null);
                numericUpDownPrice.Focus();
            }
            else
            {
                ResetExceptSymbol();
                ModelOrderSellView.SetQuickPrices(null);
            }
        }

        private void numericUpDownPrice_GotFocus(object sender, RoutedEventArgs e)
        {
            // If the name box is still empty when price gets focus, SymbolInputDone runs again.
            // This covers a symbol that never passed through Enter or a six-character TextChanged.
            if (textName.Text == "")
            {
                ModelOrderSellView.SymbolInputDone.Execute(null);
            }
        }

        private void numericUpDownQuantity_GotFocus(object sender, RoutedEventArgs e)
        {
            if (textName.Text == "")
            {
                ModelOrderSellView.SymbolInputDone.Execute(null);
            }
        }

        private void comboBoxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxType.SelectedIndex == 0)
            {
                // Index 0 is the only type with an editable price. Other types disable the box and
                // set it to 0.0, so the price check in sellButton_Click still passes.
                numericUpDownPrice.IsEnabled = true;
            }
            else
            {
                numericUpDownPrice.IsEnabled = false;
                numericUpDownPrice.Value = 0.0;
            }
        }

        private void comboBoxType_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // For types other than index 0, Enter skips the disabled price box.
                if (comboBoxType.SelectedIndex == 0)
                {
                    numericUpDownPrice.Focus();
                }
                else
                {
                    numericUpDownQuantity.Focus();
                }
                e.Handled = true;
            }
        }

        private void numericUpDownPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                numericUpDownQuantity.Focus();
                e.Handled = true;
            }
        }

        private void numericUpDownQuantity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the quantity box submits the order. Null arguments are passed because
                // the handler does not read them.
                sellButton_Click(null, null);
                e.Handled = true;
            }
        }

        private void sellButton_Click(object sender, RoutedEventArgs e)
        {
            // Price is checked first, then quantity. The first empty one shows a notice, gets
            // focus, and stops the order.
            if (!numericUpDownPrice.Value.HasValue)
            {
                FXMessageManager.Instance().Show("PriceCannotbeEmpty", CoreResource.GetString("Notify"), MessageBoxButton.OK, MessageBoxImage.Hand, MsgDirection.None, null);
                numericUpDownPrice.Focus();
                return;
            }

            if (!numericUpDownQuantity.Value.HasValue)
            {
                FXMessageManager.Instance().Show("VolumeCannotbeEmpty", CoreResource.GetString("Notify"), MessageBoxButton.OK, MessageBoxImage.Hand, MsgDirection.None, null);
                numericUpDownQuantity.Focus();
                return;
            }

            // The form is not cleared here. The symbol is focused and fully selected, so the next
            // symbol typed replaces it.
            ModelOrderSellView.OrderInsert.Execute(null);

            //设置焦点并全选
            textSymbol.Focus();
            textSymbol.SelectAll();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            double asset;
            // A click copies the number shown in textAvailable into quantity; for example, "1200"
            // becomes 1200. Text that is not a number leaves quantity unchanged.
            if (double.TryParse(textAvailable.Text, out asset))
            {
                numericUpDownQuantity.Value = asset;
                numericUpDownQuantity.Focus();
            }
        }
    }
}
