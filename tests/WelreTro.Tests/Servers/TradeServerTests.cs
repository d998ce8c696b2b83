using System;
using System.Collections.Generic;
using System.Linq;
using Com.Tornenor.Net;
using Com.Tornenor.Net.Config;
using Com.Tornenor.Net.Protocol.Tornenor;
using Tornenor.Base.Common;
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
