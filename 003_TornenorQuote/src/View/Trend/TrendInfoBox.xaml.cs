/*
 * Code-behind for a box that shows one point of trend data. The constructor fills the field labels
 * from resource strings, and SetPrice writes time, price, change, percent change, average, volume
 * and amount into the value texts, colouring price and change by direction. Reset puts every value
 * back to "-" with the neutral brush, SetDate shows or hides the date row, and HandleIfIndex hides
 * the amount and average rows for indexes. CurrSecurity is passed to the price formatting in
 * SetPrice, so assign it first.
 */
using System.Windows.Controls;

using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;


namespace Tornenor.Quote.View.Trend
{
    /// <summary>
    /// 走势图分时信息盒
    /// </summary>
    public partial class TrendInfoBox : UserControl
    {
        /// <summary>
        /// 品种
        /// </summary>
        public Security CurrSecurity { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TrendInfoBox()
        {
            InitializeComponent();
            // Labels are set once here; only the value texts change afterwards.
            SetText();
        }

        /// <summary>
        /// 设置显示文字
        /// </summary>
        private void SetText()
        {
            fieldTime.Text = CoreResource.GetString("Trend_Time");
            fieldPrice.Text = CoreResource.GetString("Trend_Price");
            fieldRiseFall.Text = CoreResource.GetString("Trend_RiseFall");
            fieldIncrease.Text = CoreResource.GetString("Trend_Increase");
            fieldTotal.Text = CoreResource.GetString("Trend_Total");
            fieldAmount.Text = CoreResource.GetString("Trend_Amount");
            fieldAverage.Text = CoreResource.GetString("Trend_AvgPrice");
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Clears only what SetPrice writes; the date row and the visibility set by
            // HandleIfIndex are left as they are.
            textTime.Text = "-";
            textPrice.Text = "-";
            textRiseFall.Text = "-";
            textIncrease.Text = "-";
            textPrice.Foreground = CoreResource.FindRsource("QuoteValueBrush") as System.Windows.Media.Brush;
            textRiseFall.Foreground = CoreResource.FindRsource("QuoteValueBrush") as System.Windows.Media.Brush;
            textIncrease.Foreground = CoreResource.FindRsource("QuoteValueBrush") as System.Windows.Media.Brush;
            textAverage.Text = "-";
            textTotal.Text = "-";
            textAmount.Text = "-";
        }

        /// <summary>
        /// 设置分时价格
        /// </summary>
        /// <param name="price">分时价格</param>
        internal void SetPrice(TrendPrice price)
        {
            // A null price changes nothing, so the box keeps the previous values; Reset is what
            // clears it.
            if (price != null)
            {
                textTime.Text = CommonUtil.FormatTime(price.Time);
                textPrice.Text = CommonUtil.FormatPrice(price.Price, CurrSecurity);
                // Change is measured against price.Last: Price 10.50 and Last 10.00 give 0.50 here
                // and a ratio of 0.05 passed to FormatPercent.
                textRiseFall.Text = CommonUtil.FormatPrice(price.Price - price.Last, CurrSecurity);
                textIncrease.Text = CommonUtil.FormatPercent((price.Price - price.Last) / price.Last);
                
               
                // Red brush for a rise over Last, green for a fall, neutral when equal; the three
                // value texts always share one brush.
                if (price.Price > price.Last)
                {
                    textPrice.Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as System.Windows.Media.Brush;
                    textRiseFall.Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as System.Windows.Media.Brush;
                    textIncrease.Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as System.Windows.Media.Brush;
                }
                else if (price.Price < price.Last)
                {
                    textPrice.Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as System.Windows.Media.Brush;
                    textRiseFall.Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as System.Windows.Media.Brush;
                    textIncrease.Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as System.Windows.Media.Brush;
                }
                else
                {
                    textPrice.Foreground = CoreResource.FindRsource("QuoteValueBrush") as System.Windows.Media.Brush;
                    textRiseFall.Foreground = CoreResource.FindRsource("QuoteValueBrush") as System.Windows.Media.Brush;
                    textIncrease.Foreground = CoreResource.FindRsource("QuoteValueBrush") as System.Windows.Media.Brush;
                }

                textAverage.Text = CommonUtil.FormatPrice(price.Average, CurrSecurity);
                textTotal.Text = CommonUtil.FormatPrice(price.Volume, 0);
                // Amount picks a unit by size: 250,000,000 goes to the hundred-million formatter,
                // 56,000 to the ten-thousand one, and 9,999 is shown as its plain
                // invariant-culture number.
                if (price.Amount >= 100000000)
                {
                    textAmount.Text = CommonUtil.FormatPriceBy100Million(price.Amount);
                }
                else if (price.Amount >= 10000)
                {
                    textAmount.Text = CommonUtil.FormatPriceBy10Thousand(price.Amount, 0);
                }
                else
                {
                    textAmount.Text = price.Amount.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// 设置分时日期
        /// </summary>
        /// <param name="date">分时日期</param>
        internal void SetDate(long date)
        {
            // A date of 0 means no date and hides the whole date row.
            if (date == 0)
            {
                DateGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                DateGrid.Visibility = System.Windows.Visibility.Visible;
                // Substring(5) drops the first five characters of the formatted date, so
                // FormatDate must return at least five characters or this throws.
                textDate.Text = (CommonUtil.FormatDate(date)).Substring(5);
            }            
        }

        /// <summary>
        /// 分时差异显示（指数和非指数）
        /// </summary>
        /// <param name="isIndex">是否指数</param>
        internal void HandleIfIndex(bool isIndex)
        {
            // Indexes hide the amount and average rows; any other security shows them again, so
            // calling this on each security change restores the layout.
            if (isIndex)
            {
                AmountGrid.Visibility = System.Windows.Visibility.Collapsed;
                AverageGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                AmountGrid.Visibility = System.Windows.Visibility.Visible;
                AverageGrid.Visibility = System.Windows.Visibility.Visible;
            }            
        }
    }
}
