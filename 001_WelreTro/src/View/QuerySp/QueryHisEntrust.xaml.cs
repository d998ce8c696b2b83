/*
 * Shows one product's historical orders. The refresh button sends the chosen date range to
 * CoreComm, and ResSpQueryHisEntrust replaces the list with the rows of the answer. The list is
 * bound once to _entrustCollection, which is only cleared and refilled, never replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Expression.Controls;
using WelreTro.Common;
using WelreTro.Core;
using WelreTro.ViewModel.Model;

namespace WelreTro.View.QuerySp
{
    /// <summary>
    /// 单产品历史委托查询
    /// </summary>
    public partial class QueryHisEntrust : CommonQuoteView
    {
        private readonly ObservableCollection<OrderSpModel> _entrustCollection;

        public QueryHisEntrust()
        {
            // Created before InitializeComponent and bound after the pickers are set.
            _entrustCollection = new ObservableCollection<OrderSpModel>();
            InitializeComponent();
            textBlock1.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            textBlock2.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);

            // 默认查询最近 30 天
            DateTime now = DateTime.Now;
            // Both dates come from the same now, so the range is exactly 30 days.
            endDatePicker.Value = now;
            startDatePicker.Value = now.AddDays(-30);
            listViewHisEntrust.ItemsSource = _entrustCollection;
        }

        /// <summary>
        /// 新的应答替换上一次的结果，行与当日委托一样由 OrderSpModel 解析
        /// </summary>
        public override void ResSpQueryHisEntrust(WfDataSet dataset)
        {
            // The base handler runs first, whether or not the answer succeeded.
            base.ResSpQueryHisEntrust(dataset);

            if (dataset.ReturnCode == 0)
            {
                // Clearing and adding run on the UI thread through SynContext.
                SynContext.Post(state =>
                {
                    _entrustCollection.Clear();
                    dataset.Value.ForEach(dict => _entrustCollection.Add(new OrderSpModel(dict)));
                }, dataset);
            }
            else
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    FXMessageManager.Instance()
                        .Show(dataset.ErrorInfo, CoreResource.GetString("Common_Hint"), MessageBoxButton.OK, MessageBoxImage.Hand));
            }
        }

        public override void Reset()
        {
            _entrustCollection.Clear();
        }

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is sent unless both dates are set.
            if (endDatePicker.Value != null && startDatePicker.Value != null)
            {
                // Dates are sent as yyyyMMdd; the third argument is empty.
                string endDate = endDatePicker.Value.Value.ToString("yyyyMMdd");
                string beginDate = startDatePicker.Value.Value.ToString("yyyyMMdd");
                CoreComm.Instance().ReqSpQueryHisEntrust(beginDate, endDate, "");
            }
        }
    }
}
