/*
 * Base class for view models that receive replies from the CoreComm singleton. On construction,
 * each instance registers itself under a fresh GUID key as both trade acceptor and common
 * acceptor, and Dispose removes both registrations under the same key. Every reply handler here is
 * an empty hook, so a derived class overrides only the replies it cares about and the rest are
 * ignored.
 */
using System;
using GalaSoft.MvvmLight;
using WelreTro.Core;
using Tornenor.Base.API;
using Tornenor.Base.Common;

namespace WelreTro.ViewModel.Base
{
    public class CommonViewModel : ViewModelBase, ITradeAccept, ICommonAccept, IDisposable
    {
        /// <summary>
        /// Per-instance key for the CoreComm registrations. It must match between Register and
        /// UnRegister, which is why it is readonly and set only once.
        /// </summary>
        protected readonly string Identifier;

        /// <summary>
        /// Protected, so only derived view models can be created.
        /// </summary>
        protected CommonViewModel()
        {
            Identifier = Guid.NewGuid().ToString();
            // Registration runs inside the base constructor, before any derived constructor body,
            // so CoreComm is handed this instance from here on.
            Register();
        }

        private void Register()
        {
            // The same instance is registered twice under one key, once for each acceptor
            // interface.
            CoreComm.Instance().RegisterTradeAccept(Identifier, this);
            CoreComm.Instance().RegisterCommonAccept(Identifier, this);
        }

        /// <summary>
        /// Virtual so a derived class can remove further registrations, but an override should
        /// still call this to drop the two CoreComm entries.
        /// </summary>
        protected virtual void UnRegister()
        {
            CoreComm.Instance().UnRegisterTradeAccept(Identifier);
            CoreComm.Instance().UnRegisterCommonAccept(Identifier);
        }

        public void Dispose()
        {
            // Cleanup from MvvmLight's ViewModelBase runs first, then UnRegister removes both
            // entries keyed by Identifier. Calling Dispose twice repeats both steps.
            Cleanup();

            UnRegister();
        }

        /// <summary>
        /// Hook for clearing displayed data. The base does nothing, and overrides such as
        /// AssetViewModel's call it before clearing their own state.
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// The handlers below are all no-ops. A derived class takes a reply only by overriding the
        /// matching method and checking dataset.ReturnCode itself, as AssetViewModel does.
        /// </summary>
        public virtual void ResData(WfDataSet dataset)
        {
        }


        public virtual void ResUserLogin(WfDataSet dataset)
        {
        }

        public virtual void ResBuyAvailable(WfDataSet dataset)
        {
        }

        public virtual void ResOrderInsert(WfDataSet dataset)
        {
        }

        public virtual void ResOrderAction(WfDataSet dataset)
        {
        }

        public virtual void ResQueryPosition(WfDataSet dataset)
        {
        }

        public virtual void ResQueryCancelOrder(WfDataSet dataset)
        {
        }

        public virtual void ResQueryOrder(WfDataSet dataset)
        {
        }

        public virtual void ResQueryTrade(WfDataSet dataset)
        {
        }

        /// <summary>
        /// Overridden by AssetViewModel, which takes the first row of a successful reply as its
        /// Asset.
        /// </summary>
        public virtual void ResQueryAsset(WfDataSet dataset)
        {
        }

        public virtual void ResQueryBank(WfDataSet dataset)
        {
        }

        public virtual void ResCashInOutInsert(WfDataSet dataset)
        {
        }

        public virtual void ResQueryCashInOut(WfDataSet dataset)
        {
        }

        public virtual void ResQueryHisCashInOut(WfDataSet dataset)
        {
        }

        public virtual void ResCashInOutAction(WfDataSet dataset)
        {
        }

        public virtual void ResQueryHisTrade(WfDataSet dataset)
        {
        }

        public virtual void ResQueryHisDelivery(WfDataSet dataset)
        {
        }

        public virtual void ResQueryHisMatchinfo(WfDataSet dataset)
        {
        }

        public virtual void ResQueryHisLuckyinfo(WfDataSet dataset)
        {
        }

        public virtual void ResPasswordAction(WfDataSet dataset)
        {
        }

        public virtual void ResQueryClientInfo(WfDataSet dataset)
        {
        }

        public virtual void ResClientInfoAction(WfDataSet dataset)
        {
        }

        public virtual void ResQueryClientLevel(WfDataSet dataset)
        {
        }

        public virtual void ResQueryClientIntegral(WfDataSet dataset)
        {
        }

        public virtual void ReqQueryClientScoreUnfreeze(WfDataSet dataset)
        {
        }

        public virtual void ResSpBuyAvailable(WfDataSet dataset)
        {
        }

        public virtual void ResSpSellAvailable(WfDataSet dataset)
        {
        }

        public virtual void ResSpFundsIn(WfDataSet dataset)
        {
        }

        public virtual void ResSpFundsOut(WfDataSet dataset)
        {
        }

        public virtual void ResSpOrderInsert(WfDataSet dataset)
        {
        }

        public virtual void ResSpOrderWithdraw(WfDataSet dataset)
        {
        }

        public virtual void ResSpQueryCancelOrder(WfDataSet dataset)
        {
        }

        public virtual void ResSpQueryOrder(WfDataSet dataset)
        {
        }

        public virtual void ResSpQueryTrade(WfDataSet dataset)
        {
        }

        public virtual void ResSpQueryHisTrade(WfDataSet dataset)
        {
        }

        public virtual void ResSpQueryHisEntrust(WfDataSet dataset)
        {
        }

        public virtual void ResSpQueryHisDelivery(WfDataSet dataset)
        {
        }

        /// <summary>
        /// Overridden by AssetSpViewModel to fill the Sp asset.
        /// </summary>
        public virtual void ResSpQueryAsset(WfDataSet dataset)
        {
        }

        public virtual void ResSpQueryPosition(WfDataSet dataset)
        {
        }

        public virtual void ResSpQueryHisAssetTransfer(WfDataSet dataset)
        {
        }

        public virtual void ResSpQueryAssetTransfer(WfDataSet dataset)
        {
        }

        public virtual void ResSpOpenSearch(WfDataSet dataset)
        {
        }

        public virtual void ResSpQueryPositionSingleProduct(WfDataSet dataset)
        {
        }

        public virtual void ResSpDeliveryApply(WfDataSet dataset)
        {
        }

        public virtual void ResSpCancelDeliveryApply(WfDataSet dataset)
        {
        }

        public virtual void ResSpNewSubscribe(WfDataSet dataset)
        {
        }

        public virtual void ResSpQuerySubscribe(WfDataSet dataset)
        {
        }

        public virtual void ResSpQuerySubscribeInfo(WfDataSet dataset)
        {
        }

        public virtual void ResSpQuerySubscribeDistribution(WfDataSet dataset)
        {
        }

        public virtual void ResSpQuerySubscribeSuccess(WfDataSet dataset)
        {
        }

        public virtual void ResClientLogin(WfDataSet dataset)
        {
        }

        public virtual void ResModifyClientInfo(WfDataSet dataset)
        {
        }

        public virtual void ResModifyPassword(WfDataSet dataset)
        {
        }

        public virtual void ResQueryMainBank(WfDataSet dataset)
        {
        }

        public virtual void ResCashInApply(WfDataSet dataset)
        {
        }

        public virtual void ResCashOutApply(WfDataSet dataset)
        {
        }

        public virtual void ResCashInOutCancel(WfDataSet dataset)
        {
        }

        public virtual void ResQueryClientCashInOut(WfDataSet dataset)
        {
        }

        public virtual void ResQueryClientHisCashInOut(WfDataSet dataset)
        {
        }

        public virtual void ResQueryClientBroker(WfDataSet dataset)
        {
        }

        public virtual void ResQueryUserInfo(WfDataSet dataset)
        {
        }

        public virtual void ResCommonData(WfDataSet dataset)
        {
        }

        public virtual void ResLoad(WfDataSet dataset)
        {
        }

        public virtual void ResQueryShareInfo(WfDataSet dataset)
        {
        }

        public virtual void ResSuggest(WfDataSet dataset)
        {
        }

        /// <summary>
        /// The parameter is named dataSet here, so a call that passes it by name must use this
        /// spelling.
        /// </summary>
        public virtual void ResRegister(WfDataSet dataSet)
        {
        }

        public virtual void ResRegisterFastChannel(WfDataSet dataSet)
        {
        }

        public virtual void ResMsgPush(WfDataSet dataSet)
        {
        }
        /// <summary>
        /// Not virtual, unlike the handlers above, so a derived class cannot override it and can
        /// only hide it with new.
        /// </summary>
        public void ResSend2FastChannel(WfDataSet dataSet)
        {
        }
    }
}
