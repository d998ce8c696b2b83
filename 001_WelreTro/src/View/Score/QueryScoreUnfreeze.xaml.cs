/*
 * A list view of score unfreeze records that creates its own view model, binds it to the list
 * only, and runs that model's query whenever the control becomes visible.
 */
using System.Windows;
using System.Windows.Controls;
using WelreTro.ViewModel;

namespace WelreTro.View.Score
{
    /// <summary>
    /// Interaction logic for QueryScoreUnfreeze.xaml
    /// </summary>
    public partial class QueryScoreUnfreeze : UserControl
    {
        QueryScoreUnfreezeViewModel _viewModel;
        public QueryScoreUnfreeze()
        {
            InitializeComponent();
            _viewModel = new QueryScoreUnfreezeViewModel();
            // Only the list gets this DataContext, and the control itself keeps whatever context
            // it inherits.
            this.listViewScoreUnfreeze.DataContext = _viewModel;

            IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    _viewModel.ReqQuery.Execute(null);
                }
            };
        }
    }
}
