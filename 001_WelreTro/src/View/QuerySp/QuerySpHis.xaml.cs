/*
 * A user control that shows one of five query panels at a time and posts window commands as
 * messages. The constructor builds the XAML tree, colours two borders and then calls Click with
 * the entrust button, so that panel is selected at start. Click keeps exactly one of the five
 * buttons marked, with only its matching panel visible. The second border shows only for the three
 * history panels. The close, minimize and maximize handlers act on no window themselves; each
 * posts a payload-free message through the MessageCenter instance.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using TornenorControl;

namespace WelreTro.View.QuerySp
{
    /// <summary>
    /// QuerySpHis.xaml 的交互逻辑
    /// </summary>
    public partial class QuerySpHis : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuerySpHis()
        {
            // This must run first, because border, border2 and the buttons are null until the XAML
            // tree is built.
            InitializeComponent();
            border.BorderBrush = BaseColors.GetBrush(BaseColors.QuoteBorder);
            border2.BorderBrush = BaseColors.GetBrush(BaseColors.QuoteBorder);
            // Click ignores its event argument, so passing null is enough to select the history
            // entrust tab when the control opens.
            Click(buttonHisEntrust, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Click(object sender, RoutedEventArgs e)
        {
            // The as cast gives null for any sender that is not a UserButton. Such senders, and
            // any UserButton not among the five tabs, fall through every branch and change
            // nothing.
            UserButton btn = sender as UserButton;
            if (btn != null)
            {
                if (btn == buttonHisTrade)
                {
                    // Each branch sets every Marked flag and every panel's Visibility, not just
                    // the chosen ones, so whatever tab was active before is cleared. A new tab
                    // would need lines in every branch, or two panels could end up visible
                    // together.
                    buttonHisTrade.Marked = true;
                    buttonHisDelivery.Marked = false;
                    buttonHisEntrust.Marked = false;
                    buttonScore.Marked = false;
                    buttonScoreUnFreeze.Marked = false;
                    queryHisTrade.Visibility = Visibility.Visible;
                    queryHisDelivery.Visibility = Visibility.Collapsed;
                    queryHisEntrust.Visibility = Visibility.Collapsed;
                    queryScore.Visibility = Visibility.Collapsed;
                    queryScoreUnfreeze.Visibility = Visibility.Collapsed;
                    // border2 stays visible for the trade, entrust and delivery history panels.
                    border2.Visibility = Visibility.Visible;
                }
                else if (btn == buttonHisEntrust)
                {
                    buttonHisTrade.Marked = false;
                    buttonHisDelivery.Marked = false;
                    buttonHisEntrust.Marked = true;
                    buttonScore.Marked = false;
                    buttonScoreUnFreeze.Marked = false;
                    queryHisTrade.Visibility = Visibility.Collapsed;
                    queryHisDelivery.Visibility = Visibility.Collapsed;
                    queryHisEntrust.Visibility = Visibility.Visible;
                    queryScore.Visibility = Visibility.Collapsed;
                    queryScoreUnfreeze.Visibility = Visibility.Collapsed;
                    border2.Visibility = Visibility.Visible;
                }
                else if (btn == buttonHisDelivery)
                {
                    buttonHisTrade.Marked = false;
                    buttonHisDelivery.Marked = true;
                    buttonHisEntrust.Marked = false;
                    buttonScore.Marked = false;
                    buttonScoreUnFreeze.Marked = false;
                    queryHisTrade.Visibility = Visibility.Collapsed;
                    queryHisDelivery.Visibility = Visibility.Visible;
                    queryHisEntrust.Visibility = Visibility.Collapsed;
                    queryScore.Visibility = Visibility.Collapsed;
                    queryScoreUnfreeze.Visibility = Visibility.Collapsed;
                    border2.Visibility = Visibility.Visible;
                }
                else if (btn == buttonScore)
                {
                    buttonHisTrade.Marked = false;
                    buttonHisDelivery.Marked = false;
                    buttonHisEntrust.Marked = false;
                    buttonScore.Marked = true;
                    buttonScoreUnFreeze.Marked = false;
                    queryHisTrade.Visibility = Visibility.Collapsed;
                    queryHisDelivery.Visibility = Visibility.Collapsed;
                    queryHisEntrust.Visibility = Visibility.Collapsed;
                    queryScore.Visibility = Visibility.Visible;
                    queryScoreUnfreeze.Visibility = Visibility.Collapsed;
                    // The two score panels hide border2, unlike the three history panels.
                    border2.Visibility = Visibility.Collapsed;
                }
                else if (btn == buttonScoreUnFreeze)
                {
                    buttonHisTrade.Marked = false;
                    buttonHisDelivery.Marked = false;
                    buttonHisEntrust.Marked = false;
                    buttonScore.Marked = false;
                    buttonScoreUnFreeze.Marked = true;
                    queryHisTrade.Visibility = Visibility.Collapsed;
                    queryHisDelivery.Visibility = Visibility.Collapsed;
                    queryHisEntrust.Visibility = Visibility.Collapsed;
                    queryScore.Visibility = Visibility.Collapsed;
                    queryScoreUnfreeze.Visibility = Visibility.Visible;
                    // Unfreezing is the second score panel, so border2 is collapsed here as well.
                    border2.Visibility = Visibility.Collapsed;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // The message carries null as its data, so the receiver must act on the type
            // CloseTrade alone.
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.CloseTrade, null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void buttonMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Collapsing works the same way: only the CollapseTrade type is sent, and the receiver
            // decides what to collapse.
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.CollapseTrade, null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void buttonMaximize_Click(object sender, RoutedEventArgs e)
        {
            // Maximizing also posts only a type, MaximizeTrade; this control keeps no record of
            // whether it is maximized.
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.MaximizeTrade, null));
        }
    }
}
