/*
 * Shows a pageable grid of small charts for a list of securities, either as trend views or as
 * candlestick views, with both sets held at the same size and only one grid visible at a time.
 * Init loads the securities and picks the mode; InitTrend or InitCandle then binds each panel to
 * the securities starting at _currentIndex. Paging, key presses, mouse wheel and context-menu
 * items all change that index, the layout or the mode, and then rebind the visible set. Incoming
 * trend, candle and tick data is passed only to the views of the mode that is showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Com.Tornenor.Net.Protocol.Quote.Candlestick;
using Tornenor.Base.Common;
using Tornenor.Quote.Common;
using Tornenor.Quote.View.Candle;
using Tornenor.Quote.View.Trend;

namespace Tornenor.Quote.View
{
    /// <summary>
    /// MultiChart.xaml 的交互逻辑
    /// </summary>
    public sealed partial class MultiChart : QuoteViewBase
    {
        /// <summary>
        /// Offset into _securityList of the security shown in the first panel; paging keeps it at a
        /// multiple of the page size, or resets it to 0.
        /// </summary>
        int _currentIndex = 0;
        private bool _trendIsVisible;

        /// <summary>
        /// Swaps which grid is shown; the work runs only when the value changes, so setting the
        /// current value again does nothing. Hidden keeps the other grid's layout space, unlike
        /// Collapsed.
        /// </summary>
        private bool TrendIsVisible
        {
            get { return _trendIsVisible; }
            set
            {
                if (_trendIsVisible != value)
                {
                    _trendIsVisible = value;
                    if (value)
                    {
                        TrendGrid.Visibility = Visibility.Visible;
                        CandleGrid.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        TrendGrid.Visibility = Visibility.Hidden;
                        CandleGrid.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        #region View

        /// <summary>
        /// Both lists are kept at the same length by PrepareViews, and index i in each maps to the
        /// same grid cell.
        /// </summary>
        private readonly List<SimpleTrend> _trendViews = new List<SimpleTrend>();
        private readonly List<SimpleKLineView> _candleViews = new List<SimpleKLineView>();
        #endregion

        /// <summary>
        /// 可交易
        /// </summary>
        private readonly List<Security> _securityList = new List<Security>();

        public MultiChart()
        {
            InitializeComponent();
            PrepareViews(3, 3);
            // The period menu item is shown only while the candle grid is visible, since periods
            // apply only to candle views.
            CandleGrid.IsVisibleChanged += (sender, args) =>
                                           {
                                               if ((bool)args.NewValue)
                                               {
                                                   MenuItemPeriod.Visibility=Visibility.Visible;
                                               }
                                               else
                                               {
                                                   MenuItemPeriod.Visibility=Visibility.Collapsed;
                                               }
                                           };
            // The backing field starts false, so this assignment counts as a change and makes the
            // trend grid visible.
            TrendIsVisible = true;
        }

        /// <summary>
        /// Resizes both view lists to rows*cols, then rebuilds both grids' children in list order.
        /// The current size is read from the trend list, and the candle list is assumed to have the
        /// same count.
        /// </summary>
        private void PrepareViews(int rows = 3, int cols = 3)
        {
            var gridCount = cols * rows;
            var c = _trendViews.Count;
            TrendGrid.Children.Clear();
            CandleGrid.Children.Clear();

            // Shrinking: surplus views get Clean before removal, e.g. going from 9 to 4 cleans and
            // removes indexes 4 to 8.
            if (c > gridCount)
            {
                for (var i = gridCount; i < c; i++)
                {
                    _trendViews[i].Clean();
                }
                _trendViews.RemoveRange(gridCount, c - gridCount);

                for (var i = gridCount; i < c; i++)
                {
                    _candleViews[i].Clean();
                }
                _candleViews.RemoveRange(gridCount, c - gridCount);
            }
            else if (c < gridCount)
            {
                // Growing: new views are wired to this control's request and forward handlers
                // before being added.
                for (var i = 0; i < gridCount - c; i++)
                {
                    var trend = new SimpleTrend();
                    trend.RequestTrend += OnRequestTrend;
                    trend.ForwardTrend += OnForwardTrend;
                    _trendViews.Add(trend);
                }
                for (var i = 0; i < gridCount - c; i++)
                {
                    var candle = new SimpleKLineView();
                    candle.RequestCandle += OnRequestCandle;
                    candle.ForwardCandle += OnForwardCandle;
                    // A new candle view takes the period of the first existing view, so all panels
                    // keep one period after a resize.
                    if (_candleViews.Count > 0)
                    {
                       candle.Period= _candleViews[0].Period;  
                    }
                    _candleViews.Add(candle);
                }
            }

            _trendViews.ForEach(trend => TrendGrid.Children.Add(trend));
            _candleViews.ForEach(candle => CandleGrid.Children.Add(candle));
        }

        /// <summary>
        /// Call order matters: the security list and index are reset before the chosen mode's views
        /// are bound.
        /// </summary>
        public void Init(IEnumerator enumerator, bool isTrendVisible = true)
        {
            InitSecurityList(enumerator);
            if (isTrendVisible)
            {
                TrendIsVisible = true;
                InitTrend();
            }
            else
            {
                TrendIsVisible = false;
                InitCandle();
            }
        }

        /// <summary>
        /// Rebuilds the list from the start of the enumerator and resets paging to the first page.
        /// Items that are not Security are skipped; a null enumerator leaves the list empty.
        /// </summary>
        private void InitSecurityList(IEnumerator enumerator)
        {
            _securityList.Clear();
            _currentIndex = 0;
            if (enumerator == null) return;
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                var security = enumerator.Current as Security;
                if (security != null)
                {
                    _securityList.Add(security);
                }
            }
        }

        private void InitTrend()
        {
            // All views are cleared first, so on a short last page the unused panels stay blank.
            foreach (var view in _trendViews)
            {
                view.Clear();
            }
            // Binds up to one page; e.g. with 20 securities, 9 views and index 18, only panels 0
            // and 1 get data.
            for (var i = 0; i < _trendViews.Count && i < _securityList.Count - _currentIndex; i++)
            {
                _trendViews[i].Init(_securityList[i + _currentIndex]);
            }
        }
        private void InitCandle()
        {
            foreach (var view in _candleViews)
            {
                view.Clear();
            }
            for (var i = 0; i < _candleViews.Count && i < _securityList.Count - _currentIndex; i++)
            {
                // Uses the first view's period when it is nonzero, otherwise falls back to 0x10.
                if (_candleViews.Count>0&&_candleViews[0].Period!=0)
                {
                    _candleViews[i].Init(_securityList[i + _currentIndex], _candleViews[0].Period);
                }else
                {
                    _candleViews[i].Init(_securityList[i + _currentIndex], 0x10);

                }
            }
        }

        /// <summary>
        /// The same list goes to every trend view, and only while trends are shown; this method
        /// does no matching by security.
        /// </summary>
        public override void GotTrend(TrendList list)
        {
            if (_trendViews == null) return;
            if (TrendIsVisible)
            {
                foreach (var view in _trendViews)
                {
                    view.GotTrend(list);
                }
            }
        }

        public override void GotCandle(AnsDayData list)
        {
            if (_candleViews == null) return;
            if (!TrendIsVisible)
            {
                foreach (var view in _candleViews)
                {
                    view.GotCandle(list);
                }
            }
        }

        /// <summary>
        /// Ticks go to whichever set of views is showing, never to both.
        /// </summary>
        public override void GotTick(Tick tick, bool isAutoPush)
        {
            if (_trendViews == null) return;
            if (TrendIsVisible)
            {
                foreach (var view in _trendViews)
                {
                    view.GotTick(tick, isAutoPush);
                }
            }
            else
            {
                foreach (var view in _candleViews)
                {
                    view.GotTick(tick, isAutoPush);
                }
            }
        }

        /// <summary>
        /// Keys not listed here return without marking the event handled.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.PageUp:
                    PageUp();
                    e.Handled = true;
                    break;
                case Key.PageDown:
                    PageDown();
                    e.Handled = true;
                    break;
                case Key.Escape:
                    OnForwardQuoteList();
                    break;
                // In candle mode, Up and Down zoom every candle view together; the keys are marked
                // handled in either mode.
                case Key.Up:
                    if (!TrendIsVisible)
                        foreach (var view in _candleViews)
                        {
                            view.ZoomOutAllChar();
                        }
                    e.Handled = true;
                    break;
                case Key.Down:
                    if (!TrendIsVisible)
                        foreach (var view in _candleViews)
                        {
                            view.ZoomInAllChar();
                        }
                    e.Handled = true;
                    break;
                case Key.F5:
                    OnSwitch();
                    break;
                case Key.F8:
                    OnSwitchPeriod();
                    break;
                case Key.Right:
                    
                    break;
                default:
                    return;
            }
        }
        /// <summary>
        /// A positive delta pages back and any other delta pages forward.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                PageUp();
                e.Handled = true;
            }
            else
            {
                PageDown();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Page size is the number of views, and the candle pages use it too because both lists
        /// have equal length. Going back from the first page wraps to the last full-page offset:
        /// with 20 securities and 9 views, 0-9 is negative, so the index becomes (19/9)*9 = 18.
        /// </summary>
        private void PageUp()
        {
            // When every security fits exactly on one page, paging does nothing.
            if (_securityList.Count == _trendViews.Count) return;
            _currentIndex -= _trendViews.Count;
            if (_currentIndex < 0)
            {
                _currentIndex = (_securityList.Count - 1) / _trendViews.Count * _trendViews.Count;
            }
            if (TrendIsVisible)
            {
                InitTrend();
            }
            else
            {
                InitCandle();
            }

        }

        private void PageDown()
        {
            if (_securityList.Count == _trendViews.Count) return;
            // Going past the end wraps to the first page: with 20 securities and 9 views, 18+9 =
            // 27 >= 20 resets the index to 0.
            _currentIndex += _trendViews.Count;
            if (_currentIndex >= _securityList.Count)
            {
                _currentIndex = 0;
            }
            if (TrendIsVisible)
            {
                InitTrend();
            }
            else
            {
                InitCandle();
            }

        }

        /// <summary>
        /// Only the menu entry for the mode that is not showing is offered.
        /// </summary>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (TrendIsVisible)
            {
                MenuItemTrend.Visibility = Visibility.Collapsed;
                MenuItemCandle.Visibility = Visibility.Visible;
            }
            else
            {
                MenuItemTrend.Visibility = Visibility.Visible;
                MenuItemCandle.Visibility = Visibility.Collapsed;
            }
        }

        private void OnSwitch()
        {
            if (TrendIsVisible)
            {
                TrendIsVisible = false;
                InitCandle();
            }
            else
            {
                TrendIsVisible = true;
                InitTrend();
            }
        }
        /// <summary>
        /// In trend mode, F8 first switches to candles with their current period; only in candle
        /// mode does it call SwitchPeriod on every view.
        /// </summary>
        private void OnSwitchPeriod()
        {
            if (TrendIsVisible)
            {
                TrendIsVisible = false;
                InitCandle();
            }
            else
            {
                _candleViews.ForEach(candle => candle.SwitchPeriod());
            }
        }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            OnSwitch();
        }

        /// <summary>
        /// Marks the RadioButton used as the clicked item's icon; items without one are ignored.
        /// </summary>
        private void MenuItemWithRadioButtons_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                if (((MenuItem)sender).Icon is RadioButton)
                {
                    ((RadioButton)((MenuItem)sender).Icon).IsChecked = true;
                }
            }
        }

        /// <summary>
        /// The header must be text of the form rows*cols; e.g. "2*3" gives 2 rows and 3 columns.
        /// Both grids get the same dimensions, so their cells line up.
        /// </summary>
        private void MenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var rc = ((string)((MenuItem)sender).Header).Split('*');
            var rows = int.Parse(rc[0]);
            var cols = int.Parse(rc[1]);
            TrendGrid.Rows = rows;
            TrendGrid.Columns = cols;
            CandleGrid.Rows = rows;
            CandleGrid.Columns = cols;
            // Resizing leaves _currentIndex unchanged, so the new page starts at the same
            // security.
            PrepareViews(rows, cols);
            if (TrendIsVisible)
            {
                InitTrend();
            }
            else
            {
                InitCandle();
            }
        }


        /// <summary>
        /// Maps the clicked item's header text to a period code and applies it to all candle views;
        /// any other header text changes nothing.
        /// </summary>
        private void PeriodSwitch_OnClick(object sender, RoutedEventArgs e)
        {
            var period = (string) ((MenuItem) sender).Header;
            switch (period)
            {
                case "1分钟":
                    _candleViews.ForEach(candle => candle.SwitchPeriod(0xC0));
                    break;
                case "5分钟":
                    _candleViews.ForEach(candle => candle.SwitchPeriod(0x30));
                    break;
                case "15分钟":
                    _candleViews.ForEach(candle => candle.SwitchPeriod(0x40));
                    break;
                case "30分钟":
                    _candleViews.ForEach(candle => candle.SwitchPeriod(0x50));
                    break;
                case "60分钟":
                    _candleViews.ForEach(candle => candle.SwitchPeriod(0x60));
                    break;
                case "日线":
                    _candleViews.ForEach(candle => candle.SwitchPeriod(0x10));
                    break;
                case "周线":
                    _candleViews.ForEach(candle => candle.SwitchPeriod(0x80));
                    break;
                case "月线":
                    _candleViews.ForEach(candle => candle.SwitchPeriod(0x90));
                    break;
            }
        }
    }
}
