/*
 * Shows a sortable list of securities ranked over a date range, backed by a StageRankingViewModel
 * that the constructor creates and sets as DataContext. Init clears the rows and initialises the
 * view model with the parsed start and end dates. It then sorts by the column chosen through
 * SelSortIndex, marks that header with an arrow and starts the download. Each candle response
 * arriving through GotCandle is handed to the view model, which is then asked to continue, unless
 * StageRankingAssistant.IsShow is set. Header clicks flip a shared sort direction and re-sort with
 * NaturalComparer. Mouse wheel, arrow keys, Enter, double-click and the context menu act on the
 * selected row, mostly by sending messages that carry its code.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Base.BaseCtrl;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Quote.Common;
using Tornenor.Quote.Core;
using Tornenor.Quote.Model;
using Tornenor.Quote.ViewModel;

namespace Tornenor.Quote.View.StageSort
{
    /// <summary>
    /// StageRanking.xaml 的交互逻辑
    /// </summary>
    public partial class StageRanking : QuoteViewBase
    {
        /// <summary>
        /// Created once in the constructor and used as the DataContext; Init clears and reuses it.
        /// </summary>
        public readonly StageRankingViewModel _viewModel;
        /// <summary>
        /// The column now showing an arrow; its header is reset to the plain template before
        /// another column receives an arrow.
        /// </summary>
        private SortGridViewColumn _lastSortGridViewColumn;
        /// <summary>
        /// Shared by Init and header clicks, starting descending. Init reuses it without flipping,
        /// so a later Init keeps the last direction chosen by the user.
        /// </summary>
        ListSortDirection direction = ListSortDirection.Descending;

        public StageRanking()
        {
            InitializeComponent();
            _viewModel = new StageRankingViewModel();
            DataContext = _viewModel;
            // Registered with handledEventsToo set to true, so wheel events still arrive after the
            // list's own scrolling has marked them handled.
            AddHandler(MouseWheelEvent, new MouseWheelEventHandler(MouseWheelHandler), true);
        }

        /// <summary>
        /// 用于初始化一次
        /// </summary>
        /// <param name="model"></param>
        public void Init(StageRankingAssistModel model)
        {
            // Rows are cleared before the view model starts a new range. long.Parse throws a
            // FormatException if either date string is not numeric.
            _viewModel.DataList.Clear();
            _viewModel.Init(long.Parse(model.StartDate), long.Parse(model.EndDate));

            GridView gridView = StageRankingListView.View as GridView;
            if (gridView != null)
            {
                SortGridViewColumn sortGridViewColumn = null;
                // The loop either breaks on the column whose SortPropertyName matches the selected
                // index or ends with sortGridViewColumn null, because each non-matching column
                // resets it.
                foreach (GridViewColumn column in gridView.Columns)
                {
                    sortGridViewColumn = column as SortGridViewColumn;
                    if (sortGridViewColumn != null)
                    {
                        if (sortGridViewColumn.SortPropertyName == GetSortPropertyName(model.SelSortIndex))
                        {
                            break;
                        }
                        sortGridViewColumn = null;
                    }
                }
                // An unmatched index (GetSortPropertyName returns an empty string) skips sorting
                // entirely, and the previous arrow stays in place.
                if (sortGridViewColumn != null)
                {
                    if (_lastSortGridViewColumn != null)
                    {
                        _lastSortGridViewColumn.HeaderTemplate = StageRankingListView.TryFindResource("SortGridViewHeaderTemplate") as DataTemplate;
                    }
                    Sort(sortGridViewColumn.SortPropertyName, direction);
                    if (direction == ListSortDirection.Ascending)
                    {
                        sortGridViewColumn.HeaderTemplate = StageRankingListView.TryFindResource("SortGridViewHeaderTemplateArrowUp") as DataTemplate;
                    }
                    else
                    {
                        sortGridViewColumn.HeaderTemplate = StageRankingListView.TryFindResource("SortGridViewHeaderTemplateArrowDown") as DataTemplate;
                    }
                    _lastSortGridViewColumn = sortGridViewColumn;
                }

            }
            // The download starts only after the sort and the header arrow are set up.
            _viewModel.StartDownLoadData();
        }

        /// <summary>
        /// Maps sort indexes 0 to 12 to row property names, e.g. 2 gives "RiseDownPer". Any other
        /// index returns an empty string, which matches no column, so the order here must stay
        /// aligned with SelSortIndex.
        /// </summary>
        private string GetSortPropertyName(int index)
        {
            string resValue = "";
            if (index == 0)
            {
                resValue = "Code";
            }
            else if (index == 1)
            {
                resValue = "CodeName";
            }
            else if (index == 2)
            {
                resValue = "RiseDownPer";
            }
            else if (index == 3)
            {
                resValue = "OpenPrice";
            }
            else if (index == 4)
            {
                resValue = "ClosePrice";
            }
            else if (index == 5)
            {
                resValue = "HighPrice";
            }
            else if (index == 6)
            {
                resValue = "LowPrice";
            }
            else if (index == 7)
            {
                resValue = "TotalHandValue";
            }
            else if (index == 8)
            {
                resValue = "TotalMoneyValue";
            }
            else if (index == 9)
            {
                resValue = "ChangeHand";
            }
            else if (index == 10)
            {
                resValue = "Zhenfu";
            }
            else if (index == 11)
            {
                resValue = "StartDate";
            }
            else if (index == 12)
            {
                resValue = "EndDate";
            }
            return resValue;
        }

        /// <summary>
        /// The header click handler clears the previous arrow, flips the direction, marks the
        /// clicked column and re-sorts by its SortPropertyName.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;

            // The padding header (the filler after the last column) is ignored, so clicking empty
            // header space does not sort.
            if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                if (_lastSortGridViewColumn != null)
                {
                    _lastSortGridViewColumn.HeaderTemplate = StageRankingListView.TryFindResource("SortGridViewHeaderTemplate") as DataTemplate;
                }
                // The direction flips on every click, whichever column is clicked. After a
                // descending sort on one column, the first click on another column sorts it
                // ascending.
                direction = direction == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;

                SortGridViewColumn sortGridViewColumn = headerClicked.Column as SortGridViewColumn;

                if (direction == ListSortDirection.Ascending)
                {
                    sortGridViewColumn.HeaderTemplate = StageRankingListView.TryFindResource("SortGridViewHeaderTemplateArrowUp") as DataTemplate;

                }
                else
                {
                    sortGridViewColumn.HeaderTemplate = StageRankingListView.TryFindResource("SortGridViewHeaderTemplateArrowDown") as DataTemplate;
                }
                _lastSortGridViewColumn = sortGridViewColumn;
                Sort(sortGridViewColumn.SortPropertyName, direction);
            }
        }

        /// <summary>
        /// A positive Delta moves the selection up one row; zero or negative moves it down. The
        /// selection stops at the first and last rows.
        /// </summary>
        private void MouseWheelHandler(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                if (StageRankingListView.SelectedIndex > 0)
                {
                    StageRankingListView.SelectedIndex -= 1;
                    DoFocus();
                }
            }
            else
            {
                if (StageRankingListView.SelectedIndex < StageRankingListView.Items.Count - 1)
                {
                    StageRankingListView.SelectedIndex += 1;
                    DoFocus();
                }
            }
        }

        /// <summary>
        /// Up and Down are marked handled even at the list ends, so the keys do not travel further.
        /// Escape sends the back message, and Return opens the selected code if a row is selected.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (StageRankingListView.SelectedIndex > 0)
                {
                    StageRankingListView.SelectedIndex -= 1;
                    DoFocus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                if (StageRankingListView.SelectedIndex < StageRankingListView.Items.Count - 1)
                {
                    StageRankingListView.SelectedIndex += 1;
                    DoFocus();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)//返回
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.StageRankingBack));
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                var item = StageRankingListView.SelectedItem as StageRankingModel;
                if (item != null)
                {
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.FocusNewGPDM, new SymbolField() { Symbol = item.Code }));
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Moves keyboard focus to the selected row's container so later arrow keys continue from
        /// it. ContainerFromIndex gives null for rows without a generated container, and focus is
        /// skipped then.
        /// </summary>
        private void DoFocus()
        {
            if (StageRankingListView.SelectedIndex >= 0 && StageRankingListView.SelectedIndex <= StageRankingListView.Items.Count - 1)
            {
                var listViewItem = StageRankingListView.ItemContainerGenerator.ContainerFromIndex(StageRankingListView.SelectedIndex) as ListViewItem;
                if (listViewItem != null) listViewItem.Focus();
            }
        }

        /// <summary>
        /// Same action as Return: sends the selected row's code as the new focused security.
        /// </summary>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = StageRankingListView.SelectedItem as StageRankingModel;
            if (item == null) return;
            Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.FocusNewGPDM, new SymbolField() { Symbol = item.Code }));
        }

        /// <summary>
        /// While StageRankingAssistant.IsShow is set, responses are dropped, which also stops the
        /// chain of requests. Otherwise each response is converted, stored by the view model and
        /// followed by a request for the next data.
        /// </summary>
        public override void GotCandle(Com.Tornenor.Net.Protocol.Quote.Candlestick.AnsDayData dayData)
        {
            if (StageRankingAssistant.IsShow)
            {
                return;
            }
            base.GotCandle(dayData);
            CandleList candleList = QuoteComm.HandleCandle(dayData);
            _viewModel.GotCandle(candleList);
            _viewModel.ContinueDownLoadData();
        }

        /// <summary>
        /// 根据某一项属性排序
        /// </summary>
        /// <param name="sortBy">具体属性名称</param>
        /// <param name="direction">排序类型[顺序/倒序]</param>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            // The default view of ItemsSource is cast to ListCollectionView. Sort descriptions are
            // cleared and a NaturalComparer on the given property and direction becomes the custom
            // sort, and Refresh reorders the rows at once.
            ListCollectionView dataView = (ListCollectionView)CollectionViewSource.GetDefaultView(StageRankingListView.ItemsSource);
            dataView.SortDescriptions.Clear();
            dataView.CustomSort = new NaturalComparer(sortBy, direction);
            dataView.Refresh();
        }

        /// <summary>
        /// Enables either Add or Delete depending on whether the selected code is already in the
        /// portfolio. With no selection both items keep their previous state.
        /// </summary>
        private void ContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            var stageRankingModel = StageRankingListView.SelectedItem as StageRankingModel;
            if (stageRankingModel == null)
            {
                return;
            }
            if (PortfolioManager.Instance().CheckPortfolio(stageRankingModel.Code))
            {
                AddSelfStockItem.IsEnabled = false;
                DeleteSelfStockItem.IsEnabled = true;
            }
            else
            {
                AddSelfStockItem.IsEnabled = true;
                DeleteSelfStockItem.IsEnabled = false;
            }
        }

        /// <summary>
        /// The clicked menu item is identified by reference. Nothing happens without a selected
        /// row, and that includes the Back item.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var item = StageRankingListView.SelectedItem as StageRankingModel;
            if (item != null)
            {
                if (sender == BackItem)//返回
                {
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.StageRankingBack));
                }
                else if (sender == F10Item)
                {
                    // F10 opens only for a code found in the quote cache; an unknown code does
                    // nothing.
                    Security security = QuoteCacheInstance.Instance().GetSecurity(item.Code);
                    if (security != null)
                    {
                        MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.LeadToF10, security));
                    }
                }
                else if (sender == TrendItem)
                {
                    OnForwardTrend(item.Code);
                }
                else if (sender == KLineItem)
                {
                    OnForwardCandle(item.Code);
                }
                else if (sender == TickItem)
                {
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.QuoteTickStatisitc, new SymbolField { Symbol = item.Code }));
                }
                else if (sender == PriceDistributeItem)
                {
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.QuoteStatisticsPriceDistribute, new SymbolField { Symbol = item.Code }));
                }
                else if (sender == AddSelfStockItem)
                {
                    OnAddPortfolio(item.Code);
                }
                else if (sender == DeleteSelfStockItem)
                {
                    OnRemovePortfolio(item.Code);
                }
            }
        }
    }
}
