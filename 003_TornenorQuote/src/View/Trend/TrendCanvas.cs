/*
 * FrameworkElement that draws one day's intraday trend: a price line, an average line, volume bars
 * and time labels. A TrendList becomes three DrawingObjects in SetList. CalcRegion sets the price
 * and volume range, CalcLayout splits the height, and OnRender draws from these values. The
 * setters of CurrSecurity, PrevClose and the multi-day limits all run UpdateRegion, which raises
 * OnRegionChanged when the range changes, so hosts can move their own labels. GotTick extends or
 * updates the list in place. DoMouseMove and the arrow-key methods move CurrentItemIndex and
 * report the point under the cursor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Quote.Core;

namespace Tornenor.Quote.View.Trend
{
    /// <summary>
    /// 分时走势画布: 上部价格线和均价线, 下部成交量柱, 底部时间刻度. 十字线由 TrendCrossLine 画,
    /// 鼠标和方向键的位置由宿主转来. 多日分时时每一天一块画布, 共用宿主算出的上下限.
    /// </summary>
    internal class TrendCanvas : FrameworkElement
    {
        /// <summary>
        /// 价格部分与成交量部分的高度比, 与 TrendCrossLine 相同
        /// </summary>
        private const double TrendPart = 6;
        private const double VolumePart = 2;
        /// <summary>
        /// The usable height, after the time strip, is split 6 to 2: with a height of 216, 200
        /// remains, giving 150 for price and 50 for volume.
        /// </summary>
        private const double TotalPart = TrendPart + VolumePart;

        /// <summary>
        /// 底部时间显示高度
        /// </summary>
        private const double TimeHeight = 16;

        /// <summary>
        /// 一个交易日的分时点数: 09:30-11:30, 13:01-15:00 每分钟一点
        /// </summary>
        private const int DayItemCount = 241;

        /// <summary>
        /// 价格部分 8 格, 成交量部分 3 格, 竖线每 30 分钟一条
        /// </summary>
        private const int PriceBands = 8;
        private const int VolumeBands = 3;
        private const int TimeBand = 30;

        private const double FontSize = 12;

        /// <summary>
        /// Each index pairs with the label at the same position: 120 is the last morning minute
        /// (11:30), 121 is 13:01, so 180 is 14:00 and 240 is 15:00.
        /// </summary>
        private static readonly int[] TimeLabelIndexes = { 0, 60, 120, 180, 240 };
        private static readonly string[] TimeLabels = { "09:30", "10:30", "11:30", "14:00", "15:00" };

        /// <summary>
        /// Keyed by the DrawingObject id; SetList clears and refills all three entries.
        /// </summary>
        private readonly Dictionary<string, DrawingObject> _drawingObjects = new Dictionary<string, DrawingObject>();
        private readonly Typeface _typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal,
                                                           FontWeights.Normal, FontStretches.Normal);

        private Security _currSecurity;
        /// <summary>
        /// 0 means unset, and GetLast then falls back to the security's previous close.
        /// </summary>
        private double _prevClose;
        private bool _hasMultHisTrend;
        private double _multHisHighestRegionPrice;
        private double _multHisLowestRegionPrice;

        public TrendCanvas()
        {
            // -1 means no point is selected.
            CurrentItemIndex = -1;
            // Clipping keeps the lines and labels inside the canvas.
            ClipToBounds = true;
        }

        /// <summary>
        /// 价格变化(十字线所在的点)
        /// </summary>
        public event EventHandler<TrendPrice> OnPriceChanged;

        /// <summary>
        /// 十字线移到某个点
        /// </summary>
        public event Action<DrawingObject, int> OnCrossMoved;

        /// <summary>
        /// 坐标范围或各部分位置改变
        /// </summary>
        public event Action OnRegionChanged;

        public Security CurrSecurity
        {
            get { return _currSecurity; }
            // Any change of security recomputes the range at once.
            set
            {
                _currSecurity = value;
                UpdateRegion();
            }
        }

        /// <summary>
        /// 昨收; 为 0 时取品种的昨收. 历史某日的昨收由显示该日的宿主给出.
        /// </summary>
        public double PrevClose
        {
            get { return _prevClose; }
            set
            {
                _prevClose = value;
                UpdateRegion();
            }
        }

        public TrendList DataList { get; private set; }

        public int CurrentItemIndex { get; private set; }

        public double HighestPrice { get; private set; }

        public double LowestPrice { get; private set; }

        public double HighestVolume { get; private set; }

        public double TrendPartTop { get; private set; }

        public double TrendHeight { get; private set; }

        public double VolumePartTop { get; private set; }

        public double VolumeHeight { get; private set; }

        /// <summary>
        /// 多日分时中本画布的日期 yyyyMMdd, 当日为 0
        /// </summary>
        public uint MultHisDate { get; set; }

        /// <summary>
        /// 本画布是多日分时中的历史一天
        /// </summary>
        public bool IsMultHisTrend { get; set; }

        /// <summary>
        /// 正在显示多日分时, 坐标范围取 MultHis 上下限
        /// </summary>
        public bool HasMultHisTrend
        {
            get { return _hasMultHisTrend; }
            set
            {
                _hasMultHisTrend = value;
                UpdateRegion();
            }
        }

        public double MultHisHighestRegionPrice
        {
            get { return _multHisHighestRegionPrice; }
            set
            {
                _multHisHighestRegionPrice = value;
                UpdateRegion();
            }
        }

        public double MultHisLowestRegionPrice
        {
            get { return _multHisLowestRegionPrice; }
            set
            {
                _multHisLowestRegionPrice = value;
                UpdateRegion();
            }
        }

        /// <summary>
        /// 本画布左边在整条多日分时中的横坐标
        /// </summary>
        public double MultHisLeftOffset { get; set; }

        private double ItemWidth
        {
            // The width is split into at least 241 slots, so a partial day keeps its full-day
            // spacing: 482 px gives 2 px per minute. A list longer than 241 points narrows the
            // slots.
            get { return ActualWidth / Math.Max(DayItemCount, DataList == null ? 0 : DataList.ItemCount); }
        }

        public void Clear()
        {
            // The fields are reset directly instead of through the setters, so only one range
            // calculation runs and OnRegionChanged is not raised here.
            SetList(null);
            CurrentItemIndex = -1;
            _prevClose = 0;
            _currSecurity = null;
            CalcRegion();
            InvalidateVisual();
        }

        /// <summary>
        /// 分时数据到达; 只取本品种的分时
        /// </summary>
        public void GotPriceList(TrendList list)
        {
            // Lists for other codes are ignored, and so is any list that arrives before a security
            // is set.
            if (CurrSecurity == null || list.Code != CurrSecurity.Code)
            {
                return;
            }
            SetList(list);
            // The cursor index moves to the latest point.
            CurrentItemIndex = list == null ? -1 : list.ItemCount - 1;
            CalcRegion();
            RaiseRegionChanged();
            InvalidateVisual();
        }

        private void SetList(TrendList list)
        {
            DataList = list;
            _drawingObjects.Clear();
            if (list != null)
            {
                // Part 1 is the volume area and part 0 the price area; the arrays are the list's
                // own, so later in-place updates show without a rebuild.
                AddDrawingObj(DrawingObject.DrawingIdVolume, list.Vols, DrawingColors.QuoteCandleUp, DrawingObjectType.VLines, 1);
                AddDrawingObj(DrawingObject.DrawingIdTrendma, list.AvgPrices, DrawingColors.QuoteValueYellow, DrawingObjectType.MaLine, 0);
                AddDrawingObj(DrawingObject.DrawingIdTrend, list.Prices, DrawingColors.QuoteValue, DrawingObjectType.Trend, 0);
            }
        }

        /// <summary>
        /// 当日行情推送: Tick.Time(开盘后的分钟数)即分时下标. 更新当前分钟, 进入新的分钟时补齐
        /// 其间没有成交的分钟(沿用前一价格, 量为 0). 成交量按累计手数减去之前各分钟之和.
        /// </summary>
        public void GotTick(Tick tick)
        {
            if (!Enable() || IsMultHisTrend || CurrSecurity == null || tick.Code != CurrSecurity.Code
                || tick.NewPrice <= 0)
            {
                return;
            }
            // The tick's Time is used directly as the minute index.
            var last = DataList.ItemCount - 1;
            var index = tick.Time;
            // With the last point at 10, a tick at 10 updates that minute, a tick at 13 extends
            // the list to 14 points, and a tick at 9 (already closed) is ignored, as is any tick
            // past the day's slots.
            if (index < last || index >= Math.Max(DayItemCount, DataList.ItemCount))
            {
                return;
            }
            // The cursor follows the new minute only if it was on the latest point.
            var follow = CurrentItemIndex == last;
            var list = DataList;
            if (index > last)
            {
                // A larger list is allocated and the old points are copied into it; the gap
                // minutes take the clock time from QuoteComm and repeat the previous price and
                // average.
                list = new TrendList(index + 1);
                Array.Copy(DataList.Times, list.Times, DataList.ItemCount);
                Array.Copy(DataList.Prices, list.Prices, DataList.ItemCount);
                Array.Copy(DataList.AvgPrices, list.AvgPrices, DataList.ItemCount);
                Array.Copy(DataList.Vols, list.Vols, DataList.ItemCount);
                Array.Copy(DataList.Amounts, list.Amounts, DataList.ItemCount);
                for (int i = DataList.ItemCount; i <= index; i++)
                {
                    list.Times[i] = QuoteComm.Instance().ClockOf(CurrSecurity.CodeType, i);
                    list.Prices[i] = list.Prices[i - 1];
                    list.AvgPrices[i] = list.AvgPrices[i - 1];
                }
            }

            // Sums the volume and the volume times price of the minutes before this one.
            double volumeBefore = 0, amountBefore = 0;
            for (int i = 0; i < index; i++)
            {
                volumeBefore += list.Vols[i];
                amountBefore += list.Vols[i] * list.Prices[i];
            }
            list.Prices[index] = tick.NewPrice;
            // The tick's volume is cumulative for the day: 1500 total with 1200 before gives 300
            // for this minute. The result is clamped at 0 if the total falls short.
            list.Vols[index] = Math.Max(0, tick.TotalByHand - volumeBefore);
            // The amount multiplies by the tick's Hand value as well as by the price.
            list.Amounts[index] = list.Vols[index] * tick.Hand * tick.NewPrice;
            // 均价为按量加权的价格, 与分时应答的算法相同
            var volume = volumeBefore + list.Vols[index];
            // With 100 before at an amount of 1000 and 50 now at 10.6, the average is
            // (1000+530)/150 = 10.2.
            list.AvgPrices[index] = volume > 0 ? (amountBefore + list.Vols[index] * tick.NewPrice) / volume : tick.NewPrice;

            // A new list needs SetList so the drawing objects point at its arrays; an in-place
            // update only needs the range checked.
            if (list != DataList)
            {
                SetList(list);
                if (follow)
                {
                    CurrentItemIndex = index;
                }
                CalcRegion();
                RaiseRegionChanged();
                InvalidateVisual();
                return;
            }
            UpdateRegion();
        }

        /// <summary>
        /// 画布有可浏览的数据
        /// </summary>
        public bool Enable()
        {
            return DataList != null && DataList.ItemCount > 0;
        }

        /// <summary>
        /// 某点在画布中的位置, 没有该点时为 (-1, -1)
        /// </summary>
        public Point GetPositon(int index)
        {
            // (-1,-1) marks an index outside the data.
            if (!Enable() || index < 0 || index >= DataList.ItemCount)
            {
                return new Point(-1, -1);
            }
            return new Point(GetPosX(index), GetPosY(DataList.Prices[index]));
        }

        /// <summary>
        /// 纵坐标对应的价格
        /// </summary>
        public double GetPriceY(Point pos)
        {
            // A zero height or a flat range returns HighestPrice, so nothing is divided by zero.
            if (TrendHeight <= 0 || HighestPrice == LowestPrice)
            {
                return HighestPrice;
            }
            // With high 11, low 9, a top of 0 and a height of 150, y = 75 gives 11 - 0.5*2 = 10.
            return HighestPrice - (pos.Y - TrendPartTop) / TrendHeight * (HighestPrice - LowestPrice);
        }

        /// <summary>
        /// 左移一点. isFirst 为 true 时(十字线尚未显示)取最新一点, 位置为整条多日分时中的坐标;
        /// 否则 x 为画布内坐标, 左边没有点时返回 false.
        /// </summary>
        public bool LeftKeyDownPosition(ref double x, ref double y, bool isFirst = true)
        {
            return MoveToIndex(ref x, ref y, isFirst, -1);
        }

        /// <summary>
        /// 右移一点, 规则同 LeftKeyDownPosition; 右边没有点时返回 false.
        /// </summary>
        public bool RightKeyDownPosition(ref double x, ref double y, bool isFirst = true)
        {
            return MoveToIndex(ref x, ref y, isFirst, 1);
        }

        /// <summary>
        /// 十字线移动, pos 为整条多日分时中的坐标
        /// </summary>
        public void DoMouseMove(Point pos, MouseButtonState state)
        {
            if (!Enable())
            {
                return;
            }
            // The position is in host coordinates, and MultHisLeftOffset turns it into this
            // canvas's coordinates.
            CurrentItemIndex = GetIndexFromPosX(pos.X - MultHisLeftOffset);
            if (OnPriceChanged != null)
            {
                OnPriceChanged(this, GetTrendPrice(CurrentItemIndex));
            }
            if (OnCrossMoved != null)
            {
                // Enable guarantees that SetList has added the trend entry read here.
                OnCrossMoved(_drawingObjects[DrawingObject.DrawingIdTrend], CurrentItemIndex);
            }
        }

        private bool MoveToIndex(ref double x, ref double y, bool isFirst, int step)
        {
            if (!Enable())
            {
                return false;
            }
            // The first key press starts on the latest point; later presses step from the point
            // under x.
            var index = isFirst ? DataList.ItemCount - 1 : GetIndexFromPosX(x) + step;
            if (index < 0 || index >= DataList.ItemCount)
            {
                return false;
            }
            var pos = GetPositon(index);
            // The first press returns a host coordinate and later presses return a canvas
            // coordinate, matching what the caller passed in.
            x = isFirst ? pos.X + MultHisLeftOffset : pos.X;
            y = pos.Y;
            CurrentItemIndex = index;
            return true;
        }

        private TrendPrice GetTrendPrice(int index)
        {
            return new TrendPrice
            {
                Time = DataList.Times[index],
                Price = DataList.Prices[index],
                Last = GetLast(),
                Average = DataList.AvgPrices[index],
                Volume = DataList.Vols[index],
                Amount = DataList.Amounts[index]
            };
        }

        private double GetLast()
        {
            if (PrevClose > 0)
            {
                return PrevClose;
            }
            return CurrSecurity == null ? 0 : CurrSecurity.PrevClose;
        }

        private int GetIndexFromPosX(double x)
        {
            // With a slot width of 2, x = 7 gives index 3, and GetPosX(3) gives 7 again; the
            // result is clamped to the data's range.
            var index = (int)(x / ItemWidth);
            return Math.Max(0, Math.Min(index, DataList.ItemCount - 1));
        }

        /// <summary>
        /// 点的中心; 按位置取下标时 (int)(x / ItemWidth) 还原为同一点
        /// </summary>
        private double GetPosX(int index)
        {
            return (index + 0.5) * ItemWidth;
        }

        /// <summary>
        /// 1 像素的线落在像素中心
        /// </summary>
        private static double Snap(double value)
        {
            // A value of 10.7 becomes 10.5, so a 1 px line covers exactly one pixel instead of
            // blurring across two.
            return (int)value + 0.5;
        }

        private double GetPosY(double price)
        {
            if (HighestPrice == LowestPrice)
            {
                // When the range is flat, every price is drawn on the middle line.
                return TrendPartTop + TrendHeight / 2;
            }
            // With high 11, low 9 and a height of 150, a price of 10 is drawn at y = 75.
            return TrendPartTop + (HighestPrice - price) / (HighestPrice - LowestPrice) * TrendHeight;
        }

        private void AddDrawingObj(string id, double[] values, ColorArgs color, DrawingObjectType type, int part)
        {
            _drawingObjects[id] = new DrawingObject
            {
                Id = id,
                Vals = values,
                Color = DrawingColors.GetColor(color),
                Thickness = color.Thickness,
                Type = type,
                Part = part
            };
        }

        /// <summary>
        /// 计算坐标范围. 单日以昨收为中线上下对称, 无数据时上下各 4 个价位; 多日分时取宿主给的
        /// 上下限, 当日画布再并入自己的数据.
        /// </summary>
        private void CalcRegion()
        {
            var hasData = Enable();
            // Passed on to the list's high and low search.
            var isIndex = CurrSecurity != null && CurrSecurity.IsIndex();
            double high = 0, low = 0;
            if (hasData)
            {
                high = DataList.GetHighestPrice(0, DataList.ItemCount - 1, isIndex);
                low = DataList.GetLowestPrice(0, DataList.ItemCount - 1, isIndex);
                HighestVolume = DataList.Vols.Max();
            }
            else
            {
                HighestVolume = 0;
            }

            // A past day's canvas always uses the host's limits, and so does today's canvas before
            // it has data.
            if (IsMultHisTrend || (HasMultHisTrend && !hasData))
            {
                high = MultHisHighestRegionPrice;
                low = MultHisLowestRegionPrice;
            }
            else if (HasMultHisTrend)
            {
                // Today's canvas with data widens the host's limits to include its own prices.
                high = Math.Max(high, MultHisHighestRegionPrice);
                low = Math.Min(low, MultHisLowestRegionPrice);
            }
            else
            {
                // Falls back to the first price when no previous close is known.
                var prev = GetLast();
                if (prev <= 0 && hasData)
                {
                    prev = DataList.Prices[0];
                }
                // Keeps the previous close on the centre line: previous 10, high 10.3 and low 9.8
                // give a range of 0.3, so the axis runs from 9.7 to 10.3.
                var range = hasData ? Math.Max(Math.Abs(high - prev), Math.Abs(low - prev)) : 0;
                if (range <= 0)
                {
                    // With no movement the axis spans 4 price steps each way; a step of 0.01 gives
                    // ±0.04.
                    range = 4 * (CurrSecurity == null ? 0.01 : CurrSecurity.PriceChangeUnit);
                }
                high = prev + range;
                low = prev - range;
            }
            HighestPrice = high;
            LowestPrice = low;
        }

        /// <summary>
        /// 重算坐标范围, 有变化时通知宿主
        /// </summary>
        private void UpdateRegion()
        {
            var highest = HighestPrice;
            var lowest = LowestPrice;
            var highestVolume = HighestVolume;
            CalcRegion();
            // Hosts are told only when the price range or the maximum volume actually changed; the
            // canvas is redrawn either way.
            if (highest != HighestPrice || lowest != LowestPrice || highestVolume != HighestVolume)
            {
                RaiseRegionChanged();
            }
            InvalidateVisual();
        }

        private void CalcLayout()
        {
            // The time strip is taken off first and the result is clamped at 0 for very small
            // sizes.
            var height = Math.Max(0, ActualHeight - TimeHeight);
            TrendPartTop = 0;
            TrendHeight = height * TrendPart / TotalPart;
            VolumePartTop = TrendPartTop + TrendHeight;
            VolumeHeight = height * VolumePart / TotalPart;
        }

        private void RaiseRegionChanged()
        {
            if (OnRegionChanged != null)
            {
                OnRegionChanged();
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // After a resize, hosts are told so they can move the labels that depend on
            // TrendHeight and TrendPartTop.
            CalcLayout();
            RaiseRegionChanged();
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The layout is recomputed on every render so it matches the current size.
            CalcLayout();
            // The theme brush is used when present, otherwise the built-in background colour.
            var background = (TryFindResource("QuoteBackgroundBrush") as Brush) ?? DrawingColors.GetBrush(DrawingColors.QuoteBackground);
            dc.DrawRectangle(background, null, new Rect(0, 0, ActualWidth, ActualHeight));
            DrawGrid(dc);
            if (Enable())
            {
                foreach (var obj in _drawingObjects.Values)
                {
                    if (obj.Type == DrawingObjectType.VLines)
                    {
                        DrawVolume(dc, obj);
                    }
                    else
                    {
                        DrawLine(dc, obj);
                    }
                }
            }
            DrawTimes(dc);
        }

        private void DrawGrid(DrawingContext dc)
        {
            var brush = CoreResource.FindRsource("QuoteCanvasLineBrush") as Brush;
            var pen = brush != null ? new Pen(brush, 1) : DrawingColors.GetPen(81, 81, 81, 1);
            var boldPen = brush != null ? new Pen(brush, 1) : DrawingColors.GetPen(DrawingColors.QuoteBorder);
            // Only the thin pen is dotted, 1 on and 4 off; boldPen stays solid.
            pen.DashStyle = new DashStyle(new List<double> { 1, 4 }, 0);

            // 价格部分的上下边和中线(昨收)用实线
            for (int i = 0; i <= PriceBands; i++)
            {
                var y = Snap(TrendPartTop + TrendHeight / PriceBands * i);
                dc.DrawLine(i % (PriceBands / 2) == 0 ? boldPen : pen, new Point(0, y), new Point(ActualWidth, y));
            }
            // Starts at 1 because the top of the volume area is the price area's bottom line,
            // which is already drawn.
            for (int i = 1; i <= VolumeBands; i++)
            {
                var y = Snap(VolumePartTop + VolumeHeight / VolumeBands * i);
                dc.DrawLine(i == VolumeBands ? boldPen : pen, new Point(0, y), new Point(ActualWidth, y));
            }

            // 左边线兼作多日分时的日界线, 午间收盘处用实线
            var bottom = VolumePartTop + VolumeHeight;
            dc.DrawLine(boldPen, new Point(0.5, 0), new Point(0.5, bottom));
            // Draws lines at minutes 30, 60 and so on up to 210; minute 120 (the midday close) is
            // solid.
            for (int i = TimeBand; i < DayItemCount - 1; i += TimeBand)
            {
                var x = Snap(GetPosX(i));
                dc.DrawLine(i == DayItemCount / 2 ? boldPen : pen, new Point(x, 0), new Point(x, bottom));
            }
        }

        private void DrawLine(DrawingContext dc, DrawingObject obj)
        {
            var pen = DrawingColors.GetPen(obj.Color.R, obj.Color.G, obj.Color.B, obj.Thickness);
            var figure = new PathFigure();
            var started = false;
            for (int i = 0; i < DataList.ItemCount; i++)
            {
                // 指数的领先指标或缺少均价时为 0, 不画
                if (obj.Vals[i] <= 0)
                {
                    continue;
                }
                var point = new Point(Snap(GetPosX(i)), Snap(GetPosY(obj.Vals[i])));
                if (!started)
                {
                    figure.StartPoint = point;
                    started = true;
                }
                else
                {
                    figure.Segments.Add(new LineSegment(point, true));
                }
            }
            // If every value is 0 the figure is empty and nothing visible is drawn.
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            dc.DrawGeometry(null, pen, geometry);
        }

        private void DrawVolume(DrawingContext dc, DrawingObject obj)
        {
            // Without any volume there is no scale, and dividing by HighestVolume would fail.
            if (HighestVolume <= 0)
            {
                return;
            }
            var upPen = DrawingColors.GetPen(DrawingColors.QuoteCandleUp);
            var downPen = DrawingColors.GetPen(DrawingColors.QuoteCandleDown);
            var bottom = VolumePartTop + VolumeHeight;
            for (int i = 0; i < DataList.ItemCount; i++)
            {
                // 价格比前一分钟(第一分钟比昨收)低的用跌色, 否则用涨色
                var before = i == 0 ? GetLast() : DataList.Prices[i - 1];
                var x = Snap(GetPosX(i));
                // A bar of half the maximum volume reaches half of the volume area's height.
                var y = bottom - obj.Vals[i] / HighestVolume * VolumeHeight;
                dc.DrawLine(DataList.Prices[i] < before ? downPen : upPen, new Point(x, bottom), new Point(x, y));
            }
        }

        private void DrawTimes(DrawingContext dc)
        {
            var brush = (CoreResource.FindRsource("QuoteFieldBrush") as Brush) ?? DrawingColors.GetBrush(DrawingColors.QuoteField);
            var top = ActualHeight - TimeHeight;
            // A canvas for a past day shows only its date, centred, without the first five
            // characters of the formatted date.
            if (MultHisDate != 0)
            {
                DrawText(dc, CommonUtil.FormatDate(MultHisDate).Substring(5), ActualWidth / 2, top, brush);
                return;
            }
            // 窄画布(多日分时中的当日)只标开收盘时间
            var step = ActualWidth < 300 ? TimeLabels.Length - 1 : 1;
            for (int i = 0; i < TimeLabels.Length; i += step)
            {
                DrawText(dc, TimeLabels[i], GetPosX(TimeLabelIndexes[i]), top, brush);
            }
        }

        /// <summary>
        /// 以 x 为中心画文字, 超出画布的向内收
        /// </summary>
        private void DrawText(DrawingContext dc, string text, double x, double y, Brush brush)
        {
            var ft = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, _typeface,
                                       FontSize, brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            // A label centred at x = 5 with a width of 30 would start at -10, so it is pushed to
            // 0; the same clamp stops it from passing the right edge.
            var left = Math.Max(0, Math.Min(x - ft.Width / 2, ActualWidth - ft.Width));
            dc.DrawText(ft, new Point(left, y + 1));
        }
    }
}
