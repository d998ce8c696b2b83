/*
 * Hosts a tick-by-tick view for one security: the header text blocks show its code and name, and
 * CanvasTick holds the security, takes in the data and draws it. Init loads a security and is
 * reached from RefreshPage, from a REFRESH_CURRPAGE message and from outside callers. Live data
 * arrives through GotTick and GotSimpleTick, which the base class sees first and the canvas gets
 * only while the view is visible, on the UI thread. Mouse, keyboard and context-menu actions
 * either page the canvas or send CtrlMessage navigation requests carrying the current security's
 * code.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Quote.Common;
using Tornenor.Quote.Core;

namespace Tornenor.Quote.View.BidAsk
{
    public partial class TickView : QuoteViewBase
    {
        public TickView()
        {
            InitializeComponent();
            // The handler is registered against this instance; ACTION_REFRESH only redraws the
            // canvas, while REFRESH_CURRPAGE reloads data and does so only while the view is
            // visible.
            Messenger.Default.Register<CtrlMessage>(this, (message) =>
                {
                    if (message.Type == MessageType.ACTION_REFRESH)
                    {
                        CanvasTick.InvalidateVisual();
                    }
                    else if (message.Type == MessageType.REFRESH_CURRPAGE && IsVisible)
                    {
                        var curSec = GetSecurity();
                        if (curSec != null)
                        {
                            var code = curSec.Code;
                            // Looking the code up in the cache hands Init the cache's current
                            // Security object rather than the one the canvas already holds; if the
                            // cache has no entry, nothing is reloaded.
                            var current = QuoteCacheInstance.Instance().GetSecurity(code);
                            if (current != null)
                            {
                                Init(current);
                            }
                        }
                    }
                });

            // Any left click takes focus so that OnKeyDown receives the paging and function keys.
            this.MouseLeftButtonDown += (sender, args) => SetFocus();
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // A double click sends the same back-to-previous-page request as Escape and the Back
            // menu item.
            Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.ACTION_FORWARD_PAGEOLD, null));
            e.Handled = true;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // A positive Delta (wheel rolled away from the user) pages up; zero or negative pages
            // down, and the event is marked handled in both cases so it does not bubble to
            // enclosing controls.
            if (e.Delta > 0)
            {
                CanvasTick.DoPageUp();
                e.Handled = true;
            }
            else
            {
                CanvasTick.DoPageDown();
                e.Handled = true;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Arrow keys and page keys share the same paging, and marking them handled keeps them
            // from moving focus or scrolling a parent.
            if (e.Key == Key.Down || e.Key == Key.PageDown)
            {
                CanvasTick.DoPageDown();
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.PageUp)
            {
                CanvasTick.DoPageUp();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.ACTION_FORWARD_PAGEOLD, null));
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                // F2 sends the same price-distribution request as the context-menu item, with the
                // current code wrapped in a SymbolField.
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.ACTION_FORWARD_PRICEDIST,
                                                                 new SymbolField() { Symbol = CanvasTick.RelatedSecurity.Code}));
                e.Handled = true;
            }
            else if (e.Key == Key.F3 || e.Key == Key.F4)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.ACTION_FORWARD_PAGEOLD, null));
                //按键处理，还原到报价表页
            }
            else if (e.Key == Key.F5)
            {
                // F5 opens the trend view for the current code through the base-class helper, the
                // same as the Trend menu item.
                OnForwardTrend(CanvasTick.RelatedSecurity.Code);
                e.Handled = true;
            }
        }

        /// <summary>
        /// A null security leaves the view as it was. Otherwise the header is filled in, CanvasTick
        /// is reset with the security and OnRequestStockTick as its callback, and the cache's
        /// CurSecurity is pointed at this security.
        /// </summary>
        public void Init(Security security)
        {
            if (security != null)
            {
                TextSymbol.Text = security.Code;
                TextName.Text = security.StockName;
                CanvasTick.Init(security, OnRequestStockTick);
                QuoteCacheInstance.Instance().CurSecurity = security;
            }
        }

        /// <summary>
        /// Reloads whatever security the canvas holds; if that is null, Init does nothing.
        /// </summary>
        public override void RefreshPage()
        {
            var security = GetSecurity();
            Init(security);
        }

        /// <summary>
        /// The canvas is the only holder of the current security; this view keeps no copy of its
        /// own.
        /// </summary>
        public Security GetSecurity()
        {
            return CanvasTick.RelatedSecurity;
        }

        /// <summary>
        /// CheckBeginInvokeOnUI runs the canvas update at once when already on the UI thread and
        /// queues it to the dispatcher otherwise, so ticks delivered on another thread never touch
        /// the canvas directly.
        /// </summary>
        public override void GotTick(Tick tick, bool isAutoPush)
        {
            base.GotTick(tick, isAutoPush);
            if (IsVisible)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        CanvasTick.GotTick(tick);
                    });
            }
        }

        /// <summary>
        /// Same pattern for a batch: base class first, then the visible canvas on the UI thread,
        /// with the list reference passed on unchanged.
        /// </summary>
        public override void GotSimpleTick(List<SimpleTick> list)
        {
            base.GotSimpleTick(list);
            if (IsVisible)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        CanvasTick.GotSimpleTick(list);
                    });
            }
        }

        /// <summary>
        /// Before the menu shows, exactly one of the add and remove portfolio items is enabled,
        /// depending on whether the code is already in the portfolio, and index securities hide the
        /// F10 and price-distribution items. With no security the items keep their previous state.
        /// </summary>
        private void ContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            if (CanvasTick.RelatedSecurity != null)
            {
                if (PortfolioManager.Instance().CheckPortfolio(CanvasTick.RelatedSecurity.Code))
                {
                    AddSelfStockItem.IsEnabled = false;
                    DeleteSelfStockItem.IsEnabled = true;
                }
                else
                {
                    AddSelfStockItem.IsEnabled = true;
                    DeleteSelfStockItem.IsEnabled = false;
                }
                if (CanvasTick.RelatedSecurity.IsIndex())
                {
                    F10Item.Visibility = Visibility.Collapsed;
                    PriceDistributeItem.Visibility = Visibility.Collapsed;
                }
                else
                {
                    F10Item.Visibility = Visibility.Visible;
                    PriceDistributeItem.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Dispatches on which menu item raised Click; every branch works from the canvas's current
        /// security.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender == BackItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.ACTION_FORWARD_PAGEOLD, null));
            }
            else if (sender == F10Item)
            {
                // F10 goes straight to MessageCenter with the whole Security object, unlike the
                // other navigation items, which go through Messenger.
                MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ACTION_QUOTE_F10,
                                                                              CanvasTick.RelatedSecurity));
            }
            else if (sender == TrendItem)
            {
                OnForwardTrend(CanvasTick.RelatedSecurity.Code);
            }
            else if (sender == KLineItem)
            {
                // The K-line item opens the candle chart on the daily cycle.
                OnForwardCandle(CanvasTick.RelatedSecurity.Code, (int)CAPIInterface.CYCLE.CYCLE_DAY);
            }
            else if (sender == PriceDistributeItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.ACTION_FORWARD_PRICEDIST,
                                               new SymbolField()
                                               {
                                                   Symbol = CanvasTick.RelatedSecurity.Code,
                                               }));
            }
            else if (sender == AddSelfStockItem)
            {
                OnAddPortfolio(CanvasTick.RelatedSecurity.Code);
            }
            else if (sender == DeleteSelfStockItem)
            {
                OnRemovePortfolio(CanvasTick.RelatedSecurity.Code);
            }
            else if (sender == MarkCodeCancelItem)
            {
                PortfolioManager.Instance().RemoveMarked(CanvasTick.RelatedSecurity.Code);
            }
            else if (sender == MarkCode1Item)
            {
                // The six mark items differ only in the number passed to AddMarked, 1 through 6,
                // each with an empty string.
                PortfolioManager.Instance().AddMarked(CanvasTick.RelatedSecurity.Code, 1, "");
            }
            else if (sender == MarkCode2Item)
            {
                PortfolioManager.Instance().AddMarked(CanvasTick.RelatedSecurity.Code, 2, "");
            }
            else if (sender == MarkCode3Item)
            {
                PortfolioManager.Instance().AddMarked(CanvasTick.RelatedSecurity.Code, 3, "");
            }
            else if (sender == MarkCode4Item)
            {
                PortfolioManager.Instance().AddMarked(CanvasTick.RelatedSecurity.Code, 4, "");
            }
            else if (sender == MarkCode5Item)
            {
                PortfolioManager.Instance().AddMarked(CanvasTick.RelatedSecurity.Code, 5, "");
            }
            else if (sender == MarkCode6Item)
            {
                PortfolioManager.Instance().AddMarked(CanvasTick.RelatedSecurity.Code, 6, "");
            }
            else if (sender == MarkCodeTextItem)
            {
                // The text item passes the whole Security to its window; the manager window needs
                // no security.
                PortfolioManager.Instance().ShowMarkedTextWindow(CanvasTick.RelatedSecurity);
            }
            else if (sender == MarkManagerItem)
            {
                PortfolioManager.Instance().ShowMarkedManagerWindow();
            }
        }
    }
}
