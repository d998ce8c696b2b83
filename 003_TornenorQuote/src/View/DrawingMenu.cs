/*
 * Draws a single menu cell, 16 pixels high, by hand: a background rectangle, centred text and
 * vertical border lines. SetClicked and ReSet switch between the selected and normal brush pairs,
 * then invalidate so OnRender repaints with the new pair.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Tornenor.Base.Core;
using Tornenor.Quote.Core;

namespace Tornenor.Quote.View {
	internal class DrawingMenu : FrameworkElement {
		/// <summary>
		/// 点击后菜单的背景刷子
		/// </summary>
		private readonly Brush _clickedBackgroundBrush = CoreResource.FindRsource("QuoteItemSelectedBackgroundBrush") as Brush;
		/// <summary>
		/// 点击前菜单的背景刷子
		/// </summary>
		private readonly Brush _normalBackgroundBrush = CoreResource.FindRsource("QuoteItemBackgroundBrush") as Brush;
		/// <summary>
		/// 点击后菜单文本刷子
		/// </summary>
		private readonly Brush _clickedForegroundBrush = CoreResource.FindRsource("QuoteItemSelectedForegroundBrush") as Brush;
		/// <summary>
		/// 点击前菜单文本刷子
		/// </summary>
		private readonly Brush _normalForegroundBrush = CoreResource.FindRsource("QuoteItemForegroundBrush") as Brush;

		/// <summary>
		/// Starts in the normal state. The brush fields are already set here because field
		/// initializers run before the constructor body.
		/// </summary>
		public DrawingMenu(string text, double menuLength) {
			Text = text;
			BackgroundBrush = _normalBackgroundBrush;
			ForegroundBrush = _normalForegroundBrush;
			MenuLength = menuLength;
		}

		/// <summary>
		/// 获取或设置此菜单的长度
		/// </summary>
		private double MenuLength { get; set; }

		/// <summary>
		/// 文本信息
		/// </summary>
		public String Text { get; private set; }

		/// <summary>
		/// 背景色
		/// </summary>
		private Brush BackgroundBrush { get; set; }
		/// <summary>
		/// 文本色
		/// </summary>
		private Brush ForegroundBrush { get; set; }


		/// <summary>
		/// 获取或设置菜单是否为分界菜单的第一个
		/// </summary>
		public bool IsFirst { private get; set; }

		#region Mothods

		/// <summary>
		/// 设置菜单的颜色
		/// </summary>
		public void SetClicked() {
			BackgroundBrush = _clickedBackgroundBrush;
			ForegroundBrush = _clickedForegroundBrush;
			InvalidateVisual();
		}

		/// <summary>
		/// 重设菜单的颜色
		/// </summary>
		public void ReSet() {
			BackgroundBrush = _normalBackgroundBrush;
            ForegroundBrush = _normalForegroundBrush;
            InvalidateVisual();
		}

		/// <summary>
		/// OnRender
		/// </summary>
		/// <param name="dc"></param>
		protected override void OnRender(DrawingContext dc) {
			//先画背景
			dc.DrawRectangle(BackgroundBrush, null, new Rect(0, 0, MenuLength, 16));
			//画文本
			if (Text != String.Empty) {
				FormattedText text = new FormattedText(Text,
													   System.Globalization.CultureInfo.CurrentCulture,
													   FlowDirection.LeftToRight,
													   new Typeface(SystemFonts.CaptionFontFamily.ToString()),
													   12,
													   ForegroundBrush);
				double textWidth = text.Width;//获得文本宽度
				double textHeight = text.Height;
				// Text is centred and clamped to 0 when it is wider or taller than the cell; for
				// example, MenuLength 60 with text 40 wide and 14 high gives (10, 1).
				double x = (MenuLength - textWidth)/2;//获得文本与菜单左边缘距离
				double y = (16 - textHeight)/2;
				x = x < 0 ? 0 : x;
				y = y < 0 ? 0 : y;
				dc.DrawText(text, new Point(x, y));//Y值不加考虑到分割菜单高度是16
			}
			//画边框
			Pen borderPen = DrawingColors.GetPen(DrawingColors.QuoteBorder);
			// Every cell draws its right edge, but only the first cell of a group draws its left
			// edge, so neighbouring cells share a single divider.
			if (IsFirst)
				dc.DrawLine(borderPen, new Point(0, 0), new Point(0, 16));
			dc.DrawLine(borderPen, new Point(MenuLength, 0), new Point(MenuLength, 16));
		}

		#endregion
	}
}
