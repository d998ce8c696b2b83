/*
 * Draws a compact navigator strip that shows a candle list's whole history. It has a close-price
 * curve squeezed into the full width with year marks along the bottom, a date strip along the top,
 * and a shaded band over the item range starting at DrawItemStartIndex. GotPriceList stores the
 * list and schedules a repaint on the UI thread, and each OnRender recomputes the layout before
 * drawing. SetChartOffsetIndex works the other way, turning an item index into a ChartOffset that
 * places that item halfway across the chart width.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Quote.Core;

namespace Tornenor.Quote.View.Candle {
    /// <summary>
    /// 侧边栏的画布
    /// </summary>
    internal class SlideBlockCanvas : CandleCanvasBase {
        public SlideBlockCanvas() {
            DrawingToolHostType = DrawingTool.EHostType.EHostTypeNone;
        }

        protected override void InitLayout() {
            base.InitLayout();
            //根据布局更改画图区域
            ChartLeft = 0;
            // The top 17 pixels are kept for DrawDateText; the curve area is everything below
            // that, across the full width.
            ChartTop = 17;
            ChartHeight = TotalHeight-ChartTop;
            ChartWidth = TotalWidth;
        }

        /// <summary>
        /// 收到价格列表
        /// </summary>
        /// <param name="list">价格列表</param>
        public override void GotPriceList(CandleList list) {
            // DataList is set at once on the calling thread, while the base handling and the
            // repaint run on the UI thread; a null list still triggers a repaint.
            DataList = list;
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                if (DataList != null) {
                    base.GotPriceList(list);
                }
                InvalidateVisual();
                
            });
            
        }

        /// <summary>
        /// 设置k线图左边坐标与startIndex相对应
        /// </summary>
        /// <param name="startIndex"></param>
        public void SetChartOffsetIndex(int startIndex) {
            // Centres the item in the chart; for example, startIndex 200 with ItemWidth 5,
            // ItemSpace 1 and ChartWidth 600 gives 1200 − 300 = 900.
            ChartOffset = startIndex * (ItemWidth + ItemSpace) - ChartWidth / 2;
            RepairChartrOffset();
        }

        protected override void OnRender(DrawingContext dc) {
            base.OnRender(dc);
            // The layout is recomputed on every render, so a resized control picks up the new
            // TotalWidth and TotalHeight before anything is drawn.
            InitLayout();
            if (TotalWidth <= 0 || TotalHeight <= 0) return;
            //画背景
            DrawBackground(dc);
            if (RelatedSecurity != null && DataList != null) {
                //画走势线
                if (!InitDrawRegion()) return;
                DrawTimeLine(dc, ChartLeft, ChartTop, ChartWidth, ChartHeight);
                //画顶部日期
                DrawDateText(dc, ChartLeft, 0, ChartWidth, ChartTop, 5);
            }
        }

        /// <summary>
        /// 画简易时间走势线
        /// </summary>
        /// <param name="dc">DrawingContext</param>
        /// <param name="left">绘图区域左上坐标</param>
        /// <param name="top">绘图区域左上坐标</param>
        /// <param name="width">绘图区域宽度</param>
        /// <param name="height">绘图区域高度</param>
        private void DrawTimeLine(DrawingContext dc, double left, double top, double width, double height) {
            if (DataList == null) return;
            //单位格宽度
            double gridWidth = TotalWidth / TotalItemCount;
            //画底部日期
            int lastYear = 0;
            // Each item gets TotalWidth / TotalItemCount pixels, so the whole list fits the strip
            // instead of scrolling.
            double lastPosX = 0;
            for (int dateIndex = 0; dateIndex < TotalItemCount; dateIndex++) {
                int year = CommonUtil.GetDate(DataList.Dates[dateIndex]).Year;
                // A label is considered only at the first item of each new year. lastYear advances
                // even when the label is skipped, so a crowded year is dropped and not shown
                // later.
                if (year > lastYear) {
                    //得到X轴
                    double posX = dateIndex * gridWidth + left + 0.5;//加0.5把1像素的线，画成1像素的实线，如果不加的话，会显示成2像素的虚线
                    // Labels closer than 50 pixels to the previous one are skipped, except the
                    // very first.
                    if (dateIndex == 0 || (posX - lastPosX) > 50) {
                        //生成日期文本

                        FormattedText text = new FormattedText(year.ToString(CultureInfo.InvariantCulture),
                                                               CultureInfo.CurrentCulture,
                                                               FlowDirection.LeftToRight,
                                                               new Typeface(SystemFonts.CaptionFontFamily.ToString()),
                                                               12,
                                                               DrawingColors.GetBrush(DrawingColors.QuoteField));
                        // The year text sits 16 pixels above the bottom, in the band the curve
                        // leaves free.
                        dc.DrawText(text, new Point(posX, top + height - 16));
                        lastPosX = posX;
                    }
                    lastYear = year;
                }
            }
            // The vertical scale uses the extremes of the whole list, not just the drawn range.
            double highestPrice = DataList.GetHighestPrice(0, TotalItemCount);
            double lowestPrice = DataList.GetLowestPrice(0, TotalItemCount);
            //每次画图走多少个步长
            int drawSteps = (int)(TotalItemCount * 3 / TotalWidth);
            // drawSteps = TotalItemCount*3/TotalWidth plots about one point every 3 pixels; for
            // example, 3000 items over 600 pixels give a step of 15, or 200 points. With fewer
            // items than a third of the width, the step rounds down to 0 and is raised to 1, so
            // every item is plotted.
            if (drawSteps == 0)
                drawSteps = 1;
            //画曲线
            Pen pen = DrawingColors.GetPen(DrawingColors.QuoteTimeLine);
            //得到价格节点的集合
            PathFigure figure = new PathFigure();
            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            for (int index = 0; index < TotalItemCount; index += drawSteps) {
                // The highest close maps to the top and the lowest to height − 12 below it,
                // leaving the bottom 12 pixels for year labels. For example, highest 20, lowest
                // 10, close 15 and height 112 give top + 50.5.
                double posX = (int)(index * gridWidth) + 0.5 + left;
                //相对于top的位置
                double posY = (int)((highestPrice - DataList.Closes[index])/(highestPrice - lowestPrice) * (height - 12)) + 0.5 + top;
                // The first sampled point starts the figure; later points extend it with stroked
                // line segments.
                if (index == 0)
                    figure.StartPoint = new Point(posX, posY);
                else
                    figure.Segments.Add(new LineSegment(new Point(posX, posY), true));
            }
            //画走势曲线
            dc.DrawGeometry(Brushes.Transparent,
                            pen,
                            geometry);
            //画时间线的底
            double posXEnd = (int)(DrawItemStartIndex * gridWidth) + left + 0.5;
            // The shaded band starts at DrawItemStartIndex and spans DrawItemCount items, on the
            // same per-item scale as the curve.
            int itemWidth = (int)(DrawItemCount * gridWidth);
            Brush brush = DrawingColors.GetBrush(DrawingColors.QuoteTransparent);
            pen = DrawingColors.GetPen(DrawingColors.QuoteTransparent);
            dc.DrawRectangle(brush, pen, new Rect(posXEnd, top, itemWidth, height));
        }

        /// <summary>
        /// 画顶部的日期
        /// </summary>
        /// <param name="dc">DrawingContext</param>
        /// <param name="left">左距</param>
        /// <param name="top">上距</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="lineCount">纵向线条数</param>
        private void DrawDateText(DrawingContext dc, double left, double top, double width, double height, int lineCount) {
            // Dates must hold exactly TotalItemCount entries, because the labels index into it by
            // item.
            if (DataList == null || TotalItemCount == 0 || DataList.Dates.Length != TotalItemCount)
                return;
            //取第一根K线的位置，K线之间的间距
            int firstItem = (int)(ChartOffset / (ItemWidth + ItemSpace));
            //纵向间距
            int itemInterval = (int)((width / (ItemWidth + ItemSpace)) / (lineCount + 1));
            //画竖分割线的文本
            for (int index = 0; index < lineCount + 1; index++) {
                // lineCount + 1 labels are spaced evenly across the width. Each one names the item
                // itemInterval further on from firstItem, the first item at ChartOffset. For
                // example, width 600, item pitch 6 and lineCount 5 give itemInterval 16, so with
                // ChartOffset 900 the labels show items 150, 166, 182 and so on. Labelling stops
                // once the index runs past the list.
                if (index * itemInterval + firstItem >= TotalItemCount)
                    break;
                if (index * itemInterval + firstItem >= DataList.Dates.Length)
                    break;
                //index索引竖线的位置
                double posX = (int)(index * width / (lineCount + 1)) + left + 0.5;
                long date = DataList.Dates[index * itemInterval + firstItem];
                string time = CommonUtil.FormatDate(date);
                string displayDate = time;
                FormattedText text = new FormattedText(displayDate,
                                             CultureInfo.CurrentCulture,
                                             FlowDirection.LeftToRight,
                                             new Typeface(SystemFonts.CaptionFontFamily.ToString()),
                                             12,
                                             DrawingColors.GetBrush(DrawingColors.QuoteField));
                dc.DrawText(text, new Point(posX, top));
            }
            // A dotted rule (1 unit on, 4 off) separates the date strip from the curve at
            // ChartTop.
            Pen p = GetPen(81, 81, 81, 1);
            p.DashStyle = new DashStyle(new List<double>() { 1, 4 }, 0);
            dc.DrawLine(p, new Point(0, ChartTop), new Point(width, ChartTop));
        }


        public override void Clear() {
            base.Clear();
        }
    }
}
