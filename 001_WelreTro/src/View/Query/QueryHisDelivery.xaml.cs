/*
 * Shows historical delivery (settlement) records for a date range in a list with a totals footer,
 * and exports them to an Excel file. refresh_Click sends the query with the two picker dates, and
 * the reply arrives later through the ResQueryHisDelivery override. That override moves to the UI
 * thread, rebuilds HisDeliveryModels from the reply, and refills the displayed collection. The
 * displayed rows are either one row per record (OnDetail) or one row per stock, name, business and
 * direction group (OnCollect). HisDeliveryModels always keeps the raw records, so the view can
 * switch between the two modes without a new query. The footer object and the export both read
 * whatever rows are currently displayed.
 */
#region

using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Win32;

using Tornenor.Base.BaseCtrl;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Expression;
using Tornenor.Expression.Controls;

using WelreTro.Common;
using WelreTro.Core;

#endregion

namespace WelreTro.View.Query
{
    /// <summary>
    /// 历史交割查询窗口
    /// </summary>
    public partial class QueryHisDelivery : CommonQuoteView
    {
        /// <summary>
        /// 统计对象
        /// </summary>
        private readonly HisDelivery _statisticObject;

        /// <summary>
        /// 列表集合
        /// </summary>
        private ObservableCollection<HisDelivery>
            _queryItemCollection;

        /// <summary>
        /// list应用于管理集合的客户视图
        /// </summary>
        private ListCollectionView _queryItemList;

        /// <summary>
        /// 列表集合
        /// </summary>
        private ObservableCollection<HisDelivery>
            QueryItemCollection
        {
            get
            {
                return _queryItemCollection;
            }
            set
            {
                _queryItemCollection = value;
            }
        }

        /// <summary>
        /// list应用于管理集合的客户视图
        /// </summary>
        private ListCollectionView QueryItemList
        {
            get
            {
                return _queryItemList;
            }
            set
            {
                _queryItemList = value;
            }
        }

        /// <summary>
        /// 历史交割集合
        /// </summary>
        private List<HisDelivery> _hisDeliveryModels;

        /// <summary>
        /// 历史交割集合
        /// </summary>
        private List<HisDelivery>
            HisDeliveryModels
        {
            get
            {
                return _hisDeliveryModels;
            }
            set
            {
                _hisDeliveryModels = value;
            }
        }

        /// <summary>
        /// 历史交割查询窗口构造函数
        /// </summary>
        public QueryHisDelivery()
        {
            // The footer row is a HisDelivery whose Index is a dash, so the footer's index column
            // shows "-". Only its BusinessBalance and Fare are changed after each reply.
            _statisticObject = new HisDelivery
            {
                Index = "-"
            };
            // The collection is created before InitializeComponent and is wrapped below by the
            // ListCollectionView, so Add and Clear on it show up in the bound list.
            _queryItemCollection = new ObservableCollection<HisDelivery>();
            InitializeComponent();

            textBlock1.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            textBlock2.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            // The default range is the last 30 days: the start picker is set to the end picker's
            // date minus 30 days.
            var now = DateTime.Now;
            endDatePicker.Value = now;
            startDatePicker.Value = now.AddDays(-30);

            HisDeliveryModels = new List<HisDelivery>();
            QueryItemList = new ListCollectionView(QueryItemCollection);
            listViewHisDelivery.ItemsSource = QueryItemList;
            listViewHisDelivery.FooterObj = _statisticObject;
        }

        /// <summary>
        /// 解析买卖方向
        /// </summary>
        /// <param name="bs">买卖标志</param>
        /// <returns>买卖方向描述</returns>
        private static string ResolveEntrustBs(string bs)
        {
            // "2" maps to the buy text and "1" to the sell text. Any other code, or null, is
            // returned unchanged, so unknown flags still appear in the list.
            switch (bs)
            {
                case "2":
                    return CoreResource.GetString("DictionaryEntry_EntrustBuy");
                case "1":
                    return CoreResource.GetString("DictionaryEntry_EntrustSell");
            }
            return bs;
        }

        /// <summary>
        /// 应答历史交割查询
        /// </summary>
        /// <param name="dataset">历史交割数据</param>
        public override void ResQueryHisDelivery(WfDataSet dataset)
        {
            base.ResQueryHisDelivery(dataset);
            // A non-zero return code skips all list updates, so the rows from the previous reply
            // stay on screen and only the error message is shown.
            if (dataset.ReturnCode == 0)
            {
                // The reply may arrive off the UI thread, and the bound collection must be changed
                // on the dispatcher thread, so all list and footer updates go through the
                // MvvmLight dispatcher helper.
                DispatcherHelper.CheckBeginInvokeOnUI(delegate
                {
                    // Each reply replaces the earlier records rather than adding to them.
                    // Numbering restarts at 1 for every reply.
                    HisDeliveryModels.Clear();
                    int index = 1;
                    dataset.Value.ForEach(
                        delegate(Dictionary<string, string> dict)
                        {
                            // Every record dictionary must contain each key read here. A missing
                            // key makes the indexer throw KeyNotFoundException inside the UI
                            // callback.
                            var model = new HisDelivery
                            {
                                Index = index++.ToString(CultureInfo.InvariantCulture),
                                BusinessName = dict["business_name"],
                                StockCode = dict["stock_code"],
                                StockName = dict["stock_name"],
                                EntrustBs = ResolveEntrustBs(dict["entrust_bs"]),
                                BusinessAmount = dict["business_amount"],
                                BusinessPrice = dict["business_price"],
                                BusinessBalance = dict["business_balance"],
                                OccurBalance = dict["occur_balance"],
                                PostAmount = dict["post_amount"],
                                PostBalance = dict["post_balance"],
                                Fare = dict["fare"],
                                BusinessTime = dict["business_time"],
                                InitDate = dict["occur_date"]
                            };
                            HisDeliveryModels.Add(model);
                        });

                    // IsChecked is a nullable bool, so an unset (null) checkbox is treated like an
                    // unchecked one and the detail view is used.
                    if (CollectCheck.IsChecked == true)
                    {
                        OnCollect(null, null);
                    }
                    else
                    {
                        OnDetail(null, null);
                    }
                    // The totals are summed over QueryItemCollection after it has been refilled.
                    // In merged mode they are therefore taken from the merged rows, not from the
                    // raw records.
                    var buyTotalBalance =
                        CommonUtil.FormatPrice(
                            (double)QueryItemCollection.Sum(delivery => CommonUtil.GetDecimalValue(delivery.BusinessBalance)),
                            null);
                    var buyTotalFare =
                        CommonUtil.FormatPrice(
                            (double)QueryItemCollection.Sum(delivery => CommonUtil.GetDecimalValue(delivery.Fare)), null);
                    _statisticObject.BusinessBalance = buyTotalBalance;
                    _statisticObject.Fare = buyTotalFare;
                });
            }
            else
            {
                DispatcherHelper.CheckBeginInvokeOnUI(
                    () => FXMessageManager.Instance().Show(dataset.ErrorInfo, CoreResource.GetString("Msg_Prompt"),
                        MessageBoxButton.OK, MessageBoxImage.Error,
                        MsgDirection.None));
            }
        }

        /// <summary>
        /// 重置，清空列表
        /// </summary>
        public override void Reset()
        {
            // Only the displayed rows are cleared. HisDeliveryModels and the footer values stay as
            // they were until the next reply.
            QueryItemCollection.Clear();
        }

        #region 事件

        /// <summary>
        /// 合并显示事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void OnCollect(object sender, RoutedEventArgs e)
        {
            try
            {
                // The index counter is captured by the Select lambda. ToList runs the query once,
                // so the groups are numbered 1..n in the order each key first appears in
                // HisDeliveryModels.
                var index = 1;
                // Records are grouped by the composite key of code, name, business name and
                // direction. BusinessPrice is total balance divided by total amount, a weighted
                // average. Example: 100 at 10.00 (balance 1000) and 200 at 10.60 (balance 2120)
                // gives 3120 / 300 = 10.40. A group whose amounts sum to 0 does not throw, because
                // double division by zero gives Infinity or NaN. Fare, time, date and post fields
                // are not set on merged rows.
                var collect =
                    HisDeliveryModels.GroupBy(
                        model => new { model.StockCode, model.StockName, model.BusinessName, model.EntrustBs })
                        .Select(models => new HisDelivery
                        {
                            Index = index++.ToString(CultureInfo.InvariantCulture),
                            StockCode = models.Key.StockCode,
                            StockName = models.Key.StockName,
                            BusinessName = models.Key.BusinessName,
                            EntrustBs = models.Key.EntrustBs,
                            BusinessAmount = models.Sum(model => double.Parse(model.BusinessAmount)).ToString("F2"),
                            BusinessBalance = models.Sum(model => double.Parse(model.BusinessBalance)).ToString("F2"),
                            BusinessPrice =
                                (models.Sum(model => double.Parse(model.BusinessBalance))
                                 / models.Sum(model => double.Parse(model.BusinessAmount))).ToString("F2"),
                            OccurBalance = models.Sum(model => double.Parse(model.OccurBalance)).ToString("F2"),
                        })
                        .ToList();
                // The clear comes only after the merged list is fully built. If parsing throws,
                // the current models are shown unmerged instead.
                _queryItemCollection.Clear();
                // The merged rows go through the same ShowModel path as the detail rows.
                collect.ForEach(ShowModel);
            }
            catch (Exception)
            {
                // Any failure while building the merged list falls back to the detail view.
                // Examples are a value that double.Parse cannot read in the current culture, or a
                // null value.
                OnDetail(null, null);
            }
        }

        /// <summary>
        /// 选中展开事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void OnDetail(object sender, RoutedEventArgs e)
        {
            // The sender and e arguments are not used, which lets the reply handler call this with
            // nulls. Each call rebuilds the list from the raw records in reply order.
            _queryItemCollection.Clear();
            HisDeliveryModels.ForEach(ShowModel);
        }

        /// <summary>
        /// 刷新事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            // The request is sent only when both pickers hold a date. The order of the two dates
            // is not checked here.
            if (endDatePicker.Value != null && startDatePicker.Value != null)
            {
                // Dates are sent as eight-digit year, month, day strings. The start date goes
                // first to ReqQueryHisDelivery, and the result comes back later through
                // ResQueryHisDelivery, not from this call.
                var endDate = endDatePicker.Value.Value.ToString("yyyyMMdd");
                var startDate = startDatePicker.Value.Value.ToString("yyyyMMdd");
                CoreComm.Instance().ReqQueryHisDelivery(startDate, endDate, "");
            }
        }

        /// <summary>
        /// 显示模型
        /// </summary>
        /// <param name="model">历史交割模型</param>
        private void ShowModel(HisDelivery model)
        {
            _queryItemCollection.Add(model);
        }

        /// <summary>
        /// 导出事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void OnExport(object sender, RoutedEventArgs e)
        {
            // The default name and filter offer the old .xls format, which matches the
            // CreateExcel2003 call below.
            var saveFileDialog = new SaveFileDialog { FileName = "historydelivery", DefaultExt = ".xls", Filter = "Excel文件(.xls)|*.xls" };
            var dResult = saveFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool. A cancelled or closed dialog skips the export.
            if (dResult == true)
            {
                string fileName = saveFileDialog.FileName;
                DataSet dsResult = new DataSet("DataSetSheet1");
                var dataTable = new DataTable("DataTableSheet1");
                // The 14 columns are added in the same order as the values in each row array
                // below, so a column added or moved here must be matched there.
                dataTable.Columns.Add("序号");
                dataTable.Columns.Add("操作");
                dataTable.Columns.Add("委托0证券代码");
                dataTable.Columns.Add("证券名称");
                dataTable.Columns.Add("买卖标志");
                dataTable.Columns.Add("成交数量");
                dataTable.Columns.Add("成交均价");
                dataTable.Columns.Add("成交金额");
                dataTable.Columns.Add("发生金额");
                dataTable.Columns.Add("交易数量");
                dataTable.Columns.Add("交易金额");
                dataTable.Columns.Add("手续费");
                dataTable.Columns.Add("成交时间");
                dataTable.Columns.Add("交易日期");
                // Only the currently displayed rows are exported, so a merged view exports merged
                // rows, with their unset fields left empty.
                foreach (var historyEntrust in QueryItemCollection)
                {
                    dataTable.Rows.Add(new object[]
			        {	
			    	historyEntrust.Index,
                    historyEntrust.BusinessName,
                    historyEntrust.StockCode,
                    historyEntrust.StockName,
                    historyEntrust.EntrustBs,
                    historyEntrust.BusinessAmount,
			    	historyEntrust.BusinessPrice,
			    	historyEntrust.BusinessBalance,
			    	historyEntrust.OccurBalance,
			    	historyEntrust.PostAmount,
			    	historyEntrust.PostBalance,
			    	historyEntrust.Fare,
			    	historyEntrust.BusinessTime,
                    historyEntrust.InitDate
			        });
                }
                dsResult.Tables.Add(dataTable);
                var npOiHelper = new NpoiHelper();
                // CreateExcel2003 reports success as a bool, and that value alone chooses between
                // the success and failure messages.
                var isExport = npOiHelper.CreateExcel2003(fileName, "historydelivery", dsResult, 0);
                if (isExport)
                {
                    MessageBox.Show("导出文件成功,文件存放到" + fileName, "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show("导出文件失败!", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        #endregion 事件
    }
}
