// Stand-in for the broker's trade server (system 100) and common server (system 101): it answers
// every function code the client sends with the row fields the client's handler for it reads,
// taken from the request and from what the account's own earlier requests left in the stand-in.
// A limit buy at or above the security's current price, a limit sell at or below it, and every
// market order (ENTRUST_PROP other than "0") trade whole at once at the current price; other
// orders stay entrusted until cancelled. A subscription is drawn at once: one number per issue
// lot, numbered on from 10000001 per security, and the numbers ending in 1 win.
//
// Function code -> Res* handler that reads it -> row fields read
// USER_LOGIN_SINGLE_PRODUCT         CoreComm login branch, LoginViewModel.ResClientLogin -> CLIENT_ID, SALES_NAME; otherInfos ENTRUST_TOKEN
// USER_LOGIN                        ResData (no override) -> as above
// QUERY_TRADE_CODE_INFO             CoreComm -> STOCK_CODE, PRICE_STEP (thousandths), BUY_UNIT, SELL_UNIT (each security's Step and Lot)
// QUERY_ASSET_SINGLE_PRODUCT        OrderSpBuyViewModel, SubscribeSpViewModel, AssetSpModel, AssetTransferView ->
//                                   当前余额 可用金额 股票余额 冻结金额 可取金额 市值
// QUERY_ASSET                       AssetModel, AssetTransferView -> 当前余额 可用金额 股票余额 冻结金额 解冻金额 可取金额 上次余额 可取现金 市值
// BUY_AVAILABLE(_SINGLE_PRODUCT)    OrderBuyViewModel, OrderSpBuyViewModel -> max_buy_shares_num (a market order at the current price)
// SELL_AVAILABLE_SINGLE_PRODUCT     OrderSpSellViewModel.ResSpSellAvailable -> r_stock_code, r_stkavl
// ORDER_INSERT(_SINGLE_PRODUCT)     OrderSpBuyViewModel -> desc (pdt_status absent = accepted); OrderSpSellViewModel -> entrust_no
//                                   (base_input absent = accepted); otherInfos ENTRUST_TOKEN
// ORDER_WITHDRAW_SINGLE_PRODUCT, ORDER_ACTION   OrderSpViewModel, OrderViewModel -> ReturnCode, ErrorInfo
// QUERY_ORDER(_SINGLE_PRODUCT), QUERY_CANCEL_ORDER(_SINGLE_PRODUCT), QUERY_HIS_ENTRUST_SINGLE_PRODUCT
//                                   OrderModel/OrderSpModel read scrambled keys only; rows carry the order's own fields (OrderKeys)
// QUERY_TRADE                       TradeModel -> Symbol ZQMC EntrustBs ("1" buy, "2" sell) BusinessAmount BusinessPrice BusinessBalance EntrustProp
//                                   BusinessTime BusinessNo
// QUERY_TRADE_SINGLE_PRODUCT        TradeSpModel -> Symbol SPMC EntrustBs ("1", "2") BusinessAmount BusinessPrice BusinessBalance EntrustProp BusinessTime SBUSINESSNO
// QUERY_HIS_TRADE                   QueryHisTrade -> stock_code stock_name entrust_bs ("1", "2") business_amount business_price business_balance occur_balance
//                                   business_time init_date
// QUERY_HIS_TRADE_SINGLE_PRODUCT    QuerySpHisTrade -> StockCode StockName EntrustBs ("1", "2") BusinessAmount BusinessPrice
//                                   BusinessBalance OccurBalance BusinessTime InitDate
// QUERY_HIS_DELIVERY                QueryHisDelivery -> business_name stock_code stock_name entrust_bs ("2" buy, "1" sell) business_amount business_price
//                                   business_balance occur_balance post_amount post_balance fare business_time occur_date
// QUERY_HIS_DELIVERY_SINGLE_PRODUCT QuerySpHisDelivery -> businessflag stockcode stockname entrustbs ("1", "2") businessamount businessprice businessbalance
//                                   occurbalance postamount postbalance fare2 businesstime initdate
// QUERY_HIS_MATCHINFO               QueryHisMatchinfo -> CNAME_OCCURDATE CNAME_BUSINESSNAME CNAME_POSTBALANCE (first number) CNAME_BUSINESSAMOUNT
//                                   (numbers) CNAME_MATCHTIME CNAME_FARE1
// QUERY_HIS_LUCKYINFO               QueryHisLuckyinfo -> CNAME_OCCURDATE CNAME_BUSINESSNAME CNAME_STOCKCODE CNAME_STOCKNAME CNAME_OCCURBALANCE
//                                   CNAME_POSTBALANCE CNAME_FARE CNAME_FARE1
// QUERY_POSITION(_SINGLE_PRODUCT)   PositionModel, PositionSpModel -> SecuritiesField SecurityCode SecurityName CurrentAmount EnableAmount
//                                   FrozenAmount CostPrice LastPrice MarketValue IncomeBalance
// QUERY_POSITION_SINGLE_PRODUCT_WITH_POSITION_STR   DeliveryViewModel -> stockcode productcode productname productholder recordtime position approvalstatus
// SUBSCRIBE_DELIVERY_APPLY, CANCEL_SUBSCRIBE_DELIVERY_APPLY, NEW_SUBSCRIBE   DeliveryViewModel, SubscribeSpViewModel -> ReturnCode, ErrorInfo
// QUERY_SUBSCRIBE_INFO              SubscribeSpViewModel -> NAME SGMIN SGMAX FXSL SJZQSGR ZQBZHSJ KHFXSJ KHFXSL ZQSSGSJ FXJG
// QUERY_SUBSCRIBE(_DISTRIBUTION/_SUCCESS)   QuerySubscribeSpViewModel reads hidden keys only; rows carry the subscription's own fields
//                                   (its numbers; its won amount and balance)
// QUERY_MAIN_BANK, QUERY_BANK       CashInView, CashOutView -> BankName, BankCode; ModifyInfoView -> RspMsgFieldDef BankCode BankName BulletinBoard
// CASH_IN_APPLY, CASH_OUT_APPLY, CASH_IN_OUT_INSERT   CashInView, CashOutView -> ApplyID
// CASH_IN_OUT_CANCLE, CASH_IN_OUT_ACTION   QueryCashInOut -> ReturnCode, ErrorInfo
// QUERY_CLIENT_(HIS_)CASH_IN_OUT, QUERY_(HIS_)CASH_IN_OUT   QueryCashInOut -> TradeField OPERATE_TIME TRADE_VOUCHER_NO TRANS_CASH TRANS_BALANCE
//                                   TRANS_DIRECT TRANS_STATUS TRANS_TYPE TRANS_TIME, TradeCodeTable BANK MONEY_TYPE
// QUERY_USER_INFO, QUERY_CLIENT_INFO   ModifyInfoView -> RspMsgFieldDef ClientName PhoneCode Mobile ZipCode Email Address
// MODIFY_CLIENT_INFO, CLIENT_INFO_ACTION, MODIFY_PASSWORD, PASSWORD_ACTION   ModifyInfoView, ModifyPwdView -> ReturnCode, ErrorInfo
// QUERY_CLIENT_BROKER               BrokerInfoView -> BrokerName, Phone, BranchName
// QUERY_CLIENT_LEVEL(_TRADE)        QueryScoreViewModel -> asset_level mon_avg_biz_balance all_avg_asset all_in_balance all_out_balance
// QUERY_CLIENT_INTEGRAL(_TRADE)     QueryScoreViewModel -> enable_integral frozen_integral overdue_integral
// QUERY_CLIENT_SCORE_UNFREEZE       QueryScoreUnfreezeViewModel -> F_cStatus; ScoreUnfreezeModel -> SecuritiesField SecurityCode SecurityName
//                                   AccountCode1 CustomerName IntegralTotalAmount IntegralFrozenAmount IntegralShareFrozenAmount
//                                   IntegralCancelFrozenAmount IntegralShareCancelFrozenAmount IntegralLeftValue
// OPEN_SEARCH_SINGLE_PRODUCT        CoreComm -> OPEN_FLAG
// FUNDS_IN, FUNDS_IN_OUT            AssetTransferViewModel -> ReturnCode, ErrorInfo
// QUERY_ASSET_TRANSFER, QUERY_HIS_ASSET_TRANSFER   AssetTransferViewModel -> TRANSFER_DATE TRANSFER_TIME BUSINESS_NAME OCCUR_BALANCE
//                                   BUSINESS_STATE SERIAL_NO REMARK
// R_LOAD (common)                   NoticeViewModel -> data {NoticeId, Time (ms since 1970), Text}
// R_QUERY_SHARE_INFO (common)       ShareInfo -> data [{Title, Message}]
// R_SUGGEST (common)                SuggestViewModel -> ErrorNo "0", ErrorInfo
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MainOrderCtrl;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tornenor.Base.Common;
using Tornenor.Base.Const;
using Tornenor.Base.Core;

namespace Servers
{
    /// <summary>
    /// The accounts of ServersData/accounts.json and the answers to trade and common units.
    /// Entrust direction: "B" or "1" buys, "S" or "2" sells. An open order (status "2") freezes
    /// its money or its shares; a cancelled one has status "6", a traded one "8". A cash
    /// application is pending ("I") until cancelled ("R"); a pending withdrawal freezes its money.
    /// </summary>
    public class TradeBook
    {
        private static readonly string[] OrderKeys =
        {
            "ENTRUST_NO", "STOCK_CODE", "STOCK_NAME", "ENTRUST_BS", "ENTRUST_PRICE", "ENTRUST_AMOUNT", "ENTRUST_PROP",
            "BUSINESS_AMOUNT", "BUSINESS_PRICE", "ENTRUST_STATUS", "ENTRUST_DATE", "ENTRUST_TIME", "EXCHANGE_TYPE"
        };

        private static readonly string[] CashKeys =
        {
            TradeField.OPERATE_TIME, TradeField.TRADE_VOUCHER_NO, TradeField.TRANS_CASH, TradeField.TRANS_BALANCE,
            TradeField.TRANS_DIRECT, TradeField.TRANS_STATUS, TradeCodeTable.BANK, TradeField.TRANS_TYPE,
            TradeField.TRANS_TIME, TradeCodeTable.MONEY_TYPE
        };

        private static readonly string[] TransferKeys =
        {
            "TRANSFER_DATE", "TRANSFER_TIME", "BUSINESS_NAME", "OCCUR_BALANCE", "BUSINESS_STATE", "SERIAL_NO", "REMARK"
        };

        private static readonly string[] SubscriptionKeys =
        {
            "STOCK_CODE", "STOCK_NAME", "STOCK_PRICE", "APPLY_AMOUNT", "APPLY_BALANCE", "APPLY_DATE", "APPLY_TIME"
        };

        private static readonly string[] DistributionKeys = { "STOCK_CODE", "STOCK_NAME", "APPLY_DATE", "APPLY_TIME", "START_NO", "NO_COUNT" };

        private static readonly string[] LuckyKeys = { "STOCK_CODE", "STOCK_NAME", "APPLY_DATE", "LUCKY_AMOUNT", "LUCKY_BALANCE", "POST_BALANCE" };

        private static readonly string[] IssueKeys = { "SGMIN", "SGMAX", "FXSL", "SJZQSGR", "ZQBZHSJ", "KHFXSJ", "KHFXSL", "ZQSSGSJ", "FXJG" };

        private static readonly string[] ProfileKeys =
        {
            RspMsgFieldDef.ClientName, RspMsgFieldDef.PhoneCode, RspMsgFieldDef.Mobile, RspMsgFieldDef.ZipCode,
            RspMsgFieldDef.Email, RspMsgFieldDef.Address
        };

        private readonly object _lock = new object();
        private readonly Market _market;
        private readonly JObject _data;
        private readonly Dictionary<string, Account> _accounts;

        public TradeBook(string file, Market market)
        {
            _market = market;
            _data = JObject.Parse(File.ReadAllText(file));
            _accounts = _data["Accounts"].Select(a => new Account((JObject)a)).ToDictionary(a => a.ClientId);
        }

        /// <summary>
        /// The reply unit to one request unit of system 100 or 101; loggedIn holds the accounts
        /// logged in on the connection.
        /// </summary>
        public JObject Answer(short systemNo, JObject unit, ISet<string> loggedIn)
        {
            string funcNo = (string)unit["funcNo"];
            var reply = new JObject { { "sessionId", unit["sessionId"] }, { "funcNo", funcNo }, { "senderId", unit["senderId"] } };
            int returnCode;
            string errorInfo;
            lock (_lock)
            {
                if (systemNo == 101)
                {
                    reply["data"] = Common(funcNo, ReadMap(unit["data"] as JObject), out errorInfo);
                    returnCode = errorInfo == null ? 0 : 1;
                }
                else
                {
                    var table = Trade(funcNo, ReadTable(unit["data"] as JObject), UserToken((string)unit["senderId"]), loggedIn);
                    reply["data"] = table.ToData();
                    returnCode = table.ReturnCode;
                    errorInfo = table.ErrorInfo;
                }
            }
            reply["returnCode"] = returnCode;
            reply["errorNo"] = returnCode.ToString(CultureInfo.InvariantCulture);
            reply["errorInfo"] = errorInfo ?? "";
            return reply;
        }

        private static Dictionary<string, string> ReadMap(JObject data)
        {
            return data == null ? new Dictionary<string, string>()
                : data.Properties().ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.Null ? "" : Convert.ToString(((JValue)p.Value).Value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A trade request's TradeData: table[0] keys, table[1] values.
        /// </summary>
        private static Dictionary<string, string> ReadTable(JObject data)
        {
            var map = new Dictionary<string, string>();
            var table = data == null ? null : data["table"] as JArray;
            if (table != null && table.Count > 1)
            {
                for (int i = 0; i < table[0].Count() && i < table[1].Count(); i++)
                {
                    map[(string)table[0][i]] = (string)table[1][i];
                }
            }
            return map;
        }

        private static string UserToken(string senderId)
        {
            try
            {
                return string.IsNullOrEmpty(senderId) ? null : (string)JObject.Parse(senderId)["UserToken"];
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string Get(Dictionary<string, string> req, string key)
        {
            string value;
            return req.TryGetValue(key, out value) && !string.IsNullOrEmpty(value) ? value : null;
        }

        private static bool TryAmount(Dictionary<string, string> req, string key, out decimal value)
        {
            return decimal.TryParse(Get(req, key), NumberStyles.Number, CultureInfo.InvariantCulture, out value) && value > 0;
        }

        private static string Money(decimal value)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static decimal Number(string text)
        {
            return decimal.Parse(text, NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        private static string Today
        {
            get { return DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture); }
        }

        private static string Now
        {
            get { return DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// A request date ("20240501" or "2024-05-01") as yyyyMMdd; null when absent.
        /// </summary>
        private static string DateKey(string text)
        {
            return text == null ? null : new string(text.Where(char.IsDigit).ToArray());
        }

        private static IEnumerable<Dictionary<string, string>> InRange(IEnumerable<Dictionary<string, string>> records, string dateKey, Dictionary<string, string> req)
        {
            string start = DateKey(Get(req, "START_DATE"));
            string end = DateKey(Get(req, "END_DATE"));
            return records.Where(r => (start == null || string.CompareOrdinal(r[dateKey], start) >= 0)
                && (end == null || string.CompareOrdinal(r[dateKey], end) <= 0));
        }

        private Table Trade(string funcNo, Dictionary<string, string> req, string userToken, ISet<string> loggedIn)
        {
            if (funcNo == Define.USER_LOGIN || funcNo == Define.USER_LOGIN_SINGLE_PRODUCT)
            {
                return Login(Get(req, funcNo == Define.USER_LOGIN ? "CLIENT_ID" : "ACCOUNT_CONTENT"), Get(req, "PASSWORD"), loggedIn);
            }
            string id = Get(req, "ACCOUNT_CONTENT") ?? Get(req, "CLIENT_ID") ?? userToken;
            Account a;
            if (id == null || !loggedIn.Contains(id) || !_accounts.TryGetValue(id, out a))
            {
                return Table.Refused("请先登录");
            }
            switch (funcNo)
            {
                case Define.QUERY_TRADE_CODE_INFO:
                    var codes = new Table("STOCK_CODE", "PRICE_STEP", "BUY_UNIT", "SELL_UNIT");
                    _market.Stocks.Where(s => !s.IsIndex).ToList().ForEach(s => codes.Add(s.Code, (s.Step * 1000).ToString("0"), s.Lot.ToString(), s.Lot.ToString()));
                    return codes;
                case Define.QUERY_ASSET_SINGLE_PRODUCT:
                    return SpAsset(a);
                case Define.QUERY_ASSET:
                    return ShareAsset(a);
                case Define.BUY_AVAILABLE:
                case Define.BUY_AVAILABLE_SINGLE_PRODUCT:
                    return BuyAvailable(a, req, funcNo == Define.BUY_AVAILABLE_SINGLE_PRODUCT);
                case Define.SELL_AVAILABLE_SINGLE_PRODUCT:
                    var sell = new Table("r_stock_code", "r_stkavl");
                    a.Holdings.Where(h => h["Code"] == Get(req, "STOCK_CODE")).ToList().ForEach(h => sell.Add(h["Code"], Enable(a, h).ToString("0")));
                    return sell;
                case Define.ORDER_INSERT:
                case Define.ORDER_INSERT_SINGLE_PRODUCT:
                    return OrderInsert(a, req, funcNo == Define.ORDER_INSERT_SINGLE_PRODUCT);
                case Define.ORDER_WITHDRAW_SINGLE_PRODUCT:
                case Define.ORDER_ACTION:
                    return Withdraw(a, Get(req, funcNo == Define.ORDER_ACTION ? "ENTRUST_NO" : "WITHDRAW_ENTRUST_NO"));
                case Define.QUERY_ORDER:
                case Define.QUERY_ORDER_SINGLE_PRODUCT:
                case Define.QUERY_CANCEL_ORDER:
                case Define.QUERY_CANCEL_ORDER_SINGLE_PRODUCT:
                    bool sp = funcNo.EndsWith("SINGLE_PRODUCT");
                    bool open = funcNo.StartsWith(Define.QUERY_CANCEL_ORDER);
                    return Rows(OrderKeys, a.Orders.Where(o => (o["EXCHANGE_TYPE"] == "SP") == sp && o["ENTRUST_DATE"] == Today && (!open || o["ENTRUST_STATUS"] == "2")));
                case Define.QUERY_HIS_ENTRUST_SINGLE_PRODUCT:
                    return Rows(OrderKeys, InRange(a.Orders.Where(o => o["EXCHANGE_TYPE"] == "SP"), "ENTRUST_DATE", req));
                case Define.QUERY_TRADE:
                case Define.QUERY_TRADE_SINGLE_PRODUCT:
                    bool spTrade = funcNo == Define.QUERY_TRADE_SINGLE_PRODUCT;
                    return Rows(new[] { "Symbol", spTrade ? "SPMC" : "ZQMC", "EntrustBs", "BusinessAmount", "BusinessPrice", "BusinessBalance", "EntrustProp",
                        "BusinessTime", spTrade ? "SBUSINESSNO" : "BusinessNo" }, Trades(a, spTrade).Where(t => t["ENTRUST_DATE"] == Today),
                        t => new[] { t["STOCK_CODE"], t["STOCK_NAME"], IsBuy(t) ? "1" : "2", t["BUSINESS_AMOUNT"], t["BUSINESS_PRICE"], t["BUSINESS_BALANCE"],
                            t["ENTRUST_PROP"], t["ENTRUST_TIME"], t["BUSINESS_NO"] });
                case Define.QUERY_HIS_TRADE:
                    return Rows(new[] { "stock_code", "stock_name", "entrust_bs", "business_amount", "business_price", "business_balance", "occur_balance",
                        "business_time", "init_date" }, InRange(Trades(a, false), "ENTRUST_DATE", req), t => HisTrade(t, IsBuy(t) ? "1" : "2"));
                case Define.QUERY_HIS_TRADE_SINGLE_PRODUCT:
                    return Rows(new[] { "StockCode", "StockName", "EntrustBs", "BusinessAmount", "BusinessPrice", "BusinessBalance", "OccurBalance",
                        "BusinessTime", "InitDate" }, InRange(Trades(a, true), "ENTRUST_DATE", req),
                        t => HisTrade(t, IsBuy(t) ? CoreConstant.EntrustBsBuy : CoreConstant.EntrustBsSell));
                case Define.QUERY_HIS_DELIVERY:
                    return Rows(new[] { "business_name", "stock_code", "stock_name", "entrust_bs", "business_amount", "business_price",
                        "business_balance", "occur_balance", "post_amount", "post_balance", "fare", "business_time", "occur_date" },
                        InRange(Trades(a, false), "ENTRUST_DATE", req), t => Delivery(t, IsBuy(t) ? "证券买入" : "证券卖出", IsBuy(t) ? "2" : "1"));
                case Define.QUERY_HIS_DELIVERY_SINGLE_PRODUCT:
                    return Rows(new[] { "businessflag", "stockcode", "stockname", "entrustbs", "businessamount", "businessprice",
                        "businessbalance", "occurbalance", "postamount", "postbalance", "fare2", "businesstime", "initdate" },
                        InRange(Trades(a, true), "ENTRUST_DATE", req), t => Delivery(t, IsBuy(t) ? "4001" : "4002", IsBuy(t) ? "1" : "2"));
                case Define.QUERY_HIS_MATCHINFO:
                    return Rows(new[] { "CNAME_OCCURDATE", "CNAME_BUSINESSNAME", "CNAME_POSTBALANCE", "CNAME_BUSINESSAMOUNT",
                        "CNAME_MATCHTIME", "CNAME_FARE1" }, InRange(a.Subscriptions, "APPLY_DATE", req),
                        s => new[] { s["APPLY_DATE"], s["STOCK_NAME"] + "配号", s["START_NO"], s["NO_COUNT"], s["APPLY_TIME"], "0.00" });
                case Define.QUERY_HIS_LUCKYINFO:
                    return Rows(new[] { "CNAME_OCCURDATE", "CNAME_BUSINESSNAME", "CNAME_STOCKCODE", "CNAME_STOCKNAME",
                        "CNAME_OCCURBALANCE", "CNAME_POSTBALANCE", "CNAME_FARE", "CNAME_FARE1" },
                        InRange(a.Subscriptions, "APPLY_DATE", req).Where(s => s["LUCKY_AMOUNT"] != "0"),
                        s => new[] { s["APPLY_DATE"], "中签", s["STOCK_CODE"], s["STOCK_NAME"], Money(-Number(s["LUCKY_BALANCE"])), s["POST_BALANCE"], "0.00", "0.00" });
                case Define.QUERY_POSITION:
                case Define.QUERY_POSITION_SINGLE_PRODUCT:
                    return Positions(a, Get(req, "STOCK_CODE"));
                case Define.QUERY_POSITION_SINGLE_PRODUCT_WITH_POSITION_STR:
                    return DeliveryPositions(a, req);
                case Define.SUBSCRIBE_DELIVERY_APPLY:
                    return DeliveryApply(a, req);
                case Define.CANCEL_SUBSCRIBE_DELIVERY_APPLY:
                    var apply = a.DeliveryApplies.FirstOrDefault(d => d["STOCK_CODE"] == Get(req, "STOCK_CODE") && d["PRODUCT_CODE"] == Get(req, "PRODUCT_CODE"));
                    if (apply == null)
                    {
                        return Table.Refused("没有待审批的提货申请");
                    }
                    a.DeliveryApplies.Remove(apply);
                    return new Table();
                case Define.NEW_SUBSCRIBE:
                    return NewSubscribe(a, req);
                case Define.QUERY_SUBSCRIBE:
                    return Rows(SubscriptionKeys, a.Subscriptions.Where(s => Get(req, "STOCK_CODE") == null || s["STOCK_CODE"] == Get(req, "STOCK_CODE")));
                case Define.QUERY_SUBSCRIBE_DISTRIBUTION:
                    return Rows(DistributionKeys, a.Subscriptions.Where(s => Get(req, "STOCK_CODE") == null || s["STOCK_CODE"] == Get(req, "STOCK_CODE")));
                case Define.QUERY_SUBSCRIBE_SUCCESS:
                    return Rows(LuckyKeys, a.Subscriptions.Where(s => s["LUCKY_AMOUNT"] != "0" && (Get(req, "STOCK_CODE") == null || s["STOCK_CODE"] == Get(req, "STOCK_CODE"))));
                case Define.QUERY_SUBSCRIBE_INFO:
                    var issues = new Table(new[] { "NAME" }.Concat(IssueKeys).ToArray());
                    _market.Stocks.Where(s => s.Issue != null && (Get(req, "STOCK_CODE") == null || s.Code == Get(req, "STOCK_CODE")))
                        .ToList().ForEach(s => issues.Add(new[] { s.Name }.Concat(IssueKeys.Select(k => (string)s.Issue[k])).ToArray()));
                    return issues;
                case Define.QUERY_MAIN_BANK:
                case Define.QUERY_BANK:
                    var banks = new Table(RspMsgFieldDef.BankCode, RspMsgFieldDef.BankName, RspMsgFieldDef.BulletinBoard);
                    _data["Banks"].ToList().ForEach(b => banks.Add((string)b["BankCode"], (string)b["BankName"], (string)_data["Bulletin"]));
                    return banks;
                case Define.CASH_IN_APPLY:
                case Define.CASH_OUT_APPLY:
                    return CashApply(a, funcNo == Define.CASH_IN_APPLY ? "1" : "2", Get(req, "BANK_ACCOUNT"), Get(req, "MONEY_TYPE"), req);
                case Define.CASH_IN_OUT_INSERT:
                    return CashApply(a, Get(req, "TRANS_TYPE"), Get(req, "BANK_NO") ?? Get(req, "BANK_ACCOUNT"), null, req);
                case Define.CASH_IN_OUT_CANCLE:
                case Define.CASH_IN_OUT_ACTION:
                    var cash = a.CashApplies.FirstOrDefault(c => c[TradeField.TRADE_VOUCHER_NO] == Get(req, funcNo == Define.CASH_IN_OUT_ACTION ? "SERIAL_NO_T" : "APPLY_ID"));
                    if (cash == null || cash[TradeField.TRANS_STATUS] != "I")
                    {
                        return Table.Refused("申请不存在或已处理");
                    }
                    cash[TradeField.TRANS_STATUS] = "R";
                    return Rows(CashKeys, new[] { cash });
                case Define.QUERY_CLIENT_CASH_IN_OUT:
                case Define.QUERY_CASH_IN_OUT:
                    return Rows(CashKeys, InRange(a.CashApplies, TradeField.OPERATE_TIME, req));
                case Define.QUERY_CLIENT_HIS_CASH_IN_OUT:
                case Define.QUERY_HIS_CASH_IN_OUT:
                    return Rows(CashKeys, InRange(a.CashApplies, TradeField.OPERATE_TIME, req).Where(c => c[TradeField.TRANS_STATUS] != "I"));
                case Define.FUNDS_IN:
                case Define.FUNDS_IN_OUT:
                    return Transfer(a, req, funcNo == Define.FUNDS_IN);
                case Define.QUERY_ASSET_TRANSFER:
                    return Rows(TransferKeys, a.Transfers.Where(t => t["TRANSFER_DATE"] == Today));
                case Define.QUERY_HIS_ASSET_TRANSFER:
                    return Rows(TransferKeys, InRange(a.Transfers, "TRANSFER_DATE", req));
                case Define.QUERY_USER_INFO:
                case Define.QUERY_CLIENT_INFO:
                    return new Table(ProfileKeys).Add(a.Info);
                case Define.MODIFY_CLIENT_INFO:
                case Define.CLIENT_INFO_ACTION:
                    foreach (var key in ProfileKeys.Skip(1).Where(req.ContainsKey))
                    {
                        a.Info[key] = req[key];
                    }
                    return new Table(ProfileKeys).Add(a.Info);
                case Define.MODIFY_PASSWORD:
                case Define.PASSWORD_ACTION:
                    bool modify = funcNo == Define.MODIFY_PASSWORD;
                    string password = Get(req, "NEW_PASSWORD");
                    if (Get(req, modify ? "OLD_PASSWORD" : "PASSWORD") != a.Info["Password"])
                    {
                        return Table.Refused("原密码错误");
                    }
                    if (password == null || (modify && password != Get(req, "NEW_AGAIN_PASSWORD")))
                    {
                        return Table.Refused("新密码为空或两次输入不一致");
                    }
                    a.Info["Password"] = password;
                    return new Table();
                case Define.QUERY_CLIENT_BROKER:
                    return new Table("BrokerName", "Phone", "BranchName").Add(a.Info["BrokerName"], a.Info["BrokerPhone"], a.Info["BranchName"]);
                case Define.QUERY_CLIENT_LEVEL:
                case Define.QUERY_CLIENT_LEVEL_TRADE:
                    return Level(a);
                case Define.QUERY_CLIENT_INTEGRAL:
                case Define.QUERY_CLIENT_INTEGRAL_TRADE:
                    return new Table("enable_integral", "frozen_integral", "overdue_integral").Add(a.Info["EnableIntegral"], a.Info["FrozenIntegral"], a.Info["OverdueIntegral"]);
                case Define.QUERY_CLIENT_SCORE_UNFREEZE:
                    return ScoreUnfreeze(a);
                case Define.OPEN_SEARCH_SINGLE_PRODUCT:
                    return new Table("OPEN_FLAG").Add("0");
                default:
                    return Table.Refused("不支持的功能号 " + funcNo);
            }
        }

        private static Table Rows(string[] keys, IEnumerable<Dictionary<string, string>> records)
        {
            var table = new Table(keys);
            foreach (var record in records)
            {
                table.Add(record);
            }
            return table;
        }

        private static Table Rows(string[] keys, IEnumerable<Dictionary<string, string>> records, Func<Dictionary<string, string>, string[]> values)
        {
            var table = new Table(keys);
            foreach (var record in records)
            {
                table.Add(values(record));
            }
            return table;
        }

        /// <summary>
        /// The traded orders of the single-product (sp) or share account.
        /// </summary>
        private static IEnumerable<Dictionary<string, string>> Trades(Account a, bool sp)
        {
            return a.Orders.Where(o => o["ENTRUST_STATUS"] == "8" && (o["EXCHANGE_TYPE"] == "SP") == sp);
        }

        private static string[] HisTrade(Dictionary<string, string> t, string bs)
        {
            return new[] { t["STOCK_CODE"], t["STOCK_NAME"], bs, t["BUSINESS_AMOUNT"], t["BUSINESS_PRICE"], t["BUSINESS_BALANCE"],
                t["OCCUR_BALANCE"], t["ENTRUST_TIME"], t["ENTRUST_DATE"] };
        }

        private static string[] Delivery(Dictionary<string, string> t, string business, string bs)
        {
            return new[] { business, t["STOCK_CODE"], t["STOCK_NAME"], bs, t["BUSINESS_AMOUNT"], t["BUSINESS_PRICE"], t["BUSINESS_BALANCE"],
                t["OCCUR_BALANCE"], t["POST_AMOUNT"], t["POST_BALANCE"], "0.00", t["ENTRUST_TIME"], t["ENTRUST_DATE"] };
        }

        private Table Login(string id, string password, ISet<string> loggedIn)
        {
            Account a;
            if (id == null || !_accounts.TryGetValue(id, out a) || a.Info["Password"] != password)
            {
                return Table.Refused("账号或密码错误");
            }
            loggedIn.Add(id);
            var table = new Table("CLIENT_ID", "SALES_NAME").Add(a.ClientId, a.Info["SalesName"]);
            table.OtherInfos["ENTRUST_TOKEN"] = a.ClientId + "-" + ++a.Serial;
            return table;
        }

        private decimal LastPrice(string code)
        {
            var stock = _market.Find(code);
            if (stock == null)
            {
                return 0;
            }
            int day, minute;
            Market.Now(out day, out minute);
            return (decimal)stock.At(day, minute);
        }

        private static bool IsBuy(Dictionary<string, string> order)
        {
            return order["ENTRUST_BS"] == "B" || order["ENTRUST_BS"] == "1";
        }

        /// <summary>
        /// Money held back on the single-product (sp) or share account: open buys, and on the
        /// single-product account pending withdrawals.
        /// </summary>
        private static decimal Frozen(Account a, bool sp)
        {
            decimal frozen = a.Orders.Where(o => o["ENTRUST_STATUS"] == "2" && IsBuy(o) && (o["EXCHANGE_TYPE"] == "SP") == sp)
                .Sum(o => Number(o["ENTRUST_PRICE"]) * Number(o["ENTRUST_AMOUNT"]));
            if (sp)
            {
                frozen += a.CashApplies.Where(c => c[TradeField.TRANS_TYPE] == "2" && c[TradeField.TRANS_STATUS] == "I").Sum(c => Number(c[TradeField.TRANS_CASH]));
            }
            return frozen;
        }

        private static decimal Available(Account a, bool sp)
        {
            return (sp ? a.SpCash : a.ShareCash) - Frozen(a, sp);
        }

        /// <summary>
        /// Shares of a holding not held back by open sells.
        /// </summary>
        private static decimal Enable(Account a, Dictionary<string, string> holding)
        {
            return Number(holding["Amount"]) - a.Orders.Where(o => o["ENTRUST_STATUS"] == "2" && !IsBuy(o) && o["STOCK_CODE"] == holding["Code"])
                .Sum(o => Number(o["ENTRUST_AMOUNT"]));
        }

        private decimal MarketValue(Account a)
        {
            return a.Holdings.Sum(h => Number(h["Amount"]) * LastPrice(h["Code"]));
        }

        private Table SpAsset(Account a)
        {
            string available = Money(Available(a, true));
            return new Table("当前余额", "可用金额", "股票余额", "冻结金额", "可取金额", "市值")
                .Add(Money(a.SpCash), available, Money(MarketValue(a)), Money(Frozen(a, true)), available, Money(MarketValue(a)));
        }

        private Table ShareAsset(Account a)
        {
            string available = Money(Available(a, false));
            return new Table("当前余额", "可用金额", "股票余额", "冻结金额", "解冻金额", "可取金额", "上次余额", "可取现金", "市值")
                .Add(Money(a.ShareCash), available, Money(MarketValue(a)), Money(Frozen(a, false)), "0.00", available,
                    Money(Number(a.Info["ShareCash"])), available, Money(MarketValue(a)));
        }

        private Table BuyAvailable(Account a, Dictionary<string, string> req, bool sp)
        {
            var stock = _market.Find(Get(req, "STOCK_CODE") ?? "");
            decimal price = LastPrice(Get(req, "STOCK_CODE") ?? "");
            if (stock == null || stock.IsIndex || ((Get(req, "ENTRUST_PROP") ?? "0") == "0" && !TryAmount(req, "ENTRUST_PRICE", out price)))
            {
                return Table.Refused("证券代码或价格不正确");
            }
            decimal lots = Math.Floor(Math.Max(0, Available(a, sp)) / price / stock.Lot);
            return new Table("max_buy_shares_num").Add((lots * stock.Lot).ToString("0"));
        }

        private Table OrderInsert(Account a, Dictionary<string, string> req, bool sp)
        {
            var stock = _market.Find(Get(req, "STOCK_CODE") ?? "");
            if (stock == null || stock.IsIndex)
            {
                return Table.Refused("证券代码不存在");
            }
            string prop = Get(req, "ENTRUST_PROP") ?? "0";
            decimal current = LastPrice(stock.Code);
            decimal price = current, amount;
            if ((prop == "0" && !TryAmount(req, "ENTRUST_PRICE", out price)) || !TryAmount(req, "ENTRUST_AMOUNT", out amount) || amount % 1 != 0)
            {
                return Table.Refused("委托价格或数量不正确");
            }
            string bs = Get(req, "ENTRUST_BS");
            var order = new Dictionary<string, string>
            {
                { "ENTRUST_NO", (++a.Serial).ToString(CultureInfo.InvariantCulture) },
                { "STOCK_CODE", stock.Code },
                { "STOCK_NAME", stock.Name },
                { "ENTRUST_BS", bs ?? "" },
                { "ENTRUST_PRICE", Money(price) },
                { "ENTRUST_AMOUNT", amount.ToString("0") },
                { "ENTRUST_PROP", prop },
                { "BUSINESS_AMOUNT", "0" },
                { "BUSINESS_PRICE", "0.00" },
                { "ENTRUST_STATUS", "2" },
                { "ENTRUST_DATE", Today },
                { "ENTRUST_TIME", Now },
                { "EXCHANGE_TYPE", sp ? "SP" : "" }
            };
            if (IsBuy(order))
            {
                if (price * amount > Available(a, sp))
                {
                    return Table.Refused("可用资金不足");
                }
            }
            else if (bs != "S" && bs != "2")
            {
                return Table.Refused("买卖方向不正确");
            }
            else
            {
                var holding = a.Holdings.FirstOrDefault(h => h["Code"] == stock.Code);
                if (holding == null || amount > Enable(a, holding))
                {
                    return Table.Refused("可卖数量不足");
                }
            }
            a.Orders.Add(order);
            if (prop != "0" || (IsBuy(order) ? price >= current : price <= current))
            {
                Fill(a, order, current, sp);
            }
            var table = new Table("entrust_no", "desc").Add(order["ENTRUST_NO"], "委托编号 " + order["ENTRUST_NO"]);
            table.OtherInfos["ENTRUST_TOKEN"] = a.ClientId + "-" + ++a.Serial;
            return table;
        }

        /// <summary>
        /// Trades the whole order at price: moves the cash and the holding and records the trade
        /// on the order.
        /// </summary>
        private static void Fill(Account a, Dictionary<string, string> order, decimal price, bool sp)
        {
            decimal amount = Number(order["ENTRUST_AMOUNT"]);
            decimal occur = IsBuy(order) ? -price * amount : price * amount;
            decimal post = Hold(a, order["STOCK_CODE"], IsBuy(order) ? amount : -amount, price);
            if (sp)
            {
                a.SpCash += occur;
            }
            else
            {
                a.ShareCash += occur;
            }
            order["ENTRUST_STATUS"] = "8";
            order["BUSINESS_AMOUNT"] = amount.ToString("0");
            order["BUSINESS_PRICE"] = Money(price);
            order["BUSINESS_BALANCE"] = Money(price * amount);
            order["BUSINESS_NO"] = (++a.Serial).ToString(CultureInfo.InvariantCulture);
            order["OCCUR_BALANCE"] = Money(occur);
            order["POST_AMOUNT"] = post.ToString("0");
            order["POST_BALANCE"] = Money(sp ? a.SpCash : a.ShareCash);
        }

        /// <summary>
        /// Adds amount shares bought at price to the holding of code (or takes them off when
        /// negative; an emptied holding goes); returns the shares held after.
        /// </summary>
        private static decimal Hold(Account a, string code, decimal amount, decimal price)
        {
            var holding = a.Holdings.FirstOrDefault(h => h["Code"] == code);
            if (holding == null)
            {
                holding = new Dictionary<string, string> { { "Code", code }, { "Amount", "0" }, { "Cost", "0" }, { "RecordTime", Today } };
                a.Holdings.Add(holding);
            }
            decimal held = Number(holding["Amount"]);
            decimal post = held + amount;
            if (amount > 0)
            {
                holding["Cost"] = Money((held * Number(holding["Cost"]) + amount * price) / post);
            }
            holding["Amount"] = post.ToString("0");
            if (post == 0)
            {
                a.Holdings.Remove(holding);
            }
            return post;
        }

        private static Table Withdraw(Account a, string entrustNo)
        {
            var order = a.Orders.FirstOrDefault(o => o["ENTRUST_NO"] == entrustNo);
            if (order == null || order["ENTRUST_STATUS"] != "2")
            {
                return Table.Refused("委托不存在或不可撤");
            }
            order["ENTRUST_STATUS"] = "6";
            return Rows(OrderKeys, new[] { order });
        }

        private Table Positions(Account a, string code)
        {
            var table = new Table(SecuritiesField.SecurityCode, SecuritiesField.SecurityName, SecuritiesField.CurrentAmount,
                SecuritiesField.EnableAmount, SecuritiesField.FrozenAmount, SecuritiesField.CostPrice, SecuritiesField.LastPrice,
                SecuritiesField.MarketValue, SecuritiesField.IncomeBalance);
            foreach (var h in a.Holdings.Where(h => code == null || h["Code"] == code))
            {
                decimal amount = Number(h["Amount"]);
                decimal enable = Enable(a, h);
                decimal cost = Number(h["Cost"]);
                decimal last = LastPrice(h["Code"]);
                table.Add(h["Code"], _market.Find(h["Code"]).Name, amount.ToString("0"), enable.ToString("0"), (amount - enable).ToString("0"),
                    Money(cost), Money(last), Money(amount * last), Money((last - cost) * amount));
            }
            return table;
        }

        /// <summary>
        /// Holdings one page at a time: the page starts after the row whose position is
        /// POSITION_STR (from the first row when none is) and holds QUERY_NUM rows.
        /// </summary>
        private Table DeliveryPositions(Account a, Dictionary<string, string> req)
        {
            var rows = a.Holdings.Select((h, i) => new Dictionary<string, string>
            {
                { "stockcode", h["Code"] },
                { "productcode", _market.Find(h["Code"]).Product },
                { "productname", _market.Find(h["Code"]).Name },
                { "productholder", a.Info["ClientName"] },
                { "recordtime", h["RecordTime"] },
                { "position", (i + 1).ToString(CultureInfo.InvariantCulture) },
                { "approvalstatus", a.DeliveryApplies.Any(d => d["STOCK_CODE"] == h["Code"]) ? "D" : "" }
            }).Where(r => (Get(req, "STOCK_CODE") == null || r["stockcode"] == Get(req, "STOCK_CODE"))
                && (Get(req, "PRODUCT_CODE") == null || r["productcode"] == Get(req, "PRODUCT_CODE"))
                && (Get(req, "PRODUCT_NAME") == null || r["productname"].Contains(Get(req, "PRODUCT_NAME")))).ToList();
            int start = rows.FindIndex(r => r["position"] == Get(req, "POSITION_STR")) + 1;
            int limit;
            if (!int.TryParse(Get(req, "QUERY_NUM"), out limit) || limit <= 0)
            {
                limit = rows.Count;
            }
            return Rows(new[] { "stockcode", "productcode", "productname", "productholder", "recordtime", "position", "approvalstatus" },
                rows.Skip(start).Take(limit));
        }

        private Table DeliveryApply(Account a, Dictionary<string, string> req)
        {
            string code = Get(req, "STOCK_CODE");
            var stock = _market.Find(code ?? "");
            if (stock == null || stock.Product != Get(req, "PRODUCT_CODE") || a.Holdings.All(h => h["Code"] != code))
            {
                return Table.Refused("没有该产品的持仓");
            }
            if (a.DeliveryApplies.Any(d => d["STOCK_CODE"] == code))
            {
                return Table.Refused("该产品已有待审批的提货申请");
            }
            var keys = new[] { "STOCK_CODE", "PRODUCT_CODE", "ADDRESS", "POST_CODE", "CONTACT", "TELEPHONE" };
            var apply = keys.ToDictionary(k => k, k => Get(req, k) ?? "");
            apply["APPLY_DATE"] = Today;
            a.DeliveryApplies.Add(apply);
            return Rows(apply.Keys.ToArray(), new[] { apply });
        }

        private Table NewSubscribe(Account a, Dictionary<string, string> req)
        {
            var stock = _market.Find(Get(req, "STOCK_CODE") ?? "");
            decimal amount;
            if (stock == null || stock.Issue == null)
            {
                return Table.Refused("该证券没有发行");
            }
            decimal lot = Number((string)stock.Issue["KHFXSL"]);
            if (!TryAmount(req, "APPLY_AMOUNT", out amount) || amount < Number((string)stock.Issue["SGMIN"])
                || amount > Number((string)stock.Issue["SGMAX"]) || amount % lot != 0)
            {
                return Table.Refused("申购数量不正确");
            }
            decimal price = Number((string)stock.Issue["FXJG"]);
            if (price * amount > Available(a, true))
            {
                return Table.Refused("可用资金不足");
            }
            int count = (int)(amount / lot);
            int start = 10000001 + _accounts.Values.SelectMany(x => x.Subscriptions).Where(x => x["STOCK_CODE"] == stock.Code).Sum(x => int.Parse(x["NO_COUNT"]));
            decimal lucky = Enumerable.Range(start, count).Count(n => n % 10 == 1) * lot;
            if (lucky > 0)
            {
                a.SpCash -= lucky * price;
                Hold(a, stock.Code, lucky, price);
            }
            var subscription = new Dictionary<string, string>
            {
                { "STOCK_CODE", stock.Code },
                { "STOCK_NAME", stock.Name },
                { "STOCK_PRICE", Money(price) },
                { "APPLY_AMOUNT", amount.ToString("0") },
                { "APPLY_BALANCE", Money(price * amount) },
                { "APPLY_DATE", Today },
                { "APPLY_TIME", Now },
                { "START_NO", start.ToString(CultureInfo.InvariantCulture) },
                { "NO_COUNT", count.ToString(CultureInfo.InvariantCulture) },
                { "LUCKY_AMOUNT", lucky.ToString("0") },
                { "LUCKY_BALANCE", Money(lucky * price) },
                { "POST_BALANCE", Money(a.SpCash) }
            };
            a.Subscriptions.Add(subscription);
            return Rows(SubscriptionKeys, new[] { subscription });
        }

        /// <summary>
        /// A cash application of type "1" (in) or "2" (out), pending until cancelled.
        /// </summary>
        private Table CashApply(Account a, string type, string bank, string moneyType, Dictionary<string, string> req)
        {
            decimal amount;
            if ((type != "1" && type != "2") || bank == null || !TryAmount(req, "OCCUR_BALANCE", out amount))
            {
                return Table.Refused("申请内容不正确");
            }
            if (type == "2" && amount > Available(a, true))
            {
                return Table.Refused("可取资金不足");
            }
            var bankItem = _data["Banks"].FirstOrDefault(b => (string)b["BankCode"] == bank);
            var apply = new Dictionary<string, string>
            {
                { TradeField.OPERATE_TIME, Today },
                { TradeField.TRADE_VOUCHER_NO, (++a.Serial).ToString(CultureInfo.InvariantCulture) },
                { TradeField.TRANS_CASH, Money(amount) },
                { TradeField.TRANS_BALANCE, Money(a.SpCash) },
                { TradeField.TRANS_DIRECT, type == "1" ? "银行转入" : "转出到银行" },
                { TradeField.TRANS_STATUS, "I" },
                { TradeCodeTable.BANK, bankItem == null ? bank : (string)bankItem["BankName"] },
                { TradeField.TRANS_TYPE, type },
                { TradeField.TRANS_TIME, Now },
                { TradeCodeTable.MONEY_TYPE, moneyType ?? "" }
            };
            a.CashApplies.Add(apply);
            return new Table("ApplyID").Add(apply[TradeField.TRADE_VOUCHER_NO]);
        }

        /// <summary>
        /// Moves money from the share account into the single-product account (in), or back.
        /// </summary>
        private static Table Transfer(Account a, Dictionary<string, string> req, bool toSp)
        {
            decimal amount;
            if (!TryAmount(req, "OCCUR_BALANCE", out amount))
            {
                return Table.Refused("转账金额不正确");
            }
            if (amount > Available(a, !toSp))
            {
                return Table.Refused("可转金额不足");
            }
            a.SpCash += toSp ? amount : -amount;
            a.ShareCash += toSp ? -amount : amount;
            var transfer = new Dictionary<string, string>
            {
                { "TRANSFER_DATE", Today },
                { "TRANSFER_TIME", Now },
                { "BUSINESS_NAME", toSp ? "转入" : "转出" },
                { "OCCUR_BALANCE", Money(amount) },
                { "BUSINESS_STATE", "成功" },
                { "SERIAL_NO", (++a.Serial).ToString(CultureInfo.InvariantCulture) },
                { "REMARK", Get(req, "REMARK") ?? "" }
            };
            a.Transfers.Add(transfer);
            return Rows(TransferKeys, new[] { transfer });
        }

        private Table Level(Account a)
        {
            string month = Today.Substring(0, 6);
            decimal business = a.Orders.Where(o => o["ENTRUST_STATUS"] != "6" && o["ENTRUST_DATE"].StartsWith(month))
                .Sum(o => Number(o["ENTRUST_PRICE"]) * Number(o["ENTRUST_AMOUNT"]));
            Func<string, decimal> applied = type => a.CashApplies.Where(c => c[TradeField.TRANS_TYPE] == type && c[TradeField.TRANS_STATUS] != "R")
                .Sum(c => Number(c[TradeField.TRANS_CASH]));
            return new Table("asset_level", "mon_avg_biz_balance", "all_avg_asset", "all_in_balance", "all_out_balance")
                .Add(a.Info["AssetLevel"], Money(business), Money(a.SpCash + a.ShareCash + MarketValue(a)), Money(applied("1")), Money(applied("2")));
        }

        private Table ScoreUnfreeze(Account a)
        {
            var table = new Table(SecuritiesField.SecurityCode, SecuritiesField.SecurityName, SecuritiesField.AccountCode1,
                SecuritiesField.CustomerName, SecuritiesField.IntegralTotalAmount, SecuritiesField.IntegralFrozenAmount,
                SecuritiesField.IntegralShareFrozenAmount, SecuritiesField.IntegralCancelFrozenAmount,
                SecuritiesField.IntegralShareCancelFrozenAmount, SecuritiesField.IntegralLeftValue, "F_cStatus");
            foreach (var h in a.Holdings)
            {
                decimal amount = Number(h["Amount"]);
                decimal enable = Enable(a, h);
                table.Add(h["Code"], _market.Find(h["Code"]).Name, a.ClientId, a.Info["ClientName"], amount.ToString("0"),
                    (amount - enable).ToString("0"), "0", enable.ToString("0"), "0", a.Info["EnableIntegral"], "1");
            }
            return table;
        }

        /// <summary>
        /// The data of a common reply; errorInfo is null when the request succeeded.
        /// </summary>
        private JToken Common(string funcNo, Dictionary<string, string> req, out string errorInfo)
        {
            errorInfo = null;
            switch (funcNo)
            {
                case Define.R_LOAD:
                    return new JObject
                    {
                        { "NoticeId", (long)_data["Notice"]["NoticeId"] },
                        { "Time", DateTimeOffset.Now.ToUnixTimeMilliseconds() },
                        { "Text", (string)_data["Notice"]["Text"] }
                    };
                case Define.R_QUERY_SHARE_INFO:
                    var stock = _market.Find(Get(req, "EXCHANGE_CODE") ?? "");
                    if (stock == null)
                    {
                        errorInfo = "没有该证券的资料";
                        return null;
                    }
                    int day, minute;
                    Market.Now(out day, out minute);
                    var bar = stock.Bar(day, 0, minute);
                    return new JArray
                    {
                        new JObject
                        {
                            { "Title", "概况" },
                            { "Message", string.Format(CultureInfo.InvariantCulture, "{0}（{1}），{2}，每手 {3}，产品编号 {4}", stock.Name, stock.Code, stock.TypeName, stock.Lot, stock.Product) }
                        },
                        new JObject
                        {
                            { "Title", "行情" },
                            { "Message", string.Format(CultureInfo.InvariantCulture, "昨收 {0:0.00}，今开 {1:0.00}，最新 {2:0.00}，成交量 {3}", stock.PrevClose(day), bar.Open, bar.Close, bar.Volume) }
                        }
                    };
                case Define.R_SUGGEST:
                    if (Get(req, "E_MAIL") == null)
                    {
                        errorInfo = "反馈内容为空";
                        return null;
                    }
                    Console.WriteLine("suggestion: " + req["E_MAIL"]);
                    return new JObject();
                default:
                    errorInfo = "不支持的功能号 " + funcNo;
                    return null;
            }
        }
    }
}
