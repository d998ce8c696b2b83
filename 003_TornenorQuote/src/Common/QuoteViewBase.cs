/*
 * A WPF user control that quote views derive from: it relays quote requests and navigation to
 * listeners through events, sends portfolio additions and removals through the default Messenger,
 * and cleans up once its host goes away. The constructor wires the key handling, the close hook
 * that waits for Loaded, and the focus style. Clean disposes and unregisters the DataContext
 * unless its class carries a LifeCycle attribute other than SingleGlobal, then unregisters the
 * control itself. The Got* methods and RefreshPage are empty virtual hooks that subclasses fill in
 * with incoming data.
 */
namespace Tornenor.Quote.Common
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Base.API;
    using GalaSoft.MvvmLight.Messaging;
    using System.Windows.Input;
    using Base.Common;
    using Base.Core;

    /// <summary>
    /// Base class for all quote view.
    /// </summary>
    public class QuoteViewBase : UserControl, IQuoteView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuoteViewBase"/> class.
        /// </summary>
		public QuoteViewBase()
        {
            // Arrow keys are marked handled before listeners are told, so UserKeyDown still
            // receives them but handlers further up the tree that skip handled events do not.
            KeyDown += (sender, e) =>
                {
                    FilterKeyEvent(e);
                    OnUserKeyDown(e);
                };

            // The owning window is only reachable once the control is in a visual tree, so the
            // close hook waits for Loaded; with no window, Clean runs when the ParentPanel of a
            // Windows Forms host is disposed.
            Loaded += (sender, args) =>
                {
                    var window = Window.GetWindow(this);
                    if (window != null)
                    {
                        window.Closed += (o, eventArgs) => Clean();
                    }
                    else if (ParentPanel != null)
                    {
                        ParentPanel.Disposed += (o, eventArgs) => Clean();
                    }
                };

            // The lookup result is cast with as, so a missing resource, or one that is not a
            // Style, leaves FocusVisualStyle null.
            FocusVisualStyle = CoreResource.FindRsource("ButtonBaseFocusVisualStyle") as Style;
        }

        /// <summary>
        /// Gets or sets the parent panel.
        /// </summary>
        /// <value>
        /// The parent panel.
        /// </value>
        public System.Windows.Forms.Panel ParentPanel { get; set; }

        /// <summary>
        /// Clean up.
        /// </summary>
        public void Clean()
        {
            // The DataContext is handled first, so a view model is disposed and unregistered
            // before the control's own Messenger registrations are removed.
            CleanDataContext(DataContext);
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Clean up.
        /// </summary>
        private void CleanDataContext(object obj)
        {
            if (obj == null)
            {
                return;
            }

            // Only attributes declared directly on the runtime type are read, because inherit is
            // false.
            var attributes = Attribute.GetCustomAttributes(obj.GetType(), false);
            // The flag starts true, so a type with no LifeCycle attribute is cleaned; one
            // LifeCycle attribute with a CycleType other than SingleGlobal is enough to leave the
            // object neither disposed nor unregistered.
            bool bIsLifeCycle = true;
            foreach (var attribute in attributes)
            {
                var lifeCycle = attribute as LifeCycle;
                if (lifeCycle != null && lifeCycle.CycleType != LifeCycleType.SingleGlobal)
                {
                    bIsLifeCycle = false;
                }
            }

            if (bIsLifeCycle)
            {
                var disposable = obj as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }

                // Unregistering happens whether or not the object is IDisposable.
                Messenger.Default.Unregister(obj);
            }
        }

        /// <summary>
        /// Each Request and Forward event is raised only by its matching protected On method below,
        /// and with no subscriber that call does nothing.
        /// </summary>
        public event SymDelegate RequestTrend;

        public event SymBarIntervalDelegate RequestCandle;

        public event SymDelegate RequestRealTime;

		public event SymDelegate RequestLimitTick;

        public event SymDelegate RequestStockTick;

        public event SymDelegate ForwardTrend;

        public event SymBarIntervalDelegate ForwardCandle;

        public event VoidDelegate ForwardQuoteList;

        public event SymDelegate AddPortfolio;

        public event SymDelegate RemovePortfolio;

        public event PortfolioDelegate CheckPortfolio;

        public event ObjectDelegate UserKeyDown;

        public void SetFocus()
        {
            Focus();
        }

		public virtual void GotTick(Tick tick, bool isAutoPush)
		{
			
		}

		public virtual void GotSimpleTick(List<SimpleTick> list)
		{
			
		}

		public virtual void GotTrend(TrendList list)
		{
			
		}

        public virtual void GotCandle(Com.Tornenor.Net.Protocol.Quote.Candlestick.AnsDayData list)
		{
			
		}

        public virtual void RefreshPage()
		{
	
		}

        protected virtual void OnRequestTrend(string symbol)
        {
            if (RequestTrend != null)
            {
                RequestTrend(symbol);
            }
        }

        protected virtual void OnRequestCandle(string symbol, int interval)
        {
            if (RequestCandle != null)
            {
                RequestCandle(symbol, interval);
            }
        }

        protected virtual void OnRequestRealTime(string symbol)
        {
            if (RequestRealTime != null)
            {
                RequestRealTime(symbol);
            }
        }

        protected virtual void OnRequestLimitTick(string symbol)
        {
            if (RequestLimitTick != null)
            {
                RequestLimitTick(symbol);
            }
        }

        protected virtual void OnRequestStockTick(string symbol)
        {
            if (RequestStockTick != null)
            {
                RequestStockTick(symbol);
            }
        }

        protected virtual void OnForwardTrend(string symbol)
        {
            if (ForwardTrend != null)
            {
                ForwardTrend(symbol);
            }
        }

        /// <summary>
        /// A caller that gives no interval sends 16 to ForwardCandle.
        /// </summary>
        protected virtual void OnForwardCandle(string symbol, int interval = 16)
        {
            if (ForwardCandle != null)
            {
                ForwardCandle(symbol, interval);
            }
        }

        protected virtual void OnForwardQuoteList()
        {
            if (ForwardQuoteList != null)
            {
                ForwardQuoteList();
            }
        }

        /// <summary>
        /// This does not raise the AddPortfolio event; it broadcasts a CtrlMessage of type
        /// AddPortfolio carrying the symbol to whoever registered with the default Messenger.
        /// </summary>
        protected virtual void OnAddPortfolio(string symbol)
        {
            Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.AddPortfolio, symbol));
        }

        protected virtual void OnRemovePortfolio(string symbol)
        {
            Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.RemovePortfolio, symbol));
        }

        /// <summary>
        /// Answers false when no CheckPortfolio handler is attached; with several handlers, the
        /// multicast call returns the last one's result.
        /// </summary>
        protected virtual bool IsInPortfolio(string symbol)
        {
            if (CheckPortfolio != null)
            {
                return CheckPortfolio(symbol);
            }

            return false;
        }

        /// <summary>
        /// Only the Key value is passed on, so listeners can neither read nor set Handled.
        /// </summary>
        protected virtual void OnUserKeyDown(KeyEventArgs e)
        {
            if (UserKeyDown != null)
            {
                UserKeyDown(e.Key);
            }
        }

        /// <summary>
        /// Filters the key event.
        /// </summary>
        /// <param name="e">The e.</param>
        private void FilterKeyEvent(KeyEventArgs e)
        {
            // Only the four arrow keys are marked handled; every other key passes through
            // untouched.
            switch (e.Key)
            {
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                    e.Handled = true;
                    break;
                default:
                    return;
            }
        }
    }
}
