/*
 * Receives trade answers. Apart from Reset, every member takes one answer WfDataSet and is named
 * after the request it answers. The members cover account queries and actions, history queries
 * marked His, and a parallel set prefixed Sp.
 */
using Tornenor.Base.Common;

namespace Tornenor.Base.API
{
    /// <summary>
    /// 交易应答的接收者, 按账户注册; Reset 在账户退出时清空界面数据.
    /// </summary>
    public interface ITradeAccept
    {
        /// <summary>
        /// Unlike every other member, this takes no data set.
        /// </summary>
        void Reset();

        void ResData(WfDataSet dataset);

        void ResBuyAvailable(WfDataSet dataset);

        /// <summary>
        /// Answers to order placing and cancelling; the matching queries follow in
        /// ResQueryCancelOrder and ResQueryOrder.
        /// </summary>
        void ResOrderInsert(WfDataSet dataset);

        void ResOrderAction(WfDataSet dataset);

        void ResQueryPosition(WfDataSet dataset);

        void ResQueryCancelOrder(WfDataSet dataset);

        void ResQueryOrder(WfDataSet dataset);

        void ResQueryTrade(WfDataSet dataset);

        void ResQueryAsset(WfDataSet dataset);

        void ResQueryBank(WfDataSet dataset);

        /// <summary>
        /// Cash in/out answers come in several forms: insert, action, current and history queries
        /// here, then apply, cancel and client queries further down.
        /// </summary>
        void ResCashInOutInsert(WfDataSet dataset);

        void ResQueryCashInOut(WfDataSet dataset);

        void ResQueryHisCashInOut(WfDataSet dataset);

        void ResCashInOutAction(WfDataSet dataset);

        void ResQueryHisTrade(WfDataSet dataset);

        void ResQueryHisDelivery(WfDataSet dataset);

        void ResQueryHisMatchinfo(WfDataSet dataset);

        void ResQueryHisLuckyinfo(WfDataSet dataset);

        /// <summary>
        /// Password and client information answers; ResModifyPassword and ResModifyClientInfo near
        /// the end are separate members.
        /// </summary>
        void ResPasswordAction(WfDataSet dataset);

        void ResQueryClientInfo(WfDataSet dataset);

        void ResClientInfoAction(WfDataSet dataset);

        void ResQueryClientLevel(WfDataSet dataset);

        void ResQueryClientIntegral(WfDataSet dataset);

        void ReqQueryClientScoreUnfreeze(WfDataSet dataset);

        /// <summary>
        /// From here the Sp members repeat much of the set above, covering available amounts,
        /// orders, trades, assets, positions and histories, and add delivery and subscription
        /// members.
        /// </summary>
        void ResSpBuyAvailable(WfDataSet dataset);

        void ResSpSellAvailable(WfDataSet dataset);

        void ResSpFundsIn(WfDataSet dataset);

        void ResSpFundsOut(WfDataSet dataset);

        void ResSpOrderInsert(WfDataSet dataset);

        void ResSpOrderWithdraw(WfDataSet dataset);

        void ResSpQueryCancelOrder(WfDataSet dataset);

        void ResSpQueryOrder(WfDataSet dataset);

        void ResSpQueryTrade(WfDataSet dataset);

        void ResSpQueryHisTrade(WfDataSet dataset);

        void ResSpQueryHisEntrust(WfDataSet dataset);

        void ResSpQueryHisDelivery(WfDataSet dataset);

        void ResSpQueryAsset(WfDataSet dataset);

        void ResSpQueryPosition(WfDataSet dataset);

        void ResSpQueryHisAssetTransfer(WfDataSet dataset);

        void ResSpQueryAssetTransfer(WfDataSet dataset);

        void ResSpOpenSearch(WfDataSet dataset);

        void ResSpQueryPositionSingleProduct(WfDataSet dataset);

        void ResSpDeliveryApply(WfDataSet dataset);

        void ResSpCancelDeliveryApply(WfDataSet dataset);

        void ResSpNewSubscribe(WfDataSet dataset);

        void ResSpQuerySubscribe(WfDataSet dataset);

        void ResSpQuerySubscribeInfo(WfDataSet dataset);

        void ResSpQuerySubscribeDistribution(WfDataSet dataset);

        void ResSpQuerySubscribeSuccess(WfDataSet dataset);

        /// <summary>
        /// The members from here to the end cover client details, bank, cash in/out applications,
        /// broker and user information.
        /// </summary>
        void ResModifyClientInfo(WfDataSet dataset);

        void ResModifyPassword(WfDataSet dataset);

        void ResQueryMainBank(WfDataSet dataset);

        void ResCashInApply(WfDataSet dataset);

        void ResCashOutApply(WfDataSet dataset);

        void ResCashInOutCancel(WfDataSet dataset);

        void ResQueryClientCashInOut(WfDataSet dataset);

        void ResQueryClientHisCashInOut(WfDataSet dataset);

        void ResQueryClientBroker(WfDataSet dataset);

        void ResQueryUserInfo(WfDataSet dataset);
    }
}
