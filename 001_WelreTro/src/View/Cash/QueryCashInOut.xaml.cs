/*
 * Shows a client's current and historical cash-in/cash-out records in two list views and lets the
 * user cancel pending entries. When a list becomes visible or a refresh is requested, a query goes
 * out through CoreComm. The matching Res* override then receives the dataset, marshals to the UI
 * thread, and rebuilds that list from the returned dictionaries. Cancelling a selected record
 * sends a request by voucher number, and a successful cancel reply re-queries the current list.
 * The window buttons only publish control messages for the hosting trade window.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Base;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Expression.Controls;
using WelreTro.Common;
using WelreTro.View.Trade;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Tornenor.Base.BaseCtrl;
using MainOrderCtrl;
using WelreTro.Core;
using GalaSoft.MvvmLight.Threading;

namespace WelreTro.View.Cash
{
    /// <summary>
    /// QueryCashInOut.xaml 的交互逻辑
    /// </summary>
    public partial class QueryCashInOut: CommonQuoteView
    {
        /// <summary>
        /// Sets up colours and the default history range, then wires the three triggers that start
        /// queries: each list becoming visible, and a RefreshQureyCash message.
        /// </summary>
        public QueryCashInOut()
        {
            InitializeComponent();

            this.ButtonCashInOut.Marked = true;
            this.ListViewCashInOut.Background = BaseColors.GetBrush(Tornenor.Base.Core.BaseColors.QuoteBackground);
            this.ListViewHisCashInOut.Background = BaseColors.GetBrush(Tornenor.Base.Core.BaseColors.QuoteBackground);
            this.textBlock1.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            this.textBlock2.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            this.border.BorderBrush = BaseColors.GetBrush(BaseColors.QuoteBorder);

            var now = DateTime.Now;
            HisEndDatePicker.Value = now;
            // The history range defaults to the 90 days ending now, so the first history query has
            // both picker values set.
            HisStartDatePicker.Value = now.AddDays(-90);

            ListViewCashInOut.IsVisibleChanged +=
                new DependencyPropertyChangedEventHandler((sender, e) =>
                    {
                        // Fires on every show, not only the first, so switching back to a list
                        // always fetches fresh data.
                        if ((bool)e.NewValue && ListViewCashInOut.Visibility == Visibility.Visible)
                        {
                            ReqQueryCashInOut();
                        }
                    });

            ListViewHisCashInOut.IsVisibleChanged +=
                new DependencyPropertyChangedEventHandler((sender, e) =>
                {
                    if ((bool)e.NewValue && ListViewHisCashInOut.Visibility == Visibility.Visible)
                    {
                        ReqQueryHisCashInOut();
                    }
                });

            // The messenger may deliver off the UI thread, so the refresh is dispatched to the UI
            // before it reads Visibility.
            Messenger.Default.Register<CtrlMessage>(this, (message) =>
                    {
                        if (message.Type == MessageType.RefreshQureyCash)
                        {
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                this.refresh_Click(null, null);
                            });
                        }
                    }
                );
        }

        /// <summary>
        /// The base handler runs first; this override then rebuilds the current list on success or
        /// reports the error.
        /// </summary>
        public override void ResQueryClientCashInOut(WfDataSet dataset)
        {
            base.ResQueryClientCashInOut(dataset);

            if (dataset.ReturnCode == 0)
            {
                // Items is cleared and refilled inside the posted callback, so each reply fully
                // replaces the list; an empty Value leaves it empty.
                SynContext.Post((state) =>
                {
                    ListViewCashInOut.Items.Clear();

                    dataset.Value.ForEach(dict =>
                        {
                            // The property names OperateTime and VoucherNo are read back by
                            // reflection in action_Click, so renaming them there breaks
                            // cancelling.
                            ListViewCashInOut.Items.Add(new
                            {
                                OperateTime = CommonUtil.GetDicValueByKey(dict, TradeField.OPERATE_TIME),
                                VoucherNo = CommonUtil.GetDicValueByKey(dict, TradeField.TRADE_VOUCHER_NO),
                                TransCash = CommonUtil.GetDicValueByKey(dict, TradeField.TRANS_CASH),
                                TransBalance = CommonUtil.GetDicValueByKey(dict, TradeField.TRANS_BALANCE),
                                TransDirect = CommonUtil.GetDicValueByKey(dict, TradeField.TRANS_DIRECT),
                                TransStatus = CommonUtil.GetDicValueByKey(dict, TradeField.TRANS_STATUS),
                                Bank = CommonUtil.GetDicValueByKey(dict, TradeCodeTable.BANK),
                                TransType = CommonUtil.GetDicValueByKey(dict, TradeField.TRANS_TYPE),
                                TransTime = CommonUtil.GetDicValueByKey(dict, TradeField.TRANS_TIME),
                                MoneyType = CommonUtil.GetDicValueByKey(dict, TradeCodeTable.MONEY_TYPE)
                            });
                        });
                }, dataset);
            }
            else
            {
                // Failures leave the existing rows in place and show the server's ErrorInfo in an
                // error box.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    FXMessageManager.Instance().Show(dataset.ErrorInfo, CoreResource.GetString(TradeResource.ErrorTitle),
                                           MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }

        /// <summary>
        /// Works the same way as the current-records handler, but fills the history list.
        /// </summary>
        public override void ResQueryClientHisCashInOut(WfDataSet dataset)
        {
            base.ResQueryClientHisCashInOut(dataset);

            if (dataset.ReturnCode == 0)
            {
                SynContext.Post((state) =>
                {
                    ListViewHisCashInOut.Items.Clear();

                    dataset.Value.ForEach(dict =>
                        {
                            ListViewHisCashInOut.Items.Add(new
                            {
                                OperateTime = CommonUtil.GetDicValueByKey(dict, TradeField.OPERATE_TIME),
                                VoucherNo = CommonUtil.GetDicValueByKey(dict, TradeField.TRADE_VOUCHER_NO),
                                TransCash = CommonUtil.GetDicValueByKey(dict, TradeField.TRANS_CASH),
                                TransBalance = CommonUtil.GetDicValueByKey(dict, TradeField.TRANS_BALANCE),
                                TransDirect = CommonUtil.GetDicValueByKey(dict, TradeField.TRANS_DIRECT),
                                TransStatus = CommonUtil.GetDicValueByKey(dict, TradeField.TRANS_STATUS),
                                Bank = CommonUtil.GetDicValueByKey(dict, TradeCodeTable.BANK),
                                TransType = CommonUtil.GetDicValueByKey(dict, TradeField.TRANS_TYPE),
                                TransTime = CommonUtil.GetDicValueByKey(dict, TradeField.TRANS_TIME),
                                MoneyType = CommonUtil.GetDicValueByKey(dict, TradeCodeTable.MONEY_TYPE)
                            });
                        });
                }, dataset);
            }
            else
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    FXMessageManager.Instance().Show(dataset.ErrorInfo, CoreResource.GetString(TradeResource.ErrorTitle),
                                           MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }

        /// <summary>
        /// Both outcomes are handled in one posted callback, because success refreshes a UI list
        /// and failure shows a dialog.
        /// </summary>
        public override void ResCashInOutCancel(WfDataSet dataset)
        {
            base.ResCashInOutCancel(dataset);

            SynContext.Post((state) =>
            {
                if (dataset.ReturnCode == 0)
                {
                    // Re-queries only if the current list is still shown; otherwise the fresh data
                    // arrives the next time the list becomes visible.
                    if (ListViewCashInOut.Visibility == Visibility.Visible)
                    {
                        this.ReqQueryCashInOut();
                    }
                }
                else
                {
                    FXMessageManager.Instance().Show(dataset.ErrorInfo, CoreResource.GetString(TradeResource.ErrorTitle),
                                           MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }, null);
        }

        /// <summary>
        /// Clears both lists but keeps the history date pickers as they are.
        /// </summary>
        public override void Reset()
        {
            this.ListViewCashInOut.Items.Clear();
            this.ListViewHisCashInOut.Items.Clear();
        }

        #region View Event Handler
        /// <summary>
        /// Also called with null arguments from the RefreshQureyCash message. It queries each
        /// visible list, so both are fetched if both are shown.
        /// </summary>
        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            if (this.ListViewCashInOut.Visibility == Visibility.Visible)
            {
                this.ReqQueryCashInOut();
            }
            if (this.ListViewHisCashInOut.Visibility == Visibility.Visible)
            {
                this.ReqQueryHisCashInOut();
            }
        }

        /// <summary>
        /// Cancel works only on the current list; when the history list is shown, this button does
        /// nothing.
        /// </summary>
        private void action_Click(object sender, RoutedEventArgs e)
        {
            if (this.ListViewCashInOut.Visibility == Visibility.Visible)
            {
                if (ListViewCashInOut.SelectedItems.Count > 0)
                {
                    object[] selectedItems = new object[ListViewCashInOut.SelectedItems.Count];
                    // Selected items are copied out first so the loop walks a fixed snapshot, even
                    // if Items is cleared by a refresh while a confirmation dialog is open.
                    ListViewCashInOut.SelectedItems.CopyTo(selectedItems, 0);
                    // Each selected record gets its own confirmation, and declining one skips only
                    // that record.
                    foreach(object item in selectedItems)
                    {
                        var operateTime = item.GetType().GetProperty("OperateTime").GetValue(item, null).ToString();
                        var voucherNo = item.GetType().GetProperty("VoucherNo").GetValue(item, null).ToString();
                        var message = "你确定要撤销该出入金指令吗? " + operateTime;
                        var result = FXMessageManager.Instance().Show(message, "出入金撤单提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes || result == MessageBoxResult.OK)
                        {
                            // Only the voucher number identifies the record; the second argument
                            // is always sent empty.
                            CoreComm.Instance().ReqCashInOutCancel(voucherNo, "");
                        }
                    }
                }
                else
                {
                    FXMessageManager.Instance().Show("你没有选择需要操作的记录,不能做该操作", CoreResource.GetString(TradeResource.ErrorTitle),
                                MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Tells the two tab buttons apart by comparing their content with resource strings. It
        /// only swaps the Marked flags, and any other content leaves them unchanged.
        /// </summary>
        private void Click(object sender, RoutedEventArgs e)
        {
            TornenorControl.UserButton btn = sender as TornenorControl.UserButton;
            if (btn != null)
            {
                string content = (string)btn.Content;
                if (content == CoreResource.GetString(TradeResource.QUERY_CASH_INOUT))
                {
                    this.ButtonCashInOut.Marked = true;
                    this.ButtonHisCashInOut.Marked = false;
                }
                else if (content == CoreResource.GetString(TradeResource.QUERY_HIS_CASH_INOUT))
                {
                    this.ButtonCashInOut.Marked = false;
                    this.ButtonHisCashInOut.Marked = true;
                }
            }
        }

        #endregion

        #region Button query Event Handler
        /// <summary>
        /// The current list always covers one year back from today, whatever the history pickers
        /// hold. For example, a run on a given day sends that same day one year earlier as start
        /// and today as end, both as yyyyMMdd.
        /// </summary>
        private void ReqQueryCashInOut()
        {
            DateTime timeNow = DateTime.Now;

            string end = timeNow.ToString("yyyyMMdd");
            string start = timeNow.AddYears(-1).ToString("yyyyMMdd");

            CoreComm.Instance().ReqQueryClientCashInOut(start, end, "");
        }

        private void ReqQueryHisCashInOut()
        {
            // Sends nothing if either picker is empty. Start and end are not checked against each
            // other, so a reversed range goes to the server as entered.
            if (HisEndDatePicker.Value != null && HisStartDatePicker.Value != null)
            {
                string ts = HisEndDatePicker.Value.Value.ToString("yyyyMMdd");
                string tf = HisStartDatePicker.Value.Value.ToString("yyyyMMdd");
                // Argument order is start then end: tf holds the start picker value and ts the
                // end.
                CoreComm.Instance().ReqQueryClientHisCashInOut(tf, ts, "");
            }
        }
        #endregion

        #region status type resolve
        /// <summary>
        /// Maps a one-letter status code to its resource entry. Unmatched codes, including null,
        /// fall through to TradeResource.NULL.
        /// </summary>
        private static string ResolveTransStatus(string status)
        {
            switch (status)
            {
                case "A": return TradeResource.Trans_Status_Unknow;
                case "S": return TradeResource.Trans_Status_Success;
                case "E": return TradeResource.Trans_Status_Fail;
                case "I": return TradeResource.Trans_Status_Charg;
                case "R": return TradeResource.Trans_Status_Refund;
                case "T": return TradeResource.Trans_Status_Advist;
                default:break;
            }

            return TradeResource.NULL;
        }

        /// <summary>
        /// Accepts only "1" and "2", mapped to cash in and cash out. Anything else returns
        /// TradeResource.NULL, and the result is typed as object.
        /// </summary>
        private object ResolveTransType(string type)
        {
            switch (type)
            {
                case "1":return TradeResource.CashIn;
                case "2":return TradeResource.CashOut;
            }
            return TradeResource.NULL;
        }
        #endregion

        #region Window system cmd

        /// <summary>
        /// The view does not close itself. It posts CloseTrade with no payload, and the receiver of
        /// that message acts on the trade window.
        /// </summary>
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.CloseTrade, null));
        }

        /// <summary>
        /// Posts CollapseTrade with no payload; the receiver of the message does the collapsing.
        /// </summary>
        private void buttonMinimize_Click(object sender, RoutedEventArgs e)
        {
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.CollapseTrade, null));
        }

        /// <summary>
        /// Posts MaximizeTrade with no payload; the receiver of the message does the maximizing.
        /// </summary>
        private void buttonMaximize_Click(object sender, RoutedEventArgs e)
        {
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.MaximizeTrade, null));
        }

        #endregion
  }
}
