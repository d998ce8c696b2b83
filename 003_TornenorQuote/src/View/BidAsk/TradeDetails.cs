/*
 * Keeps a list of trade records (Deal) for one security and draws the newest of them as
 * right-aligned text rows in five fixed-width columns. Init clears the list, binds the security
 * and calls back with its code; GotSimpleTick then rebuilds the list from a batch and GotTick
 * appends live pushes, both under one lock and both skipping ticks whose cumulative total has not
 * grown past the last record. Each Deal is built from the one before it and the security's
 * previous close. OnRender fits as many 16-pixel rows as the height allows and shows that many of
 * the latest records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Tornenor.Base.API;
using Tornenor.Base.Common;

namespace Tornenor.Quote.View.BidAsk
{
    internal class TradeDetails : FrameworkElement
    {
        private const double RowHeight = 16;
        private const double FontSize = 12;
        /// <summary>
        /// Records in arrival order, oldest first; rendering shows the tail of this list.
        /// </summary>
        public readonly List<Deal> _dealList = new List<Deal>();
        /// <summary>
        /// Guards the list, _preDeal and RelatedSecurity across Init and the two tick methods.
        /// </summary>
        private readonly object _locked = new object();
        private double _totalWidth;
        private double _totalHeight;
        /// <summary>
        /// Pixel widths per column; starts are running sums, so 50, 55, 55, 10, 20 gives starts 0,
        /// 50, 105, 160, 170.
        /// </summary>
        private readonly int[] _columnWidth = {50, 55, 55, 10, 20};
        private int[] _columnStartX;
        /// <summary>
        /// Used both as keys to read each Deal's text and to pick its brush; it needs as many
        /// entries as _columnWidth because RenderItem indexes the start and width arrays by the
        /// same position.
        /// </summary>
        private readonly string[] _columns = {"时间", "价格", "手数", "类型", "笔数"};
        private Typeface fontTypeface = new Typeface(new FontFamily("Arial"),
                                                     FontStyles.Normal,
                                                     FontWeights.SemiBold,
                                                     FontStretches.Normal);
        private int _drawItemCount;
        private int _drawItemStartIndex;
        /// <summary>
        /// Last record added; its TotalNum is the value a new tick must exceed, and it is passed
        /// into the next Deal.
        /// </summary>
        private Deal _preDeal;
        private Security RelatedSecurity { get; set; }

        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            // The size has to be read first because the background rectangle and the row count are
            // both derived from it.
            InitLayout();
            DrawBackground(dc);
            InitDrawRegion();
            // Row i is drawn at (i - start) * 16, so the oldest visible record sits at the top and
            // the newest at the bottom.
            for (int i = _drawItemStartIndex; i < _drawItemStartIndex + _drawItemCount; i++)
            {
                var deal = _dealList[i];
                RenderItem(dc, deal, (i - _drawItemStartIndex) * RowHeight);
            }
        }

        private void RenderItem(System.Windows.Media.DrawingContext dc, Deal deal, double startY)
        {
            for (int i = 0; i < _columns.Length; i++)
            {
                var text = deal[_columns[i]];
                var formattedText = new FormattedText(text,
                                                      System.Globalization.CultureInfo.CurrentCulture,
                                                      FlowDirection.LeftToRight,
                                                      fontTypeface,
                                                      FontSize,
                                                      deal.GetBrush(_columns[i]));
                var width = formattedText.Width;
                // Right-aligns text in its column: x is the column's right edge minus the text
                // width, clamped to 0 so text wider than the first column does not start left of
                // the control.
                var x = GetColumnStarX(i) + GetColumnWidth(i) - width;
                if (x < 0)
                {
                    x = 0;
                }
                dc.DrawText(formattedText,
                            new Point()
                            {
                                X = x,
                                Y = startY
                            });
            }
        }

        private void InitLayout()
        {
            _totalWidth = ActualWidth;
            _totalHeight = ActualHeight;
            CalcColunmStartX();
        }

        private void DrawBackground(System.Windows.Media.DrawingContext dc)
        {
            // If the resource cannot be found, nothing is painted behind the rows.
            var brush = TryFindResource("QuoteBackgroundBrush") as Brush;
            if (brush != null)
            {
                var rect = new System.Windows.Rect
                    {
                        Location = new Point()
                            {
                                X = 0,
                                Y = 0
                            },
                        Width = _totalWidth,
                        Height = _totalHeight
                    };
                dc.DrawRectangle(brush, null, rect);
            }
        }

        private void InitDrawRegion()
        {
            CalcColunmStartX();
            // A height of 200 gives 12 rows (200 / 16 = 12.5, truncated); with 30 records the
            // start index is 18, showing records 18 to 29, while with 5 records all five are shown
            // from index 0.
            _drawItemCount = (int) (_totalHeight/RowHeight);
            if (_drawItemCount > _dealList.Count)
            {
                _drawItemCount = _dealList.Count;
                _drawItemStartIndex = 0;
            }
            else
            {
                _drawItemStartIndex = _dealList.Count - _drawItemCount;
            }
        }

        private int GetColumnStarX(int i)
        {
            return _columnStartX[i];
        }

        private int GetColumnWidth(int i)
        {
            return _columnWidth[i];
        }

        /// <summary>
        /// Each column start is the sum of the widths of the columns before it.
        /// </summary>
        private void CalcColunmStartX()
        {
            _columnStartX = new int[_columnWidth.Length];
            for (int i = 0; i < _columnWidth.Length; i++)
            {
                _columnStartX[i] = 0;
                for (int j = 0; j < i; j++)
                {
                    _columnStartX[i] += _columnWidth[j];
                }
            }
        }

        public void GotTick(Tick tick, bool isAutoPush)
        {
            // Only pushed ticks with a nonzero TotalByHand are used; requested ticks and ticks
            // whose TotalByHand is zero are ignored.
            if (isAutoPush && (tick.TotalByHand != 0))
            {
                lock (_locked)
                {
                    // Ticks for another code, or arriving before Init has bound a security, are
                    // dropped.
                    if (RelatedSecurity == null || RelatedSecurity.Code != tick.Code)
                    {
                        return;
                    }
                    // A tick is appended only when its Total exceeds the last record's TotalNum,
                    // so ticks with an equal or smaller total are dropped; the first tick after a
                    // reset is always accepted.
                    if (_preDeal == null || (_preDeal.TotalNum < tick.Total))
                    {
                        var deal = new Deal(tick, _preDeal, RelatedSecurity.PrevClose, RelatedSecurity);
                        _dealList.Add(deal);
                        _preDeal = deal;
                        InvalidateVisual();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all records with the batch; only the first element's code is compared with the
        /// bound security. A null or empty list leaves the current records unchanged.
        /// </summary>
        public void GotSimpleTick(List<SimpleTick> list)
        {
            if (list != null && list.Count > 0)
            {
                lock (_locked)
                {
                    if (RelatedSecurity == null)
                    {
                        return;
                    }
                    if (list[0].Code != RelatedSecurity.Code)
                    {
                        return;
                    }
                    _dealList.Clear();
                    _preDeal = null;
                    foreach (var tick in list)
                    {
                        // Same growth filter as GotTick, here on TotalNum: totals 100, 100, 150
                        // keep the first and third ticks.
                        if (_preDeal == null || (_preDeal.TotalNum < tick.TotalNum))
                        {
                            var deal = new Deal(tick, _preDeal, RelatedSecurity.PrevClose, RelatedSecurity);
                            _dealList.Add(deal);
                            _preDeal = deal;
                        }
                    }
                    // The control is redrawn once after the whole batch rather than once per tick.
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// The records are cleared and the new security bound before the callback gets its code, so
        /// data handled afterwards by GotTick or GotSimpleTick is checked against the new code; the
        /// callback runs while the lock is held.
        /// </summary>
        public void Init(Security security, SymDelegate callback)
        {
            lock (_locked)
            {
                _dealList.Clear();
                _preDeal = null;
                RelatedSecurity = security;
                if (callback != null)
                {
                    callback(security.Code);
                }
                InvalidateVisual();
            }
        }
    }
}
