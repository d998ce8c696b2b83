/*
 * Draws a volume chart for the current candle window. GotPriceList registers the list's volumes as
 * a vertical-line drawing object on the UI thread. OnRender scales bars from zero up to the
 * highest volume among the drawn items and adds left-axis labels unless in simple mode. The
 * drawing-tool engine then paints over the chart rectangle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Quote.View.DrawingTool;
using Tornenor.Quote.Core;

namespace Tornenor.Quote.View.Candle {
	/// <summary>
	/// 成交量图的画布
	/// </summary>
	public class VolumeCanvas : CandleCanvasBase {
		/// <summary>
		/// 历史价格时最高成交量等价格信息框
		/// </summary>
		public HorizontalInfoBox _volumeInfoBox { get; set; }

		public VolumeCanvas() {
			DrawingToolHostType = EHostType.ECandleVolumeType;
		}

		public override void GotPriceList(CandleList list) {
			DataList = list;
			DispatcherHelper.CheckBeginInvokeOnUI(() => {
                                                      if (DataList != null){
                                                          // Volumes are added as the 'Volume' series before
                                                          // base.GotPriceList runs.
                                                          AddDrawingObj("Volume", DataList.Vols, new Color(), 1,
                                                                        DrawingObjectType.VLines);
                                                          base.GotPriceList(list);
                                                      }
			                                          InvalidateVisual();
			                                      });
		}

		protected override void OnRender(DrawingContext dc) {
			base.OnRender(dc);
			InitLayout();
			if (TotalWidth <= 0 || TotalHeight <= 0) return;
			//画背景
			DrawBackground(dc);
			//画网格
			DrawGrid(dc, 0, 0, TotalWidth, TotalHeight, MaxPriceLines);
			if (RelatedSecurity != null && DataList != null) {
				//画图表
				if (!InitDrawRegion())
					return;
				// Lowest is fixed at 0, so every bar is measured from a zero baseline and only the
				// top of the scale follows the data.
				Highest = DataList.GetHighestVolume(DrawItemStartIndex, DrawItemStartIndex + DrawItemCount);
				Lowest = 0;
				DrawChart(dc);
                if (!IsSimpleCandle)
                    DrawCoordinate();
				//画画
				DrawingToolEngine.GetInstance().DrawCanvas(dc, this,
                    new Rect(new Point(ChartLeft, ChartTop), new Size(ChartWidth, ChartHeight)));
			}
		}

	    

		/// <summary>
		/// 画坐标
		/// </summary>
		private void DrawCoordinate() {
			SetCoordinateList(0);
			// Labels are rebuilt on every render, so clearing first keeps them from piling up.
			LeftLayout.Children.Clear();
			//画左边的坐标
			for (int index = 0; index < MaxPriceLines + 1; index++) {
				//画价格
				TextBlock priceText = new TextBlock {
				                                    	Margin = new Thickness(1),
				                                    	FontSize = 12,
				                                    	Foreground =
				                                    		CoreResource.FindRsource("QuoteValueBrush") as Brush,
				                                    	Text = "0",
				                                    	SnapsToDevicePixels = true
				                                    };
				priceText.Text = CoordinateList[index];
				LeftLayout.Children.Add(priceText);
				Canvas.SetRight(priceText, 1);
				// With MaxPriceLines 2 and ActualHeight 90, the three labels are placed at 8, 38
				// and 68.
				double posY = index * (ActualHeight / (MaxPriceLines + 1));
				posY = index == MaxPriceLines + 1 ? posY : posY + 8;
				Canvas.SetTop(priceText, posY);
				
			}
		}

		public override void Clear() {
			// _volumeInfoBox must already be assigned, as VolumeControl's constructor does.
			_volumeInfoBox.Clear();
			base.Clear();
		}
	}
}
