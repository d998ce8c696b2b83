/*
 * A keyboard-driven symbol lookup hosted in a Popup. Typing into symbolInput rebuilds listBox with
 * matching shortcut entries and securities from the quote cache. Up and Down move the selection,
 * and Return or a double-click acts on the selected entry. Process reads the entry's Symbol, posts
 * a trade-statistics message for "60" or passes the code to OnForwardTrend, and then closes the
 * popup. ParentHost must be set before DoActive, Process or a focus loss, since each of them
 * dereferences it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Quote.Common;
using Tornenor.Quote.Core;

namespace Tornenor.Quote.View
{
    public partial class KeybordSpirit : QuoteViewBase
    {
        public Popup ParentHost;

        /// <summary>
        /// Shortcut codes and their display names. A shortcut is listed ahead of the securities
        /// whenever the input is a prefix of its code.
        /// </summary>
        private static readonly Dictionary<string, string> Shortcuts = new Dictionary<string, string>
        {
            {"60","涨幅排名"}
        };

        public KeybordSpirit()
        {
            InitializeComponent();
            IsVisibleChanged += (sender, e) =>
            {
                // Only a change to Hidden resets the control, so a change to Collapsed keeps the
                // typed text and the list.
                if (Visibility == Visibility.Hidden)
                {
                    symbolInput.Text = "";
                    listBox.Items.Clear();
                }
            };
            symbolInput.PreviewKeyDown += (sender, e) =>
            {
                switch (e.Key)
                {
                    case Key.Up:
                        if (listBox.Items.Count > 0)
                        {
                            // Selection stops at the first item and does not wrap around.
                            if (listBox.SelectedIndex > 0)
                            {
                                listBox.SelectedIndex -= 1;
                                listBox.ScrollIntoView(listBox.Items[listBox.SelectedIndex]);
                            }
                        }
                        break;
                    case Key.Down:
                        if (listBox.Items.Count > 0)
                        {
                            // Selection stops at the last item and does not wrap around.
                            if (listBox.SelectedIndex < listBox.Items.Count - 1)
                            {
                                listBox.SelectedIndex += 1;
                                listBox.ScrollIntoView(listBox.Items[listBox.SelectedIndex]);
                            }
                        }
                        break;
                    case Key.Return:
                        if (listBox.Items.Count > 0)
                        {
                            // SelectedIndex is -1 when nothing is selected, so Return then does
                            // nothing.
                            if (listBox.SelectedIndex >= 0)
                            {
                                var item = listBox.SelectedItem;
                                Process(item);
                            }
                        }
                        break;
                }
            };
            // Any loss of focus closes the hosting popup.
            LostFocus += (sender, e) => { ParentHost.IsOpen = false; };
        }



        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var lbi = sender as ListBoxItem;
            if (lbi != null)
            {
                var item = lbi.DataContext;
                Process(item);
            }
        }

        private void Process(object dataContext)
        {
            // List items are anonymous objects, so Symbol is read by reflection, and an item
            // without a Symbol property would throw here.
            var code = dataContext.GetType().GetProperty("Symbol").GetValue(dataContext, null).ToString();
            switch (code)
            {
                case "60":
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.TradeStatistics, null));
                    break;
                default:
                    OnForwardTrend(code);
                    break;
            }
            ParentHost.IsOpen = false;
        }

        private void ListBoxItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var lbi = sender as ListBoxItem;
            if (lbi != null)
            {
                // A single click only selects the item; acting on it needs a double-click or
                // Return.
                listBox.SelectedItem = lbi.DataContext;
            }
        }

        public void DoActive(string value = "")
        {
            ParentHost.IsOpen = true;
            // Focus moves to the popup first and then to the text box. The caret is placed after
            // the prefilled value, so for "60" it sits at index 2.
            Keyboard.Focus(ParentHost);
            if (listBox.Items.Count > 0)
                listBox.SelectedIndex = 0;
            symbolInput.Text = value;
            symbolInput.Focus();
            symbolInput.CaretIndex = value.Length;
        }

        void symbolInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            var input = symbolInput.Text;
            var list1 = new List<Security>();
            var list2 = new List<Security>();
            foreach (var security in QuoteCacheInstance.Instance().AllSecurities.Values)
            {
                // A match at position 0 of the code or the pinyin goes to list1, and a match
                // further in goes to list2. For input "00", code "000001" lands in list1 and
                // "600000" in list2. An empty input matches at 0, so every security lands in
                // list1.
                var index1 = security.Code.IndexOf(input, System.StringComparison.Ordinal);
                var idenx2 = security.StockPinyin.IndexOf(input, System.StringComparison.Ordinal);
                if (index1 == 0 || idenx2 == 0)
                {
                    list1.Add(security);
                }
                else if (index1 > 0 || idenx2 > 0)
                {
                    list2.Add(security);
                }
            }
            listBox.Items.Clear();
            foreach (var shortcut in Shortcuts.Keys)
            {
                if (shortcut.StartsWith(input))
                {
                    listBox.Items.Add(new { Symbol = shortcut, Name = Shortcuts[shortcut] });
                }
            }
            list1.ForEach(security => listBox.Items.Add(new { Symbol = security.Code, Name = security.StockName }));
            list2.ForEach(security => listBox.Items.Add(new { Symbol = security.Code, Name = security.StockName }));
            // The first entry is preselected so that Return works without any arrow key.
            if (listBox.Items.Count > 0)
                listBox.SelectedIndex = 0;
        }


        /// <summary>
        /// Handles no keys here, because navigation is done in the PreviewKeyDown handler on
        /// symbolInput.
        /// </summary>
        protected override void OnUserKeyDown(KeyEventArgs e)
        {
        }
    }

}
