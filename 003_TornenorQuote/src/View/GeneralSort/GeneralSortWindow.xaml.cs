using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Base.Common;
using Tornenor.Expression.Controls;
using Tornenor.Quote.Core;
using Tornenor.Quote.Model;
using Tornenor.Quote.ViewModel;

namespace Tornenor.Quote.View.GeneralSort
{
    /// <summary>
    /// 综合排名: the nine ranking lists, refreshed by the view model's timer while the window is
    /// open. A double click opens the trend of the row's security.
    /// </summary>
    public partial class GeneralSortWindow : FXWindow
    {
        private readonly GeneralSortViewModel _viewModel;

        /// <summary>
        /// isSp asks for the rankings of the single products instead of the shares.
        /// </summary>
        public GeneralSortWindow(bool isSp)
        {
            InitializeComponent();
            Title = isSp ? "单品综合排名" : "综合排名";
            _viewModel = new GeneralSortViewModel { IsSp = isSp };
            DataContext = _viewModel;
            QuoteComm.Instance().GotGeneralSort += _viewModel.GotGeneralSort;
            Closed += (sender, e) =>
            {
                _viewModel.StopTimer();
                QuoteComm.Instance().GotGeneralSort -= _viewModel.GotGeneralSort;
            };
            // The lists are filled at once instead of after the first timer period.
            _viewModel.SendRequest();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var model = ((ListViewItem)sender).DataContext as GeneralSortModel;
            if (model != null)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotTrendRequest, new SymbolField { Symbol = model.Code }));
            }
        }
    }
}
