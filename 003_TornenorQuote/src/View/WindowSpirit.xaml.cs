/*
 * A keyboard quick-search popup. Each keystroke rebuilds a list of matching shortcut commands and
 * securities, and Enter or a double-click acts on the selected entry. A numeric shortcut sends a
 * trade or ranking message. Any other symbol is sent as a portfolio stock change. The window is
 * reused: closing and deactivating only hide it, and hiding clears the input and the list.
 * DoActive shows the popup and calls MoveAction first, so MoveAction must be set before DoActive
 * runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Quote.Core;
using MessageType = Tornenor.Base.Common.MessageType;


namespace Tornenor.Quote.View
{
    /// <summary>
    /// WindowSpirit.xaml 的交互逻辑
    /// </summary>
    public partial class WindowSpirit
    {
        /// <summary>
        /// Called unconditionally at the start of DoActive; if it is unset, that call throws.
        /// </summary>
        public Action MoveAction { private get; set; }

        /// <summary>
        /// The full shortcut set, matched by prefix against the typed text; the values are the
        /// display names.
        /// </summary>
        private static readonly Dictionary<string, string> Shortcuts = new Dictionary<string, string>() {
            {"21", "闪电买入"},
            {"23", "闪电卖出"},
            {"60", "份额涨幅排名"},
            {"61", "单品涨幅排名"},
            {"83", "份额综合排名"},
            {"84", "单品综合排名"}
        };

        /// <summary>
        /// The smaller set used when AppType is "1". It leaves out 60 and 83.
        /// </summary>
        private static readonly Dictionary<string, string> SPShortcuts = new Dictionary<string, string>() {

            {"21", "闪电买入"},
            {"23", "闪电卖出"},
            {"61", "单品涨幅排名"},
            {"84", "单品综合排名"}
        };


        public WindowSpirit()
        {
            InitializeComponent();
            Closing += OnClosing;

            // Clearing on hide means the next activation starts with an empty box and list.
            IsVisibleChanged += (sender, e) =>
            {
                if (Visibility == Visibility.Hidden)
                {
                    symbolInput.Text = "";
                    listBox.Items.Clear();
                }
            }; 

            // PreviewKeyDown lets the arrow keys move the list selection while focus stays in the
            // text box. Up stops at index 0, and Down stops at the last item.
            symbolInput.PreviewKeyDown += (sender, e) =>
            {
                switch (e.Key)
                {
                    case Key.Up:
                        if (listBox.Items.Count > 0 && listBox.SelectedIndex > 0)
                        {
                            listBox.SelectedIndex --;
                            listBox.ScrollIntoView(listBox.Items[listBox.SelectedIndex]);
                        }
                        break;
                    case Key.Down:
                        if (listBox.Items.Count > 0 && listBox.SelectedIndex < (listBox.Items.Count-1))
                        {
                            listBox.SelectedIndex ++ ;
                            listBox.ScrollIntoView(listBox.Items[listBox.SelectedIndex]);
                        }
                        break;
                    case Key.Return:
                        // Enter acts only when an item is selected.
                        if (listBox.Items.Count > 0 && listBox.SelectedIndex >= 0)
                        {
                            object data = listBox.SelectedItem;
                            Process(data);
                        }
                        break;
                    case Key.Right:
                        break;
                }
            };

            // Clicking away from the popup hides it.
            Deactivated += (sender, args) =>
            {
                Visibility = Visibility.Hidden;               
            };
        }

        private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            Visibility = Visibility.Hidden;
            // Cancelling the close keeps this instance alive so it can be shown again.
            cancelEventArgs.Cancel = true;
        }

        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Each item's DataContext is one of the anonymous objects that symbolInput_TextChanged
            // adds.
            var listBoxItem = sender as ListBoxItem;
            if (listBoxItem != null)
            {
                object data = listBoxItem.DataContext;
                Process(data);
            }
        }

        void Process(object dataContext)
        {
            try
            {
                // Reflection reads Symbol because the list items are anonymous types. If this or
                // any later step throws, the exception is swallowed and the hide below is skipped,
                // so the popup stays open.
                var symbol = dataContext.GetType().GetProperty("Symbol").GetValue(dataContext, null).ToString();
                switch (symbol)
                {
                    case "21":
                        // The buy and sell shortcuts send only when a current security exists;
                        // otherwise nothing is sent, but the popup still hides.
                        if (QuoteCacheInstance.Instance().CurSecurity != null)
                            Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.FlashInput, new FlashTradeField
                            {
                                Direction = BuyOrSell.Buy,
                                Symbol = QuoteCacheInstance.Instance().CurSecurity.Code
                            }));
                        break;
                    case "23":
                        if (QuoteCacheInstance.Instance().CurSecurity != null)
                            Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.FlashInput, new FlashTradeField
                            {
                                Direction = BuyOrSell.Sell,
                                Symbol = QuoteCacheInstance.Instance().CurSecurity.Code
                            }));
                        break;
                    case "60":
                        // Shortcut 60 goes to both MessageCenter and the messenger; 61, 83 and 84
                        // go only to the messenger.
                        MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(Base.Common.MessageType.ComprehensiveRankingList, null)); 
                        Messenger.Default.Send(CtrlMessage.CreateMessage(Base.Common.MessageType.ComprehensiveRankingList, null));
                        break;
                    case "61":
                        Messenger.Default.Send(CtrlMessage.CreateMessage(Base.Common.MessageType.SingleItemComprehensiveRankingList, null));
                        break;
                    case "83":
                        Messenger.Default.Send(CtrlMessage.CreateMessage(Base.Common.MessageType.OfferComprehensiveRankingList, null));
                        break;
                    case "84":
                        Messenger.Default.Send(CtrlMessage.CreateMessage(Base.Common.MessageType.SingleItemOfferComprehensiveRankingList, null));
                        break;
                    default:
                        // Any symbol that is not a shortcut is treated as a security code, and the
                        // change is sent both ways.
                        MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(Base.Common.MessageType.ChangePortfolioStock, new SymbolField { Symbol = symbol }));
                        Messenger.Default.Send(CtrlMessage.CreateMessage(Base.Common.MessageType.ChangePortfolioStock, new SymbolField { Symbol = symbol }));
                        break;
                }
                Visibility = Visibility.Hidden;
            }
            catch (Exception)
            {

            }
        }

        private void ListBoxItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var listBoxItem = sender as ListBoxItem;
            if (listBoxItem != null)
            {
                var data = listBoxItem.DataContext;
                // A single click only selects the item; acting on it needs a double-click or
                // Enter.
                listBox.SelectedItem = data;
            }
        }

        public void DoActive(string value)
        {
            MoveAction();

            Visibility = Visibility.Visible;
            if (listBox.Items.Count > 0)
            {
                // Selects the first leftover entry. Setting the text below usually rebuilds the
                // list and selects index 0 again.
                listBox.SelectedIndex = 0;
            }

            symbolInput.Text = value;
            symbolInput.Focus();
            // Places the caret after the seed text, so a first typed key passed in as value can be
            // followed by more typing.
            symbolInput.CaretIndex = value.Length;
        }

        private void symbolInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            string key = symbolInput.Text;
            var securitylist = new List<Security>();
            var securitylisttemp = new List<Security>();
            // Matching is ordinal; pinyin ignores case. A code or pinyin that starts with the key
            // goes into the first group; one that only contains it further in goes into the
            // second. The final order is shortcuts, then prefix matches, then other matches. For
            // example, key "60" lists shortcut 60, then codes starting with "60", then codes like
            // "1600".
            foreach (var security in QuoteCacheInstance.Instance().AllSecurities.Values)
            {
                int codeIndex = security.Code.IndexOf(key, StringComparison.Ordinal);
                int pinyinIndex = security.StockPinyin.IndexOf(key, StringComparison.OrdinalIgnoreCase);
                if (codeIndex == 0 || pinyinIndex == 0)
                {
                    securitylist.Add(security);
                }
                else if(codeIndex > 0 || pinyinIndex > 0 )
                {
                    securitylisttemp.Add(security);
                }
            }
            // The list is rebuilt from scratch on every change.
            listBox.Items.Clear();

            // AppType "1" chooses the smaller shortcut set; any other value uses the full set.
            if (Base.Properties.Settings.Default.AppType == "1")
            {
                foreach (var code in SPShortcuts.Keys)
                {
                    // An empty key matches every shortcut. In the same way, IndexOf with an empty
                    // key returns 0, so clearing the box lists all shortcuts and all securities.
                    if (code.StartsWith(key))
                    {
                        listBox.Items.Add(new { Symbol = code, StockName = SPShortcuts[code] });
                    }
                }
            }else
            {
                foreach (var code in Shortcuts.Keys)
                {
                    if (code.StartsWith(key))
                    {
                        listBox.Items.Add(new { Symbol = code, StockName = Shortcuts[code] });
                    }
                }
            }
            

            // Securities are added with the same Symbol and StockName shape as the shortcut items,
            // so Process can read both kinds the same way.
            securitylist.ForEach(security => listBox.Items.Add(new {Symbol = security.Code, security.StockName}));
            securitylisttemp.ForEach(security => listBox.Items.Add(new { Symbol = security.Code, security.StockName }));
            if (listBox.Items.Count > 0)
            {
                // Pre-selecting the first entry lets Enter act on the top match at once.
                listBox.SelectedIndex = 0;
            }
        }
    }
}
