/*
 * Builds a range-statistics window for one security. It reads prices, inside/outside volume and
 * totals from the view model's SecurityView and its deal list. The deals are split into large and
 * small by a volume threshold and by buy or sell side. The results fill summary texts, a list of
 * large deals and a five-slice pie chart of integer volume percentages. Init with isFirst true
 * (the default) resets the threshold from the security type, while the Modify button re-runs Init
 * with isFirst false so the user's threshold is kept. Two toggle buttons swap between the summary
 * grid and the large-deal list, and StatisticalConverter colours rows by the direction label that
 * GetDirectType produces.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Expression.Controls;
using Tornenor.Quote.Core;
using Tornenor.Quote.View.BidAsk;
using Tornenor.Quote.ViewModel;
using WPFPieChart;

namespace Tornenor.Quote.View.SectionStatistical
{
    /// <summary>
    /// SectionStatisticalTrend.xaml 的交互逻辑
    /// </summary>
    public partial class SectionStatisticalTrend : FXWindow
    {
        /// <summary>
        /// Pie source, bound once to piePlotter in the constructor; Init clears and refills this
        /// same instance instead of replacing it, so the chart binding stays valid.
        /// </summary>
        private readonly ObservableCollection<AssetClass> _pieDataList;

        #region 属性

        /// <summary>
        ///     视图模型
        /// </summary>
        private SectionStatisticalTrendViewModel ViewModel { get; set; }

        /// <summary>
        /// 大单成交的门限值
        /// </summary>
        private int FazhiValue { get; set; }
        #endregion

        /// <summary>
        /// Starts with the summary tab checked and a threshold of 500, which Init replaces when
        /// isFirst is true.
        /// </summary>
        public SectionStatisticalTrend()
        {
            InitializeComponent();
            FazhiTextBox.Focus();
            ButtonInfo.IsChecked = true;
            _pieDataList=new ObservableCollection<AssetClass>();
            piePlotter.DataContext = _pieDataList;
            FazhiValue = 500;
        }

        /// <summary>
        /// Escape closes the window; the base handler still runs for every key.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
            base.OnKeyDown(e);
        }

        #region 视图处理

        /// <summary>
        /// Returns without changes on a null view model. When the tick's NewPrice is 0 only the
        /// title and threshold are set, and every figure keeps its previous text.
        /// </summary>
        public void Init(SectionStatisticalTrendViewModel viewModel, bool isFirst = true)
        {
            if (viewModel == null)
            {
                return;
            }
            ViewModel = viewModel;
            Title = viewModel.RelatedSecurity.StockName + "  区间统计";
            if (isFirst)
            {
                // Example: a single product gets a threshold of 5 lots, anything else 500; the
                // text box is synced so Modify starts from the active value.
                FazhiValue = viewModel.RelatedSecurity.IsSingleProduct() ? 5 : 500;
                FazhiTextBox.Value = FazhiValue;
            }
            if (ViewModel.SecurityView.Tick.NewPrice == 0)
                return;
            double open = ViewModel.SecurityView.Tick.Open;
            OpenPriceText.Text = ViewModel.SecurityView.open.Text;
            double max = ViewModel.SecurityView.Tick.MaxPrice;
            MaxPriceText.Text = ViewModel.SecurityView.maxPrice.Text;
            double min = ViewModel.SecurityView.Tick.MinPrice;
            MinPriceText.Text = ViewModel.SecurityView.minPrice.Text;
            double newP = ViewModel.SecurityView.Tick.NewPrice;
            ClosePriceText.Text = ViewModel.SecurityView.newPrice.Text;
            AdverPriceText.Text = ViewModel.SecurityView.averagePrice.Text;

            ///计算涨跌
            RisePerText.Text = string.Format("{0}({1}%)", CommonUtil.FormatPrice(newP - open, ViewModel.RelatedSecurity), QuoteUtil.GetPriceRiseDownPer(newP, open));
            ///计算振幅
            var amplitudePer = QuoteUtil.GetZF(max, min, min);
            // GetZF reports "-" when it cannot compute a value, and this turns it into "0.00" so
            // the percentage text stays numeric.
            amplitudePer = amplitudePer == "-" ? "0.00" : amplitudePer;
            ZhenFuText.Text = string.Format("{0}({1}%)", CommonUtil.FormatPrice(max - min, ViewModel.RelatedSecurity), amplitudePer);

            InsideText.Text = ViewModel.SecurityView.inside.Text;
            OutsideText.Text = ViewModel.SecurityView.outside.Text;

            long totalVol = ViewModel.SecurityView.Tick.TotalByHand;
            TotalVolText.Text = ViewModel.SecurityView.total.Text;

            // Trade count is the size of the deal list. Average lots per trade uses integer
            // division, e.g. 1000 lots over 3 deals shows 333; the zero check avoids dividing by
            // zero.
            int dealListCount = ViewModel.SecurityView.TradeDetails._dealList.Count;
            ///换手次数
            BiNumText.Text = dealListCount.ToString(CultureInfo.InvariantCulture);
            ///平均手数
            AdverVolText.Text = dealListCount == 0 ? "0" : (totalVol / dealListCount).ToString(CultureInfo.InvariantCulture);

            int count = ViewModel.SecurityView.TradeDetails._dealList.Count;
            // With no deals the pie is hidden and Init returns before the loop, so the large-deal
            // list and big-order texts keep what a previous run wrote.
            piePlotter.Visibility = count == 0 ? Visibility.Collapsed : Visibility.Visible;
            if (count == 0)
            {
                return;
            }
            // allDir sums every deal, including deals that are neither buy nor sell; those only
            // reach the chart through the remainder slice.
            long allDir = 0;
            long allBigDir = 0;
            long buyAllBdir = 0;
            long buyAllSDir = 0;
            long sellAllBdir = 0;
            long sellAllSDir = 0;
            int bigCount = 0;
            int buyBigCount = 0;
            int sellBigCount = 0;

            LargeDealListView.Items.Clear();

            for (int i = 0; i < count; i++)
            {
                Deal deal = ViewModel.SecurityView.TradeDetails._dealList[i];
                allDir += deal.Volume;
                // The threshold is inclusive: with 500, a 500-lot deal is large. A large deal of
                // another type counts toward bigCount and allBigDir but toward neither side.
                if (deal.Volume >= FazhiValue)
                {
                    bigCount++;
                    allBigDir += deal.Volume;
                    if (deal.Type == DealType.Buy)
                    {
                        buyBigCount++;
                        buyAllBdir += deal.Volume;
                    }
                    else if (deal.Type == DealType.Sell)
                    {
                        sellBigCount++;
                        sellAllBdir += deal.Volume;
                    }

                    ///添加数据到列表
                    LargeDealListView.Items.Add(new
                    {
                        BorS = GetDirectType(deal.Type),
                        Volume = deal.Volume,
                        Price = CommonUtil.FormatPrice(deal.Price, viewModel.RelatedSecurity),
                        Time = GetTime(deal)
                    });

                }
                else
                {
                    // Small deals of any other type add only to allDir.
                    if (deal.Type == DealType.Buy)
                    {
                        buyAllSDir += deal.Volume;
                    }
                    else if (deal.Type == DealType.Sell)
                    {
                        sellAllSDir += deal.Volume;
                    }
                }
            }
            ///大单成交
            BigListText.Text = string.Format("{0}[{1}]", allBigDir, bigCount);
            // Shown as total lots followed by deal count in brackets, e.g. "1200[2]".
            BigListBuyText.Text = string.Format("{0}[{1}]", buyAllBdir, buyBigCount);
            BigListSellText.Text = string.Format("{0}[{1}]", sellAllBdir, sellBigCount);

#region 饼图

            // Each slice is a truncated integer percentage of allDir.
            _pieDataList.Clear();
            int perBb = GetPerValue(buyAllBdir, allDir);
            _pieDataList.Add(new AssetClass { Class = "主买大单", Fund = perBb, Percent = string.Format("{0}%", perBb) });

            int perBs = GetPerValue(buyAllSDir, allDir);
            _pieDataList.Add(new AssetClass { Class = "主买小单", Fund = perBs, Percent = string.Format("{0}%", perBs) });

            int perSb = GetPerValue(sellAllBdir, allDir);
            _pieDataList.Add(new AssetClass { Class = "主卖大单", Fund = perSb, Percent = string.Format("{0}%", perSb) });

            int perSs = GetPerValue(sellAllSDir, allDir);
            _pieDataList.Add(new AssetClass { Class = "主卖小单", Fund = perSs, Percent = string.Format("{0}%", perSs) });

            // The unknown slice takes whatever the four truncated slices leave. Example: three
            // 1-lot deals split over buy-large, buy-small and sell-large give 33 each, so this
            // slice shows 1% although no unknown deal exists; if every volume is 0 it shows 100%.
            int perU = 100 - perBb - perBs - perSb - perSs;
            _pieDataList.Add(new AssetClass { Class = "不明成交", Fund = perU, Percent = string.Format("{0}%", perU) });
#endregion
        }

        private int GetPerValue(long curValue, long totalValue)
        {
            // Multiplies before dividing, in long arithmetic, then truncates: 7 of 30 lots gives
            // 700/30 = 23. A total of 0 yields 0.
            int result = totalValue == 0 ? 0 : (int)(curValue * 100 / totalValue);

            return result;
        }

        /// <summary>
        /// These labels are also the keys StatisticalConverter compares against, so the two must
        /// use identical strings.
        /// </summary>
        private string GetDirectType(DealType type)
        {
            string result;
            if (type == DealType.Buy)
            {
                result = "主买";
            }
            else if (type == DealType.Sell)
            {
                result = "主卖";
            }
            else
            {
                result = "不明";
            }
            return result;
        }
        /// <summary>
        /// 获取时间
        /// </summary>
        /// <param name="deal"></param>
        /// <returns></returns>
        private string GetTime(Deal deal)
        {
            // Min 0 is turned into -5 and any other minute is reduced by 1 (Min 30 becomes 29)
            // before formatting and appending the seconds.
            int minute = (deal.Min == 0) ? deal.Min - 5 : deal.Min - 1;
            string time = CommonUtil.FormatTime(CommonUtil.Convert2Integer(minute)) + CommonUtil.FormatSec(deal.Sec);

            return time;
        }

#endregion

        #region 交互事件
        /// <summary>
        /// 统计信息按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonInfo_OnClick(object sender, RoutedEventArgs e)
        {
            // Both toggle states are set explicitly, so exactly one tab shows as checked after
            // either click.
            StatisticalInfoGrid.Visibility = Visibility.Visible;
            LargeDealGridView.Visibility = Visibility.Collapsed;
            ButtonInfo.IsChecked = true;
            ButtonLargeDeal.IsChecked = false;

        }
        /// <summary>
        /// 大单统计
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonLargeDeal_OnClick(object sender, RoutedEventArgs e)
        {
            // Mirror of the summary tab handler: shows the large-deal list and checks only its
            // button.
            StatisticalInfoGrid.Visibility = Visibility.Collapsed;
            LargeDealGridView.Visibility = Visibility.Visible;
            ButtonInfo.IsChecked = false;
            ButtonLargeDeal.IsChecked = true;
        }
        /// <summary>
        /// 修改大单成交的门限值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonModify_OnClick(object sender, RoutedEventArgs e)
        {
            // Only a non-empty, positive value is accepted, and it is truncated to int. Init runs
            // with isFirst false so the security-type default does not overwrite it; zero or empty
            // input leaves the threshold and display unchanged.
            if (FazhiTextBox.Value != null && FazhiTextBox.Value > 0)
            {
                FazhiValue = (int)FazhiTextBox.Value.Value;
                Init(ViewModel, false);
            }
            return;
        }

#endregion

    }

    /// <summary>
    /// Maps a direction label from GetDirectType to a brush: buy is red, sell is green, anything
    /// else uses the normal brush.
    /// </summary>
    public class StatisticalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a string; a non-string value throws on the cast.
            string strValue = (string)value;
            if (strValue.Equals("主买"))
            {
                return CoreResource.FindRsource("BidAskRedBrush") as Brush;
            }
            if (strValue.Equals("主卖"))
            {
                return CoreResource.FindRsource("BidAskGreenBrush") as Brush;
            }
            return CoreResource.FindRsource("BidAskNormalBrush") as Brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; converting back is not supported.
            throw new NotSupportedException();
        }
    }
}
