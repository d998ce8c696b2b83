/*
 * Fills a price info panel for one candle. The constructor loads the localized captions once.
 * SetPrice later writes the formatted values and colours them by comparing each with the candle's
 * Last price. CurrSecurity is passed to price formatting and supplies the lot size for turnover,
 * so it should be set before SetPrice is called.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;

namespace Tornenor.Quote.View.Candle {
	/// <summary>
	/// 简易版分时图和ＫＬＩＮＥ的价格画布
	/// </summary>
	public partial class SimplePriceInfoBox : UserControl {
		/// <summary>
		/// Read by SetPrice and may be null; in that case turnover uses a lot size of 100.
		/// </summary>
		public Security CurrSecurity { get; set; }

		public SimplePriceInfoBox() {
			InitializeComponent();
			SetText();
		}

		/// <summary>
		/// Writes only the caption labels; the values beside them are written by SetPrice.
		/// </summary>
		private void SetText() {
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
		/// 设置价格信息框的文本
		/// </summary>
		/// <param name="price">历史价格</param>
		internal void SetPrice(CandlePrice price) {
			// A null candle leaves every value field showing whatever it held before.
			if (price != null) {
				textDate.Text = CommonUtil.FormatDate(price.Date) + "/" + CommonUtil.FormatDayOfWeek(price.Date);
				textOpen.Text = CommonUtil.FormatPrice(price.Open, CurrSecurity);
				// Each price is coloured by comparison with Last: the red brush resource when
				// above it, the green one when below, and the plain value brush when equal.
				if (price.Open > price.Last)
					textOpen.Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as Brush;
				else if (price.Open < price.Last)
					textOpen.Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as Brush;
				else
					textOpen.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush;
				textHigh.Text = CommonUtil.FormatPrice(price.High, CurrSecurity);
				if (price.High > price.Last)
					textHigh.Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as Brush;
				else if (price.High < price.Last)
					textHigh.Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as Brush;
				else
					textHigh.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush;
				textLow.Text = CommonUtil.FormatPrice(price.Low, CurrSecurity);
				if (price.Low > price.Last)
					textLow.Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as Brush;
				else if (price.Low < price.Last)
					textLow.Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as Brush;
				else
					textLow.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush;
				textClose.Text = CommonUtil.FormatPrice(price.Close, CurrSecurity);
				// Gives the change ratio against Last; for example, Close 10.5 and Last 10 give
				// 0.05, which FormatPercent renders. Its colour follows Close's.
				textIncrease.Text = CommonUtil.FormatPercent((price.Close - price.Last) / price.Last);
				if (price.Close > price.Last) {
					textClose.Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as Brush;
					textIncrease.Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as Brush;
				}
				else if (price.Close < price.Last) {
					textClose.Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as Brush;
					textIncrease.Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as Brush;
				}
				else {
					textClose.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush;
					textIncrease.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush;
				}
				textTotal.Text = CommonUtil.FormatPrice(price.Volume, 0);
				// Amount picks its unit by size: 250,000,000 goes to the 100-million formatter,
				// 56,000 to the 10-thousand one, and 9,500 is written as-is in the invariant
				// culture.
				if (price.Amount >= 100000000)
					textAmount.Text = CommonUtil.FormatPriceBy100Million(price.Amount);
				else if (price.Amount >= 10000)
					textAmount.Text = CommonUtil.FormatPriceBy10Thousand(price.Amount, 0);
				else
					textAmount.Text = price.Amount.ToString(CultureInfo.InvariantCulture);
				// CurrencyShare is nullable; when it is missing or zero, '--' is shown instead of
				// dividing by it.
				if (price.CurrencyShare != null && price.CurrencyShare != 0) {
					double hand = 100;
					if (CurrSecurity != null && CurrSecurity.CurrentTick != null)
						hand = CurrSecurity.CurrentTick.Hand;
					// Turnover is Volume times the lot size over the share count; for example,
					// 5,000 × 100 / 10,000,000 = 0.05.
					textTurnover.Text = CommonUtil.FormatPercent(price.Volume * hand / price.CurrencyShare.Value);
				}
				else
					textTurnover.Text = "--";
				// Amplitude is the high-low range relative to Last; for example, High 11, Low 10
				// and Last 10 give 0.1.
				textAmplitude.Text = CommonUtil.FormatPercent((price.High - price.Low) / price.Last);
			}
		}
	}
}
