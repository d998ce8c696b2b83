/*
 * A view model for three related subscription queries: quota, distribution numbers and winning
 * results, each bound to its own observable collection. Each Send method issues its request
 * through the CoreComm singleton with an empty first argument and the current UniqueId. The
 * matching overridden Res callback receives a WfDataSet and moves to the UI thread. On a zero
 * ReturnCode it clears its collection and rebuilds it as numbered anonymous rows; on any other
 * code it shows ErrorInfo in an error dialog. UniqueId should be set before any Send call, because
 * every request passes it.
 */
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Expression;
using Tornenor.Expression.Controls;
using WelreTro.Core;
using WelreTro.ViewModel.Base;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;

namespace WelreTro.ViewModel
{
    public class QuerySubscribeSpViewModel : CommonViewModel
    {
        /// <summary>
        /// Rows stored here are anonymous objects typed as object, so views can reach their fields
        /// only by binding to property names such as AccountNo or KeyId.
        /// </summary>
        private ObservableCollection<Object> _subscribeItemCollection;
        private ObservableCollection<Object> _distributionItemCollection;
        private ObservableCollection<Object> _successItemCollection;
        private string _uniqueId;

        /// <summary>
        /// The callbacks clear and refill the instance created in the constructor rather than
        /// assigning a new one. A view bound to that instance therefore sees each refresh through
        /// collection change events.
        /// </summary>
        public ObservableCollection<object> SubscribeItemCollection
        {
            get { return _subscribeItemCollection; }
            set { _subscribeItemCollection = value; }
        }

        public ObservableCollection<object> DistributionItemCollection
        {
            get { return _distributionItemCollection; }
            set { _distributionItemCollection = value; }
        }

        public ObservableCollection<object> SuccessItemCollection
        {
            get { return _successItemCollection; }
            set { _successItemCollection = value; }
        }

        /// <summary>
        /// Passed as the second argument of all three requests, so it must be assigned before any
        /// Send method runs.
        /// </summary>
        public string UniqueId
        {
            get { return _uniqueId; }
            set { _uniqueId = value; }
        }

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public QuerySubscribeSpViewModel()
        {
            // Created up front so the callbacks can call Clear and Add without checking for null.
            SubscribeItemCollection         = new ObservableCollection<object>();
            DistributionItemCollection      = new ObservableCollection<object>();
            SuccessItemCollection           = new ObservableCollection<object>();
        }
        #endregion

        #region 重载方法
        /// <summary>
        /// 查询申购额度发送
        /// </summary>
        public void SendReqSpQuerySubscribe()
        {
            // Nothing comes back from this call; the ResSpQuerySubscribe override below is what
            // fills SubscribeItemCollection.
            CoreComm.Instance().ReqSpQuerySubscribe("", UniqueId);
        }

        /// <summary>
        /// 查询配号发送
        /// </summary>
        public void SendReqSpQuerySubscribeDistribution()
        {
            CoreComm.Instance().ReqSpQuerySubscribeDistribution("", UniqueId);
        }

        /// <summary>
        /// 查询中签发送
        /// </summary>
        public void SendReqSpQuerySubscribeSuccess()
        {
            CoreComm.Instance().ReqSpQuerySubscribeSuccess("", UniqueId);
        }

        /// <summary>
        /// 业务回调-查询申购额度
        /// </summary>
        /// <param name="dataset"></param>
        public override void ResSpQuerySubscribe(WfDataSet dataset)
        {
            // Only a ReturnCode of 0 rebuilds the rows; any other value leaves the current rows
            // untouched and reports ErrorInfo.
            if (dataset.ReturnCode == 0)
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // This runs inside CheckBeginInvokeOnUI because the collection is bound to the
                    // view and must be changed on the dispatcher thread. Clearing first means each
                    // response replaces the previous rows instead of appending to them.
                    SubscribeItemCollection.Clear();

                    // The lambda captures index and increments it once per record, so three
                    // records get KeyId 1, 2 and 3. The count restarts at 1 for every response.
                    int index = 1;
                    dataset.Value.ForEach(dict => {
                        // Each field is read by indexing dict with a key from iAGT7PZUW.
                        // MoneyTypeName is mapped through GetMoneyType rather than copied as is.
                        SubscribeItemCollection.Add(new {
                            KeyId = index++,
                            AccountNo = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(1100)],
                            MoneyType = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(3462)],
                            ShareClassAlias = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(22784)],
                            Shares = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(22814)],
                            Amount = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(22838)],
                            SuccessAmount = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(22862)],
                            BusinessName = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(3206)],
                            MoneyTypeName = GetMoneyType(dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(2078)])
                        });
                    });
                });
            else
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // The dialog has a single OK button and an error icon, and its title comes
                    // from CoreResource. The collection keeps whatever rows it already held.
                    FXMessageManager.Instance().Show(dataset.ErrorInfo, CoreResource.GetString(fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(4352)), MessageBoxButton.OK, MessageBoxImage.Error, MsgDirection.None, null);
                });
        }

        /// <summary>
        /// 业务回调-查询配号
        /// </summary>
        /// <param name="dataset"></param>
        public override void ResSpQuerySubscribeDistribution(WfDataSet dataset)
        {
            if (dataset.ReturnCode == 0)
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // Same clear-then-refill pattern as the quota callback, applied to
                    // DistributionItemCollection.
                    DistributionItemCollection.Clear();

                    int index = 1;
                    dataset.Value.ForEach(dict => {
                        // Distribution rows carry no money type or amounts, only the account,
                        // alias and two serial numbers, plus KeyId numbered from 1.
                        DistributionItemCollection.Add(new {
                            KeyId = index++,
                            AccountNo = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(1100)],
                            ShareClassAlias = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(23042)],
                            ApplySerialNo = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(23080)],
                            OrderSerialNo = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(10504)]
                        });
                    });
                });
            else
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    FXMessageManager.Instance().Show(dataset.ErrorInfo, CoreResource.GetString(fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(4352)), MessageBoxButton.OK, MessageBoxImage.Error, MsgDirection.None, null);
                });
        }

        /// <summary>
        /// 业务回调-查询中签
        /// </summary>
        /// <param name="dataset"></param>
        public override void ResSpQuerySubscribeSuccess(WfDataSet dataset)
        {
            if (dataset.ReturnCode == 0)
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // Same clear-then-refill pattern as the other callbacks, applied to
                    // SuccessItemCollection.
                    SuccessItemCollection.Clear();

                    int index = 1;
                    dataset.Value.ForEach(dict => {
                        // Success rows reuse the quota keys for AccountNo, MoneyType and
                        // ShareClassAlias. Their serial numbers and SuccessAmount are read from
                        // keys different from those used in the distribution and quota callbacks,
                        // and the rows add ApplyTime and ReturnMessage.
                        SuccessItemCollection.Add(new {
                            KeyId = index++,
                            AccountNo = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(1100)],
                            MoneyType = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(3462)],
                            ShareClassAlias = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(22784)],
                            ApplyTime = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(23296)],
                            ApplySerialNo = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(23324)],
                            OrderSerialNo = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(23354)],
                            SuccessAmount = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(23390)],
                            BusinessName  = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(3206)],
                            MoneyTypeName = GetMoneyType(dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(2078)]),
                            ReturnMessage = dict[fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(10476)]
                        });
                    });
                });
            else
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    FXMessageManager.Instance().Show(dataset.ErrorInfo, CoreResource.GetString(fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(4352)), MessageBoxButton.OK, MessageBoxImage.Error, MsgDirection.None, null);
                });
        }
        #endregion

        #region 自定义方法
        /// <summary>
        /// Maps a raw code to a display label by exact string comparison. A code equal to the first
        /// compared value gets the first label, while every other input, including the second
        /// compared value, gets one shared label.
        /// </summary>
        private string GetMoneyType(string type)
        {
            if (type == fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(998))
                return fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(9934);
            else if (type == fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(1054))
                return fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(9944);
            else
                return fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln.iAGT7PZUW(9944);
        }
        #endregion
    }
}
