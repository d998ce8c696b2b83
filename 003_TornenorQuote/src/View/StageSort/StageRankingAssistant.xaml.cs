/*
 * A reused dialog for picking a date range and sort option for a stage ranking, which also runs a
 * candle-data download with a progress bar. Closing is cancelled and turned into a hide that
 * resets progress and drops the view model, so SetViewModel must be called again before each
 * download. OK sends the chosen options through the MvvmLight messenger. GotCandle handles each
 * answer: it passes candles to the view model, asks for the next code, and on the last code
 * re-enables the buttons and stores the latest candle date in settings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Com.Tornenor.Net.Protocol.Quote;
using Com.Tornenor.Net.Protocol.Quote.Candlestick;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Expression.Controls;
using Tornenor.Quote.Core;
using Tornenor.Quote.Model;
using Tornenor.Quote.Properties;
using Tornenor.Quote.ViewModel;

namespace Tornenor.Quote.View.StageSort
{
    /// <summary>
    /// StageRankingAssistant.xaml 的交互逻辑
    /// </summary>
    public partial class StageRankingAssistant : FXWindow
    {
        /// <summary>
        /// Created lazily by GetInstance; since closing only hides the window, this one object is
        /// shown again on every use.
        /// </summary>
        private static StageRankingAssistant _instance;

        public StageRankingAssistant()
        {
            InitializeComponent();
            Closing += OnClosing;
            textBlock1.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            textBlock2.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            textBlock3.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            textBlock4.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            textBlock5.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            var nowDate = System.DateTime.Now;
            endDatePicker.Value = nowDate;
            startDatePicker.Value = nowDate;
            IsShow = false;
            if (!string.IsNullOrEmpty(Settings.Default.DownLoadKLineDate))
                LastDownLoadText.Text = string.Format("最后更新:{0}, 盘后数据请在15:30分之后再进行下载！",Settings.Default.DownLoadKLineDate);
        }

        private StageRankingViewModel _viewModel { get; set; }

        public static bool IsShow { get; set; }

        public static StageRankingAssistant GetInstance()
        {
            return _instance ?? (_instance = new StageRankingAssistant());
        }

        private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            IsShow = false;
            _viewModel = null;
            DownLoadBtn.IsEnabled = true;
            OkBtn.IsEnabled = true;
            DownLoadRect.Width = 0;
            DownLoadText.Text = "";
            Hide();
            // Cancelling keeps the window alive; a WPF window that has really closed cannot be
            // shown again.
            cancelEventArgs.Cancel = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
            else if (e.Key == Key.Return)
            {
                // The handler ignores both arguments, so passing nulls is enough.
                ButtonOK_OnClick(null, null);
            }
            base.OnKeyDown(e);
        }

        private void ButtonOK_OnClick(object sender, RoutedEventArgs e)
        {
            if (!startDatePicker.Value.HasValue || !endDatePicker.Value.HasValue)
                return;
            // Close runs OnClosing first, so the dialog is hidden and reset before the message
            // goes out.
            Close();
            var assistantModel = new StageRankingAssistModel
                                     {
                                         StartDate = startDatePicker.Value.Value.ToString("yyyyMMdd"),
                                         EndDate = endDatePicker.Value.Value.ToString("yyyyMMdd"),
                                         SelSortIndex = SortTypeComboBox.SelectedIndex
                                     };
            // Dates go out as yyyyMMdd strings, and SelSortIndex is the raw combo box index.
            Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.StageRankingAssistant_OK, assistantModel));
        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public void SetViewModel(StageRankingViewModel viewModel)
        {
            _viewModel = viewModel;
            // For AppType "1" the market is fixed at index 1. The handler is called directly
            // because setting SelectedIndex raises no SelectionChanged when the index is already
            // 1.
            if (Tornenor.Base.Properties.Settings.Default.AppType == "1")
            {
                MarketTypeComboBox.SelectedIndex = 1;
                this.MarketTypeComboBox_OnSelectionChanged(null, null);
                MarketTypeComboBox.IsEditable = false;
                MarketTypeComboBox.IsEnabled = false;
            }
        }

        private void ButtonDown_OnClick(object sender, RoutedEventArgs e)
        {
            // Needs a view model from SetViewModel; after the dialog closes, _viewModel is null
            // until it is set again.
            _viewModel.ReStartDownLoadData();
            DownLoadBtn.IsEnabled = false;
            OkBtn.IsEnabled = false;
        }

        public void GotCandle(AnsDayData dayData)
        {
            var candleList = QuoteComm.HandleCandle((QuoteAnswerData)dayData);
            _viewModel.GotCandle(candleList);
            _viewModel.ContinueDownLoadData();
            // With 4 codes and CurIndex 0, the bar is 1*260/4 = 65 wide, the text is 1*100/4 =
            // "25%" (integer division rounds down), and the label sits at margin 65-35 = 30.
            if (_viewModel.CurIndex < _viewModel.CodeList.Count - 1)
            {
                DownLoadRect.Width = (_viewModel.CurIndex + 1) * 260.0 / _viewModel.CodeList.Count;
                DownLoadText.Text = string.Format("{0:D}%", (_viewModel.CurIndex + 1) * 100 / _viewModel.CodeList.Count);
                DownLoadText.Margin = new Thickness(DownLoadRect.Width - 35, 0, 0, 0);
            }
            else
            {
                // Reached once CurIndex is the last index of CodeList, so the bar is forced to
                // full width.
                DownLoadText.Text = "100%";
                DownLoadRect.Width = 260;
                DownLoadBtn.IsEnabled = true;
                OkBtn.IsEnabled = true;
                // Saves the date of the final candle in this last answer, plus its weekday, but
                // only when the answer has candles.
                if (candleList.Dates.Length > 0)
                    Settings.Default.DownLoadKLineDate =
                        CommonUtil.FormatDate(candleList.Dates[candleList.Dates.Length - 1]) + "/" +
                        CommonUtil.FormatDayOfWeek(candleList.Dates[candleList.Dates.Length - 1]);
                LastDownLoadText.Text = string.Format("最后更新:{0}, 盘后数据请在15:30分之后再进行下载！", Settings.Default.DownLoadKLineDate);
            }
        }

        private void MarketTypeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The view model may not be set yet, for example before SetViewModel runs. A market
            // change clears the progress display because the earlier download no longer applies.
            if (_viewModel != null)
            {
                _viewModel.SetMarketType(MarketTypeComboBox.SelectedIndex);
                DownLoadRect.Width = 0.0;
                DownLoadText.Text = "";
            }
        }
    }
}
