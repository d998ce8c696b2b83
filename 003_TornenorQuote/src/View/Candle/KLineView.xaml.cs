/*
 * Joins the price canvas, volume control, indicator control and slide block into one chart that
 * scrolls and zooms as a unit. Init clears the panes, binds the security and requests candles.
 * GotCandle drops answers that do not match the current request, merges custom cycles, and hands
 * the list to GotPriceList, which feeds every pane. After any scroll or zoom, SyncPanes copies the
 * price canvas's bar width and offset to the other panes. Mouse, wheel and key handlers move that
 * offset and the cross line, and UpdateInfo fills the info boxes. Menus and keys send messages or
 * forward requests to other views.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Com.Tornenor.Net.Protocol.Quote.Candlestick;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Indicator.Core;
using Tornenor.Quote.Common;
using Tornenor.Quote.Core;
using Tornenor.Quote.Model;
using Tornenor.Quote.View.DrawingTool;
using Tornenor.Quote.ViewModel;

namespace Tornenor.Quote.View.Candle
{
    /// <summary>
    /// K线图: the price pane with a main-chart indicator, the volume pane, one indicator pane and
    /// the overview strip, scrolled and zoomed together. Intervals 1 and 2 are the custom cycles
    /// of CycleSet: CycleSetValue days or minutes to a bar.
    /// </summary>
    public partial class KLineView : QuoteViewBase
    {
        /// <summary>
        /// Interval value of the custom day cycle: GetRequestPeriod turns it into a day request and
        /// GotCandle merges the answer with MergeCycle.
        /// </summary>
        private const int CustomDayCycle = 1;
        /// <summary>
        /// Interval value of the custom minute cycle: one-minute bars are requested, then merged
        /// per day.
        /// </summary>
        private const int CustomMinuteCycle = 2;
        /// <summary>
        /// Id of the single entry in the volume info box, used both when GotPriceList adds it and
        /// when UpdateInfo fills it.
        /// </summary>
        private const string VolumeId = "VOL";

        /// <summary>
        /// Null until Init receives a security; most handlers return early while it is null.
        /// </summary>
        private Security _security;
        /// <summary>
        /// The interval as chosen, so it may be a custom cycle value; the period actually requested
        /// comes from GetRequestPeriod.
        /// </summary>
        private int _interval;
        /// <summary>
        /// Set by a single left click on the chart, cleared on button up or mouse leave; MouseMove
        /// scrolls only while it is set and the button is held.
        /// </summary>
        private bool _dragging;
        /// <summary>
        /// X of the last applied drag step, in candle canvas coordinates.
        /// </summary>
        private double _lastDragX;
        /// <summary>
        /// Made on the first cross line, so no window exists before the view is used.
        /// </summary>
        private PriceInfoBoxWindow _priceInfoWindow;

        /// <summary>
        /// Appended to the code whenever this view forwards a request to another view; starts
        /// empty.
        /// </summary>
        public string CodeSuffix { get; set; }

        public KLineView()
        {
            InitializeComponent();
            Focusable = true;
            CodeSuffix = "";

            // The axis column takes the canvas's axis width, and the canvas draws its price labels
            // into leftLayout. The overlay box is set here because Clear and SetOverlay on the
            // canvas use it without checking for null.
            CanvasLeft.Width = candleCanvas.LeftLayoutWidth;
            candleCanvas.LeftLayout = leftLayout;
            candleCanvas.OverlayInfoBox = overlayInfoBox;
            // The cross line's value label is sized to the axis column, less two pixels.
            CrossValueText.Width = candleCanvas.LeftLayoutWidth - 2;
            CrossValueText.Background = CoreResource.FindRsource("QuoteFloatingBackgroundBrush") as Brush;
            CrossValueText.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush;

            // The price and volume canvases take the mouse input of the drawing tools.
            DrawingToolEngine.GetInstance().HostObjectList[EHostType.ECandlePriceType] = candleCanvas;
            DrawingToolEngine.GetInstance().HostObjectList[EHostType.ECandleVolumeType] = volumeControl.volumeCanvas;

            // Every left click calls SetFocus, so the view can receive the keys handled in
            // OnPreviewKeyDown.
            MouseLeftButtonDown += (sender, e) => SetFocus();
            chartGrid.MouseEnter += (sender, e) => DrawingToolEngine.GetInstance().CursorObject = chartGrid;
            chartGrid.MouseLeftButtonDown += ChartGrid_MouseLeftButtonDown;
            chartGrid.MouseLeftButtonUp += (sender, e) => _dragging = false;
            chartGrid.MouseMove += ChartGrid_MouseMove;
            // Leaving the chart ends any drag, so coming back with the button released does not
            // keep scrolling, and it hides the cross line.
            chartGrid.MouseLeave += (sender, e) =>
            {
                _dragging = false;
                HideCross();
            };
            chartGrid.MouseWheel += ChartGrid_MouseWheel;
            // A click, or a move with the left button held, on the slide block scrolls all panes
            // to the slide block's position.
            slideBlock.MouseLeftButtonDown += (sender, e) => MoveToSlideBlock();
            slideBlock.MouseMove += (sender, e) =>
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    MoveToSlideBlock();
                }
            };
            // The price window is a separate window, so it is hidden along with this view. It is
            // not closed, and the next ShowCross shows it again.
            IsVisibleChanged += (sender, e) =>
            {
                if (!IsVisible && _priceInfoWindow != null)
                {
                    _priceInfoWindow.Hide();
                }
            };

            // Only a visible view answers the section statistics message.
            Messenger.Default.Register<CtrlMessage>(this, message =>
            {
                if (message.Type == MessageType.SectionStatistical && IsVisible)
                {
                    ShowSectionStatistical();
                }
            });
        }

        /// <summary>
        /// A null security is ignored and the view keeps its previous security and data.
        /// </summary>
        public void Init(Security security, int interval)
        {
            if (security == null)
            {
                return;
            }
            _security = security;
            _interval = interval;
            TextSymbol.Text = security.Code;
            TextName.Text = security.StockName;
            TextPeriod.Text = GetPeriodText(interval);

            // Every pane is cleared before the new security is bound, so bars of the old security
            // are not shown while the new request is pending.
            candleCanvas.Clear();
            volumeControl.Clear();
            indicatorControl.Clear();
            slideBlock.Clear();
            candleCanvas.RelatedSecurity = security;
            volumeControl.SetSecurity(security);
            indicatorControl.SetSecurity(security);
            slideBlock.SetSecurity(security);
            HideCross();

            DrawingToolEngine.GetInstance().CursorObject = chartGrid;
            QuoteCacheInstance.Instance().CurSecurity = security;
            // The period sent is the requested one, not _interval: for the custom day cycle plain
            // day bars are requested.
            OnRequestCandle(security.Code, GetRequestPeriod(interval));
        }

        public Security GetSecurity()
        {
            return _security;
        }

        /// <summary>
        /// Repeats Init with the same security and interval, which clears the panes and requests
        /// the data again; does nothing before the first Init.
        /// </summary>
        public override void RefreshPage()
        {
            if (_security != null)
            {
                Init(_security, _interval);
            }
        }

        /// <summary>
        /// The answer is taken only for this security and the period asked for, which the answer
        /// head carries back in Key.
        /// </summary>
        public override void GotCandle(AnsDayData list)
        {
            base.GotCandle(list);
            // The rest runs on the UI thread because it touches the controls.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // The check compares against the interval current when this callback runs, so an
                // answer to an earlier request, made before the user switched security or period,
                // is dropped. For the custom minute cycle, Key must equal the one-minute period.
                if (_security == null || list.DataHead.PrivateKey == null || list.DataHead.PrivateKey.Code != _security.Code
                    || list.DataHead.Key != GetRequestPeriod(_interval))
                {
                    return;
                }
                var candleList = QuoteComm.HandleCandle(list);
                // With CycleSetValue 3 and the custom day cycle, every three day bars become one
                // bar.
                if (_interval == CustomDayCycle || _interval == CustomMinuteCycle)
                {
                    candleList = MergeCycle(candleList, CycleSet.CycleSetValue, _interval == CustomMinuteCycle);
                }
                GotPriceList(candleList);
            });
        }

        public override void GotTick(Tick tick, bool isAutoPush)
        {
            base.GotTick(tick, isAutoPush);
            // Ticks are applied only while the view is visible.
            if (IsVisible)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // candleCanvas.GotTick changes only the last bar, and only when that bar is
                    // dated today. The volume pane is redrawn only when that bar changed.
                    if (candleCanvas.GotTick(tick))
                    {
                        volumeControl.volumeCanvas.InvalidateVisual();
                    }
                });
            }
        }

        /// <summary>
        /// Sends the history trend of the day bar at index; HistoryTrend steps through the days
        /// with it.
        /// </summary>
        public void DoHistoryTrend(int index)
        {
            // Only the plain day interval qualifies; custom day cycles and an out-of-range index
            // send nothing.
            var list = candleCanvas.DataList;
            if (_security == null || list == null || index < 0 || index >= list.ItemCount
                || _interval != (int)CAPIInterface.CYCLE.CYCLE_DAY)
            {
                return;
            }
            var price = new CandlePrice(list, index, _security);
            // The lot size comes from the current tick, or is 100 without one. Volume times lot
            // size gives the share count for turnover, e.g. 5000 × 100 = 500000.
            double hand = _security.CurrentTick != null ? _security.CurrentTick.Hand : 100;
            // The "-" placeholder is returned as is; any other text gets a percent sign.
            Func<string, string> percent = text => text == "-" ? text : text + "%";
            // The first bar has no real previous close (CandlePrice then uses its open), so its
            // rise and amplitude show "-". Index securities show no turnover.
            var model = new HisTrendModel
            {
                Code = _security.Code,
                Date = price.Date,
                DateShow = CommonUtil.FormatDate(price.Date) + "/" + CommonUtil.FormatDayOfWeek(price.Date),
                OpenPrice = CommonUtil.FormatPrice(price.Open, _security),
                MaxPrice = CommonUtil.FormatPrice(price.High, _security),
                MinPrice = CommonUtil.FormatPrice(price.Low, _security),
                ClosePrice = CommonUtil.FormatPrice(price.Close, _security),
                TotalHand = QuoteUtil.DealCount(price.Volume, 0),
                TotalMoney = QuoteUtil.DealMoney(price.Amount),
                RisePer = index == 0 ? "-" : percent(QuoteUtil.GetPriceRiseDownPer(price.Close, price.Last)),
                AmplitudePer = index == 0 ? "-" : percent(QuoteUtil.GetZF(price.High, price.Low, price.Last)),
                HuanShou = _security.IsIndex() ? "-" : percent(QuoteUtil.GetHuanShou(_security.CurrencyShare, price.Volume * hand)),
                LastPrice = price.Last,
                CurIndex = index,
                TotalCount = list.ItemCount
            };
            // HistoryTrend receives CurIndex and TotalCount with the model so it can step through
            // the days.
            Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotHisTrendRequest, model));
        }

        private void GotPriceList(CandleList list)
        {
            // _security is not null here, because GotPriceList is only reached after GotCandle's
            // check.
            var bars = QuoteUtil.AnsDayData2BarCollection(list, _interval, _security.Code);
            // The price canvas takes the list before the bars; its GotBarCollection then
            // recalculates the overlay on those bars.
            candleCanvas.GotPriceList(list);
            candleCanvas.GotBarCollection(bars);
            volumeControl.GotPriceList(list);
            indicatorControl.GotBarCollection(bars);
            slideBlock.GotPriceList(list);

            // The volume box is rebuilt on each list with one entry, and UpdateInfo fills it.
            var volumeBox = volumeControl._volumeInfoBox;
            volumeBox.Clear();
            volumeBox.SetHeader("成交量");
            volumeBox.Add(VolumeId, DrawingColors.GetColor(DrawingColors.QuoteValueYellow));
            // The panes fed above are aligned to the price canvas before the last bar is shown.
            SyncPanes();
            // For an empty list the index is -1, and UpdateInfo returns without changing anything.
            UpdateInfo(list.ItemCount - 1);
        }

        /// <summary>
        /// Joins every count bars into one, oldest first; minute bars start a new bar with each
        /// day. A bar keeps the date of its last source bar.
        /// </summary>
        private static CandleList MergeCycle(CandleList source, int count, bool byDay)
        {
            // Each group holds the source indexes that become one bar.
            var groups = new List<List<int>>();
            for (int i = 0; i < source.ItemCount; i++)
            {
                var last = groups.Count > 0 ? groups[groups.Count - 1] : null;
                // Dividing by 10000 drops the last four digits of the date. A bar whose remaining
                // digits differ from those of its group's first bar starts a new group.
                bool newDay = byDay && last != null && source.Dates[i] / 10000 != source.Dates[last[0]] / 10000;
                // A new group starts when there is none yet, when the last group is full, or on a
                // new day. With count 3 and a day change after two bars, the groups are [0,1] and
                // [2,3,4]. With count 0 or less every source bar stands alone.
                if (last == null || last.Count >= count || newDay)
                {
                    last = new List<int>();
                    groups.Add(last);
                }
                last.Add(i);
            }
            // An empty source gives an empty result.
            var result = new CandleList(groups.Count);
            for (int g = 0; g < groups.Count; g++)
            {
                var group = groups[g];
                // For the group [2,3,4] the bar takes open of 2, close and date of 4, the highest
                // high, the lowest low, and the summed volume and amount.
                result.Dates[g] = source.Dates[group[group.Count - 1]];
                result.Opens[g] = source.Opens[group[0]];
                result.Closes[g] = source.Closes[group[group.Count - 1]];
                result.Highs[g] = group.Max(i => source.Highs[i]);
                result.Lows[g] = group.Min(i => source.Lows[i]);
                result.Vols[g] = group.Sum(i => source.Vols[i]);
                result.Amounts[g] = group.Sum(i => source.Amounts[i]);
            }
            return result;
        }

        /// <summary>
        /// The custom cycles are built from day or one-minute bars.
        /// </summary>
        private static int GetRequestPeriod(int interval)
        {
            // Intervals other than the two custom ones are requested unchanged.
            if (interval == CustomDayCycle)
            {
                return (int)CAPIInterface.CYCLE.CYCLE_DAY;
            }
            if (interval == CustomMinuteCycle)
            {
                return (int)CAPIInterface.CYCLE.CYCLE_1MIN;
            }
            return interval;
        }

        internal static string GetPeriodText(int interval)
        {
            switch (interval)
            {
                // The custom texts read the current CycleSetValue, so a value of 3 gives "3日线".
                case CustomDayCycle:
                    return CycleSet.CycleSetValue.ToString(CultureInfo.InvariantCulture) + "日线";
                case CustomMinuteCycle:
                    return CycleSet.CycleSetValue.ToString(CultureInfo.InvariantCulture) + "分钟线";
                case (int)CAPIInterface.CYCLE.CYCLE_1MIN:
                    return "1分钟";
                case (int)CAPIInterface.CYCLE.CYCLE_5MIN:
                    return "5分钟";
                case (int)CAPIInterface.CYCLE.CYCLE_15MIN:
                    return "15分钟";
                case (int)CAPIInterface.CYCLE.CYCLE_30MIN:
                    return "30分钟";
                case (int)CAPIInterface.CYCLE.CYCLE_60MIN:
                    return "60分钟";
                case (int)CAPIInterface.CYCLE.CYCLE_WEEK:
                    return "周线";
                case (int)CAPIInterface.CYCLE.CYCLE_MONTH:
                    return "月线";
                // Any unknown interval is labelled as a day chart.
                default:
                    return "日线";
            }
        }

        /// <summary>
        /// The other panes follow the price pane's bar width and scroll offset.
        /// </summary>
        private void SyncPanes()
        {
            // The price canvas must already hold the wanted offset; the volume and slide block
            // panes take it through their canvases, the indicator pane through its control.
            var offset = candleCanvas.ChartOffset;
            foreach (var pane in new CandleCanvasBase[] { volumeControl.volumeCanvas, slideBlock.slideBlockCanvas })
            {
                pane.ItemWidth = candleCanvas.ItemWidth;
                pane.ItemSpace = candleCanvas.ItemSpace;
                pane.SetChartOffset(offset, true);
            }
            indicatorControl.IndicatorCanvas.ItemWidth = candleCanvas.ItemWidth;
            indicatorControl.IndicatorCanvas.ItemSpace = candleCanvas.ItemSpace;
            indicatorControl.SetChartOffset(offset, true);
            candleCanvas.InvalidateVisual();
        }

        private void MoveToSlideBlock()
        {
            // The slide block's canvas offset is read after SetChartOffsetIndex and given to the
            // price canvas, then from there to the other panes.
            slideBlock.SetChartOffsetIndex();
            candleCanvas.SetChartOffset(slideBlock.slideBlockCanvas.ChartOffset, true);
            SyncPanes();
        }

        /// <summary>
        /// Shows the bar at index in the info boxes and the price window.
        /// </summary>
        private void UpdateInfo(int index)
        {
            var list = candleCanvas.DataList;
            // Out-of-range indexes are ignored, including -1 for an empty list.
            if (list == null || index < 0 || index >= list.ItemCount)
            {
                return;
            }
            candleCanvas.SetInfoBox(index);
            indicatorControl.IndicatorCanvas.SetInfoBox(index);
            // Volume is shown with no decimals.
            volumeControl._volumeInfoBox.SetText(VolumeId, CommonUtil.FormatPrice(list.Vols[index], 0));
            // The price window exists only after the first ShowCross.
            if (_priceInfoWindow != null)
            {
                _priceInfoWindow.CurrSecurity = _security;
                _priceInfoWindow.SetPrice(new CandlePrice(list, index, _security), index);
            }
        }

        /// <summary>
        /// Puts the cross line on the bar at index at the height y of the cross layer, and shows
        /// the value under y of the pane it falls in.
        /// </summary>
        private void ShowCross(int index, double y)
        {
            // A point of (-1, -1) means the canvas has no position for the index, and the cross
            // stays as it was.
            var point = candleCanvas.GetPositonFromIndex(index);
            if (point.X == -1 && point.Y == -1)
            {
                return;
            }
            // The x is moved into the cross layer. The vertical line spans the layer's full height
            // and the horizontal line its full width.
            var x = candleCanvas.TranslatePoint(point, crossLayer).X;
            CrossVLine.X1 = x;
            CrossVLine.X2 = x;
            CrossVLine.Y1 = 0;
            CrossVLine.Y2 = crossLayer.ActualHeight;
            CrossHLine.X1 = 0;
            CrossHLine.X2 = crossLayer.ActualWidth;
            CrossHLine.Y1 = y;
            CrossHLine.Y2 = y;
            CrossVLine.Visibility = Visibility.Visible;
            CrossHLine.Visibility = Visibility.Visible;

            // The same y is moved into each pane. The first pane whose height contains it supplies
            // the label: price with the security's decimals, volume with none, or an indicator
            // value rounded to three places away from zero (12.3456 gives 12.346).
            var layerPoint = new Point(0, y);
            var inPrice = crossLayer.TranslatePoint(layerPoint, candleCanvas).Y;
            var inVolume = crossLayer.TranslatePoint(layerPoint, volumeControl).Y;
            var inIndicator = crossLayer.TranslatePoint(layerPoint, indicatorControl).Y;
            string text;
            if (inPrice >= 0 && inPrice < candleCanvas.ActualHeight)
            {
                text = CommonUtil.FormatPrice(candleCanvas.GetPriceY(inPrice), _security);
            }
            else if (inVolume >= 0 && inVolume < volumeControl.ActualHeight)
            {
                text = CommonUtil.FormatPrice(volumeControl.GetVolumeY(inVolume), 0);
            }
            else if (inIndicator >= 0 && inIndicator < indicatorControl.ActualHeight)
            {
                text = Math.Round(indicatorControl.GetIndictorY(inIndicator), 3, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                // Over none of the three panes the label is empty and is hidden below.
                text = "";
            }
            CrossValueText.Text = text;
            // The label is raised 8 pixels so it sits across the horizontal line.
            Canvas.SetTop(CrossValueText, y - 8);
            CrossValueText.Visibility = text.Length > 0 ? Visibility.Visible : Visibility.Hidden;

            var window = Window.GetWindow(this);
            // The window is made only once this view is inside a window, which becomes its owner.
            // ShowActivated false keeps the focus in the main window when it shows.
            if (_priceInfoWindow == null && window != null)
            {
                _priceInfoWindow = new PriceInfoBoxWindow { ShowActivated = false, Owner = window };
            }
            UpdateInfo(index);
            // It is placed at the chart's top-left screen corner only when it is shown. Later
            // mouse moves update its contents but do not move it.
            if (_priceInfoWindow != null && !_priceInfoWindow.IsVisible && _security != null)
            {
                // The window opens over the top-left corner of the charts.
                var pos = chartGrid.PointToScreen(new Point(0, 0));
                _priceInfoWindow.Left = pos.X;
                _priceInfoWindow.Top = pos.Y;
                _priceInfoWindow.Show();
            }
        }

        /// <summary>
        /// The price window stays as it is; only IsVisibleChanged hides it.
        /// </summary>
        private void HideCross()
        {
            CrossVLine.Visibility = Visibility.Hidden;
            CrossHLine.Visibility = Visibility.Hidden;
            CrossValueText.Visibility = Visibility.Hidden;
        }

        private void ChartGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (candleCanvas.DataList == null)
            {
                return;
            }
            var pos = e.GetPosition(candleCanvas);
            // A drag continues only while the flag is set and the button is still held; otherwise
            // the mouse moves the cross line.
            if (_dragging && e.LeftButton == MouseButtonState.Pressed)
            {
                // Dragging right shows earlier bars.
                var offset = _lastDragX - pos.X;
                // _lastDragX advances only when the canvas accepts the offset, so a refused step
                // is added to the next one. From 200 to 190 the offset is 10.
                if (candleCanvas.CanSetChartOffset(offset))
                {
                    candleCanvas.SetChartOffset(offset);
                    SyncPanes();
                    _lastDragX = pos.X;
                }
                return;
            }
            // The bar under the mouse becomes the current item, and the cross follows the mouse's
            // height in the cross layer.
            var index = candleCanvas.GetIndexFromPosX(pos.X);
            candleCanvas.SetCurrentItemIndex(index);
            ShowCross(index, e.GetPosition(crossLayer).Y);
        }

        private void ChartGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (candleCanvas.DataList == null)
            {
                return;
            }
            var pos = e.GetPosition(candleCanvas);
            // A double click sends the history trend of the bar under the mouse and does not start
            // a drag.
            if (e.ClickCount == 2)
            {
                DoHistoryTrend(candleCanvas.GetIndexFromPosX(pos.X));
                e.Handled = true;
                return;
            }
            _dragging = true;
            _lastDragX = pos.X;
        }

        private void ChartGrid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A forward wheel turn enlarges the bars; the event is marked handled so nothing else
            // scrolls.
            Zoom(e.Delta > 0);
            e.Handled = true;
        }

        /// <summary>
        /// Wider bars (fewer on screen) for enlarge, narrower ones otherwise.
        /// </summary>
        private void Zoom(bool enlarge)
        {
            // The Up key and a forward wheel turn arrive here with true.
            if (enlarge)
            {
                candleCanvas.ZoomOut();
            }
            else
            {
                candleCanvas.ZoomIn();
            }
            SyncPanes();
        }

        /// <summary>
        /// Left and Right step the cross line over the bars.
        /// </summary>
        private void MoveCurrentItem(int step)
        {
            var list = candleCanvas.DataList;
            if (list == null || list.ItemCount == 0)
            {
                return;
            }
            // While the cross is hidden, the first key press shows it on the current item without
            // moving.
            var index = CrossVLine.Visibility == Visibility.Visible ? candleCanvas.CurrentItemIndex + step : candleCanvas.CurrentItemIndex;
            // The index is clamped to the bars, so Left on bar 0 stays on 0.
            index = Math.Max(0, Math.Min(list.ItemCount - 1, index));
            candleCanvas.SetCurIndex(index);
            // SyncPanes then brings the other panes to the price canvas's offset.
            SyncPanes();
            var point = candleCanvas.GetPositonFromIndex(index);
            // The cross y is the bar's own point, moved into the cross layer.
            ShowCross(index, candleCanvas.TranslatePoint(point, crossLayer).Y);
        }

        private void ForwardOtherSecurity(bool previous)
        {
            if (_security == null)
            {
                return;
            }
            // The neighbours come from the cached list of securities of the same code type and
            // wrap around: before the first is the last. A security not in the list does nothing.
            var list = QuoteCacheInstance.Instance().GetLinkedList(_security.CodeType);
            var node = list.Find(_security);
            if (node != null)
            {
                var other = previous ? (node.Previous ?? list.Last) : (node.Next ?? list.First);
                OnForwardCandle(other.Value.Code + CodeSuffix, _interval);
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                // The arrow keys are not marked handled, so they still travel on after this view
                // acts on them.
                case Key.Left:
                    MoveCurrentItem(-1);
                    break;
                case Key.Right:
                    MoveCurrentItem(1);
                    break;
                case Key.Up:
                    Zoom(true);
                    break;
                case Key.Down:
                    Zoom(false);
                    break;
                case Key.Prior:
                    ForwardOtherSecurity(true);
                    e.Handled = true;
                    break;
                case Key.Next:
                    ForwardOtherSecurity(false);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotKReturnRequest));
                    e.Handled = true;
                    break;
                case Key.Return:
                case Key.F5:
                    if (_security != null)
                    {
                        OnForwardTrend(_security.Code + CodeSuffix);
                    }
                    e.Handled = true;
                    break;
                case Key.F8:
                    if (_security != null)
                    {
                        OnForwardCandle(_security.Code + CodeSuffix, GetNextPeriod(_interval));
                    }
                    e.Handled = true;
                    break;
                case Key.F1:
                    SendSymbolMessage(MessageType.GotTickRequest);
                    e.Handled = true;
                    break;
                case Key.F2:
                    SendSymbolMessage(MessageType.GotPriceDistributionRequest);
                    e.Handled = true;
                    break;
                // WPF reports F10 as Key.System, with the real key in SystemKey.
                case Key.System:
                    if (e.SystemKey == Key.F10 && _security != null)
                    {
                        MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.HandleF10, _security));
                        e.Handled = true;
                    }
                    break;
            }
            // The base handler is called for every key, handled or not.
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// F8 runs through the eight periods from one minute to month; a custom cycle goes on to
        /// one minute.
        /// </summary>
        internal static int GetNextPeriod(int interval)
        {
            // IndexOf gives -1 for an interval not in the array, custom cycles included, so the
            // result is the first entry. The last entry wraps to the first.
            var periods = new[] { 0xC0, 0x30, 0x40, 0x50, 0x60, 0x10, 0x80, 0x90 };
            var index = Array.IndexOf(periods, interval);
            return periods[(index + 1) % periods.Length];
        }

        private void SendSymbolMessage(MessageType type)
        {
            if (_security != null)
            {
                // Only the code is sent, without CodeSuffix.
                Messenger.Default.Send(CtrlMessage.CreateMessage(type, new SymbolField { Symbol = _security.Code }));
            }
        }

        private void ShowSectionStatistical()
        {
            if (_security != null && candleCanvas.DataList != null)
            {
                // The model carries the list shown and the interval as chosen, custom values
                // included.
                var model = new SectionStatisticalCandleViewModel
                {
                    RelatedSecurity = _security,
                    DataList = candleCanvas.DataList,
                    Period = _interval
                };
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotSectionStatisticalDisplayShow, model));
            }
        }

        private void ContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            var engine = DrawingToolEngine.GetInstance();
            // The tool entries appear only when the engine reports a hit on a tool and has a
            // current tool.
            var toolVisibility = engine.IsHitTool && engine.CurTool != null ? Visibility.Visible : Visibility.Collapsed;
            EditToolItem.Visibility = toolVisibility;
            DeleteToolItem.Visibility = toolVisibility;
            DeleteAllToolItem.Visibility = toolVisibility;
            ToolSeparator.Visibility = toolVisibility;

            if (_security != null)
            {
                // Exactly one of add and remove is enabled, depending on whether the code is in
                // the portfolio.
                var inPortfolio = PortfolioManager.Instance().CheckPortfolio(_security.Code);
                AddSelfStockItem.IsEnabled = !inPortfolio;
                DeleteSelfStockItem.IsEnabled = inPortfolio;
                // Index securities hide the F10, tick and price distribution entries.
                var single = _security.IsIndex() ? Visibility.Collapsed : Visibility.Visible;
                F10Item.Visibility = single;
                TickItem.Visibility = single;
                PriceDistributeItem.Visibility = single;
            }

            // Main-chart indicators go over the candles, the others into the indicator pane.
            MainIndicatorItem.Items.Clear();
            IndicatorItem.Items.Clear();
            // A null indicator list gives empty submenus.
            foreach (var name in IndicatorCanvas.IndicatorList ?? new List<string>())
            {
                var item = new MenuItem { Header = name, Tag = name };
                if (IndicatorLoader.Instance().IsIndicatorPrimary(name))
                {
                    item.IsChecked = name == candleCanvas.OverlayName;
                    // The name is read back from Tag in the handler, so every item passes its own
                    // name.
                    item.Click += (o, args) => candleCanvas.SetOverlay((string)((MenuItem)o).Tag);
                    MainIndicatorItem.Items.Add(item);
                }
                else
                {
                    item.IsChecked = name == indicatorControl.IndicatorCanvas.CurrentIndicatorName;
                    item.Click += (o, args) =>
                    {
                        var indicator = (string)((MenuItem)o).Tag;
                        indicatorControl.SetIndicatorText(indicator);
                        indicatorControl.OnHorizontalMenuSelected(indicator);
                    };
                    IndicatorItem.Items.Add(item);
                }
            }
        }

        private void ToolMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The clicked item's Name is passed to the engine to choose the command.
            DrawingToolEngine.GetInstance().DealContextMenu(((MenuItem)sender).Name);
        }

        private void PeriodItem_Click(object sender, RoutedEventArgs e)
        {
            if (_security != null)
            {
                // The item's Tag holds the interval as text and is parsed with the invariant
                // culture.
                OnForwardCandle(_security.Code + CodeSuffix, int.Parse((string)((MenuItem)sender).Tag, CultureInfo.InvariantCulture));
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Back and the drawing tool work without a security; every other entry needs one.
            if (sender == BackItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotKReturnRequest));
                return;
            }
            if (sender == DrawingToolItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotToolAssistantShow));
                return;
            }
            if (_security == null)
            {
                return;
            }
            if (sender == F10Item)
            {
                MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.HandleF10, _security));
            }
            else if (sender == TrendItem)
            {
                OnForwardTrend(_security.Code + CodeSuffix);
            }
            else if (sender == TickItem)
            {
                SendSymbolMessage(MessageType.GotTickRequest);
            }
            else if (sender == PriceDistributeItem)
            {
                SendSymbolMessage(MessageType.GotPriceDistributionRequest);
            }
            else if (sender == MultiPeriodChartItem)
            {
                SendSymbolMessage(MessageType.GotMultiPeriodQuoteRequest);
            }
            else if (sender == CycleSetItem)
            {
                CycleSet.ShowCycleSet(_security.Code + CodeSuffix);
            }
            else if (sender == SectionStatisticalItem)
            {
                ShowSectionStatistical();
            }
            else if (sender == AddSelfStockItem)
            {
                OnAddPortfolio(_security.Code);
            }
            else if (sender == DeleteSelfStockItem)
            {
                OnRemovePortfolio(_security.Code);
            }
        }
    }
}
