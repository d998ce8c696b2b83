/*
 * Draws a quote table on a WPF Canvas, with a header row, one QuoteRow per security, sorting by
 * column, row selection and column resizing. The first two columns stay fixed while the rest
 * scroll sideways. Three pairs of values hold the view state: BeginColIdx/EndColIdx mark the
 * visible scrolling columns, BeginRowId/EndRowId mark the visible rows, and CurRowId is the
 * selected row's index in _quoteRowList. Init must run after the owning QuoteGroup exists, because
 * selection and tooltips go through it. Ticks arrive through GotTick, which updates a row and
 * re-sorts when a sort column is active. Mouse and key handlers change the view state, recompute
 * column positions or the selection, and call InvalidateVisual so OnRender redraws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Quote.Core;

namespace Tornenor.Quote.View.QuoteGroup
{
    public class QuoteList : Canvas
    {
        /// <summary>
        /// Sort order for SortField; Desc puts larger values or later codes first.
        /// </summary>
        public enum Direction
        {
            Desc,
            Asc
        }

        /// <summary>
        /// States of the mouse state machine. Hovering a header divider gives
        /// EMouseMoveHeaderDivision, a left press there gives EMouseDownHeaderDivision, and mouse
        /// up or leaving the control returns to EMouseNone.
        /// </summary>
        public enum EMouseState
        {
            EMouseNone,
            EMouseMoveHeader,
            EMouseMoveHeaderDivision,
            EMouseDownHeaderDivision,
            EMouseMoveContent
        }

        /// <summary>
        /// Height in pixels of the header band; y values below this map to the header in
        /// MousePosRowId.
        /// </summary>
        public const int HeaderHeight = 30;

        /// <summary>
        /// Fixed pixel height of every data row; the number of visible rows and the row under the
        /// mouse both come from it.
        /// </summary>
        public const int RowHeight = 28;
        /// <summary>
        /// Gap between header and content; it is 0 but still part of the content-height and
        /// hit-test formulas.
        /// </summary>
        public const int HeaderContentSpanHeight = 0;

        //最左要锁列数
        public const int LockColCount = 2;

        /// <summary>
        /// Marker returned by MousePosRowId for a point in the header; it is negative so it can
        /// never equal a real row index.
        /// </summary>
        private const int _headerRowId = -999;
        /// <summary>
        /// Static, so one lock is shared by every QuoteList instance; it guards the size-change
        /// recalculation.
        /// </summary>
        private static readonly object Locked = new object();
        /// <summary>
        /// Static lock held while GotTick re-sorts and adjusts the selection.
        /// </summary>
        private static readonly object LockedSort = new object();

        /// <summary>
        /// Rows in display order; a row's position in this list is its RowId, and all row indexes
        /// in this class point into it.
        /// </summary>
        public readonly List<QuoteRow> _quoteRowList;
        /// <summary>
        /// Lookup from security code to its row, so GotTick can find a row without scanning the
        /// list.
        /// </summary>
        private readonly Dictionary<string, QuoteRow> _symbolMapQuoteRow;

        /// <summary>
        /// Securities in insertion order; ContainSecurity and GetCount use this list and never the
        /// rows.
        /// </summary>
        private readonly List<Security> _securityList;

        /// <summary>
        /// Pixel width of each column, indexed in parallel with ColumNames (24 entries each).
        /// Dragging a header divider writes new values into it at run time.
        /// </summary>
        public readonly int[] ColumnWidth =
        {
            60, 90, //Quote_Symbol, Quote_Name
            70, 70, 70, //Quote_New, Quote_Increase, Quote_Current
            70, 70, 70, 70, //Quote_Bid, Quote_BidSize, Quote_Ask, Quote_AskSize
            70, //Quote_Total
            80, 65, 70, 70, //Quote_Amount, Quote_Risefall, Quote_Turnover, Quote_QuantityRatio
            70, 70, 70, 70, //Quote_Amplitude, Quote_Avgprice, Quote_Open, Quote_High
            70, 70, 80, //Quote_Low, Quote_Preclose, Quote_CurrencyShare
            80, //Quote_TotalShare
            80, 80 //Quote_CurrencyMarketValue, Quote_TotalMarketValue
        };

        /// <summary>
        /// Left x of each column, rebuilt by CalcColunmStartX; it stays null until Init or a column
        /// change runs that method.
        /// </summary>
        public double[] ColumnStartX = null;

        /// <summary>
        /// Resource keys of the column titles; DrawHeader looks up the shown text with
        /// CoreResource.GetString, and SortField holds one of these keys.
        /// </summary>
        public string[] ColumNames =
        {
            "Quote_Symbol", "Quote_Name",
            "Quote_New", "Quote_Increase", "Quote_Current", "Quote_Bid",
            "Quote_BidSize", "Quote_Ask", "Quote_AskSize", "Quote_Total",
            "Quote_Amount", "Quote_Risefall", "Quote_Turnover", "Quote_QuantityRatio",
            "Quote_Amplitude", "Quote_Avgprice", "Quote_Open", "Quote_High",
            "Quote_Low", "Quote_Preclose", "Quote_CurrencyShare", "Quote_TotalShare",
            "Quote_CurrencyMarketValue", "Quote_TotalMarketValue"
        };

        /// <summary>
        /// Header band: 5 px inset on both sides, HeaderHeight tall; set on every size change.
        /// </summary>
        public Rect HeaderRect { get; set; }
        /// <summary>
        /// Area below the header where rows are drawn; its height is 0 when the control is shorter
        /// than the header.
        /// </summary>
        public Rect ContentRect { get; set; }
        /// <summary>
        /// Hit and draw areas of the four scroll arrows, all 16x16 and placed by the SizeChanged
        /// handler.
        /// </summary>
        private Rect _leftArrowRect { get; set; }
        private Rect _rightArrowRect { get; set; }
        private Rect _upRollArrowRect { get; set; }
        private Rect _downRollArrowRect { get; set; }

        /// <summary>
        /// Owning container; it draws the selection rectangle and shows tooltips. Set only by Init.
        /// </summary>
        private QuoteGroup _quoteGroup = null;

        //当前显示的表格头部第一个字符的索引
        public int BeginColIdx = 2; //默认从第2列开始（第一列是固定的：合约；第二列是：合约名称）
        //当前显示的表格尾部最后一个字符的索引
        public int EndColIdx = 2;
        /// <summary>
        /// Last seen size; the SizeChanged handler redoes layout only when one of these differs.
        /// </summary>
        private double _oldHeight = -1;
        private double _oldWidth = -1;
        /// <summary>
        /// Draw paints only the background until Init sets this.
        /// </summary>
        private bool _isInited = false;

        //当前显示的合约的第一行索引
        public int BeginRowId = 0;
        //当前显示的合约的最后一行索引
        public int EndRowId = 0;
        /// <summary>
        /// Whole rows that fit in ContentRect: floor(ContentRect.Height / RowHeight).
        /// </summary>
        private int _visibleRowsCount;

        //当前选择行所有者ID（不是行索引）
        private int CurRowId { get; set; }

        /// <summary>
        /// Market identifier set by callers; nothing in this class reads it.
        /// </summary>
        public ushort MarketType { get; set; }

        public QuoteList()
        {
            // Handlers are wired here once, so they stay attached for the control's lifetime.
            _quoteRowList = new List<QuoteRow>();
            _symbolMapQuoteRow = new Dictionary<string, QuoteRow>();
            _securityList = new List<Security>();

            _isInited = false;
            CurRowId = -1;

            BeginRowId = 0;
            EndRowId = 0;

            MouseMove += QuoteList_MouseMove;
            MouseDown += QuoteList_MouseDown;
            MouseLeftButtonDown += QuoteList_MouseLeftButtonDown;
            MouseRightButtonDown += QuoteList_MouseRightButtonDown;
            MouseUp += QuoteList_MouseUp;
            MouseLeave += QuoteList_MouseLeave;
            MouseWheel += QuoteList_MouseWheel;
            // A second MouseLeftButtonDown handler that catches double clicks.
            // QuoteList_MouseLeftButtonDown is subscribed first and also runs on the second click,
            // so a double click on a row selects it before OpenTrend runs.
            MouseLeftButtonDown += (sender, args) =>
            {
                if (args.ClickCount == 2)
                {
                    QuoteList_MouseDoubleClick(args);
                    args.Handled = true;
                }
            };
            // Rebuilds the layout when the actual size changes. Example: ActualHeight 330 gives a
            // content height of 300, so _visibleRowsCount = 300 / 28 = 10.
            SizeChanged += (sender, e) =>
            {
                lock (Locked)
                {
                    bool reDraw = false;
                    if (ActualHeight != _oldHeight)
                    {
                        _oldHeight = ActualHeight;
                        reDraw = true;
                    }
                    if (ActualWidth != _oldWidth)
                    {
                        _oldWidth = ActualWidth;
                        reDraw = true;
                    }
                    if (reDraw)
                    {
                        // The header is rebuilt even when the content height is not positive, so
                        // the header still has a rect on a very short control.
                        HeaderRect = new Rect(5, 0, ActualWidth - 10, HeaderHeight);
                        
                        var height = ActualHeight - HeaderHeight - HeaderContentSpanHeight;
                        if (height > 0)
                        {
                            ContentRect = new Rect(0, HeaderHeight, ActualWidth, ActualHeight - HeaderHeight - HeaderContentSpanHeight);
                            // The left arrow has a fixed x of 124, which falls inside the Name
                            // column header (x 65 to 155 with the default widths). The other three
                            // arrows are 2 px in from the header's right edge: one in the header
                            // and two at the top and bottom of the content.
                            _leftArrowRect = new Rect(124, 7, 16, 16);
                            _rightArrowRect = new Rect(HeaderRect.X + HeaderRect.Width - 16 - 2, 7, 16, 16);
                            _upRollArrowRect = new Rect(HeaderRect.X + HeaderRect.Width - 16 - 2, 7 + HeaderHeight, 16, 16);
                            _downRollArrowRect = new Rect(HeaderRect.X + HeaderRect.Width - 16 - 2, ContentRect.Y + ContentRect.Height - 20, 16, 16);
                            _visibleRowsCount = (int)(ContentRect.Height / RowHeight);
                            // The row window must be set before rows are re-initialized and
                            // columns recounted, so rows are laid out against the new BeginRowId.
                            AdjustRowIdToShowBySizeChange();
                            foreach (QuoteRow row in _quoteRowList)
                            {
                                row.Init(HeaderRect.Width);
                            }
                            // Called with offset 0 so the visible column range is recomputed for
                            // the new width without scrolling.
                            AdjustBeginEndIdx();

                        }
                        else
                        {
                            ContentRect = new Rect(0, HeaderHeight, ActualWidth, 0);
                        }

                        // Runs even when the content is collapsed; SetSelectedRect then gets an
                        // empty rect when the selection is outside the window.
                        SetSelectedRect();
                    }
                }
            };

            // Every 3 seconds on the UI thread, Timer_Tick clears cell color changes, so a tick's
            // highlight lasts until the next timer tick.
            _timer = new DispatcherTimer();
            _timer.Tick += Timer_Tick;
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 3000);
            _timer.Start();
        }

        /// <summary>
        /// Takes the container and sets up columns and rows. It depends on HeaderRect and
        /// _visibleRowsCount from an earlier size change; before that, EndRowId can come out
        /// negative and rows are initialized with width 0.
        /// </summary>
        public void Init(QuoteGroup container)
        {
            _quoteGroup = container;
            mouseState = EMouseState.EMouseNone;
            // ColumnStartX must exist before rows are initialized and before anything is drawn or
            // hit-tested.
            CalcColunmStartX();

            foreach (var row in _quoteRowList)
            {
                row.Init(HeaderRect.Width);
            }
            BeginRowId = 0;
            EndRowId = Math.Min(_visibleRowsCount - 1, _quoteRowList.Count - 1);
            _isInited = true;
            InvalidateVisual();
        }

        private DispatcherTimer _timer;

        /// <summary>
        /// Resets each row that reports a cell color change and redraws once if at least one row
        /// was reset.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            bool changed = false;
            foreach (QuoteRow row in _quoteRowList)
            {
                if (row.HasCellColorChange())
                {
                    row.ResetRow();
                    changed = true;
                }
            }

            if (changed)
            {
                InvalidateVisual();
            }

        }


        /// <summary>
        /// Sends a tick to the row for its code; ticks for codes not in the table are ignored. With
        /// an active sort column the whole list is re-sorted on every tick, and any exception is
        /// swallowed, so the rest of the table stays as it was.
        /// </summary>
        public void GotTick(Tick tick, bool isAutoPush)
        {
            try
            {
                QuoteRow quoteRow = GetQuoteRow(tick.Code);
                if (null == quoteRow)
                    return;
                quoteRow.GotTick(tick, isAutoPush);

                if (null != SortField)
                {
                    lock (LockedSort)
                    {
                        // sortFlag false keeps the current row window instead of scrolling to the
                        // selection, so the view does not jump on each tick.
                        Sort(SortField, false);

                        // A selection that the re-sort moved out of the visible rows is cleared.
                        if (CurRowId < BeginRowId || CurRowId > EndRowId)
                        {
                            SetRowSelect(-1);
                        }

                        // The cached current security is pushed again because the sort may have
                        // moved which row CurRowId points to.
                        SetCacheCurSecurity();                      
                        if (CurRowId != -1)
                        {
                            if (CurRowId < BeginRowId || CurRowId > EndRowId)
                            {
                                AdjustRowIdToShow();

                                InvalidateVisual();

                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends a security and its row at the end (RowId = current count). A code already
        /// present is ignored, so codes stay unique across the three collections. No redraw is
        /// triggered here.
        /// </summary>
        public void AddSecurity(Security security)
        {
            var symbol = security.Code;
            if (ContainSecurity(symbol))
                return;

            _securityList.Add(security);
            var quoteRow = new QuoteRow(this, security, _quoteRowList.Count);
            _quoteRowList.Add(quoteRow);
            _symbolMapQuoteRow.Add(symbol, quoteRow);
        }

        /// <summary>
        /// Removes a security from all three collections, renumbers the rows, jumps the view back
        /// to the top and redraws.
        /// </summary>
        public void RemoveSecurity(Security security)
        {
            var symbol = security.Code;
            if (!ContainSecurity(symbol))
                return;

            _securityList.Remove(security);
            _symbolMapQuoteRow.Remove(symbol);
            for (var i = 0; i < _quoteRowList.Count; i++)
            {
                if (_quoteRowList[i].RelatedSecurity.Code == symbol)
                {
                    _quoteRowList.RemoveAt(i);
                    break;
                }
            }
            // Rows after the removed one shift down by one, so RowId is rewritten to match the
            // list index.
            for (var i = 0;  i < _quoteRowList.Count; ++i)
            {
                var quoteRow = _quoteRowList[i];
                quoteRow.RowId = i;
            }
            BeginRowId = 0;
            EndRowId = Math.Min(_visibleRowsCount - 1, _quoteRowList.Count - 1);
            // The selection is kept if it still falls in the new top window; otherwise the last
            // visible row is selected. When the list becomes empty, EndRowId is -1 and the
            // selection becomes -1.
            SetRowSelect(CurRowId >= BeginRowId && CurRowId <= EndRowId ? CurRowId : EndRowId);
            foreach (var row in _quoteRowList)
            {
                row.InitPos();
            }

            InvalidateVisual();
        }

        /// <summary>
        /// Empties the collections and the selection only; scroll indexes and column state keep
        /// their values and no redraw is triggered.
        /// </summary>
        public void Clear()
        {
            _quoteRowList.Clear();
            _symbolMapQuoteRow.Clear();
            _securityList.Clear();
            CurRowId = -1;
        }

        /// <summary>
        /// Linear scan of _securityList by code.
        /// </summary>
        private bool ContainSecurity(string symbol)
        {
            return null != _securityList.FirstOrDefault(s => s.Code == symbol);
        }

        private QuoteRow GetQuoteRow(string symbol)
        {
            QuoteRow row;
            if (_symbolMapQuoteRow.TryGetValue(symbol, out row))
            {
                return row;
            }
            return null;
        }

        /// <summary>
        /// Returns null when nothing is selected or when CurRowId points past the end of the row
        /// list.
        /// </summary>
        public Security GetCurSecurity()
        {
            if (CurRowId == -1)
                return null;
            if (CurRowId >= _quoteRowList.Count)
                return null;

            return _quoteRowList[CurRowId].RelatedSecurity;
        }

        /// <summary>
        /// Both getters return a new list in the current display (sort) order, so callers can
        /// change it without affecting the table.
        /// </summary>
        public System.Collections.IEnumerator GetSecurityEnumerator()
        {
            var result = _quoteRowList.Select(row => row.RelatedSecurity).ToList();
            return result.GetEnumerator();
        }

        public List<Security> GetSortSecurityList()
        {
            var result = _quoteRowList.Select(row => row.RelatedSecurity).ToList();
            return result;
        }

        /// <summary>
        /// Equals the row count, because AddSecurity and RemoveSecurity change both lists together.
        /// </summary>
        public int GetCount()
        {
            return _securityList.Count;
        }

        /// <summary>
        /// Publishes the selected security (or null) to the shared quote cache; it is called after
        /// every selection change.
        /// </summary>
        public void SetCacheCurSecurity()
        {
            QuoteCacheInstance.Instance().CurSecurity = GetCurSecurity();
        }

        private string SortField { get; set; }
        private Direction SortDirection { get; set; }

        /// <summary>
        /// Sorts rows by a column and keeps the same instrument selected. The Symbol column
        /// compares codes by ordinal string order. Other columns compare the cell's numeric Value,
        /// and a missing value counts as 0. List.Sort is not stable, so rows with equal values may
        /// swap on each re-sort.
        /// </summary>
        private void Sort(string colname, bool sortFlag = true)
        {
            // The selected row object is captured before sorting, because its index changes during
            // the sort.
            QuoteRow selectedRow = CurRowId >= 0 && CurRowId < _quoteRowList.Count ? _quoteRowList[CurRowId] : null;
            _quoteRowList.Sort((row1, row2) =>
            {
                if (colname == "Quote_Symbol")
                {
                    if (Direction.Desc == SortDirection)
                    {
                        if (string.Compare(row1.RelatedSecurity.Code, row2.RelatedSecurity.Code, StringComparison.Ordinal) < 0)
                        {
                            return 1;
                        }
                        if (string.Compare(row1.RelatedSecurity.Code, row2.RelatedSecurity.Code, StringComparison.Ordinal) > 0)
                        {
                            return -1;
                        }
                        return 0;
                    }
                    if (string.Compare(row1.RelatedSecurity.Code, row2.RelatedSecurity.Code, StringComparison.Ordinal) > 0)
                    {
                        return 1;
                    }
                    if (string.Compare(row1.RelatedSecurity.Code, row2.RelatedSecurity.Code, StringComparison.Ordinal) < 0)
                    {
                        return -1;
                    }
                    return 0;
                }
                // Null values count as 0, so rows without data sit among real zeros instead of at
                // one end.
                var value1 = row1[colname].Value ?? 0;
                var value2 = row2[colname].Value ?? 0;
                if (Direction.Desc == SortDirection)
                {
                    if (value1 < value2)
                    {
                        return 1;
                    }
                    if (value1 > value2)
                    {
                        return -1;
                    }
                    return 0;
                }
                if (value1 > value2)
                {
                    return 1;
                }
                if (value1 < value2)
                {
                    return -1;
                }
                return 0;
            });
            // After sorting, RowId is reassigned to match the new order. CurRowId is moved to the
            // selected row's new index, so the highlight follows the same instrument.
            for (int i = 0; i < _quoteRowList.Count; ++i)
            {
                QuoteRow quoteRow = _quoteRowList[i];
                quoteRow.RowId = i;
                quoteRow.InitPos();
            }
            if (selectedRow != null)
            {
                CurRowId = selectedRow.RowId;
            }

            // Only user-started sorts move the window; with CurRowId -1 that means a jump back to
            // the top.
            if (sortFlag)
            {
                AdjustRowIdToShow();
            }
            if (selectedRow != null)
            {
                SetSelectedRect();
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Clears the selection before sorting, so a user sort always ends with nothing selected
        /// and, through AdjustRowIdToShow, the view at the first row.
        /// </summary>
        public void SortByField(string colname, Direction direction = Direction.Desc)
        {
            SortDirection = direction;
            SortField = colname;
            SetRowSelect(-1);

            Sort(colname);
        }

        /// <summary>
        /// Drawing errors are swallowed, so a failed render leaves the control partly drawn instead
        /// of raising.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            try
            {
                Draw(dc);
            }
            catch (Exception)
            {
            }
        }

        
        /// <summary>
        /// Paints the background first, so an uninitialized control still shows its background. It
        /// then draws the header and only the rows in BeginRowId..EndRowId; the count check skips
        /// indexes past the end of the list.
        /// </summary>
        public void Draw(DrawingContext dc)
        {
            // A theme resource wins when present; otherwise the default quote background color is
            // used.
            Brush bg = TryFindResource("QuoteBackgroundBrush") as Brush
                        ?? DrawingColors.GetBrush(DrawingColors.QuoteBackground);

            dc.DrawRectangle(bg, null, ContentRect);
            if (!_isInited)
                return;

            DrawHeader(dc);

            if (ContentRect.Height > 0)
            {
                for (int row = BeginRowId; row <= EndRowId; ++row)
                {
                    if (row <= _quoteRowList.Count - 1)
                        _quoteRowList[row].Draw(dc);
                }
            }
        }

        /// <summary>
        /// Draws titles only for columns that IsColumnShow allows. Symbol and Name are left-aligned
        /// with the sort arrow after the text. Other columns are right-aligned to the column's
        /// right edge, and the arrow takes the last 8 px. Scroll arrows appear only when there is
        /// more to scroll to in that direction.
        /// </summary>
        private void DrawHeader(DrawingContext dc)
        {
            SolidColorBrush headerColor = CoreResource.FindRsource("QuoteFieldBarBrush") as SolidColorBrush;
            dc.DrawRectangle(headerColor, null, HeaderRect);
            for (int i = 0; i < ColumNames.Count(); ++i)
            {
                if (IsColumnShow(i))
                {
                    var color = CoreResource.FindRsource("QuoteFieldBrush") as SolidColorBrush;
                    var text = CoreResource.GetString(ColumNames[i]);
                    FormattedText formattedText = new FormattedText(
                                                    text,
                                                    CultureInfo.CurrentCulture,
                                                    FlowDirection.LeftToRight,
                                                    new Typeface(new FontFamily("SimSun"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                                                    16,
                                                    color);
                    if (ColumNames[i] == "Quote_Symbol" || ColumNames[i] == "Quote_Name")
                    {
                        dc.DrawText(formattedText, new Point(ColumnStartX[i], 5));
                        if (SortField == ColumNames[i])
                        {
                            if (Direction.Asc == SortDirection)
                            {
                                dc.DrawImage(_arrowUpImg, new Rect(ColumnStartX[i] + formattedText.Width, 7, 8, 16));
                            }
                            else if (Direction.Desc == SortDirection)
                            {
                                dc.DrawImage(_arrowDownImg, new Rect(ColumnStartX[i] + formattedText.Width, 7, 8, 16));
                            }
                        }
                    }
                    else
                    {
                        // Example: a column starting at 155 with width 70 has its title end at
                        // x=225, or at 217 when it is the sort column.
                        double posX = ColumnStartX[i] + ColumnWidth[i];
                        if (SortField == ColumNames[i])
                        {
                            posX -= 8;
                            if (Direction.Asc == SortDirection)
                            {
                                dc.DrawImage(_arrowUpImg, new Rect(posX, 7, 8, 16));
                            }
                            else if (Direction.Desc == SortDirection)
                            {
                                dc.DrawImage(_arrowDownImg, new Rect(posX, 7, 8, 16));
                            }
                        }
                        dc.DrawText(formattedText, new Point(posX - formattedText.Width, 5));
                    }
                }
            }
            // More columns lie to the left when the first scrolling column is past index 2, and
            // more lie to the right when the last shown column is not the final one.
            if (BeginColIdx > 2)
            {
                dc.DrawImage(_arrowLeftImg, _leftArrowRect);
            }
            if (EndColIdx < ColumNames.Length - 1)
            {
                dc.DrawImage(_arrowRightImg, _rightArrowRect);
            }
            if (BeginRowId > 0)
            {
                dc.DrawImage(_arrowRollUpImg, _upRollArrowRect);
            }
            if (EndRowId < _quoteRowList.Count - 1)
            {
                dc.DrawImage(_arrowRollDownImg, _downRollArrowRect);
            }
        }

        //根据左右移动箭头，按offset偏移量，计算表格头部和最右端字符的坐标值
        private void AdjustBeginEndIdx(int offset = 0)
        {
            // Scrolling past either end is refused before any state changes.
            if (offset < 0 && BeginColIdx <= LockColCount)
                return;
            if (offset > 0 && EndColIdx >= ColumNames.Length - 1)
                return;

            var oldBeginColIdx = BeginColIdx;
            var oldEndColIdx = EndColIdx;

            BeginColIdx += offset;
            
            // Fills the width after the locked columns, less 26 px, with whole columns from
            // BeginColIdx on. Example: ActualWidth 500 gives 474 - 150 = 324; columns 2 to 5 take
            // 280, and column 6 (70) no longer fits, so EndColIdx = 5.
            double width = ActualWidth - 26;

            for (int i = 0; i < LockColCount; ++i)
            {
                width -= ColumnWidth[i];
            }
            int itr = BeginColIdx;
            while (true)
            {
                // A column that would use the last pixel exactly also counts as not fitting,
                // because the test is <= 0.
                if (width - ColumnWidth[itr] <= 0)
                {
                    --itr;
                    break;
                }
                width -= ColumnWidth[itr];
                if (itr >= ColumNames.Length - 1)
                    break;
                ++itr;
            }
            EndColIdx = itr;
            // Column positions and row layouts are rebuilt only when the range changed, but a
            // redraw happens either way.
            if (oldBeginColIdx != BeginColIdx || oldEndColIdx != EndColIdx)
            {
                CalcColunmStartX();

                foreach (var row in _quoteRowList)
                {
                    row.Init(HeaderRect.Width);
                }
                SetSelectedRect();
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Places shown columns left to right from x=5, with no gaps. Example with BeginColIdx 2:
        /// column 0 at 5, column 1 at 65, column 2 at 155. Hidden columns get column 0's x (5), so
        /// hit tests must also check IsColumnShow or the visible range.
        /// </summary>
        private void CalcColunmStartX()
        {
            ColumnStartX = new double[ColumnWidth.Length];
            double preRight = 5;
            for (int i = 0; i < ColumnWidth.Length; ++i)
            {
                if (IsColumnShow(i))
                {
                    ColumnStartX[i] = preRight;
                    preRight = ColumnStartX[i] + ColumnWidth[i];
                }
                else
                {
                    ColumnStartX[i] = ColumnStartX[0];
                }
            }
        }

        /// <summary>
        /// The two locked columns are always shown; the rest are shown only inside
        /// BeginColIdx..EndColIdx.
        /// </summary>
        public bool IsColumnShow(int index)
        {
            if (index < 2 || (index >= 2 && index >= BeginColIdx && index <= EndColIdx))
                return true;
            return false;
        }

        /// <summary>
        /// Bounds are inclusive on all four edges.
        /// </summary>
        private bool IsInRect(Point pos, Rect rect)
        {
            if (pos.X >= rect.X && pos.X <= rect.X + rect.Width &&
                        pos.Y >= rect.Y && pos.Y <= rect.Y + rect.Height)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scrolls the row window just enough to bring the selection into view and returns whether
        /// it moved. No selection resets the window to the top. A selection above the window puts
        /// it at the top, and a selection below puts it at the bottom. Example: 10 visible rows, 50
        /// rows, CurRowId 25 gives BeginRowId 16 and EndRowId 25.
        /// </summary>
        private bool AdjustRowIdToShow()
        {
            if (_quoteRowList.Count == 0)
                return false;
            bool changed = false;
            int visibleRowsCount = _visibleRowsCount;
            if (CurRowId < 0)
            {
                BeginRowId = 0;
                EndRowId = Math.Min(visibleRowsCount - 1, _quoteRowList.Count - 1);
                changed = true;
            }
            else if (CurRowId < BeginRowId)
            {
                BeginRowId = CurRowId;
                EndRowId = CurRowId + Math.Min(visibleRowsCount - 1, _quoteRowList.Count - 1);
                changed = true;
            }
            else if (CurRowId > EndRowId)
            {
                BeginRowId = CurRowId - Math.Min(visibleRowsCount - 1, _quoteRowList.Count - 1);
                EndRowId = CurRowId;
                changed = true;
            }
            // Rows are re-positioned only when the window moved, and callers use the return value
            // to decide whether to redraw.
            if (changed)
            {
                foreach (var row in _quoteRowList)
                {
                    row.InitPos();
                }
            }
            return changed;
        }

        /// <summary>
        /// Keeps the selection visible after a resize. A selection inside the first screenful shows
        /// the top; otherwise it becomes the last visible row. Example: 10 visible rows and
        /// CurRowId 14 give BeginRowId 5 and EndRowId 14.
        /// </summary>
        private void AdjustRowIdToShowBySizeChange()
        {
            if (_quoteRowList.Count == 0)
                return ;
            int visibleRowsCount = _visibleRowsCount;
            if (CurRowId < visibleRowsCount)
            {
                BeginRowId = 0;
                EndRowId = Math.Min(visibleRowsCount - 1, _quoteRowList.Count - 1);
            }
            else
            {
                EndRowId = CurRowId;
                BeginRowId = EndRowId - visibleRowsCount + 1;
            }
        }


        /// <summary>
        /// Public because the key events come from outside; this control subscribes to no key
        /// events itself. Left and Right scroll columns only when there is room, and Up and Down
        /// always mark the event handled.
        /// </summary>
        public void QuoteList_KeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                    if (BeginColIdx > LockColCount)
                    {
                        AdjustBeginEndIdx(-1);
                        e.Handled = true;
                    }
                    break;
                case Key.Right:
                    if (EndColIdx < ColumNames.Length - 1)
                    {
                        AdjustBeginEndIdx(1);
                        e.Handled = true;
                    }
                    break;
                case Key.Down:
                    DownMoveRow();
                    e.Handled = true;
                    break;
                case Key.Up:
                    UpMoveRow();
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }

        //当前鼠标的状态，及鼠标在表头时，鼠标的位置
        private EMouseState mouseState = EMouseState.EMouseNone;

        /// <summary>
        /// While a divider is held, every move resizes a column and skips all other hit testing.
        /// Otherwise it records which row is under the mouse, sets the cursor for header dividers,
        /// and shows a row's tooltip when the mouse is over that row's marked area.
        /// </summary>
        public void QuoteList_MouseMove(object sender, MouseEventArgs e)
        {
            if (null != _quoteGroup)
            {
                _quoteGroup.HideToolTip();
            }

            Point mousePos = e.GetPosition(this);
            if (EMouseState.EMouseDownHeaderDivision == mouseState)
            {
                //change column width
                MoveChangeColumnWidth(mousePos.X, curHeaderColumId);
                return;
            }

            mouseRowId = MousePosRowId(mousePos.Y);
            if (_headerRowId == mouseRowId)
            {
                int columId = MousePosHeaderDivisionColumId(mousePos);
                mouseState = EMouseState.EMouseMoveHeader;
                if (columId != -1)
                {
                    Cursor = Cursors.SizeWE;
                    mouseState = EMouseState.EMouseMoveHeaderDivision;
                    curHeaderColumId = columId;
                }
                else
                {
                    Cursor = Cursors.Arrow;
                }
            }
            else
            {
                mouseState = EMouseState.EMouseMoveContent;
                Cursor = Cursors.Arrow;

                if (null != _quoteGroup 
                    && mouseRowId >= 0 && mouseRowId < _quoteRowList.Count 
                    && _quoteRowList[mouseRowId].IsInMarkedPos(mousePos))
                {
                    _quoteGroup.ShowToolTip(_quoteRowList[mouseRowId].GetMarkedText());
                }
            }
        }

        /// <summary>
        /// Column whose left-edge divider is hovered; read while dragging.
        /// </summary>
        private int curHeaderColumId;
        /// <summary>
        /// Row under the mouse from the last move; the click handlers select this row instead of
        /// hit testing again.
        /// </summary>
        int mouseRowId = -1;
        /// <summary>
        /// Handles in priority order: start a divider drag, column scroll arrows, row scroll
        /// arrows, header sort, then row selection. The divider check comes first because the
        /// arrows and dividers lie inside the header.
        /// </summary>
        public void QuoteList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePos = e.GetPosition(this);
            if (mouseState == EMouseState.EMouseMoveHeaderDivision)
            {
                mouseState = EMouseState.EMouseDownHeaderDivision;
                return;
            }
            if (IsInRect(mousePos, _leftArrowRect) && BeginColIdx > LockColCount)
            {
                AdjustBeginEndIdx(-1);
                return;
            }

            if (IsInRect(mousePos, _rightArrowRect) && EndColIdx < ColumNames.Length - 1)
            {
                AdjustBeginEndIdx(1);
                return;
            }
            if (IsInRect(mousePos, _upRollArrowRect))
            {
                //move up     
                UpMoveRow();
                return;
            }
            if (IsInRect(mousePos, _downRollArrowRect))
            {
                //move down
                DownMoveRow();
                return;
            }

            if (mouseState == EMouseState.EMouseMoveHeader || mouseState == EMouseState.EMouseNone)
            {
                if (_headerRowId == MousePosRowId(mousePos.Y))
                {
                    int columnId = MousePosHeaderColumId(mousePos);
                    // The Name column cannot be sorted. Clicking the current sort column flips its
                    // direction; any other column starts descending.
                    if (columnId != -1 && ColumNames[columnId] != "Quote_Name")
                    {
                        if (SortField == ColumNames[columnId])
                        {
                            SortDirection = (Direction.Asc == SortDirection) ? Direction.Desc : Direction.Asc;
                        }
                        else
                        {
                            SortDirection = Direction.Desc;
                        }
                        SortByField(ColumNames[columnId], SortDirection);
                        return;
                    }
                }
            }

            if (mouseState == EMouseState.EMouseMoveContent)
            {
                SetRowSelect(mouseRowId);
            }
        }

        /// <summary>
        /// A right click also moves the selection to the hovered row.
        /// </summary>
        public void QuoteList_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mouseState == EMouseState.EMouseMoveContent)
            {
                SetRowSelect(mouseRowId);
            }
        }

        public void QuoteList_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Ends any divider drag.
        /// </summary>
        public void QuoteList_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mouseState = EMouseState.EMouseNone;
            this.Cursor = Cursors.Arrow;
        }

        public void QuoteList_MouseLeave(object sender, MouseEventArgs e)
        {
            mouseState = EMouseState.EMouseNone;
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Ignores double clicks on the row scroll arrows and on the header; elsewhere it asks the
        /// container to open the trend view for the current selection.
        /// </summary>
        public void QuoteList_MouseDoubleClick(MouseButtonEventArgs e)
        {
            Point mousePos = e.GetPosition(this);

            if (IsInRect(mousePos, _upRollArrowRect) || IsInRect(mousePos, _downRollArrowRect))
            {
                return;
            }

            if (_headerRowId != MousePosRowId(mousePos.Y) && null != _quoteGroup)
            {
                _quoteGroup.OpenTrend();
            }
        }

        /// <summary>
        /// Each wheel event moves the selection by exactly one row, whatever the delta size.
        /// </summary>
        public void QuoteList_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if(e.Delta > 0)
            {
                UpMoveRow();
            }
            else
            {
                DownMoveRow();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Maps a y coordinate to a list index. Example: y=100 with BeginRowId 4 gives 4 + 70 / 28
        /// = 6. Indexes outside the list map to row 0, so a click below the last row selects the
        /// first row.
        /// </summary>
        private int MousePosRowId(double mouseY)
        {
            if (mouseY < HeaderHeight)
            {
                return _headerRowId;
            }
            int rowId = BeginRowId + ((int)mouseY - HeaderHeight - HeaderContentSpanHeight) / RowHeight;
            if (rowId < 0) return 0;
            if (rowId >= _quoteRowList.Count) return 0;
            return rowId;
        }

        /// <summary>
        /// Finds a header divider within 4 px of a shown column's left edge. Locked columns are
        /// checked first, then the visible scrolling columns from right to left; -1 means none.
        /// </summary>
        private int MousePosHeaderDivisionColumId(Point pos)
        {
            int rowId = MousePosRowId(pos.Y);
            if (_headerRowId == rowId)
            {
                const int delta = 4;
                for (int i = 0; i <= LockColCount - 1; ++i)
                {
                    if (pos.X >= ColumnStartX[i] - delta && pos.X <= ColumnStartX[i] + delta)
                    {
                        return i;
                    }
                }
                for (int i = EndColIdx; i >= BeginColIdx; --i)
                {
                    if (pos.X >= ColumnStartX[i] - delta && pos.X <= ColumnStartX[i] + delta)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the shown column whose header span contains x, or -1. Edges are inclusive, so a
        /// point on a shared edge goes to the locked column first and otherwise to the rightmost
        /// matching column.
        /// </summary>
        private int MousePosHeaderColumId(Point pos)
        {
            int rowId = MousePosRowId(pos.Y);
            if (_headerRowId == rowId)
            {
                for (int i = 0; i <= LockColCount - 1; ++i)
                {
                    if (pos.X >= ColumnStartX[i] && pos.X <= ColumnStartX[i] + ColumnWidth[i])
                    {
                        return i;
                    }
                }
                for (int i = EndColIdx; i >= BeginColIdx; --i)
                {
                    if (pos.X >= ColumnStartX[i] && pos.X <= ColumnStartX[i] + ColumnWidth[i])
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Column 0 starts at the fixed x 5, so its left divider has no column to its left to
        /// resize.
        /// </summary>
        private void MoveChangeColumnWidth(double mouseX, int columId)
        {
            if (columId == 0)//第一列宽度固定
                return;
            // A divider hit reports the column to the right of the line, so dragging it resizes
            // the previous visible column. Example: divider of column 3 at x=300, mouse at x=320 makes
            // ColumnWidth[2] 20 wider. Widths are clamped at 0.
            int prevCol = columId == BeginColIdx ? LockColCount - 1 : columId - 1;
            double diff = mouseX - ColumnStartX[columId];
            int newColumnWidth = (int)(ColumnWidth[prevCol] + diff);
            ColumnWidth[prevCol] = newColumnWidth < 0 ? 0 : newColumnWidth;
            CalcColunmStartX();
            foreach (var row in _quoteRowList)
            {
                row.Init(HeaderRect.Width);
            }
            SetSelectedRect();
            InvalidateVisual();
        }

        /// <summary>
        /// Moves the selection up one row and stops at the first row; with no selection it selects
        /// row 0. A redraw comes only from a window move, since the selection rectangle is drawn by
        /// the container.
        /// </summary>
        private void UpMoveRow()
        {
            if (_quoteRowList.Count == 0)
                return;
            if (CurRowId == 0)
                return;
            var newRowId = CurRowId == -1 ? 0 : (CurRowId - 1 + _quoteRowList.Count) % _quoteRowList.Count;
            SetRowSelect(newRowId);
            if (AdjustRowIdToShow())
            {
                SetSelectedRect();
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Moves the selection down one row and stops at the last row; with no selection, (-1 + 1)
        /// % Count selects row 0.
        /// </summary>
        private void DownMoveRow()
        {
            if (_quoteRowList.Count == 0)
                return;
            if (CurRowId == _quoteRowList.Count - 1)
                return;
            var newRowId = (CurRowId + 1) % _quoteRowList.Count;
            SetRowSelect(newRowId);
            if (AdjustRowIdToShow())
            {
                SetSelectedRect();
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Single path for changing the selection: it updates the highlight and the shared cache,
        /// and hides any tooltip.
        /// </summary>
        private void SetRowSelect(int rowId)
        {
            CurRowId = rowId;
            SetSelectedRect();
            SetCacheCurSecurity();

            if (null != _quoteGroup)
            {
                _quoteGroup.HideToolTip();
            }
        }

        /// <summary>
        /// Asks the container to draw the highlight over the selected row, at x=5 to match the
        /// header inset; a selection outside the visible window gets a zero-size rect that hides
        /// it.
        /// </summary>
        public void SetSelectedRect()
        {
            if (CurRowId >= BeginRowId && CurRowId <= EndRowId)
            {
                _quoteGroup.SetSelectRectangle(this,
                    new Rect(5, _quoteRowList[CurRowId]._posY, _quoteRowList[CurRowId].realWidth, _quoteRowList[CurRowId].Height));
            }
            else
            {
                _quoteGroup.SetSelectRectangle(this, new Rect(0, 0, 0, 0));
            }
        }

        //picture
        private BitmapImage _arrowLeftImg = new BitmapImage(new Uri("pack://application:,,,/Tornenor.Quote;component/Resources/arrow_left.png", UriKind.Absolute));
        /// <summary>
        /// Arrow images loaded as pack URIs from the Tornenor.Quote assembly resources; each
        /// instance creates its own bitmaps.
        /// </summary>
        private BitmapImage _arrowRightImg = new BitmapImage(new Uri("pack://application:,,,/Tornenor.Quote;component/Resources/arrow_right.png", UriKind.Absolute));
        private BitmapImage _arrowUpImg = new BitmapImage(new Uri("pack://application:,,,/Tornenor.Quote;component/Resources/arrow_up.png", UriKind.Absolute));
        private BitmapImage _arrowDownImg = new BitmapImage(new Uri("pack://application:,,,/Tornenor.Quote;component/Resources/arrow_down.png", UriKind.Absolute));
        private BitmapImage _arrowRollUpImg = new BitmapImage(new Uri("pack://application:,,,/Tornenor.Quote;component/Resources/arrow_up_roll.png", UriKind.Absolute));
        private BitmapImage _arrowRollDownImg = new BitmapImage(new Uri("pack://application:,,,/Tornenor.Quote;component/Resources/arrow_down_roll.png", UriKind.Absolute));
    }
}
