using System;
using System.Collections.Generic;
using System.Linq;
using Com.Tornenor.Net;
using Com.Tornenor.Net.Config;
using Com.Tornenor.Net.Protocol.Tornenor;
using Tornenor.Base.Common;
using Tornenor.Base.Const;
using Tornenor.Base.Core;
using Xunit;

namespace WelreTro.Tests.Servers
{
    [Collection("Servers")]
    public class TradeServerTests
    {
        private readonly StandInFixture _fixture;

        public TradeServerTests(StandInFixture fixture)
        {
            _fixture = fixture;
        }

        private static WfMessageUnit Send(ISession session, short systemNo, string funcNo, Dictionary<string, object> map)
        {
            var ctrlToken = Guid.NewGuid().ToString("N");
            var unit = new WfMessageUnit { FuncNo = funcNo, SenderId = new WfToken { CtrlToken = ctrlToken, UserToken = "" }.ToJson() };
            if (systemNo == 100)
            {
                var trade = new TradeData();
                trade.BuildTable(map);
                unit.Data = trade;
            }
            else
            {
                unit.Data = map;
            }
            var message = new WfMessage { SystemNo = systemNo };
            message.MessageUnits.Add(unit);
            var reply = StandInFixture.Request<WfMessage>(session, () => session.Write(message),
                m => m.MessageUnits.Any(u => u.SenderId != null && u.SenderId.Contains(ctrlToken)));
            return reply.MessageUnits.Single();
        }

        [Fact]
        public void UserLoginIsAnsweredWithTheAccountRowAndAWrongPasswordIsRefused()
        {
            var session = _fixture.Open(ServerName.Trade);

            var login = WfDataSet.GetWfDataSet(Send(session, 100, Define.USER_LOGIN_SINGLE_PRODUCT,
                new Dictionary<string, object> { { "PASSWORD", "12345678" }, { "ACCOUNT_CONTENT", "10001" } }));
            var refused = WfDataSet.GetWfDataSet(Send(session, 100, Define.USER_LOGIN_SINGLE_PRODUCT,
                new Dictionary<string, object> { { "PASSWORD", "1234567" }, { "ACCOUNT_CONTENT", "10001" } }));

            Assert.Equal(Define.USER_LOGIN_SINGLE_PRODUCT, login.FuncNo);
            Assert.Equal(0, login.ReturnCode);
            Assert.Equal("10001", login.Value[0]["CLIENT_ID"]);
            Assert.Equal("李明", login.Value[0]["SALES_NAME"]);
            Assert.Equal("", login.Token.UserToken);
            Assert.True(login.OtherInfos.ContainsKey("ENTRUST_TOKEN"));
            Assert.NotEqual(0, refused.ReturnCode);
            Assert.False(string.IsNullOrEmpty(refused.ErrorInfo));
        }

        [Fact]
        public void OrdersTradeAndTradesPositionsAssetsHistoryAndSubscriptionResultsAnswerFromThem()
        {
            var session = _fixture.Open(ServerName.Trade);
            Func<string, Dictionary<string, object>, WfDataSet> send = (funcNo, map) =>
            {
                map["CLIENT_ID"] = "10001";
                return WfDataSet.GetWfDataSet(Send(session, 100, funcNo, map));
            };
            Func<string, string, string, string, string, Dictionary<string, object>> order = (code, price, amount, bs, prop) => new Dictionary<string, object>
            {
                { "STOCK_CODE", code }, { "ENTRUST_PRICE", price }, { "ENTRUST_AMOUNT", amount }, { "ENTRUST_BS", bs }, { "ENTRUST_PROP", prop }
            };
            var today = new Dictionary<string, object> { { "START_DATE", DateTime.Now.ToString("yyyyMMdd") }, { "END_DATE", DateTime.Now.ToString("yyyyMMdd") } };
            send(Define.USER_LOGIN_SINGLE_PRODUCT, new Dictionary<string, object> { { "PASSWORD", "12345678" }, { "ACCOUNT_CONTENT", "10001" } });
            decimal cash = decimal.Parse(send(Define.QUERY_ASSET_SINGLE_PRODUCT, new Dictionary<string, object>()).Value[0]["当前余额"]);

            send(Define.ORDER_INSERT_SINGLE_PRODUCT, order("800003", "10", "100", "B", "0"));
            send(Define.ORDER_INSERT_SINGLE_PRODUCT, order("800001", "0", "50", "S", "U"));
            string low = send(Define.ORDER_INSERT_SINGLE_PRODUCT, order("800002", "0.01", "100", "B", "0")).Value[0]["entrust_no"];
            var trades = send(Define.QUERY_TRADE_SINGLE_PRODUCT, new Dictionary<string, object>()).Value;
            var positions = send(Define.QUERY_POSITION_SINGLE_PRODUCT, new Dictionary<string, object>()).Value
                .ToDictionary(p => p[SecuritiesField.SecurityCode], p => p[SecuritiesField.CurrentAmount]);
            decimal after = decimal.Parse(send(Define.QUERY_ASSET_SINGLE_PRODUCT, new Dictionary<string, object>()).Value[0]["当前余额"]);
            var open = send(Define.QUERY_CANCEL_ORDER_SINGLE_PRODUCT, new Dictionary<string, object>()).Value.Select(o => o["ENTRUST_NO"]);
            var withdraw = send(Define.ORDER_WITHDRAW_SINGLE_PRODUCT, new Dictionary<string, object> { { "WITHDRAW_ENTRUST_NO", low } });
            var history = send(Define.QUERY_HIS_TRADE_SINGLE_PRODUCT, new Dictionary<string, object>(today)).Value;
            var delivery = send(Define.QUERY_HIS_DELIVERY_SINGLE_PRODUCT, new Dictionary<string, object>(today)).Value;
            send(Define.NEW_SUBSCRIBE, new Dictionary<string, object> { { "STOCK_CODE", "600002" }, { "STOCK_PRICE", "15.30" }, { "APPLY_AMOUNT", "200" } });
            var match = send(Define.QUERY_HIS_MATCHINFO, new Dictionary<string, object>(today)).Value.Single();
            var lucky = send(Define.QUERY_HIS_LUCKYINFO, new Dictionary<string, object>(today)).Value.Single();

            Assert.Equal(new[] { "800003 1 100", "800001 2 50" }, trades.Select(t => t["Symbol"] + " " + t["EntrustBs"] + " " + t["BusinessAmount"]));
            Assert.True(decimal.Parse(trades[0]["BusinessPrice"]) < 10);
            Assert.Equal(cash - 100 * decimal.Parse(trades[0]["BusinessPrice"]) + 50 * decimal.Parse(trades[1]["BusinessPrice"]), after);
            Assert.Equal("100", positions["800003"]);
            Assert.Equal("450", positions["800001"]);
            Assert.Equal(new[] { low }, open);
            Assert.Equal(0, withdraw.ReturnCode);
            Assert.Equal(new[] { "800003 1", "800001 2" }, history.Select(t => t["StockCode"] + " " + t["EntrustBs"]));
            Assert.Equal(new[] { "800003 100", "800001 450" }, delivery.Select(d => d["stockcode"] + " " + d["postamount"]));
            Assert.Equal(new[] { "10000001", "2" }, new[] { match["CNAME_POSTBALANCE"], match["CNAME_BUSINESSAMOUNT"] });
            Assert.Equal(new[] { "600002", "-1530.00" }, new[] { lucky["CNAME_STOCKCODE"], lucky["CNAME_OCCURBALANCE"] });
        }

        [Fact]
        public void CommonLoadRequestIsAnsweredWithTheNotice()
        {
            var session = _fixture.Open(ServerName.Common);

            var load = WfDataSet.GetWfInfoDataSet(Send(session, 101, Define.R_LOAD, new Dictionary<string, object> { { "SITE_INFO", 0 } }));

            Assert.Equal(0, load.ReturnCode);
            var data = Assert.IsType<Dictionary<string, object>>(load.Data);
            Assert.Equal(1001L, Assert.IsType<long>(data["NoticeId"]));
            Assert.InRange((long)data["Time"], DateTimeOffset.Now.AddMinutes(-1).ToUnixTimeMilliseconds(), DateTimeOffset.Now.ToUnixTimeMilliseconds());
            Assert.Equal("欢迎使用本地演示服务器。", data["Text"]);
        }
    }
}
