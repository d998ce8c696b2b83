/*
 * Wires a VolumeCanvas to its info box and left label panel and sets two grid lines. It then
 * forwards security, data, clearing and offset calls to the canvas.
 */
using System.Windows;
using System.Windows.Controls;
using Tornenor.Base.Common;


namespace Tornenor.Quote.View.Candle {
	/// <summary>
	/// 成交量图的控件
	/// </summary>
	public partial class VolumeControl {
		public VolumeControl() {
			InitializeComponent();
            volumeCanvas.MaxPriceLines = 2;
			CanvasLeft.Width = volumeCanvas.LeftLayoutWidth;
			volumeCanvas._volumeInfoBox = _volumeInfoBox;
			volumeCanvas.LeftLayout = leftLayout;
		}

        /// <summary>
        /// Simple mode uses a narrower 53-pixel label column on both the canvas and its host
        /// column, and a 5-pixel item pitch (4 wide plus a 1-pixel gap). It also stops the canvas
        /// from drawing axis labels.
        /// </summary>
        public void SetSimpleKLine() {
            volumeCanvas.IsSimpleCandle = true;
            volumeCanvas.LeftLayoutWidth = 53;
            CanvasLeft.Width = 53;
            volumeCanvas.ItemWidth = 4;
            volumeCanvas.ItemSpace = 1;
        }

		/// <summary>
		/// 设置显示的证券
		/// </summary>
		/// <param name="security">证券</param>
		public void SetSecurity(Security security) {
			volumeCanvas.RelatedSecurity = security;
		}

		/// <summary>
		/// 收到价格列表
		/// </summary>
		/// <param name="list">价格列表</param>
		public void GotPriceList(CandleList list) {
			volumeCanvas.GotPriceList(list);
		}

		/// <summary>
		/// 清屏
		/// </summary>
		public void Clear() {
			volumeCanvas.Clear();
		}

		/// <summary>
		/// 设置TechView中CandleCanvas X轴的Offset值
		/// </summary>
		/// <param name="offset">偏移值</param>
		/// <param name="isAbsolute">绝对值模式</param>
		public void SetChartOffset(double offset, bool isAbsolute = false) {
			volumeCanvas.SetChartOffset(offset, isAbsolute);
		}

		/// <summary>
		/// 获取指定Y位置的成交量
		/// </summary>
		/// <param name="y">Y位置</param>
		/// <returns>成交量</returns>
		public double GetVolumeY(double y) {
			// y is reduced by the info box's ActualHeight before the canvas converts it with
			// GetPriceY.
			double yOffset = y - _volumeInfoBox.ActualHeight;
            return volumeCanvas.GetPriceY(yOffset);
		}
	}
}
