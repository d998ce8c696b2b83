/*
 * Shows a user's historical trades for a chosen date range as either one row per fill or one row
 * per stock and direction, with a footer total, and exports the visible rows to an Excel 2003
 * file. The refresh handler sends the date range out, and the answer later comes back through
 * ResQueryHisTrade. That answer is kept in HisTradeModels as the raw list. OnDetail and OnCollect
 * then rebuild QueryItemCollection from that list, and the ListCollectionView bound to the grid
 * reflects each rebuild.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Expression;
using Tornenor.Expression.Controls;
using WelreTro.Common;
using WelreTro.Core;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WelreTro.View.Query
{
    public partial class QueryHisTrade : CommonQuoteView
    {
        /// <summary>
        /// Footer row shared with the grid; only its BusinessBalance is rewritten after each
        /// response, so it keeps showing the last total even after Reset.
        /// </summary>
        private readonly HisTradeModel _statisticObject = new HisTradeModel { Index = CoreResource.GetString("jg.txt.summary") };
        private ObservableCollection<HisTradeModel> _queryItemCollection = new ObservableCollection<HisTradeModel>();

        /// <summary>
        /// Wraps QueryItemCollection once in the constructor, so later Clear and Add calls on the
        /// collection show up in the grid without rebinding.
        /// </summary>
        private ListCollectionView QueryItemList { get; set; }

        private ObservableCollection<HisTradeModel> QueryItemCollection
        {
            get { return _queryItemCollection; }
            set { _queryItemCollection = value; }
        }

        /// <summary>
        /// Raw rows from the latest response; OnDetail and OnCollect both read from it, so
        /// switching views never requests data again.
        /// </summary>
        private List<HisTradeModel> HisTradeModels { get; set; }

        public QueryHisTrade() : base()
        {
            InitializeComponent();
            textBlock1.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            textBlock2.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            //时间控件赋值
            DateTime serverTime = DateTime.Now;
            // Defaults the range to the 30 days ending at the current local time.
            this.endDatePicker.Value = serverTime;
            this.startDatePicker.Value = serverTime.AddDays(-30);

            this.HisTradeModels = new List<HisTradeModel>();
            // The ItemsSource must be this view over the same collection instance, which is why
            // the collection is cleared and refilled rather than replaced.
            this.QueryItemList = new ListCollectionView(this.QueryItemCollection);
            this.listViewHisTrade.ItemsSource = this.QueryItemList;
            this.listViewHisTrade.FooterObj = _statisticObject;
        }

        /// <summary>
        /// Any non-zero ReturnCode shows the error text in a dialog and leaves the previous rows on
        /// screen.
        /// </summary>
        public override void ResQueryHisTrade(WfDataSet dataset)
        {
            base.ResQueryTrade(dataset);
            if (dataset.ReturnCode == 0)
            {
                // Results may arrive off the UI thread, and the bound collection may only be
                // changed on the dispatcher thread, so all work below is queued there.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    this.HisTradeModels.Clear();
                    // Numbers rows from 1 in response order; the counter is captured and advanced
                    // by the lambda.
                    var index = 1;
                    dataset.Value.ForEach(dict =>
                    {
                        var hisTradeModel = new HisTradeModel
                        {
                            Index = (index++).ToString(CultureInfo.InvariantCulture),
                            StockCode = dict["stock_code"],
                            StockName = dict["stock_name"],
                            EntrustBs = ResolveEntrustBs(dict["entrust_bs"]),
                            BusinessAmount = dict["business_amount"],
                            BusinessPrice = dict["business_price"],
                            BusinessBalance = dict["business_balance"],
                            OccurBalance = dict["occur_balance"],
                            BusinessTime = dict["business_time"],
                            InitDate = dict["init_date"]
                        };
                        
                        this.HisTradeModels.Add(hisTradeModel);
                    });

                    // A null IsChecked (indeterminate box) is treated like unchecked and shows the
                    // detail rows.
                    if (CollectCheck.IsChecked != null)
                        if (this.CollectCheck.IsChecked.Value)
                            OnCollect(null, null);
                        else
                            OnDetail(null, null);
                    else
                        OnDetail(null, null);

                    // Sums whatever view is now shown. The grouped and detail views hold the same
                    // balance total, so the footer matches either one.
                    string v = CommonUtil.FormatPrice((double)QueryItemCollection.Sum(hisTrade => CommonUtil.GetDecimalValue(hisTrade.BusinessBalance)), null);

                    _statisticObject.BusinessBalance = v;
                });

            }
            else
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    FXMessageManager.Instance().Show(dataset.ErrorInfo, CoreResource.GetString("trade"),
                                  MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }

        /// <summary>
        /// This also runs as a plain method with null arguments after each response. Any parse
        /// failure inside is swallowed, and the detail rows are then shown instead.
        /// </summary>
        private void OnCollect(object sender, RoutedEventArgs e)
        {
            try
            {
                var index = 1;
                // Groups fills by code, name and resolved direction. The grouped rows carry no
                // time or date. Their price is a weighted average: total balance divided by total
                // amount. For example, fills of 100 at balance 1000 and 300 at balance 3600 give
                // amount 400.00, balance 4600.0000 and price 11.500.
                var collationData = (from models in HisTradeModels
                                     group models by new
                                     {
                                         models.StockCode,
                                         models.StockName,
                                         models.EntrustBs
                                     } into m
                                     select new HisTradeModel
                                     {
                                         // The counter advances as ToList enumerates the groups,
                                         // so grouped rows are numbered 1..n in first-seen order.
                                         Index = (index++).ToString(CultureInfo.InvariantCulture),
                                         StockCode = m.Key.StockCode,
                                         StockName = m.Key.StockName,
                                         EntrustBs = m.Key.EntrustBs,
                                         BusinessAmount = m.Sum(model => Double.Parse(model.BusinessAmount)).ToString("F"),
                                         BusinessBalance = m.Sum(model => Double.Parse(model.BusinessBalance)).ToString("f4"),
                                         BusinessPrice = (m.Sum(model => Double.Parse(model.BusinessBalance)) / m.Sum(model => Double.Parse(model.BusinessAmount))).ToString(@"f3"),
                                         OccurBalance = m.Sum(model => Double.Parse(model.OccurBalance)).ToString("f4")
                                     }).ToList();
                // Clearing happens only after the whole query has succeeded, so a failed parse
                // never leaves a half-filled grid.
                QueryItemCollection.Clear();
                collationData.ForEach(model => QueryItemCollection.Add(model));
            }
            catch (Exception)
            {
                OnDetail(null, null);
            }
        }

        private void OnDetail(object sender, RoutedEventArgs e)
        {
            // Shows the stored rows themselves, keeping the numbering they were given when the
            // response arrived.
            QueryItemCollection.Clear();
            HisTradeModels.ForEach(model => QueryItemCollection.Add(model));
        }

        public override void Reset()
        {
            // Empties only the visible rows; HisTradeModels keeps the last response, so toggling
            // the view brings the rows back.
            this.QueryItemCollection.Clear();
        }

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            // Sends nothing unless both pickers hold a date.
            if (this.endDatePicker.Value != null
                && this.startDatePicker.Value != null)
            {
                // Dates go out as yyyy-MM-dd strings with no time part.
                String endDateStr = endDatePicker.Value.Value.ToString("yyyy-MM-dd");
                var startDateStr = ((DateTime?)startDatePicker.Value).Value.ToString("yyyy-MM-dd");
                WelreTro.Core.CoreComm.Instance().ReqQueryHisTrade(startDateStr, endDateStr, "");
            }
        }

        private static string ResolveEntrustBs(string bs)
        {
            // Turns the raw direction code into a display label. "1" and "2" get their resource
            // strings, and any other value, including null, becomes "--".
            switch (bs)
            {
                case "1":
                    return CoreResource.GetString("jg.txt.heads_up_buy");
                case "2":
                    return CoreResource.GetString("jg.txt.sandbagged_sale");
                default:
                    return "--";
            }
        }

        private void OnExport(object sender, RoutedEventArgs e)
        {
            var saveFileDialog = new SaveFileDialog
            {
                FileName = CoreResource.GetString("jg.txt.export_excel_file_name"),
                DefaultExt = CoreResource.GetString("jg.txt.excel2003_extension"),
                Filter = CoreResource.GetString("jg.txt.excel2003_filter")
            };
            var result = saveFileDialog.ShowDialog();
            // Does nothing if the dialog is cancelled or closed.
            if (result.GetValueOrDefault() && result.HasValue)
            {
                var fileName = saveFileDialog.FileName;

                var ds = new DataSet(CoreResource.GetString("jg.txt.historical_transaction"));
                var hisDataTable = new DataTable(CoreResource.GetString("jg.txt.historical_transaction_summary"));
                // The ten columns must stay in the same order as the values in the row array
                // below.
                hisDataTable.Columns.Add(CoreResource.GetString("jg.txt.number"));
                hisDataTable.Columns.Add(CoreResource.GetString("jg.txt.nature"));
                hisDataTable.Columns.Add(CoreResource.GetString("jg.txt.name"));
                hisDataTable.Columns.Add(CoreResource.GetString("jg.txt.direction"));
                hisDataTable.Columns.Add(CoreResource.GetString("jg.txt.billing_count"));
                hisDataTable.Columns.Add(CoreResource.GetString("jg.txt.deal_price"));
                hisDataTable.Columns.Add(CoreResource.GetString("jg.txt.spot_invest_amount"));
                hisDataTable.Columns.Add(CoreResource.GetString("jg.txt.income_amount"));
                hisDataTable.Columns.Add(CoreResource.GetString("jg.txt.cc_time"));
                hisDataTable.Columns.Add(CoreResource.GetString("jg.txt.cc_date"));

                // Exports what is currently shown, so the file holds grouped or detail rows to
                // match the checkbox state.
                foreach (var hisTradeModel in this.QueryItemCollection)
                {
                    hisDataTable.Rows.Add(new object[] {hisTradeModel.Index, hisTradeModel.StockCode,
                                                        hisTradeModel.StockName,hisTradeModel.EntrustBs,
                                                        hisTradeModel.BusinessAmount,hisTradeModel.BusinessPrice,
                                                        hisTradeModel.BusinessBalance,hisTradeModel.OccurBalance,
                                                        hisTradeModel.BusinessTime,hisTradeModel.InitDate});
                }

                ds.Tables.Add(hisDataTable);

                var npoiHelper = new NpoiHelper();

                // CreateExcel2003 reports success as a bool; the result chooses which message is
                // shown.
                var excelFlag = npoiHelper.CreateExcel2003(fileName, CoreResource.GetString("jg.txt.export_excel_file_name"), ds, 0);
                if (excelFlag)
                {
                    // The success message places the chosen path between two resource strings.
                    MessageBox.Show(CoreResource.GetString("jg.txt.file_save_successfully_to_paragraph_") + fileName + CoreResource.GetString("jg.txt.file_save_successfully_to_backward"),
                        CoreResource.GetString("jg.txt.tip_information"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(CoreResource.GetString("jg.txt.file_save_failed"),
                        CoreResource.GetString("jg.txt.tip_information"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

    }

}
