/*
 * Shows, for one security, the day's traded volume and deal count grouped by price, with one
 * reusable row control per price. Init replaces the view model and asks for the tick list. The
 * list (GotSimpleTick) and the later pushed ticks (GotTick) are passed to the view model on the UI
 * thread. Whenever the view model reports a change, ShowRows rescales every row and the summary
 * line. Keys and the context menu do not change this view; they send messages or call base-class
 * navigation to open other views or to edit the portfolio.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Quote.Common;
using Tornenor.Quote.Core;
using Tornenor.Quote.ViewModel;

namespace Tornenor.Quote.View.PriceDistribute
{
    /// <summary>
    /// 分价表: the day's deals of one security summed per price, highest price first, one
    /// DetailPriceControl row per price. The deals come from the tick list asked for on Init and
    /// from the pushed ticks after it.
    /// </summary>
    public partial class PriceDistributeView : QuoteViewBase
    {
        /// <summary>
        /// Replaced on every Init, so price totals from the previous security are not carried over.
        /// </summary>
        private PriceDistributeViewModel _viewModel = new PriceDistributeViewModel();
        /// <summary>
        /// The row currently highlighted; a row is highlighted only through OnRowSelected.
        /// </summary>
        private DetailPriceControl _selectedRow;

        public PriceDistributeView()
        {
            InitializeComponent();
            Focusable = true;
            // Taking focus on click lets Escape, F1 and F5 reach OnKeyDown.
            MouseLeftButtonDown += (sender, e) => SetFocus();
        }

        public void Init(Security security)
        {
            // A null security leaves the current display unchanged.
            if (security == null)
            {
                return;
            }
            TextSymbol.Text = security.Code;
            TextName.Text = security.StockName;
            _viewModel = new PriceDistributeViewModel { RelatedSecurity = security };
            RowsPanel.Children.Clear();
            _selectedRow = null;
            SummaryText.Text = "";
            // Sets the shared cache's current security as a side effect of showing it here.
            QuoteCacheInstance.Instance().CurSecurity = security;
            OnRequestStockTick(security.Code);
        }

        public Security GetSecurity()
        {
            return _viewModel.RelatedSecurity;
        }

        public override void RefreshPage()
        {
            // Reloads from scratch with the same security; if none was ever set, Init returns at
            // once.
            Init(GetSecurity());
        }

        public override void GotTick(Tick tick, bool isAutoPush)
        {
            base.GotTick(tick, isAutoPush);
            // Data that arrives while the view is hidden is not given to the view model;
            // RefreshPage or Init requests it again.
            if (IsVisible)
            {
                // The data may arrive off the UI thread, and the rows and the view model are only
                // touched on the UI thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (_viewModel.GotTick(tick))
                    {
                        // Pushed ticks update the rows without animation; only a full tick list
                        // animates.
                        ShowRows(false);
                    }
                });
            }
        }

        /// <summary>
        /// A tick list replaces every deal; its bars are drawn growing.
        /// </summary>
        public override void GotSimpleTick(List<SimpleTick> list)
        {
            base.GotSimpleTick(list);
            if (IsVisible)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (_viewModel.GotSimpleTick(list))
                    {
                        ShowRows(true);
                    }
                });
            }
        }

        /// <summary>
        /// Bars are scaled to the largest volume and count of any price; rows are reused in price
        /// order.
        /// </summary>
        private void ShowRows(bool animate)
        {
            // The rows follow PriceList order, and each price is looked up in PriceDistributeDic.
            var models = _viewModel.PriceList.Select(price => _viewModel.PriceDistributeDic[price]).ToList();
            // An empty list gives 0 here, because Max throws on an empty sequence; each row scales
            // its bars against these maxima.
            double maxVolume = models.Count == 0 ? 0 : models.Max(m => m.InSide + m.OutSide);
            double maxPenNum = models.Count == 0 ? 0 : models.Max(m => m.InPenNumber + m.OutPenNumber);
            long inSide = models.Sum(m => m.InSide);
            long outSide = models.Sum(m => m.OutSide);
            long penNum = models.Sum(m => m.InPenNumber + m.OutPenNumber);
            double totalVolume = inSide + outSide;

            // Rows are reused instead of recreated: with 12 rows and 9 prices the last 3 are
            // removed, and with 9 rows and 12 prices 3 new rows are added.
            while (RowsPanel.Children.Count > models.Count)
            {
                RowsPanel.Children.RemoveAt(RowsPanel.Children.Count - 1);
            }
            while (RowsPanel.Children.Count < models.Count)
            {
                var row = new DetailPriceControl();
                // Only a newly created row is subscribed, so a reused row never gets a second
                // handler.
                row.MouseSingleEvent += OnRowSelected;
                RowsPanel.Children.Add(row);
            }
            for (int i = 0; i < models.Count; i++)
            {
                var row = (DetailPriceControl)RowsPanel.Children[i];
                var model = models[i];
                row.CurrSecurity = _viewModel.RelatedSecurity;
                row.Init(model.Price, model.PrePrice, model.InSide, model.OutSide, model.InPenNumber, model.OutPenNumber, maxVolume, maxPenNum, totalVolume);
                if (animate)
                {
                    row.StartAnimation();
                }
            }
            // Clears the selection if the selected row was just removed from the panel.
            if (_selectedRow != null && !RowsPanel.Children.Contains(_selectedRow))
            {
                _selectedRow = null;
            }
            // Total volume is inside plus outside, and the deal count covers both sides.
            SummaryText.Text = string.Format("总量 {0}    内盘 {1}    外盘 {2}    笔数 {3}",
                QuoteUtil.DealCount(totalVolume, 0), QuoteUtil.DealCount(inSide, 0), QuoteUtil.DealCount(outSide, 0), penNum);
        }

        private void OnRowSelected(object self)
        {
            // Only one row is highlighted at a time; the previous row's background is cleared
            // first.
            if (_selectedRow != null)
            {
                _selectedRow.Background = null;
            }
            _selectedRow = self as DetailPriceControl;
            if (_selectedRow != null)
            {
                _selectedRow.Background = DrawingColors.GetBrush(DrawingColors.QuoteSelected);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape goes back without needing a security, while F1 (tick list) and F5 (trend)
            // need one. The base handler is called even when the key was handled here.
            var security = GetSecurity();
            if (e.Key == Key.Escape)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotReturnDistrubuteView));
                e.Handled = true;
            }
            else if (e.Key == Key.F1 && security != null)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotTickRequest, new SymbolField { Symbol = security.Code }));
                e.Handled = true;
            }
            else if (e.Key == Key.F5 && security != null)
            {
                OnForwardTrend(security.Code);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        private void ContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            var security = GetSecurity();
            if (security != null)
            {
                // Exactly one of add and remove is enabled, depending on portfolio membership;
                // with no security both keep their last state.
                var inPortfolio = PortfolioManager.Instance().CheckPortfolio(security.Code);
                AddSelfStockItem.IsEnabled = !inPortfolio;
                DeleteSelfStockItem.IsEnabled = inPortfolio;
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var security = GetSecurity();
            // Back is checked before the null test because it is the only item that needs no
            // security.
            if (sender == BackItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotReturnDistrubuteView));
            }
            else if (security == null)
            {
                return;
            }
            else if (sender == TrendItem)
            {
                OnForwardTrend(security.Code);
            }
            else if (sender == KLineItem)
            {
                OnForwardCandle(security.Code, (int)CAPIInterface.CYCLE.CYCLE_DAY);
            }
            else if (sender == TickItem)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotTickRequest, new SymbolField { Symbol = security.Code }));
            }
            else if (sender == AddSelfStockItem)
            {
                OnAddPortfolio(security.Code);
            }
            else if (sender == DeleteSelfStockItem)
            {
                OnRemovePortfolio(security.Code);
            }
        }
    }
}
