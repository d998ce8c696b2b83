/*
 * Runs the application's top menu bar. Dialog messages from ViewModelTopMenu are shown through
 * FXMessageManager. On load, the theme item matching the saved ThemeName is marked and the theme
 * is applied. In the OrderSp application type, the share-related menus are hidden. SetMenu
 * receives a "view-code" string when the current view changes. It enables, disables, shows or
 * hides the chart items for that view and copies the code into ViewModelTopMenu.StockCode.
 */
using System;
using System.Linq;
using System.Windows;
using Tornenor.Expression.Controls;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Base;
using Tornenor.Base.Common;
using Tornenor.Quote.Core;

namespace WelreTro.View.Menu
{
    /// <summary>
    /// TopMenu.xaml 的交互逻辑
    /// </summary>
    public partial class TopMenu : UserControl
    {
        public TopMenu()
        {
            InitializeComponent();

            // Only DialogMessages sent with ViewModelTopMenu as token are shown. Their content,
            // caption, buttons and icon are passed straight through.
            Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.DialogMessage>(this, ViewModelTopMenu, dlgmsg => FXMessageManager.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon));

            Loaded += (sender, args) =>
                      {
                          // Only MenuItem children of ThemeSetItem are checked; each item's
                          // CommandParameter holds a theme name.
                          foreach (var themeSetItem in ThemeSetItem.Items.OfType<MenuItem>())
                          {
                              var sItem = themeSetItem;
                              // Matching is an exact string comparison with the saved setting.
                              if (sItem.CommandParameter.ToString() == Properties.Settings.Default.ThemeName)
                              {
                                  RadioButton rbtn = sItem.Icon as RadioButton;
                                  if (rbtn != null)
                                      rbtn.IsChecked = true;
                                  // ApplyTheme is sent with a null payload once for each matching
                                  // item. Loaded can fire again if the control is re-added to the
                                  // visual tree, which repeats the send.
                                  Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.ApplyTheme, null));
                              }
                          }
                      };

            // This check runs once, in the constructor, so later changes to AppType are not
            // reflected.
            if (Tornenor.Base.Properties.Settings.Default.AppType == "OrderSp")
            {
                ShareListMenuItem.Visibility = Visibility.Collapsed;
                ShareSortByIncreaseMenuItem.Visibility = Visibility.Collapsed;
                ShareGeneralSortMenuItem.Visibility = Visibility.Collapsed;
            }
        }

        public void SetMenu(string parameter)
        {
            // items[0] names the view. The graphic branches also read items[1] as the security
            // code, so their parameter needs a "-code" part. A first part that matches no branch
            // leaves the menu unchanged.
            var items = parameter.Split('-');
            if (items[0] == "QuoteHome")
            {
                // The home view hides all chart items and clears the stock code.
                SetMenuItemsVisible(Visibility.Collapsed);
                ViewModelTopMenu.StockCode = "";
            }
            else if (items[0] == SubType.GraphicCandle.ToString())
            {
                // In each chart view, the item for the current view is disabled and F7 is shown on
                // the item F7 switches to.
                TrendItem.IsEnabled = false;
                TrendItem.InputGestureText = "";
                CandleItem.IsEnabled = true;
                CandleItem.InputGestureText = "F7";
                var security = QuoteCacheInstance.Instance().GetSecurity(items[1]);
                // A security missing from the quote cache counts as a non-index, so the items stay
                // enabled.
                if (security != null && security.IsIndex())
                {
                    TickItem.IsEnabled = false;
                    PriceDistributeItem.IsEnabled = false;
                    SectionStatisticalItem.IsEnabled = false;
                }
                else
                {
                    TickItem.IsEnabled = true;
                    PriceDistributeItem.IsEnabled = true;
                    SectionStatisticalItem.IsEnabled = true;
                }
                SetMenuItemsVisible(Visibility.Visible);
                ViewModelTopMenu.StockCode = items[1];
            }
            else if (items[0] == SubType.GraphicTrend.ToString())
            {
                TrendItem.IsEnabled = true;
                TrendItem.InputGestureText = "F7";
                CandleItem.IsEnabled = false;
                CandleItem.InputGestureText = "";
                var security = QuoteCacheInstance.Instance().GetSecurity(items[1]);
                if (security != null && security.IsIndex())
                {
                    TickItem.IsEnabled = false;
                    PriceDistributeItem.IsEnabled = false;
                }
                else
                {
                    TickItem.IsEnabled = true;
                    PriceDistributeItem.IsEnabled = true;
                }
                // Unlike the candle view, section statistics stay enabled in the trend view even
                // for indexes.
                SectionStatisticalItem.IsEnabled = true;
                SetMenuItemsVisible(Visibility.Visible);
                ViewModelTopMenu.StockCode = items[1];
            }
            else if (items[0] == SubType.GraphicOhlc.ToString()) //GraphicOhlc
            {
                TrendItem.IsEnabled = true;
                TrendItem.InputGestureText = "F7";
                CandleItem.IsEnabled = true;
                CandleItem.InputGestureText = "";
                TickItem.IsEnabled = false;
                PriceDistributeItem.IsEnabled = true;
                // SetMenuItemsVisible must run before SectionStatisticalItem is collapsed, because
                // it would otherwise make that item visible again.
                SetMenuItemsVisible(Visibility.Visible);
                SectionStatisticalItem.Visibility = Visibility.Collapsed;
                ViewModelTopMenu.StockCode = items[1];
            }
            else if (items[0] == SubType.GraphicLine.ToString()) //GraphicLine
            {
                TrendItem.IsEnabled = true;
                TrendItem.InputGestureText = "F7";
                CandleItem.IsEnabled = true;
                CandleItem.InputGestureText = "";
                TickItem.IsEnabled = true;
                PriceDistributeItem.IsEnabled = false;
                SetMenuItemsVisible(Visibility.Visible);
                SectionStatisticalItem.Visibility = Visibility.Collapsed;
                ViewModelTopMenu.StockCode = items[1];
            }
            else if (items[0] == "ShareDistrib")
            {
                // Distribution and sort views hide the chart items but keep the previous
                // StockCode.
                SetMenuItemsVisible(Visibility.Collapsed);
            }
            else if (items[0] == "PublicDistrib")
            {
                SetMenuItemsVisible(Visibility.Collapsed);
            }
            else if (items[0] == "ShareSort")
            {
                SetMenuItemsVisible(Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Sets the same visibility on all eight chart-related elements, including both separators.
        /// It also undoes the SectionStatisticalItem collapse done by the OHLC and line branches.
        /// </summary>
        private void SetMenuItemsVisible(Visibility visibleFlag)
        {
            TrendItem.Visibility = visibleFlag;
            CandleItem.Visibility = visibleFlag;
            TickItem.Visibility = visibleFlag;
            PriceDistributeItem.Visibility = visibleFlag;
            SeparatorItem.Visibility = visibleFlag;
            SectionStatisticalItem.Visibility = visibleFlag;
            MultiPeriodChartItem.Visibility = visibleFlag;
            SeparatorItem1.Visibility = visibleFlag;
        }

        private void SuggestItem_Click(object sender, RoutedEventArgs e)
        {
            // Opens the suggestion dialog modally, owned by the application's main window.
            new Info.Suggest { Owner = Application.Current.MainWindow }.ShowDialog();
        }

        private void MenuItemWithRadioButtons_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the menu item itself checks the RadioButton shown as its icon, so the radio
            // follows the choice even when it is not clicked directly.
            MenuItem source = sender as MenuItem;
            if (source != null)
            {
                RadioButton control = source.Icon as RadioButton;
                if (control != null)
                {
                    control.IsChecked = true;
                }
            }
        }
    }
}
