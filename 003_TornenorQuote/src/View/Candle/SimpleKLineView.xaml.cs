/*
 * A compact candlestick chart cell. Init clears the cell, stores the security and period, points
 * the candle canvas, volume control and price box at that security, and then requests candles.
 * GotCandle and GotTick can arrive on any thread, so they hand their work to the UI dispatcher.
 * GotCandle drops answers for another code or period, and then feeds one converted list to both
 * charts. Zooming and new data always end in SyncVolume, which copies bar width, gap and offset
 * from the candle canvas so the volume bars stay under the candles.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Com.Tornenor.Net.Protocol.Quote.Candlestick;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Quote.Common;
using Tornenor.Quote.Core;
using Tornenor.Quote.View.DrawingTool;

namespace Tornenor.Quote.View.Candle
{
    /// <summary>
    /// 简易K线图, one cell of the multi-chart views: price with its main-chart indicator and
    /// volume, narrow bars, no drawing tools; the price box shows the bar under the mouse.
    /// </summary>
    public partial class SimpleKLineView : QuoteViewBase
    {
        /// <summary>
        /// Width of the left price-axis area, given both to the canvas layout and to the CanvasLeft
        /// column so that the two stay the same width.
        /// </summary>
        private const double SimpleLeftWidth = 53;

        /// <summary>
        /// Null before the first Init and after Clear; GotCandle, the double-click handler and
        /// SwitchPeriod check it before use.
        /// </summary>
        private Security _security;

        public SimpleKLineView()
        {
            InitializeComponent();

            volumeControl.SetSimpleKLine();
            // Neither canvas hosts drawing tools in this cell.
            volumeControl.volumeCanvas.DrawingToolHostType = EHostType.EHostTypeNone;
            candleCanvas.DrawingToolHostType = EHostType.EHostTypeNone;
            candleCanvas.IsSimpleCandle = true;
            candleCanvas.LeftLayoutWidth = SimpleLeftWidth;
            // Each bar starts 4 px wide with a 1 px gap, so 5 px per bar; zooming changes these
            // values and SyncVolume copies them to the volume canvas.
            candleCanvas.ItemWidth = 4;
            candleCanvas.ItemSpace = 1;
            candleCanvas.MaxPriceLines = 3;
            candleCanvas.LeftLayout = leftLayout;
            candleCanvas.OverlayInfoBox = overlayInfoBox;
            CanvasLeft.Width = SimpleLeftWidth;
            priceInfoBox.Background = CoreResource.FindRsource("QuoteFloatingBackgroundBrush") as Brush;

            chartGrid.MouseMove += ChartGrid_MouseMove;
            chartGrid.MouseLeave += (sender, e) => priceInfoBox.Visibility = Visibility.Collapsed;
            chartGrid.MouseLeftButtonDown += (sender, e) =>
            {
                // Only a double-click with a security loaded forwards; otherwise the click keeps
                // routing.
                if (e.ClickCount == 2 && _security != null)
                {
                    OnForwardCandle(_security.Code, Period);
                    e.Handled = true;
                }
            };
        }

        /// <summary>
        /// 周期, 0 until the first Init.
        /// </summary>
        public int Period { get; set; }

        public void Init(Security security, int period)
        {
            // Clearing first removes the previous security's bars, so a null security leaves the
            // cell empty.
            Clear();
            if (security == null)
            {
                return;
            }
            _security = security;
            Period = period;
            TextName.Text = security.StockName;
            TextPeriod.Text = KLineView.GetPeriodText(period);
            candleCanvas.RelatedSecurity = security;
            volumeControl.SetSecurity(security);
            priceInfoBox.CurrSecurity = security;
            // The request goes out only after _security and Period are set, so the answer passes
            // the check in GotCandle.
            OnRequestCandle(security.Code, period);
        }

        /// <summary>
        /// Empties the cell; answers are ignored until the next Init.
        /// </summary>
        public void Clear()
        {
            // With _security null, GotCandle ignores any answer that arrives late.
            _security = null;
            TextName.Text = "";
            TextPeriod.Text = "";
            candleCanvas.Clear();
            volumeControl.Clear();
            priceInfoBox.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The next of the eight periods, from one minute to month.
        /// </summary>
        public void SwitchPeriod()
        {
            SwitchPeriod(KLineView.GetNextPeriod(Period));
        }

        public void SwitchPeriod(int period)
        {
            // With no security, the period is only stored and no request is sent.
            Period = period;
            if (_security != null)
            {
                // Init clears the old period's bars before it requests the new ones.
                Init(_security, period);
            }
        }

        /// <summary>
        /// Narrower bars, more of them on screen.
        /// </summary>
        public void ZoomInAllChar()
        {
            candleCanvas.ZoomIn();
            SyncVolume();
        }

        /// <summary>
        /// Wider bars, fewer of them on screen.
        /// </summary>
        public void ZoomOutAllChar()
        {
            candleCanvas.ZoomOut();
            SyncVolume();
        }

        /// <summary>
        /// Only the answer for this cell's security and period is taken.
        /// </summary>
        public override void GotCandle(AnsDayData list)
        {
            base.GotCandle(list);
            // The filter runs inside the dispatched action, so it sees _security and Period as
            // they are when the action runs, not when the answer arrived.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // For example, if the cell shows code X at period p, an answer for X at another
                // period, or for another code, is dropped here.
                if (_security == null || list.DataHead.PrivateKey == null || list.DataHead.PrivateKey.Code != _security.Code
                    || list.DataHead.Key != Period)
                {
                    return;
                }
                var candleList = QuoteComm.HandleCandle(list);
                candleCanvas.GotPriceList(candleList);
                candleCanvas.GotBarCollection(QuoteUtil.AnsDayData2BarCollection(candleList, Period, _security.Code));
                volumeControl.GotPriceList(candleList);
                // This runs after the new data is loaded, so the volume canvas takes the candle
                // canvas's offset for these bars.
                SyncVolume();
            });
        }

        public override void GotTick(Tick tick, bool isAutoPush)
        {
            base.GotTick(tick, isAutoPush);
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // The volume canvas is redrawn only when the candle canvas reports that the tick
                // changed its data.
                if (candleCanvas.GotTick(tick))
                {
                    volumeControl.volumeCanvas.InvalidateVisual();
                }
            });
        }

        /// <summary>
        /// Without this copy, zooming would change the candle bars but not the volume bars, and the
        /// two charts would no longer line up.
        /// </summary>
        private void SyncVolume()
        {
            var volumeCanvas = volumeControl.volumeCanvas;
            volumeCanvas.ItemWidth = candleCanvas.ItemWidth;
            volumeCanvas.ItemSpace = candleCanvas.ItemSpace;
            volumeCanvas.SetChartOffset(candleCanvas.ChartOffset, true);
            candleCanvas.InvalidateVisual();
        }

        private void ChartGrid_MouseMove(object sender, MouseEventArgs e)
        {
            var list = candleCanvas.DataList;
            // With no bars loaded, moving the mouse shows nothing.
            if (list == null || list.ItemCount == 0)
            {
                return;
            }
            // The position is taken relative to candleCanvas, not chartGrid, because the index is
            // worked out from the canvas's own x.
            var index = candleCanvas.GetIndexFromPosX(e.GetPosition(candleCanvas).X);
            candleCanvas.SetCurrentItemIndex(index);
            candleCanvas.SetInfoBox(index);
            priceInfoBox.SetPrice(new CandlePrice(list, index, _security));
            priceInfoBox.Visibility = Visibility.Visible;
        }
    }
}
