/*
 * Renders a scrollable, zoomable price chart on a WPF Canvas. Bars from an IBarCollection are laid
 * out as a window of fixed-width slots whose first slot comes from a pixel offset, and named
 * drawing objects (lines, moving averages, candles, volume-style bars, zero-axis bars) are painted
 * over a background and a dashed grid. Data enters through GotBarCollection or GotPriceList, which
 * record the bar count and scroll to the newest bars; OnRender then lays out the area, derives the
 * visible index range, computes the price range and draws. Scrolling and zooming change
 * ChartOffset or the slot size, clamp the offset and request a repaint. Shared helpers convert
 * between screen x, bar index, bar date and price, and the mouse handlers use them to feed the
 * DrawingToolEngine singleton.
 */
#region
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Quote.Core;
using Tornenor.Quote.View.DrawingTool;

#endregion

namespace Tornenor.Quote.View.Candle
{
    /// <summary>
    /// Every slot is ItemWidth + ItemSpace pixels wide, so all conversions between x, index and
    /// offset divide or multiply by that sum; with the defaults 16 + 4 one bar takes 20 px.
    /// </summary>
    public class IndicatorCanvasBase : Canvas
    {
        #region 构造

        /// <summary>
        /// Mouse handlers are attached here, so every derived canvas forwards drawing-tool input
        /// without registering anything itself.
        /// </summary>
        protected IndicatorCanvasBase()
        {
            MouseMove += TechView_MouseMove;
            MouseDown += TechView_MouseDown;
            MouseUp += TechView_MouseUp;
            LeftLayoutWidth = 85;
            IsSimpleCandle = false;
        }

        #endregion

        #region 属性

        public Security RelatedSecurity { protected get; set; } //关联的标的
        protected IBarCollection BarCollection { get; set; } //k线数据
        /// <summary>
        /// Pixel distance from bar 0 to the left edge of the visible window; dividing it by the
        /// slot size gives DrawItemStartIndex, e.g. 1200 / 20 = bar 60.
        /// </summary>
        public double ChartOffset { get; set; } //偏移量
        /// <summary>
        /// Keyed by id, so adding an object with an existing id replaces it, and every entry is
        /// painted by DrawChart on each render.
        /// </summary>
        protected readonly Dictionary<string, DrawingObject> DrawingObjects = new Dictionary<string, DrawingObject>();//画布图形
        public Canvas LeftLayout { protected get; set; }//左侧布局
        public double LeftLayoutWidth { get; set; } //左侧布局宽度
        public double ItemSpace = 4;//蜡烛间距
        public double ItemWidth = 16;//蜡烛宽度
        public int MaxPriceLines = 5; //网格线数量
        protected readonly List<string> CoordinateList = new List<string>(); //左侧布局纵坐标标记
        /// <summary>
        /// Only when DrawingToolEngine lists this host type do the mouse handlers forward input to
        /// it.
        /// </summary>
        protected EHostType DrawingToolHostType { get; set; } //画线布局的标记类型
        /// <summary>
        /// Anchor bar for zooming: ZoomIn and ZoomOut try to keep this bar near its current screen
        /// x.
        /// </summary>
        private int CurrentItemIndex { get; set; }  //当前选中的蜡烛
        private bool IsSimpleCandle { get; set; }
        #endregion

        #region 变量

        protected double ChartHeight;//图表高度
        protected double ChartLeft;//图表左侧起始位置
        protected double ChartTop;//图表顶部起始位置
        protected double ChartWidth;//图表宽度
        /// <summary>
        /// Largest allowed ChartOffset, i.e. the offset at which the last bar sits at the right
        /// edge.
        /// </summary>
        private double _maxChartOffset; //图表最大偏移量
        protected int DrawItemCount;//绘制数量
        public int DrawItemStartIndex;//开始绘制的索引
        protected double Highest; //绘制范围内的最高价格
        protected double Lowest; //绘制范围内的最低价格
        /// <summary>
        /// Background rectangle covering the whole control, refreshed by InitLayout before each
        /// render.
        /// </summary>
        private System.Windows.Rect _rect;
        protected double TotalHeight;//总高度
        protected double TotalWidth;//总宽度
        private int _totalItemCount; //蜡烛总数量

        #endregion

        #region 重绘

        /// <summary>
        /// 重绘画布
        /// </summary>
        /// <param name="dc"></param>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // Sizes must be refreshed first because InitDrawRegion and GetMaxOffset read
            // TotalWidth and ChartWidth.
            InitLayout();
          
            // The background is painted even when there is nothing to draw, so an empty or cleared
            // chart still shows its fill.
            DrawBackground(dc);
            if (InitDrawRegion())
            {
                // Highest and Lowest are set before the grid and objects are drawn because every y
                // coordinate in DrawObj is mapped through this range.
                Highest = CalcHighestRegionPrice();
                Lowest = CalcLowestRegionPrice();
                DrawGrid(dc, ChartLeft, ChartTop, ChartWidth, ChartHeight, MaxPriceLines);
                DrawChart(dc);
            }
        }
        #endregion

        #region 布局初始化
        /// <summary>
        /// 布局绘制区域初始化
        /// </summary>
        protected virtual void InitLayout()
        {
            // The base layout uses the whole control as chart area with no margins; overrides can
            // shrink ChartLeft, ChartTop, ChartWidth or ChartHeight.
            TotalWidth = ActualWidth;
            TotalHeight = ActualHeight;
            _rect.Location = new Point(0.0, 0.0);
            _rect.Width = TotalWidth;
            _rect.Height = TotalHeight;
            ChartLeft = 0.0;
            ChartTop = 0.0;
            ChartHeight = TotalHeight;
            ChartWidth = TotalWidth;
        }

        #endregion

        #region 收到数据

        /// <summary>
        /// 收到分时数据
        /// </summary>
        /// <param name="list"></param>
        public virtual void GotPriceList(CandleList list)
        {
            // Only the count is taken from the list; BarCollection is unchanged, and if it is
            // still null GetMaxOffset yields 0 and InitDrawRegion refuses to draw.
            _totalItemCount = list.ItemCount;
            // Starts the view at the newest bars. Before the first render TotalWidth is 0, so the
            // offset becomes count × slot size; RepairChartrOffset clamps it on the next render.
            InitChartOffset();
            // The newest bar becomes the zoom anchor.
            CurrentItemIndex = _totalItemCount - 1;
        }

        /// <summary>
        /// 收到k线数据
        /// </summary>
        /// <param name="barCollection"></param>
        public virtual void GotBarCollection(IBarCollection barCollection)
        {
            BarCollection = barCollection;
            // An invalid collection is still stored but leaves the count, offset and anchor as
            // they were.
            if (!QuoteUtil.NullOrInvalid(BarCollection))
            {
                _totalItemCount = BarCollection.Count;
                InitChartOffset();
                CurrentItemIndex = _totalItemCount - 1;
            }
        }
        #endregion

        #region 清除
        public virtual void Clear()
        {
            // _totalItemCount and ChartOffset are kept; with BarCollection null InitDrawRegion
            // returns false, so only the background paints until new data arrives.
            DrawingObjects.Clear();
            BarCollection = null;
            Highest = 0;
            Lowest = 0;
            DrawItemStartIndex = 0;
            DrawItemCount = 0;
            RelatedSecurity = null;
        }
        #endregion

        #region 偏移
        /// <summary>
        /// 偏移图形
        /// </summary>
        /// <param name="offset">偏移量</param>
        /// <param name="isAbsolute">绝对偏移</param>
        public virtual void SetChartOffset(double offset, bool isAbsolute = false)
        {
            // Relative mode adds to the current offset, e.g. 1200 + (-40) = 1160 moves the window
            // two 20 px slots toward older bars.
            if (!isAbsolute)
            {
                ChartOffset += offset;
            }
            else
            {
                ChartOffset = offset;
            }
            // Clamping before the repaint keeps the offset within 0.._maxChartOffset however far a
            // drag overshoots.
            RepairChartrOffset();
            InvalidateVisual();
        }

        /// <summary>
        /// 偏移条件测试
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public virtual bool CanSetChartOffset(double offset)
        {
            // Shifts smaller than one slot are rejected, e.g. 15 px with 20 px slots returns
            // false, so callers can collect small mouse movements until they add up to a whole
            // bar.
            if (Math.Abs(offset) < ItemWidth + ItemSpace)
            {
                return false;
            }
            return true;
        }
        private void InitChartOffset()
        {
            ChartOffset = GetMaxOffset();
            _maxChartOffset = ChartOffset;
        }
        /// <summary>
        /// Offset that places the last bar at the right edge: with 800 px and 20 px slots 40 bars
        /// fit, so 100 bars give (100 - 40) × 20 = 1200; when all bars fit the result is clamped to
        /// 0.
        /// </summary>
        private double GetMaxOffset()
        {
            if (BarCollection == null || _totalItemCount == 0) return 0;
            var chartItemNum = (int)(TotalWidth / (ItemWidth + ItemSpace));
            var maxOffset = (_totalItemCount - chartItemNum) * (ItemWidth + ItemSpace);
            if (maxOffset < 0) maxOffset = 0;
            return maxOffset;
        }
        /// <summary>
        /// Recomputes the maximum each time because the width or slot size may have changed since
        /// the last call.
        /// </summary>
        private void RepairChartrOffset()
        {
            _maxChartOffset = GetMaxOffset();
            if (ChartOffset > _maxChartOffset) ChartOffset = _maxChartOffset;
            if (ChartOffset < 0) ChartOffset = 0;
        }
        #endregion

        #region   网格高度设置
        /// <summary>
        /// Makes MaxPriceLines + 2 labels at evenly spaced heights, matching the grid rows: with 5
        /// lines and 300 px, labels are at 0, 50, ..., 300. It relies on Highest and Lowest being
        /// current, since GetPriceY reads them.
        /// </summary>
        protected void SetCoordinateList(int decimals = 2)
        {
            CoordinateList.Clear();
            for (var i = 0; i < MaxPriceLines + 2; i++)
            {
                var mY = i * ActualHeight / (MaxPriceLines + 1);
                var price = GetPriceY(mY);
                CoordinateList.Add(CommonUtil.FormatPrice(price, decimals));
            }
        }
        #endregion

        #region 初始化绘制区域
        protected bool InitDrawRegion()
        {
            // Nothing is drawn without data, when the stored count no longer matches the
            // collection, or when the area has no size.
            if (BarCollection == null || _totalItemCount == 0 || BarCollection.Count != _totalItemCount ||
                ChartWidth <= 0 || ChartHeight <= 0)
                return false;
            RepairChartrOffset();
            // Number of bars that fit across the width, e.g. 800 / 20 = 40.
            DrawItemCount = (int)(TotalWidth / (ItemWidth + ItemSpace));
            DrawItemStartIndex = (int)(ChartOffset / (ItemWidth + ItemSpace));
            if (DrawItemStartIndex >= _totalItemCount) return false;
            // At the right end fewer bars than fit may remain, e.g. start 90 of 100 bars trims the
            // count from 40 to 10.
            if (DrawItemStartIndex + DrawItemCount > _totalItemCount)
            {
                DrawItemCount = _totalItemCount - DrawItemStartIndex;
            }
            return true;
        }
        //计算绘制时间段最高价
        private double CalcHighestRegionPrice()
        {
            // Bar highs are combined with the highs of every MaLine object over the same visible
            // range, so averages outside the price range stay in view. Concat always holds at
            // least the bar value, so Max never runs on an empty sequence.
            var bc = QuoteUtil.GetHighOfHigh(BarCollection, DrawItemStartIndex, DrawItemStartIndex + DrawItemCount);
            var bMa =
                DrawingObjects.Values.Where(obj => obj.Type == DrawingObjectType.MaLine).Select(
                    obj => MathUtil.GetHighest(obj.Vals, DrawItemStartIndex, DrawItemStartIndex + DrawItemCount,BarCollection.Count));
            return Enumerable.Concat(bMa,new double[] {bc}).Max();
        }
        //计算绘制时间段最低价
        private double CalcLowestRegionPrice()
        {
            // Mirror of CalcHighestRegionPrice using lows, so the range covers both bars and
            // moving averages.
            var bc = QuoteUtil.GetLowOfLow(BarCollection, DrawItemStartIndex, DrawItemStartIndex + DrawItemCount);
            var bMa =
                DrawingObjects.Values.Where(obj => obj.Type == DrawingObjectType.MaLine).Select(
                     obj => MathUtil.GetLowest(obj.Vals, DrawItemStartIndex, DrawItemStartIndex + DrawItemCount, BarCollection.Count));
            return Enumerable.Concat(bMa ,new double[] {bc}).Min();
        }
        #endregion

        #region 绘制对象控制
        protected void AddDrawingObj(string id, double[] values, Color color, double thickness, DrawingObjectType type)
        {
            var dobj = new DrawingObject
            {
                Id = id,
                Vals = values,
                Color = color,
                Thickness = thickness,
                Type = type
            };
            // Existing ids are overwritten instead of added, so refreshing an indicator keeps a
            // single entry.
            if (DrawingObjects.ContainsKey(id))
            {
                DrawingObjects[id] = dobj;
            }
            else
            {
                DrawingObjects.Add(id, dobj);
            }
        }
        protected void RemoveObjectById(IEnumerable<string> ids)
        {
            foreach (string id in ids)
            {
                if (DrawingObjects.ContainsKey(id)) DrawingObjects.Remove(id);
            }
        }

        #endregion
        #region 绘制
        protected void DrawBackground(DrawingContext dc)
        {
            // A theme resource is preferred, with a built-in colour as fallback when none is
            // found.
            var backgroundBrush = TryFindResource("QuoteBackgroundBrush") as Brush ??
                                  DrawingColors.GetBrush(DrawingColors.QuoteBackground);

            dc.DrawRectangle(backgroundBrush, null, _rect);
        }
        //绘制网格
        protected void DrawGrid(DrawingContext dc, double left, double top,
            double width, double height, double lineCount)
        {
            // A zero height would give lineHeight 0 and the loop below would never advance.
            if (height <= 0) return;
                Pen dashPen;
                Pen solidPen;
                // With no QuoteCanvasLineBrush resource, fixed grey pens are used instead.
                var canvasLinebrush = CoreResource.FindRsource("QuoteCanvasLineBrush") as Brush;
                if (canvasLinebrush != null)
                {
                    dashPen = GetPen(canvasLinebrush);
                    // Dash pattern of 1 unit drawn and 4 units blank, scaled by pen thickness.
                    dashPen.DashStyle = new DashStyle(new List<double> { 1, 4 }, 0);
                    solidPen = GetPen(canvasLinebrush);
                }
                else
                {
                    dashPen = GetPen(81, 81, 81, 1);
                    dashPen.DashStyle = new DashStyle(new List<double> { 1, 4 }, 0);
                    solidPen = GetPen(79, 79, 79, 1);
                }
                // lineCount inner lines split the height into lineCount + 1 rows, e.g. 300 / 6 =
                // 50 px.
                var lineHeight = height / (lineCount + 1);
                // The +1 tolerance lets the bottom edge itself be drawn despite floating-point
                // drift: y runs 0, 50, ..., 300, giving 7 lines.
                for (var y = 0.0; y < height + 1; y += lineHeight)
                {
                    // Snapping to a whole pixel plus 0.5 centres a 1 px line on a pixel, so it
                    // renders sharp instead of blurred over two rows.
                    var posY = (int)(top + y) + 0.5;
                    // Only the last line, whose next step would pass the bottom, uses the solid
                    // pen; all others are dashed.
                    dc.DrawLine(y + lineHeight >= height + 1 ? solidPen : dashPen, new Point(0.0, posY),
                        new Point(width, posY));
            }
        }
        /// <summary>
        /// 绘制画布图形
        /// </summary>
        /// <param name="dc"></param>
        protected void DrawChart(DrawingContext dc)
        {
            foreach (var kv in DrawingObjects)
            {
                DrawingObject obj = kv.Value;
                DrawObj(dc, Highest, Lowest, obj);
            }
        }
        /// <summary>
        /// 绘制图形控制函数
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="highest"></param>
        /// <param name="lowest"></param>
        /// <param name="obj"></param>
        private void DrawObj(DrawingContext dc, double highest, double lowest, DrawingObject obj)
        {
            // Line and MaLine share one drawing routine; MaLine differs only in being included in
            // the Highest/Lowest calculation. Unknown types are skipped.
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
                default:
                    return;
            }
        }
        /// <summary>
        /// 绘制曲线(仅绘制收盘价所在曲线)
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="highest"></param>
        /// <param name="lowest"></param>
        /// <param name="obj">绘制对象</param>
        private void DrawLine(DrawingContext dc, double highest, double lowest, DrawingObject obj)
        {
            Pen pen = GetPen(obj.Color.R, obj.Color.G, obj.Color.B, obj.Thickness);
            var fig = new PathFigure();
            var pg = new PathGeometry();
            pg.Figures.Add(fig);
            //通过price的值是否为NAN判断该曲线的起始位置
            var fIndex = Array.FindIndex(obj.Vals,d => !double.IsNaN(d));
            if (fIndex == -1) fIndex = 0;
            for (var i = 0; i < DrawItemCount; i++)
            {
                var index = DrawItemStartIndex + i;
                // Bars before the series begins or beyond its array are skipped, so a series
                // shorter than the bar collection simply stops.
                if ((index >= fIndex) && (index < obj.Vals.Length) && (index >= 0))
                {
                    // x is the centre of slot i, e.g. i = 2: 8 + 40 + 0.5 = 48.5.
                    var x = ItemWidth / 2 + i * (ItemWidth + ItemSpace) + 0.5 + ChartLeft;
                    // Price maps linearly from Highest at the top to Lowest at the bottom: highest
                    // 110, lowest 90, height 200, value 105 gives 5/20 × 200 = 50, so y = 50.5.
                    var y = (highest - obj.Vals[index]) / (highest - lowest) * ChartHeight + 0.5 + ChartTop;
                    if (index == fIndex)
                    {
                        fig.StartPoint = new Point(x, y);
                    }
                    else if (i == 0 && index > fIndex)
                    {
                        fig.StartPoint = new Point(x, y);
                    }
                    else
                    {
                        fig.Segments.Add(new LineSegment(new Point(x, y), true));
                    }
                }
            }
            // A transparent fill keeps the open path from being filled; only the stroke shows.
            dc.DrawGeometry(Brushes.Transparent, pen, pg);
        }
        /// <summary>
        /// 绘制零轴起始的分钟线
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="highest"></param>
        /// <param name="lowest"></param>
        /// <param name="obj"></param>
        private void DrawZeroVerticalLines(DrawingContext dc, double highest, double lowest, DrawingObject obj)
        {
            // Bars are drawn up or down from a zero axis in the middle of the chart, scaled by
            // highest alone: highest 10, height 200, value 5 gives (15/20) × 200 = 150, so the end
            // is at 200 - 150 + 0.5 = 50.5 against an axis at 100.5; value -5 ends at 150.5.
            if (obj.Type != DrawingObjectType.ZeroVLines) return;
            Pen upPen = DrawingColors.GetPen(DrawingColors.QuoteCandleUp);
            Pen downPen = DrawingColors.GetPen(DrawingColors.QuoteCandleDown);
            for (var i = 0; i < DrawItemCount; i++)
            {
                var index = DrawItemStartIndex + i;
                if (index <= obj.Vals.Length - 1)
                {
                    var x = ItemWidth / 2 + i * (ItemWidth + ItemSpace) + 0.5;
                    var posY = 0.5 + ChartTop + ChartHeight / 2;
                    // With a non-positive highest the scale cannot be used, so the end stays on
                    // the axis and the bar has no length.
                    if (highest > 0)
                    {
                        posY = ChartHeight -
                                (int)((obj.Vals[index] + highest) / (2 * highest) * ChartHeight) + 0.5 + ChartTop;
                    }
                    // The up colour is used for zero and positive values, the down colour for
                    // negatives.
                    dc.DrawLine(obj.Vals[index] >= 0 ? upPen : downPen, new Point(x, ChartTop + ChartHeight / 2 + 0.5),
                        new Point(x, posY));
                }
            }
        }
        /// <summary>
        ///  绘制矩形竖线
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="highest"></param>
        /// <param name="lowest">此方法highest为整个坐标的最高值，lowest无效,为起始应为0</param>
        /// <param name="obj"></param>
        private void DrawVerticalRectangle(DrawingContext dc, double highest, double lowest, DrawingObject obj)
        {
            // Bars rise from the bottom in proportion to value / highest, so a value equal to
            // highest reaches the top and 0 reaches the bottom; lowest is ignored.
            if (obj.Type != DrawingObjectType.VLines) return;
            double[] data = obj.Vals;
            for (var i = 0; i < DrawItemCount; i++)
            {
                var index = DrawItemStartIndex + i;
                if (index <= data.Length - 1)
                {
                    var x = (int)(i * (ItemWidth + ItemSpace)) + 0.5 + ChartLeft;
                    var y = (1 - (data[index]) / highest) * ChartHeight + 0.5 + ChartTop;
                    Brush brush;
                    Pen pen;
                    // Colour is taken from the bar at the same index in BarCollection, so the
                    // values must line up index for index with the bars. Falling bars are filled,
                    // rising or flat bars are outlined only.
                    if (BarCollection.OpenDouble()[index] > BarCollection.CloseDouble()[index])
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
                    // Values above highest would give a negative height, which Rect does not
                    // accept, so they are clamped to 0.
                    if (height < 0) height = 0;
                    dc.DrawRectangle(brush, pen, new Rect(x, y, ItemWidth, height));
                }
            }
        }
        /// <summary>
        /// 绘制蜡烛线
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="highest"></param>
        /// <param name="lowest"></param>
        /// <param name="obj"></param>
        private void DrawCandleLine(DrawingContext dc, double highest, double lowest, DrawingObject obj)
        {
            //四个参数数组分别对应开盘，收盘，最高，最低（即候选对象的值数组）
            var opendouble = obj.Vals;
            // The arrays are read as open, close, high and low, and must all exist with the same
            // non-zero length or nothing is drawn.
            var closedouble = obj.Vals1;
            var highdouble = obj.Vals2;
            var lowdouble = obj.Vals3;
            if (opendouble == null || closedouble == null || highdouble == null || lowdouble == null ||
                opendouble.Length == 0 || opendouble.Length != closedouble.Length ||
                closedouble.Length != highdouble.Length || highdouble.Length != lowdouble.Length)
                return;
            for (int i = 0; i < DrawItemCount; i++)
            {
                int index = DrawItemStartIndex + i;
                var x = (int)(i * (ItemWidth + ItemSpace)) + 0.5 + ChartLeft;
                // yl is the y of the high (top of the upper wick) and yh the y of the low (bottom
                // of the lower wick), since larger prices map to smaller y.
                var yl = (int)((highest - highdouble[index]) / (highest - lowest) * ChartHeight) + 0.5 + ChartTop;
                var yh = (int)((highest - lowdouble[index]) / (highest - lowest) * ChartHeight) + 0.5 + ChartTop;
                var ypen1 = (int)((highest - opendouble[index]) / (highest - lowest) * ChartHeight) + 0.5 + ChartTop;
                var ypen2 = (int)((highest - closedouble[index]) / (highest - lowest) * ChartHeight) + 0.5 + ChartTop;
                var yopen = ypen1;
                var yclose = ypen2;
                Brush brush;
                Pen pen;

                // After this branch yclose is always the body top and yopen the body bottom,
                // whatever the direction; falling bars get the filled down colour, others are
                // hollow.
                if (opendouble[index] > closedouble[index])
                {
                    yclose = ypen1;
                    yopen = ypen2;
                    brush = DrawingColors.GetBrush(DrawingColors.QuoteCandleDown);
                    pen = DrawingColors.GetPen(DrawingColors.QuoteCandleDown);
                }
                else
                {
                    brush = null;
                    pen = DrawingColors.GetPen(DrawingColors.QuoteCandleUp);
                }
                // A body whose top lies below its bottom cannot be drawn as a rectangle, so that
                // bar is skipped.
                if (yopen < yclose) continue;
                // Drawn in order: upper wick from the high to the body top, the body, then the
                // lower wick from the body bottom to the low.
                dc.DrawLine(pen,
                    new Point(x + ItemWidth / 2, yl),
                    new Point(x + ItemWidth / 2, yclose));
                var height = yopen - yclose;
                dc.DrawRectangle(brush, pen, new Rect(x, yclose, ItemWidth, height)); ;
                dc.DrawLine(pen,
                    new Point(x + ItemWidth / 2, yopen),
                    new Point(x + ItemWidth / 2, yh));
            }
        }
        #endregion
        #region 坐标转换
        /// <summary>
        /// 画线工具专用
        /// </summary>
        /// <param name="index"></param>
        public void SetCurIndex(int index)
        {
            // Scrolls just enough to bring index into view: with start 60 and 40 bars visible,
            // index 55 moves the start to 55 (offset 1100 px); with 120 bars, index 105 moves it
            // to 105 - 40 + 1 = 66.
            if (index < DrawItemStartIndex)
            {
                if (index >= 0)
                {
                    DrawItemStartIndex = index;
                    ChartOffset = DrawItemStartIndex * (ItemWidth + ItemSpace);
                    // The range is recomputed here rather than waiting for OnRender because
                    // drawing tools may read Highest and Lowest before the repaint happens.
                    Highest = CalcHighestRegionPrice();
                    Lowest = CalcLowestRegionPrice();
                    InvalidateVisual();
                }
            }
            else if (index >= DrawItemStartIndex + DrawItemCount && index < _totalItemCount)
            {
                DrawItemStartIndex = index - DrawItemCount + 1;
                ChartOffset = DrawItemStartIndex * (ItemWidth + ItemSpace);
                Highest = CalcHighestRegionPrice();
                Lowest = CalcLowestRegionPrice();
                InvalidateVisual();
            }
            // The index becomes the zoom anchor whether or not scrolling was needed.
            SetCurrentItemIndex(index);
        }
        /// <summary>
        /// Refreshes the price range for the current window without a repaint, for use after
        /// drawing objects or bars change.
        /// </summary>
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
        /// Returns (-1,-1) for an empty or out-of-range index. The y value is the bar's close.
        /// </summary>
        private Point GetPositonFromIndex(int index)
        {
            // Maps to the centre of the bar's slot and the y of its close, using the same formulas
            // as DrawLine and DrawCandleLine.
            if (BarCollection == null || BarCollection.Count == 0) return new Point(-1, -1);
            if (index < 0 || index >= BarCollection.Count) return new Point(-1, -1);
            var curIndex = index - DrawItemStartIndex;
            var pos = new Point
            {
                X = (int)(curIndex * (ItemWidth + ItemSpace)) + 0.5 + ChartLeft + ItemWidth / 2,
                Y =
                    (int)((Highest - BarCollection.CloseDouble()[index]) / (Highest - Lowest) * ChartHeight) + 0.5 +
                    ChartTop
            };
            return pos;
        }
        public double GetPriceY(double y)
        {
            // Inverse of the price-to-y mapping: with Highest 110, Lowest 90, ChartTop 0 and
            // height 200, y = 50 gives 110 - 0.25 × 20 = 105.
            var price = Highest - (y - ChartTop) / ChartHeight * (Highest - Lowest);
            return price;
        }
        /// <summary>
        /// x 250 with 20 px slots and start 60 gives 60 + 12 = 72; a point right of the last bar
        /// resolves to the last visible bar, and anything still out of range gives 0.
        /// </summary>
        public int GetIndexFromPosX(double x)
        {
            if (BarCollection == null || BarCollection.Count == 0) return 0;
            var index = DrawItemStartIndex + (int)(x / (ItemWidth + ItemSpace));
            if (index >= _totalItemCount)
            {
                index = DrawItemStartIndex + DrawItemCount - 1;
            }
            if (index < 0 || index >= BarCollection.Date().Length) return 0;
            return index;
        }
        #endregion
        #region 缩放
        public void ZoomIn()
        {
            // From the defaults (16, 4) each step removes 1 px of width and 0.25 px of gap, so
            // width 1 pairs with a gap of 0.25 and the gap never reaches zero.
            if (ItemWidth <= 1) return;
            if (BarCollection == null || BarCollection.Count == 0) return;
            // The anchor's screen position is taken before the slot size changes, so the view can
            // be rebuilt around it.
            var pos = GetPositonFromIndex(CurrentItemIndex);
            ItemWidth--;
            ItemSpace -= 0.25;
            if (pos.X != -1 && pos.Y != -1)
            {
                // Bars that fit left and right of the anchor at the new size, e.g. x 400 in an 800
                // px view with 18.75 px slots gives 21 on each side.
                var backNum = (int)(pos.X / (ItemWidth + ItemSpace));
                var forwardNum = (int)((TotalWidth - pos.X) / (ItemWidth + ItemSpace));
                // Near either end the view snaps to the first bars or to the last bars instead of
                // centring on the anchor.
                if (CurrentItemIndex - backNum <= 0)
                {
                    ChartOffset = 0;
                }
                else if (CurrentItemIndex + forwardNum >= _totalItemCount)
                {
                    ChartOffset = GetMaxOffset();
                }
                else
                {
                    ChartOffset = (CurrentItemIndex - backNum) * (ItemWidth + ItemSpace);
                }
            }
            // Recomputes the window for the new slot size, which also clamps ChartOffset.
            InitDrawRegion();
            InvalidateVisual();
        }
        public void ZoomOut()
        {
            // From the defaults each step adds 1 px of width and 0.25 px of gap, stopping at width
            // 20 with a gap of 5.
            if (ItemWidth >= 20) return;
            if (BarCollection == null || BarCollection.Count == 0) return;
            var pos = GetPositonFromIndex(CurrentItemIndex);
            ItemWidth++;
            ItemSpace += 0.25;
            if (pos.X != -1 && pos.Y != -1)
            {
                var backNum = (int)(pos.X / (ItemWidth + ItemSpace));
                // Unlike ZoomIn this is the whole-width capacity; backNum is capped below it so
                // the anchor stays on screen. At 21.25 px slots, x 400 gives backNum 18 and
                // capacity 37.
                var forwardNum = (int)(TotalWidth / (ItemWidth + ItemSpace));
                if (backNum >= forwardNum)
                    backNum = forwardNum - 1;
                // This may fall outside 0.._maxChartOffset near either end; the InitDrawRegion
                // call below clamps it.
                ChartOffset = (CurrentItemIndex - backNum) * (ItemWidth + ItemSpace);
            }
            InitDrawRegion();
            InvalidateVisual();
        }
        #endregion

        #region 私有成员

        /// <summary>
        /// Each call builds a new pen and brush; nothing is cached between renders.
        /// </summary>
        private Pen GetPen(byte r, byte g, byte b, double thickness, byte a = 255)
        {
            return new Pen
            {
                Brush = new SolidColorBrush(Color.FromArgb(a, r, g, b)),
                Thickness = thickness
            };
        }

        private Pen GetPen(Brush brush, double thickness = 1)
        {
            return new Pen
            {
                Brush = brush,
                Thickness = thickness
            };
        }
        #endregion

        #region 获取图表中位置对应交易时间
        /// <summary>
        /// Same x-to-index mapping as GetIndexFromPosX, but returns the bar's date, with 0 when no
        /// bar applies.
        /// </summary>
        private long GetDateFromPos(double curX)
        {
            if (BarCollection == null || BarCollection.Count == 0)
                return 0;
            var index = DrawItemStartIndex + (int)(curX / (ItemWidth + ItemSpace));
            if (index >= _totalItemCount)
            {
                index = DrawItemStartIndex + DrawItemCount - 1;
            }
            if (index < 0 || index >= BarCollection.Date().Length) return 0;
            var date = BarCollection.Date()[index];
            return date;
        }
        /// <summary>
        /// Searches dates linearly for an exact match and returns the centre x of that bar's slot;
        /// if no date matches, bar 0 is used.
        /// </summary>
        private double GetPosXFromDate(long date)
        {
            if (BarCollection==null)
                return 0;
          
            var index=0;
            for (var i = 0; i < BarCollection.Count; i++)
            {
                if (date==BarCollection.Date()[i])
                {
                    index = i;
                    break;
                }
            }
            var pos = (int)((index - DrawItemStartIndex) * (ItemWidth + ItemSpace)) + 0.5 + ChartLeft +
              ItemWidth / 2;
            return pos;
        }
        /// <summary>
        /// Unlike the drawing routines this neither snaps to whole pixels nor adds 0.5, and it does
        /// not clamp prices outside the range.
        /// </summary>
        private double GetPosYFromPrice(double price)
        {
            var posY = (Highest - price) / (Highest - Lowest) * ChartHeight + ChartTop;
            return posY;
        }
        /// <summary>
        /// Dates are turned into x positions and back into indices: with ChartLeft 0, bar 65 with
        /// start 60 lies at 100 + 8.5 = 108.5, and floor(108.5 / 20) = 5 gives 65 again. Each bar
        /// in the inclusive range yields its slot centre and close price.
        /// </summary>
        public List<Point> GetPointArryFromRange(long startTime, long endTime)
        { 
            if (BarCollection==null||BarCollection.Count==0)
                return null;
            var startPosX = GetPosXFromDate(Math.Min(startTime, endTime));
            var endPosX = GetPosXFromDate(Math.Max(startTime, endTime));
            var pointList = new List<Point>();
            var startIndex = DrawItemStartIndex + (int) Math.Floor(startPosX/(ItemWidth + ItemSpace));
            var endIndex = DrawItemStartIndex + (int) Math.Floor(endPosX/(ItemWidth + ItemSpace));
            for (int i=startIndex; i<=endIndex; i++)
            {
                var pos = new Point(GetPosXFromDate(BarCollection.Date()[i]),
                    GetPosYFromPrice(BarCollection.CloseDouble()[i]));
                pointList.Add(pos);
            } 
            return pointList;
            
        }
        /// <summary>
        /// The high and low come from QuoteUtil over the index range derived as in
        /// GetPointArryFromRange; the time of the first bar matching each one is then looked up. If
        /// no bar matches exactly, the ref time stays as passed in.
        /// </summary>
        public void GetHighLowromRange(long startTime, long endTime, ref long highTime, ref double highPrice,ref long lowTime,ref double lowPrice)
        { 
            var startPosX = GetPosXFromDate(Math.Min(startTime, endTime));
            var endPosX = GetPosXFromDate(Math.Max(startTime, endTime));
            var startIndex = DrawItemStartIndex + (int) Math.Floor(startPosX/(ItemWidth + ItemSpace));
            var endIndex = DrawItemStartIndex + (int) Math.Floor(endPosX/(ItemWidth + ItemSpace));
            highPrice = QuoteUtil.GetHighOfHigh(BarCollection, startIndex, endIndex);
            for (int i=startIndex; i<=endIndex; i++)
            {
                if (BarCollection.HighDouble()[i]==highPrice)
                {
                    highTime=BarCollection.Date()[i];
                    break;
                }
            }
            lowPrice = QuoteUtil.GetLowOfLow(BarCollection, startIndex, endIndex);
            for (int i=startIndex; i<=endIndex; i++)
            {
                if (BarCollection.LowDouble()[i]==lowPrice)
                {
                    lowTime=BarCollection.Date()[i];
                    break;
                }
            }   
        }
        /// <summary>
        /// Converts a time to a bar index through its x position; an unknown time resolves to bar
        /// 0.
        /// </summary>
        public int GetIndexFromTime(long time)
        {
            var posX = GetPosXFromDate(time);
            var index = DrawItemStartIndex +(int)Math.Floor(posX/(ItemWidth + ItemSpace));
            return index;
        }
        /// <summary>
        /// Returns a price, not a pixel: the y of pos converted by GetPriceY and clamped to
        /// Lowest..Highest so a drag outside the chart stays on its edge.
        /// </summary>
        private double GetPosYFromNum(Point pos)
        {
            var y = 0.0;
            y = Math.Max(GetPriceY(pos.Y), Lowest);
            y = Math.Min(y, Highest);
            return y;
        }
        #endregion
        #region 画线
        /// <summary>
        /// 画线实现
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TechView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Canvases whose host type is not registered with the engine ignore drawing-tool input
            // entirely.
            if (!DrawingToolEngine.GetInstance().HostObjectList.ContainsKey(DrawingToolHostType)) return;
            var pos = e.GetPosition(this);
            double posY = 0.0;
            posY = Math.Max(GetPriceY(pos.Y), Lowest);
            posY = Math.Min(posY, Highest);
            // The engine is a singleton shared by several canvases, so each press tells it which
            // host is active before forwarding the point, the bar date under x and the clamped
            // price.
            DrawingToolEngine.GetInstance().CurHostType = DrawingToolHostType;
            DrawingToolEngine.GetInstance().MouseDown(pos, GetDateFromPos(pos.X), posY);
            // Marking the event handled stops it from routing to parent elements only when the
            // engine actually started or continued an operation.
            if (DrawingToolEngine.GetInstance().StateType != EStateType.ENoWork)
            {
                InvalidateVisual();
                e.Handled = true;
            }
        }
        private void TechView_MouseMove(object sender, MouseEventArgs e)
        {
            if (!DrawingToolEngine.GetInstance().HostObjectList.ContainsKey(DrawingToolHostType)) return;
            var pos = e.GetPosition(this);
            // While a drawing is in progress the preview moves with the mouse, so the canvas
            // repaints and claims the event; otherwise the position is forwarded for hover
            // handling without a repaint.
            if (DrawingToolEngine.GetInstance().StateType == EStateType.EDrawing)
            {
                var projectionY = GetPosYFromNum(pos);
                DrawingToolEngine.GetInstance().MouseMove(pos, GetDateFromPos(pos.X), projectionY);
                InvalidateVisual();
                e.Handled = true;
            }
            else
            {
                var posY = 0.0;
                posY = Math.Max(GetPriceY(pos.Y), Lowest);
                posY = Math.Min(posY, Highest);
                DrawingToolEngine.GetInstance().MouseMove(pos, GetDateFromPos(pos.X), posY);
            }
        }

        private void TechView_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!DrawingToolEngine.GetInstance().HostObjectList.ContainsKey(DrawingToolHostType)) return;
            var pos = e.GetPosition(this);
            // Only a release during an active drawing is forwarded, with the price clamped to the
            // visible range, and the canvas repaints to show the finished shape.
            if (DrawingToolEngine.GetInstance().StateType == EStateType.EDrawing)
            {
                var projectionY = GetPosYFromNum(pos);
                DrawingToolEngine.GetInstance().MouseUp(pos, GetDateFromPos(pos.X), projectionY);
                InvalidateVisual();
            }
        }
        #endregion
    }
}
