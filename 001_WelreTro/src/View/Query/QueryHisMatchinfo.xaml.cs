/*
 * Shows a date-range query of historical match records, wired the same way as the lucky-info view.
 * Refresh sends the picked dates through CoreComm, and ResQueryHisMatchinfo rebuilds the bound
 * collection from the response on the synchronization context. Reset empties that collection.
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
    public partial class QueryHisMatchinfo : CommonQuoteView
    {
        /// <summary>
        /// Holds the anonymous row objects that the list view binds to by property name.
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

        public QueryHisMatchinfo()
        {
            // Created before the controls so the ListCollectionView at the end of the constructor
            // has something to wrap.
            _queryItemCollection = new ObservableCollection<object>();

            InitializeComponent();

            textBlock1.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            textBlock2.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            var now = DateTime.Now;

            endDatePicker.Value = now;
            // The start date defaults to thirty days before the end date, and the end date
            // defaults to now.
            startDatePicker.Value = now.AddDays(-30);  //一个月

            // Changes made to the collection later reach listViewHisMatchinfo through this view.
            QueryItemList = new System.Windows.Data.ListCollectionView(QueryItemCollection);
            listViewHisMatchinfo.ItemsSource = QueryItemList;
        }

        #region 响应查询

        public override void ResQueryHisMatchinfo(WfDataSet dataset)
        {
            base.ResQueryHisMatchinfo(dataset);

            // Only a zero return code replaces the rows; any other code shows an error.
            if (dataset.ReturnCode == 0)
            {
                SynContext.Post(state =>
                {
                    // Clearing first means a response with no records leaves the list empty.
                    QueryItemCollection.Clear();
                    // A running counter starting at 1 numbers each row, so the fifth record gets
                    // Index 5.
                    int index = 1;
                    dataset.Value.ForEach(dict =>
                    {
                        // MatchDate is taken from the occur-date field. The XAML must bind to
                        // these exact names, because an anonymous type has no other contract.
                        var content = new
                        {
                            Index = index++,
                            MatchDate = dict[Field.CNAME_OCCURDATE],
                            BusinessName = dict[Field.CNAME_BUSINESSNAME],
                            PostBalance = dict[Field.CNAME_POSTBALANCE],
                            BusinessAmount = dict[Field.CNAME_BUSINESSAMOUNT],
                            MatchTime = dict[Field.CNAME_MATCHTIME],
                            Fare1 = dict[Field.CNAME_FARE1]
                        };

                        QueryItemCollection.Add(content);
                    });

                }, dataset);
            }
            else
            {
                // The error message is sent to the UI thread, and the existing rows stay as they
                // are.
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

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            // Both picker values must be set; if not, the click does nothing.
            if (endDatePicker.Value != null
                && startDatePicker.Value != null)
            {
                // Both dates are formatted as eight digits, year, month and day, before the
                // request is sent.
                var endDate = endDatePicker.Value.Value.ToString("yyyyMMdd");
                var startDate = startDatePicker.Value.Value.ToString("yyyyMMdd");

                CoreComm.Instance().ReqQueryHisMatchinfo(startDate, endDate, "");
            }
        }
    }
}
