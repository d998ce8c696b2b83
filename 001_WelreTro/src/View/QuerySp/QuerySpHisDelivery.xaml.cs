/*
 * Shows history records for a date range in a list view. A refresh click sends the request. The
 * response override turns each returned dictionary into a HisDelivery row and keeps those rows in
 * HisDeliveryModels. From these raw rows the display collection is rebuilt either as a one-to-one
 * detail list or as grouped rows, depending on sumType, and a footer object receives the
 * business-balance and fare totals. The display collection is cleared and refilled in place, so
 * the list view bound through QueryItemList follows every change, and export writes whatever rows
 * are currently displayed.
 */
#region using

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Tornenor.Base.BaseCtrl;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Expression;
using Tornenor.Expression.Controls;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using WelreTro.Common;
using WelreTro.Core;

#endregion

namespace WelreTro.View.QuerySp
{
	/// <summary>
	///     QuerySpHisDelivery.xaml 的交互逻辑
	/// </summary>
	public partial class QuerySpHisDelivery : CommonQuoteView
	{
		#region 属性

		/// <summary>
		/// The single display collection for both views; it is only ever cleared and refilled,
		/// never replaced, because QueryItemList and the list view wrap this instance.
		/// </summary>
		private ObservableCollection<HisDelivery> _queryItemCollection;

		/// <summary>
		///     数据集合
		/// </summary>
		private ObservableCollection<HisDelivery> QueryItemCollection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _queryItemCollection; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _queryItemCollection = value; }
		}

		/// <summary>
		/// The footer row, created once with Index "统计"; only its BusinessBalance and Fare are
		/// rewritten after each successful response.
		/// </summary>
		private readonly HisDelivery _statisticObject;

		/// <summary>
		///     数据栏列表
		/// </summary>
		private ListCollectionView QueryItemList { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }



		/// <summary>
		/// Raw rows from the last successful response, kept separately so the view can switch
		/// between detail and grouped form without a new request.
		/// </summary>
		private List<HisDelivery> HisDeliveryModels { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuerySpHisDelivery()
		{
			_queryItemCollection = new ObservableCollection<HisDelivery>();
			_statisticObject = new HisDelivery { Index = "统计" };
			InitializeComponent();
			textBlock1.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
			textBlock2.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
			var current = DateTime.Now;
			endDatePicker.Value = current;
			// The default query range ends now and starts 30 days earlier.
			startDatePicker.Value = current.AddDays(-30);
			HisDeliveryModels = new List<HisDelivery>();
			//数据处理
			QueryItemList = new ListCollectionView(QueryItemCollection);
			//绑定ListView
			listViewHisDelivery.ItemsSource = QueryItemList;
			listViewHisDelivery.FooterObj = _statisticObject;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ResSpQueryHisDelivery(WfDataSet dataset)
		{
			base.ResQueryHisDelivery(dataset);
			if (dataset.ReturnCode == 0)
			{
				// Rebuilding is posted to SynContext instead of running on the calling thread; the
				// lambda reads dataset through its closure rather than the state argument.
				SynContext.Post(state =>
				{
					// Rows from the previous response are dropped, so both views reflect only this
					// response.
					HisDeliveryModels.Clear();
                    // Numbering starts at 1 and follows the order of dictionaries in the response.
                    var index = 1;
                    dataset.Value.ForEach(dict =>
                    {
                        // A missing key becomes an empty string, which ParseOrZero reads as 0 and
                        // ToCell exports as an empty cell; the fee is read from key fare2.
                        var model = new HisDelivery
                        {
                            Index = (index++).ToString(CultureInfo.InvariantCulture),
                            BusinessName = ResolveBusinessName(dict.ContainsKey("businessflag") ? dict["businessflag"] : ""),
                            StockCode = dict.ContainsKey("stockcode") ? dict["stockcode"] : "",
                            StockName = dict.ContainsKey("stockname") ? dict["stockname"] : "",
                            EntrustBs = ResolveEntrustBs(dict.ContainsKey("entrustbs") ? dict["entrustbs"] : ""),
                            BusinessAmount = dict.ContainsKey("businessamount") ? dict["businessamount"] : "",
                            BusinessPrice = dict.ContainsKey("businessprice") ? dict["businessprice"] : "",
                            BusinessBalance = dict.ContainsKey("businessbalance") ? dict["businessbalance"] : "",
                            OccurBalance = dict.ContainsKey("occurbalance") ? dict["occurbalance"] : "",
                            PostAmount = dict.ContainsKey("postamount") ? dict["postamount"] : "",
                            PostBalance = dict.ContainsKey("postbalance") ? dict["postbalance"] : "",
                            Fare = dict.ContainsKey("fare2") ? dict["fare2"] : "",
                            BusinessTime = dict.ContainsKey("businesstime") ? dict["businesstime"] : "",
                            InitDate = dict.ContainsKey("initdate") ? dict["initdate"] : ""
                        };
                        HisDeliveryModels.Add(model);
                    });

					// The view is built before the totals, so the totals are summed over exactly
					// the rows the list shows.
					if (sumType.SelectedIndex == 0)
						OnDetail();
					else
						OnCollect();
					//统计
					var businessBalance = CommonUtil.FormatPrice((double)QueryItemCollection.Sum(delivery => CommonUtil.GetDecimalValue(delivery.BusinessBalance)), null);
					// In detail view the totals sum the raw rows, and in grouped view they sum the
					// group rows. The footer is set only here, so changing sumType later leaves it
					// as it was.
					var fare = CommonUtil.FormatPrice((double)QueryItemCollection.Sum(delivery => CommonUtil.GetDecimalValue(delivery.Fare)), null);
					_statisticObject.BusinessBalance = businessBalance;
					_statisticObject.Fare = fare;
				}, dataset);
			}
			else
			{
				// On a nonzero return code, rows and footer stay unchanged and the error text is
				// shown on the UI thread.
				DispatcherHelper.CheckBeginInvokeOnUI(() => FXMessageManager.Instance().Show(dataset.ErrorInfo, CoreResource.GetString("IDS_ErrorTitle"), MessageBoxButton.OK, MessageBoxImage.Error));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Reset()
		{
			// Only the displayed rows are cleared; HisDeliveryModels survives, so a later sumType
			// change refills the view from it.
			QueryItemCollection.Clear();
		}

		#region 事件

		/// <summary>
		///     刷新
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void refresh_Click(object sender, RoutedEventArgs e)
		{
			// A request is sent only when both pickers hold a value; the order of start and end is
			// not checked.
			if (endDatePicker.Value != null)
				if (startDatePicker.Value != null)
				{
                    // Both dates go out as eight-digit year-month-day strings, and the third
                    // request argument is left empty.
                    var end = endDatePicker.Value.Value.ToString("yyyyMMdd");
					var start = startDatePicker.Value.Value.ToString("yyyyMMdd");
					//查询
					CoreComm.Instance().ReqSpQueryHisDelivery(start, end, "");
				}
		}

		/// <summary>
		///     买卖方向
		/// </summary>
		/// <param name="bs"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string ResolveEntrustBs(string bs)
		{
			// Direction code "1" or "2" maps to a resource string; any other value, including the
			// empty string used for a missing key, shows blank.
			switch (bs)
			{
				case "1":
					return CoreResource.GetString("IDS_BS1");
				case "2":
					return CoreResource.GetString("IDS_BS2");
				default:
					return "";
			}
		}

		/// <summary>
		///     业务名称
		/// </summary>
		/// <param name="businessFlag"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string ResolveBusinessName(string businessFlag)
		{
			// Two business flag codes map to fixed collateral transfer-in and transfer-out labels;
			// every other flag shows blank.
			switch (businessFlag)
			{
				case "2222":
					return "担保品转入";
				case "4004":
					return "担保品转出";
				default:
					return "";
			}
		}

		/// <summary>
		///     导出
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnExport(object sender, RoutedEventArgs e)
		{
			var saveDialog = new SaveFileDialog { FileName = "担保品历史成交", DefaultExt = ".xls", Filter = "Excel文件(*.xls)|*.xls" };
			var dialog = saveDialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only a confirmed file choice gives true;
            // cancelling skips the export.
            if (dialog.GetValueOrDefault() && dialog != null)
			{
				var filename = saveDialog.FileName;
				var source = new DataSet("datasource");
				var dt = new DataTable("tablename");
				dt.Columns.Add("序号");
				// Numeric columns are typed Double so the spreadsheet holds numbers. Each value
				// must therefore convert from its string form, which also applies to the
				// comma-formatted sums. Empty fields and the "-" placeholders in grouped view are written
				// as empty cells.
				dt.Columns[0].DataType = typeof(Double);
				dt.Columns.Add("业务名称");
				dt.Columns.Add("证券代码");
				dt.Columns.Add("证券名称");
				dt.Columns.Add("买卖方向");
				dt.Columns.Add("成交数量");
				dt.Columns[5].DataType = typeof(Double);
				dt.Columns.Add("成交价格");
				dt.Columns[6].DataType = typeof(Double);
                dt.Columns.Add("成交金额");
				dt.Columns[7].DataType = typeof(Double);
                dt.Columns.Add("发生金额");
				dt.Columns[8].DataType = typeof(Double);
				dt.Columns.Add("交收数量");
				dt.Columns[9].DataType = typeof(Double);
                dt.Columns.Add("交收金额");
				dt.Columns[10].DataType = typeof(Double);
				dt.Columns.Add("费用合计");
				dt.Columns[11].DataType = typeof(Double);
                dt.Columns.Add("成交时间");
                dt.Columns.Add("发生日期");
				// The displayed rows are exported, so in grouped view the "-" columns become empty
				// cells and Index holds group numbers.
				foreach (var model in QueryItemCollection)
                    dt.Rows.Add(new object[] { 
                        model.Index, 
                        model.BusinessName, 
                        model.StockCode, 
                        model.StockName, 
                        model.EntrustBs, 
                        ToCell(model.BusinessAmount), 
                        ToCell(model.BusinessPrice), 
                        ToCell(model.BusinessBalance), 
                        ToCell(model.OccurBalance), 
                        ToCell(model.PostAmount), 
                        ToCell(model.PostBalance), 
                        ToCell(model.Fare), 
                        model.BusinessTime, 
                        model.InitDate 
                    });
				source.Tables.Add(dt);
				var npoiHelper = new NpoiHelper();
				// The returned flag alone decides which message is shown; the file path appears in
				// the success text.
				var flag = npoiHelper.CreateExcel2003(filename, "担保品历史成交", source);
				if (flag)
					MessageBox.Show("Excel文件已成功导出到" + filename + "!", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
				else
					MessageBox.Show("导出失败!", "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		///     汇总方式选择
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SumType_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Nothing is rebuilt before the first successful response has filled
			// HisDeliveryModels.
			if (HisDeliveryModels != null && HisDeliveryModels.Count > 0)
			{
				if (sumType.SelectedIndex == 0)
					OnDetail();
				else
					OnCollect();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnCollect()
		{
		    int index = 1;
            // Rows sharing code, name, business name and direction merge, and ToList numbers the
            // groups in first-seen order. For example, amounts 100 and 300 with balances 1000 and
            // 3300 give amount "400.00", balance "4,300.00" and price 4300/400 = "10.750". A group
            // whose amounts sum to zero produces a double infinity or NaN price instead of an
            // exception.
            var items = HisDeliveryModels.GroupBy(models => new { models.StockCode, models.StockName, models.BusinessName, models.EntrustBs }).Select(models => new HisDelivery
            {
                Index = (index++).ToString(CultureInfo.InvariantCulture),
                StockCode = models.Key.StockCode,
                StockName = models.Key.StockName,
                BusinessName = models.Key.BusinessName,
                EntrustBs = models.Key.EntrustBs,
                BusinessAmount = models.Sum(model => ParseOrZero(model.BusinessAmount)).ToString("N"),
                BusinessBalance = models.Sum(model => ParseOrZero(model.BusinessBalance)).ToString("N2"),
                BusinessPrice = (models.Sum(model => ParseOrZero(model.BusinessBalance)) / models.Sum(model => ParseOrZero(model.BusinessAmount))).ToString("N3"),
                OccurBalance = models.Sum(model => ParseOrZero(model.OccurBalance)).ToString("N2"),
                PostAmount = "-",
                PostBalance = "-",
                Fare = models.Sum(model => ParseOrZero(model.Fare)).ToString("N2"),
                BusinessTime = "-",
                InitDate = "-"
            }).ToList();
			// Clearing and adding into the same collection keeps the existing ListCollectionView
			// binding valid.
			QueryItemCollection.Clear();
            items.ForEach(model => QueryItemCollection.Add(model));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDetail()
		{
			// Detail view shows the raw models themselves, in response order, with their original
			// numbering.
			QueryItemCollection.Clear();
			HisDeliveryModels.ForEach(model => QueryItemCollection.Add(model));
		}

		/// <summary>
		/// Null or empty gives 0; any other text goes through double.Parse with the current
		/// culture, which throws FormatException on non-numeric input.
		/// </summary>
		private static double ParseOrZero(string value)
		{
			return string.IsNullOrEmpty(value) ? 0 : double.Parse(value);
		}

		/// <summary>
		/// The "-" placeholders from grouped view and empty fields become DBNull; other strings are
		/// returned unchanged for the DataTable to convert to the column's type.
		/// </summary>
		private static object ToCell(string value)
		{
			return string.IsNullOrEmpty(value) || value == "-" ? (object)DBNull.Value : value;
		}
        #endregion
    }
}
