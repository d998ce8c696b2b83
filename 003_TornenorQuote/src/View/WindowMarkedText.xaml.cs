/*
 * A dialog for typing the text note of a marked code, which is saved through the portfolio manager
 * as type 0. MarkedCodeList works as a queue. When the window closes, it drops the first code. If
 * codes remain, it cancels the close and shows the dialog again for the next code, so one window
 * steps through several codes in turn.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Tornenor.Expression.Controls;
using Tornenor.Quote.Core;
using TextBox = System.Windows.Controls.TextBox;

namespace Tornenor.Quote.View
{
    /// <summary>
    /// WindowMarkedText.xaml 的交互逻辑
    /// </summary>
    public partial class WindowMarkedText : FXWindow
    {
        public string MarkedCode { get; set; }
        public List<string> MarkedCodeList { get; set; }

        public WindowMarkedText()
        {
            InitializeComponent();
            markedTextBox.Focus();
            Closing += OnClosing;
            MarkedCodeList=new List<string>();
        }

        public void SetMarkedContent()
        {
            // Pre-fills the box with the current note for MarkedCode, if it has one.
            var currentMarked = PortfolioManager.Instance().GetMarkedCodeInfo(MarkedCode);
            if (currentMarked != null)
            {
                markedTextBox.Text = currentMarked.MarkedContent;
                // Puts the caret after the existing text so typing adds to it.
                markedTextBox.SelectionStart = markedTextBox.Text.Length;
            }
        }

        private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            if (MarkedCodeList.Count > 0)
            {
                // The first entry is the code just handled, so it is removed before the next one
                // is read.
                MarkedCodeList.RemoveAt(0);
                if (MarkedCodeList.Count > 0)
                {
                    Hide();
                    cancelEventArgs.Cancel = true;
                    MarkedCode = MarkedCodeList[0];
                    markedTextBox.Text = "";
                    // If the code is not in AllSecurities, the title is shown without a stock
                    // name.
                    Title = string.Format("{0}({1})标记文字",
                        QuoteCacheInstance.Instance().AllSecurities.ContainsKey(MarkedCode)
                            ? QuoteCacheInstance.Instance().AllSecurities[MarkedCode].StockName
                            : "", MarkedCode);
                    ShowDialog();
                    return;
                }
            }
        }

        private void AddMarked_OnClick(object sender, RoutedEventArgs e)
        {
            // Type 0 is the text mark; saving closes the window, and that also moves the queue
            // forward.
            PortfolioManager.Instance().AddMarked(MarkedCode, 0, markedTextBox.Text);
            Close();
        }
    }
}
