/*
 * A score query view that asks its view model to run a query each time it becomes visible. It
 * resets the model's values when built and whenever Reset is called, and its maximize button sends
 * a maximize-trade message.
 */
using System.Windows;

using Tornenor.Base.Core;
using Tornenor.Base.Common;
using WelreTro.Common;
using WelreTro.ViewModel;

namespace WelreTro.View.Score
{
    /// <summary>
    /// Interaction logic for QueryScore.xaml
    /// </summary>
    public partial class QueryScore : CommonQuoteView
    {
        public QueryScore()
        {
            InitializeComponent();
            // Only the switch to visible runs a query, so hiding the view does nothing and each
            // new showing queries again.
            this.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    ModelQueryScore.ReqQuery.Execute(null);
                }
            };
            Reset();
        }

        public override void Reset()
        {
            ModelQueryScore.ResetValue.Execute(null);
        }

        private void buttonMaximize_Click(object sender, RoutedEventArgs e)
        {
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.MaximizeTrade, null));
        }
    }
}
