/*
 * Window that summarizes a range of candles from a view model's CandleList: candle count, open,
 * close, high, low, change, volume, amount, turnover, amplitude and average price. Init takes a
 * non-empty list, sets the range to its first and last dates and calls DealData, which maps the
 * dates to indices and fills every text field. For the period codes that IsPeriodMinLine accepts,
 * the dates are shown as fixed text. Otherwise date pickers are shown, and their change handlers
 * update StartDate or EndDate and rerun DealData. Escape closes the window.
 */
using System;
using System.Globalization;
using System.Windows;
using Tornenor.Base.Common;
using Tornenor.Base.Util;
using Tornenor.Expression.Controls;
using Tornenor.Quote.ViewModel;
using System.Windows.Input;
using Tornenor.Quote.Core;
using System.Windows.Controls;
using Tornenor.Base.BaseCtrl;

namespace Tornenor.Quote.View.SectionStatistical
{
    /// <summary>
    /// Interaction logic for SectionStatisticalCandle.xaml
    /// </summary>
    public partial class SectionStatisticalCandle : FXWindow
    {
        #region Property

        /// <summary>
        /// Stays null until Init accepts a view model; DealData dereferences it without checking.
        /// </summary>
        private SectionStatisticalCandleViewModel ViewModel { set; get; }
        /// <summary>
        /// Dates are longs in yyyyMMdd form, as the ParseExact calls and picker handlers read and
        /// write them.
        /// </summary>
        private long StartDate { set; get; }
        private long EndDate { set; get; }
        private bool IsMinLine { set; get; }

        #endregion

        #region Constructor

        public SectionStatisticalCandle()
        {
            InitializeComponent();
            IsMinLine = false;
        }

        #endregion

        #region Function

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
            base.OnKeyDown(e);
        }

        public void Init(SectionStatisticalCandleViewModel viewModel)
        {
            if (viewModel == null || viewModel.DataList == null || viewModel.DataList.Dates.Length == 0)
            {
                // Rejected input returns without setting ViewModel, so the window keeps its
                // default text.
                return;
            }

            ViewModel = viewModel;
            Title = viewModel.RelatedSecurity.StockName + "  区间统计";
            StartDate = viewModel.DataList.Dates[0];
            // The range starts as the whole list, from first to last candle.
            EndDate = viewModel.DataList.Dates[viewModel.DataList.ItemCount - 1];

            IsMinLine = IsPeriodMinLine(viewModel.Period);
            DealData();
        }

        private bool IsPeriodMinLine(int period)
        {
            // These period codes switch the date display to read-only text instead of pickers.
            if (period == 192
                || period == 48
                || period == 64
                || period == 80
                || period == 96
                || period == 2)
            {
                return true;
            }
            return false;
        }

        private void DealData()
        {
            // E.g. with dates D0 < D1 < D2 < D3 and a StartDate between D0 and D1, indexStart is
            // 1.
            int indexStart = GetStartIndex(ViewModel.DataList, StartDate);
            int indexEnd = GetEndIndex(ViewModel.DataList, indexStart, EndDate);

            if (IsMinLine)
            {
                startDatePicker.Visibility = Visibility.Collapsed;
                endDatePicker.Visibility = Visibility.Collapsed;

                startDateBorder.Visibility = Visibility.Visible;
                endDateBorder.Visibility = Visibility.Visible;

                startDateText.Text = CommonUtil.FormatDate(StartDate);
                endDateText.Text = CommonUtil.FormatDate(EndDate);
            }
            else
            {
                try
                {
                    startDatePicker.Visibility = Visibility.Visible;
                    endDatePicker.Visibility = Visibility.Visible;

                    startDateBorder.Visibility = Visibility.Collapsed;
                    endDateBorder.Visibility = Visibility.Collapsed;

                    startDatePicker.Value = DateTime.ParseExact(StartDate.ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.CurrentCulture);
                    endDatePicker.Value = DateTime.ParseExact(EndDate.ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    // A date that fails to parse returns before any statistic text is updated.
                    return;
                }
            }

            // Both ends are inclusive, e.g. indices 3 through 7 count as 5 candles.
            KLineNumText.Text = string.Format("{0}个", indexEnd - indexStart + 1);

            double startPrice = ViewModel.DataList.Opens[indexStart];
            OpenPriceText.Text = CommonUtil.FormatPrice(ViewModel.DataList.Opens[indexStart], GetSecurity());

            double endPrice = ViewModel.DataList.Closes[indexEnd];
            ClosePriceText.Text = CommonUtil.FormatPrice(ViewModel.DataList.Closes[indexEnd], GetSecurity());

            // Called with indexEnd + 1, one past the last candle that the sums below include.
            double maxPrice = ViewModel.DataList.GetHighestPrice(indexStart, indexEnd + 1);
            MaxPriceText.Text = CommonUtil.FormatPrice(maxPrice, GetSecurity());

            double minPrice = ViewModel.DataList.GetLowestPrice(indexStart, indexEnd + 1);
            MinPriceText.Text = CommonUtil.FormatPrice(minPrice, GetSecurity());

            // Change runs from the first candle's open to the last candle's close, e.g. 10 to 11
            // gives 1.
            RisePerText.Text = string.Format("{0}({1}%)", CommonUtil.FormatPrice(endPrice - startPrice, ViewModel.RelatedSecurity), QuoteUtil.GetPriceRiseDownPer(endPrice, startPrice, "-"));

            double totalHand = GetTotalHand(ViewModel.DataList, indexStart, indexEnd);
            TotalVolText.Text = QuoteUtil.DealCount(totalHand, 2, "-");

            double totalMoney = GetTotalMoney(ViewModel.DataList, indexStart, indexEnd);
            TotalMoneyText.Text = QuoteUtil.DealCount(totalMoney, 2, "-");

            if (!ViewModel.RelatedSecurity.IsIndex())
            {
                // Without a current tick, 100 is used per hand; volume times hand gives the share
                // count that turnover divides by currency shares.
                double hand = ViewModel.RelatedSecurity.CurrentTick != null ? ViewModel.RelatedSecurity.CurrentTick.Hand : 100;
                ChangeHandPriceText.Text = string.Format("{0}%", QuoteUtil.GetHuanShou(ViewModel.RelatedSecurity.CurrencyShare, totalHand * hand, "-"));
            }

            // The percentage passes minPrice as its base, e.g. max 12 and min 10 give a difference
            // of 2 over a base of 10.
            ZhenFuText.Text = string.Format("{0}({1}%)", CommonUtil.FormatPrice(maxPrice - minPrice, ViewModel.RelatedSecurity), QuoteUtil.GetZF(maxPrice, minPrice, minPrice, "-"));

            if (!ViewModel.RelatedSecurity.IsIndex())
            {
                if (ViewModel.RelatedSecurity.CurrentTick != null)
                {
                    // E.g. 1,050,000 / 1,000 / 100 gives "10.50". A zero total volume makes the
                    // double division yield NaN or infinity, not an exception.
                    AdverPriceText.Text = (totalMoney / totalHand / ViewModel.RelatedSecurity.CurrentTick.Hand).ToString("0.00");
                }
                else
                {
                    AdverPriceText.Text = (totalMoney / totalHand / (double)100).ToString("0.00");
                }
            }
        }

        /// <summary>
        /// Returns the first candle dated on or after startDate, or 0 when none is, so a start past
        /// every candle falls back to the first one.
        /// </summary>
        private int GetStartIndex(CandleList candleList, long startDate)
        {
            for (int i = 0; i < candleList.ItemCount; i++)
            {
                if (candleList.Dates[i] >= startDate)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the first candle from startIndex dated on or after endDate, so when no candle
        /// carries endDate the next later one is included; with none it uses the last index.
        /// </summary>
        private int GetEndIndex(CandleList candleList, int startIndex, long endDate)
        {
            for (int i = startIndex; i < candleList.ItemCount; i++)
            {
                if (candleList.Dates[i] >= endDate)
                {
                    return i;
                }
            }
            return candleList.ItemCount - 1;
        }

        private double GetTotalHand(CandleList candleList, int startIndex, int endIndex)
        {
            double hand = 0;
            // Inclusive of both ends, matching the candle count in DealData.
            for (int i = startIndex; i <= endIndex; i++)
            {
                hand += candleList.Vols[i];
            }
            return hand;
        }

        private double GetTotalMoney(CandleList candleList, int startIndex, int endIndex)
        {
            double money = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                money += candleList.Amounts[i];
            }
            return money;
        }

        private void StartDatePicker_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Ignores changes raised before the picker has loaded.
            if (startDatePicker.IsLoaded)
            {
                DateTime? date = startDatePicker.Value;
                if (date.HasValue)
                {
                    // Formatting as yyyyMMdd and parsing to long keeps the same form as the list's
                    // dates.
                    StartDate = long.Parse(date.Value.ToString("yyyyMMdd"));
                    DealData();
                }
            }
        }

        private void EndDatePicker_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (endDatePicker.IsLoaded)
            {
                DateTime? date = endDatePicker.Value;
                if (date.HasValue)
                {
                    EndDate = long.Parse(date.Value.ToString("yyyyMMdd"));
                    DealData();
                }
            }
        }

        private Security GetSecurity()
        {
            // Returns null before Init has set a view model.
            if (ViewModel != null)
            {
                return ViewModel.RelatedSecurity;
            }
            return null;
        }

        #endregion
    }
}
