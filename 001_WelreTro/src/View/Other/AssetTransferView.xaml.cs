/*
 * Moves funds between two account types chosen in AccountTypeComboBox (index 0 and 1) and lists
 * transfer records for today or for a date range. The amount typed in TransferMoneyTextBox is
 * checked against the shown balance and then sent through the view model as a funds-in or
 * funds-out request. Balance replies come back through ResQueryAsset and ResSpQueryAsset, which
 * store the value in the view model and update CanUseMoneyText on the UI thread. Dialog messages
 * tagged with this view's UniqueId are shown through ShowMsg. Setting MarkedType from outside
 * selects the account index.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Expression;
using Tornenor.Expression.Controls;
using WelreTro.Common;
using WelreTro.Core;
using WelreTro.ViewModel;
using WelreTro.ViewModel.Model;
using WelreTro.View.OrderSp;
using TornenorControl;
using System.Windows.Controls.Primitives;

namespace WelreTro.View.Other
{
    /// <summary>
    /// AssetTransferView.xaml 的交互逻辑
    /// </summary>
    public partial class AssetTransferView : CommonQuoteView
    {
        #region 依赖属性和事件

        #region 转账方向

        /// <summary>
        /// Defaults to -1, which matches neither branch in OnPropertyChangedCallback, so the
        /// account selection is left alone until MarkedType is set to 0 or 1.
        /// </summary>
        public static readonly DependencyProperty MarkedTypeProperty =
            DependencyProperty.Register("MarkedType", typeof(Int32), typeof(AssetTransferView),
                                       new PropertyMetadata(-1, OnPropertyChangedCallback));

        public Int32 MarkedType
        {
            get
            {
                return (Int32) GetValue(MarkedTypeProperty);
            }
            set
            {
                SetValue(MarkedTypeProperty, value);
            }
        }

        #endregion

        #endregion

        #region 私有变量

        /// <summary>
        /// Assigned once in the constructor. AccountComboBox_OnSelectionChanged checks it for null
        /// because the combo box selection is changed before it is created.
        /// </summary>
        private AssetTransferViewModel _viewModel = null;

        private AssetTransferViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                _viewModel = value;
            }
        }

        #endregion

        public AssetTransferView()
        {
            InitializeComponent();
            // Runs before ViewModel is assigned, so any SelectionChanged raised here returns early
            // and sends no balance query.
            AccountTypeComboBox.SelectedIndex = -1;
            ViewModel = new AssetTransferViewModel();
            this.DataContext = ViewModel;
            this.textBlock1.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            this.textBlock2.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            //默认：显示当日记录
            var curtime = DateTime.Now;
            // Sets the default history range to the 30 days ending now. Only the history mode uses
            // it, because the date pickers are collapsed in current-day mode.
            this.endDatePicker.Value = curtime;
            this.startDatePicker.Value = curtime.AddDays(-30);

            // Acts as a click on the current-day button, so the view starts in that mode and sends
            // the first query for today's transfer records.
            AssetTransferBtnClick(AssetTransferCurDayBtn, null);
            

            // The view model gets the same UniqueId that is used as the messenger token below, so
            // only DialogMessages sent with this token reach this view.
            ViewModel.UniqueId = UniqueId;
            Messenger.Default.Register<DialogMessage>(this, UniqueId, dlgmsg =>
            {
                // Shows the dialog by posting it to SynContext, then passes the user's button
                // choice back to the sender through ProcessCallback.
                SynContext.Post(state =>
                {
                    var res = ShowMsg(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon);
                    dlgmsg.ProcessCallback(res);
                }, null);
            });
            // On each show, this refreshes the balance for the selected account. Focus is queued
            // at Render priority so it runs after the pending layout and rendering work.
            this.IsVisibleChanged +=
                (o, e) =>
                {
                    if ((Boolean) e.NewValue)
                    {
                        if (AccountTypeComboBox.SelectedIndex == 0)
                        {
                            ViewModel.ReqQueryAsset.Execute(null);
                        }
                        else if (AccountTypeComboBox.SelectedIndex == 1)
                        {
                            ViewModel.ReqSpQueryAsset.Execute(null);
                        }
                        Dispatcher.BeginInvoke(DispatcherPriority.Render,new Action(
                            ()=> TransferMoneyTextBox.Focus()
                        ));
                    }
                };
        }

        /// <summary>
        /// 属性值改变回调函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // MarkedType 1 also gives both query buttons the ButtonPositionStyle resource.
            // MarkedType 0 only changes the selection, which raises
            // AccountComboBox_OnSelectionChanged.
            if (e.Property == MarkedTypeProperty)
            {
                if (((AssetTransferView) sender).MarkedType == 0)
                {
                    ((AssetTransferView) sender).AccountTypeComboBox.SelectedIndex = 0;
                }
                else if (((AssetTransferView) sender).MarkedType == 1)
                {
                    ((AssetTransferView) sender).AccountTypeComboBox.SelectedIndex = 1;
                    ((AssetTransferView) sender).AssetTransferCurDayBtn.Style =
                        CoreResource.FindRsource("ButtonPositionStyle") as Style;
                    ((AssetTransferView) sender).AssetTransferHisDayBtn.Style =
                        CoreResource.FindRsource("ButtonPositionStyle") as Style;
                }
            }
        }

        private MessageBoxResult ShowMsg(String message, String caption, MessageBoxButton button, MessageBoxImage image)
        {
            // Only a hosting FloatOrderSp window is passed as the message owner. In every other
            // case the owner argument is null.
            MsgDirection md = MsgDirection.None;
            Window w = Window.GetWindow(this);

            Window owner = null;
            if (w is FloatOrderSp)
            {
                return FXMessageManager.Instance().Show(message, caption, button, image, md, w);
            }
            else
            {
                return FXMessageManager.Instance().Show(message, caption, button, image, md, owner);
            }
        }



        #region 事件响应函数

        #region 账户切换

        /// <summary>
        /// Clears the entered amount and shows the cached balance for the newly selected account.
        /// Index 0 shows the CanUseMoneyShare balance and index 1 shows the CanUseMoneySp balance.
        /// If the view is visible, it then asks for a fresh balance, and the reply updates the text
        /// only while the same index is still selected.
        /// </summary>
        private void AccountComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel == null || CanUseMoneyText == null)
                return;
             if (AccountTypeComboBox.SelectedIndex == 0)
            {
                ViewModel.TransferMoney = "";
                CanUseMoneyText.Text = ViewModel.CanUseMoneyShare;
                AccountInText.Text = "贸金账户";

            }
            else if (AccountTypeComboBox.SelectedIndex == 1)
            {
                ViewModel.TransferMoney = "";
                CanUseMoneyText.Text = ViewModel.CanUseMoneySp;
                AccountInText.Text = "证金账户";
            }

            if (IsVisible)
            {
                if (AccountTypeComboBox.SelectedIndex == 0)
                {
                    ViewModel.ReqQueryAsset.Execute(null);
                }
                else if (AccountTypeComboBox.SelectedIndex == 1)
                {
                    ViewModel.ReqSpQueryAsset.Execute(null);
                }
            }
        }
        #endregion

        #region 操作区

        #region 转出按钮

        /// <summary>
        /// Checks run in a fixed order: the amount is non-empty, it matches the number format, and
        /// it does not exceed the shown balance. Any failure shows a message and stops before a
        /// request is sent.
        /// </summary>
        private void OK_ButtonClick(object sender, RoutedEventArgs e)
        {
            //以下用正则做验证
            if (this.TransferMoneyTextBox.Value != null)
            {
                // The numeric box value is rounded to 2 decimals and written with the invariant
                // culture. This guarantees a "." separator, which the regex below requires.
                ViewModel.TransferMoney = CommonUtil.FormatPriceDouble(this.TransferMoneyTextBox.Value.Value, 2).ToString(CultureInfo.InvariantCulture);
            }
            if (string.IsNullOrEmpty(ViewModel.TransferMoney))
            {
                ShowMsg("转账金额不能为空！", CoreResource.GetString("STR_MessageBoxCation_Common"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;

            }
            // The first pattern accepts a non-negative number with no leading zero and an optional
            // fraction, such as "12.5", "0.3" or "12.". It rejects "012". The second pattern
            // accepts strings made only of zeros and dots, such as "0.00".
            Boolean flag = Regex.IsMatch(ViewModel.TransferMoney, @"^(([1-9]{1}\d*)|([0]{1}))(\.(\d)*)?$")
                           || Regex.IsMatch(ViewModel.TransferMoney, @"^(([0.]+$))$");
            if (!flag)
            {
                ShowMsg("请输入正确的转账金额！", CoreResource.GetString("STR_MessageBoxCation_Common"), MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                return;
            }
            // For example, a balance of "100.00" with an input of 150 is rejected because 150 >
            // 100. Any input is also rejected when the shown balance is 0 or negative.
            Double input = Double.Parse(ViewModel.TransferMoney);
            Double output = Double.Parse(CanUseMoneyText.Text);
            if (input > output || output <= 0)
            {
                ShowMsg("请输入正确的转账金额！", CoreResource.GetString("STR_MessageBoxCation_Common"), MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                return;
            }
            // The branch follows the selected account: index 0 sends the funds-in request and
            // index 1 sends the funds-out request.
            if (AccountTypeComboBox.SelectedIndex == 0)
            {
                ViewModel.SendReqSpFundsIn();
            }
            else if (AccountTypeComboBox.SelectedIndex == 1)
            {
                ViewModel.SendReqSpFundsOut();
            }
        }
        #endregion

        #region TextBox按下

        private void TransferMoneyTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same validation and sending path as the OK button. Marking the key as
            // handled stops it from being processed further.
            if (e.Key == Key.Enter)
            {
                OK_ButtonClick(null, null);
                e.Handled = true;
            }
        }
        #endregion

        #endregion

        #region 导航区 - 时间选择


        /// <summary>
        /// In current-day mode this re-sends today's query. Otherwise it sends the picker dates
        /// formatted as yyyyMMdd, and it sends nothing unless both pickers have a value.
        /// </summary>
        private void Search_ButtonClick(object sender, RoutedEventArgs e)
        {
            if (AssetTransferCurDayBtn.Marked)
            {
                CoreComm.Instance().ReqSpQueryAssetTransfer(UniqueId);

            }
            else
            {
                if ((this.endDatePicker.Value) != null &&
                    (this.startDatePicker.Value != null))
                {
                    var endtime = this.endDatePicker.Value.Value.ToString("yyyyMMdd");
                    var starttime = this.startDatePicker.Value.Value.ToString("yyyyMMdd");
                    CoreComm.Instance().ReqSpQueryHisAssetTransfer(starttime, endtime, UniqueId);
                }
            }

        }

        #endregion


        #region 转账查询切换
        /// <summary>
        /// Exactly one of the two buttons is left Marked, and Search_ButtonClick reads that flag.
        /// Choosing history only shows the list and date pickers; its query is sent when the search
        /// button is pressed.
        /// </summary>
        private void AssetTransferBtnClick(object sender, RoutedEventArgs e)
        {
            // Senders other than a UserButton are ignored.
            var sel = sender as UserButton;
            if (sel != null)
            {
                if (sel == AssetTransferCurDayBtn)
                {
                    AssetTransferCurDayBtn.Marked = true;
                    AssetTransferHisDayBtn.Marked = false;
                    listViewTransferCurTrade.Visibility = Visibility.Visible;
                    listViewTransferHisTrade.Visibility = Visibility.Collapsed;;
                    startDatePicker.Visibility = Visibility.Collapsed ;
                    endDatePicker.Visibility = Visibility.Collapsed ;
                    textBlock1.Visibility = Visibility.Collapsed;
                    textBlock2.Visibility = Visibility.Collapsed;
                    CoreComm.Instance().ReqSpQueryAssetTransfer(UniqueId);
                }
                else if (sel == AssetTransferHisDayBtn)
                {
                    AssetTransferCurDayBtn.Marked = false;
                    AssetTransferHisDayBtn.Marked = true;
                    listViewTransferCurTrade.Visibility = Visibility.Collapsed;
                    listViewTransferHisTrade.Visibility = Visibility.Visible;
                    startDatePicker.Visibility = Visibility.Visible;
                    endDatePicker.Visibility = Visibility.Visible;
                    textBlock1.Visibility = Visibility.Visible;
                    textBlock2.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion

        #region 展开/隐藏左侧面板

        /// <summary>
        /// 收拢左侧面板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StoryboardClose_Completed(object sender, EventArgs e)
        {
            ButtonOpenPanel.Visibility = Visibility.Visible;
            ButtonClosePanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 展开左侧面板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StoryboardOpen_Completed(object sender, EventArgs e)
        {
            ButtonOpenPanel.Visibility = Visibility.Collapsed;
            ButtonClosePanel.Visibility = Visibility.Visible;
        }

        private void ButtonClosePanel_OnClick(object sender, RoutedEventArgs e)
        {
            // Starts the close animation; StoryboardClose_Completed swaps the buttons when it
            // ends.
            var storyBoard = FindResource("storyboardClose") as Storyboard;
            storyBoard.Begin();
        }

        private void ButtonOpenPanel_OnClick(object sender, RoutedEventArgs e)
        {
            // Starts the open animation; StoryboardOpen_Completed swaps the buttons when it ends.
            var storyBoard = FindResource("storyboardOpen") as Storyboard;
            storyBoard.Begin();
        }

        #endregion

        #endregion

        #region CurTradeView_override

        /// <summary>
        /// Only a reply with ReturnCode 0 and at least one row is used, and only its first row is
        /// read. The balance is stored even when the other account is selected, so switching back
        /// shows it without waiting for a new reply.
        /// </summary>
        public override void ResQueryAsset(WfDataSet dataset)
        {
            if (dataset.ReturnCode == 0
                && dataset.Value.Count > 0)
            {
                var accountInfo = new AssetModel(dataset.Value[0]);
                ViewModel.CanUseMoneyShare = accountInfo.FetchBalance;

                // The displayed text is updated through the UI dispatcher. It changes only if
                // index 0 is still selected when the action runs.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (AccountTypeComboBox.SelectedIndex == 0)
                        {
                            CanUseMoneyText.Text = ViewModel.CanUseMoneyShare;
                        }
                    });

            }
        }

        /// <summary>
        /// Mirrors ResQueryAsset for the index-1 account. It stores CanUseMoneySp and updates the
        /// text only while index 1 is selected.
        /// </summary>
        public override void ResSpQueryAsset(WfDataSet dataset)
        {
            if (dataset.ReturnCode == 0
                && dataset.Value.Count > 0)
            {
                var accountInfo = new AssetSpModel(dataset.Value[0]);
                ViewModel.CanUseMoneySp = accountInfo.FetchBalance;

                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (AccountTypeComboBox.SelectedIndex == 1)
                        {
                            CanUseMoneyText.Text = ViewModel.CanUseMoneySp;
                        }
                    });

            }

        }
        #endregion
    }

    /// <summary>
    /// 绑定颜色的转换类
    /// </summary>
    internal class AssetTransferColorConverter : IValueConverter
    {
        /// <summary>
        /// Casts the bound value to int, so a value that is not an int throws. A value of 0 gives
        /// one fixed brush and every other int gives the second brush.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var a = (int)value;
            if (a == 0)
            {
                return new SolidColorBrush(Color.FromArgb(255, 249, 112, 38));
            }
            else
            {
                return new SolidColorBrush(Color.FromArgb(255, 23, 109, 185));
            }
        }

        /// <summary>
        /// The converter works in one direction only; converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
