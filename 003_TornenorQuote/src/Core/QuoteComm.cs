/*
 * A single shared instance that attaches handlers to the quote session and the single-product
 * quote session. It sends each per-security request to the server chosen by IsSingleProduct and
 * converts answers into Tick, TrendList, CandleList and SimpleTick values. Answers from both
 * sessions are moved to the UI thread, dispatched by type in HandleAnswer, and then raised through
 * the Got* events or Messenger. Each server's initial data stores its stock types, which are read
 * under _marketLocked for price units, decimals and sessions, and it rebuilds the shared security
 * cache from both servers' lists. Conversions made before initial data arrives use the default
 * unit and lot size and treat times as minutes after midnight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Tornenor.Net;
using Com.Tornenor.Net.Config;
using Com.Tornenor.Net.Connection;
using Com.Tornenor.Net.Message;
using Com.Tornenor.Net.Protocol.Quote;
using Com.Tornenor.Net.Protocol.Quote.AutoPush;
using Com.Tornenor.Net.Protocol.Quote.Candlestick;
using Com.Tornenor.Net.Protocol.Quote.GeneralSort;
using Com.Tornenor.Net.Protocol.Quote.Init;
using Com.Tornenor.Net.Protocol.Quote.Realtime;
using Com.Tornenor.Net.Protocol.Quote.Server;
using Com.Tornenor.Net.Protocol.Quote.StockTick;
using Com.Tornenor.Net.Protocol.Quote.Trend;
using Com.Tornenor.Net.Protocol.Quote.Utilities;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;

namespace Tornenor.Quote.Core
{
    /// <summary>
    /// 行情通讯中心: 打开两个行情会话, artwork_quote 提供单品以外的市场, artwork_quote_sp 提供单品;
    /// 按证券的市场把请求发给对应的服务器, 把应答换算后通知界面.
    /// 服务器的价格是元乘以 PriceUnit(初始化信息给出)的整数, 成交量为股, 成交额为元(K线为百元),
    /// 时间为 HHmmss; 换算后价格为元, 界面上的成交量为手, Tick.Time 为开盘后的分钟数,
    /// TrendList 每分钟一项(Times 为 HHmm, Vols 为该分钟的手数, Amounts 为该分钟的元),
    /// CandleList 的日期为 yyyyMMdd 或 yyyyMMddHHmm.
    /// </summary>
    public class QuoteComm : AbstractComm
    {
        /// <summary>
        /// 行情未给出每手股数时(如指数)按的每手股数
        /// </summary>
        private const int DefaultHand = 100;

        /// <summary>
        /// 初始化信息未给出时价格的倍数
        /// </summary>
        private const int DefaultPriceUnit = 1000;

        /// <summary>
        /// K线成交额的单位(元)
        /// </summary>
        private const int CandleMoneyUnit = 100;

        /// <summary>
        /// 综合排名每张表的条数
        /// </summary>
        private const short GeneralSortCount = 10;

        /// <summary>
        /// Created on the first call to Instance. Locked lets only one thread construct it, and the
        /// second null check inside the lock stops a thread that was waiting from building another.
        /// </summary>
        private static QuoteComm _instance;
        private static readonly object Locked = new object();

        /// <summary>
        /// Held while initial data rewrites _stockTypes and the security lists, and while
        /// GetStockType reads them, so a lookup never sees the dictionary mid-update.
        /// </summary>
        private readonly object _marketLocked = new object();

        /// <summary>
        /// 各证券类型的初始化信息(价格倍数, 小数位, 交易时段)
        /// </summary>
        private readonly Dictionary<ushort, StockType> _stockTypes = new Dictionary<ushort, StockType>();

        /// <summary>
        /// Securities from each server's latest initial data; one server's answer replaces only its
        /// own list, and the cache is rebuilt from both lists.
        /// </summary>
        private List<Security> _quoteSecurities = new List<Security>();
        private List<Security> _quoteSpSecurities = new List<Security>();

        /// <summary>
        /// 每次连上行情服务器并收到初始化信息, 证券缓存更新之后
        /// </summary>
        public event VoidDelegate GotInitInfo;

        /// <summary>
        /// Raised once per real-time record; the flag is true for a server push and false for an
        /// answer to GetRealTimeData.
        /// </summary>
        public event Action<Tick, bool> GotTick;

        public event Action<TrendList> GotTrend;

        /// <summary>
        /// Carries the raw answer; subscribers convert it with HandleCandle.
        /// </summary>
        public event Action<AnsDayData> GotCandle;

        public event Action<List<SimpleTick>> GotSimpleTick;

        /// <summary>
        /// 综合排名应答, 每个应答只含一种排名, 交给 GeneralSortViewModel.GotGeneralSort
        /// </summary>
        public event Action<AnsGeneralSort> GotGeneralSort;

        private QuoteComm()
        {
        }

        public static QuoteComm Instance()
        {
            if (_instance == null)
            {
                lock (Locked)
                {
                    if (_instance == null)
                    {
                        _instance = new QuoteComm();
                    }
                }
            }
            return _instance;
        }

        #region session

        /// <summary>
        /// 交易会话由 CoreComm 打开.
        /// </summary>
        public override void InitTrade(ISession session = null)
        {
        }

        /// <summary>
        /// 公共会话由 CoreComm 打开.
        /// </summary>
        public override void InitCommon(ISession session = null)
        {
        }

        /// <summary>
        /// Uses the given session or the shared quote session. The attribute marks a session whose
        /// handlers are already attached, so a repeated call only reconnects and does not add a
        /// second set of handlers that would handle every answer twice. When no session is
        /// available, nothing happens.
        /// </summary>
        public override void InitQuote(ISession session = null)
        {
            if (session == null)
                session = ConnectionManager.Instance().GetSession(ServerName.Quote, "", true);
            if (session != null)
            {
                if (session.GetAttribute(Define.MESSAGE_CENTER_EVENT_KEY) == null)
                {
                    session.Created += QuoteCreated;
                    session.ConnectTimeout += ConnectTimeout;
                    session.MessageReceived += QuoteMessageReceived;
                    session.ExceptionCaught += ExceptionCaught;
                    session.SetAttribute(Define.MESSAGE_CENTER_EVENT_KEY, true);
                }

                if (!session.IsConnected)
                {
                    session.Connect();
                }
            }
        }

        /// <summary>
        /// Wired like InitQuote, with Closed added so a lost single-product connection is reported
        /// as DisConnected.
        /// </summary>
        public override void InitQuoteSp(ISession session = null)
        {
            if (session == null)
                session = ConnectionManager.Instance().GetSession(ServerName.QuoteSp, "", true);
            if (session != null)
            {
                if (session.GetAttribute(Define.MESSAGE_CENTER_EVENT_KEY) == null)
                {
                    session.Created += QuoteSpCreated;
                    session.Closed += QuoteSpClosed;
                    session.ConnectTimeout += ConnectTimeout;
                    session.MessageReceived += QuoteSpMessageReceived;
                    session.ExceptionCaught += ExceptionCaught;
                    session.SetAttribute(Define.MESSAGE_CENTER_EVENT_KEY, true);
                }

                if (!session.IsConnected)
                {
                    session.Connect();
                }
            }
        }

        /// <summary>
        /// Runs on each connection, so every reconnect asks again for the server clock and for
        /// initial data, whose answer rebuilds the cache and subscribes again.
        /// </summary>
        private void QuoteCreated(object sender, NetEventArgs e)
        {
            PrintConnInfo(sender as NetClient, "======连接建立======");
            QuoteManager.GetInitialInfo();
            QuoteManager.GetServerTime();
        }

        private void QuoteSpCreated(object sender, NetEventArgs e)
        {
            PrintConnInfo(sender as NetClient, "======连接建立======");
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ConnStatusChange, new ConnStatusField() { ConnTypeValue = ConnType.ConnQuoteSp, ConnStatusValue = ConnStatus.Connected }));
            QuoteSpManager.GetInitialInfo();
        }

        private void QuoteSpClosed(object sender, NetEventArgs e)
        {
            PrintConnInfo(sender as NetClient, "======连接中断======");
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ConnStatusChange, new ConnStatusField() { ConnTypeValue = ConnType.ConnQuoteSp, ConnStatusValue = ConnStatus.DisConnected }));
        }

        private void ConnectTimeout(object sender, NetEventArgs e)
        {
            PrintConnInfo(sender as NetClient, "======连接超时======");
        }

        private void ExceptionCaught(object sender, NetEventArgs e)
        {
            PrintConnInfo(sender as NetClient, "通讯异常");
            // The message and stack trace are printed only when the event carries an exception.
            if (e.Exception != null)
            {
                PrintConnInfo(e.Exception.Message);
                PrintConnInfo(e.Exception.StackTrace);
            }
        }

        /// <summary>
        /// 应答在界面线程上处理: 证券缓存在界面线程上重建, 界面在 Got* 中直接读取自身状态.
        /// </summary>
        private void QuoteMessageReceived(object sender, NetEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() => HandleAnswer(e.Message, false));
        }

        private void QuoteSpMessageReceived(object sender, NetEventArgs e)
        {
            // isSp matters only for initial data, where it selects which markets this server
            // supplies.
            DispatcherHelper.CheckBeginInvokeOnUI(() => HandleAnswer(e.Message, true));
        }

        #endregion

        #region request

        /// <summary>
        /// 请求分时, 应答经 GotTrend 返回
        /// </summary>
        public void GetTrendData(Security sec)
        {
            // Single products go to the Sp server and everything else to the main quote server.
            // The other per-security requests below route the same way, so a security's
            // IsSingleProduct result alone picks the server.
            if (sec.IsSingleProduct())
            {
                QuoteSpManager.GetTrendData(ToCodeInfo(sec));
            }
            else
            {
                QuoteManager.GetTrendData(ToCodeInfo(sec));
            }
        }

        /// <summary>
        /// 请求K线, 应答经 GotCandle 返回; period 为协议周期(0x10 日线等), begin 为跳过的最新K线数
        /// </summary>
        public void GetCandleData(Security sec, short day, ushort period, int begin)
        {
            // day and begin are passed on unchanged; the answer still carries prices and volume in
            // server units.
            if (sec.IsSingleProduct())
            {
                QuoteSpManager.GetCandlestickData(ToCodeInfo(sec), day, period, begin);
            }
            else
            {
                QuoteManager.GetCandlestickData(ToCodeInfo(sec), day, period, begin);
            }
        }

        /// <summary>
        /// 请求实时行情, 应答经 GotTick 返回
        /// </summary>
        public void GetRealTimeData(Security sec)
        {
            if (sec.IsSingleProduct())
            {
                QuoteSpManager.GetRealTimeData(ToCodeInfo(sec));
            }
            else
            {
                QuoteManager.GetRealTimeData(ToCodeInfo(sec));
            }
        }

        /// <summary>
        /// 请求最近 count 笔成交, 应答经 GotSimpleTick 返回
        /// </summary>
        public void GetLimitTick(Security sec, int count)
        {
            if (sec.IsSingleProduct())
            {
                QuoteSpManager.GetLimitTick(ToCodeInfo(sec), count);
            }
            else
            {
                QuoteManager.GetLimitTick(ToCodeInfo(sec), count);
            }
        }

        /// <summary>
        /// 请求当日全部分笔成交, 应答经 GotSimpleTick 返回
        /// </summary>
        public void GetStockTick(Security sec)
        {
            if (sec.IsSingleProduct())
            {
                QuoteSpManager.GetStockTick(ToCodeInfo(sec));
            }
            else
            {
                QuoteManager.GetStockTick(ToCodeInfo(sec));
            }
        }

        public void GetValueData(Security sec)
        {
            if (sec.IsSingleProduct())
            {
                QuoteSpManager.GetValueData(ToCodeInfo(sec));
            }
            else
            {
                QuoteManager.GetValueData(ToCodeInfo(sec));
            }
        }

        /// <summary>
        /// 请求份额市场的九种综合排名, 每种一个请求
        /// </summary>
        public void GetGeneralSortData()
        {
            // Sends one request per SortTypeEnum value, each for GeneralSortCount (10) rows of the
            // Sh market; each answer arrives separately through GotGeneralSort.
            foreach (ReqGeneralSort.SortTypeEnum sortType in Enum.GetValues(typeof(ReqGeneralSort.SortTypeEnum)))
            {
                QuoteManager.GetGeneralSortData(MarketType.Sh, GeneralSortCount, sortType);
            }
        }

        /// <summary>
        /// 请求单品市场的九种综合排名, 每种一个请求
        /// </summary>
        public void GetGeneralSortDataSp()
        {
            foreach (ReqGeneralSort.SortTypeEnum sortType in Enum.GetValues(typeof(ReqGeneralSort.SortTypeEnum)))
            {
                // The same loop, sent to the Sp server for the Sp market.
                QuoteSpManager.GetGeneralSortData(MarketType.Sp, GeneralSortCount, sortType);
            }
        }

        /// <summary>
        /// 请求历史分时, day 为 0 今天, -1 昨天, -2 前天...; 应答经消息 OnHisTrendData 返回
        /// </summary>
        public void GetHisTrend(Security sec, long day)
        {
            // 服务器按往前的天数计(0 今天, 1 昨天)
            if (sec.IsSingleProduct())
            {
                // Negating day gives the server's count of days back: -2 is sent as 2.
                QuoteSpManager.GetHisTrend(ToCodeInfo(sec), -day);
            }
            else
            {
                QuoteManager.GetHisTrend(ToCodeInfo(sec), -day);
            }
        }

        private static CodeInfo ToCodeInfo(Security sec)
        {
            // Requests identify a security by its code and code type only.
            return new CodeInfo(sec.Code, sec.CodeType);
        }

        #endregion

        #region answer

        private void HandleAnswer(IMessage message, bool isSp)
        {
            // Dispatches by answer type; an answer of any type not matched here is dropped without
            // notice.
            if (message is AnsInitialData)
            {
                HandleInitialData((AnsInitialData)message, isSp);
            }
            else if (message is AnsRealTime)
            {
                // Requested and pushed real-time data share one path and differ only in the flag
                // passed on to GotTick.
                HandleRealTime(((AnsRealTime)message).RealTimeData, false);
            }
            else if (message is AnsAutoPushData)
            {
                HandleRealTime(((AnsAutoPushData)message).RealTimeData, true);
            }
            else if (message is AnsTrendData)
            {
                var trend = HandleTrend((AnsTrendData)message);
                // Converted results are raised only when the conversion succeeded and someone has
                // subscribed.
                if (trend != null && GotTrend != null)
                {
                    GotTrend(trend);
                }
            }
            else if (message is AnsDayData)
            {
                if (GotCandle != null)
                {
                    GotCandle((AnsDayData)message);
                }
            }
            else if (message is AnsHisTrend)
            {
                // Historical trend data is sent through Messenger instead of an event; receivers
                // convert it with HandleHisTrend, passing the previous close they hold.
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.OnHisTrendData, message));
            }
            else if (message is AnsStockTick)
            {
                var list = HandleStockTick((AnsStockTick)message);
                if (list != null && GotSimpleTick != null)
                {
                    GotSimpleTick(list);
                }
            }
            else if (message is AnsGeneralSort)
            {
                if (GotGeneralSort != null)
                {
                    GotGeneralSort((AnsGeneralSort)message);
                }
            }
            else if (message is AnsServerTime)
            {
                // 服务器时间(yyyyMMdd, HHmmss)按本地时间换成 Unix 秒, 状态栏时钟据此走时
                var answer = (AnsServerTime)message;
                // Date splits as Date / 10000 for the year, Date / 100 % 100 for the month and
                // Date % 100 for the day, and Time splits the same way into hour, minute and
                // second, so 93005 becomes 9:30:05. The DateTime has no kind, so DateTimeOffset
                // applies the local offset.
                var time = new DateTime(answer.Date / 10000, answer.Date / 100 % 100, answer.Date % 100,
                    answer.Time / 10000, answer.Time / 100 % 100, answer.Time % 100);
                MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ServerTime, (uint)new DateTimeOffset(time).ToUnixTimeSeconds()));
            }
        }

        /// <summary>
        /// 每个服务器只取它负责的市场; 两个服务器的证券合起来重建证券缓存, 然后订阅推送并请求一次实时行情.
        /// </summary>
        private void HandleInitialData(AnsInitialData answer, bool isSp)
        {
            // 计算证券名称的拼音首字母
            QuoteConfig.Instance().SaveCodeConfig(answer, QuoteConfig.MarketType.ArtWork);
            // Collects only this server's securities; the list becomes this server's list below
            // and is also used for subscribing.
            var securities = new List<Security>();
            lock (_marketLocked)
            {
                foreach (OneMarketData market in answer.MarketData)
                {
                    foreach (StockType type in market.Info.Types)
                    {
                        // Keeps Sp types for the Sp server and all other types for the main
                        // server, so neither server overwrites the other's price units or
                        // sessions; an existing entry for the same type is replaced.
                        if ((type.Type == MarketType.Sp) == isSp)
                        {
                            _stockTypes[type.Type] = type;
                        }
                    }
                    foreach (StockInitInfo info in market.StockInfos)
                    {
                        // The same split, applied to each security by its code type.
                        if ((info.Code.CodeType == MarketType.Sp) == isSp)
                        {
                            securities.Add(CreateSecurity(info));
                        }
                    }
                }
                // Replacing only this server's list keeps the other server's securities from that
                // server's last initial data.
                if (isSp)
                {
                    _quoteSpSecurities = securities;
                }
                else
                {
                    _quoteSecurities = securities;
                }

                // The cache is emptied and refilled from both lists, so listeners see the whole
                // set, with Sp securities after the others.
                QuoteCacheInstance.Instance().ClearInitSecurities();
                foreach (Security sec in _quoteSecurities.Concat(_quoteSpSecurities))
                {
                    QuoteCacheInstance.Instance().AddInitSecurities(sec);
                }
            }

            // Raised outside the lock, after the cache holds both servers' securities.
            if (GotInitInfo != null)
            {
                GotInitInfo();
            }

            // Subscribes to and requests one real-time snapshot of this server's securities only;
            // an answer with none of its securities sends nothing.
            if (securities.Count > 0)
            {
                var codes = securities.Select(ToCodeInfo).ToList();
                if (isSp)
                {
                    QuoteSpManager.Subscribe(codes);
                    QuoteSpManager.GetRealTimeData(codes);
                }
                else
                {
                    QuoteManager.Subscribe(codes);
                    QuoteManager.GetRealTimeData(codes);
                }
            }
        }

        /// <summary>
        /// PrevClose is the server integer divided by the type's price unit: 12340 with a unit of
        /// 1000 gives 12.34. FiveDayVol is always divided by DefaultHand (100) and truncated, so
        /// 123456 shares give 1234.
        /// </summary>
        private Security CreateSecurity(StockInitInfo info)
        {
            return new Security
            {
                Code = info.Code.Code,
                StockName = info.StockName,
                StockPinyin = info.StockPinyin,
                CodeType = info.Code.CodeType,
                PrevClose = info.PrevClose / (double)GetPriceUnit(info.Code.CodeType),
                Decimals = GetPriceDecimal(info.Code.CodeType),
                // 五日平均日成交量(手), 量比 = 今日手数 * 240 / FiveDayVol / 已开盘分钟数
                FiveDayVol = (int)(info.FiveDayVol / DefaultHand)
            };
        }

        /// <summary>
        /// 实时行情换成 Tick, 先更新缓存中证券的 CurrentTick 再通知
        /// </summary>
        private void HandleRealTime(List<RealTimeData> list, bool isAutoPush)
        {
            // A null list raises nothing.
            if (list == null)
            {
                return;
            }
            foreach (RealTimeData data in list)
            {
                Tick tick = CreateTick(data);
                // The cache is looked up by code alone; a security missing from the cache still
                // produces a GotTick call.
                Security sec = QuoteCacheInstance.Instance().GetSecurity(tick.Code);
                if (sec != null)
                {
                    // Set before GotTick so a handler that reads the cached security sees this
                    // tick.
                    sec.CurrentTick = tick;
                }
                if (GotTick != null)
                {
                    GotTick(tick, isAutoPush);
                }
            }
        }

        private Tick CreateTick(RealTimeData data)
        {
            ushort codeType = data.CodeInfo.CodeType;
            double unit = GetPriceUnit(codeType);
            AbstractRealTimeData real = data.RealTime;
            var stock = real as HSStockRealTimeData;
            // The lot size comes from the stock record when it is positive; other real-time types
            // and a zero lot size use DefaultHand (100).
            int hand = stock != null && stock.Hand > 0 ? (int)stock.Hand : DefaultHand;
            // Prices are divided by the unit: NewPrice 12340 with a unit of 1000 gives 12.34.
            // Total and TotalAmount stay in server units, while TotalByHand and CurrentByHand are
            // divided by the lot size, and Time becomes minutes since the open.
            var tick = new Tick
            {
                Code = data.CodeInfo.Code,
                CodeType = codeType,
                NewPrice = real.NewPrice / unit,
                Open = real.Open / unit,
                MaxPrice = real.MaxPrice / unit,
                MinPrice = real.MinPrice / unit,
                Total = real.Total,
                TotalAmount = real.Money,
                TotalByHand = real.Total / hand,
                CurrentByHand = data.OtherData.Current / hand,
                Hand = hand,
                Time = MinutesSinceOpen(codeType, data.OtherData.Time)
            };
            // Five price levels, indexes 0 to 4, are filled only for stock real-time data; other
            // records leave the levels at their defaults.
            if (stock != null)
            {
                tick.BuyPrice1 = stock.BuyPrices[0] / unit;
                tick.BuyPrice2 = stock.BuyPrices[1] / unit;
                tick.BuyPrice3 = stock.BuyPrices[2] / unit;
                tick.BuyPrice4 = stock.BuyPrices[3] / unit;
                tick.BuyPrice5 = stock.BuyPrices[4] / unit;
                tick.BuyCount1 = stock.BuyCounts[0] / hand;
                tick.BuyCount2 = stock.BuyCounts[1] / hand;
                tick.BuyCount3 = stock.BuyCounts[2] / hand;
                tick.BuyCount4 = stock.BuyCounts[3] / hand;
                tick.BuyCount5 = stock.BuyCounts[4] / hand;
                tick.SellPrice1 = stock.SellPrices[0] / unit;
                tick.SellPrice2 = stock.SellPrices[1] / unit;
                tick.SellPrice3 = stock.SellPrices[2] / unit;
                tick.SellPrice4 = stock.SellPrices[3] / unit;
                tick.SellPrice5 = stock.SellPrices[4] / unit;
                tick.SellCount1 = stock.SellCounts[0] / hand;
                tick.SellCount2 = stock.SellCounts[1] / hand;
                tick.SellCount3 = stock.SellCounts[2] / hand;
                tick.SellCount4 = stock.SellCounts[3] / hand;
                tick.SellCount5 = stock.SellCounts[4] / hand;
            }
            return tick;
        }

        private TrendList HandleTrend(AnsTrendData answer)
        {
            CodeInfo code = answer.DataHead.PrivateKey;
            // A missing code or item list gives null, so GotTrend is not raised.
            if (code == null || answer.PriceVolItems == null)
            {
                return null;
            }
            var stock = answer.RealTime as HSStockRealTimeData;
            // Without a cached security the previous close is 0, so minutes before the first trade
            // plot at 0.
            Security sec = QuoteCacheInstance.Instance().GetSecurity(code.Code);
            List<PriceVolItem> items = answer.PriceVolItems;
            // NewPrice and Total are read per minute by index; no average is passed, so
            // CreateTrendList computes it.
            return CreateTrendList(code, items.Count, i => items[i].NewPrice, i => items[i].Total, null,
                stock != null && stock.Hand > 0 ? (int)stock.Hand : DefaultHand, sec != null ? sec.PrevClose : 0);
        }

        /// <summary>
        /// 历史分时换成分时序列; 开盘前没有成交的分钟价格为 0, 按 prevClose 画
        /// </summary>
        public TrendList HandleHisTrend(AnsHisTrend answer, double prevClose)
        {
            // Gives null when the answer, its code or its trend data is missing.
            CodeInfo code = answer == null ? null : answer.DataHead.PrivateKey;
            if (code == null || answer.HisTrend == null)
            {
                return null;
            }
            var stock = answer.HisTrend.HisTrendHead.RealData as HSStockRealTimeData;
            List<StockCompHistoryData> items = answer.HisTrend.Data;
            // Unlike the live trend, the server's AvgPrice is passed through for each minute.
            return CreateTrendList(code, items.Count, i => items[i].NewPrice, i => items[i].Total, i => items[i].AvgPrice,
                stock != null && stock.Hand > 0 ? (int)stock.Hand : DefaultHand, prevClose);
        }

        /// <summary>
        /// 第 i 分钟的价格和累计成交量(股)换成分时序列; 价格为 0 的分钟沿用上一分钟(首分钟为昨收).
        /// 没有给出均价时按累计成交额 / 累计成交量计算.
        /// </summary>
        private TrendList CreateTrendList(CodeInfo code, int count, Func<int, uint> price, Func<int, uint> total,
            Func<int, double> average, int hand, double prevClose)
        {
            double unit = GetPriceUnit(code.CodeType);
            var list = new TrendList(count) { Code = code.Code };
            double lastPrice = prevClose;
            double lastTotal = 0;
            double amount = 0;
            // Example with unit 1000, lot size 100 and prevClose 10: minute 0 with price 0 and
            // total 0 gives price 10 and volume 0; minute 1 with price 10200 and total 500 gives
            // price 10.2, Vols 5, Amounts 5100 and average 10.2; minute 2 with price 10400 and
            // total 800 gives volume 300, amount 8220 and average 8220 / 800 = 10.275.
            for (int i = 0; i < count; i++)
            {
                double p = price(i) / unit;
                if (p > 0)
                {
                    lastPrice = p;
                }
                // Total is cumulative, so a minute's volume is the difference from the previous
                // minute's total.
                double vol = total(i) - lastTotal;
                lastTotal = total(i);
                amount += vol * lastPrice;
                // Index i is the minute since the open, turned into HHmm by ClockOf.
                list.Times[i] = ClockOf(code.CodeType, i);
                list.Prices[i] = lastPrice;
                list.Vols[i] = vol / hand;
                // The minute's amount is priced at the carried price, not taken from a traded
                // amount.
                list.Amounts[i] = vol * lastPrice;
                // Before any volume, the average falls back to the current price.
                list.AvgPrices[i] = average != null ? average(i) : (lastTotal > 0 ? amount / lastTotal : lastPrice);
            }
            return list;
        }

        /// <summary>
        /// K线应答换成K线序列; 成交量换为手, 成交额换为元, 分钟线日期 yyMMddHHmm 换为 yyyyMMddHHmm.
        /// 不是K线应答时为 null.
        /// </summary>
        public static CandleList HandleCandle(QuoteAnswerData answer)
        {
            // A missing data list also gives null.
            var dayData = answer as AnsDayData;
            if (dayData == null || dayData.Data == null)
            {
                return null;
            }
            CodeInfo code = dayData.DataHead.PrivateKey;
            // The defaults stay when the answer carries no code.
            double unit = DefaultPriceUnit;
            int hand = DefaultHand;
            if (code != null)
            {
                // The method is static, so the unit is read through the shared instance.
                unit = Instance().GetPriceUnit(code.CodeType);
                Security sec = QuoteCacheInstance.Instance().GetSecurity(code.Code);
                // The lot size comes from the security's last tick; before any real-time data
                // arrives it stays 100.
                if (sec != null && sec.CurrentTick != null && sec.CurrentTick.Hand > 0)
                {
                    hand = sec.CurrentTick.Hand;
                }
            }

            var list = new CandleList(dayData.Data.Count);
            for (int i = 0; i < dayData.Data.Count; i++)
            {
                StockCompDayDataEx item = dayData.Data[i];
                // A value above 99999999 has ten digits, a minute-line yyMMddHHmm; adding
                // 200000000000 puts 20 in front of it. Eight-digit daily dates pass through
                // unchanged.
                list.Dates[i] = item.Date > 99999999 ? 200000000000L + item.Date : item.Date;
                list.Opens[i] = item.OpenPrice / unit;
                list.Highs[i] = item.MaxPrice / unit;
                list.Lows[i] = item.MinPrice / unit;
                list.Closes[i] = item.ClosePrice / unit;
                // Volume in shares divided by the lot size gives lots; Money times CandleMoneyUnit
                // (100) gives yuan.
                list.Vols[i] = item.Total / (double)hand;
                list.Amounts[i] = item.Money * (double)CandleMoneyUnit;
            }
            return list;
        }

        private List<SimpleTick> HandleStockTick(AnsStockTick answer)
        {
            CodeInfo code = answer.DataHead.PrivateKey;
            if (code == null || answer.Ticks == null)
            {
                return null;
            }
            double unit = GetPriceUnit(code.CodeType);
            Security sec = QuoteCacheInstance.Instance().GetSecurity(code.Code);
            // The lot size comes from the cached tick, otherwise 100, as for candles.
            int hand = sec != null && sec.CurrentTick != null && sec.CurrentTick.Hand > 0 ? sec.CurrentTick.Hand : DefaultHand;
            // Time and TotalNum pass through unchanged; Price is divided by the unit and Total by
            // the lot size.
            return answer.Ticks.Select(t => new SimpleTick
            {
                Code = code.Code,
                Time = t.Time,
                Price = t.Price / unit,
                Total = t.Total / hand,
                TotalNum = t.TotalNum
            }).ToList();
        }

        #endregion

        #region market info

        private double GetPriceUnit(ushort codeType)
        {
            StockType type = GetStockType(codeType);
            // A missing type or a non-positive PriceUnit falls back to 1000, so answers handled
            // before initial data are scaled by 1000.
            return type != null && type.PriceUnit > 0 ? type.PriceUnit : DefaultPriceUnit;
        }

        private int GetPriceDecimal(ushort codeType)
        {
            StockType type = GetStockType(codeType);
            // Two decimals are used when the type is unknown.
            return type != null ? type.PriceDecimal : 2;
        }

        private StockType GetStockType(ushort codeType)
        {
            // Read under _marketLocked because HandleInitialData rewrites the dictionary.
            lock (_marketLocked)
            {
                StockType type;
                return _stockTypes.TryGetValue(codeType, out type) ? type : null;
            }
        }

        /// <summary>
        /// 交易时段, 每项为开市和收市(午夜后的分钟数)
        /// </summary>
        private List<TypeTime> GetSessions(ushort codeType)
        {
            StockType type = GetStockType(codeType);
            // Null and unavailable entries are dropped; an unknown type gives an empty list, which
            // ClockOf and MinutesSinceOpen treat as minutes after midnight.
            return type == null ? new List<TypeTime>() : type.Times.Where(t => t != null && t.IsAvailable()).ToList();
        }

        /// <summary>
        /// 开盘后第 minute 分钟的时刻 HHmm, 如时段 09:30-11:30, 13:00-15:00 时 0 为 930, 120 为 1130,
        /// 121 为 1301, 240 为 1500. 不知道时段时 minute 按午夜后的分钟数.
        /// </summary>
        internal int ClockOf(ushort codeType, int minute)
        {
            int clock = minute;
            List<TypeTime> sessions = GetSessions(codeType);
            if (sessions.Count > 0)
            {
                // Starts at the last close, so a minute beyond all sessions maps to the closing
                // time.
                clock = sessions[sessions.Count - 1].CloseTime;
                foreach (TypeTime session in sessions)
                {
                    // Each session uses up GetDist minutes. With sessions 570-690 and 780-900
                    // whose GetDist is 120, minute 130 passes the first session, leaves 10, and
                    // gives 780 + 10 = 790.
                    if (minute <= session.GetDist())
                    {
                        clock = session.OpenTime + minute;
                        break;
                    }
                    minute -= session.GetDist();
                }
            }
            // Minutes after midnight become HHmm: 790 gives 13 * 100 + 10 = 1310.
            return clock / 60 * 100 + clock % 60;
        }

        /// <summary>
        /// 时刻 HHmmss 距开盘的分钟数, 不计休市; 开盘前为 0, 收盘后为全天分钟数.
        /// </summary>
        private int MinutesSinceOpen(ushort codeType, int time)
        {
            // Seconds are dropped: 101530 gives 10 * 60 + 15 = 615.
            int clock = time / 10000 * 60 + time / 100 % 100;
            List<TypeTime> sessions = GetSessions(codeType);
            if (sessions.Count == 0)
            {
                return clock;
            }
            int minutes = 0;
            foreach (TypeTime session in sessions)
            {
                // With sessions 570-690 and 780-900: 615 gives 45. 133000 (810) passes the first
                // session, adds its GetDist of 120, and gives 150. 120000 (720) falls in the break
                // and gives 120, and 090000 (540) gives 0.
                if (clock <= session.CloseTime)
                {
                    return minutes + Math.Max(0, clock - session.OpenTime);
                }
                minutes += session.GetDist();
            }
            // After the last close, the result is the sum of all sessions' lengths.
            return minutes;
        }

        #endregion
    }
}
