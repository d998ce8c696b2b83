/*
 * Window that shows the intraday trend of a single day picked from the candle chart, with paging
 * to earlier and later days. Init fills the day's header fields, resets the TrendCanvas and asks
 * QuoteComm for that day's trend. The reply arrives as a messenger message, and GotHisTrend passes
 * it to the canvas only while `_waiting` is set and the code matches. Every OnRegionChanged from
 * the canvas moves and recolours the nine price labels along the left. Paging does not load a day
 * itself; it sends GotHisKRequest with the new index.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Com.Tornenor.Net.Protocol.Quote.Trend;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Expression.Controls;
using Tornenor.Quote.Core;
using Tornenor.Quote.Model;

namespace Tornenor.Quote.View.Trend
{
    /// <summary>
    /// 历史分时窗口: 显示K线图上某一日的分时走势, 可前后翻日
    /// </summary>
    public partial class HistoryTrend : FXWindow
    {
        /// <summary>
        /// Nine labels line up with the nine horizontal lines that TrendCanvas draws for its eight
        /// price bands.
        /// </summary>
        private const int PriceLines = 9;

        private readonly TrendCanvas _canvas = new TrendCanvas();
        private readonly TrendCrossLine _crossLine = new TrendCrossLine();
        private readonly TrendInfoBox _infoBox = new TrendInfoBox();
        private readonly List<TextBlock> _priceTextBlocks = new List<TextBlock>();
        private HisTrendModel _model;

        /// <summary>
        /// 已请求、尚未收到应答
        /// </summary>
        private bool _waiting;

        public HistoryTrend()
        {
            InitializeComponent();

            grid.Children.Add(_canvas);
            grid.Children.Add(_crossLine);
            // The price labels go into leftLayout ahead of the info box; each is positioned later
            // by OnRegionChanged.
            for (int i = 0; i < PriceLines; i++)
            {
                var tb = new TextBlock { Margin = new Thickness(1), FontSize = 12 };
                Canvas.SetRight(tb, 1);
                _priceTextBlocks.Add(tb);
                leftLayout.Children.Add(tb);
            }
            leftLayout.Children.Add(_infoBox);
            _infoBox.Visibility = Visibility.Hidden;
            _crossLine.Visibility = Visibility.Hidden;

            _canvas.OnRegionChanged += OnRegionChanged;
            _canvas.OnPriceChanged += (sender, price) => _infoBox.SetPrice(price);
            grid.MouseMove += (sender, e) => _canvas.DoMouseMove(e.GetPosition(grid), e.LeftButton);
            grid.MouseEnter += (sender, e) => SetCrossVisibility(Visibility.Visible);
            grid.MouseLeave += (sender, e) => SetCrossVisibility(Visibility.Hidden);

            // Each window registers for the messenger broadcast; the Closed handler unregisters
            // it, so a closed window no longer handles replies.
            Messenger.Default.Register<CtrlMessage>(this, message =>
            {
                if (message.Type == MessageType.OnHisTrendData)
                {
                    // The reply is handled on the UI thread because it updates the canvas.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => GotHisTrend((AnsHisTrend)message.Data));
                }
            });
            Closed += (sender, e) => Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// 显示某一日: 填写当日行情并请求该日分时
        /// </summary>
        public void Init(HisTrendModel model)
        {
            _model = model;
            var security = QuoteCacheInstance.Instance().GetSecurity(model.Code);
            Title = (security == null ? model.Code : security.StockName) + "  历史分时";

            TextDate.Text = model.DateShow;
            TextOpen.Text = model.OpenPrice;
            TextMax.Text = model.MaxPrice;
            TextMin.Text = model.MinPrice;
            TextClose.Text = model.ClosePrice;
            TextRise.Text = model.RisePer;
            TextAmplitude.Text = model.AmplitudePer;
            TextTotalHand.Text = model.TotalHand;
            TextTotalMoney.Text = model.TotalMoney;
            TextHuanShou.Text = model.HuanShou;
            // CurIndex is a 0-based position among TotalCount days; the buttons are disabled at
            // the first and last day.
            PrevButton.IsEnabled = model.CurIndex > 0;
            NextButton.IsEnabled = model.CurIndex < model.TotalCount - 1;

            // Clear resets the security and the previous close on the canvas, so both are set
            // again right after it.
            _canvas.Clear();
            _canvas.CurrSecurity = security;
            _canvas.PrevClose = model.LastPrice;
            _infoBox.CurrSecurity = security;
            _infoBox.Reset();
            _infoBox.SetDate(model.Date);
            _infoBox.HandleIfIndex(security != null && security.IsIndex());
            // Places the labels for the empty region before any data arrives.
            OnRegionChanged();

            // With no security nothing is requested and `_waiting` stays false, so any reply is
            // ignored.
            _waiting = security != null;
            if (_waiting)
            {
                // 按分时的约定以负数表示往前的天数, K线最后一根为当日
                QuoteComm.Instance().GetHisTrend(security, -(model.TotalCount - 1 - model.CurIndex));
            }
        }

        /// <summary>
        /// 切换到其他品种时关闭
        /// </summary>
        public void Check(string code)
        {
            // Closes the window when another code is being shown.
            if (_model.Code != code)
            {
                Close();
            }
        }

        private void GotHisTrend(AnsHisTrend answerData)
        {
            // Drops replies nobody is waiting for, replies without a key and replies for another
            // code; only the first matching reply after a request is used.
            if (!_waiting || answerData == null || answerData.DataHead.PrivateKey == null
                || answerData.DataHead.PrivateKey.Code != _model.Code)
            {
                return;
            }
            // Cleared before the data is handled, so a second matching reply is ignored.
            _waiting = false;
            const double factor = 1000;
            // The previous close arrives scaled by 1000: 12345 becomes 12.345.
            var prevClose = answerData.HisTrend.HisTrendHead.PrevClose / factor;
            var list = QuoteComm.Instance().HandleHisTrend(answerData, prevClose);
            // A null list leaves the canvas without data, showing only its grid.
            if (list != null)
            {
                _canvas.PrevClose = prevClose;
                _canvas.GotPriceList(list);
            }
        }

        private void OnRegionChanged()
        {
            var highest = _canvas.HighestPrice;
            var lowest = _canvas.LowestPrice;
            var prevClose = _canvas.PrevClose;
            for (int i = 0; i < PriceLines; i++)
            {
                // 下标 0 为最低价, 放在最下面一条线
                var price = lowest + (highest - lowest) / (PriceLines - 1) * i;
                var tb = _priceTextBlocks[i];
                // Negative prices get an empty label; the colour compares the price with the
                // previous close.
                tb.Text = price >= 0 ? CommonUtil.FormatPrice(price, _canvas.CurrSecurity) : "";
                tb.Foreground = CoreResource.FindRsource(price > prevClose ? "QuoteValueRedBrush"
                                                         : price < prevClose ? "QuoteValueGreenBrush" : "QuoteValueBrush") as Brush;
                // Label i sits on line PriceLines-1-i counted from the top, so label 0 lies on the
                // bottom line; the -10 raises the 12-point text to centre it on the line.
                var y = _canvas.TrendHeight / (PriceLines - 1) * (PriceLines - 1 - i) + _canvas.TrendPartTop;
                Canvas.SetTop(tb, y - 10);
            }
        }

        private void SetCrossVisibility(Visibility visibility)
        {
            _crossLine.Visibility = visibility;
            _infoBox.Visibility = visibility;
        }

        private void ShowDay(int index)
        {
            // Indexes outside 0 to TotalCount-1 are ignored, which stops paging past either end.
            if (index >= 0 && index < _model.TotalCount)
            {
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotHisKRequest, index));
            }
        }

        private void PrevButton_OnClick(object sender, RoutedEventArgs e)
        {
            ShowDay(_model.CurIndex - 1);
        }

        private void NextButton_OnClick(object sender, RoutedEventArgs e)
        {
            ShowDay(_model.CurIndex + 1);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.PageUp:
                    ShowDay(_model.CurIndex - 1);
                    e.Handled = true;
                    break;
                case Key.PageDown:
                    ShowDay(_model.CurIndex + 1);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    Close();
                    e.Handled = true;
                    break;
            }
            // The base handler is always called, handled or not.
            base.OnKeyDown(e);
        }
    }
}
