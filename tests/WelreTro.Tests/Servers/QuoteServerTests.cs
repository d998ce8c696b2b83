using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Com.Tornenor.Net;
using Com.Tornenor.Net.Config;
using Com.Tornenor.Net.Connection;
using Com.Tornenor.Net.Protocol.Quote;
using Com.Tornenor.Net.Protocol.Quote.AutoPush;
using Com.Tornenor.Net.Protocol.Quote.Candlestick;
using Com.Tornenor.Net.Protocol.Quote.Init;
using Com.Tornenor.Net.Protocol.Quote.Login;
using Com.Tornenor.Net.Protocol.Quote.Realtime;
using Com.Tornenor.Net.Protocol.Quote.Server;
using Com.Tornenor.Net.Protocol.Quote.Trend;
using Com.Tornenor.Net.Protocol.Quote.Utilities;
using Com.Tornenor.Net.Utilities;
using Tornenor.Base.Common;
using Xunit;

namespace WelreTro.Tests.Servers
{
    [Collection("Servers")]
    public class QuoteServerTests
    {
        private readonly StandInFixture _fixture;

        public QuoteServerTests(StandInFixture fixture)
        {
            _fixture = fixture;
        }

        [Theory]
        [InlineData(ServerName.Quote)]
        [InlineData(ServerName.QuoteSp)]
        public void LoginCreatesTheSession(string server)
        {
            Assert.True(_fixture.Open(server).IsConnected);
        }

        [Fact]
        public void LoginSendsTheUserOfTheServerList()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var config = new ServerConfig();
            config.Servers.Add(new ServerItem
            {
                ServerName = ServerName.QuoteSp,
                User = "guest",
                Password = "pw",
                Sites = new List<SiteItem> { new SiteItem { SiteName = "t", Host = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port } }
            });
            var session = new SpConnection(config, ServerName.QuoteSp, "t");
            var frame = new byte[8 + AskData.HEAD_LENGTH + LoginRequest.LENGTH];

            session.Connect();
            using (var client = listener.AcceptTcpClient())
            {
                client.GetStream().ReadTimeout = 5000;
                client.GetStream().ReadExactly(frame);
            }
            session.Close();
            listener.Stop();

            Assert.Equal("guest", Encoding.ASCII.GetString(frame, 28, 64).TrimEnd('\0'));
            Assert.Equal(new HsDes().encode("pw"), Encoding.ASCII.GetString(frame, 92, 64).TrimEnd('\0'));
        }

        [Fact]
        public void InitAnswerListsTheSecuritiesByMarketType()
        {
            var session = _fixture.Open(ServerName.QuoteSp);

            var init = StandInFixture.Request<AnsInitialData>(session, () => QuoteSpManager.GetInitialInfo(), a => true);

            var market = Assert.Single(init.MarketData);
            Assert.Equal(new[] { "000001", "600001", "600002", "800001", "800002", "800003" }, market.StockInfos.Select(s => s.Code.Code));
            Assert.Equal(new[] { MarketType.Index, MarketType.Sh, MarketType.Sh, MarketType.Sp, MarketType.Sp, MarketType.Sp },
                market.StockInfos.Select(s => s.Code.CodeType));
            Assert.Equal("青花瓷瓶", market.StockInfos[3].StockName);
            Assert.Equal(new short[] { 1, 2, 3 }, market.Info.Types.Select(t => t.Total));
        }

        [Fact]
        public void DayCandlesAnswerTheRequestedCodeAndPeriod()
        {
            var session = _fixture.Open(ServerName.Quote);
            var code = new CodeInfo("800002", MarketType.Sp);

            var candles = StandInFixture.Request<AnsDayData>(session, () => QuoteManager.GetCandlestickData(code, 12, 0x10, 0),
                a => a.DataHead.Key == 0x10);

            Assert.Equal(code, candles.DataHead.PrivateKey);
            Assert.Equal(12, candles.Size);
            Assert.All(candles.Data, d => Assert.True(d.MinPrice <= Math.Min(d.OpenPrice, d.ClosePrice) && Math.Max(d.OpenPrice, d.ClosePrice) <= d.MaxPrice));
            Assert.True(candles.Data.Zip(candles.Data.Skip(1), (a, b) => a.Date < b.Date).All(x => x));
        }

        [Theory]
        [InlineData("800001", MarketType.Sp, typeof(HSStockRealTimeData))]
        [InlineData("000001", MarketType.Index, typeof(HSIndexRealTimeData))]
        public void TrendEndsAtTheSnapshotPrice(string stock, ushort type, Type snapshot)
        {
            var session = _fixture.Open(ServerName.Quote);
            var code = new CodeInfo(stock, type);

            var trend = StandInFixture.Request<AnsTrendData>(session, () => QuoteManager.GetTrendData(code), a => a.DataHead.PrivateKey.Equals(code));

            Assert.IsType(snapshot, trend.RealTime);
            Assert.Equal(trend.Size, trend.PriceVolItems.Count);
            Assert.Equal(trend.RealTime.NewPrice, trend.PriceVolItems.Last().NewPrice);
            Assert.Equal(trend.RealTime.Total, trend.PriceVolItems.Last().Total);
        }

        [Fact]
        public void HistoryTrendAnswersTheRequestedCode()
        {
            var session = _fixture.Open(ServerName.Quote);
            var code = new CodeInfo("600002", MarketType.Sh);

            var his = StandInFixture.Request<AnsHisTrend>(session, () => QuoteManager.GetHisTrend(code, 1), a => true);

            Assert.Equal(code, his.DataHead.PrivateKey);
        }

        [Fact]
        public void ServerTimeAnswersTheServersClock()
        {
            var session = _fixture.Open(ServerName.Quote);

            var before = DateTime.Now.AddSeconds(-1);
            var answer = StandInFixture.Request<AnsServerTime>(session, () => QuoteManager.GetServerTime(), a => true);
            var time = new DateTime(answer.Date / 10000, answer.Date / 100 % 100, answer.Date % 100,
                answer.Time / 10000, answer.Time / 100 % 100, answer.Time % 100);

            Assert.InRange(time, before, DateTime.Now);
        }

        [Fact]
        public void SubscribedCodesArePushed()
        {
            var session = _fixture.Open(ServerName.Quote);
            var codes = new[] { new CodeInfo("800003", MarketType.Sp), new CodeInfo("600001", MarketType.Sh) };

            var push = StandInFixture.Request<AnsAutoPushData>(session, () => QuoteManager.Subscribe(codes), a => true);

            Assert.Equal(codes, push.RealTimeData.Select(r => r.CodeInfo));
            QuoteManager.CancelSubsribeCode(0);
        }

        [Fact]
        public void IdleSessionSendsHeartbeats()
        {
            var session = (Session)ConnectionManager.Instance().CreateUnmanagedSession(ServerName.QuoteSp, "local");
            session.SiteItem = null;
            session.IdleTime = 200;
            StandInFixture.Connect(session);
            int before = _fixture.StandIn.QuoteSp.Heartbeats;

            Assert.True(SpinWait.SpinUntil(() => _fixture.StandIn.QuoteSp.Heartbeats > before, 5000));
            Assert.True(session.IsConnected);
            session.Close();
        }
    }
}
