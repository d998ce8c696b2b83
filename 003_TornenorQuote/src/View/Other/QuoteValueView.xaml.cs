/*
 * Shows quote values through a view model made once in the constructor; Init hands it the security
 * and then calls SendRequest.
 */
using System.Windows;
using Tornenor.Base.Common;
using System.Windows.Controls;
using Tornenor.Quote.ViewModel;

namespace Tornenor.Quote.View.Other
{
    /// <summary>
    /// QuoteValueView.xaml 的交互逻辑
    /// </summary>
    public partial class QuoteValueView : UserControl
    {
        private readonly QuoteValueViewModel _viewModel;

        public QuoteValueView()
        {
            InitializeComponent();
            _viewModel = new QuoteValueViewModel();
        }

        public void Init(Security security)
        {
            _viewModel.RelatedSecurity = security;
            _viewModel.SendRequest();
        }
    }
}
