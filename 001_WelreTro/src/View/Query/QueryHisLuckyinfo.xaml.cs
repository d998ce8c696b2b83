/*
 * Shows a date-range query of historical records in a list view. A click on refresh sends the
 * chosen range to CoreComm. Results come back through the ResQueryHisLuckyinfo override, which
 * rebuilds the shared collection on the synchronization context. The list view never reads that
 * collection directly: it goes through a ListCollectionView that wraps it. Reset empties the
 * collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using WelreTro.Common;
using WelreTro.Core;
using WelreTro.XmlConfig;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Expression;
using Tornenor.Expression.Controls;

namespace WelreTro.View.Query
{
    public partial class QueryHisLuckyinfo : CommonQuoteView
    {
        /// <summary>
        /// The rows shown in the list, as anonymous objects; the XAML bindings find their fields by
        /// property name.
        /// </summary>
        private ObservableCollection<object> _queryItemCollection; /* 查询列表集合 */
        public System.Windows.Data.ListCollectionView QueryItemList { get; set; }   /* 查询列表*/
        public ObservableCollection<object> QueryItemCollection 	/* 查询列表集合属性 */
        {
            get
            { return _queryItemCollection; }
            set
            { _queryItemCollection = value; }
        }

        public QueryHisLuckyinfo()
        {
            // The collection is created before the list view is wired to it at the end of the
            // constructor.
            _queryItemCollection = new ObservableCollection<object>();

            InitializeComponent();

            textBlock1.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            textBlock2.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            var now = DateTime.Now;

            endDatePicker.Value = now;
            // The default range runs from thirty days before now up to now.
            startDatePicker.Value = now.AddDays(-30);  //一个月

            // The view wraps the collection built above, so later Clear and Add calls on the
            // collection show up in the list.
            QueryItemList = new System.Windows.Data.ListCollectionView(QueryItemCollection);
            listViewHisLuckyinfo.ItemsSource = QueryItemList;
        }

        #region 响应查询

        public override void ResQueryHisLuckyinfo(WfDataSet dataset)
        {
            // The base class handles the response first, before this view uses it.
            base.ResQueryHisLuckyinfo(dataset);

            if (dataset.ReturnCode == 0)
            {
                // The dataset is passed as state but not read; the lambda captures it. Posting
                // runs the collection changes on the context that owns the list.
                SynContext.Post(state =>
                {
                    // Old rows are cleared so that every response replaces the list instead of
                    // adding to it.
                    QueryItemCollection.Clear();
                    // Rows are numbered from 1 in the order they arrive, so the third record gets
                    // Index 3.
                    int index = 1;
                    dataset.Value.ForEach(dict =>
                    {
                        // An anonymous type is used, so the properties are read-only and typed as
                        // whatever the indexer returns. Renaming one also breaks the binding to
                        // it.
                        var content = new
                        {
                            Index = index++,
                            InitDate = dict[Field.CNAME_OCCURDATE],
                            BusinessName = dict[Field.CNAME_BUSINESSNAME],
                            StockCode = dict[Field.CNAME_STOCKCODE],
                            StockName = dict[Field.CNAME_STOCKNAME],
                            OccurBalance = dict[Field.CNAME_OCCURBALANCE],
                            PostBalance = dict[Field.CNAME_POSTBALANCE],
                            Fare = dict[Field.CNAME_FARE],
                            Fare1 = dict[Field.CNAME_FARE1]
                        };

                        QueryItemCollection.Add(content);
                    });

                }, dataset);
            }
            else
            {
                // A non-zero return code leaves the current rows in place and shows the error text
                // in a box on the UI thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    FXMessageManager.Instance().Show(dataset.ErrorInfo, CoreResource.GetString("$Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
                });
            }
        }
        #endregion

        public override void Reset()
        {
            QueryItemCollection.Clear();
        }

        /// <summary>
        /// If either picker is empty, nothing is sent.
        /// </summary>
        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            if (endDatePicker.Value != null
                && startDatePicker.Value != null)
            {
                // Each date becomes eight digits, year then month then day, with no separators.
                var endDate = endDatePicker.Value.Value.ToString("yyyyMMdd");
                var startDate = startDatePicker.Value.Value.ToString("yyyyMMdd");

                CoreComm.Instance().ReqQueryHisLuckyinfo(startDate, endDate, "");
            }
        }
    }
}
