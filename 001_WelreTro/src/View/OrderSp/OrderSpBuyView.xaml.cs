/*
 * Code-behind for a buy-order entry form whose order state and commands live in ModelOrderBuyView.
 * Typing a symbol, pressing Enter, changing the price type or focusing a field moves focus through
 * symbol, type, price and quantity and runs model commands such as SymbolInputDone and
 * ReqBuyAvailable. A six-character symbol requests the quote, and shorter text clears the model
 * except the symbol. Dialog and notification messages tagged with UniqueId arrive through the
 * MvvmLight Messenger and become message boxes or focus changes on the UI thread. The buy button
 * checks price, CanSubmit and quantity before OrderInsert.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelreTro.Common;
using WelreTro.Core;
using GalaSoft.MvvmLight.Messaging;
using WelreTro.ViewModel;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Util;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Expression;
using Tornenor.Expression.Controls;

namespace WelreTro.View.OrderSp
{
    public partial class OrderSpBuyView : CommonQuoteView
    {
        /// <summary>
        /// Copying UniqueId into the model gives it the same token these Messenger registrations
        /// use, so only messages sent with that token reach this view's handlers.
        /// </summary>
        public OrderSpBuyView()
        {
            InitializeComponent();
            // Index 0 is the only type that keeps the price box enabled in
            // comboBoxType_SelectionChanged.
            comboBoxType.SelectedIndex = 0;
            ModelOrderBuyView.UniqueId = UniqueId;
            Messenger.Default.Register<DialogMessage>(this, UniqueId, (dlgmsg) =>
            {
                // Posting to SynContext shows the box after the sender's Messenger call returns,
                // so the sender learns the user's choice only through ProcessCallback.
                SynContext.Post((state) =>
                {
                    var win = Window.GetWindow(this);
                    MessageBoxResult result;
                    // Inside a FloatOrderSp window the box is owned by that window, elsewhere the
                    // owner is null; messages captioned CaptionNotify use MsgDirection.Buy and all
                    // others MsgDirection.None.
                    if (win is FloatOrderSp)
                        result = dlgmsg.Caption == CoreResource.GetString("CaptionNotify") ? FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.Buy, win) : FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.None, win);
                    else
                        result = dlgmsg.Caption == CoreResource.GetString("CaptionNotify") ? FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.Buy, null) : FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.None, null);
                    dlgmsg.ProcessCallback(result);
                }, null);
            });

            Messenger.Default.Register<NotificationMessage>(this, UniqueId, (message) =>
                {
                    // CheckBeginInvokeOnUI runs the focus change at once on the UI thread and
                    // queues it from any other thread.
                    if (message.Notification.Equals(NotifyType.ED_LINK_MI))
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            numericUpDownPrice.Focus();
                        });
                    else if (message.Notification.Equals(NotifyType.LINK_MI_BACK))
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            textSymbol.Focus();
                        });
                });

            //当快速下单界面显示时，自动搜索当前品种
            this.IsVisibleChanged += (sender, e) =>
            {
                // Only becoming visible acts; ContextIdle priority waits until layout and
                // rendering finish, so Focus lands on a shown control.
                if ((bool)e.NewValue)
                    Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Action) (() =>
                        {
                            var ftf = ModelOrderBuyView.TradeField;
                            // With no pending TradeField, the symbol is selected and subscribers
                            // get its current text, so they can search for the current product
                            // again.
                            if (ftf == null)
                            {
                                textSymbol.Focus();
                                textSymbol.CaretIndex = textSymbol.Text.Length;
                                textSymbol.SelectAll();
                                if(up!=null)
                                    up(textSymbol.Text);
                            }
                            else
                            {
                                // A pending TradeField is executed once through FlashBuy, then
                                // cleared so the next show does not repeat it, and the type
                                // returns to the editable-price choice.
                                ModelOrderBuyView.FlashBuy.Execute(null);
                                ModelOrderBuyView.TradeField = null;
                                comboBoxType.SelectedIndex = 0;
                                numericUpDownQuantity.Focus();
                            }
                        }));

            };
        }

        /// <summary>
        /// Forwards subscriptions to the private up event, which fires on every symbol text change
        /// and when the view is shown without a TradeField.
        /// </summary>
        public event SymDelegate SymbolChanged
        {
            add{ up += value; }
            remove { up -= value; }
        }

        /// <summary>
        /// Hooked to template application because the inner TextBox only exists then; the hint
        /// shows the estimated total Price times Quantity while the quantity box has focus.
        /// </summary>
        public void NumericUpDownQuantity_OnApplyTemplateEvent(object sender, RoutedEventArgs e)
        {
            var control=sender as DoubleUpDownEx;
            if (control != null)
            {
                var textBox = control.GetTextBox();
                textBox.GotFocus += (_sender, eventArgs) =>
                {
                    if (ModelOrderBuyView.Price != null && ModelOrderBuyView.Quantity != null)
                    {
                        // For example, Price 10.5 and Quantity 200 give 2100, rounded to two
                        // digits and placed into the localized hint string.
                        var myValue =CommonUtil.FormatPriceDouble((double)(ModelOrderBuyView.Price * ModelOrderBuyView.Quantity), 2);
                        aboutTotalMoney.Text =string.Format(CoreResource.GetString("OrderSpBuyView_numericUpDownQuantity_GotFocus"), myValue);
                        aboutTotalMoney.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        aboutTotalMoney.Text = string.Format("");
                        aboutTotalMoney.Visibility = Visibility.Hidden;
                    }
                };
                textBox.TextChanged+=(_sender, eventArgs) =>
                {
                    // Text changes while the box is unfocused hide the hint, so values set from
                    // code never show a stale total.
                    if (textBox.IsFocused)
                    {
                        if (ModelOrderBuyView.Price != null && ModelOrderBuyView.Quantity != null)
                        {
                            var myValue = CommonUtil.FormatPriceDouble((double)(ModelOrderBuyView.Price * ModelOrderBuyView.Quantity),2);
                            aboutTotalMoney.Text =string.Format(CoreResource.GetString("OrderSpBuyView_numericUpDownQuantity_GotFocus"), myValue);
                            aboutTotalMoney.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            aboutTotalMoney.Text = string.Format("");
                            aboutTotalMoney.Visibility = Visibility.Hidden;
                        }
                    }else
                    {
                        aboutTotalMoney.Text = string.Format("");
                        aboutTotalMoney.Visibility = Visibility.Hidden;
                    }
                };
                textBox.LostFocus += (_sender, eventArgs) =>
                {
                    aboutTotalMoney.Visibility = Visibility.Hidden;
                };
            }
        }

        private event SymDelegate up;

        /// <summary>
        /// Setting an empty symbol also raises textSymbol_TextChanged, which, for text shorter than
        /// six characters, resets the model and clears quick prices before ResetExceptSymbol runs
        /// again.
        /// </summary>
        public override void Reset()
        {
            Reset(string.Empty);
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

        /// <summary>
        /// An empty symbol only focuses the symbol box and leaves TradeField unchanged.
        /// </summary>
        public void SetSymbol(string symbol, FlashTradeField? field)
        {
            if (string.IsNullOrEmpty(symbol))
            {
                textSymbol.Focus();
                return;
            }

            ModelOrderBuyView.TradeField = field;
            // An unchanged Text raises no TextChanged event, so the quote request and focus move
            // are done here directly; a new symbol is handled by textSymbol_TextChanged.
            if (textSymbol.Text == symbol)
            {
                ModelOrderBuyView.SymbolInputDone.Execute(null);
                numericUpDownPrice.Focus();
                return;
            }
            textSymbol.Text = symbol;
        }

        public string GetSymbol()
        {
            string symbol = textSymbol.Text;
            // Six characters is the same completeness rule textSymbol_TextChanged uses to request
            // a quote.
            if (!string.IsNullOrEmpty(symbol) && symbol.Length == 6)
                return symbol;
            return string.Empty;
        }

        public void SetPrice(string price)
        {
            // A disabled price box means a non-zero type, whose price comes from UpPrice, so
            // outside prices are ignored; unparsable text is ignored as well.
            if (!numericUpDownPrice.IsEnabled)
                return;

            double price2;
            if (double.TryParse(price, out price2))
            {
                numericUpDownPrice.Focus();
                numericUpDownPrice.Value = price2;
                numericUpDownPrice.Focus();
            }
        }

        public void SetFlashTrade(FlashTradeField field)
        {
            ModelOrderBuyView.TradeField = field;
        }

        private void textSymbol_KeyDown(object sender, KeyEventArgs e)
        {
            // With no selection and six or more characters, keys are swallowed so the code cannot
            // grow past six; F1 and F2 pass through, and a selection lets typing replace text.
            if (textSymbol.SelectionLength == 0 && textSymbol.Text.Length >= 6 && e.Key != Key.F1 && e.Key != Key.F2)
            {
                e.Handled = true;
            }

            if (e.Key == Key.Return)//这里原本是keydown感觉不知道为什么不能用keyup
            {
                // 当按下ENTER时，请求行情
                ModelOrderBuyView.SymbolInputDone.Execute(null);
                // A missing SelectedProp or the value "998" sends focus to price, any other value
                // skips to quantity.
                if (ModelOrderBuyView.SelectedProp == null || ModelOrderBuyView.SelectedProp.Value == "998")
                    numericUpDownPrice.Focus();
                else
                    numericUpDownQuantity.Focus();
                e.Handled = true;
            }

        }

        private void textSymbol_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Subscribers get every change, including incomplete codes.
            var symbol = textSymbol.Text;
            if (up != null)
                up(symbol);
            if (symbol.Length == 6)
            {
                // 当代码填写完整时，请求行情
                ModelOrderBuyView.SymbolInputDone.Execute(null);
                numericUpDownPrice.Focus();
            }
            else
            {
                // 当代码不完整时，清空行情数
                ResetExceptSymbol();
                ModelOrderBuyView.SetQuickPrices(null);
            }
        }

        private void numericUpDownPrice_GotFocus(object sender, RoutedEventArgs e)
        {
            // An empty name means no quote has loaded yet, so entering the price retries the
            // request.
            if (textName.Text == "")
                ModelOrderBuyView.SymbolInputDone.Execute(null);
        }

        private void numericUpDownPrice_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void numericUpDownQuantity_GotFocus(object sender, RoutedEventArgs e)
        {
            // Without a loaded quote only the quote is requested; the buy-available query waits
            // until a later focus.
            if (textName.Text == "")
            {
                ModelOrderBuyView.SymbolInputDone.Execute(null);
                return;
            }


            ModelOrderBuyView.ReqBuyAvailable.Execute(null);
        }
        private void comboBoxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxType.SelectedIndex == 0)
            {
                numericUpDownPrice.IsEnabled = true;
                return;
            }


            // Non-zero types lock the price to UpPrice and write it into the model directly, then
            // refresh the available quantity for that price.
            numericUpDownPrice.IsEnabled = false;
            numericUpDownPrice.Value = ModelOrderBuyView.UpPrice;
            ModelOrderBuyView.Price = ModelOrderBuyView.UpPrice;
            ModelOrderBuyView.ReqBuyAvailable.Execute(null);
        }

        private void comboBoxType_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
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
                // Enter in the quantity box submits exactly like clicking the buy button.
                buyButton_Click(null, null);
                e.Handled = true;
            }
        }

        private void buyButton_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order price, CanSubmit, quantity; the first failure shows a warning,
            // focuses the field to fix and stops.
            var pv = numericUpDownPrice.Value;
            if (pv == null)
            {
                FXMessageManager.Instance().Show(CoreResource.GetString("txt_quote_nopricetip"), CoreResource.GetString("CaptionWarning"), MessageBoxButton.OK, MessageBoxImage.Hand, MsgDirection.None, null);
                numericUpDownPrice.Focus();
                return;
            }

            if (ModelOrderBuyView.CanSubmit() == false)
            {
                FXMessageManager.Instance().Show(CoreResource.GetString("txt_quote_lasttradetip"),
                    CoreResource.GetString("CaptionWarning"), MessageBoxButton.OK, MessageBoxImage.Hand, MsgDirection.None, null);
                numericUpDownPrice.Focus();
                return;
            }

            if (numericUpDownQuantity.Value == null)
            {
                FXMessageManager.Instance().Show(CoreResource.GetString("txt_quote_noamounttip"),
                    CoreResource.GetString("CaptionWarning"), MessageBoxButton.OK, MessageBoxImage.Hand, MsgDirection.None, null);
                numericUpDownQuantity.Focus();
                return;
            }

            ModelOrderBuyView.OrderInsert.Execute(null);

            // After submitting, the symbol is selected so the next code typed replaces it.
            textSymbol.Focus();
            textSymbol.SelectAll();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            double amount;
            // Clicking the available-amount area copies its number into quantity; text that does
            // not parse leaves quantity unchanged.
            if (double.TryParse(textAvailable.Text, out amount))
            {
                numericUpDownQuantity.Value = amount;
                numericUpDownQuantity.Focus();
            }
        }

        private void OnRefresh(object sender, RoutedEventArgs e)
        {
            ModelOrderBuyView.ReqQueryAsset.Execute(null);
            // LastPrice is set to -999 and the displayed price copied into the model before
            // ReqBuyAvailable, so the available quantity is computed from the price on screen.
            ModelOrderBuyView.LastPrice = -999;
            ModelOrderBuyView.Price = numericUpDownPrice.Value;
            ModelOrderBuyView.ReqBuyAvailable.Execute(null);
        }
    }
}
