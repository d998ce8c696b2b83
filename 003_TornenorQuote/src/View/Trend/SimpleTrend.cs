/*
 * Small cell in the multi-stock and multi-period grids: a header with code, name, price and
 * change, above a TrendCanvas, with the layout built in code. Init clears the cell, shows the
 * security's current tick and asks for its trend. GotTrend and GotTick move to the UI thread and
 * are dropped when the cell has been cleared; ticks for another code are dropped as well. A double
 * click opens the full trend of the shown security.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Quote.Common;

namespace Tornenor.Quote.View.Trend
{
    /// <summary>
    /// 多股同列、多周期同列中的小分时图: 标题行(代码、名称、现价、涨幅)和分时画布, 双击进入该品种的分时图.
    /// </summary>
    public class SimpleTrend : QuoteViewBase
    {
        private readonly TrendCanvas _canvas = new TrendCanvas();
        private readonly TextBlock _textTitle = new TextBlock { Margin = new Thickness(4, 1, 8, 1), FontSize = 12 };
        private readonly TextBlock _textPrice = new TextBlock { Margin = new Thickness(0, 1, 4, 1), FontSize = 12 };

        public SimpleTrend()
        {
            // The title is yellow; the price colour is set on every tick by ShowTick.
            _textTitle.Foreground = CoreResource.FindRsource("QuoteValueYellowBrush") as Brush;
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(_textTitle);
            header.Children.Add(_textPrice);

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The header row takes only the height it needs, and the canvas fills the rest.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.Children.Add(header);
            Grid.SetRow(_canvas, 1);
            grid.Children.Add(_canvas);
            Content = new Border
            {
                BorderThickness = new Thickness(1),
                BorderBrush = CoreResource.FindRsource("QuoteCanvasLineBrush") as Brush,
                Child = grid
            };

            MouseLeftButtonDown += (sender, e) =>
            {
                SetFocus();
                // Acts on the second click of a double click, and only when a security is shown.
                if (e.ClickCount == 2 && _canvas.CurrSecurity != null)
                {
                    OnForwardTrend(_canvas.CurrSecurity.Code);
                    e.Handled = true;
                }
            };
        }

        /// <summary>
        /// 显示一个品种并请求它的分时
        /// </summary>
        public void Init(Security security)
        {
            // Clears first, so passing null leaves an empty cell instead of the old security.
            Clear();
            if (security == null)
            {
                return;
            }
            _canvas.CurrSecurity = security;
            _textTitle.Text = security.Code + " " + security.StockName;
            ShowTick(security.CurrentTick);
            OnRequestTrend(security.Code);
        }

        public void Clear()
        {
            _canvas.Clear();
            _textTitle.Text = "";
            _textPrice.Text = "";
        }

        public override void GotTrend(TrendList list)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // The canvas also drops trend lists for other codes.
                if (_canvas.CurrSecurity != null)
                {
                    _canvas.GotPriceList(list);
                }
            });
        }

        public override void GotTick(Tick tick, bool isAutoPush)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // Checked on the UI thread, where Init and Clear also run, so a tick queued before
                // a change of security is dropped.
                if (_canvas.CurrSecurity != null && _canvas.CurrSecurity.Code == tick.Code)
                {
                    _canvas.GotTick(tick);
                    ShowTick(tick);
                }
            });
        }

        /// <summary>
        /// 现价和涨幅, 高于昨收红色, 低于绿色
        /// </summary>
        private void ShowTick(Tick tick)
        {
            var security = _canvas.CurrSecurity;
            // No price is shown without a positive price and a positive previous close; the second
            // check also prevents dividing by zero. ShowTick is reached only while a security is
            // set.
            if (tick == null || tick.NewPrice <= 0 || security.PrevClose <= 0)
            {
                _textPrice.Text = "";
                return;
            }
            // The change is a fraction: a price of 10.5 with a previous close of 10 gives 0.05 to
            // FormatPercent.
            _textPrice.Text = CommonUtil.FormatPrice(tick.NewPrice, security) + "  "
                + CommonUtil.FormatPercent((tick.NewPrice - security.PrevClose) / security.PrevClose);
            var key = tick.NewPrice > security.PrevClose ? "QuoteValueRedBrush"
                : tick.NewPrice < security.PrevClose ? "QuoteValueGreenBrush" : "QuoteValueBrush";
            _textPrice.Foreground = CoreResource.FindRsource(key) as Brush;
        }
    }
}
