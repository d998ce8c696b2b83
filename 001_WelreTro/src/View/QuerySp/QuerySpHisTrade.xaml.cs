/*
 * Shows a user's historical trades for a chosen date range, either trade by trade or grouped into
 * summary rows, and exports the rows on screen to an .xls file. The refresh button sends a query
 * with the two picker dates. The response arrives in ResSpQueryHisTrade, which on success rebuilds
 * HisTradeModels from the returned dictionaries and then fills the bound QueryItemCollection
 * through OnDetail or OnCollect, depending on sumType. HisTradeModels keeps the parsed rows, so
 * switching sumType reshapes the display without a new query. The footer object shows the total
 * BusinessBalance of whatever rows are displayed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Expression;
using Tornenor.Expression.Controls;
using WelreTro.Common;
using WelreTro.Core;

namespace WelreTro.View.QuerySp
{
    /// <summary>
    /// QuerySpHisTrade.xaml 的交互逻辑
    /// </summary>
    public partial class QuerySpHisTrade : CommonQuoteView
    {
        /// <summary>
        /// Backing store for the rows on screen. QueryItemList wraps this exact instance, so every
        /// update clears and refills it in place; assigning a new collection would leave the list
        /// showing the old one.
        /// </summary>
        private ObservableCollection<HisTradeModel> _queryItemCollection;
        /// <summary>
        /// Footer row labelled "合计". It is created once and only its BusinessBalance is rewritten
        /// after each successful query.
        /// </summary>
        private readonly HisTradeModel _statisticObject;
        private ListCollectionView QueryItemList { get; set; }

        /// <summary>
        /// 历史成交数据集
        /// </summary>
        private ObservableCollection<HisTradeModel> QueryItemCollection
        {
            get { return _queryItemCollection; }
            set { _queryItemCollection = value; }
        }

        /// <summary>
        /// 温存传输的历史成交数据
        /// </summary>
        private List<HisTradeModel> HisTradeModels { get; set; }

        /// <summary>
        /// 初始化便捷查询
        /// </summary>
        public QuerySpHisTrade()
        {
            _queryItemCollection = new ObservableCollection<HisTradeModel>();
            _statisticObject = new HisTradeModel {Index = "合计"};
            InitializeComponent();
            textBlock1.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            textBlock2.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);

            // The default range covers the 30 days ending now.
            DateTime now = DateTime.Now;
            endDatePicker.Value = now;
            startDatePicker.Value = now.AddDays(-30);

            // This is assigned after InitializeComponent, so a selection event raised while the
            // XAML loads can still see it as null.
            HisTradeModels = new List<HisTradeModel>();
            QueryItemList = new ListCollectionView(QueryItemCollection);
            listViewHisTrade.ItemsSource = QueryItemList;
            listViewHisTrade.FooterObj = _statisticObject;
        }

        /// <summary>
        /// 查询（历史成交-添加历史成交数据）
        /// </summary>
        /// <param name="dataset"></param>
        public override void ResSpQueryHisTrade(WfDataSet dataset)
        {
            // The base handler runs first, for both success and failure.
            base.ResQueryTrade(dataset);

            // A return code of zero is treated as success; any other code only shows ErrorInfo.
            if (dataset.ReturnCode == 0)
            {
                // Post queues the rebuild on SynContext instead of running it inline, so this
                // method returns before either list changes.
                SynContext.Post(state =>
                {
                    // Rows are numbered from 1 in response order. A key missing from a dictionary
                    // becomes an empty string and is not an error.
                    int index = 1;
                    // Clearing first means each response replaces the earlier results rather than
                    // adding to them.
                    HisTradeModels.Clear();
                    dataset.Value.ForEach(dict =>
                    {
                        var hisTradeModel = new HisTradeModel
                        {
                            Index = index++.ToString(CultureInfo.InvariantCulture),
                            StockCode = dict.ContainsKey("StockCode") ? dict["StockCode"] : "",
                            StockName = dict.ContainsKey("StockName") ? dict["StockName"] : "",
                            EntrustBs = ResolveEntrustBs(dict.ContainsKey("EntrustBs") ? dict["EntrustBs"] : ""),
                            BusinessAmount = dict.ContainsKey("BusinessAmount") ? dict["BusinessAmount"] : "",
                            BusinessPrice = dict.ContainsKey("BusinessPrice") ? dict["BusinessPrice"] : "",
                            BusinessBalance = dict.ContainsKey("BusinessBalance") ? dict["BusinessBalance"] : "",
                            OccurBalance = dict.ContainsKey("OccurBalance") ? dict["OccurBalance"] : "",
                            BusinessTime = dict.ContainsKey("BusinessTime") ? dict["BusinessTime"] : "",
                            InitDate = dict.ContainsKey("InitDate") ? dict["InitDate"] : ""
                        };

                        HisTradeModels.Add(hisTradeModel);
                    });

                    // Index 0 selects the per-trade view; any other index selects the grouped
                    // summary.
                    if (sumType.SelectedIndex == 0)
                    {
                        OnDetail();
                    }
                    else
                    {
                        OnCollect();
                    }

                    // The total is taken from the displayed rows after they are refilled, so it
                    // matches the current mode. For example, detail rows with balances 100.5 and
                    // 200 give 300.5, which is then formatted by FormatPrice.
                    var amount =
                        CommonUtil.FormatPrice(
                            (double)QueryItemCollection.Sum(hisTrade => CommonUtil.GetDecimalValue(hisTrade.BusinessBalance)));
                    _statisticObject.BusinessBalance = amount;
                }, dataset);

            }
            else
            {
                // The error box is raised on the UI dispatcher because the response can arrive on
                // another thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    FXMessageManager.Instance()
                        .Show(dataset.ErrorInfo, CoreResource.GetString("Common_Hint"), MessageBoxButton.OK, MessageBoxImage.Hand));
            }
        }

        /// <summary>
        /// Only the displayed rows are cleared. HisTradeModels and the footer keep their values, so
        /// changing sumType afterwards fills the list again from the last response.
        /// </summary>
        public override void Reset()
        {
            QueryItemCollection.Clear();
        }

        #region 界面事件

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            // Both dates must be set; otherwise the click sends nothing.
            if (endDatePicker.Value != null && startDatePicker.Value != null)
            {
                // Dates go out as eight-digit year-month-day strings. The time of day from the
                // picker is dropped.
                string endDatetime = endDatePicker.Value.Value.ToString("yyyyMMdd");
                string beginDatetime = startDatePicker.Value.Value.ToString("yyyyMMdd");
                CoreComm.Instance().ReqSpQueryHisTrade(beginDatetime, endDatetime, "");
            }
        }

        /// <summary>
        /// 委托方向解析
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        private static string ResolveEntrustBs(string bs)
        {
            // The two known side codes become localised buy and sell text, and any other value
            // passes through unchanged. Because OnCollect groups on this text, one side always
            // gives one group.
            switch (bs)
            {
                case CoreConstant.EntrustBsBuy:
                    return CoreResource.GetString("BUY");
                case CoreConstant.EntrustBsSell:
                    return CoreResource.GetString("SELL");
                default:
                    return bs;
            }
        }

        /// <summary>
        /// Excel导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExport(object sender, RoutedEventArgs e)
        {
            var saveFileDialog = new SaveFileDialog { FileName = "历史成交", DefaultExt = ".xls", Filter = "Ecxel文件(*.xls)|*.xls" };
            var dialogResult = saveFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true goes on to export.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                string filepath = saveFileDialog.FileName;

                DataSet dataSet = new DataSet("历史成交");
                DataTable dataTable = new DataTable("table");
                // Columns are added in the same order as the values in Rows.Add below, and that
                // order must stay in step.
                dataTable.Columns.Add("序号");
                // Numeric columns are typed as double so the sheet holds numbers. Adding a row
                // converts the model's strings, and an empty string in one of these fields is
                // written as an empty cell.
                dataTable.Columns[0].DataType = typeof(double);
                dataTable.Columns.Add("证券代码");
                dataTable.Columns.Add("证券名称");
                dataTable.Columns.Add("委托方向");
                dataTable.Columns.Add("成交数量");
                dataTable.Columns[4].DataType = typeof(double);
                dataTable.Columns.Add("成交价格");
                dataTable.Columns[5].DataType = typeof(double);
                dataTable.Columns.Add("成交金额");
                dataTable.Columns[6].DataType = typeof(double);
                dataTable.Columns.Add("发生金额");
                dataTable.Columns[7].DataType = typeof(double);
                dataTable.Columns.Add("成交时间");
                dataTable.Columns.Add("成交日期");

                // The export takes whatever the list currently shows, detail or summary rows, and
                // leaves out the footer total.
                foreach (var model in QueryItemCollection)
                {
                    dataTable.Rows.Add(
                        model.Index, model.StockCode, model.StockName,
                        model.EntrustBs, ToCell(model.BusinessAmount), ToCell(model.BusinessPrice),
                        ToCell(model.BusinessBalance), ToCell(model.OccurBalance), model.BusinessTime,
                        model.InitDate);
                }

                dataSet.Tables.Add(dataTable);
                var npoiHelper = new NpoiHelper();
                // The helper's bool result alone decides which message box appears; no exception
                // handling surrounds it here.
                bool ret = npoiHelper.CreateExcel2003(filepath, "历史成交", dataSet, 0);
                if (ret)
                {
                    MessageBox.Show(String.Format("成功导出到文件：{0}", filepath), "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageBox.Show("导出失败", "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// 切换汇总类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SumType_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The guard skips reshaping before any data has arrived, including events raised
            // during InitializeComponent before the list is assigned.
            if (HisTradeModels != null && HisTradeModels.Count > 0)
            {
                if (sumType.SelectedIndex == 0)
                {
                    OnDetail();
                }
                else
                {
                    OnCollect();
                }
            }
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 明细
        /// </summary>
        private void OnDetail()
        {
            // Detail mode shows the same model instances held in HisTradeModels, not copies.
            QueryItemCollection.Clear();
            HisTradeModels.ForEach(model => QueryItemCollection.Add(model));
        }

        /// <summary>
        /// 汇总
        /// </summary>
        private void OnCollect()
        {
            // The counter is captured by the Select lambda and increments as ToList walks the
            // groups. Price is total balance over total amount: trades of 100 at 10 (balance 1000)
            // and 300 at 12 (balance 3600) give amount 400.00, balance 4600.00 and price 11.50. A
            // zero total amount makes the double division yield NaN or infinity rather than throw.
            int index = 1;
            // Summary rows group by code, name and the already-localised side text, so one
            // security traded both ways gives two rows. Indexes restart at 1 in group order, and
            // time and date are blank because a group spans many trades. An empty amount, balance
            // or occur value counts as zero, and a non-numeric one in any trade throws here.
            var list = HisTradeModels.GroupBy(model => new {model.StockCode, model.StockName, model.EntrustBs})
                .Select(models =>
                    new HisTradeModel
                    {
                        Index = index++.ToString(CultureInfo.InvariantCulture),
                        StockCode = models.Key.StockCode,
                        StockName = models.Key.StockName,
                        EntrustBs = models.Key.EntrustBs,
                        BusinessAmount = models.Sum(model => ParseOrZero(model.BusinessAmount)).ToString("F"),
                        BusinessBalance = models.Sum(model => ParseOrZero(model.BusinessBalance)).ToString("F"),
                        BusinessPrice =
                            (models.Sum(model => ParseOrZero(model.BusinessBalance)) /
                             models.Sum(model => ParseOrZero(model.BusinessAmount))).ToString("F"),
                        OccurBalance = models.Sum(model => ParseOrZero(model.OccurBalance)).ToString("F"),
                        BusinessTime = "",
                        InitDate = ""
                    })
                .ToList();
                
            // The new rows are built completely before the display is cleared, so a parse failure
            // in the grouping leaves the old rows on screen.
            QueryItemCollection.Clear();
            list.ForEach(model => QueryItemCollection.Add(model));
        }

        /// <summary>
        /// double.Parse uses the current culture, so decimal separators in the response must match
        /// it.
        /// </summary>
        private static double ParseOrZero(string value)
        {
            return string.IsNullOrEmpty(value) ? 0 : double.Parse(value);
        }

        /// <summary>
        /// The return type is object so that one branch can yield DBNull and the other a string. A
        /// non-empty value that is not a number makes Rows.Add fail for the typed columns.
        /// </summary>
        private static object ToCell(string value)
        {
            return string.IsNullOrEmpty(value) ? (object)DBNull.Value : value;
        }

        #endregion
    }
}
