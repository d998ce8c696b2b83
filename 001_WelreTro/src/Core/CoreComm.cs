/*
 * Builds trading and common-service requests, sends them over two pooled network sessions, and
 * routes each reply to the receivers registered for it. Each request method fills a key/value map
 * and passes it to SendTradeRequest, SendSinglePruductTradeRequest or SendCommonRequest. Those
 * senders wrap the map in a WfMessage with a system number, and the two trade senders also add a
 * JSON token holding the caller id and the current account. InitTrade and InitCommon attach the
 * session handlers once; the received handlers turn each message unit into a WfDataSet and
 * dispatch it by function number. Trade replies go to ITradeAccept objects kept per account and
 * are dropped when their user token is not the current account, while common replies go to every
 * ICommonAccept. The single-product login reply stores the user, then waits on myLoginEvent until
 * the price-step reply has arrived before it notifies anyone.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using Com.Tornenor.Net;
using Com.Tornenor.Net.Connection;
using Com.Tornenor.Net.Message;
using Com.Tornenor.Net.Protocol.Tornenor;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Properties;
using Tornenor.Base.Util;
using WelreTro.ViewModel.Base;
using WelreTro.ViewModel.Model;

namespace WelreTro.Core
{
    /// <summary>
    /// A process-wide singleton that derives from AbstractComm. Only the trade and common Init
    /// overrides do any work; the two quote overrides are empty.
    /// </summary>
    public class CoreComm:AbstractComm
    {
        /// <summary>
        /// The one shared instance, created lazily by Instance(). Every caller reaches the same
        /// accept registries and the same login event through it.
        /// </summary>
        private static CoreComm _instance;
        /// <summary>
        /// Lock object for the second check in Instance(), so two threads that both see null at
        /// first use still construct only one CoreComm.
        /// </summary>
        private static readonly object Locked = new object();

        /// <summary>
        /// Common-service receivers keyed by the caller's id. They are not tied to an account, so
        /// they survive account switches and ResetTradeAccept, and each one receives every common
        /// reply.
        /// </summary>
        private readonly ConcurrentDictionary<string, ICommonAccept> _commonAcceptDictionary;
        /// <summary>
        /// Maps an account to its ConcurrentDictionary of screens. The outer Dictionary is guarded
        /// by a lock on itself, as it is touched both from the network thread and from callers.
        /// </summary>
        private readonly Dictionary<string, object> _userTradeAcceptDictionary;

        /// <summary>
        /// AutoResetEvent that starts unsignaled. Each Set lets exactly one WaitOne through and
        /// then resets. A Set with no thread waiting stays signaled, so the next WaitOne returns at
        /// once.
        /// </summary>
        private EventWaitHandle myLoginEvent;

        /// <summary>
        /// Read from the cached user info on every access, so the value changes as soon as the
        /// login reply has stored CLIENT_ID. Before any login it is the empty string, which
        /// GetDictionary treats as "no account" and answers with null.
        /// </summary>
        private string CurrentAccount
        {
            get
            {
                if (CoreCache.Instance().CurrentUserInfo.ContainsKey("CLIENT_ID"))
                {
                    return CoreCache.Instance().CurrentUserInfo["CLIENT_ID"];
                }
                return "";
            }
        }

        /// <summary>
        /// Private so that Instance() is the only way to get an object. The constructor only
        /// creates empty registries and the unsignaled login event; no session is touched until
        /// InitTrade or InitCommon runs.
        /// </summary>
        private CoreComm()
        {
            _commonAcceptDictionary = new ConcurrentDictionary<string, ICommonAccept>();
            _userTradeAcceptDictionary = new Dictionary<string, object>();
            myLoginEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// Double-checked creation: the outer null test avoids taking the lock on every call once
        /// the instance exists, and the inner test stops a second thread from building another
        /// instance after it waited on the lock.
        /// </summary>
        public static CoreComm Instance()
        {
            if (_instance == null)
            {
                lock (Locked)
                {
                    if (_instance == null)
                    {
                        _instance = new CoreComm();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// No quote session is wired by this class, so calling this override with or without a
        /// session has no effect.
        /// </summary>
        public override void InitQuote(ISession session = null)
        {
        }

        /// <summary>
        /// Empty in the same way as InitQuote; the session argument is ignored.
        /// </summary>
        public override void InitQuoteSp(ISession session = null)
        {
        }

        public override void InitTrade(ISession session = null)
        {
            // With no session given, the trade session is looked up at the site last stored in
            // settings; TradeCreated writes that setting whenever a connection comes up.
            if (session == null)
                session = ConnectionManager.Instance().GetSession(Define.TRADE_COMM_KEY, Settings.Default.DefaultTradeSite, true);
            if (session != null)
            {
                // Any non-null value under this key marks the session as already wired. Without
                // the flag, a second InitTrade on the same session object would attach each
                // handler again, and every reply would then be handled and dispatched twice.
                var createdFlag = session.GetAttribute(Define.MESSAGE_CENTER_EVENT_KEY);
                if (createdFlag == null)
                {
                    session.Created += TradeCreated;
                    session.Closed += TradeClosed;
                    session.ConnectTimeout += TradeConnectTimeout;
                    session.MessageReceived += TradeMessageReceived;
                    session.ExceptionCaught += TradeExceptionCaught;
                    session.SetAttribute(Define.MESSAGE_CENTER_EVENT_KEY, true);
                }

                // Connect is only started when the session is down; a successful connection then
                // raises Created, which runs TradeCreated.
                if (!session.IsConnected)
                {
                    session.Connect();
                }
            }
        }

        public override void InitCommon(ISession session = null)
        {
            // Same pattern as InitTrade but for the common session. Once it connects,
            // CommonCreated sends the load request without any further call from outside.
            if (session == null)
                session = ConnectionManager.Instance().GetSession(Define.COMMON_COMM_KEY, Settings.Default.DefaultCommonSite, true);
            if (session != null)
            {
                // The same attribute key is used as on the trade session. The flag is stored per
                // session object, so the two sessions do not block each other's wiring.
                var createdFlag = session.GetAttribute(Define.MESSAGE_CENTER_EVENT_KEY);
                if (createdFlag == null)
                {
                    session.Created += CommonCreated;
                    session.Closed += CommonClosed;
                    session.ConnectTimeout += CommonConnectTimeout;
                    session.MessageReceived += CommonMessageReceived;
                    session.ExceptionCaught += CommonExceptionCaught;
                    session.SetAttribute(Define.MESSAGE_CENTER_EVENT_KEY, true);
                }

                if (!session.IsConnected)
                {
                    session.Connect();
                }
            }
        }

        //登陆账户
        public void ReqUserLogin(string account, string password, string senderId = "")
        {
            // CLIENT_ID here is the typed account. SendTradeRequest replaces CLIENT_ID from the
            // cache for every other function, but not for USER_LOGIN, so a login under a new
            // account sends the new one. The fixed type codes are sent exactly as written.
            var map = new Dictionary<string, object>();
            map["INVEST_TYPE"] = "O";
            map["CURR_TYPE"] = "O";
            map["IDENTITY_TYPE"] = "padvce2915";
            map["CLIENT_ID"] = account;
            map["OPERATOR_TYPE"] = "W";
            map["PASSWORD"] = password;
            map["MAC_ADDR"] = "";
            // FINGER_INFO comes from FingerInfo.Value(); the same value is also sent as MAC_ADDR
            // by the single-product sender and in the load and suggestion requests.
            map["FINGER_INFO"] = FingerInfo.Value();
            SendTradeRequest(map, Define.USER_LOGIN, senderId);
        }

        //获取可买数量
        public void ReqBuyAvailable(string stockCode, double entrustPrice, string entrustProp = "0", string senderId = "")
        {
            var map = new Dictionary<string, object>();
            map["STOCK_CODE"] = stockCode;
            // The invariant culture keeps the decimal point stable. For example, 12.5 is sent as
            // "12.5" even when the user's culture would format it as "12,5".
            map["ENTRUST_PRICE"] = entrustPrice.ToString(CultureInfo.InvariantCulture);
            map["ENTRUST_PROP"] = entrustProp;
            SendTradeRequest(map, Define.BUY_AVAILABLE, senderId);
        }

        //委托单
        public void ReqOrderInsert(string stockCode, double entrustPrice, int entrustAmount, string entrustBs, string entrustProp = "0", string senderId = "")
        {
            // Price and amount are both formatted with the invariant culture; for example, 300
            // becomes "300". SendTradeRequest attaches the cached ENTRUST_TOKEN to this function
            // only, if a previous reply has stored one.
            var map = new Dictionary<string, object>();
            map["STOCK_CODE"] = stockCode;
            map["ENTRUST_PRICE"] = entrustPrice.ToString(CultureInfo.InvariantCulture);
            map["ENTRUST_AMOUNT"] = entrustAmount.ToString(CultureInfo.InvariantCulture);
            map["ENTRUST_BS"] = entrustBs;
            map["ENTRUST_PROP"] = entrustProp;
            SendTradeRequest(map, Define.ORDER_INSERT, senderId);
        }

        //撤单
        public void ReqOrderAction(string entrustNo, string senderId = "")
        {
            var map = new Dictionary<string, object>();
            // Only the entrust number is sent; SendTradeRequest adds the account and the site
            // fields.
            map["ENTRUST_NO"] = entrustNo;
            SendTradeRequest(map, Define.ORDER_ACTION, senderId);
        }

        //可撤单查询
        public void ReqQueryCancelOrder(string senderId = "")
        {
            // An empty map is enough. SendTradeRequest still adds CLIENT_ID (once logged in) and
            // SITE_INFO before the request is built.
            var map = new Dictionary<string, object>();
            SendTradeRequest(map, Define.QUERY_CANCEL_ORDER, senderId);
        }

        //当日委托查询 
        public void ReqQueryOrder(string senderId = "")
        {
            var map = new Dictionary<string, object>();
            SendTradeRequest(map, Define.QUERY_ORDER, senderId);
        }

        //当日成交查询
        public void ReqQueryTrade(string senderId = "")
        {
            var map = new Dictionary<string, object>();
            SendTradeRequest(map, Define.QUERY_TRADE, senderId);
        }

        //持仓明细查询
        public void ReqQueryPosition(string stockCode = "", string senderId = "")
        {
            var map = new Dictionary<string, object>();
            // The default empty stockCode is sent as an empty string rather than being left out.
            // QUERY_FLAG is fixed at "1" for every call.
            map["STOCK_CODE"] = stockCode;
            map["QUERY_FLAG"] = "1";
            SendTradeRequest(map, Define.QUERY_POSITION, senderId);
        }

        //资产查询
        public void ReqQueryAsset(string senderId = "")
        {
            var map = new Dictionary<string, object>();
            // Asset query with no fields of its own; the account comes from the cache in
            // SendTradeRequest.
            SendTradeRequest(map, Define.QUERY_ASSET, senderId);
        }

        //银行信息查询
        public void ReqQueryBank(string senderId = "")
        {
            var map = new Dictionary<string, object>();
            SendTradeRequest(map, Define.QUERY_BANK, senderId);
        }

        //客户资金出入
        public void ReqCashInOutInsert(string bankNo, string bankAccount, string occurBalance, string transType, string senderId = "")
        {
            var map = new Dictionary<string, object>();
            // The amount and the transfer type are passed through as strings with no formatting or
            // checks, so the caller must supply them in the server's expected form.
            map["BANK_NO"] = bankNo;
            map["BANK_ACCOUNT"] = bankAccount;
            map["OCCUR_BALANCE"] = occurBalance;
            map["TRANS_TYPE"] = transType;
            SendTradeRequest(map, Define.CASH_IN_OUT_INSERT, senderId);
        }

        //资金出入申请撤销
        public void ReqCashInOutAction(string serialNoT, string buildDate, string senderId = "")
        {
            var map = new Dictionary<string, object>();
            // Identifies the transfer to cancel by the serial number and build date from an
            // earlier cash in/out reply.
            map["SERIAL_NO_T"] = serialNoT;
            map["BUILD_DATE"] = buildDate;
            SendTradeRequest(map, Define.CASH_IN_OUT_ACTION, senderId);
        }

        //查询客户资金出入
        public void ReqQueryCashInOut(string startDate, string endDate, string senderId = "")
        {
            var map = new Dictionary<string, object>();
            // Dates are passed through unchanged as strings; their format is left entirely to the
            // caller.
            map["START_DATE"] = startDate;
            map["END_DATE"] = endDate;
            SendTradeRequest(map, Define.QUERY_CASH_IN_OUT, senderId);
        }

        //查询历史资金出入
        public void ReqQueryHisCashInOut(string startDate, string endDate, string senderId = "")
        {
            var map = new Dictionary<string, object>();
            map["START_DATE"] = startDate;
            map["END_DATE"] = endDate;
            SendTradeRequest(map, Define.QUERY_HIS_CASH_IN_OUT, senderId);
        }

        //历史成交查询
        public void ReqQueryHisTrade(string startDate, string endDate, string senderId = "")
        {
            var map = new Dictionary<string, object>();
            map["START_DATE"] = startDate;
            map["END_DATE"] = endDate;
            SendTradeRequest(map, Define.QUERY_HIS_TRADE, senderId);
        }

        //历史交割单查询
        public void ReqQueryHisDelivery(string startDate, string endDate, string senderId = "")
        {
            // The only historical query in this group that also sends CURR_TYPE, fixed at "O" as
            // in the login request.
            var map = new Dictionary<string, object>();
            map["START_DATE"] = startDate;
            map["END_DATE"] = endDate;
            map["CURR_TYPE"] = "O";
            SendTradeRequest(map, Define.QUERY_HIS_DELIVERY, senderId);
        }

        //历史配号查询
        public void ReqQueryHisMatchinfo(string startDate, string endDate, string senderId = "")
        {
            var map = new Dictionary<string, object>();
            map["START_DATE"] = startDate;
            map["END_DATE"] = endDate;
            SendTradeRequest(map, Define.QUERY_HIS_MATCHINFO, senderId);
        }

        //历史中签查询
        public void ReqQueryHisLuckyinfo(string startDate, string endDate, string senderId = "")
        {
            var map = new Dictionary<string, object>();
            map["START_DATE"] = startDate;
            map["END_DATE"] = endDate;
            SendTradeRequest(map, Define.QUERY_HIS_LUCKYINFO, senderId);
        }

        //改密
        public void ReqPasswordAction(string oldPassword, string newPassword, string senderId = "")
        {
            var map = new Dictionary<string, object>();
            // SendTradeRequest stores NEW_PASSWORD in the cached user info before sending. When
            // the reply has ReturnCode 0, DispatchTradeResponse copies it into PASSWORD. If two
            // changes overlap, the second one's new password replaces the stored one before the
            // first reply arrives.
            map["PASSWORD"] = oldPassword;
            map["NEW_PASSWORD"] = newPassword;
            SendTradeRequest(map, Define.PASSWORD_ACTION, senderId);
        }

        //客户信息查询
        public void ReqQueryClientInfo(string senderId = "")
        {
            var map = new Dictionary<string, object>();
            SendTradeRequest(map, Define.QUERY_CLIENT_INFO, senderId);
        }

        //客户信息修改
        public void ReqClientInfoAction(Dictionary<string, object> map, string senderId = "")
        {
            // A null map is replaced with an empty one. A map that is supplied is changed in
            // place: SendTradeRequest writes CLIENT_ID and SITE_INFO into it and overwrites any
            // CLIENT_ID the caller put there.
            if (map == null)
                map = new Dictionary<string, object>();
            SendTradeRequest(map, Define.CLIENT_INFO_ACTION, senderId);
        }

        //查询交易编码信息
        public void ReqQueryTradeCodeInfo(string senderId = "")
        {
            var map = new Dictionary<string, object>();
            // Sent through the single-product sender. DispatchTradeResponse catches the reply
            // before its account filter, rebuilds the price-step table and sets myLoginEvent, so
            // no ITradeAccept ever receives it.
            map["EXCHANGE_TYPE"] = "SP";
            SendSinglePruductTradeRequest(map, Define.QUERY_TRADE_CODE_INFO, senderId);
        }

        //客户登录
        public void ReqClientLogin(string account, string password, string senderId = "")
        {
            var map = new Dictionary<string, object>();
            // ACCOUNT_CONTENT is the typed account. The single-product sender skips its own
            // ACCOUNT_CONTENT fill for this function, so the value is kept. Unlike ReqUserLogin, a
            // login sent while disconnected is not queued; the call only starts Connect.
            map["PASSWORD"] = password;
            map["ACCOUNT_CONTENT"] = account;
            SendSinglePruductTradeRequest(map, Define.USER_LOGIN_SINGLE_PRODUCT, senderId);
        }

        //客户信息修改
        public void ReqModifyClientInfo(Dictionary<string, object> map, string senderId = "")
        {
            // Same null handling as ReqClientInfoAction. Here the caller's map gains
            // ACCOUNT_CONTENT, OPERATOR_TYPE and MAC_ADDR from the single-product sender.
            if (map == null)
                map = new Dictionary<string, object>();
            SendSinglePruductTradeRequest(map, Define.MODIFY_CLIENT_INFO, senderId);
        }

        //修改密码
        public void ReqModifyPassword(string oldPassword, string newPassword, string newAgainPassword, string senderId = "")
        {
            var map = new Dictionary<string, object>();
            // Unlike PASSWORD_ACTION, this function leaves the cached PASSWORD untouched on
            // success; only the receivers are told through ResModifyPassword.
            map["OLD_PASSWORD"] = oldPassword;
            map["NEW_PASSWORD"] = newPassword;
            map["NEW_AGAIN_PASSWORD"] = newAgainPassword;
            SendSinglePruductTradeRequest(map, Define.MODIFY_PASSWORD, senderId);
        }

        //查询主办银行信息
        public void ReqQueryMainBank(string senderId = "")
        {
            // Main-bank query with no fields of its own; the account is filled in by the
            // single-product sender.
            Dictionary<string, object> map = new Dictionary<string, object>();
            SendSinglePruductTradeRequest(map, Define.QUERY_MAIN_BANK, senderId);
        }

        //出入金申请:入金申请
        public void ReqCashInApply(string bankAccount, string occurBalance, string moneyType, string senderId = "")
        {
            // Nothing is sent when no CLIENT_ID is cached, so the caller gets no reply at all.
            // When it is cached, the account goes out twice: as CLIENT_ID here and as
            // ACCOUNT_CONTENT from the sender.
            if (CoreCache.Instance().CurrentUserInfo.ContainsKey("CLIENT_ID"))
            {
                var map = new Dictionary<string, object>();
                map["CLIENT_ID"] = CoreCache.Instance().CurrentUserInfo["CLIENT_ID"];
                map["BANK_ACCOUNT"] = bankAccount;
                map["MONEY_TYPE"] = moneyType;
                map["OCCUR_BALANCE"] = occurBalance;
                SendSinglePruductTradeRequest(map, Define.CASH_IN_APPLY, senderId);
            }
        }

        //出入金申请:出金申请
        public void ReqCashOutApply(string bankAccount, string occurBalance, string moneyType, string senderId = "")
        {
            // Same guard and fields as ReqCashInApply; only the function number differs.
            if (CoreCache.Instance().CurrentUserInfo.ContainsKey("CLIENT_ID"))
            {
                var map = new Dictionary<string, object>();
                map["CLIENT_ID"] = CoreCache.Instance().CurrentUserInfo["CLIENT_ID"];
                map["BANK_ACCOUNT"] = bankAccount;
                map["MONEY_TYPE"] = moneyType;
                map["OCCUR_BALANCE"] = occurBalance;
                SendSinglePruductTradeRequest(map, Define.CASH_OUT_APPLY, senderId);
            }
        }

        //出入金申请:入金撤销+出金撤销
        public void ReqCashInOutCancel(string applyId, string senderId = "")
        {
            var map = new Dictionary<string, object>();
            // A single cancel request serves both deposit and withdrawal applications; which one
            // is meant is decided by the apply id.
            map["APPLY_ID"] = applyId;
            SendSinglePruductTradeRequest(map, Define.CASH_IN_OUT_CANCLE, senderId);
        }

        //查询出入金申请
        public void ReqQueryClientCashInOut(string startDate, string endDate, string senderId = "")
        {
            // Dates pass through unchanged, as in the other date-range queries.
            var map = new Dictionary<string, object>();
            map["START_DATE"] = startDate;
            map["END_DATE"] = endDate;
            SendSinglePruductTradeRequest(map, Define.QUERY_CLIENT_CASH_IN_OUT, senderId);
        }

        //历史出入金申请
        public void ReqQueryClientHisCashInOut(string startDate, string endDate, string senderId = "")
        {
            var map = new Dictionary<string, object>();
            map["START_DATE"] = startDate;
            map["END_DATE"] = endDate;
            SendSinglePruductTradeRequest(map, Define.QUERY_CLIENT_HIS_CASH_IN_OUT, senderId);
        }

        //当前经纪人
        public void ReqQueryClientBroker(string senderId = "")
        {
            // No fields of its own; the reply reaches receivers through ResQueryClientBroker.
            var map = new Dictionary<string, object>();
            SendSinglePruductTradeRequest(map, Define.QUERY_CLIENT_BROKER, senderId);
        }

        //查询签约账户信息
        public void ReqQueryUserInfo(string senderId = "")
        {
            // No fields of its own; the reply reaches receivers through ResQueryUserInfo.
            var map = new Dictionary<string, object>();
            SendSinglePruductTradeRequest(map, Define.QUERY_USER_INFO, senderId);
        }
        //查询会员等级
        public void ReqQueryClientLevel(string senderId = "")
        {
            // Reply reaches ResQueryClientLevel, the same method that is used for
            // QUERY_CLIENT_LEVEL_TRADE replies.
            var map = new Dictionary<string, object>();
            SendSinglePruductTradeRequest(map, Define.QUERY_CLIENT_LEVEL, senderId);
        }
        //查询会员积分
        public void ReqQueryClientIntegral(string senderId = "")
        {
            // Reply reaches ResQueryClientIntegral, which also handles QUERY_CLIENT_INTEGRAL_TRADE
            // replies.
            var map = new Dictionary<string, object>();
            SendSinglePruductTradeRequest(map, Define.QUERY_CLIENT_INTEGRAL, senderId);
        }
        //查询积分解冻记录
        public void ReqQueryClientScoreUnfreeze(string senderId = "")
        {
            // Reply is dispatched to the receivers' ReqQueryClientScoreUnfreeze method.
            var map = new Dictionary<string, object>();
            SendSinglePruductTradeRequest(map, Define.QUERY_CLIENT_SCORE_UNFREEZE, senderId);
        }

        private void SendTradeRequest(Dictionary<string, object> map, string funcNo, string senderId = "")
        {
            // Shared sender for the standard trade functions. It builds one message with one unit,
            // adds the account, site and token fields, and writes it to the trade session if that
            // session is connected.
            var message = new WfMessage();
            // System number 100 is used for both trade senders; common requests use 101.
            message.SystemNo = (short)100;
            var token = new WfToken();
            token.CtrlToken = senderId;
            // The account is captured when the request is sent. DispatchTradeResponse compares the
            // reply's UserToken with CurrentAccount when the reply arrives, so a reply to a
            // request sent before an account switch is dropped.
            token.UserToken = CurrentAccount;
            var messageUnit = new WfMessageUnit();
            messageUnit.FuncNo = funcNo;
            messageUnit.SenderId = token.ToJson();
            var trade = new TradeData();
            // For every function except the login, CLIENT_ID is forced to the cached account. A
            // caller cannot address another account through the map.
            if (funcNo != Define.USER_LOGIN && CoreCache.Instance().CurrentUserInfo.ContainsKey("CLIENT_ID"))
            {
                map["CLIENT_ID"] = CoreCache.Instance().CurrentUserInfo["CLIENT_ID"];
            }
            if (funcNo == Define.PASSWORD_ACTION)
            {
                // Stores the pending new password so that the PASSWORD_ACTION reply handler can
                // promote it to PASSWORD on success.
                CoreCache.Instance().CurrentUserInfo["NEW_PASSWORD"] = map["NEW_PASSWORD"].ToString();
            }
            // SITE_INFO is set to the same fixed value on every trade request and replaces
            // anything the caller put under that key.
            map["SITE_INFO"] = "windows7";
            // The table is built before ENTRUST_TOKEN is handled, so the token travels in
            // OtherInfos and not as a table column.
            trade.BuildTable(map);
            if (funcNo == Define.ORDER_INSERT && CoreCache.Instance().CurrentUserInfo.ContainsKey("ENTRUST_TOKEN"))
            {
                trade.OtherInfos["ENTRUST_TOKEN"] = CoreCache.Instance().CurrentUserInfo["ENTRUST_TOKEN"];
            }
            messageUnit.Data = trade;
            message.MessageUnits.Add(messageUnit);
            // Looked up without a site, and with false instead of the true used by InitTrade. When
            // no session comes back, the request is dropped with no log or reply.
            var session = ConnectionManager.Instance().GetSession(Define.TRADE_COMM_KEY, "", false);
            if (session != null)
            {
                if (session.IsConnected)
                {
                    session.Write(message);
                }
                else
                {
                    // Only the login is handed to PrePutMessage while the session is down. Every
                    // other request is lost, and only a Connect is started.
                    if (funcNo == Define.USER_LOGIN)
                        session.PrePutMessage(message);
                    session.Connect();
                }
            }
        }

        private void TradeCreated(object sender, NetEventArgs e)
        {
            // Runs when the trade connection comes up. It logs the event and publishes a Connected
            // status for the trade connection to MessageCenter.
            var pSession = sender as NetClient;
            PrintConnInfo(pSession, "======连接建立======");
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ConnStatusChange, new ConnStatusField() { ConnTypeValue = ConnType.ConnTrade, ConnStatusValue = ConnStatus.Connected }));
            if (pSession != null)
            {
                // Saving the site name makes a later InitTrade without a session ask for the same
                // site.
                Settings.Default.DefaultTradeSite = pSession.SiteItem.SiteName;
            }
        }

        private void TradeClosed(object sender, NetEventArgs e)
        {
            // The order matters to listeners: CloseTradeNoPrompt is published before the
            // Disconnected status, and then the MVVM Light Messenger broadcasts a
            // NotificationMessage with the text "TradeClosed" to its subscribers.
            var pSession = sender as NetClient;
            PrintConnInfo(pSession, "======连接中断======");
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.CloseTradeNoPrompt, null));
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ConnStatusChange, new ConnStatusField() { ConnTypeValue = ConnType.ConnTrade, ConnStatusValue = ConnStatus.DisConnected }));
            Messenger.Default.Send<NotificationMessage>(new NotificationMessage("TradeClosed"));
        }

        private void TradeConnectTimeout(object sender, NetEventArgs e)
        {
            // Only logged. No status message is published, so listeners keep the last status they
            // received.
            var pSession = sender as NetClient;
            PrintConnInfo(pSession, "======连接超时======");
        }

        private void TradeExceptionCaught(object sender, NetEventArgs e)
        {
            // Logs the server and site when the sender is a NetClient, then the exception message
            // and stack trace. No status change is published.
            var pSession = sender as NetClient;
            if (pSession != null)
            {
                PrintConnInfo("服务器[" + pSession.ServerName + "-" + pSession.SiteItem + "]通讯异常");
            }

            PrintConnInfo(e.Exception.Message);
            PrintConnInfo(e.Exception.StackTrace);
        }

        private void TradeMessageReceived(object sender, NetEventArgs e)
        {
            // Anything that is not a WfMessage is ignored.
            var message = e.Message as WfMessage;
            if (message != null)
            {
                // A non-zero ErrorNo is only logged. No dataset is built, so no receiver hears
                // about that message.
                if (message.ErrorNo == 0)
                {
                    var messageUnits = message.MessageUnits;
                    if (messageUnits.Count > 0)
                    {
                        // One message can carry several replies; they are handled in order on the
                        // same thread.
                        foreach (var messageUnit in messageUnits)
                        {
                            HandleTradeMessage(messageUnit);
                        }
                    }
                    else
                    {
                        // A message with no units is only logged; nothing is dispatched.
                        PrintConnInfo("远程服务没有响应，请重试！");
                    }
                }
                else
                {
                    PrintConnInfo("错误号 : " + message.ErrorNo + "\r\n错误信息 : " + message.ErrorInfo);
                }
            }
        }

        private void HandleTradeMessage(WfMessageUnit message)
        {
            // The dataset is built outside the try, so only failures during dispatch are caught
            // here.
            var dataset = WfDataSet.GetWfDataSet(message);
            try
            {
                DispatchTradeResponse(dataset);
            }
            catch (Exception ex)
            {
                WfLogger.Error("接收数据," + WfUtil.GetExceptionMessage(ex));
            }

            // The return code is checked after dispatch, so receivers have already seen the
            // failing dataset before it is logged.
            if (dataset.ReturnCode != 0)
            {
                PrintConnInfo("功能号" + message.FuncNo + "\r\n请求出错：" + dataset.ErrorInfo);
            }
        }


        public void RegisterTradeAccept(string id, ITradeAccept accept)
        {
            // Registers under the account that is current at call time. Before login the account
            // is empty, GetDictionary returns null, and nothing is registered. TryAdd keeps the
            // first receiver for an id and silently ignores later ones.
            var dict = GetDictionary(CurrentAccount, true);
            if (dict != null)
            {
                dict.TryAdd(id, accept);
            }
        }

        // key=账户
        private ConcurrentDictionary<string, ITradeAccept> GetDictionary(string key, bool createIfNotExist = true)
        {
            // An empty key means no account is cached, so there is nothing to look up or create.
            if (string.IsNullOrEmpty(key))
                return null;
            // The outer Dictionary is locked because receivers register from callers while the
            // network thread reads it during dispatch.
            lock (_userTradeAcceptDictionary)
            {
                if (!_userTradeAcceptDictionary.ContainsKey(key))
                {
                    if (createIfNotExist)
                    {
                        _userTradeAcceptDictionary.Add(key, new ConcurrentDictionary<string, ITradeAccept>());
                    }
                    else
                    {
                        return null;
                    }
                }
                // The map stores object values, so each read casts back to the inner
                // ConcurrentDictionary that this method created.
                return (ConcurrentDictionary<string, ITradeAccept>)_userTradeAcceptDictionary[key];
            }
        }

        public void UnRegisterTradeAcceptByUser(string userToken)
        {
            // Drops all receivers of one account, for example after a logout.
            lock (_userTradeAcceptDictionary)
            {
                if (_userTradeAcceptDictionary.ContainsKey(userToken))
                {
                    var dict = (ConcurrentDictionary<string, ITradeAccept>)_userTradeAcceptDictionary[userToken];
                    // Values are copied to a list before Reset is called on each one, so a Reset
                    // that unregisters itself cannot disturb the loop. Reset runs before the
                    // entries are removed.
                    var values = dict.Values.ToList();
                    values.ForEach(accept => accept.Reset());
                    dict.Clear();
                    _userTradeAcceptDictionary.Remove(userToken);
                }
            }
        }

        public void UnRegisterTradeAccept(string id)
        {
            // Only the current account's dictionary is searched. An id registered under an earlier
            // account stays in place after a switch until UnRegisterTradeAcceptByUser or
            // ResetTradeAccept removes it.
            lock (_userTradeAcceptDictionary)
            {
                if (_userTradeAcceptDictionary.ContainsKey(CurrentAccount))
                {
                    var dict = (ConcurrentDictionary<string, ITradeAccept>)_userTradeAcceptDictionary[CurrentAccount];
                    // Unknown ids and accounts without receivers are no-ops.
                    if (dict.ContainsKey(id))
                    {
                        ITradeAccept temp;
                        dict.TryRemove(id, out temp);
                    }
                }
            }
        }

        public void ResetTradeAccept()
        {
            // Resets every receiver of every account and then drops all registrations. The next
            // RegisterTradeAccept creates a fresh inner dictionary.
            lock (_userTradeAcceptDictionary)
            {
                foreach (var dict in _userTradeAcceptDictionary.Values)
                {
                    // Each inner dictionary is copied before its Resets run, as in
                    // UnRegisterTradeAcceptByUser.
                    var values = ((ConcurrentDictionary<string, ITradeAccept>)dict).Values.ToList();
                    values.ForEach(accept => accept.Reset());
                }
                _userTradeAcceptDictionary.Clear();
            }
        }

        public void RegisterCommonAccept(string id, ICommonAccept accept)
        {
            // A duplicate id is ignored, so the first registered receiver keeps the id.
            _commonAcceptDictionary.TryAdd(id, accept);
        }

        public void UnRegisterCommonAccept(string id)
        {
            // An id that is not registered is a no-op.
            if (_commonAcceptDictionary.ContainsKey(id))
            {
                ICommonAccept accept;
                _commonAcceptDictionary.TryRemove(id, out accept);
            }
        }

        //分发交易数据给界面控件
        private void DispatchTradeResponse(WfDataSet dataset)
        {
            // The single-product login is handled apart from all other replies: it skips the
            // account filter, because before login CurrentAccount is empty or belongs to the
            // previous user.
            if (dataset.FuncNo == Define.USER_LOGIN_SINGLE_PRODUCT)
            {
                // A failed login goes to the else branch below and is broadcast unchanged.
                if (dataset.ReturnCode == 0)
                {
                    //登录成功后解锁交易
                    if (CoreCache.Instance().IsTradeLocked)
                    {
                        // MVVM Light's CheckBeginInvokeOnUI runs the action at once when already
                        // on the UI thread and otherwise queues it to the dispatcher.
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.UnLockTrade, null));
                        });
                    }
                    //添加交易客户端登录账号
                    if (dataset.Value != null)
                    {
                        // The reply is expected to carry at least one row; only a null Value is
                        // guarded against.
                        string clientId = dataset.Value[0]["CLIENT_ID"];
                        CoreCache.Instance().AddNewUser(clientId);
                        // The client id is copied into the row under "Account" before the row is
                        // cached, so the stored user info holds both keys.
                        dataset.Value[0]["Account"] = clientId;
                        CoreCache.Instance().AddUserInfo(dataset.Value[0], true);
                        // Picks up any entrust token from the login reply, so the first order can
                        // carry it.
                        CoreCache.Instance().SetEntrustToken(dataset);

                        //登录成功后更改状态栏显示
                        ViewModelLocator.StatusBarStatic.UserCurrentStatus =
                            dataset.Value[0]["SALES_NAME"] + "：在线" + @"   
客户号:" + dataset.Value[0]["CLIENT_ID"] + "        ";
                        // AddUserInfo has just run, so this request already carries the new
                        // account in its token and in ACCOUNT_CONTENT.
                        ReqQueryTradeCodeInfo();	// 登录后查询价格阶梯
                        // Blocks until the QUERY_TRADE_CODE_INFO reply calls Set on myLoginEvent,
                        // so the login reply is only forwarded to screens after the trade-code
                        // reply has arrived. Each reply is handled on its own pool thread, so the
                        // trade-code reply is not held up by this wait.
                        myLoginEvent.WaitOne();
                        // Queued to the UI only after the wait, so receivers see the login after
                        // the price-step table has been refilled or left as it was.
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            // Sent through the Messenger to recipients registered for
                            // ITradeAccept, not through the per-account registry, because the new
                            // account may not have a registry yet.
                            Messenger.Default.Send<WfDataSet, ITradeAccept>(dataset);
                            // Asks MessageCenter to add a trade container for the logged-in client
                            // id.
                            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.AddTradeContainer, dataset.Value[0]["CLIENT_ID"]));
                        });
                    }
                }
                else
                {
                    // A failed login is broadcast from the network thread without going through
                    // the UI dispatcher. No user is stored and the price-step query is not sent.
                    Messenger.Default.Send<WfDataSet, ITradeAccept>(dataset);
                }
                // Login replies return here, so the entrust-token update and the switch below do
                // not run for them.
                return;
            }
            if (dataset.FuncNo == Define.QUERY_TRADE_CODE_INFO)  // 查询所有产品的价格阶梯
            {
                // Releases the wait in the login branch whatever the return code. Set runs before
                // the table is rebuilt, so the released thread can overlap with the refill below.
                myLoginEvent.Set();
                // The table is rebuilt only on success; a failed reply leaves the previous table
                // in place.
                if (dataset.ReturnCode == 0)
                {
                    // Cleared first, so stock codes that are missing from the new reply do not
                    // linger from an earlier login.
                    CoreCache.Instance().PriceUnitList.Clear();
                    dataset.Value.ForEach(dic =>
                    {
                        var model = new PriceUnitModel()
                        {
                            PriceStep = dic["PRICE_STEP"],
                            BuyUnit = dic["BUY_UNIT"],
                            SellUnit = dic["SELL_UNIT"]
                        };
                        // One entry per row, keyed by STOCK_CODE; for example, a reply with three
                        // rows leaves three entries.
                        CoreCache.Instance().PriceUnitList.Add(dic["STOCK_CODE"], model);
                    });
                }
                return;
            }
            // Every other trade reply refreshes the cached entrust token, including replies that
            // the account filter below then drops.
            CoreCache.Instance().SetEntrustToken(dataset);

            //检查是否当前账户数据
            if (dataset.Token.UserToken != CurrentAccount)
                return;

            //取对应的交易响应者字典
            var dict = GetDictionary(CurrentAccount, false);
            // Replies whose UserToken does not match CurrentAccount were dropped silently above. A
            // matching account with no registered receivers is logged and dropped here.
            if (dict == null)
            {
                WfLogger.Error("分发查询结果，账户:" + CurrentAccount + "还没有交易响应，功能号ID:" + dataset.FuncNo);
                return;
            }

            //分发交易响应数据给各个交易控件
            switch (dataset.FuncNo)
            {
                // Each case copies the receivers with ToList and calls one callback on each, in
                // registry order, on the network thread.
                case Define.BUY_AVAILABLE:
                    dict.Values.ToList().ForEach(accept => accept.ResBuyAvailable(dataset));
                    break;
                case Define.ORDER_INSERT:
                    dict.Values.ToList().ForEach(accept => accept.ResOrderInsert(dataset));
                    break;
                case Define.ORDER_ACTION:
                    dict.Values.ToList().ForEach(accept => accept.ResOrderAction(dataset));
                    break;
                case Define.QUERY_POSITION:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryPosition(dataset));
                    break;
                case Define.QUERY_CANCEL_ORDER:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryCancelOrder(dataset));
                    break;
                case Define.QUERY_ORDER:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryOrder(dataset));
                    break;
                case Define.QUERY_TRADE:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryTrade(dataset));
                    break;
                case Define.QUERY_ASSET:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryAsset(dataset));
                    break;
                case Define.QUERY_BANK:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryBank(dataset));
                    break;
                case Define.CASH_IN_OUT_INSERT:
                    dict.Values.ToList().ForEach(accept => accept.ResCashInOutInsert(dataset));
                    break;
                case Define.CASH_IN_OUT_ACTION:
                    dict.Values.ToList().ForEach(accept => accept.ResCashInOutAction(dataset));
                    break;
                case Define.QUERY_CASH_IN_OUT:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryCashInOut(dataset));
                    break;
                case Define.QUERY_HIS_CASH_IN_OUT:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryHisCashInOut(dataset));
                    break;
                case Define.QUERY_HIS_TRADE:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryHisTrade(dataset));
                    break;
                case Define.QUERY_HIS_DELIVERY:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryHisDelivery(dataset));
                    break;
                case Define.QUERY_HIS_MATCHINFO:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryHisMatchinfo(dataset));
                    break;
                case Define.QUERY_HIS_LUCKYINFO:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryHisLuckyinfo(dataset));
                    break;
                case Define.PASSWORD_ACTION:
                    // Promotes the password stored by SendTradeRequest only on success. The
                    // receivers are notified whatever the return code is.
                    if (dataset.ReturnCode == 0)
                    {
                        CoreCache.Instance().CurrentUserInfo["PASSWORD"] = CoreCache.Instance().CurrentUserInfo["NEW_PASSWORD"];
                    }
                    dict.Values.ToList().ForEach(accept => accept.ResPasswordAction(dataset));
                    break;
                case Define.QUERY_CLIENT_INFO:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryClientInfo(dataset));
                    break;
                case Define.CLIENT_INFO_ACTION:
                    dict.Values.ToList().ForEach(accept => accept.ResClientInfoAction(dataset));
                    break;
                // Both level functions reach ResQueryClientLevel, so a receiver can only tell them
                // apart through dataset.FuncNo; the integral pair below works the same way.
                case Define.QUERY_CLIENT_LEVEL_TRADE:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryClientLevel(dataset));
                    break;
                case Define.QUERY_CLIENT_INTEGRAL_TRADE:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryClientIntegral(dataset));
                    break;
                // Single-product replies from here on go to the ResSp callbacks, apart from the
                // login and price-step replies handled above.
                case Define.BUY_AVAILABLE_SINGLE_PRODUCT:
                    dict.Values.ToList().ForEach(accept => accept.ResSpBuyAvailable(dataset));
                    break;
                case Define.SELL_AVAILABLE_SINGLE_PRODUCT:
                    dict.Values.ToList().ForEach(accept => accept.ResSpSellAvailable(dataset));
                    break;
                case Define.FUNDS_IN:
                    dict.Values.ToList().ForEach(accept => accept.ResSpFundsIn(dataset));
                    break;
                case Define.FUNDS_IN_OUT:
                    dict.Values.ToList().ForEach(accept => accept.ResSpFundsOut(dataset));
                    break;
                case Define.QUERY_ASSET_TRANSFER:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQueryAssetTransfer(dataset));
                    break;
                case Define.QUERY_HIS_ASSET_TRANSFER:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQueryHisAssetTransfer(dataset));
                    break;
                case Define.ORDER_INSERT_SINGLE_PRODUCT:
                    dict.Values.ToList().ForEach(accept => accept.ResSpOrderInsert(dataset));
                    break;
                case Define.ORDER_WITHDRAW_SINGLE_PRODUCT:
                    dict.Values.ToList().ForEach(accept => accept.ResSpOrderWithdraw(dataset));
                    break;
                case Define.QUERY_CANCEL_ORDER_SINGLE_PRODUCT:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQueryCancelOrder(dataset));
                    break;
                case Define.QUERY_ORDER_SINGLE_PRODUCT:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQueryOrder(dataset));
                    break;
                case Define.QUERY_TRADE_SINGLE_PRODUCT:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQueryTrade(dataset));
                    break;
                case Define.QUERY_HIS_TRADE_SINGLE_PRODUCT:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQueryHisTrade(dataset));
                    break;
                case Define.QUERY_HIS_ENTRUST_SINGLE_PRODUCT:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQueryHisEntrust(dataset));
                    break;
                case Define.QUERY_HIS_DELIVERY_SINGLE_PRODUCT:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQueryHisDelivery(dataset));
                    break;
                case Define.QUERY_ASSET_SINGLE_PRODUCT:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQueryAsset(dataset));
                    break;
                case Define.QUERY_POSITION_SINGLE_PRODUCT:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQueryPosition(dataset));
                    break;
                case Define.OPEN_SEARCH_SINGLE_PRODUCT:
                    // A failed open-search reply returns with nothing stored and no receiver
                    // notified.
                    if (dataset.ReturnCode != 0)
                        return;
                    if (dataset.Value != null && dataset.Value.Count > 0)
                    {
                        string openFlag = dataset.Value[0]["OPEN_FLAG"];
                        CoreCache.Instance().CurrentUserInfo["SP_OPEN_FLAG"] = openFlag;
                        // Only OPEN_FLAG "0" counts as open: the flag is stored and the receivers
                        // are notified.
                        if (openFlag == "0")
                        {
                            dict.Values.ToList().ForEach(accept => accept.ResSpOpenSearch(dataset));
                            return;
                        }
                    }
                    // Any other flag, an empty reply or a missing row ends here. For example, "2"
                    // is first stored and then replaced by "1". Receivers are not told; instead
                    // NoPermissionForSp is sent.
                    CoreCache.Instance().CurrentUserInfo["SP_OPEN_FLAG"] = "1";
                    // Sent from the network thread, not through the UI dispatcher.
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.NoPermissionForSp, null));
                    break;
                case Define.QUERY_POSITION_SINGLE_PRODUCT_WITH_POSITION_STR:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQueryPositionSingleProduct(dataset));
                    break;
                case Define.SUBSCRIBE_DELIVERY_APPLY:
                    dict.Values.ToList().ForEach(accept => accept.ResSpDeliveryApply(dataset));
                    break;
                case Define.CANCEL_SUBSCRIBE_DELIVERY_APPLY:
                    dict.Values.ToList().ForEach(accept => accept.ResSpCancelDeliveryApply(dataset));
                    break;
                case Define.NEW_SUBSCRIBE:
                    dict.Values.ToList().ForEach(accept => accept.ResSpNewSubscribe(dataset));
                    break;
                case Define.QUERY_SUBSCRIBE:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQuerySubscribe(dataset));
                    break;
                case Define.QUERY_SUBSCRIBE_INFO:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQuerySubscribeInfo(dataset));
                    break;
                case Define.QUERY_SUBSCRIBE_DISTRIBUTION:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQuerySubscribeDistribution(dataset));
                    break;
                case Define.QUERY_SUBSCRIBE_SUCCESS:
                    dict.Values.ToList().ForEach(accept => accept.ResSpQuerySubscribeSuccess(dataset));
                    break;
                case Define.MODIFY_CLIENT_INFO:
                    dict.Values.ToList().ForEach(accept => accept.ResModifyClientInfo(dataset));
                    break;
                case Define.MODIFY_PASSWORD:
                    dict.Values.ToList().ForEach(accept => accept.ResModifyPassword(dataset));
                    break;
                case Define.QUERY_MAIN_BANK:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryMainBank(dataset));
                    break;
                case Define.CASH_IN_APPLY:
                    dict.Values.ToList().ForEach(accept => accept.ResCashInApply(dataset));
                    break;
                case Define.CASH_OUT_APPLY:
                    dict.Values.ToList().ForEach(accept => accept.ResCashOutApply(dataset));
                    break;
                case Define.CASH_IN_OUT_CANCLE:
                    dict.Values.ToList().ForEach(accept => accept.ResCashInOutCancel(dataset));
                    break;
                case Define.QUERY_CLIENT_CASH_IN_OUT:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryClientCashInOut(dataset));
                    break;
                case Define.QUERY_CLIENT_HIS_CASH_IN_OUT:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryClientHisCashInOut(dataset));
                    break;
                case Define.QUERY_CLIENT_BROKER:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryClientBroker(dataset));
                    break;
                case Define.QUERY_USER_INFO:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryUserInfo(dataset));
                    break;
                case Define.QUERY_CLIENT_LEVEL:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryClientLevel(dataset));
                    break;
                case Define.QUERY_CLIENT_INTEGRAL:
                    dict.Values.ToList().ForEach(accept => accept.ResQueryClientIntegral(dataset));
                    break;
                case Define.QUERY_CLIENT_SCORE_UNFREEZE:
                    // The callback for this reply is named ReqQueryClientScoreUnfreeze on
                    // ITradeAccept.
                    dict.Values.ToList().ForEach(accept => accept.ReqQueryClientScoreUnfreeze(dataset));
                    break;
                default:
                    // Function numbers with no case of their own reach the generic ResData
                    // callback.
                    dict.Values.ToList().ForEach(accept => accept.ResData(dataset));
                    break;
            }
        }


        //单产品交易

        //单产品：获取可买数量
        public void ReqSpBuyAvailable(string stockCode, double entrustPrice, string senderId = "")
        {
            // The exchange and currency types are fixed; the price is formatted with the invariant
            // culture, as in ReqBuyAvailable.
            var map = new Dictionary<string, object>()
            {
                {"EXCHANGE_TYPE","SP"},
                {"CURR_TYPE","O"},
                {"STOCK_CODE",stockCode},
                {"ENTRUST_PRICE",entrustPrice.ToString(CultureInfo.InvariantCulture)}
            };
            SendSinglePruductTradeRequest(map, Define.BUY_AVAILABLE_SINGLE_PRODUCT, senderId);
        }
        //单产品：可卖数量查询
        public void ReqSpSellAvailable(string stockCode, string senderId = "")
        {
            // Sell availability needs only the stock code; there is no price field.
            var map = new Dictionary<string, object>()
            {
                {"EXCHANGE_TYPE","SP"},
                {"CURR_TYPE","O"},
                {"STOCK_CODE",stockCode}
            };
            SendSinglePruductTradeRequest(map, Define.SELL_AVAILABLE_SINGLE_PRODUCT, senderId);
        }
        //单产品:资金账号入金
        public void ReqSpFundsIn(string money, string remark = "", string senderId = "")
        {
            // Nothing is sent when no account is cached. The amount and remark pass through
            // unchanged.
            if (CoreCache.Instance().CurrentUserInfo.ContainsKey("CLIENT_ID"))
            {
                var map = new Dictionary<string, object>()
                {
                    {"CLIENT_ID",CoreCache.Instance().CurrentUserInfo["CLIENT_ID"]},
                    {"CURR_TYPE","O"},
                    {"OCCUR_BALANCE",money},
                    {"REMARK",remark},
                    {"EXCHANGE_TYPE","SP"}
                };
                SendSinglePruductTradeRequest(map, Define.FUNDS_IN, senderId);
            }
        }

        //单产品:资金账号出金
        public void ReqSpFundsOut(string money, string remark = "", string senderId = "")
        {
            // Same fields as ReqSpFundsIn; only the function number differs.
            if (CoreCache.Instance().CurrentUserInfo.ContainsKey("CLIENT_ID"))
            {
                var map = new Dictionary<string, object>()
                {
                    {"CLIENT_ID",CoreCache.Instance().CurrentUserInfo["CLIENT_ID"]},
                    {"CURR_TYPE","O"},
                    {"OCCUR_BALANCE",money},
                    {"REMARK",remark},
                    {"EXCHANGE_TYPE","SP"}
                };
                SendSinglePruductTradeRequest(map, Define.FUNDS_IN_OUT, senderId);
            }
        }

        //单产品:委托单
        public void ReqSpOrderInsert(string stockCode, double entrustPrice, int entrustAmount, string entrustBs, string entrustProp = "0", string senderId = "")
        {
            // Guarded like the funds requests. The sender adds the cached ENTRUST_TOKEN for this
            // function.
            if (CoreCache.Instance().CurrentUserInfo.ContainsKey("CLIENT_ID"))
            {
                var map = new Dictionary<string, object>()
                {
                    {"CLIENT_ID",CoreCache.Instance().CurrentUserInfo["CLIENT_ID"]},
                    {"EXCHANGE_TYPE","SP"},
                    {"STOCK_CODE",stockCode},
                    {"ENTRUST_PRICE",entrustPrice.ToString(CultureInfo.InvariantCulture)},
                    {"ENTRUST_AMOUNT",entrustAmount.ToString(CultureInfo.InvariantCulture)},
                    {"ENTRUST_BS",entrustBs},
                    {"ENTRUST_PROP",entrustProp}
                };
                SendSinglePruductTradeRequest(map, Define.ORDER_INSERT_SINGLE_PRODUCT, senderId);
            }
        }

        //单产品:委托撤单
        public void ReqSpOrderWithdraw(string withdrawEntrustNo, string senderId = "")
        {
            // The withdraw field takes the entrust number from an earlier order reply.
            if (CoreCache.Instance().CurrentUserInfo.ContainsKey("CLIENT_ID"))
            {
                var map = new Dictionary<string, object>()
                {
                    {"CLIENT_ID",CoreCache.Instance().CurrentUserInfo["CLIENT_ID"]},
                    {"EXCHANGE_TYPE","SP"},
                    {"WITHDRAW_ENTRUST_NO",withdrawEntrustNo}
                };
                SendSinglePruductTradeRequest(map, Define.ORDER_WITHDRAW_SINGLE_PRODUCT, senderId);
            }
        }

        //单产品:可撤单查询
        public void ReqSpQueryCancelOrder(string senderId = "")
        {
            // Empty map; the account and the device fields are added by the sender.
            var map = new Dictionary<string, object>();
            SendSinglePruductTradeRequest(map, Define.QUERY_CANCEL_ORDER_SINGLE_PRODUCT, senderId);
        }

        //单产品:当日委托查询 
        public void ReqSpQueryOrder(string senderId = "")
        {
            var map = new Dictionary<string, object>();
            SendSinglePruductTradeRequest(map, Define.QUERY_ORDER_SINGLE_PRODUCT, senderId);
        }

        //单产品:当日成交查询
        public void ReqSpQueryTrade(string senderId = "")
        {
            var map = new Dictionary<string, object>();
            SendSinglePruductTradeRequest(map, Define.QUERY_TRADE_SINGLE_PRODUCT, senderId);
        }

        //单产品:历史成交查询
        public void ReqSpQueryHisTrade(string startDate, string endDate, string senderId = "")
        {
            // Dates are sent as given.
            var map = new Dictionary<string, object>()
            {
                {"START_DATE",startDate},
                {"END_DATE",endDate}
            };
            SendSinglePruductTradeRequest(map, Define.QUERY_HIS_TRADE_SINGLE_PRODUCT, senderId);
        }

        //单产品:历史委托查询
        public void ReqSpQueryHisEntrust(string startDate, string endDate, string senderId = "")
        {
            var map = new Dictionary<string, object>()
            {
                {"START_DATE",startDate},
                {"END_DATE",endDate}
            };
            SendSinglePruductTradeRequest(map, Define.QUERY_HIS_ENTRUST_SINGLE_PRODUCT, senderId);
        }

        //*********************交割单********************

        //单产品: 当日交割单
        public void ReqSpQueryAssetTransfer(string senderId = "")
        {
            // Today's transfers need no fields of their own.
            var map = new Dictionary<string, object>();
            SendSinglePruductTradeRequest(map, Define.QUERY_ASSET_TRANSFER, senderId);
        }

        //单产品:历史交割单查询
        public void ReqSpQueryHisAssetTransfer(string startDate, string endDate, string senderId = "")
        {
            var map = new Dictionary<string, object>()
            {
                {"START_DATE",startDate},
                {"END_DATE",endDate}
            };
            SendSinglePruductTradeRequest(map, Define.QUERY_HIS_ASSET_TRANSFER, senderId);
        }

        //单产品:历史成交交割单
        public void ReqSpQueryHisDelivery(string startDate, string endDate, string senderId = "")
        {
            var map = new Dictionary<string, object>()
            {
                {"START_DATE",startDate},
                {"END_DATE",endDate}
            };
            SendSinglePruductTradeRequest(map, Define.QUERY_HIS_DELIVERY_SINGLE_PRODUCT, senderId);
        }

        //*********************持仓*******************

        //持仓:单产品资产信息查询
        public void ReqSpQueryAsset(string senderId = "")
        {
            var map = new Dictionary<string, object>();
            SendSinglePruductTradeRequest(map, Define.QUERY_ASSET_SINGLE_PRODUCT, senderId);
        }

        //持仓:单产品持仓预览列表
        public void ReqSpQueryPosition(string stockCode = "", string senderId = "")
        {
            // An empty stockCode is sent as an empty value rather than being left out.
            var map = new Dictionary<string, object>();
            map["STOCK_CODE"] = stockCode;
            SendSinglePruductTradeRequest(map, Define.QUERY_POSITION_SINGLE_PRODUCT, senderId);
        }

        //******************认购*******************

        //认购:开启认购查询
        public void ReqSpOpenSearch(string senderId = "")
        {
            // The reply is interpreted in DispatchTradeResponse, which stores SP_OPEN_FLAG before
            // deciding whether receivers hear about it.
            var map = new Dictionary<string, object>();
            SendSinglePruductTradeRequest(map, Define.OPEN_SEARCH_SINGLE_PRODUCT, senderId);
        }

        //持仓:单产品多品种持仓查询
        public void ReqSpQueryPositionSingleProduct(string positionStr, int limit, string stockCode = "", string productCode = "", string productName = "", string senderId = "")
        {
            var map = new Dictionary<string, object>();
            // A null positionStr is left out, but an empty string is sent. The three filters are
            // left out when null or empty. For example, ("", 20) sends POSITION_STR "", QUERY_NUM
            // "20" and EXCHANGE_TYPE SP.
            if (positionStr != null) map.Add("POSITION_STR", positionStr);
            if (!string.IsNullOrEmpty(stockCode)) map.Add("STOCK_CODE", stockCode);
            if (!string.IsNullOrEmpty(productCode)) map.Add("PRODUCT_CODE", productCode);
            if (!string.IsNullOrEmpty(productName)) map.Add("PRODUCT_NAME", productName);
            map.Add("QUERY_NUM", limit.ToString(CultureInfo.InvariantCulture));
            map.Add("EXCHANGE_TYPE", "SP");
            SendSinglePruductTradeRequest(map, Define.QUERY_POSITION_SINGLE_PRODUCT_WITH_POSITION_STR, senderId);
        }

        //认购:交割申请
        public void ReqSpDeliveryApply(string stockCode = "", string productCode = "", string address = "", string postCode = "", string contact = "", string telephone = "", string senderId = "")
        {
            // Every field is sent, even when it keeps its empty default.
            var map = new Dictionary<string, object>()
             {
                 {"EXCHANGE_TYPE","SP"},
                 {"STOCK_CODE",stockCode},
                 {"PRODUCT_CODE",productCode},
                 {"ADDRESS",address},
                 {"POST_CODE",postCode},
                 {"CONTACT",contact},
                 {"TELEPHONE",telephone}
            };
            SendSinglePruductTradeRequest(map, Define.SUBSCRIBE_DELIVERY_APPLY, senderId);
        }

        //认购:交割申请取消
        public void ReqSpCancelDeliveryApply(string stockCode = "", string productCode = "", string senderId = "")
        {
            // Identifies the delivery to cancel by stock and product code.
            var map = new Dictionary<string, object>()
             {
                 {"EXCHANGE_TYPE","SP"},
                 {"STOCK_CODE",stockCode},
                 {"PRODUCT_CODE",productCode}
            };
            SendSinglePruductTradeRequest(map, Define.CANCEL_SUBSCRIBE_DELIVERY_APPLY, senderId);
        }

        //认购:新股认购
        public void ReqSpNewSubscribe(string stockCode = "", string stockPrice = "", string applyAmount = "", string senderId = "")
        {
            // Price and amount are strings and pass through without formatting.
            var map = new Dictionary<string, object>()
             {
                 {"EXCHANGE_TYPE","SP"},
                 {"CURR_TYPE","O"},
                 {"STOCK_CODE",stockCode},
                 {"STOCK_PRICE",stockPrice},
                 {"APPLY_AMOUNT",applyAmount}
            };
            SendSinglePruductTradeRequest(map, Define.NEW_SUBSCRIBE, senderId);
        }

        //认购:认购明细查询
        public void ReqSpQuerySubscribe(string stockCode = "", string senderId = "")
        {
            // The stock code may be empty; it is sent as given.
            var map = new Dictionary<string, object>()
             {
                 {"EXCHANGE_TYPE","SP"},
                 {"STOCK_CODE",stockCode}
            };
            SendSinglePruductTradeRequest(map, Define.QUERY_SUBSCRIBE, senderId);
        }

        //认购:可交割查询
        public void ReqSpQuerySubscribeInfo(string stockCode = "", string senderId = "")
        {
            // Same fields as the two queries that follow; only the function number differs.
            var map = new Dictionary<string, object>()
             {
                 {"EXCHANGE_TYPE","SP"},
                 {"CURR_TYPE","O"},
                 {"STOCK_CODE",stockCode}
            };
            SendSinglePruductTradeRequest(map, Define.QUERY_SUBSCRIBE_INFO, senderId);
        }

        //认购:可交割配置查询
        public void ReqSpQuerySubscribeDistribution(string stockCode = "", string senderId = "")
        {
            var map = new Dictionary<string, object>()
             {
                 {"EXCHANGE_TYPE","SP"},
                 {"CURR_TYPE","O"},
                 {"STOCK_CODE",stockCode}
            };
            SendSinglePruductTradeRequest(map, Define.QUERY_SUBSCRIBE_DISTRIBUTION, senderId);
        }

        //认购:中签认购明细查询
        public void ReqSpQuerySubscribeSuccess(string stockCode = "", string senderId = "")
        {
            var map = new Dictionary<string, object>()
             {
                 {"EXCHANGE_TYPE","SP"},
                 {"CURR_TYPE","O"},
                 {"STOCK_CODE",stockCode}
            };
            SendSinglePruductTradeRequest(map, Define.QUERY_SUBSCRIBE_SUCCESS, senderId);
        }

        //单产品交易-通用方法
        private void SendSinglePruductTradeRequest(Dictionary<string, object> map, string funcNo, string senderId = "")
        {
            // Sender for single-product functions. It uses the same system number and trade
            // session as SendTradeRequest but different account and device fields, and it adds no
            // SITE_INFO.
            var message = new WfMessage();
            message.SystemNo = 100;
            var token = new WfToken();
            token.CtrlToken = senderId;
            token.UserToken = CurrentAccount;
            var messageUnit = new WfMessageUnit();
            messageUnit.FuncNo = funcNo;
            messageUnit.SenderId = token.ToJson();
            var trade = new TradeData();
            // The account goes into ACCOUNT_CONTENT, not CLIENT_ID. For the login, the typed
            // account set by ReqClientLogin is kept.
            if (funcNo != Define.USER_LOGIN_SINGLE_PRODUCT && CoreCache.Instance().CurrentUserInfo.ContainsKey("CLIENT_ID"))
            {
                map["ACCOUNT_CONTENT"] = CoreCache.Instance().CurrentUserInfo["CLIENT_ID"];
            }
            // Both values replace anything the caller put in the map; MAC_ADDR carries the
            // FingerInfo value.
            map["OPERATOR_TYPE"] = "O";
            map["MAC_ADDR"] = FingerInfo.Value();
            trade.BuildTable(map);
            // Mirrors the ORDER_INSERT handling: the token goes in OtherInfos, after the table has
            // been built.
            if (funcNo == Define.ORDER_INSERT_SINGLE_PRODUCT && CoreCache.Instance().CurrentUserInfo.ContainsKey("ENTRUST_TOKEN"))
            {
                trade.OtherInfos["ENTRUST_TOKEN"] = CoreCache.Instance().CurrentUserInfo["ENTRUST_TOKEN"];
            }
            messageUnit.Data = trade;
            message.MessageUnits.Add(messageUnit);
            // The same trade session is shared with SendTradeRequest; replies from both arrive in
            // TradeMessageReceived.
            var session = ConnectionManager.Instance().GetSession(Define.TRADE_COMM_KEY, "", false);
            if (session != null)
            {
                if (session.IsConnected)
                {
                    session.Write(message);
                }
                else
                {
                    // No request is queued here, not even the login; a disconnected session only
                    // gets a Connect.
                    session.Connect();
                }
            }
        }

        //通用登录请求
        public void ReqLoad()
        {
            // The load request that CommonCreated sends on every common connection.
            Dictionary<string, object> map = new Dictionary<string, object>();
            // Other app types send no COMPANY_FLAG at all.
            if (Settings.Default.AppType == Define.APP_TYPE_VIP)
            {
                map["COMPANY_FLAG"] = "韦一铭VIP流畅版";
            }
            else if (Settings.Default.AppType == Define.APP_TYPE_COMMON)
            {
                map["COMPANY_FLAG"] = "韦一铭标准版";
            }
            //获取当前应用程序中的程序集版本
            string appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            //去掉第四位
            string versionWithoutBuild = appVersion.Remove(appVersion.LastIndexOf('.'));
            //去掉第三位
            versionWithoutBuild = versionWithoutBuild.Remove(versionWithoutBuild.LastIndexOf('.'));
            map["DEVICE_TYPE"] = versionWithoutBuild;   //客户端版本
            map["FINGER_INFO"] = FingerInfo.Value();
            // An integer here, unlike the string SITE_INFO on trade requests.
            map["SITE_INFO"] = 0;
            map["DEVIDE_LOGIN_TOKEN"] = "markting 生成（与 客户端绑定）";
            map["COMPUTER_NAME"] = SystemInfomation.GetInstance().GetOSVersion() + @"\" + appVersion;
            SendCommonRequest(map, Define.R_LOAD);
        }
        //查询股份账户
        public void ReqQueryShareInfo(string symbol)
        {
            var map = new Dictionary<string, object>();
            map["EXCHANGE_CODE"] = symbol;
            SendCommonRequest(map, Define.R_QUERY_SHARE_INFO);
        }
        //意见反馈
        public void ReqSuggest(string suggest)
        {
            var map = new Dictionary<string, object>();
            // The flag is fixed and does not depend on AppType, unlike in ReqLoad.
            map["COMPANY_FLAG"] = "韦一铭VIP流畅版";
            string appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Same two-step trim as ReqLoad.
            string versionWithoutBuild = appVersion.Remove(appVersion.LastIndexOf('.'));
            versionWithoutBuild = versionWithoutBuild.Remove(versionWithoutBuild.LastIndexOf('.'));
            map["DEVICE_TYPE"] = versionWithoutBuild;
            map["COMPUTER_NAME"] = SystemInfomation.GetInstance().GetOSVersion() + @"\" + appVersion;
            // The suggestion text travels in E_MAIL, followed by the device identifier and a "&&&"
            // suffix.
            map["E_MAIL"] = suggest + "\r\n设备标识:" + FingerInfo.Value() + "&&&";
            SendCommonRequest(map, Define.R_SUGGEST);
        }

        private void SendCommonRequest(Dictionary<string, object> map, string funcNo)
        {
            // Common requests use system number 101, send the raw map without a TradeData table,
            // and carry no token, so replies are not filtered by account.
            var message = new WfMessage();
            message.SystemNo = 101;
            var messageUnit = new WfMessageUnit();
            messageUnit.FuncNo = funcNo;
            messageUnit.Data = map;
            message.MessageUnits.Add(messageUnit);
            // A missing session drops the request; a disconnected one only starts Connect.
            var session = ConnectionManager.Instance().GetSession(Define.COMMON_COMM_KEY, "", false);
            if (session != null)
            {
                if (session.IsConnected)
                {
                    session.Write(message);
                }
                else
                {
                    session.Connect();
                }
            }
        }

        private void CommonCreated(object sender, NetEventArgs e)
        {
            // Publishes a Connected status for the common connection and then sends the load
            // request on the new connection.
            var pSession = sender as NetClient;
            PrintConnInfo(pSession, "======连接建立======");
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ConnStatusChange, new ConnStatusField() { ConnTypeValue = ConnType.ConnCommon, ConnStatusValue = ConnStatus.Connected }));

            // Runs on every connect, so a reconnection sends the load request again.
            ReqLoad();

            if (pSession != null)
            {
                // Stored after the load request, so a later InitCommon without a session asks for
                // this site.
                Settings.Default.DefaultCommonSite = pSession.SiteItem.SiteName;
            }
        }

        private void CommonClosed(object sender, NetEventArgs e)
        {
            // Only the status changes. Unlike TradeClosed, no close or notification message is
            // sent.
            var pSession = sender as NetClient;
            PrintConnInfo(pSession, "======连接中断======");
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ConnStatusChange, new ConnStatusField() { ConnTypeValue = ConnType.ConnCommon, ConnStatusValue = ConnStatus.DisConnected }));
        }

        private void CommonConnectTimeout(object sender, NetEventArgs e)
        {
            // Only logged, as for the trade session.
            var pSession = sender as NetClient;
            PrintConnInfo(pSession, "======连接超时======");
        }

        private void CommonExceptionCaught(object sender, NetEventArgs e)
        {
            // Same logging as TradeExceptionCaught.
            var pSession = sender as NetClient;
            if (pSession != null)
            {
                PrintConnInfo("服务器[" + pSession.ServerName + "-" + pSession.SiteItem + "]通讯异常");
            }
            PrintConnInfo(e.Exception.Message);
            PrintConnInfo(e.Exception.StackTrace);
        }

        private void CommonMessageReceived(object sender, NetEventArgs e)
        {
            // Same checks as TradeMessageReceived: non-WfMessage input is ignored, and an ErrorNo
            // or an empty message is only logged.
            var message = e.Message as WfMessage;
            if (message != null)
            {
                if (message.ErrorNo == 0)
                {
                    var messageUnits = message.MessageUnits;
                    if (messageUnits.Count > 0)
                    {
                        foreach (var messageUnit in messageUnits)
                        {
                            HandleCommonMessage(messageUnit);
                        }
                    }
                    else
                    {
                        PrintConnInfo("远程服务没有响应，请重试！");
                    }
                }
                else
                {
                    PrintConnInfo("错误号 : " + message.ErrorNo + "\r\n错误信息 : " + message.ErrorInfo);
                }
            }
        }

        private void HandleCommonMessage(WfMessageUnit message)
        {
            // Built with GetWfInfoDataSet, and with no try/catch. An exception from a receiver
            // leaves this method and skips the return-code log.
            var dataset = WfDataSet.GetWfInfoDataSet(message);

            //分发数据给界面控件
            DispatchCommonResponse(dataset);

            if (dataset.ReturnCode != 0)
            {
                PrintConnInfo("功能号" + message.FuncNo + "\r\n请求出错：" + dataset.ErrorInfo);
            }
        }

        private void DispatchCommonResponse(WfDataSet dataset)
        {
            // Every registered common receiver gets each reply, whatever the account; unknown
            // function numbers go to ResCommonData.
            switch (dataset.FuncNo)
            {
                case Define.R_LOAD:
                    // ResLoad runs for the load request sent automatically by CommonCreated, so
                    // receivers hear about every connection.
                    _commonAcceptDictionary.Values.ToList().ForEach(accept => accept.ResLoad(dataset));
                    break;
                case Define.R_QUERY_SHARE_INFO:
                    _commonAcceptDictionary.Values.ToList().ForEach(accept => accept.ResQueryShareInfo(dataset));
                    break;
                case Define.R_SUGGEST:
                    _commonAcceptDictionary.Values.ToList().ForEach(accept => accept.ResSuggest(dataset));
                    break;
                case Define.R_REGISTER:
                    _commonAcceptDictionary.Values.ToList().ForEach(accept => accept.ResRegister(dataset));
                    break;
                case Define.R_MSG_PUSH:
                    _commonAcceptDictionary.Values.ToList().ForEach(accept => accept.ResMsgPush(dataset));
                    break;
                default:
                    _commonAcceptDictionary.Values.ToList().ForEach(accept => accept.ResCommonData(dataset));
                    break;
            }
        }
    }
}
