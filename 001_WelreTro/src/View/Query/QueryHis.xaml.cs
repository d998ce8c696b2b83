/*
 * Switches between four history query panels in a WPF user control, showing one at a time, and
 * passes the trade window's close, collapse and maximize requests to a shared message hub. The
 * constructor loads the XAML, colours both borders, then calls Click with the trade button so that
 * panel shows first. Click marks the pressed button and makes its panel visible while collapsing
 * the other three. The three title-bar handlers each post a message with no payload to the
 * MessageCenter singleton.
 */
using System.Windows;
using System.Windows.Controls;
using TornenorControl;
using Tornenor.Base.Core;
using Tornenor.Base.Common;

namespace WelreTro.View.Query
{
    /// <summary>
    /// QueryHis.xaml 的交互逻辑
    /// </summary>
    public partial class QueryHis : UserControl
    {
        public QueryHis()
        {
            // InitializeComponent must run first, because border, border2 and the buttons only
            // exist once the XAML is loaded; touching them earlier would throw a null reference.
            InitializeComponent();
            border.BorderBrush = BaseColors.GetBrush(BaseColors.QuoteBorder);
            border2.BorderBrush = BaseColors.GetBrush(BaseColors.QuoteBorder);
            // Calls the handler as if the trade button were clicked, so the control opens with
            // that panel visible and its button marked; the null event args are harmless since
            // Click never reads e.
            Click(buttonHisTrade, null);
        }

        /// <summary>
        /// Shared handler for the four selector buttons; every branch keeps the rule that exactly
        /// one button is marked and only its matching panel is visible.
        /// </summary>
        void Click(object sender, RoutedEventArgs e)
        {
            UserButton but = sender as UserButton;

            // A sender that is not a UserButton, or any button other than the four, leaves the
            // current selection as it was.
            if (but != null)
            {
                if (but == buttonHisTrade)
                {
                    buttonHisTrade.Marked = true;
                    buttonHisDelivery.Marked = false;
                    buttonHisMatchinfo.Marked = false;
                    buttonHisLuckyinfo.Marked = false;

                    // Collapsed, not Hidden, so the inactive panels take no layout space.
                    queryHisTrade.Visibility = Visibility.Visible;
                    queryHisDelivery.Visibility = Visibility.Collapsed;
                    queryHisMatchinfo.Visibility = Visibility.Collapsed;
                    queryHisLuckyinfo.Visibility = Visibility.Collapsed;
                }
                else if (but == buttonHisDelivery)
                {
                    buttonHisTrade.Marked = false;
                    buttonHisDelivery.Marked = true;
                    buttonHisMatchinfo.Marked = false;
                    buttonHisLuckyinfo.Marked = false;

                    queryHisTrade.Visibility = Visibility.Collapsed;
                    queryHisDelivery.Visibility = Visibility.Visible;
                    queryHisMatchinfo.Visibility = Visibility.Collapsed;
                    queryHisLuckyinfo.Visibility = Visibility.Collapsed;
                }
                else if (but == buttonHisMatchinfo)
                {
                    buttonHisTrade.Marked = false;
                    buttonHisDelivery.Marked = false;
                    buttonHisMatchinfo.Marked = true;
                    buttonHisLuckyinfo.Marked = false;

                    queryHisTrade.Visibility = Visibility.Collapsed;
                    queryHisDelivery.Visibility = Visibility.Collapsed;
                    queryHisMatchinfo.Visibility = Visibility.Visible;
                    queryHisLuckyinfo.Visibility = Visibility.Collapsed;
                }
                else if (but == buttonHisLuckyinfo)
                {
                    buttonHisTrade.Marked = false;
                    buttonHisDelivery.Marked = false;
                    buttonHisMatchinfo.Marked = false;
                    buttonHisLuckyinfo.Marked = true;

                    queryHisTrade.Visibility = Visibility.Collapsed;
                    queryHisDelivery.Visibility = Visibility.Collapsed;
                    queryHisMatchinfo.Visibility = Visibility.Collapsed;
                    queryHisLuckyinfo.Visibility = Visibility.Visible;
                }
            }
        }
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // What closing actually does is left to whatever handles CloseTrade on the
            // MessageCenter.
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.CloseTrade, null));
        }

        private void buttonMinimize_Click(object sender, RoutedEventArgs e)
        {
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.CollapseTrade, null));
        }

        private void buttonMaximize_Click(object sender, RoutedEventArgs e)
        {
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.MaximizeTrade, null));
        }
    }
}
