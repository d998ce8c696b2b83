/*
 * Sends transfer and balance requests tagged with UniqueId and handles only answers whose token is
 * absent or matches that id. A transfer answer becomes a DialogMessage sent under UniqueId. On
 * success it also clears the amount, requests one account's balance and reloads today's transfer
 * list, whose answer fills TransferCurCollection through FillTransfers. History answers fill
 * TransferHisCollection the same way, and both collections are created once and refilled in place
 * on the UI thread.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using WelreTro.Core;
using WelreTro.ViewModel.Base;
using WelreTro.ViewModel.Model;

namespace WelreTro.ViewModel
{
    /// <summary>
    /// 证金账户与贸金账户之间的资金划转: 可转金额, 转账请求和当日/历史转账记录.
    /// </summary>
    public class AssetTransferViewModel : CommonViewModel
    {
        private string _transferMoney;
        private string _canUseMoneyShare;
        private string _canUseMoneySp;

        /// <summary>
        /// Created once with private setters, so bound lists keep the same instances and only their
        /// contents change.
        /// </summary>
        public AssetTransferViewModel()
        {
            TransferCurCollection = new ObservableCollection<TransferMoneyModel>();
            TransferHisCollection = new ObservableCollection<TransferMoneyModel>();
        }

        /// <summary>
        /// 视图的标识: 请求的发送者, 也是对话框消息的令牌
        /// </summary>
        public string UniqueId { get; set; }

        /// <summary>
        /// Passed to the transfer requests as typed, without parsing.
        /// </summary>
        public string TransferMoney
        {
            get { return _transferMoney; }
            set
            {
                _transferMoney = value;
                RaisePropertyChanged("TransferMoney");
            }
        }

        /// <summary>
        /// 证金账户可转金额
        /// </summary>
        public string CanUseMoneyShare
        {
            get { return _canUseMoneyShare; }
            set
            {
                _canUseMoneyShare = value;
                RaisePropertyChanged("CanUseMoneyShare");
            }
        }

        /// <summary>
        /// 贸金账户可转金额
        /// </summary>
        public string CanUseMoneySp
        {
            get { return _canUseMoneySp; }
            set
            {
                _canUseMoneySp = value;
                RaisePropertyChanged("CanUseMoneySp");
            }
        }

        public ObservableCollection<TransferMoneyModel> TransferCurCollection { get; private set; }

        public ObservableCollection<TransferMoneyModel> TransferHisCollection { get; private set; }

        /// <summary>
        /// Each read builds a new command; UniqueId is read when the command runs, not when it is
        /// built.
        /// </summary>
        public ICommand ReqQueryAsset
        {
            get { return new RelayCommand(() => CoreComm.Instance().ReqQueryAsset(UniqueId)); }
        }

        public ICommand ReqSpQueryAsset
        {
            get { return new RelayCommand(() => CoreComm.Instance().ReqSpQueryAsset(UniqueId)); }
        }

        /// <summary>
        /// 证金账户转入贸金账户
        /// </summary>
        public void SendReqSpFundsIn()
        {
            // The second argument is always empty.
            CoreComm.Instance().ReqSpFundsIn(TransferMoney, "", UniqueId);
        }

        /// <summary>
        /// 贸金账户转出到证金账户
        /// </summary>
        public void SendReqSpFundsOut()
        {
            CoreComm.Instance().ReqSpFundsOut(TransferMoney, "", UniqueId);
        }

        /// <summary>
        /// A transfer in is followed by ReqQueryAsset, and a transfer out by ReqSpQueryAsset.
        /// </summary>
        public override void ResSpFundsIn(WfDataSet dataset)
        {
            ResTransfer(dataset, ReqQueryAsset);
        }

        public override void ResSpFundsOut(WfDataSet dataset)
        {
            ResTransfer(dataset, ReqSpQueryAsset);
        }

        public override void ResSpQueryAssetTransfer(WfDataSet dataset)
        {
            FillTransfers(dataset, TransferCurCollection);
        }

        public override void ResSpQueryHisAssetTransfer(WfDataSet dataset)
        {
            FillTransfers(dataset, TransferHisCollection);
        }

        /// <summary>
        /// An answer without a token is taken by every instance; an answer with a token is taken
        /// only by the view model whose UniqueId equals its CtrlToken.
        /// </summary>
        private bool IsMine(WfDataSet dataset)
        {
            return dataset.Token == null || dataset.Token.CtrlToken == UniqueId;
        }

        /// <summary>
        /// 转账成功后清空金额, 刷新转出账户的余额和当日记录; 结果以对话框告知.
        /// </summary>
        private void ResTransfer(WfDataSet dataset, ICommand reqBalance)
        {
            if (!IsMine(dataset))
                return;
            DialogMessage message;
            // ReturnCode 0 means success. Any other value shows ErrorInfo and leaves the amount in
            // place so it can be sent again.
            if (dataset.ReturnCode == 0)
            {
                message = new DialogMessage("转账成功", null)
                {
                    Caption = CoreResource.GetString("MSTR_TIPS"),
                    Button = MessageBoxButton.OK,
                    Icon = MessageBoxImage.Asterisk
                };
                // The amount is cleared only after success, before the balance request and the
                // reload of today's list.
                TransferMoney = "";
                reqBalance.Execute(null);
                CoreComm.Instance().ReqSpQueryAssetTransfer(UniqueId);
            }
            else
            {
                message = new DialogMessage(dataset.ErrorInfo, null)
                {
                    Caption = CoreResource.GetString("MSTR_ERROR"),
                    Button = MessageBoxButton.OK,
                    Icon = MessageBoxImage.Error
                };
            }
            // The token limits the dialog to receivers registered under this UniqueId.
            Messenger.Default.Send(message, UniqueId);
        }

        private void FillTransfers(WfDataSet dataset, ObservableCollection<TransferMoneyModel> collection)
        {
            if (!IsMine(dataset))
                return;
            // Errors go out as a NotificationMessage without a token, so any registered receiver
            // gets them, and the list is left as it was.
            if (dataset.ReturnCode != 0)
            {
                Messenger.Default.Send(new NotificationMessage(dataset.ErrorInfo));
                return;
            }
            // The rows are captured before the switch to the UI thread, where the list is cleared
            // and refilled.
            var rows = dataset.Value;
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                collection.Clear();
                for (int i = 0; i < rows.Count; i++)
                {
                    // Index counts from 1 in answer order; each field is read from the row by its
                    // column name.
                    collection.Add(new TransferMoneyModel
                    {
                        Index = i + 1,
                        Date = rows[i]["TRANSFER_DATE"],
                        Time = rows[i]["TRANSFER_TIME"],
                        BusinessName = rows[i]["BUSINESS_NAME"],
                        Money = rows[i]["OCCUR_BALANCE"],
                        BusinessState = rows[i]["BUSINESS_STATE"],
                        SerialNumber = rows[i]["SERIAL_NO"],
                        Remark = rows[i]["REMARK"]
                    });
                }
            });
        }
    }
}
