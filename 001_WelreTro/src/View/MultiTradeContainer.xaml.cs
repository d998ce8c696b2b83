/*
 * Keeps a panel of trade containers, each tagged with a key, and switches which one is visible.
 * New containers start hidden. Selecting one hides the previous current container, shows the
 * chosen one, and shows only those floating and flash order windows whose fund account equals its
 * key. Removing a key closes those windows, unregisters the quote views inside the container from
 * the messenger, and clears the current reference if it pointed there. Quick trades and the trade
 * lock act on the current container and on a shared cache flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Base.Common;
using Tornenor.Base.Util;
using Tornenor.Quote.Core;
using WelreTro.Common;
using WelreTro.Core;
using WelreTro.View.OrderSp;

namespace WelreTro.View
{
    /// <summary>
    ///     MultiTradeContainer.xaml 的交互逻辑
    /// </summary>
    public partial class MultiTradeContainer : UserControl
    {
        public MultiTradeContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The container currently shown. It is null until SetCurTradeContainer picks one, and
        /// again after the current one is removed; QuickTrade does nothing while it is null.
        /// </summary>
        public TradeContainer CurTradeContainer { get; set; }

        public void AddTradeContainer(string key, string tradeType, bool canForwardQuoteList)
        {
            // Containers start hidden. The key stored in Tag is what every lookup below compares
            // against. Adding the same key twice is not checked, so later lookups see both
            // containers.
            var tradeContainer = new TradeContainer
            {
                TradeType = tradeType,
                CanForwardQuoteList = canForwardQuoteList,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Tag = key,
                Visibility = Visibility.Hidden
            };

            tradeStackPanel.Children.Add(tradeContainer);
        }


        public void RemoveTradeContainer(string key)
        {
            // Floating and flash order windows for this key are closed first, even when no
            // container matches.
            CloseFloatFlashWindow(key);
            // Walks backwards so a removal does not shift the children still to be visited.
            for (var i = tradeStackPanel.Children.Count - 1; i >= 0; i--)
            {
                var tradeContainer = tradeStackPanel.Children[i] as Control;
                // key.Equals on a Tag matches only when the Tag is a string with the same text;
                // for example, key "A" matches Tag "A" but not a Tag of another type. The loop
                // does not stop at the first match, so every container with the key is removed.
                if ((tradeContainer != null) && (tradeContainer is TradeContainer) && (tradeContainer.Tag != null) &&
                    key.Equals(tradeContainer.Tag))
                {
                    // Each quote view and its DataContext are unregistered, which drops their
                    // messenger registrations so removed views stop receiving messages.
                    foreach (var view in VisualFindHelper.FindLogicalChildren<CommonQuoteView>(tradeContainer))
                    {
                        Messenger.Default.Unregister(view);
                        if (view.DataContext != null)
                            Messenger.Default.Unregister(view.DataContext);
                    }
                    tradeStackPanel.Children.Remove(tradeContainer);
                    // Clearing the reference keeps later SetCurTradeContainer calls from hiding a
                    // container that is no longer in the panel.
                    if (CurTradeContainer == tradeContainer)
                    {
                        CurTradeContainer = null;
                    }
                }
            }
        }

        public bool IsClearAll()
        {
            // This counts every child of the panel, not only trade containers.
            if (tradeStackPanel.Children.Count == 0)
            {
                return true;
            }
            return false;
        }

        public bool IsContainTradeContainer(string key)
        {
            return tradeStackPanel.Children.OfType<TradeContainer>().Any(c => (c.Tag != null) && key.Equals(c.Tag));
        }

        public void SetCurTradeContainer(string key = "")
        {
            // An empty or omitted key selects the panel's first child; with an empty panel nothing
            // changes.
            if (string.IsNullOrEmpty(key))
            {
                if (tradeStackPanel.Children.Count > 0)
                {
                    var tabContainer = (TradeContainer) tradeStackPanel.Children[0];
                    if (CurTradeContainer != null)
                    {
                        CurTradeContainer.Visibility = Visibility.Hidden;
                    }
                    CurTradeContainer = tabContainer;
                    CurTradeContainer.Visibility = Visibility.Visible;
                    // Tag holds the key given to AddTradeContainer, so the same windows are shown
                    // as for a selection by that key.
                    DoFloatFlashWindow((string)CurTradeContainer.Tag);
                }
            }
            else
            {
                foreach (var tradeContainer in tradeStackPanel.Children)
                {
                    var control = tradeContainer as Control;
                    // Only the first container whose Tag equals the key becomes current. If none
                    // matches, the current one stays visible.
                    if ((control != null) && (control is TradeContainer) && (control.Tag != null) &&
                        key.Equals(control.Tag))
                    {
                        if (CurTradeContainer != null)
                        {
                            CurTradeContainer.Visibility = Visibility.Hidden;
                        }
                        CurTradeContainer = (TradeContainer) control;
                        CurTradeContainer.Visibility = Visibility.Visible;
                        DoFloatFlashWindow(key);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Every open FlashOrderSp and FloatOrderSp window is shown when its FundAccount equals the
        /// argument and hidden otherwise, so switching containers switches the visible order
        /// windows with it. The comparison is by string value.
        /// </summary>
        public void DoFloatFlashWindow(string fundAccount)
        {
            foreach (FlashOrderSp window in Application.Current.Windows.OfType<FlashOrderSp>())
            {
                if (window.FundAccount == fundAccount)
                {
                    window.Show();
                }
                else
                {
                    window.Hide();
                }
            }
            foreach (FloatOrderSp window in Application.Current.Windows.OfType<FloatOrderSp>())
            {
                if (window.FundAccount == fundAccount)
                {
                    window.Show();
                }
                else
                {
                    window.Hide();
                }
            }
        }

        /// <summary>
        /// Matching windows are closed rather than hidden, and all other windows are left as they
        /// are.
        /// </summary>
        public void CloseFloatFlashWindow(string fundAccount)
        {
            foreach (FlashOrderSp window in Application.Current.Windows.OfType<FlashOrderSp>())
            {
                if (window.FundAccount == fundAccount)
                {
                    window.Close();
                }
            }
            foreach (FloatOrderSp window in Application.Current.Windows.OfType<FloatOrderSp>())
            {
                if (window.FundAccount == fundAccount)
                {
                    window.Close();
                }
            }
        }

        public void QuickTrade(QuickTradeField field)
        {
            // The symbol must be a key in the quote cache's AllSecurities; unknown symbols are
            // ignored.
            if ((CurTradeContainer != null) && QuoteCacheInstance.Instance().AllSecurities.ContainsKey(field.Symbol))
            {
                // The single-product tab is selected before the order view receives the trade, so
                // the view that gets the fields is the one on screen.
                CurTradeContainer.tabSpControl.SelectedItem = CurTradeContainer.SingleProductTab;
                CurTradeContainer.orderSpView.QuickTrade(field);
            }
        }

        public void SetLockViewShow(bool show)
        {
            // The overlay's visibility and the shared IsTradeLocked flag in CoreCache are set
            // together, so code reading the flag sees the same state as the screen. Collapsed also
            // removes the overlay from layout.
            if (show)
            {
                TradeLockView.Visibility = Visibility.Visible;
                CoreCache.Instance().IsTradeLocked = true;
            }
            else
            {
                TradeLockView.Visibility = Visibility.Collapsed;
                CoreCache.Instance().IsTradeLocked = false;
            }
            TradeLockView.SetLockViewShow(show);
        }
    }
}
