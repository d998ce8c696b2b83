/*
 * Shows the intraday trend chart of one security, with nine price and percent axis labels, two
 * volume labels, a crosshair with floating price labels, a bid/ask side panel and menus that open
 * other views. Init seeds the axis around the previous close and requests trend data; GotTrend and
 * GotTick pass data to the current-day canvas on the UI thread, and the canvas's OnRegionChanged
 * event rewrites the label texts and positions. A multi-day view asks for past days one at a time:
 * each reply comes back as an OnHisTrendData message, and GotHisTrend adds a canvas at the far
 * left and requests the next older day until multiDayNum is reached. ComputeHisData then gives
 * every canvas one shared price range and a horizontal offset. GetCanvasFromPosX, PreCanvas and
 * NextCanvas use those offsets to map the pointer and arrow keys to a canvas. codeChangeFalg holds
 * the code each request was made for, so replies for another security are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Com.Tornenor.Net.Protocol.Quote.Trend;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Quote.Common;
using Tornenor.Quote.Core;
using Tornenor.Quote.View.BidAsk;
using Tornenor.Quote.View.Candle;
using Tornenor.Quote.ViewModel;
using TornenorControl;

namespace Tornenor.Quote.View.Trend
{
    public partial class TrendView : QuoteViewBase
    {
        private const int MaxPriceLines = 7;
        private const int MaxVolumeLines = 2;
        /// <summary>
        /// Height of the header row above the chart area; it is added to every label and crosshair
        /// label top so the text lines up with the chart drawn below the header.
        /// </summary>
        private const int HearderHeight = 18;
        /// <summary>
        /// Canvas for the current day. Its grid column is always the last one, after every
        /// historical canvas, and its MultHisLeftOffset marks where it starts across the grid.
        /// </summary>
        private readonly TrendCanvas _canvas;
        private readonly TrendCrossLine _crossLine;
        /// <summary>
        /// Floating price labels that follow the crosshair's vertical position; DoMouseMove gives
        /// both the same formatted price.
        /// </summary>
        private readonly TextBlock _crossLineLeftTextBlock;
        private readonly TextBlock _crossLineRightTextBlock;
        /// <summary>
        /// Nine price axis labels. Index 0 holds the lowest price and index 8 the highest, so
        /// UpdateTextblockLayout places index 8 at the top.
        /// </summary>
        private readonly List<TextBlock> _leftTextblocks;
        /// <summary>
        /// Two volume axis labels; index 0 shows one third and index 1 two thirds of the highest
        /// volume.
        /// </summary>
        private readonly List<TextBlock> _leftVolumeTextBlocks;
        /// <summary>
        /// Appended to the security code whenever the view forwards to another trend or candle
        /// view; set to empty in the constructor.
        /// </summary>
        public string CodeSuffix { get; set; }
        private readonly TrendInfoBox _priceInfoBox;
        /// <summary>
        /// Nine percent labels, paired index for index with _leftTextblocks, showing each price
        /// level's change from the middle of the range.
        /// </summary>
        private readonly List<TextBlock> _rightTextblocks;
        /// <summary>
        /// Canvases for past days, in left-to-right order. Each new reply is inserted at index 0,
        /// so index 0 is the oldest day and the last index is the day just before the current one.
        /// </summary>
        private readonly List<TrendCanvas> _hisTrendCanvasList;
        /// <summary>
        /// Number of past days still wanted by the current multi-day request. GotHisTrend keeps
        /// requesting while the list is shorter, then sets this to 0; Init also resets it.
        /// </summary>
        private int multiDayNum;
        /// <summary>
        /// Security code recorded when past-day data is requested. GotHisTrend ignores any reply
        /// that arrives after the shown security has changed away from this code.
        /// </summary>
        private string codeChangeFalg;
        /// <summary>
        /// Set when a larger multi-day view is asked for while past-day canvases exist. The old
        /// canvases are then removed only when the first new reply arrives, so the chart is not
        /// left empty while waiting.
        /// </summary>
        private bool clearDataFlag = false;

        public TrendView()
        {
            // These child elements are created before InitializeComponent and added to the
            // XAML-declared grid and layouts afterwards.
            _canvas = new TrendCanvas();
            _crossLine = new TrendCrossLine();
            _crossLineLeftTextBlock = new TextBlock
            {
                Text = "0.0",
                Width = 45,
                Background = CoreResource.FindRsource("QuoteFloatingBackgroundBrush") as Brush,
                FontSize = 12,
                Margin = new Thickness(2, 0, 0, 0),
                Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush,
                TextAlignment = TextAlignment.Center
            };
            _crossLineRightTextBlock = new TextBlock
            {
                Text = "0.0",
                Width = 44,
                Background = CoreResource.FindRsource("QuoteFloatingBackgroundBrush") as Brush,
                FontSize = 12,
                Margin = new Thickness(0, 0, 0, 0),
                Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush,
                TextAlignment = TextAlignment.Center
            };
            _leftTextblocks = new List<TextBlock>();
            _leftVolumeTextBlocks = new List<TextBlock>();
            _priceInfoBox = new TrendInfoBox();
            _rightTextblocks = new List<TextBlock>();
            _hisTrendCanvasList = new List<TrendCanvas>();

            InitializeComponent();

            Focusable = true;

            CodeSuffix = "";
            // Star column for the current-day canvas; GotHisTrend inserts more star columns in
            // front of it, so all days share the width equally.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Grid.SetColumn(_canvas, 0);
            grid.Children.Add(_canvas);

            // Added after the canvas so the crosshair draws above it. GotHisTrend and
            // RemoveLastTrendItem move it to the end of the children again for the same reason.
            Grid.SetColumn(_crossLine, 0);
            grid.Children.Add(_crossLine);

            // Fills the label lists before anything else is added to leftLayout, so the price and
            // volume labels are the first children there.
            LoadFixedTexts();

            _crossLineLeftTextBlock.Visibility = Visibility.Hidden;

            leftLayout.Children.Add(_priceInfoBox);
            leftLayout.Children.Add(_crossLineLeftTextBlock);

            rightLayout.Children.Add(_crossLineRightTextBlock);

            // Clicking takes keyboard focus so the key handlers below receive arrow, page and
            // function keys.
            MouseLeftButtonDown += (sender, e) => SetFocus();
            grid.MouseLeftButtonDown += (sender, args) =>
            {
                // A double click on the chart opens the daily candle view for the same code plus
                // suffix; the event is marked handled so it goes no further.
                if (args.ClickCount == 2)
                {
                    OnForwardCandle(_canvas.CurrSecurity?.Code + CodeSuffix, (int)CAPIInterface.CYCLE.CYCLE_DAY);
                    args.Handled = true;
                }
            };
            SizeChanged += TechView_SizeChanged;
            grid.MouseMove += TechView_MouseMove;
            grid.MouseLeave += TechView_MouseLeave;
            grid.MouseEnter += TechView_MouseEnter;
            grid.MouseWheel += TechView_MouseWheel;
            KeyDown += TechView_KeyDown;

            // The current-day canvas reports price under the cursor, crosshair moves and range
            // changes; GotHisTrend subscribes each historical canvas to the same three handlers.
            _canvas.OnPriceChanged += OnCanvasPriceChanged;
            _canvas.OnCrossMoved += OnCanvasCrossMoved;
            _canvas.OnRegionChanged += OnCanvasRegionChanged;

            // The bid/ask panel delegates real-time requests and portfolio actions to the base
            // view's handlers.
            bidAskView.RequestRealTime += OnRequestRealTime;
            bidAskView.AddPortfolio += OnAddPortfolio;
            bidAskView.RemovePortfolio += OnRemovePortfolio;
            bidAskView.CheckPortfolio += IsInPortfolio;
            // Application-wide messages. Replies and section statistics are acted on only while
            // this view is visible, and past-day replies are moved onto the UI thread before
            // GotHisTrend runs.
            Messenger.Default.Register<CtrlMessage>(this, message =>
            {
                if (message.Type == MessageType.AutoPushAll)
                {
                    // A global push toggle only needs the current-day canvas to repaint.
                    _canvas.InvalidateVisual();
                    return;
                }
                else if (message.Type == MessageType.RemovePortfolio)
                {
                    // Portfolio changes made elsewhere update the button label: "＋" offers adding,
                    // "－" offers removing.
                    portfolio.Content = "＋" + CoreResource.GetString("Portfolio");
                    return;
                }
                else if (message.Type == MessageType.AddPortfolio)
                {
                    portfolio.Content = "－" + CoreResource.GetString("Portfolio");
                    return;
                }
                else if (message.Type == MessageType.OnHisTrendData)
                {
                    if (IsVisible)
                    {
                        // Past-day data arrives off the UI thread; GotHisTrend changes the grid,
                        // so it must run on the dispatcher.
                        DispatcherHelper.CheckBeginInvokeOnUI(() => GotHisTrend((AnsHisTrend)message.Data));
                        return;
                    }
                }
                else if (message.Type == MessageType.SectionStatistical)
                {
                    if (IsVisible)
                    {
                        // Builds the view model from the current security and the bid/ask panel's
                        // security view, then asks for it to be shown by sending a second message.
                        var sectionStatisticalTrendViewModel = new SectionStatisticalTrendViewModel()
                        {
                            RelatedSecurity = _canvas.CurrSecurity,
                            SecurityView = bidAskView.securityView
                        };
                        Messenger.Default.Send<CtrlMessage>(CtrlMessage.CreateMessage(MessageType.HandleSectionStatistical, sectionStatisticalTrendViewModel));
                    }
                }
                else if (message.Type == MessageType.KeepCodePage)
                {
                    // Reloads the shown security from the quote cache by code and runs Init again,
                    // which clears any multi-day canvases.
                    if (IsVisible && _canvas.CurrSecurity != null)
                    {
                        var symbol = _canvas.CurrSecurity.Code;
                        var security = QuoteCacheInstance.Instance().GetSecurity(symbol);
                        if (security != null)
                        {
                            Init(security);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Switches the view to a security; a null security leaves everything as it was.
        /// </summary>
        public void Init(Security security)
        {
            if (security != null)
            {
                // The info button (F10) is hidden for index securities; the context menu hides the
                // same item in ContextMenu_OnOpened.
                buttonInfo.Visibility = security.IsIndex() ? Visibility.Hidden : Visibility.Visible;
                bidAskView.Init(security, OnRequestLimitTick);
                TextSymbol.Text = security.Code;
                TextName.Text = security.StockName;

                // The old data is cleared before the new security is set, so the canvas never
                // draws the old list with the new security.
                _canvas.Clear();
                _canvas.CurrSecurity = security;

                // Gives the axis a placeholder range around the previous close until real trend
                // data makes the canvas raise OnRegionChanged.
                ResetTextBolcks(security);
                OnRequestTrend(security.Code);
                _canvas.InvalidateVisual();

                _priceInfoBox.HandleIfIndex(security.IsIndex());
                // Multi-day canvases belong to the previous security; they are removed, and
                // multiDayNum is reset so no chained request continues.
                ClearHisTrendItem();
                multiDayNum = 0;

                _priceInfoBox.CurrSecurity = security;

                // Records the shown security in the shared quote cache for other components to
                // read.
                QuoteCacheInstance.Instance().CurSecurity = security;
                if (IsInPortfolio(security.Code))
                {
                    portfolio.Content = "－" + CoreResource.GetString("Portfolio");
                }
                else
                {
                    portfolio.Content = "＋" + CoreResource.GetString("Portfolio");
                }
            }
        }

        /// <summary>
        /// Re-runs Init with the current security, which clears the canvas, resets multi-day state
        /// and requests the trend again; with no security it does nothing.
        /// </summary>
        public override void RefreshPage()
        {
            Init(GetSecurity());
        }

        public Security GetSecurity()
        {
            return _canvas.CurrSecurity;
        }

        /// <summary>
        /// The base view handles the tick first; the bid/ask panel and canvas are updated only
        /// while visible, and always through the dispatcher.
        /// </summary>
        public override void GotTick(Tick tick, bool isAutoPush)
        {
            base.GotTick(tick, isAutoPush);
            if (IsVisible)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    bidAskView.GotTick(tick, isAutoPush);
                    _canvas.GotTick(tick);
                });
            }
        }

        public override void GotSimpleTick(List<SimpleTick> list)
        {
            base.GotSimpleTick(list);
            if (IsVisible)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    bidAskView.GotSimpleTick(list);
                });
            }
        }

        /// <summary>
        /// Unlike ticks, trend lists are passed on even when the view is hidden, so the chart is
        /// complete once it is shown.
        /// </summary>
        public override void GotTrend(TrendList list)
        {
            base.GotTrend(list);
            DispatcherHelper.CheckBeginInvokeOnUI(() => _canvas.GotPriceList(list));
        }

        /// <summary>
        /// Runs whenever a canvas's price or volume range changes: label texts first, then label
        /// positions, then the crosshair is snapped back onto a data point.
        /// </summary>
        private void OnCanvasRegionChanged()
        {
            SetHighestLowestPrice(_canvas.HighestPrice, _canvas.LowestPrice);
            SetHighestVolume(_canvas.HighestVolume);
            UpdateTextblockLayout();
            setInfoBoxLayout();
            LoadCrossLine();
        }

        /// <summary>
        /// Label positions depend on the canvas heights, so they are recalculated on every resize.
        /// </summary>
        private void TechView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateTextblockLayout();
        }

        private void SetVisibility(IEnumerable<TextBlock> list, Visibility v)
        {
            if (list != null)
            {
                foreach (var tb in list)
                {
                    tb.Visibility = v;
                }
            }
        }

        private void setInfoBoxLayout()
        {
        }

        /// <summary>
        /// With a security, builds a range of eight price steps centred on the previous close.
        /// Example: PrevClose 10.00 and PriceChangeUnit 0.01 give high 10.04 and low 9.96, so the
        /// labels read 9.96 to 10.04 in steps of 0.01 and the middle one shows 0%. Without one,
        /// every label goes back to its placeholder text.
        /// </summary>
        private void ResetTextBolcks(Security security = null)
        {
            if (security != null)
            {
                var prevClose = security.PrevClose;
                var tick = security.PriceChangeUnit;
                var high = prevClose + 4 * tick;
                var low = prevClose - 4 * tick;
                SetHighestLowestPrice(high, low);
            }
            else
            {
                foreach (var tb in _leftTextblocks)
                {
                    tb.Text = "0";
                }
                foreach (var tb in _rightTextblocks)
                {
                    tb.Text = "0.0%";
                }
            }
            _priceInfoBox.Reset();
        }

        /// <summary>
        /// Creates the nine price and percent label pairs and the two volume labels once. Price
        /// label colours are fixed by index: below the middle (0 to 3) green, the middle (4)
        /// neutral, above it (5 to 8) red, which matches the ascending order SetHighestLowestPrice
        /// writes.
        /// </summary>
        private void LoadFixedTexts()
        {
            for (int i = 0; i < 9; i++)
            {
                var left = new TextBlock
                {
                    Margin = new Thickness(1),
                    FontSize = 12,
                    Foreground = DrawingColors.GetBrush(DrawingColors.QuoteValue),
                    Text = "0",
                    SnapsToDevicePixels = true
                };
                // The DrawingColors foreground set in the initializer is always replaced by one of
                // these three brushes.
                if (i == 4)
                {
                    left.Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush;
                }
                else if (i < 4)
                {
                    left.Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as Brush;
                }
                else
                {
                    left.Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as Brush;
                }
                _leftTextblocks.Add(left);
                leftLayout.Children.Add(left);
                // Labels are pinned to the right edge and only get a vertical position later, in
                // UpdateTextblockLayout.
                Canvas.SetRight(left, 1);

                var right = new TextBlock
                {
                    Margin = new Thickness(1),
                    FontSize = 12,
                    Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush,
                    Text = "0.0%"
                };
                _rightTextblocks.Add(right);
                rightLayout.Children.Add(right);
                Canvas.SetRight(right, 1);
            }
            for (int i = 0; i < 2; i++)
            {
                var tb = new TextBlock
                {
                    Margin = new Thickness(1),
                    FontSize = 12,
                    Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush,
                    Text = "0",
                    SnapsToDevicePixels = true
                };
                _leftVolumeTextBlocks.Add(tb);
                leftLayout.Children.Add(tb);
                Canvas.SetRight(tb, 1);
            }
        }

        /// <summary>
        /// Spreads the nine price labels over eight equal intervals of the trend area, from the top
        /// down. Example: TrendHeight 320 and TrendPartTop 0 give y = 40*i + 18, so index 8
        /// (highest) has its top at 8 and index 0 (lowest) at 328; the -10 roughly centres the
        /// 12-pt text on its grid line.
        /// </summary>
        private void UpdateTextblockLayout()
        {
            var trendHeight = _canvas.TrendHeight;

            for (var i = 0; i < 9; i++)
            {
                var y = trendHeight / 8 * i + _canvas.TrendPartTop + HearderHeight;
                Canvas.SetTop(_leftTextblocks[8 - i], y - 10);
                Canvas.SetTop(_rightTextblocks[8 - i], y - 10);
            }

            // The volume area gets gridlines at one third and two thirds of its height. The upper
            // line (i = 0) shows index 1, the two-thirds value, and the lower line shows index 0.
            var volumeHeight = _canvas.VolumeHeight;
            for (var i = 0; i < 2; i++)
            {
                var y = volumeHeight / 3 * (i + 1) + _canvas.VolumePartTop + HearderHeight;
                Canvas.SetTop(_leftVolumeTextBlocks[1 - i], y - 10);
            }
        }

        /// <summary>
        /// Writes nine prices from lowest to highest and their change from the midpoint. Example:
        /// highest 11 and lowest 9 give a midpoint of 10; index 0 shows 9 at -10%, index 4 shows 10
        /// at 0%, index 8 shows 11 at +10%.
        /// </summary>
        private void SetHighestLowestPrice(double highest, double lowest)
        {
            var prev = (highest + lowest) / 2;

            // A zero midpoint, for example before any data when both bounds are 0, would divide by
            // zero below, so the old labels are kept.
            if (prev == 0)
            {
                return;
            }

            for (var i = 0; i < 9; i++)
            {
                var price = lowest + (highest - lowest) / 8 * i;
                // Negative price levels, possible when the range reaches below zero, show an empty
                // label instead of a price.
                _leftTextblocks[i].Text = price >= 0 ? CommonUtil.FormatPrice(price, GetSecurity()) : "";
                var ratio = (price - prev) / prev;
                // Colour follows the sign of the change: red above the midpoint, green below,
                // neutral on it.
                if (ratio > 0)
                {
                    _rightTextblocks[i].Foreground = CoreResource.FindRsource("QuoteValueRedBrush") as Brush;
                }
                else if (ratio < 0)
                {
                    _rightTextblocks[i].Foreground = CoreResource.FindRsource("QuoteValueGreenBrush") as Brush;
                }
                else
                {
                    _rightTextblocks[i].Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush;
                }
                _rightTextblocks[i].Text = CommonUtil.FormatPercent(ratio);
            }
        }

        /// <summary>
        /// Labels the volume gridlines at one third and two thirds of the highest volume. Example:
        /// highest 3000 gives 1000 for index 0 and 2000 for index 1; a highest of 2 or less blanks
        /// both labels.
        /// </summary>
        private void SetHighestVolume(double highest)
        {
            if (highest > 2)
            {
                for (var i = 0; i < 2; i++)
                {
                    var value = highest / 3 * (i + 1);
                    _leftVolumeTextBlocks[i].Text = CommonUtil.FormatPrice(value, 0);
                }
            }
            else
            {
                for (var i = 0; i < 2; i++)
                {
                    _leftVolumeTextBlocks[i].Text = "";
                }
            }
        }

        /// <summary>
        /// The crosshair, info box and right price label show only while the pointer is over the
        /// chart grid. The left crosshair label is not changed here.
        /// </summary>
        private void TechView_MouseEnter(object sender, MouseEventArgs e)
        {
            _crossLine.Visibility = Visibility.Visible;
            _priceInfoBox.Visibility = Visibility.Visible;
            _crossLineRightTextBlock.Visibility = Visibility.Visible;
        }

        private void TechView_MouseLeave(object sender, MouseEventArgs e)
        {
            _crossLine.Visibility = Visibility.Hidden;
            _priceInfoBox.Visibility = Visibility.Hidden;
            _crossLineRightTextBlock.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Wheel up moves to the previous security of the same code type in the cached linked list,
        /// wrapping to the last; wheel down moves to the next, wrapping to the first. A security
        /// not found in the list leaves the view unchanged.
        /// </summary>
        private void TechView_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_canvas.CurrSecurity != null)
            {
                var list = QuoteCacheInstance.Instance().GetLinkedList(_canvas.CurrSecurity.CodeType);
                var node = list.Find(_canvas.CurrSecurity);
                if (node != null)
                {
                    if (e.Delta > 0)
                    {
                        var preNode = node.Previous;
                        var preCode = preNode != null ? preNode.Value.Code : list.Last.Value.Code;

                        OnForwardTrend(preCode + CodeSuffix);
                    }
                    else
                    {
                        var nextNode = node.Next;
                        var nextCode = nextNode != null ? nextNode.Value.Code : list.First.Value.Code;
                        OnForwardTrend(nextCode + CodeSuffix);
                    }
                }
            }
        }

        /// <summary>
        /// Page Up and Page Down step through the same linked list as the mouse wheel, with the
        /// same wrap-around, and mark the key handled even when nothing changes.
        /// </summary>
        private void TechView_KeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs.Key == Key.Prior || keyEventArgs.Key == Key.Next)
            {
                var list = QuoteCacheInstance.Instance().GetLinkedList(_canvas.CurrSecurity.CodeType);
                var node = list.Find(_canvas.CurrSecurity);
                if (keyEventArgs.Key == Key.Prior)
                {
                    if (_canvas.CurrSecurity != null && node != null)
                    {
                        var preNode = node.Previous;
                        var preCode = preNode != null ? preNode.Value.Code : list.Last.Value.Code;
                        OnForwardTrend(preCode + CodeSuffix);
                    }
                    keyEventArgs.Handled = true;
                }
                else if (keyEventArgs.Key == Key.Next)
                {
                    if (_canvas.CurrSecurity != null && node != null)
                    {
                        var nextNode = node.Next;
                        var nextCode = nextNode != null ? nextNode.Value.Code : list.First.Value.Code;

                        OnForwardTrend(nextCode + CodeSuffix);
                    }
                    keyEventArgs.Handled = true;
                }
            }
        }

        /// <summary>
        /// The sender is the canvas under the pointer, so the info box shows that canvas's date;
        /// for a past day this is its MultHisDate.
        /// </summary>
        private void OnCanvasPriceChanged(object sender, TrendPrice price)
        {
            _priceInfoBox.SetPrice(price);
            _priceInfoBox.SetDate((sender as TrendCanvas).MultHisDate);
        }

        private void OnCanvasCrossMoved(DrawingObject obj, int index)
        {
        }

        /// <summary>
        /// Moves a visible crosshair onto the current data item of the canvas below it. GetPositon
        /// gives a position local to that canvas, so MultHisLeftOffset is added to turn it into a
        /// grid position. A (-1, -1) result leaves the crosshair unchanged.
        /// </summary>
        private void LoadCrossLine()
        {
            if (_crossLine.Visibility == Visibility.Visible)
            {
                var c = this.GetCanvasFromPosX(this._crossLine.PositonX);
                var pos = c.GetPositon(c.CurrentItemIndex);
                pos.X += c.MultHisLeftOffset;

                if ((pos.X == -1.0) && (pos.Y == -1.0))
                {
                    return;
                }

                _crossLine.PositonX = pos.X;
                _crossLine.PositonY = pos.Y;
                _crossLine.InvalidateVisual();
            }
        }

        /// <summary>
        /// Arrow keys move the crosshair across data points and across day boundaries; Down and Up
        /// add or remove a past day; other keys open related views. The Left and Right cases return
        /// early, skipping the base handler, when the current-day canvas is not enabled or no
        /// neighbouring canvas exists.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            var posX = 0.0;
            var posY = 0.0;
            var find = true;
            switch (e.Key)
            {
                case Key.Left:
                    {
                        if (!_canvas.Enable())
                        {
                            return;
                        }

                        TrendCanvas c = _canvas;
                        // With no crosshair yet, the current-day canvas picks its own start
                        // position, which is already in grid coordinates since that canvas starts
                        // at offset 0 while no past days are shown.
                        if (_crossLine.Visibility == Visibility.Hidden)
                        {
                            find = _canvas.LeftKeyDownPosition(ref posX, ref posY);
                        }
                        else
                        {
                            // Otherwise the crosshair's grid x is turned into the canvas's local
                            // x, stepped one item left, and turned back by adding the same offset.
                            posX = _crossLine.PositonX;
                            posY = _crossLine.PositonY;
                            c = GetCanvasFromPosX(posX);
                            posX -= c.MultHisLeftOffset;
                            find = c.LeftKeyDownPosition(ref posX, ref posY, false);
                            posX += c.MultHisLeftOffset;
                        }

                        // Stepping past the first item of a day moves to the day on its left. The
                        // new x is half a pixel left of the old canvas's offset, which
                        // GetCanvasFromPosX maps to that left canvas; at the oldest day the key
                        // does nothing.
                        if (!find)
                        {
                            double oldLeftPos = c.MultHisLeftOffset;
                            c = PreCanvas(c);
                            if (c != null)
                            {
                                posX = (oldLeftPos - 0.5);
                            }
                            else
                            {
                                return;
                            }
                        }

                        _crossLine.PositonX = posX;
                        _crossLine.PositonY = posY;
                        _crossLine.Visibility = Visibility.Visible;
                        _crossLine.InvalidateVisual();
                        DoMouseMove(new Point(posX, posY), MouseButtonState.Released, c);
                        break;
                    }

                case Key.Right:
                    {
                        if (!_canvas.Enable())
                        {
                            return;
                        }

                        TrendCanvas c = _canvas;
                        if (_crossLine.Visibility == Visibility.Hidden)
                        {
                            find = _canvas.RightKeyDownPosition(ref posX, ref posY);
                        }
                        else
                        {
                            posX = _crossLine.PositonX;
                            posY = _crossLine.PositonY;
                            c = GetCanvasFromPosX(posX);
                            posX -= c.MultHisLeftOffset;
                            find = c.RightKeyDownPosition(ref posX, ref posY, false);
                            posX += c.MultHisLeftOffset;
                        }

                        if (!find)
                        {
                            // Stepping past the last item of a day moves to the day on its right,
                            // with x set to that canvas's left offset; at the current day the key
                            // does nothing.
                            c = NextCanvas(c);
                            if (c != null)
                            {
                                posX = c.MultHisLeftOffset;
                            }
                            else
                            {
                                return;
                            }
                        }

                        _crossLine.PositonX = posX;
                        _crossLine.PositonY = posY;
                        _crossLine.Visibility = Visibility.Visible;
                        _crossLine.InvalidateVisual();
                        DoMouseMove(new Point(posX, posY), MouseButtonState.Released, c);
                        break;
                    }

                case Key.Down:
                    // Adds one older day, up to 9 past days plus today. multiDayNum is not raised
                    // here, so GotHisTrend adds this single canvas and requests nothing more.
                    if (_hisTrendCanvasList.Count <= 8)
                    {
                        var daycount = _hisTrendCanvasList.Count + 1;
                        codeChangeFalg = _canvas.CurrSecurity.Code;
                        QuoteComm.Instance().GetHisTrend(_canvas.CurrSecurity, -daycount);
                    }
                    break;
                case Key.Up:
                    // Up removes the oldest (leftmost) past day, the reverse of Down.
                    RemoveLastTrendItem();
                    break;

                case Key.Escape:
                    Messenger.Default.Send<CtrlMessage>(CtrlMessage.CreateMessage(MessageType.PagePrev));
                    e.Handled = true;
                    break;

                case Key.Return:
                case Key.F5:
                case Key.F8:
                    OnForwardCandle(_canvas.CurrSecurity.Code + CodeSuffix, (int) CAPIInterface.CYCLE.CYCLE_DAY);
                    e.Handled = true;
                    break;

                case Key.F1:
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.KeepSymbolTrend,
                        new SymbolField {Symbol = _canvas.CurrSecurity.Code}));
                    e.Handled = true;
                    break;

                case Key.F2:
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.KeepSymbolF9,
                        new SymbolField {Symbol = _canvas.CurrSecurity.Code}));
                    e.Handled = true;
                    break;

                case Key.System:
                    // Alt-based and F10 keys arrive as Key.System with the real key in SystemKey;
                    // F10 opens the info page for the shown security.
                    if (e.SystemKey == Key.F10 && _canvas.CurrSecurity != null)
                    {
                        MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.HandleF10,
                            _canvas.CurrSecurity));
                        e.Handled = true;
                    }
                    break;

                default:
                    break;
            }

            // Every case that does not return early also runs the base handler, including cases
            // that marked the event handled.
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Picks the canvas under the pointer from its x position in the grid, then treats the move
        /// like an arrow-key move.
        /// </summary>
        private void TechView_MouseMove(object sender, MouseEventArgs e)
        {
            var pos = e.GetPosition(grid);

            var canvas = GetCanvasFromPosX(pos.X);
            DoMouseMove(pos, e.LeftButton, canvas);
        }

        private void DoMouseMove(Point pos, MouseButtonState state, TrendCanvas canvas)
        {
            // While dragging with the left button down, the info box and right price label are
            // hidden; otherwise they are shown.
            if (state == MouseButtonState.Pressed)
            {
                _priceInfoBox.Visibility = Visibility.Hidden;
                _crossLineRightTextBlock.Visibility = Visibility.Hidden;
            }
            else
            {
                _priceInfoBox.Visibility = Visibility.Visible;
                _crossLineRightTextBlock.Visibility = Visibility.Visible;
            }
            // A position with a non-finite y cannot place the labels, so the rest is skipped; the
            // visibility changes above still apply.
            if (double.IsNaN(pos.Y) || double.IsInfinity(pos.Y))
            {
                return;
            }
            Canvas.SetTop(_crossLineLeftTextBlock, pos.Y);
            // The right label is moved up 7 px to centre its text on the line, and down by the
            // header height because it sits in a different layout than the left one.
            Canvas.SetTop(_crossLineRightTextBlock, pos.Y - 7 + HearderHeight);
            var p = canvas.GetPriceY(pos);
            var text = CommonUtil.FormatPrice(p, GetSecurity());
            _crossLineLeftTextBlock.Text = text;
            _crossLineRightTextBlock.Text = text;

            // The canvas under the pointer gets the move last, after the labels show the price it
            // computed for this y.
            canvas.DoMouseMove(pos, state);
        }

        /// <summary>
        /// Finds the chosen period from the caption TextBlock, the second child of the button's
        /// StackPanel, and compares it with localized resource strings. Two entries compare with
        /// fixed literals instead, so they match only that exact text. Minute, day, week and month
        /// captions open a candle view, the trend caption reopens this view, and the last entry
        /// opens the cycle setup.
        /// </summary>
        private void PeriodClick(object sender, RoutedEventArgs e)
        {
            var period = sender as UserButton;
            if (period != null && _canvas.CurrSecurity != null)
            {
                var panel = (StackPanel)period.Content;
                var text = (TextBlock)panel.Children[1];

                var code = _canvas.CurrSecurity.Code + CodeSuffix;
                if (text.Text == CoreResource.GetString("Tool_OneMin"))
                {
                    OnForwardCandle(code, (int)CAPIInterface.CYCLE.CYCLE_1MIN);
                }
                else if (text.Text == CoreResource.GetString("Tool_FiveMin"))
                {
                    OnForwardCandle(code, (int)CAPIInterface.CYCLE.CYCLE_5MIN);
                }
                else if (text.Text == "15分钟")
                {
                    OnForwardCandle(code, (int)CAPIInterface.CYCLE.CYCLE_15MIN);
                }
                else if (text.Text == CoreResource.GetString("Tool_ThirtyMin"))
                {
                    OnForwardCandle(code, (int)CAPIInterface.CYCLE.CYCLE_30MIN);
                }
                else if (text.Text == CoreResource.GetString("Tool_SixtyMin"))
                {
                    OnForwardCandle(code, (int)CAPIInterface.CYCLE.CYCLE_60MIN);
                }
                else if (text.Text == CoreResource.GetString("Tool_Day"))
                {
                    OnForwardCandle(code, (int)CAPIInterface.CYCLE.CYCLE_DAY);
                }
                else if (text.Text == CoreResource.GetString("Tool_Week"))
                {
                    OnForwardCandle(code, (int)CAPIInterface.CYCLE.CYCLE_WEEK);
                }
                else if (text.Text == CoreResource.GetString("Tool_Month"))
                {
                    OnForwardCandle(code, (int)CAPIInterface.CYCLE.CYCLE_MONTH);
                }
                else if (text.Text == CoreResource.GetString("Tool_Trend"))
                {
                    OnForwardTrend(code);
                }
                else if (text.Text == "多日线")
                {
                    CycleSet.ShowCycleSet(code);
                }
            }
        }

        /// <summary>
        /// Toggles membership of the shown security in the portfolio.
        /// </summary>
        private void OnPortfolioClick(object sender, RoutedEventArgs e)
        {
            if (IsInPortfolio(_canvas.CurrSecurity.Code))
            {
                OnRemovePortfolio(_canvas.CurrSecurity.Code);
            }
            else
            {
                OnAddPortfolio(_canvas.CurrSecurity.Code);
            }
        }

        /// <summary>
        /// Sends the info request both to MessageCenter and through the messenger, so listeners on
        /// either channel receive it.
        /// </summary>
        private void buttonInfo_Click(object sender, RoutedEventArgs e)
        {
            if (_canvas.CurrSecurity != null)
            {
                var message = CtrlMessage.CreateMessage(MessageType.HandleF10, _canvas.CurrSecurity);
                MessageCenter.Instance().GotMessage(message);
                Messenger.Default.Send<CtrlMessage>(message);
            }
        }

        /// <summary>
        /// Handles one past-day reply: it checks the reply, adds a canvas for that day at the far
        /// left, recalculates the shared range and offsets, and requests the next older day if more
        /// are wanted.
        /// </summary>
        private void GotHisTrend(AnsHisTrend answerData)
        {
            if (answerData == null)
            {
                return;
            }
            if (codeChangeFalg != (_canvas.CurrSecurity).Code)//切换后承接上次多日线
            {
                return;
            }
            //转换
            const double factor = 1000;
            // The reply's previous close is divided by 1000 to get the price unit passed to
            // HandleHisTrend, and it becomes the new canvas's PrevClose.
            var prevClose = answerData.HisTrend.HisTrendHead.PrevClose / factor;
            var gotList = QuoteComm.Instance().HandleHisTrend(answerData, prevClose);
            if (gotList == null)
            {
                return;
            }
           
            // Clearing here, and not when the request was made, keeps the old days on screen until
            // the first new reply has been converted.
            if (clearDataFlag)
            {
                ClearHisTrendItem();
                clearDataFlag = false;
            }
            var date = answerData.HisTrend.HisTrendHead.Date;
            // A day that is already shown is skipped. Returning here also ends a chained request,
            // because the next day is requested only further down.
            if (IsContainHisDate(date))
            {
                return;
            }

            // The new column, the list entry and the grid child all go in at index 0, so past-day
            // canvases stay the first children of the grid. RemoveLastTrendItem and
            // ClearHisTrendItem remove children by index and depend on this.
            grid.ColumnDefinitions.Insert(0, new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});
            var canvasNew = new TrendCanvas();
            canvasNew.OnPriceChanged += OnCanvasPriceChanged;
            canvasNew.OnCrossMoved += OnCanvasCrossMoved;
            canvasNew.OnRegionChanged += OnCanvasRegionChanged;
            _hisTrendCanvasList.Insert(0, canvasNew);
            grid.Children.Insert(0, canvasNew);
            for (int i = 0; i < _hisTrendCanvasList.Count; i++)
            {
                Grid.SetColumn(_hisTrendCanvasList[i], i);
            }
            // The current-day canvas moves to the last column, and the crosshair is moved to the
            // end of the children and spans every column so it can cross day boundaries.
            Grid.SetColumn(_canvas, _hisTrendCanvasList.Count);
            grid.Children.Remove(_crossLine);
            grid.Children.Add(_crossLine);
            Grid.SetColumn(_crossLine, 0);
            Grid.SetColumnSpan(_crossLine, _hisTrendCanvasList.Count + 1);
            
            canvasNew.CurrSecurity = _canvas.CurrSecurity;
            canvasNew.MultHisDate = date;
            canvasNew.PrevClose = prevClose;
            canvasNew.IsMultHisTrend = true;
            canvasNew.HasMultHisTrend = true;
            // Loading the data and computing the shared range run together, so the range includes
            // the new day's prices.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                canvasNew.GotPriceList(gotList);
                //重新计算 每个多日的上下范围 按最大值和最小值
                ComputeHisData();
            });
          
            // Chained loading: with multiDayNum 3, the first reply makes the count 1 and requests
            // day -2, the second requests -3, and the third sets multiDayNum to 0.
            if (_hisTrendCanvasList.Count < multiDayNum)
            {
                var daycount = _hisTrendCanvasList.Count + 1;
                QuoteComm.Instance().GetHisTrend(_canvas.CurrSecurity, -daycount);
            }
            else
            {
                multiDayNum = 0;
            }
        }

        /// <summary>
        /// 重新计算多日分时 所有页面的的上下限
        /// </summary>
        private void ComputeHisData()
        {
            // Starts at -1 and takes the first canvas's values at index 0; later canvases widen
            // the range with Max and Min.
            double highest = -1;
            double lowest = -1;
            for (int i = 0; i < _hisTrendCanvasList.Count; i++)
            {
                if (_hisTrendCanvasList[i].DataList != null)
                {
                    var h = _hisTrendCanvasList[i].DataList.GetHighestPrice(0, _hisTrendCanvasList[i].DataList.ItemCount, _canvas.CurrSecurity.IsIndex());
                    var l = _hisTrendCanvasList[i].DataList.GetLowestPrice(0, _hisTrendCanvasList[i].DataList.ItemCount, _canvas.CurrSecurity.IsIndex());
                    if (i == 0)
                    {
                        highest = h;
                        lowest = l;
                    }
                    else
                    {
                        highest = Math.Max(highest, h);
                        lowest = Math.Min(lowest, l);
                    }
                }
            }
            //如果多日线是当日图(_hisTrendCanvasList.Count等于0，)，那么多日线采用当日图的坐标轴显示
            if (_hisTrendCanvasList.Count > 0)
            {
                _canvas.MultHisHighestRegionPrice = highest;
                _canvas.MultHisLowestRegionPrice = lowest;
                //计算的最高价最低价对每天都一样，只不过显示的时候需要偏移
                foreach (var item in _hisTrendCanvasList)
                {
                    item.MultHisHighestRegionPrice = highest;
                    item.MultHisLowestRegionPrice = lowest;
                }

                _canvas.HasMultHisTrend = true;
            }
            else
            {
                _canvas.HasMultHisTrend = false;
            }
            //计算每个画布的偏移
            var offsetPixel = grid.ActualWidth/(_hisTrendCanvasList.Count + 1);
            _canvas.MultHisLeftOffset = offsetPixel*_hisTrendCanvasList.Count; //多了一页
            for (int i = 0; i < _hisTrendCanvasList.Count; i++)
            {
                _hisTrendCanvasList[i].MultHisLeftOffset = offsetPixel*i;
            }
        }

        /// <summary>
        /// Dates are compared as stored on each canvas, so a reply is a duplicate only if its head
        /// carries exactly the same date value.
        /// </summary>
        private bool IsContainHisDate(uint date)
        {
            return _hisTrendCanvasList.Any(t => t.MultHisDate == date);
        }

        /// <summary>
        /// Remove from last,和加载多日分时相反操作
        /// </summary>
        private void RemoveLastTrendItem()
        {
            if (_hisTrendCanvasList.Count > 0)
            {
                grid.ColumnDefinitions.RemoveAt(0);
                grid.Children.RemoveAt(0);
                _hisTrendCanvasList.RemoveAt(0);

                for (int i = 0; i < _hisTrendCanvasList.Count; i++)
                {
                    Grid.SetColumn(_hisTrendCanvasList[i], i);
                }
                Grid.SetColumn(_canvas, _hisTrendCanvasList.Count);
                grid.Children.Remove(_crossLine);
                grid.Children.Add(_crossLine);
                Grid.SetColumn(_crossLine, 0);
                Grid.SetColumnSpan(_crossLine, _hisTrendCanvasList.Count + 1);
                //重新计算上下限
                ComputeHisData();
            }
        }

        /// <summary>
        /// 清理多日分时其他页面
        /// </summary>
        private void ClearHisTrendItem()
        {
            if (_hisTrendCanvasList.Count > 0)
            {
                grid.ColumnDefinitions.RemoveRange(0, _hisTrendCanvasList.Count);
                grid.Children.RemoveRange(0, _hisTrendCanvasList.Count);
                _hisTrendCanvasList.Clear();
                Grid.SetColumn(_canvas, 0);
                Grid.SetColumn(_crossLine, 0);
                //重新计算上下限
                ComputeHisData();
            }
        }

        /// <summary>
        /// Maps a grid x position to a canvas with the offsets from ComputeHisData. Example with
        /// offsets 0, 250, 500 and 750: x 600 returns the third past day and x 800 the current day.
        /// An x before every offset, such as a negative one, also returns the current day.
        /// </summary>
        private TrendCanvas GetCanvasFromPosX(double x)
        {
            if (x >= _canvas.MultHisLeftOffset)
            {
                return _canvas;
            }
            for (int i = _hisTrendCanvasList.Count - 1; i >= 0; i--)
            {
                if (x >= _hisTrendCanvasList[i].MultHisLeftOffset)
                {
                    return _hisTrendCanvasList[i];
                }
            }
            return _canvas;
        }

        /// <summary>
        /// Returns the canvas right of the given one: null for the current day, the current day for
        /// the newest past day, and otherwise the list entry after the one whose offset matches.
        /// </summary>
        private TrendCanvas NextCanvas(TrendCanvas curCanvas)
        {
            if (curCanvas == _canvas)
            {
                return null;
            }
            if (_hisTrendCanvasList.Count > 0 && curCanvas == _hisTrendCanvasList[_hisTrendCanvasList.Count - 1])
            {
                return _canvas;
            }
            for (int i = 0; i < _hisTrendCanvasList.Count; i++)
            {
                if (curCanvas.MultHisLeftOffset == _hisTrendCanvasList[i].MultHisLeftOffset)
                {
                    return _hisTrendCanvasList[i + 1];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the canvas left of the given one: the newest past day for the current day, null
        /// for the oldest past day, and otherwise the list entry before the one whose offset
        /// matches. With no past days it returns null.
        /// </summary>
        private TrendCanvas PreCanvas(TrendCanvas curCanvas)
        {
            if (_hisTrendCanvasList.Count > 0 && curCanvas == _canvas)
            {
                return _hisTrendCanvasList[_hisTrendCanvasList.Count - 1];
            }
            if (_hisTrendCanvasList.Count > 0 && curCanvas == _hisTrendCanvasList[0])
            {
                return null;
            }
            for (int i = 0; i < _hisTrendCanvasList.Count; i++)
            {
                if (curCanvas.MultHisLeftOffset == _hisTrendCanvasList[i].MultHisLeftOffset)
                {
                    return _hisTrendCanvasList[i - 1];
                }
            }
            return null;
        }
        /// <summary>
        /// 多日分时非当日日线
        /// </summary>
        private void DoMultHisTrend(int day)
        {
            if (day == _hisTrendCanvasList.Count + 1)
            {
                return;
            }
            if (day <= _hisTrendCanvasList.Count)
            {
                var tmp = _hisTrendCanvasList.Count - day + 1;
                for (int i = 0; i < tmp; i++)
                {
                    RemoveLastTrendItem();
                }
                return;
            }
            // A larger number sets clearDataFlag, so all existing past days are replaced when the
            // first reply arrives. The chain then rebuilds them from yesterday (-1) backwards
            // until multiDayNum days are loaded.
            if (day == 1)
            {
                ClearHisTrendItem();
            }
            else
            {
                clearDataFlag = true;
            }
            multiDayNum = day - 1;
            if (multiDayNum != 0)
            {
                codeChangeFalg = _canvas.CurrSecurity.Code;
                QuoteComm.Instance().GetHisTrend(_canvas.CurrSecurity, -1);
            }
        }

        /// <summary>
        /// The multi-day commands can run at any time; DoMultHisTrend decides what each one
        /// changes.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Command bindings for 1 to 10 days, each passing its day count to DoMultHisTrend, the
        /// same as the matching context menu items.
        /// </summary>
        private void MultiTrendDay_Executed1(object sender, ExecutedRoutedEventArgs e)
        {
            DoMultHisTrend(1);
        }

        private void MultiTrendDay_Executed2(object sender, ExecutedRoutedEventArgs e)
        {
            DoMultHisTrend(2);
        }

        private void MultiTrendDay_Executed3(object sender, ExecutedRoutedEventArgs e)
        {
            DoMultHisTrend(3);
        }

        private void MultiTrendDay_Executed4(object sender, ExecutedRoutedEventArgs e)
        {
            DoMultHisTrend(4);
        }

        private void MultiTrendDay_Executed5(object sender, ExecutedRoutedEventArgs e)
        {
            DoMultHisTrend(5);
        }

        private void MultiTrendDay_Executed6(object sender, ExecutedRoutedEventArgs e)
        {
            DoMultHisTrend(6);
        }

        private void MultiTrendDay_Executed7(object sender, ExecutedRoutedEventArgs e)
        {
            DoMultHisTrend(7);
        }

        private void MultiTrendDay_Executed8(object sender, ExecutedRoutedEventArgs e)
        {
            DoMultHisTrend(8);
        }

        private void MultiTrendDay_Executed9(object sender, ExecutedRoutedEventArgs e)
        {
            DoMultHisTrend(9);
        }

        private void MultiTrendDay_Executed10(object sender, ExecutedRoutedEventArgs e)
        {
            DoMultHisTrend(10);
        }

        /// <summary>
        /// Fits the context menu to the shown security before it opens: only the add or the remove
        /// portfolio item is enabled, depending on membership. For index securities the info, tick,
        /// price distribution and section statistics items are hidden.
        /// </summary>
        private void ContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            if (_canvas.CurrSecurity != null)
            {
                if (PortfolioManager.Instance().CheckPortfolio(_canvas.CurrSecurity.Code))
                {
                    AddSelfStockItem.IsEnabled = false;
                    DeleteSelfStockItem.IsEnabled = true;
                }
                else
                {
                    AddSelfStockItem.IsEnabled = true;
                    DeleteSelfStockItem.IsEnabled = false;
                }

                //指数
                if (_canvas.CurrSecurity.IsIndex())
                {
                    F10Item.Visibility = Visibility.Collapsed;
                    TickItem.Visibility = Visibility.Collapsed;
                    PriceDistributeItem.Visibility = Visibility.Collapsed;
                    SectionStatisticalItem.Visibility = Visibility.Collapsed;
                }
                else
                {
                    F10Item.Visibility = Visibility.Visible;
                    TickItem.Visibility = Visibility.Visible;
                    PriceDistributeItem.Visibility = Visibility.Visible;
                    SectionStatisticalItem.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Dispatches on which menu item was clicked, comparing the sender with each named item.
        /// Items that act on the shown security read _canvas.CurrSecurity. Marking with a number
        /// stores it with empty text, and the multi-day items call DoMultHisTrend with their day
        /// count.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender == BackItem)
            {
                Messenger.Default.Send<CtrlMessage>(CtrlMessage.CreateMessage(MessageType.PagePrev));
                return;
            }
            else if (sender == F10Item)
            {
                // Unlike buttonInfo_Click, this item sends the info request only through
                // MessageCenter.
                MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.HandleF10, _canvas.CurrSecurity));
                return;
            }
            else if (sender == KLineItem)
            {
                OnForwardCandle(_canvas.CurrSecurity.Code + CodeSuffix, (int)CAPIInterface.CYCLE.CYCLE_DAY);
                return;
            }
            else if (sender == TickItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.KeepSymbolTrend, new SymbolField { Symbol = _canvas.CurrSecurity.Code }));
                return;
            }
            else if (sender == PriceDistributeItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.KeepSymbolF9, new SymbolField { Symbol = _canvas.CurrSecurity.Code }));
                return;
            }
            else if (sender == MultiPeriodChartItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.OpenMultiCycle, new SymbolField { Symbol = _canvas.CurrSecurity.Code }));
                return;
            }
            else if (sender == SectionStatisticalItem)
            {
                // Builds the same view model as the SectionStatistical message handler in the
                // constructor, without the visibility check.
                var sectionStatisticalTrendViewModel = new SectionStatisticalTrendViewModel();
                sectionStatisticalTrendViewModel.RelatedSecurity = _canvas.CurrSecurity;
                sectionStatisticalTrendViewModel.SecurityView = bidAskView.securityView;
                Messenger.Default.Send<CtrlMessage>(CtrlMessage.CreateMessage(MessageType.HandleSectionStatistical,
                    sectionStatisticalTrendViewModel));
                return;
            }
            else if (sender == AddSelfStockItem)
            {
                OnAddPortfolio(_canvas.CurrSecurity.Code);
                return;
            }
            else if (sender == DeleteSelfStockItem)
            {
                OnRemovePortfolio(_canvas.CurrSecurity.Code);
                return;
            }
            else if (sender == MultiTrendCurDayItem)
            {
                DoMultHisTrend(1);
                return;
            }
            else if (sender == MultiTrend2DayItem)
            {
                DoMultHisTrend(2);
                return;
            }
            else if (sender == MultiTrend3DayItem)
            {
                DoMultHisTrend(3);
                return;
            }
            else if (sender == MultiTrend4DayItem)
            {
                DoMultHisTrend(4);
                return;
            }
            else if (sender == MultiTrend5DayItem)
            {
                DoMultHisTrend(5);
                return;
            }
            else if (sender == MultiTrend6DayItem)
            {
                DoMultHisTrend(6);
                return;
            }
            else if (sender == MultiTrend7DayItem)
            {
                DoMultHisTrend(7);
                return;
            }
            else if (sender == MultiTrend8DayItem)
            {
                DoMultHisTrend(8);
                return;
            }
            else if (sender == MultiTrend9DayItem)
            {
                DoMultHisTrend(9);
                return;
            }
            else if (sender == MultiTrend10DayItem)
            {
                DoMultHisTrend(10);
                return;
            }
            else if (sender == MarkCodeCancelItem)
            {
                PortfolioManager.Instance().RemoveMarked(_canvas.CurrSecurity.Code);
                return;
            }
            else if (sender == MarkCode1Item)
            {
                PortfolioManager.Instance().AddMarked(_canvas.CurrSecurity.Code, 1, "");
                return;
            }
            else if (sender == MarkCode2Item)
            {
                PortfolioManager.Instance().AddMarked(_canvas.CurrSecurity.Code, 2, "");
                return;
            }
            else if (sender == MarkCode3Item)
            {
                PortfolioManager.Instance().AddMarked(_canvas.CurrSecurity.Code, 3, "");
                return;
            }
            else if (sender == MarkCode4Item)
            {
                PortfolioManager.Instance().AddMarked(_canvas.CurrSecurity.Code, 4, "");
                return;
            }
            else if (sender == MarkCode5Item)
            {
                PortfolioManager.Instance().AddMarked(_canvas.CurrSecurity.Code, 5, "");
                return;
            }
            else if (sender == MarkCode6Item)
            {
                PortfolioManager.Instance().AddMarked(_canvas.CurrSecurity.Code, 6, "");
                return;
            }
            else if (sender == MarkCodeTextItem)
            {
                PortfolioManager.Instance().ShowMarkedTextWindow(_canvas.CurrSecurity);
                return;
            }
            else if (sender == MarkManagerItem)
            {
                PortfolioManager.Instance().ShowMarkedManagerWindow();
            }
            else
            {
                return;
            }
        }
    }
}
