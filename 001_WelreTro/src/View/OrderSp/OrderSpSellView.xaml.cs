/*
 * Code-behind for a sell-order entry panel that moves keyboard focus from symbol to order type,
 * price and quantity, and passes each step to the ModelOrderSellView commands. The constructor
 * subscribes to messenger dialogs and focus notifications under the view's UniqueId, so only
 * messages sent with that token reach this panel. Typing a 6-character symbol runs SymbolInputDone
 * and moves focus to the price. Shorter text resets every field except the symbol. A flash-trade
 * field stored in ModelOrderSellView.TradeField through SetSymbol or SetFlashTrade is used once,
 * when the panel next becomes visible, and is then cleared.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Expression;
using Tornenor.Expression.Controls;
using WelreTro.Common;

namespace WelreTro.View.OrderSp
{
    /// <summary>
    /// OrderSpSellView.xaml 的交互逻辑
    /// </summary>
    public partial class OrderSpSellView : CommonQuoteView
    {
        
        public OrderSpSellView()
        {
            InitializeComponent();
            comboBoxType.SelectedIndex = 0;


            // The model gets the same UniqueId token so its messages reach the handlers registered
            // below.
            ModelOrderSellView.UniqueId = UniqueId;
            Messenger.Default.Register<DialogMessage>(this, UniqueId, dlgmsg =>
            {
                // The dialog is shown through SynContext.Post, so the message box opens on that
                // context no matter which thread sent the message.
                SynContext.Post(state =>
                {
                    Window win = Window.GetWindow(this);


                    MessageBoxResult result;
                    // Inside a FloatOrderSp window the box is given that window as owner. A
                    // caption equal to the UIMessageFlash text also gets the Sell direction.
                    if (win is FloatOrderSp)
                    { 
                        //浮动
                        result = dlgmsg.Caption == CoreResource.GetString(EnumLocalKeys.UIMessageFlash) ? FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, MsgDirection.Sell, win) :
                            FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, win: win);
                    }
                    else
                    {
                        result = dlgmsg.Caption == CoreResource.GetString(EnumLocalKeys.UIMessageFlash) ? FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon, direction: MsgDirection.Sell) :
                            FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon);
                    }

                    // The callback is optional. When present, it receives the button the user
                    // picked.
                    if (null != dlgmsg.Callback)
                    {
                        dlgmsg.Callback(result);
                    }
                }, null);
            });

            Messenger.Default.Register<NotificationMessage>(this, UniqueId, message =>
            {
                if (message.Notification.Equals(ClientConstant.NOTIFY_FOCUS_PRICE))
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        numericUpDownPrice.Focus();

                    });
                }
                else if (message.Notification.Equals(ClientConstant.NOTIFY_FOCUS_SYMBOL))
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
                    // ContextIdle priority defers the focus work until pending layout and input
                    // have been processed after the panel becomes visible.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(delegate
                    {
                        FlashTradeField? field = ModelOrderSellView.TradeField;
                        // With no pending flash-trade field, the symbol text is focused and
                        // selected, and SymbolChanged is raised again with the current text.
                        if (field == null)
                        {
                            textSymbol.Focus();
                            textSymbol.CaretIndex = textSymbol.Text.Length;
                            textSymbol.SelectAll();
                            if (SymbolChanged != null)
                            {
                                SymbolChanged(textSymbol.Text);
                            }
                        }
                        else
                        {
                            // A pending flash-trade field triggers FlashSell once. Clearing
                            // TradeField afterwards stops the next visibility change from firing
                            // it again.
                            ModelOrderSellView.FlashSell.Execute(null);
                            //还原值 防止被已经赋值
                            ModelOrderSellView.TradeField = null;
                            comboBoxType.SelectedIndex = 0;
                            numericUpDownQuantity.Focus();
                        }
                    }));
                }
            };
        }

        /// <summary>
        /// Raised with the current symbol text on every text change and each time the panel becomes
        /// visible without a pending flash trade.
        /// </summary>
        public event SymDelegate SymbolChanged;


        public override void Reset()
        {
            this.Reset(string.Empty);
        }

        /// <summary>
        /// Setting Text raises textSymbol_TextChanged when the value differs, and that handler also
        /// resets fields. ResetExceptSymbol still runs when the text was already the same.
        /// </summary>
        private void Reset(string symbol)
        {
            textSymbol.Text = symbol;
            ResetExceptSymbol();
        }

        private void ResetExceptSymbol()
        {
            ModelOrderSellView.ResetExceptSymbol.Execute(null);
        }

          
        /// <summary>
        /// 给sellview设置symbol
        /// </summary>
        /// <param name="symbol">6位合约</param>
        /// <param name="field">5种快速交易字段对应的值</param>
        public void SetSymbol(string symbol, FlashTradeField? field)
        {
            // An empty symbol only focuses the symbol box and leaves TradeField as it was.
            if (string.IsNullOrEmpty(symbol))
            {
                textSymbol.Focus();
                return;
            }

            ModelOrderSellView.TradeField = field;

            // If the text is unchanged, no TextChanged event fires, so the symbol lookup is run
            // directly. Otherwise, assigning a 6-character symbol lets textSymbol_TextChanged run
            // it.
            if (textSymbol.Text == symbol)
            {
                ModelOrderSellView.SymbolInputDone.Execute(null);
                numericUpDownPrice.Focus();
            }
            else
            {
                textSymbol.Text = symbol;
            }

        }
  
		
		public string GetSymbol()
        {
             string symbol = textSymbol.Text;
             // Only text of exactly 6 characters counts as a symbol. For example, "60051" returns
             // an empty string.
             if (!string.IsNullOrEmpty(symbol) && symbol.Length == 6)
             {
                 return symbol;
             }
             else
                 return string.Empty;
        }

        public void SetPrice(string price)
        {
            // The price box is disabled whenever comboBoxType is not on index 0, and then any
            // incoming price is ignored.
            if (!numericUpDownPrice.IsEnabled)  //市价交易直接返回
            {
                return;
            }
            double result;
            // Text that does not parse, such as "abc", leaves the current price unchanged.
            if (double.TryParse(price, out result))
            {
                numericUpDownPrice.Focus();
                numericUpDownPrice.Value = result;
                numericUpDownPrice.Focus();
            }
        }


        public void SetFlashTrade(FlashTradeField field)
        {
            ModelOrderSellView.TradeField = field;
        }

        private void textSymbol_KeyDown(object sender, KeyEventArgs e)
        {
            // With 6 or more characters and nothing selected, every key except F1 and F2 is
            // swallowed, which caps input at 6 characters. Return is still checked below because
            // the test reads e.Key, not e.Handled.
            if (textSymbol.SelectionLength == 0 && textSymbol.Text.Length >= 6 && e.Key != Key.F1 && e.Key != Key.F2)
            {
                e.Handled = true;
            }

            if (e.Key == Key.Return)
            {
                    ModelOrderSellView.SymbolInputDone.Execute(null);

                    //判断是否是左右点击 ，是的话是锁定的价格
                    if (ModelOrderSellView.SelectedProp == null || ModelOrderSellView.SelectedProp.Value == "998")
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
                SymbolChanged(symbol);
            }


            // Typing the 6th character runs the lookup and moves to the price. At any other
            // length, including deletions, the other fields and quick prices are cleared.
            if (symbol.Length == 6)  //输入到代码长度为6 时失去了焦点
            {
                ModelOrderSellView.SymbolInputDone.Execute(null);
                numericUpDownPrice.Focus();
                return;
            }
            ResetExceptSymbol();
            ModelOrderSellView.SetQuickPrices(null);
        }

        private void numericUpDownPrice_GotFocus(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("卖单价格得到焦点");
            // An empty name box is used as the sign that the lookup has not filled the form yet,
            // so it is run again when the price box gets focus.
            if (this.textName.Text == "")
            {
                ModelOrderSellView.SymbolInputDone.Execute(null);
            }
            
        }

        private void numericUpDownQuantity_GotFocus(object sender, RoutedEventArgs e)
        {
            // Same re-run of the lookup as for the price box, for when focus goes directly to the
            // quantity.
            if (this.textName.Text == "")
            {
                ModelOrderSellView.SymbolInputDone.Execute(null);
            }
            
        }



        private void comboBoxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 keeps the price editable. Any other order type disables it and sets it to 0.
            if (comboBoxType.SelectedIndex == 0)
            {
                numericUpDownPrice.IsEnabled = true;
            }
            else
            {
                numericUpDownPrice.IsEnabled = false;
                numericUpDownPrice.Value = 0;
            }
        }

        private void comboBoxType_KeyDown(object sender, KeyEventArgs e)
        {
            // Return skips the price box when it is disabled.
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
                // Return chains price, then quantity, then submit, through the next handler.
                numericUpDownQuantity.Focus();
                e.Handled = true;
            }
        }
        private void numericUpDownQuantity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                sellButton_Click(null, null);
                e.Handled = true;
            }
        }

        private void sellButton_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in a fixed order: a non-null price, then CanSubmit, then a non-null
            // quantity. The first failure shows an error, focuses the field at fault and stops.
            // The local qty holds the price for the first check.
            double? qty = numericUpDownPrice.Value;
            if (qty == null)
            {
                FXMessageManager.Instance().Show(CoreResource.GetString(EnumLocalKeys.EORDER_PRICE_IS_NUMBER),
                    CoreResource.GetString(EnumLocalKeys.TITLE_HINT_ERROR), MessageBoxButton.OK, MessageBoxImage.Error);
                numericUpDownPrice.Focus();
                return;
            }
            if (!ModelOrderSellView.CanSubmit())
            {
                FXMessageManager.Instance().Show(CoreResource.GetString(EnumLocalKeys.EORDER_PRICE_IS_UPDWON),
                 CoreResource.GetString(EnumLocalKeys.TITLE_HINT_ERROR), MessageBoxButton.OK, MessageBoxImage.Error);
                numericUpDownPrice.Focus();
                return;
            }
            qty = numericUpDownQuantity.Value;
            if (qty == null)
            {
                FXMessageManager.Instance().Show(CoreResource.GetString(EnumLocalKeys.EORDER_ORDER_VOLUME_IS_WRONG),
                    CoreResource.GetString(EnumLocalKeys.TITLE_HINT_ERROR), MessageBoxButton.OK, MessageBoxImage.Error);
                numericUpDownQuantity.Focus();
                return;
            }

            // After the order is sent, focus returns to the selected symbol text so the next code
            // typed replaces it.
            ModelOrderSellView.OrderInsert.Execute(null);

            //焦点回到code
            textSymbol.Focus();
            textSymbol.SelectAll();
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //填充最大的可卖数量
            double result;
            // Clicking the border copies the available amount into the quantity. Non-numeric text
            // leaves the quantity unchanged.
            if (double.TryParse(textAvailable.Text, out result))
            {
                numericUpDownQuantity.Value = result;
                numericUpDownQuantity.Focus();
            }
        }



    }
}
