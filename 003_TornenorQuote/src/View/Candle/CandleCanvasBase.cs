/*
 * Renders a scrollable, zoomable price chart on a WPF canvas where every item takes one horizontal
 * slot of ItemWidth + ItemSpace pixels. ChartOffset is the scroll position in pixels from the
 * first item. InitDrawRegion turns it into the visible window (DrawItemStartIndex, DrawItemCount),
 * and the Calc methods then fill Highest/Lowest over that window from DataList and every keyed
 * DrawingObject. The draw and coordinate methods map prices onto ChartHeight using those two
 * fields, so the region and the range must be current before drawing or converting. Mouse events
 * are turned into a date and a clamped price and sent to the DrawingToolEngine singleton, but only
 * when that engine has a host registered for DrawingToolHostType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Util;
using Tornenor.Base.Core;
using Tornenor.Quote.Core;
using Tornenor.Quote.View.DrawingTool;

namespace Tornenor.Quote.View.Candle
{
    public class CandleCanvasBase: Canvas
    {
        #region Fields ----------------------------------------------------------
        /// <summary>
        /// Series to draw, keyed by id. AddDrawingObj replaces an existing id rather than
        /// duplicating it, and every entry both widens the price range and is drawn.
        /// </summary>
        protected readonly Dictionary<string, DrawingObject> DrawingObjects = new Dictionary<string, DrawingObject>();
        /// <summary>
        /// Formatted price labels, top to bottom, filled by SetCoordinateList: MaxPriceLines + 2
        /// entries, one for each grid line including the top and bottom edges.
        /// </summary>
        protected readonly List<string> CoordinateList = new List<string>();

        /// <summary>
        /// Number of interior grid lines. DrawGrid and SetCoordinateList both divide the height
        /// into MaxPriceLines + 1 equal gaps.
        /// </summary>
        public int MaxPriceLines = 5;
        /// <summary>
        /// With the defaults one slot is 16 + 4 = 20 px. The zoom methods change width by 1 and
        /// space by 0.25 together, so space stays at a quarter of the width.
        /// </summary>
        public double ItemSpace = 4;
        public double ItemWidth = 16;

        protected double ChartHeight;
        protected double ChartLeft;
        protected double ChartTop;
        public double ChartWidth;
        public int DrawItemCount;
        public int DrawItemStartIndex;
        protected double Highest;
        protected double Lowest;
        /// <summary>
        /// Largest allowed ChartOffset, recomputed by RepairChartrOffset whenever the offset is
        /// clamped.
        /// </summary>
        private double _maxChartOffset;

        /// <summary>
        /// Background rectangle covering the whole canvas, set in InitLayout and filled by
        /// DrawBackground.
        /// </summary>
        private Rect _rect;

        protected double TotalHeight;
        public int TotalItemCount;
        protected double TotalWidth;
        #endregion

        #region Properties ----------------------------------------------------------
        public Security RelatedSecurity { get; set; }
        public CandleList DataList { get; protected set; }
        protected IBarCollection BarCollection { get; set; }

        /// <summary>
        /// Horizontal scroll in pixels from the first item. RepairChartrOffset keeps it within 0
        /// and the maximum offset.
        /// </summary>
        public double ChartOffset { get; set; }

        /// <summary>
        /// Item the zoom methods keep in place on screen. It is set to the last item when data
        /// arrives.
        /// </summary>
        public int CurrentItemIndex { get; private set; }

        public bool IsSimpleCandle { get; set; }

        public Canvas LeftLayout { get; set; }

        public double LeftLayoutWidth { get; set; }

        // 画图工具绘图方式，是绘在蜡烛图还是绘在独立画布,可在此设置
        public EHostType DrawingToolHostType { get; set; }
        #endregion

        /// <summary>
        /// 初始化部分基本属性和绘图参数
        /// </summary>
        protected CandleCanvasBase()
        {
            // Mouse handlers are wired once here and forward to the drawing-tool engine.
            MouseMove += TechView_MouseMove;
            MouseDown += TechView_MouseDown;
            MouseUp += TechView_MouseUp;
            LeftLayoutWidth = 85;
            IsSimpleCandle = false;
        }

        #region general methods -------------------------------------------------
        protected virtual void InitLayout()
        {
            // The base layout gives the chart region the whole canvas with no margins. Overrides
            // can shrink ChartLeft/ChartTop/ChartWidth/ChartHeight, but DrawItemCount is still
            // derived from TotalWidth.
            TotalWidth = ActualWidth;
            TotalHeight = ActualHeight;

            _rect.Location = new Point(0, 0);
            _rect.Width = TotalWidth;
            _rect.Height = TotalHeight;

            ChartLeft = 0;
            ChartTop = 0;
            ChartHeight = TotalHeight;
            ChartWidth = TotalWidth;
        }

        /// <summary>
        /// 设置图表数据，数据请求回来后调用
        /// </summary>
        public virtual void GotPriceList(CandleList list)
        {
            // Scrolls to the last page and selects the last item. GetMaxOffset returns 0 while
            // DataList is null, so the starting offset depends on whether DataList was assigned
            // before this runs.
            TotalItemCount = list.ItemCount;
            InitChartOffset();
            CurrentItemIndex = TotalItemCount - 1;
        }

        public virtual void GotBarCollection(IBarCollection barCollection)
        {
            // Stores the collection only; nothing else in this class reads it.
            BarCollection = barCollection;
        }

        public virtual void Clear()
        {
            // Resets the data, the range and the window. Layout, zoom size and ChartOffset are
            // left unchanged.
            DrawingObjects.Clear();
            DataList = null;
            BarCollection = null;
            Highest = 0;
            Lowest = 0;
            DrawItemStartIndex = 0;
            DrawItemCount = 0;
            RelatedSecurity = null;
        }

        /// <summary>
        /// A relative call adds the delta to the current offset; an absolute call replaces it.
        /// Either result is clamped before the redraw.
        /// </summary>
        public virtual void SetChartOffset(double offset, bool isAbsolute = false)
        {
            if (!isAbsolute)
            {
                ChartOffset += offset;
            }
            else
            {
                ChartOffset = offset;
            }

            RepairChartrOffset();
            InvalidateVisual();
        }

        public virtual bool CanSetChartOffset(double offset)
        {
            // A drag counts only once it covers at least one full slot (20 px at the default
            // size); smaller moves are ignored.
            if (Math.Abs(offset) < ItemWidth+ItemSpace)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 初始化图表当前显示位置
        /// </summary>
        private void InitChartOffset()
        {
            // Starting at the maximum offset shows the newest items at the right edge.
            ChartOffset = GetMaxOffset();
            _maxChartOffset = ChartOffset;
        }

        private double GetMaxOffset()
        {
            if (DataList == null || TotalItemCount == 0)
            {
                return 0;
            }

            // Whole slots that fit across the width. For example, 400 px / 20 = 20 slots; with 100
            // items the maximum offset is (100 - 20) * 20 = 1600 px. When the items fit on one
            // page the result is clamped to 0.
            int drawCount = (int)(TotalWidth / (ItemWidth + ItemSpace));
            double maxOffset = (TotalItemCount - drawCount) * (ItemWidth + ItemSpace);
            if (maxOffset < 0)
            {
                maxOffset = 0;
            }

            return maxOffset;
        }

        protected void RepairChartrOffset()
        {
            // The maximum is recomputed because the width, item size or count may have changed. It
            // is checked before the 0 bound, so a maximum of 0 forces the offset to 0.
            _maxChartOffset = GetMaxOffset();
            if (ChartOffset > _maxChartOffset)
            {
                ChartOffset = _maxChartOffset;
            }
            if (ChartOffset < 0)
            {
                ChartOffset = 0;
            }
        }

        protected void SetCoordinateList(int decimals = 2)
        {
            // Samples prices at evenly spaced heights from top to bottom through GetPriceY, so
            // Highest/Lowest must already hold the visible range. For example, with 5 lines and a
            // 300 px height, labels are taken at 0, 50, ..., 300.
            CoordinateList.Clear();
            for (int i = 0; i < MaxPriceLines + 2; i++)
            {
                var num = (i * ActualHeight / (MaxPriceLines + 1));
                var price = GetPriceY(num);
                CoordinateList.Add(CommonUtil.FormatPrice(price, RelatedSecurity));
            }
        }

        /// <summary>
        /// 根据图表当前显示位置进行拖转，确定数据起始与结束位置，确定最后一页位置
        /// </summary>
        protected bool InitDrawRegion()
        {
            // Returns false when there is nothing consistent to draw: no data, a count that no
            // longer matches DataList, or an empty chart area.
            if (DataList == null || TotalItemCount == 0 || DataList.ItemCount != TotalItemCount || ChartWidth <= 0 || ChartHeight <= 0)
                return false;

            // Clamping first keeps the start index inside the data after a resize or zoom.
            RepairChartrOffset();

            // Both divisions truncate. At offset 1600 with 20 px slots, the start is 80 and the
            // count is 20. An offset of 1610 also starts at 80, and a count that would run past
            // the data is shortened to the remaining items.
            DrawItemCount = (int)(TotalWidth / (ItemWidth + ItemSpace));
            DrawItemStartIndex = (int)(ChartOffset / (ItemWidth + ItemSpace));
            if (DrawItemStartIndex >= TotalItemCount)
            {
                return false;
            }
            if (DrawItemStartIndex + DrawItemCount > TotalItemCount)
            {
                DrawItemCount = TotalItemCount - DrawItemStartIndex;
            }

            return true;
        }

        /// <summary>
        /// 计算当前交易日区间内最高价
        /// </summary>
        protected double CalcHighestRegionPrice()
        {
            // The range end is passed as start + count, so the visible window is treated as
            // end-exclusive.
            var key = DataList.GetHighestPrice(DrawItemStartIndex, DrawItemStartIndex + DrawItemCount);
            // Each drawing object's values over the same window are combined with the price key.
            // Concatenating the key means Max always has at least one element, even with no
            // drawing objects.
            var max = DrawingObjects.Values.Select(obj =>
                MathUtil.GetHighest(obj.Vals, DrawItemStartIndex, DrawItemStartIndex + DrawItemCount, DataList.ItemCount)).Concat(new[]{key}).Max();

            return max;
        }

        /// <summary>
        /// 计算当前交易日区间内最低价
        /// </summary>
        protected double CalcLowestRegionPrice()
        {
            // Mirrors CalcHighestRegionPrice. The key is appended so that Min never runs on an
            // empty sequence.
            var key = DataList.GetLowestPrice(DrawItemStartIndex, DrawItemStartIndex + DrawItemCount);
            var min = DrawingObjects.Values.Select(obj =>
                MathUtil.GetLowest(obj.Vals, DrawItemStartIndex, DrawItemStartIndex + DrawItemCount, DataList.ItemCount)).Concat(new[]{key}).Min();
            return min;
        }

        protected void AddDrawingObj(string id, double[] values, Color color, double thickness, DrawingObjectType type)
        {
            // Only Vals is filled here. DrawCandleLine also reads Vals1 to Vals3 and returns
            // without drawing if any of them is null.
            var obj = new DrawingObject();
            obj.Id = id;
            obj.Vals = values;
            obj.Color = color;
            obj.Thickness = thickness;
            obj.Type = type;

            if (DrawingObjects.ContainsKey(id))
            {
                DrawingObjects[id] = obj;
            }
            else
            {
                DrawingObjects.Add(id, obj);
            }
        }

        public void RemoveObjectById(IEnumerable<string> ids)
        {
            // Ids that are not present are skipped, so repeated or unknown ids are harmless.
            foreach (var id in ids)
            {
                if (DrawingObjects.ContainsKey(id))
                {
                    DrawingObjects.Remove(id);
                }
            }
        }

        /// <summary>
        /// 绘制背景
        /// </summary>
        protected void DrawBackground(DrawingContext dc)
        {
            // A theme resource named QuoteBackgroundBrush wins when one is found; otherwise the
            // fixed background colour is used.
            var brush = (TryFindResource("QuoteBackgroundBrush") as Brush) ?? DrawingColors.GetBrush(DrawingColors.QuoteBackground);
            dc.DrawRectangle(brush, null, _rect);
        }

        /// <summary>
        /// 绘制图表背景表格
        /// </summary>
        protected void DrawGrid(DrawingContext dc, double left, double top, double width, double height,
                                       double lineCount)
        {
            if (height <= 0)
            {
                return;
            }

            Pen pen, boldPen;
            // Falls back to fixed grey pens when the resource is missing. Interior lines are
            // dashed with 1 px on and 4 px off, and the last line is solid.
            var brush = CoreResource.FindRsource("QuoteCanvasLineBrush") as Brush;

            if (brush != null)
            {
                pen = GetPen(brush);
                pen.DashStyle = new DashStyle(new List<double> { 1, 4 }, 0);
                boldPen = GetPen(brush);
            }
            else
            {
                pen = GetPen(81, 81, 81, 1);
                pen.DashStyle = new DashStyle(new List<double> { 1, 4 }, 0);
                boldPen = GetPen(79, 79, 79, 1);
            }

            // For example, height 300 and 5 lines give a gap of 50, so lines are drawn at 0, 50,
            // ..., 300. The +1 tolerance keeps the bottom line when rounding leaves num slightly
            // above the height.
            double gap = height / (lineCount + 1);

            for (double num = 0; num < height + 1; num += gap)
            {
                // Snapping to an integer plus 0.5 centres a 1 px line on a pixel so it renders
                // sharp.
                double pos = (int)(top + num) + 0.5;
                // A line is bold only when the next step would pass the bottom, so only the bottom
                // line uses boldPen.
                dc.DrawLine(num + gap >= height + 1 ? boldPen : pen, new Point(0, pos), new Point(width, pos));
            }
        }

        /// <summary>
        /// 绘制k线图
        /// </summary>
        protected void DrawChart(DrawingContext dc)
        {
            // Objects are drawn in dictionary order against the shared Highest/Lowest fields, so
            // all series share one vertical scale.
            foreach (var item in DrawingObjects)
            {
                var obj = item.Value;
                DrawObj(dc, Highest, Lowest, obj);
            }
        }

        private void DrawObj(DrawingContext dc, double highest, double lowest, DrawingObject obj)
        {
            // Types without a case here are not drawn.
            switch (obj.Type)
            {
                case DrawingObjectType.Line:
                case DrawingObjectType.MaLine:
                    DrawLine(dc, highest, lowest, obj);
                    break;

                case DrawingObjectType.ZeroVLines:
                    DrawZeroVerticalLines(dc, highest, lowest, obj);
                    break;

                case DrawingObjectType.CandleLine:
                    DrawCandleLine(dc, highest, lowest, obj);
                    break;

                case DrawingObjectType.VLines:
                    DrawVerticalRectangle(dc, highest, lowest, obj);
                    break;
            }
        }

        private void DrawLine(DrawingContext dc, double highest, double lowest, DrawingObject obj)
        {
            var pen = GetPen(obj.Color.R, obj.Color.G, obj.Color.B, obj.Thickness);

            var pathFigure = new PathFigure();
            var pathGeo = new PathGeometry();
            pathGeo.Figures.Add(pathFigure);

            // Values before the first non-NaN entry are skipped, so a moving average starts where
            // it has data. If every value is NaN, the index falls back to 0.
            var ind = Array.FindIndex(obj.Vals, d => !Double.IsNaN(d));
            if (ind == -1) ind = 0;

            for (int i = 0; i < DrawItemCount; i++)
            {
                var ind1 = DrawItemStartIndex + i;
                if (ind1 < ind || ind1 >= obj.Vals.Length || ind1<0) continue;
                // x is the centre of the slot. For y, with highest 110, lowest 90, height 200 and
                // value 100, the result is (110 - 100) / 20 * 200 = 100 px below the top. A flat
                // range puts the point on the top edge.
                var x = ItemWidth / 2 + i * (ItemWidth + ItemSpace) + 0.5f + ChartLeft;
                var y = highest != lowest ? (highest - obj.Vals[ind1]) / (highest - lowest) * ChartHeight + 0.5f + ChartTop : (0.5f + ChartTop);

                // The figure starts either at the first valid value or at the first visible item
                // when the series began off screen. Every later point becomes a line segment.
                if (ind1 == ind)
                {
                    pathFigure.StartPoint = new Point(x, y);
                }
                else if (i == 0 && ind1 > ind)
                {
                    pathFigure.StartPoint = new Point(x, y);
                }
                else
                {
                    pathFigure.Segments.Add(new LineSegment(new Point(x, y), true));
                }
            }

            // The transparent fill means only the stroke of the open path is visible.
            dc.DrawGeometry(Brushes.Transparent, pen, pathGeo);
        }

        private void DrawZeroVerticalLines(DrawingContext dc, double highest, double lowest, DrawingObject obj)
        {
            if (obj.Type!= DrawingObjectType.ZeroVLines)
            {
                return;
            }
            var redPen = DrawingColors.GetPen(DrawingColors.QuoteCandleUp);
            var greenPen = DrawingColors.GetPen(DrawingColors.QuoteCandleDown);

            // Bars grow from the vertical centre, and the scale is symmetric around zero with
            // highest as the magnitude. For example, with height 200, highest 10 and a value of 5:
            // y = 200 - 0.75 * 200 = 50, so the bar rises 50 px above the centre at 100. Values of
            // 0 or above use the up colour.
            for (var i = 0; i < DrawItemCount; i++)
            {
                var ind = DrawItemStartIndex + i;
                if (ind > obj.Vals.Length - 1) continue;

                var x = ItemWidth / 2 + i * (ItemWidth + ItemSpace) + 0.5f;
                double y = 0.5f + ChartTop + ChartHeight / 2;
                // When highest is not positive, y stays at the centre and each bar has zero
                // length.
                if (highest > 0)
                {
                    y = ChartHeight - (int)((obj.Vals[ind] + highest) / (2 * highest) * ChartHeight) + 0.5f + ChartTop;
                }
                dc.DrawLine((obj.Vals[ind] >= 0 ? redPen : greenPen), new Point(x, (ChartTop + ChartHeight / 2) + 0.5f), new Point(x, y));
            }
        }

        private void DrawVerticalRectangle(DrawingContext dc, double highest, double lowest, DrawingObject obj)
        {
            if (obj.Type != DrawingObjectType.VLines)
            {
                return;
            }
            var vals = obj.Vals;
            // Bars rise from the bottom in proportion to vals / highest; a value equal to highest
            // fills the full height. vals and DataList are read at the same index, so they must
            // cover every visible item.
            for (var i = 0; i < DrawItemCount; i++)
            {
                var index = DrawItemStartIndex + i;
                var x = (int)(i * (ItemWidth + ItemSpace)) + 0.5f + ChartLeft;
                double y = (1 - vals[index] / highest) * ChartHeight + 0.5f + ChartTop;
                Brush brush;
                Pen pen;

                // Falling items (open above close) are filled with the down colour; the others are
                // hollow outlines in the up colour.
                if (DataList.Opens[index] > DataList.Closes[index])
                {
                    brush = DrawingColors.GetBrush(DrawingColors.QuoteCandleDown);
                    pen = DrawingColors.GetPen(DrawingColors.QuoteCandleDown);
                }
                else
                {
                    brush = null;
                    pen = DrawingColors.GetPen(DrawingColors.QuoteCandleUp);
                }

                var height = ChartTop + ChartHeight - y;
                // A negative value would place y below the bottom, so its height is clamped to 0.
                if (height < 0)
                {
                    height = 0;
                }
                dc.DrawRectangle(brush, pen, new Rect(x, y, ItemWidth, height));
            }
        }

        private void DrawCandleLine(DrawingContext dc, double highest, double lowest, DrawingObject obj)
        {
            var opens = obj.Vals;
            var closes = obj.Vals1;
            var highs = obj.Vals2;
            var lows = obj.Vals3;

            // All four series must be present, non-empty and equal in length, or nothing is drawn.
            if (opens == null || closes == null || highs == null || lows == null ||
                opens.Length == 0 || opens.Length != closes.Length ||
                closes.Length != highs.Length || highs.Length != lows.Length)
                return;

            for (int count = 0; count < DrawItemCount; count++)
            {
                int i = DrawItemStartIndex + count;
                double x = (int)(count * (ItemWidth + ItemSpace)) + 0.5f + ChartLeft;
                // Each price becomes a whole-pixel y plus 0.5. A higher price gives a smaller y,
                // and a flat range puts every price on the top edge.
                double high = highest != lowest ? (int)((highest - highs[i]) / (highest - lowest) * ChartHeight) + 0.5f + ChartTop : 0.5f + ChartTop;
                double low = highest != lowest ? (int)((highest - lows[i]) / (highest - lowest) * ChartHeight) + 0.5f + ChartTop : 0.5f + ChartTop;
                double open = highest != lowest ? (int)((highest - opens[i]) / (highest - lowest) * ChartHeight) + 0.5f + ChartTop : 0.5f + ChartTop;
                double close = highest != lowest ? (int)((highest - closes[i]) / (highest - lowest) * ChartHeight) + 0.5f + ChartTop : 0.5f + ChartTop;

                // min and max are pixel positions: after the swap, max is the body top (smaller y)
                // and min is the body bottom. For a rising item the open lies lower on screen, so
                // it is min.
                double min = open;
                double max = close;

                Brush brush;
                Pen pen;

                if (opens[i] > closes[i])
                {
                    max = open;
                    min = close;
                    brush = DrawingColors.GetBrush(DrawingColors.QuoteCandleDown);
                    pen = DrawingColors.GetPen(DrawingColors.QuoteCandleDown);
                }
                else
                {
                    brush = null;
                    pen = DrawingColors.GetPen(DrawingColors.QuoteCandleUp);
                }
                // This holds for both directions, so each item draws its upper wick, its body and
                // its lower wick. When open equals close the body has zero height and appears as a
                // line.
                if (min >= max)
                {
                    dc.DrawLine(pen, new Point(x + ItemWidth / 2, high), new Point(x + ItemWidth / 2, max));

                    double height = min - max;
                    dc.DrawRectangle(brush, pen, new Rect(x, max, ItemWidth, height));

                    dc.DrawLine(pen, new Point(x + ItemWidth / 2, min), new Point(x + ItemWidth / 2, low));
                }
            }
        }
        #endregion

        #region user opera -----------------------------------------------------------
        public void SetCurIndex(int index)
        {
            // Scrolls just far enough to show the index. For example, with the window at 80 and 20
            // items, index 105 moves the start to 86 and the offset to 1720. Indexes outside the
            // data do not scroll but are still stored as current.
            if (index < DrawItemStartIndex)
            {
                if (index >= 0)
                {
                    DrawItemStartIndex = index;
                    // The offset is kept in step with the new start, and the range is recomputed
                    // for the new window before the redraw.
                    ChartOffset = DrawItemStartIndex * (ItemWidth + ItemSpace);
                    Highest = CalcHighestRegionPrice();
                    Lowest = CalcLowestRegionPrice();
                    InvalidateVisual();
                }
            }
            else if (index >= DrawItemStartIndex + DrawItemCount)
            {
                if (index < TotalItemCount)
                {
                    DrawItemStartIndex = index - DrawItemCount + 1;
                    ChartOffset = DrawItemStartIndex * (ItemWidth + ItemSpace);
                    Highest = CalcHighestRegionPrice();
                    Lowest = CalcLowestRegionPrice();
                    InvalidateVisual();
                }
            }
            SetCurrentItemIndex(index);
        }

        public void ReCalcHighAndLow()
        {
            Highest = CalcHighestRegionPrice();
            Lowest = CalcLowestRegionPrice();
        }

        public void SetCurrentItemIndex(int index)
        {
            CurrentItemIndex = index;
        }

        /// <summary>
        /// 根据Index获取position
        /// </summary>
        public Point GetPositonFromIndex(int index)
        {
            // (-1, -1) marks no data or an out-of-range index; ZoomIn and ZoomOut check for it. X
            // is the slot centre relative to the visible start, so items off screen get an X
            // outside the chart.
            if (DataList == null || DataList.ItemCount == 0 || index < 0 || index >= DataList.ItemCount)
            {
                return new Point(-1, -1);
            }
            var ind = index - DrawItemStartIndex;
            var point = new Point
            {
                X = (int)(ind * (ItemWidth + ItemSpace)) + 0.5f + ChartLeft + ItemWidth / 2,
                Y = Highest != Lowest ? (int)((Highest - DataList.Closes[index]) / (Highest - Lowest) * ChartHeight) + 0.5f + ChartTop : 0.5f + ChartTop
            };
            return point;
        }

        public double GetPriceY(double y)
        {
            // The inverse of the draw mapping. For example, with highest 110, lowest 90, height
            // 200 and y = 100 px below the top, the price is 110 - 0.5 * 20 = 100. A flat range
            // returns Highest.
            var price = Highest != Lowest ? Highest - (y - ChartTop) / ChartHeight * (Highest - Lowest) : Highest;
            return price;
        }

        public int GetIndexFromPosX(double x)
        {
            if (DataList == null || DataList.ItemCount == 0)
            {
                return 0;
            }

            // A position past the last item resolves to the last visible item. An index 0 result
            // also stands for no data or out of range, so it cannot be told apart from the first
            // item.
            var index = DrawItemStartIndex + (int)(x / (ItemWidth + ItemSpace));
            if (index >= TotalItemCount)
                index = DrawItemStartIndex + DrawItemCount - 1;

            if (index < 0 || index >= DataList.Dates.Length)
                return 0;

            return index;
        }

        public void ZoomIn()
        {
            // This direction narrows the slots. The guard stops it at width 1, with space at 0.25
            // after 15 steps from the defaults.
            if (ItemWidth <= 1)
            {
                return;
            }
            if (DataList == null || DataList.ItemCount == 0)
            {
                return;
            }

            // The position of the current item is taken before resizing so that the same item can
            // be kept near the same x afterwards.
            var point = GetPositonFromIndex(CurrentItemIndex);
            ItemWidth--;
            ItemSpace -= 0.25;
            if (point.X != -1 && point.Y != -1)
            {
                // Counts the new slots that fit left and right of that x. For example, at x 208.5
                // with 18.75 px slots, left is 11 and right is 10. With current item 90 and 100
                // items, 90 + 10 reaches the end, so the view snaps to the maximum offset.
                var left = (int)(point.X / (ItemWidth + ItemSpace));//左边索引
                var right = (int)((TotalWidth - point.X) / (ItemWidth + ItemSpace));//右边索引
                if ((CurrentItemIndex - left) <= 0)
                {
                   ChartOffset = 0;
                }
                else if ((CurrentItemIndex + right) >= TotalItemCount)
                {
                    ChartOffset = GetMaxOffset();
                }
                else
                {
                   ChartOffset = (CurrentItemIndex - left) * (ItemWidth + ItemSpace);
                }
            }
            // InitDrawRegion clamps the new offset and rebuilds the visible window before the
            // redraw.
            InitDrawRegion();
            InvalidateVisual();
        }

        public void ZoomOut()
        {
            // This direction widens the slots, up to a width of 20 (4 steps from the default).
            if (ItemWidth >= 20)
            {
                return;
            }
            if (DataList == null || DataList.ItemCount == 0)
            {
                return;
            }

            var point = GetPositonFromIndex(CurrentItemIndex);
            ItemWidth++;
            ItemSpace += 0.25;
            if (point.X != -1 && point.Y != -1)
            {
                var left = (int)(point.X / (ItemWidth + ItemSpace));//左边索引
                // right is the number of slots in the whole width. Capping left at right - 1 keeps
                // the current item inside the window; any negative offset is clamped later by
                // InitDrawRegion.
                var right = (int)(TotalWidth / (ItemWidth + ItemSpace));//右边索引
                if (left >= right)
                {left = right - 1; }
                ChartOffset = (CurrentItemIndex - left) * (ItemWidth + ItemSpace);
            }

            InitDrawRegion();
            InvalidateVisual();
        }

        protected Pen GetPen(byte r, byte g, byte b, double thickness, byte a = 255)
        {
            // A new pen and brush are created on each call.
            var pen = new Pen
            {
                Brush = new SolidColorBrush(Color.FromArgb(a, r, g, b)),
                Thickness = thickness
            };
            return pen;
        }

        protected Pen GetPen(Brush brush, double thickness = 1)
        {
            var pen = new Pen
            {
                Brush = brush,
                Thickness = thickness
            };
            return pen;
        }
        #endregion

        #region drawingtool
        /// <summary>
        /// 画图工具
        /// </summary>
        public long GetDateFromPos(double curX)
        {
            if (DataList == null || DataList.ItemCount == 0)
            {
                return 0;
            }

            // Same index resolution as GetIndexFromPosX, but returns the item's date. 0 means no
            // data or no item.
            var index = DrawItemStartIndex + (int)(curX / (ItemWidth + ItemSpace));
            if (index >= TotalItemCount)
                index = DrawItemStartIndex + DrawItemCount - 1;

            if (index < 0 || index >= DataList.Dates.Length)
                return 0;

            return DataList.Dates[index];
        }

        /// <summary>
        /// 根据Date获取position
        /// </summary>
        public double GetPosXFromDate(long date)
        {
            if (DataList == null)
            {
                return 0;
            }
            int index = 0;
            // Linear search for an exact date. A date that is not found leaves index at 0 and maps
            // to the first item's slot.
            for (int i = 0; i < DataList.ItemCount; i++)
            {
                if (date == DataList.Dates[i])
                {
                    index = i;
                    break;
                }
            }

            // Gives the slot centre relative to the visible start, the same X formula as
            // GetPositonFromIndex.
            var x = (int)((index - DrawItemStartIndex) * (ItemWidth + ItemSpace)) + 0.5f + ChartLeft + ItemWidth / 2;
            return x;
        }

        public double GetPosYFromPrice(double price)
        {
            // Unlike the draw methods, this neither rounds nor adds 0.5.
            var y = (Highest - price) / (Highest - Lowest) * ChartHeight + ChartTop;
            return y;
        }

        public List<Point> GetPointArryFromRange(long startTime, long endTime)
        {
            if (DataList == null || DataList.ItemCount == 0)
            {
                return null;
            }

            // The two dates are ordered first, so the range works either way round. Each x is then
            // turned back into an index.
            var point1X = GetPosXFromDate(Math.Min(startTime, endTime));
            var point2X = GetPosXFromDate(Math.Max(startTime, endTime));
            var ptArr = new List<Point>();
            var numstart = DrawItemStartIndex + (int)(point1X / (ItemWidth + ItemSpace));
            var numend = DrawItemStartIndex + (int)(point2X / (ItemWidth + ItemSpace));

            // Returns one point per item, start and end included, at its close price.
            for (int i = numstart; i <= numend; i++)
            {
                var point = new Point(GetPosXFromDate(DataList.Dates[i]), GetPosYFromPrice(DataList.Closes[i]));
                ptArr.Add(point);
            }
            return ptArr;
        }

        public void GetHighLowromRange(long startTime, long endTime, ref long highTime, ref double highPrice, ref long lowTime, ref double lowPrice)
        {
            if (DataList.ItemCount == 0)
            {
                return;
            }

            // DataList must already be set; only an empty list is checked for.
            var point1X = GetPosXFromDate(Math.Min(startTime, endTime));
            var point2X = GetPosXFromDate(Math.Max(startTime, endTime));
            var numstart = DrawItemStartIndex + (int)(point1X / (ItemWidth + ItemSpace));
            var numend = DrawItemStartIndex + (int)(point2X / (ItemWidth + ItemSpace));

            // numend + 1 makes the end-exclusive range lookup include the last item.
            highPrice = DataList.GetHighestPrice(numstart, numend + 1);
            for (int i = numstart; i <= numend; i++)
            {
                // On ties the earliest item wins. When no item matches, the ref output keeps the
                // caller's value.
                if (DataList.Highs[i] == highPrice)
                {
                    highTime = DataList.Dates[i];
                    break;
                }
            }

            lowPrice = DataList.GetLowestPrice(numstart, numend + 1);
            for (int i = numstart; i <= numend; i++)
            {
                if (DataList.Lows[i] == lowPrice)
                {
                    lowTime = DataList.Dates[i];
                    break;
                }
            }
        }

        public int GetIndexFromTime(long time)
        {
            // Converts date to x and back to an index. An unknown date resolves through the first
            // item, as in GetPosXFromDate.
            var x = GetPosXFromDate(time);
            var index = DrawItemStartIndex + (int)(x / (ItemWidth + ItemSpace));
            return index;
        }

        public double GetPosYFromNum(Point pos)
        {

            double price = 0;
            // Returns the price at the point's y, clamped to the visible range, so the drawing
            // tools never get a price outside the chart.
            price = Math.Max(GetPriceY(pos.Y), Lowest);
            price = Math.Min(price, Highest);
            return price;
        }
        #endregion

        #region event ---------------------------------------------
        private void TechView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The event is ignored unless a drawing-tool host is registered for this canvas's host
            // type.
            if (!DrawingToolEngine.GetInstance().HostObjectList.ContainsKey(DrawingToolHostType))
            {
                return;
            }
            var point = e.GetPosition(this);
            double price = 0;
            price = Math.Max(GetPriceY(point.Y), Lowest);
            price = Math.Min(price, Highest);
            // The engine is told which host is active before the press is forwarded, so the press
            // applies to this canvas.
            DrawingToolEngine.GetInstance().CurHostType = DrawingToolHostType;
            DrawingToolEngine.GetInstance().MouseDown(point, GetDateFromPos(point.X), price);

            // While a tool is active, the canvas redraws and marks the event handled so it stops
            // routing further.
            if (DrawingToolEngine.GetInstance().StateType != EStateType.ENoWork)
            {
                InvalidateVisual();
                e.Handled = true;
            }
        }

        private void TechView_MouseMove(object sender, MouseEventArgs e)
        {
            if (!DrawingToolEngine.GetInstance().HostObjectList.ContainsKey(DrawingToolHostType))
            {
                return;
            }

            var point = e.GetPosition(this);
            double price;
            // While drawing, each move is forwarded, redrawn and handled. Otherwise the position
            // is still forwarded, but there is no redraw and the event is left to other handlers.
            if (DrawingToolEngine.GetInstance().StateType == EStateType.EDrawing)
            {
                price = GetPosYFromNum(point);

                DrawingToolEngine.GetInstance().MouseMove(point, GetDateFromPos(point.X), price);
                InvalidateVisual();
                e.Handled = true;
            }
            else
            {
                price = 0;
                price = Math.Max(GetPriceY(point.Y), Lowest);
                price = Math.Min(price, Highest);
                DrawingToolEngine.GetInstance().MouseMove(point, GetDateFromPos(point.X), price);
            }
        }

        private void TechView_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!DrawingToolEngine.GetInstance().HostObjectList.ContainsKey(DrawingToolHostType))
            {
                return;
            }
            var point = e.GetPosition(this);
            // A release is forwarded only while drawing, and it triggers a redraw.
            if (DrawingToolEngine.GetInstance().StateType == EStateType.EDrawing)
            {
                double price;
                price = GetPosYFromNum(point);
                DrawingToolEngine.GetInstance().MouseUp(point, GetDateFromPos(point.X), price);
                InvalidateVisual();
            }
        }
        #endregion
    }
}
