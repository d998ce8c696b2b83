/*
 * Shows one security as a trend view plus seven candle views in ChartGrid, and routes quote data,
 * keys, the mouse wheel and context-menu choices either to those views or to the app's messaging.
 * Init is the entry point: it detaches the old children, wires the reused trend view and seven new
 * candle views to this control's request and forward handlers, and records the security in the
 * quote cache. Trend data goes only to the trend view, candle data to every candle view, and ticks
 * to all of them. Scrolling re-runs Init on a neighbouring security, so Clear must undo the wiring
 * first.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Quote.Common;
using Tornenor.Quote.Core;
using Tornenor.Quote.View.Candle;
using Tornenor.Quote.View.Trend;
using MenuItem = System.Windows.Controls.MenuItem;
using Key = System.Windows.Input.Key;
using System.Collections.Generic;

namespace Tornenor.Quote.View
{
    /// <summary>
    /// MultiPeriodChart.xaml 的交互逻辑
    /// </summary>
    public partial class MultiPeriodChart
    {
        /// <summary>
        /// Set by Init and null until then; the wheel, F10 and context-menu paths check it for
        /// null.
        /// </summary>
        public Security RelatedSecurity { get; set; }

        /// <summary>
        /// Created once and reused by every Init, unlike the candle views, so its handlers must be
        /// removed in Clear before Init adds them again.
        /// </summary>
        private readonly SimpleTrend _trendView = new SimpleTrend();
        /// <summary>
        /// Refilled with seven new views on each Init, in the same order they are added to
        /// ChartGrid after the trend view.
        /// </summary>
        private readonly List<SimpleKLineView> _candleViews = new List<SimpleKLineView>();

        public MultiPeriodChart()
        {
            InitializeComponent();
            MouseWheel += TechView_MouseWheel;
        }

        /// <summary>
        /// Unsubscribes the trend view and every candle view before emptying the list and the grid,
        /// so a repeated Init neither doubles the trend handlers nor leaves old candle views
        /// attached to this control.
        /// </summary>
        private void Clear()
        {
            _trendView.Clear();
            _trendView.RequestTrend -= OnRequestTrend;
            _trendView.ForwardTrend -= OnForwardTrend;
            foreach (var item in _candleViews)
            {
                item.RequestCandle -= OnRequestCandle;
                item.ForwardCandle -= OnForwardCandle;
            }
            _candleViews.Clear();
            ChartGrid.Children.Clear();
        }

        public void Init(Security security)
        {
            RelatedSecurity = security;
            // Clear runs before re-subscribing; without it each wheel step would add another copy
            // of the trend handlers.
            Clear();
            _trendView.RequestTrend += OnRequestTrend;
            _trendView.ForwardTrend += OnForwardTrend;
            ChartGrid.Children.Add(_trendView);

            _trendView.Init(security);
            for (var i = 0; i < 7; i++)
            {
                var candleView = new SimpleKLineView();
                candleView.RequestCandle += OnRequestCandle;
                candleView.ForwardCandle += OnForwardCandle;
                _candleViews.Add(candleView);
                ChartGrid.Children.Add(candleView);
            }
            // Each candle view gets the same security and its own second argument, assigned per
            // index rather than in the loop.
            _candleViews[0].Init(security, 48);
            _candleViews[1].Init(security, 64);
            _candleViews[2].Init(security, 80);
            _candleViews[3].Init(security, 96);
            _candleViews[4].Init(security, 16);
            _candleViews[5].Init(security, 128);
            _candleViews[6].Init(security, 144);
            
            QuoteCacheInstance.Instance().CurSecurity = security;

        }

        /// <summary>
        /// Steps through the linked list of securities that share the current security's CodeType,
        /// wrapping at both ends.
        /// </summary>
        private void TechView_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (RelatedSecurity != null)
            {
                var list = QuoteCacheInstance.Instance().InitLinkedSecurities[RelatedSecurity.CodeType];
                // If the current security is not in that list, the wheel does nothing.
                var node = list.Find(RelatedSecurity);
                if (node != null)
                {
                    // A positive Delta (wheel pushed away) moves back in the list, a negative one
                    // moves forward.
                    var dir = e.Delta > 0 ? -1 : 1;
                    
                    if (dir == -1)
                    {
                        var prevNode = node.Previous;
                        // The first node has no Previous, so it wraps to the last security: in a
                        // list A, B, C, scrolling up on A shows C.
                        Init(prevNode != null ? prevNode.Value : QuoteCacheInstance.Instance().InitLinkedSecurities[RelatedSecurity.CodeType].Last.Value);
                    }
                    else
                    {
                        var nextNode = node.Next;
                        // The last node has no Next, so it wraps to the first: scrolling down on C
                        // shows A.
                        Init(nextNode != null ? nextNode.Value : QuoteCacheInstance.Instance().InitLinkedSecurities[RelatedSecurity.CodeType].First.Value );
                    }
                }
            }
        }

        public override void GotTrend(TrendList list)
        {
            _trendView.GotTrend(list);
        }

        public override void GotCandle(Com.Tornenor.Net.Protocol.Quote.Candlestick.AnsDayData list)
        {
            foreach (var item in _candleViews)
            {
                item.GotCandle(list);
            }
        }

        public override void GotTick(Tick tick, bool isAutoPush)
        {
            _trendView.GotTick(tick, isAutoPush);
            foreach (var item in _candleViews)
            {
                item.GotTick(tick, isAutoPush);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Up and Down zoom every candle view together; the other keys send the same messages
            // as the matching context-menu items.
            switch (e.Key)
            {
                case Key.Up://压缩SK线全部指标横坐标长度
                    foreach (var item in _candleViews)
                    {
                        item.ZoomOutAllChar();
                    }
                    e.Handled = true;
                    break;
                case Key.Down: //扩展SK线全部指标横坐标长度
                    foreach (var item in _candleViews)
                    {
                        item.ZoomInAllChar();
                    }
                    e.Handled = true;
                    break;
                case Key.Escape: //返回
                    // Unlike the other handled keys, Escape leaves e.Handled false, so the key
                    // keeps routing after the message is sent.
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.BackForward, null));
                    break;
                case Key.F1:
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.TransformView, new SymbolField() { Symbol = RelatedSecurity.Code }));
                    e.Handled = true;
                    break;
                case Key.F2: //单笔分析
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotoPriceDistribute, new SymbolField() { Symbol = RelatedSecurity.Code }));
                    e.Handled = true;
                    break;
                // WPF reports F10 as Key.System, so the real key is read from SystemKey.
                case Key.System:
                    if (e.SystemKey == Key.F10 && RelatedSecurity != null)//个股资料
                    {
                        // This path calls MessageCenter directly, not the Messenger used by the
                        // other keys.
                        MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.LoadSideView, RelatedSecurity));
                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Refreshes the menu on each opening: exactly one of add and delete is enabled, depending
        /// on whether the code is already in the portfolio, and the F10, tick and
        /// price-distribution items are hidden for indexes. With no security the items keep their
        /// last state.
        /// </summary>
        private void ContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            if (RelatedSecurity != null)
            {
                if (PortfolioManager.Instance().CheckPortfolio(RelatedSecurity.Code))
                {
                    AddSelfStockItem.IsEnabled = false;
                    DeleteSelfStockItem.IsEnabled = true;
                }
                else
                {
                    AddSelfStockItem.IsEnabled = true;
                    DeleteSelfStockItem.IsEnabled = false;
                }
                if (RelatedSecurity.IsIndex())
                {
                    F10Item.Visibility =  Visibility.Collapsed;
                    TickItem.Visibility = Visibility.Collapsed;
                    PriceDistributeItem.Visibility = Visibility.Collapsed;
                }
                else
                {
                    F10Item.Visibility = Visibility.Visible;
                    TickItem.Visibility = Visibility.Visible;
                    PriceDistributeItem.Visibility = Visibility.Visible;
                }

            }
        }
        
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Finds the clicked item by reference; Back, F10, Tick and PriceDistribute send the
            // same messages as Escape, F10, F1 and F2.
            if (sender == BackItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.BackForward, null));
            }
            else if (sender == F10Item)
            {
                MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.LoadSideView, RelatedSecurity));
            }
            else if (sender == TickItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.TransformView, new SymbolField() { Symbol = RelatedSecurity.Code }));
            }
            else if (sender == PriceDistributeItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotoPriceDistribute, new SymbolField() { Symbol = RelatedSecurity.Code }));
            }
            else if (sender == AddSelfStockItem)
            {
                OnAddPortfolio(RelatedSecurity.Code);
            }
            else if (sender == DeleteSelfStockItem)
            {
                OnRemovePortfolio(RelatedSecurity.Code);
            }

        }
        
    }
}
