/*
 * Draws the trade-by-trade list of one security as a grid of several side-by-side columns, painted
 * directly in OnRender rather than with child controls. Ticks arrive one at a time through GotTick
 * or as a batch through GotSimpleTick. Each becomes a Deal chained to the previous one and is
 * appended only if its cumulative total grew. Every render recomputes how many rows and grid
 * columns fit the current size and which slice of _dealList to show. The paging methods move that
 * slice, and while _isLastPage is true the slice stays pinned to the newest deals. Init resets
 * everything for a new security.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tornenor.Base.Common;
using Tornenor.Base.Util;
using System.Windows.Media;
using System.Windows;
using System.Globalization;
using Tornenor.Base.Core;
using Tornenor.Base.API;

namespace Tornenor.Quote
{
    public class TickCanvas : FrameworkElement
    {
        /// <summary>
        /// 当前查看的品种数据
        /// </summary>
        private readonly List<Deal> _dealList = new List<Deal>();
        /// <summary>
        /// 各列对应的宽度
        /// </summary>
        private readonly int[] _columnWidth = { 50, 55, 55, 10, 20 };
        /// <summary>
        /// 各列对应的字段
        /// </summary>
        private readonly string[] _columns = { "时间", "价格", "手数", "类型", "笔数" };

        /// <summary>
        /// Starts true so the first render anchors to the end of the list; GotTick only triggers a
        /// redraw while it is true.
        /// </summary>
        private bool _isLastPage = true;
        private int[] _columnStartX;
        /// <summary>
        /// Last deal appended; handed to the next Deal constructor and used to drop ticks whose
        /// cumulative total has not increased.
        /// </summary>
        private Deal _preDeal;
        private double _totalHeight;
        private double _totalWidth;
        /// <summary>
        /// The visible window is _drawItemCount deals starting at _drawItemStartIndex in _dealList;
        /// both are set in InitDrawRegion and moved by the paging methods.
        /// </summary>
        private int _drawItemCount;
        private int _drawItemStartIndex;
        private int _itemCountPerCol;
        private int _colWidth;
        private int _colCount;
        /// <summary>
        /// Held by Init, GotTick and GotSimpleTick while they change _dealList, _preDeal and
        /// RelatedSecurity.
        /// </summary>
        private readonly object _locked = new object();
        private const double RowHeight = 18.0;
        private const double FontSize = 13.0;
        private Typeface fontTypeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal,
                                    FontWeights.SemiBold, FontStretches.Normal);

        public TickCanvas()
        {

        }

        private const int Gap = 3;

        public Security RelatedSecurity { get; set; }

        /// <summary>
        /// The call order matters: InitLayout must store the size before the background and region
        /// use it, and InitDrawRegion must set _colCount, _colWidth and _itemCountPerCol before the
        /// border and items are drawn.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            this.InitLayout();
            this.DrawBackground(dc);
            this.InitDrawRegion();
            this.DrawBorder(dc);
            for (int i = this._drawItemStartIndex; i < this._drawItemStartIndex + this._drawItemCount; i++)
            {
                // Skips indexes outside the list, such as a start index still left from before the
                // list was replaced with fewer deals.
                if (i >= 0 && i <= this._dealList.Count - 1)
                {
                    // Items fill column by column: with 22 rows per column, window index 25 goes
                    // to grid column 1, row 3.
                    var index = i - this._drawItemStartIndex;
                    int colOffset = index / this._itemCountPerCol;
                    int itemOffset = index % this._itemCountPerCol;
                    this.RenderItem(dc, this._dealList[i], RowHeight * itemOffset, colOffset);
                }
            }
        }

        /// <summary>
        /// Right-aligns each field in its sub-column: x = sub-column start + width - text width,
        /// shifted right by whole grid columns. For example, a 30-pixel price (start 50, width 55)
        /// in grid column 1 with _colWidth 200 gives 50 + 55 - 30 + 200 = 275, drawn at 278 after
        /// Gap.
        /// </summary>
        private void RenderItem(DrawingContext dc, Deal deal, double startY, int colOffset)
        {
            for (int i = 0; i < _columns.Length; i++)
            {
                string text = deal[this._columns[i]];
                var ft = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, fontTypeface, FontSize,
                                           deal.GetBrush(this._columns[i]));
                double length = ft.Width;

                double startX = this.GetColumnStarX(i) + this.GetColumnWidth(i) - length + colOffset * this._colWidth;
                if (startX < 0)
                {
                    startX = 0;
                }
                dc.DrawText(ft, new Point(startX + Gap, startY + 2));
            }
        }

        private void InitLayout()
        {
            this._totalWidth = this.ActualWidth;
            this._totalHeight = this.ActualHeight;
        }

        private void DrawBackground(DrawingContext dc)
        {
            // When the resource is not found, no background is painted.
            var background = TryFindResource("QuoteBackgroundBrush") as Brush;
            if (background != null)
            {
                var rect = new Rect()
                               {
                                   Location = new Point(0, 0),
                                   Width = this._totalWidth,
                                   Height = this._totalHeight
                               };
                dc.DrawRectangle(background, null, rect);
            }
        }

        /// <summary>
        /// 列应该显示的数目
        /// </summary>
        private void InitDrawRegion()
        {
            // Worked example: height 400 gives 22 rows; width 1000 fits 5 columns of 196, the 20
            // pixels left over give each column 4 more, so _colWidth becomes 200.
            this._itemCountPerCol = (int)(this._totalHeight / RowHeight);
            this._colWidth = this._columnWidth.Sum() + Gap * 2;
            this._colCount = (int)(this._totalWidth / this._colWidth);

            double surplus = this._totalWidth % this._colWidth; //以一列为标准，当前余下的宽度不够显示新的一个列，把余下的都分配给前面的列，这样所有数据列能均匀分布。
            this._colWidth += (int)(surplus / this._colCount);
            this.CalcColunmStartX();
            this._drawItemCount = this._itemCountPerCol * this._colCount;
            // If the whole list fits, it is shown from the start; otherwise, on the last page, the
            // window is anchored so the newest deal is the last one drawn, and in any other case
            // the index chosen by paging is kept.
            if (this._drawItemCount > this._dealList.Count)
            {
                this._drawItemCount = this._dealList.Count;
                this._drawItemStartIndex = 0;
            }
            else if (this._isLastPage)
            {
                this._drawItemStartIndex = this._dealList.Count - this._drawItemCount;
            }
            this.CalcIsLastPage();
        }

        private void DrawBorder(DrawingContext dc)
        {
            Pen pen = new Pen
                          {
                              Brush = new SolidColorBrush(Color.FromArgb(255, 222, 222, 222)),
                              Thickness = 0.2
                          };
            // Draws _colCount + 1 vertical lines at the grid column boundaries; the 0.5 offset
            // centres the thin line on a pixel.
            for (int i = 0; i <= this._colCount; i++)
            {
                dc.DrawLine(pen, new Point(this._colWidth * i + 0.5, 0),
                            new Point(this._colWidth * i + 0.5, this._totalHeight));
            }
        }

        private int GetColumnStarX(int i)
        {
            return this._columnStartX[i];
        }

        private int GetColumnWidth(int i)
        {
            return this._columnWidth[i];
        }

        /// <summary>
        /// Prefix sums of _columnWidth, giving {0, 50, 105, 160, 170}.
        /// </summary>
        private void CalcColunmStartX()
        {
            this._columnStartX = new int[this._columnWidth.Length];
            for (int i = 0; i < this._columnWidth.Length; i++)
            {
                this._columnStartX[i] = 0;
                for (int j = 0; j < i; j++)
                {
                    this._columnStartX[i] += this._columnWidth[j];
                }
            }
        }

        /// <summary>
        /// Clears the deals and returns to last-page mode, then passes the security code to the
        /// callback while still holding the lock; a non-null callback needs a non-null security.
        /// </summary>
        public void Init(Security security, SymDelegate callback)
        {
            lock (this._locked)
            {
                this._dealList.Clear();
                this._preDeal = null;
                this.RelatedSecurity = security;
                this._isLastPage = true;
                if (callback != null)
                {
                    callback(security.Code);
                }
                this.InvalidateVisual();
            }
        }

        private void CalcIsLastPage()
        {
            this._isLastPage = this._drawItemStartIndex + this._drawItemCount >= this._dealList.Count;
        }

        /// <summary>
        /// Moves back one screenful, clamped at 0; for example start 30 with 44 per screen becomes
        /// 0.
        /// </summary>
        public void DoPageUp()
        {
            if (this._drawItemStartIndex == 0)
            {
                return;
            }
            this._drawItemStartIndex -= this._drawItemCount;
            if (this._drawItemStartIndex < 0)
            {
                this._drawItemStartIndex = 0;
            }
            this.CalcIsLastPage();
            this.InvalidateVisual();
        }

        /// <summary>
        /// If one more screenful would reach the end, the window jumps to the final full page: with
        /// 100 deals, 44 per screen and start 20, 20 + 88 &gt;= 100 so start becomes 56.
        /// </summary>
        public void DoPageDown()
        {
            if (this._isLastPage)
            {
                return;
            }
            if (this._drawItemStartIndex + this._drawItemCount * 2 >= this._dealList.Count)
            {
                this._drawItemStartIndex = this._dealList.Count - this._drawItemCount;
            }
            else
            {
                this._drawItemStartIndex += this._drawItemCount;
            }
            this.CalcIsLastPage();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Ignores ticks with zero TotalByHand, ticks for another security and ticks whose Total
        /// does not exceed the previous deal's TotalNum, so repeated ticks are not added twice.
        /// While the user is viewing an earlier page no redraw is requested, so the view stays put.
        /// </summary>
        public void GotTick(Tick tick)
        {
            if (tick.TotalByHand != 0)
            {
                lock (this._locked)
                {
                    if (this.RelatedSecurity == null || this.RelatedSecurity.Code != tick.Code)
                    {
                        return;
                    }
                    if (!(this._preDeal != null && this._preDeal.TotalNum >= tick.Total))
                    {
                        var deal = new Deal(tick, this._preDeal, this.RelatedSecurity.PrevClose, this.RelatedSecurity);
                        this._dealList.Add(deal);
                        this._preDeal = deal;
                        if (this._isLastPage)
                        {
                            this.InvalidateVisual();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the whole list with the batch, keeping only entries whose TotalNum rises over
        /// the previous kept one. Only the first entry's code is checked against the security.
        /// _isLastPage is not reset here.
        /// </summary>
        public void GotSimpleTick(List<SimpleTick> list)
        {
            if (list != null && list.Count > 0)
            {
                lock (this._locked)
                {
                    if (this.RelatedSecurity == null)
                    {
                        return;
                    }
                    if (list[0].Code != this.RelatedSecurity.Code)
                    {
                        return;
                    }
                    this._dealList.Clear();
                    this._preDeal = null;
                    foreach (var tick in list)
                    {
                        if (!(this._preDeal != null && this._preDeal.TotalNum >= tick.TotalNum))
                        {
                            var deal = new Deal(tick, this._preDeal, this.RelatedSecurity.PrevClose, this.RelatedSecurity);
                            this._dealList.Add(deal);
                            this._preDeal = deal;
                        }
                    }
                    this.InvalidateVisual();
                }
            }
        }
    }
}
