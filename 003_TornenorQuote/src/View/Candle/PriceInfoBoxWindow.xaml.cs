/*
 * Shows a floating tool window with the details of one candlestick: its date, open, high, low and
 * close, volume, amount, change, turnover and amplitude. The constructor fills the fixed labels
 * from resources and sets the background. A caller then assigns CurrSecurity and passes each
 * candle to SetPrice, which formats the values and colours them against price.Last, the previous
 * close. Closing the window only hides it, so the same instance can be shown again and reused.
 */
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;

using Tornenor.Base.Core;
using Tornenor.Base.Common;
using Tornenor.Base.Util;
using Tornenor.Base.Window;

using Tornenor.Quote.Core;

namespace Tornenor.Quote.View.Candle
{
    /// <summary>
    /// 当前报价窗体
    /// </summary>
    public partial class PriceInfoBoxWindow : ToolWindow
    {
        public PriceInfoBoxWindow()
        {
            InitializeComponent();
            Closing += OnClosing;
            // The labels are set once here because they do not change with the candle being shown.
            SetText();
            this.Background = DrawingColors.GetBrush(DrawingColors.QuoteBackground); //背景色
        }

        /// <summary>
        /// 当前股票
        /// </summary>
        public Security CurrSecurity { get; set; }

        /// <summary>
        /// 关闭窗体事件
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            Hide();
            // Cancelling the close keeps the window object alive, so later SetPrice and Show calls
            // still work on it.
            cancelEventArgs.Cancel = true;
        }

        /// <summary>
        /// 设置文字
        /// </summary>
        private void SetText()
        {
            fieldOpen.Text = CoreResource.GetString("OpenPrice");
            fieldHigh.Text = CoreResource.GetString("MaxPrice");
            fieldLow.Text = CoreResource.GetString("MinPrice");
            fieldClose.Text = CoreResource.GetString("ClosePrice");
            fieldTotal.Text = CoreResource.GetString("Total");
            fieldAmount.Text = CoreResource.GetString("TotalAmount");
            fieldIncrease.Text = CoreResource.GetString("Increase");
            fieldTurnover.Text = CoreResource.GetString("Turnover");
            fieldAmplitude.Text = CoreResource.GetString("Amplitude");
        }

        /// <summary>
        /// 设置股价
        /// </summary>
        internal void SetPrice(CandlePrice price, int curIndex)
        {
            // A null price leaves every value text unchanged, so the box keeps showing the
            // previous candle.
            if (price != null)
            {
                textDate.Text = CommonUtil.FormatDate(price.Date) + "/" + CommonUtil.FormatDayOfWeek(price.Date);

                // CurrSecurity is passed to the formatter, so it should be assigned before
                // SetPrice is called.
                textOpen.Text = CommonUtil.FormatPrice(price.Open, CurrSecurity);
                //高开低开
                if (price.Open > price.Last)
                {
                    // Each price is compared with Last. Above it gets the red brush, below it gets
                    // green, and equal gets the neutral brush. High, low and close follow the same
                    // rule.
                    textOpen.Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as Brush;
                }
                else if (price.Open < price.Last)
                {
                    textOpen.Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as Brush;
                }
                else
                {
                    textOpen.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush;
                }

                textHigh.Text = CommonUtil.FormatPrice(price.High, CurrSecurity);
                if (price.High > price.Last)
                {
                    textHigh.Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as Brush;
                }
                else if (price.High < price.Last)
                {
                    textHigh.Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as Brush;
                }
                else
                {
                    textHigh.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush;
                }

                textLow.Text = CommonUtil.FormatPrice(price.Low, CurrSecurity);
                if (price.Low > price.Last)
                {
                    textLow.Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as Brush;
                }
                else if (price.Low < price.Last)
                {
                    textLow.Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as Brush;
                }
                else
                {
                    textLow.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush;
                }

                textClose.Text = CommonUtil.FormatPrice(price.Close, CurrSecurity);
                // The first candle (curIndex 0) has nothing to compare with, so it shows "--".
                // Otherwise, for example, Close 10.5 and Last 10 give 0.5 / 10 = 0.05, which goes
                // to FormatPercent.
                textIncrease.Text = curIndex == 0 ? "--" : CommonUtil.FormatPercent((price.Close - price.Last) / price.Last);
                //涨跌
                if (price.Close > price.Last)
                {
                    textClose.Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as Brush;
                    // The change text takes the same colour as the close, because both follow the
                    // sign of Close minus Last.
                    textIncrease.Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as Brush;
                }
                else if (price.Close < price.Last)
                {
                    textClose.Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as Brush;
                    textIncrease.Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as Brush;
                }
                else
                {
                    textClose.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush;
                    textIncrease.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush;
                }

                // Volume is formatted with zero decimals.
                textTotal.Text = CommonUtil.FormatPrice(price.Volume, 0);

                // Amount is scaled by its size. For example, 250,000,000 uses the hundred-million
                // formatter, 35,000 uses the ten-thousand formatter with no decimals, and anything
                // under 10,000 is printed raw with the invariant culture.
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
                    textAmount.Text = price.Amount.ToString(CultureInfo.InvariantCulture);
                }

                // Turnover needs a non-null, nonzero CurrencyShare. Without one the division would
                // be meaningless, so "--" is shown instead.
                if (price.CurrencyShare != null && price.CurrencyShare != 0)
                {
                    // The multiplier defaults to 100 unless the security's current tick supplies
                    // Hand. For example, Volume 5,000 × 100 / 10,000,000 gives 0.05.
                    double hand = 100;
                    if (CurrSecurity != null && CurrSecurity.CurrentTick != null)
                    {
                        hand = CurrSecurity.CurrentTick.Hand;
                    }
                    textTurnover.Text = CommonUtil.FormatPercent(price.Volume * hand / price.CurrencyShare.Value);
                }
                else
                {
                    textTurnover.Text = "--";
                }

                // Amplitude is the high-low range divided by the previous close. For example, High
                // 11, Low 10 and Last 10 give 0.1. The first candle shows "--".
                textAmplitude.Text = curIndex == 0 ? "--" : CommonUtil.FormatPercent((price.High - price.Low) / price.Last);
            }
        }
    }
}
