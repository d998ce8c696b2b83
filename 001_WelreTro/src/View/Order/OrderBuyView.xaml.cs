/*
 * Code-behind for a buy order entry form. It keeps the symbol, order type, price and quantity
 * inputs in step with the view model ModelOrderBuyView, moves focus from symbol to price to
 * quantity, and submits when Enter is pressed in quantity. Typing exactly six characters in the
 * symbol box runs the model's symbol lookup, and any other length clears the remaining fields.
 * Handlers registered under the view's UniqueId show dialogs for the model and move focus after a
 * flash trade result. Each time the view becomes visible, it either prepares manual entry or runs
 * a pending flash buy stored by SetFlashTrade.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Threading;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Base.API;
using WelreTro.Core;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Expression.Controls;
using Tornenor.Expression;
using GalaSoft.MvvmLight.Threading;

namespace WelreTro.View.Order
{
    /// <summary>
    /// OrderBuyView.xaml 的交互逻辑
    /// </summary>
    public partial class OrderBuyView : WelreTro.Common.CommonQuoteView
    {
        //代码改变事件
        public event SymDelegate SymbolChanged;

        public OrderBuyView()
        {
            InitializeComponent();

            // The model must share this id, because the Messenger handlers below only receive
            // messages sent with the UniqueId token, not messages meant for other order views.
            ModelOrderBuyView.UniqueId = UniqueId;

            // Dialog requests are posted through SynContext so the box is shown on that context,
            // and the user's answer goes back to the sender through ProcessCallback.
            Messenger.Default.Register<DialogMessage>(this, UniqueId, dlgmsg =>
            {
                SynContext.Post(new SendOrPostCallback(delegate(object state)
                {
                    MessageBoxResult result;
                    Window window = Window.GetWindow(this);
                    // Inside a FloatOrder window the box is owned by that window, and elsewhere no
                    // owner is passed. In both branches only the buy prompt caption gets
                    // MsgDirection.Buy.
                    if (window is FloatOrder)
                    {
                        if (dlgmsg.Caption == CoreResource.GetString("F_TORNENOR_ORDERVIEW_PROMPT_BUY"))
                            result = FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.Buy, window);
                        else
                            result = FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.None, window);
                    }
                    else
                    {
                        if (dlgmsg.Caption == CoreResource.GetString("F_TORNENOR_ORDERVIEW_PROMPT_BUY"))
                            result = FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.Buy, null);
                        else
                            result = FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.None, null);
                    }

                    dlgmsg.ProcessCallback(result);
                }), null);
            });

            Messenger.Default.Register<NotificationMessage>(this, UniqueId, message =>
            {
                // After a flash buy, success moves focus to price and failure moves it back to the
                // symbol box; any other notification text is ignored.
                if (message.Notification.Equals("FlashTradeBuyOK"))
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        numericUpDownPrice.Focus();
                    });
                }
                else if (message.Notification.Equals("FlashTradeBuyFail"))
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        textSymbol.Focus();
                    });
                }
            });

            this.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    // ContextIdle priority defers this work until the dispatcher is idle, after
                    // the visibility change has been processed, so the Focus calls target controls
                    // that are now shown.
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(delegate
                    {
                        //闪现买入，闪现买入成功后会设置值为null
                        if (ModelOrderBuyView.TradeField == null)
                        {
                            // This is the manual path: focus the symbol box with its text
                            // selected, clear every other field, then raise SymbolChanged with the
                            // current text so listeners resync.
                            textSymbol.Focus();
                            textSymbol.CaretIndex = textSymbol.Text.Length;
                            textSymbol.SelectAll();
                            ResetExceptSymbol();
                            //纯手动输入
                            if (SymbolChanged != null)
                                SymbolChanged(textSymbol.Text);
                        }
                        else
                        {
                            // This is the pending flash trade path. The flash buy runs once, and
                            // TradeField is then cleared so the next show takes the manual path.
                            // The type returns to index 0, which the combo handler treats as limit
                            // price, and focus goes to quantity.
                            ModelOrderBuyView.FlashBuy.Execute(null);
                            ModelOrderBuyView.TradeField = null;
                            comboBoxType.SelectedIndex = 0;
                            numericUpDownQuantity.Focus();
                        }
                    }));
                }
            };
        }

        /// <summary>
        /// 显示总金额
        /// </summary>
        public void NumericUpDownQuantity_OnApplyTemplateEvent(object sender, RoutedEventArgs e)
        {
            // This handler attaches total-amount behaviour to the inner TextBox of a
            // DoubleUpDownEx. Other senders are ignored, and the hint is only meant to show while
            // that box has focus.
            DoubleUpDownEx doubleUpDownQuantity = sender as DoubleUpDownEx;
            if (doubleUpDownQuantity != null)
            {
                TextBox textBox = doubleUpDownQuantity.GetTextBox();
                textBox.GotFocus += delegate(object _sender, RoutedEventArgs eventArgs)
                {
                    if (ModelOrderBuyView.Price != null && ModelOrderBuyView.Quantity != null)
                    {
                        // The hint appears only when both Price and Quantity are non-null. For
                        // example, price 10.5 and quantity 300 give 3150, formatted to 2 decimal
                        // places by FormatPriceDouble.
                        double tmpvalue = CommonUtil.FormatPriceDouble((double)(ModelOrderBuyView.Price * ModelOrderBuyView.Quantity), 2);
                        aboutTotalMoney.Text = string.Format("预约总金额:{0}元", tmpvalue);
                        aboutTotalMoney.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        aboutTotalMoney.Text = string.Format("");
                        aboutTotalMoney.Visibility = System.Windows.Visibility.Collapsed;
                    }
                };

                // If the text changes while the box is unfocused, for example a value set from
                // code, the hint is hidden instead of recomputed.
                textBox.TextChanged += delegate(object _sender, TextChangedEventArgs eventArgs)
                {
                    if (textBox.IsFocused)
                    {
                        if (ModelOrderBuyView.Price != null && ModelOrderBuyView.Quantity != null)
                        {
                            double tmpvalue = CommonUtil.FormatPriceDouble((double)(ModelOrderBuyView.Price * ModelOrderBuyView.Quantity), 2);
                            aboutTotalMoney.Text = string.Format("预约总金额:{0}元", tmpvalue);
                            aboutTotalMoney.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            aboutTotalMoney.Text = string.Format("");
                            aboutTotalMoney.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        aboutTotalMoney.Text = string.Format("");
                        aboutTotalMoney.Visibility = System.Windows.Visibility.Collapsed;
                    }
                };

                textBox.LostFocus += delegate(object _sender, RoutedEventArgs eventArgs)
                {
                    aboutTotalMoney.Visibility = System.Windows.Visibility.Collapsed;
                };
            }
        }

        public override void Reset()
        {
            // Unlike ResetExceptSymbol, the public Reset also empties the symbol box.
            Reset(String.Empty);
        }

        private void Reset(string symbol)
        {
            textSymbol.Text = symbol;
            ResetExceptSymbol();
        }

        private void ResetExceptSymbol()
        {
            ModelOrderBuyView.ResetExceptSymbol.Execute(null);
        }

        public void SetSymbol(string symbol)
        {
            // An empty symbol only focuses the symbol box. A symbol equal to the current text
            // raises no TextChanged, so the lookup and the focus on price are done here directly.
            // Any other symbol is written into the box, and textSymbol_TextChanged takes over from
            // there.
            if (String.IsNullOrEmpty(symbol))
            {
                textSymbol.Focus();
            }
            else
            {
                if (textSymbol.Text == symbol)
                {
                    ModelOrderBuyView.SymbolInputDone.Execute(null);
                    numericUpDownPrice.Focus();
                }
                else
                    textSymbol.Text = symbol;
            }
        }
        /// <summary>
        /// Only six-character text is returned. For example, "12345" gives an empty string.
        /// </summary>
        public string GetSymbol()
        {
            string symbol = textSymbol.Text;
            if (!string.IsNullOrEmpty(symbol) && symbol.Length == 6)
                return symbol;
            else
                return "";
        }

        /// <summary>
        /// 浮动委托返回的价格
        /// </summary>
        public void SetPrice(string price)
        {
            //价格不可用，转非限价买
            if (!numericUpDownPrice.IsEnabled)
                return;

            // Text that does not parse as a double is ignored, and the price box keeps its value.
            double p;
            if (double.TryParse(price, out p))
            {
                numericUpDownPrice.Focus();
                numericUpDownPrice.Value = p;
                numericUpDownPrice.Focus();
            }
        }

        public void SetFlashTrade(FlashTradeField field)
        {
            // Only the field is stored here. The flash buy runs the next time the view becomes
            // visible.
            ModelOrderBuyView.TradeField = field;
        }

        private void textSymbol_KeyDown(object sender, KeyEventArgs e)
        {
            // With no selection and six or more characters already typed, every key except F1 and
            // F2 is swallowed, which caps the code at six characters. With a selection, typing can
            // replace it. Enter is also marked handled here, but the branch below still runs
            // because it tests e.Key, not e.Handled.
            if (textSymbol.SelectionLength == 0)
            {
                if (textSymbol.Text.Length >= 6)
                {
                    if (e.Key != Key.F1 && e.Key != Key.F2)
                        e.Handled = true;
                }
            }
            if (e.Key == Key.Enter)
            {
                ModelOrderBuyView.SymbolInputDone.Execute(null);
                // When no property is selected or its value is "998", focus goes to price;
                // otherwise it skips to quantity.
                if (ModelOrderBuyView.SelectedProp == null || ModelOrderBuyView.SelectedProp.Value == "998")//新股申购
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
            // SymbolChanged fires on every edit, including partial codes.
            string symbol = textSymbol.Text;
            //手动触发代码改变
            {
                if (SymbolChanged != null)
                    SymbolChanged(symbol);
            }

            // A length of exactly six runs the lookup. Any other length clears the fields and
            // quick prices, for example after deleting one character from a six-character code.
            if (symbol.Length == 6)
            {
                ModelOrderBuyView.SymbolInputDone.Execute(null);
                numericUpDownPrice.Focus();//焦点后置
            }
            else
            {
                ResetExceptSymbol();
                ModelOrderBuyView.SetQuickPrices(null);
            }
        }

        private void numericUpDownPrice_GotFocus(object sender, RoutedEventArgs e)
        {
            // An empty name means the lookup has not filled the form yet, so it is run again.
            if (textName.Text == "")
            {
                ModelOrderBuyView.SymbolInputDone.Execute(null);
            }
        }

        private void numericUpDownPrice_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void numericUpDownQuantity_GotFocus(object sender, RoutedEventArgs e)
        {
            // While the name is still empty, the buyable amount is not requested, only the lookup.
            if (textName.Text == "")
            {
                ModelOrderBuyView.SymbolInputDone.Execute(null);
                return;
            }
            // The buyable amount is requested again every time the quantity box gains focus.
            ModelOrderBuyView.ReqBuyAvailable.Execute(null);
        }

        private void comboBoxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // For any type other than index 0, the price box is disabled and the price is set to 0
            // in both the control and the model before the buyable amount is requested again.
            // Re-enabling the box does not restore the old price.
            if (comboBoxType.SelectedIndex == 0)//限价
            {
                numericUpDownPrice.IsEnabled = true;
            }
            else
            {
                numericUpDownPrice.IsEnabled = false;
                numericUpDownPrice.Value = 0;
                ModelOrderBuyView.Price = 0;
                ModelOrderBuyView.ReqBuyAvailable.Execute(null);
            }
        }

        private void comboBoxType_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Non-limit types skip the disabled price box and go straight to quantity.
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
            if (e.Key == Key.Enter)
            {
                numericUpDownQuantity.Focus();
                e.Handled = true;
            }
        }

        private void numericUpDownQuantity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter submits through the same path as the buy button. The null arguments are
                // safe because buyButton_Click does not read them.
                buyButton_Click(null, null);
                e.Handled = true;
            }
        }

        private void buyButton_Click(object sender, RoutedEventArgs e)
        {
            // A null Value means the box holds no valid number. The order is not sent, and focus
            // goes to the offending box.
            if (numericUpDownPrice.Value == null)
            {
                FXMessageManager.Instance().Show("买入价格请确认为合法数值", CoreResource.GetString("F_TORNENOR_ORDERVIEW_PROMPT_CAPTION"), MessageBoxButton.OK, MessageBoxImage.Hand, MsgDirection.None, null);
                numericUpDownPrice.Focus();
                return;
            }
            if (numericUpDownQuantity.Value == null)
            {
                FXMessageManager.Instance().Show("买入数量请确认为合法数值", CoreResource.GetString("F_TORNENOR_ORDERVIEW_PROMPT_CAPTION"), MessageBoxButton.OK, MessageBoxImage.Hand, MsgDirection.None, null);
                numericUpDownQuantity.Focus();
                return;
            }
            // After the order is sent, the symbol text is selected so the next typed code replaces
            // it.
            ModelOrderBuyView.OrderInsert.Execute(null);
            textSymbol.Focus();//focus on symbol input
            textSymbol.SelectAll();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            double d;
            // Clicking the available figure copies it into quantity, but only when its text parses
            // as a number.
            if (double.TryParse(textAvailable.Text, out d))
            {
                numericUpDownQuantity.Value = d;
                numericUpDownQuantity.Focus();
            }
        }

        private void OnRefresh(object sender, RoutedEventArgs e)
        {
            // The assets are queried, LastPrice is set to -999, and the price shown in the control
            // is copied into the model. This happens before the buyable request, so that request
            // uses the displayed price.
            ModelOrderBuyView.ReqQueryAsset.Execute(null);
            ModelOrderBuyView.LastPrice = -999;
            ModelOrderBuyView.Price = numericUpDownPrice.Value;
            ModelOrderBuyView.ReqBuyAvailable.Execute(null);
        }
    }
}
