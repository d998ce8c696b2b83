/*
 * Static helpers that turn quote queries and subscriptions into AskData packets and write them to
 * the connection-manager session named artwork_quote_sp. Public methods check their input first,
 * usually returning silently on null, empty or all-null codes. They then build a DataHead with a
 * request type code, often with the instrument as PrivateKey, add one or more request bodies, call
 * CalculateSize, and pass the packet to GetAnswerData(AskData). That final overload is the single
 * exit, and it writes only when the session exists and is connected. Every method returns void, so
 * no reply comes back through these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Tornenor.Net.Connection;
using Com.Tornenor.Net.Protocol.Quote;
using Com.Tornenor.Net.Protocol.Quote.Candlestick;
using Com.Tornenor.Net.Protocol.Quote.Finance;
using Com.Tornenor.Net.Protocol.Quote.GeneralSort;
using Com.Tornenor.Net.Protocol.Quote.Init;
using Com.Tornenor.Net.Protocol.Quote.ReportSort;
using Com.Tornenor.Net.Protocol.Quote.Trend;
using Com.Tornenor.Net.Protocol.Quote.Value;

using Com.Tornenor.Net.Protocol.Quote.StockTick;

namespace Com.Tornenor.Net.Protocol.Quote.Utilities
{
    public static class QuoteSpManager
    {
        /// <summary>
        ///  获取预埋单信息
        /// </summary>
        /// <param name="codeInfo"></param>
        /// <param name="count"></param>
        public static void GetLimitTick(CodeInfo codeInfo, Int32 count)
        {
            // A null code or a count below 1 returns without sending, and the caller gets no
            // signal either way.
            if (codeInfo == null)
            {
                return;
            }
            if (count < 1)
            {
                return;
            }
            // ReqLimitTick goes through the single-request overload. That overload sets the head's
            // PrivateKey only if the request is a CodeInfo or a SingleCodeRequest.
            GetAnswerData((ushort)InterestType.QUOTE_REQ_AVAILABLE_DATA, new ReqLimitTick(codeInfo) { Count = count });
        }

        /// <summary>
        /// 查询逐笔成交
        /// </summary>
        /// <param name="codeInfo"></param>
        public static void GetStockTick(CodeInfo codeInfo)
        {
            if (codeInfo == null)
            {
                return;
            }
            // The CodeInfo itself is the request body, so the single-request overload also makes
            // it the head's PrivateKey.
            GetAnswerData((ushort)InterestType.QUOTE_REQ_TICK_DATA, codeInfo);
        }

        #region 行情查询
        /// <summary>
        /// 获取实时行情
        /// </summary>
        /// <param name="codes">行情代码</param>
        public static void GetRealTimeData(IEnumerable<CodeInfo> codes)
        {
            // Returns on null, empty or all-null input. The sequence is walked by Count, ToArray
            // and the loop below, so a lazy query runs its source each time.
            if (codes == null || codes.Count() == 0 || Array.TrueForAll(codes.ToArray(), codeInfo => codeInfo == null))
            {
                return;
            }
            // Unlike the IEnumerable overload of GetAnswerData, this path never sets a PrivateKey,
            // even for a single code.
            var ask = new AskData(new DataHead((ushort)InterestType.QUOTE_REQ_STOCK_DATA));
            foreach (var code in codes)
            {
                // Null entries are skipped, so [a, null, b] adds two requests.
                if (code != null)
                {
                    ask.AddRequest(code);
                }
            }
            // Sizing runs after the last AddRequest and before sending, the same order every
            // builder in this class keeps.
            ask.CalculateSize();
            GetAnswerData(ask);
        }
        public static void GetRealTimeData(CodeInfo codeInfo)
        {
            if (codeInfo == null)
            {
                return;
            }
            GetAnswerData((ushort)InterestType.QUOTE_REQ_STOCK_DATA, codeInfo);
        }
        /// <summary>
        /// 获取走势行情
        /// </summary>
        /// <param name="codeInfo">行情代码</param>
        public static void GetTrendData(CodeInfo codeInfo)
        {
            if (codeInfo == null)
            {
                return;
            }
            GetAnswerData((ushort)InterestType.QUOTE_REQ_STOCK_TREND, codeInfo);
        }
        /// <summary>
        /// 获取K线行情
        /// </summary>
        /// <param name="codeInfo">行情代码</param>
        /// <param name="day">历史序号</param>
        /// <param name="period">K线类型</param>
        /// <param name="begin">起始数据</param>
        public static void GetCandlestickData(CodeInfo codeInfo, short day, ushort period, int begin)
        {
            if (codeInfo == null)
            {
                return;
            }
            // The head carries the code as PrivateKey and the period, widened to Int32, as Key.
            // The same period is also written into the request body below.
            DataHead messageHead = new DataHead((ushort)InterestType.QUOTE_REQ_STOCK_DAY_DATA);
            messageHead.PrivateKey = codeInfo;
            messageHead.Key = period;
            AskData data = new AskData(messageHead);
            ReqDayData reqDayData = new ReqDayData(codeInfo);
            reqDayData.BeginPosition = begin;
            reqDayData.Day = day;
            reqDayData.Period = period;
            // PeriodNum is fixed at 5 for every call, and no parameter changes it.
            reqDayData.PeriodNum = 5;
            data.AddRequest(reqDayData);
            data.CalculateSize();
            GetAnswerData(data);
        }
        /// <summary>
        /// 排行统计
        /// </summary>
        /// <param name="request"></param>
        public static void GetReportSort(ReqAnyReport request)
        {
            // There is no null check here because the target overload returns on a null request.
            GetAnswerData((ushort)InterestType.QUOTE_REQ_USER_DEFINE_DATA, request);
        }
        /// <summary>
        /// 排行统计
        /// </summary>
        /// <param name="marketType">市场类型</param>
        /// <param name="count">请求个数</param>
        /// <param name="begin">起始个数</param>
        public static void GetReportData(ushort marketType, short count, short begin, short columnId)
        {
            ReqAnyReport request = new ReqAnyReport();
            request.Begin = begin;
            // columnId packs the column and the direction: its absolute value is the column and
            // its sign picks the order. For example, -3 gives ColumnId 3 with Order 0, 4 gives
            // ColumnId 4 with Order 1, and 0 gives ColumnId 0 with Order 0. Passing short.MinValue
            // makes Math.Abs throw OverflowException.
            request.ColumnId = Math.Abs(columnId);
            request.Count = count;
            request.MarketType = marketType;
            if (columnId > 0)
            {
                request.Order = 1;
            }
            else
            {
                request.Order = 0;
            }
            GetAnswerData((ushort)InterestType.QUOTE_REQ_USER_DEFINE_DATA, request);
        }

        /// <summary>
        /// 排行统计
        /// </summary>
        /// <param name="codes"></param>
        /// <param name="begin"></param>
        /// <param name="columnId"></param>
        public static void GetReportData(IEnumerable<CodeInfo> codes, short begin, short columnId)
        {
            if (codes == null)
            {
                return;
            }
            if (codes.Count() == 0 || Array.TrueForAll(codes.ToArray(), codeInfo => codeInfo == null))
            {
                return;
            }
            ReqAnyReport request = new ReqAnyReport();
            // A code-list report uses the fixed CUST_REPORT_BASE_MY market type instead of a
            // caller-given one. Column and order are decoded from columnId exactly as in the
            // market overload.
            request.MarketType = ServerConstant.CUST_REPORT_BASE_MY;
            request.Begin = begin;
            request.ColumnId = Math.Abs(columnId);
            if (columnId > 0)
            {
                request.Order = 1;
            }
            else
            {
                request.Order = 0;
            }
            foreach (CodeInfo codeInfo in codes)
            {
                // Every entry is added as given; only the all-null case was rejected above.
                request.AddReportData(codeInfo);
            }
            // Count is taken from the whole sequence, nulls included, and cast to short.
            request.Count = (short)codes.Count();
            GetAnswerData((ushort)InterestType.QUOTE_REQ_USER_DEFINE_DATA, request);
        }
        /// <summary>
        /// 获取初始化信息
        /// </summary>
        public static void GetInitialInfo(ushort marketType = ServerConstant.BASE_STOCK_INITIALIZE)
        {

            ReqInitSrv request = new ReqInitSrv();
            ServerCompare serverCompare = new ServerCompare(marketType, 0);
            // One ServerCompare for the given market is added, with the market defaulting to
            // BASE_STOCK_INITIALIZE. SrvCompareSize is assigned after that add, so its final value
            // is 0.
            request.AddServerCompare(serverCompare);
            request.SrvCompareSize = 0;
            GetAnswerData((ushort)InterestType.QUOTE_REQ_INIT_SERVERINFO, request);
        }

        /// <summary>
        /// 请求历史走势分时
        /// </summary>
        /// <param name="codeInfo">代码</param>
        /// <param name="date">日期</param>
        public static void GetHisTrend(CodeInfo codeInfo, long date)
        {
            if (codeInfo == null)
            {
                return;
            }

            // The date goes into the body as a long. The head also carries the code as PrivateKey,
            // as the single-code paths do.
            ReqHisTrend reqHisTrend = new ReqHisTrend(codeInfo, date);
            AskData askData = new AskData(new DataHead((ushort)InterestType.QUOTE_REQ_HISTORY_STOCK_TREND) { PrivateKey = codeInfo });
            askData.AddRequest(reqHisTrend);
            askData.CalculateSize();
            GetAnswerData(askData);
        }

        /// <summary>
        /// 请求服务器时间
        /// </summary>
        public static void GetServerTime()
        {
            // A head-only request: no body is added, yet CalculateSize is still called before
            // sending.
            AskData askData = new AskData(new DataHead((ushort)InterestType.QUOTE_REQ_SERVERTIME));
            askData.CalculateSize();
            GetAnswerData(askData);
        }

        /// <summary>
        /// 请求服务器计算行情
        /// </summary>
        public static void GetServerCalc(CodeInfo codeInfo)
        {
            if (codeInfo == null)
            {
                return;
            }
            GetAnswerData((ushort)InterestType.QUOTE_REQ_SERVER_CALC_DATA, codeInfo);
        }

        /// <summary>
        /// 请求服务器计算行情
        /// </summary>
        public static void GetServerCalc(params CodeInfo[] codes)
        {
            if (codes == null)
            {
                return;
            }
            // The array is forwarded to the IEnumerable<CodeInfo> overload of GetAnswerData. That
            // overload repeats these checks and sets a PrivateKey only when the array holds
            // exactly one element.
            if (codes.Length == 0 || Array.TrueForAll(codes, codeInfo => codeInfo == null))
            {
                return;
            }
            GetAnswerData((ushort)InterestType.QUOTE_REQ_SERVER_CALC_DATA, codes);
        }

        /// <summary>
        /// 请求服务器计算行情
        /// </summary>
        public static void GetServerCalc(IEnumerable<CodeInfo> codes)
        {
            // Validation is left to the target overload, which returns on null, empty or all-null
            // input.
            GetAnswerData((ushort)InterestType.QUOTE_REQ_SERVER_CALC_DATA, codes);
        }

        /// <summary>
        /// 获取排序类型
        /// </summary>
        /// <param name="marketType">市场类型</param>
        /// <param name="count">获取个数</param>
        /// <param name="sortType">排序类型</param>
        public static void GetGeneralSortData(ushort marketType, short count, ReqGeneralSort.SortTypeEnum sortType)
        {
            ReqGeneralSort reqGeneralSort = new ReqGeneralSort();
            reqGeneralSort.MarketType = marketType;
            reqGeneralSort.SortType = sortType;
            reqGeneralSort.RequestCount = count;
            // Uses the QuoteMessageType code rather than an InterestType one.
            AskData ask = new AskData(new DataHead((ushort)QuoteMessageType.GENERAL_SORT));
            ask.AddRequest(reqGeneralSort);
            ask.CalculateSize();
            GetAnswerData(ask);

        }

        /// <summary>
        /// 请求服务器财务信息
        /// </summary>
        public static void GetFinanceData()
        {
            ReqCurrentFinanceData request = new ReqCurrentFinanceData();
            // Like GetGeneralSortData, this uses a QuoteMessageType code, and the request body is
            // built with no parameters.
            AskData ask = new AskData(new DataHead((ushort)QuoteMessageType.QUOTE_DATA_BASE));
            ask.AddRequest(request);
            ask.CalculateSize();
            GetAnswerData(ask);

        }
        #endregion
        #region 行情订阅
        /// <summary>
        /// 订阅行情
        /// </summary>
        /// <param name="codes"></param>
        public static void Subscribe(params CodeInfo[] codes)
        {
            // A call with one or more loose CodeInfo arguments binds here through params, then
            // goes to the list overload with append false.
            Subscribe(codes, false);
        }

        /// <summary>
        /// 订阅行情
        /// </summary>
        /// <param name="codes"></param>
        /// <param name="append"></param>
        public static void Subscribe(IEnumerable<CodeInfo> codes, bool append = false)
        {
            if (codes == null)
            {
                return;
            }
            if (codes.Count() == 0 || Array.TrueForAll(codes.ToArray(), codeInfo => codeInfo == null))
            {
                return;
            }
            // GetAskData takes IEnumerable<IQuoteRequest>, and the CodeInfo sequence is accepted
            // through interface covariance.
            AskData ask = GetAskData((ushort)InterestType.QUOTE_SUBSCRIBE, codes);
            // append sets Option to 1; otherwise Option keeps the value AskData starts with.
            if (append)
            {
                ask.Option = 1;
            }
            GetAnswerData(ask);
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        /// <param name="marketType"></param>
        public static void CancelSubsribeCode(ushort marketType)
        {
            // Passing null to GetAskData gives a QUOTE_SUBSCRIBE packet with a head and no request
            // bodies.
            AskData ask = GetAskData((ushort)InterestType.QUOTE_SUBSCRIBE, null);
            GetAnswerData(ask);
        }

        /// <summary>
        /// 获取分时TICK详情
        /// </summary>
        /// <param name="codeInfo"></param>
        /// <param name="time"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public static void GetCurrDayTick(CodeInfo codeInfo, short time, short offset, short count)
        {
            if (codeInfo == null)
            {
                return;
            }
            // time is stored as Minute, and the three shorts are passed on without range checks.
            ReqCurrDayTick request = new ReqCurrDayTick(codeInfo);
            request.Minute = time;
            request.Offset = offset;
            request.Count = count;
            GetAnswerData((ushort)InterestType.QUOTE_DATA_CURRENTIME_TICK, request);
        }

        /// <summary>
        /// 获取动态数据
        /// </summary>
        /// <param name="codeInfo"></param>
        public static void GetValueData(CodeInfo codeInfo)
        {
            if (codeInfo == null)
            {
                return;
            }
            GetAnswerData((ushort)Com.Tornenor.Net.Protocol.Quote.InterestType.QUOTE_REQ_STOCK_EXT_DATA, codeInfo);
        }

        #endregion


        /// <summary>
        /// Shared builder that adds each request in order and sizes the packet before returning. A
        /// null sequence gives a head-only packet.
        /// </summary>
        private static AskData GetAskData(ushort type, IEnumerable<IQuoteRequest> requests)
        {
            AskData ask = new AskData(new DataHead(type));
            if (requests != null)
            {
                foreach (var request in requests)
                {
                    ask.AddRequest(request);
                }
            }
            ask.CalculateSize();
            return ask;
        }

        #region 请求回应
        /// <summary>
        /// 获取消息回应
        /// </summary>
        /// <param name="type"></param>
        /// <param name="codes"></param>
        public static void GetAnswerData(ushort type, IEnumerable<CodeInfo> codes)
        {
            if (codes == null)
            {
                return;
            }
            // Returns on empty or all-null input. Count and ToArray each enumerate the sequence
            // again.
            if (codes.Count() == 0 || Array.TrueForAll(codes.ToArray(), codeInfo => codeInfo == null))
            {
                return;
            }
            DataHead dataHead = new DataHead(type);
            // Exactly one code becomes the head's PrivateKey; with two or more codes the head has
            // none. A single null entry was already rejected above.
            if (codes.Count() == 1)
            {
                dataHead.PrivateKey = codes.First();
            }
            AskData ask = new AskData(dataHead);
            foreach (CodeInfo codeInfo in codes)
            {
                ask.AddRequest(codeInfo);
            }
            ask.CalculateSize();
            GetAnswerData(ask);
        }
        /// <summary>
        /// 请求回应
        /// </summary>
        /// <param name="type"></param>
        /// <param name="request"></param>
        public static void GetAnswerData(ushort type, IQuoteRequest request)
        {
            if (request == null)
            {
                return;
            }
            DataHead dataHead = new DataHead(type);
            // The key comes from the request itself when it is a CodeInfo, or from its CodeInfo
            // property when it is a SingleCodeRequest. Any other request leaves PrivateKey unset.
            if (request is CodeInfo)
            {
                dataHead.PrivateKey = request as CodeInfo;
            }
            else if (request is SingleCodeRequest)
            {
                SingleCodeRequest singleCodeRequest = request as SingleCodeRequest;
                if (singleCodeRequest != null)
                {
                    dataHead.PrivateKey = singleCodeRequest.CodeInfo;
                }
            }
            AskData ask = new AskData(dataHead);
            ask.AddRequest(request);
            ask.CalculateSize();
            GetAnswerData(ask);
        }
        /// <summary>
        /// 请求回应
        /// </summary>
        /// <param name="askData"></param>
        public static void GetAnswerData(AskData askData)
        {
            if (askData == null)
            {
                return;
            }
            // The session is looked up by name on every send, and a null session drops the packet
            // silently.
            ISession session = GetSession();
            if (session != null)
            {
                // When the session is disconnected, the packet is neither written nor kept.
                // Connect is started instead, and nothing here resends the packet.
                if (session.IsConnected)
                {
                    session.Write(askData);
                }
                else
                {
                    session.Connect();
                }
            }
        }
        public static ISession GetSession()
        {
            // Every request in this class goes to the session registered as "artwork_quote_sp".
            return ConnectionManager.Instance().GetSession("artwork_quote_sp");
        }
        #endregion
    }
}
