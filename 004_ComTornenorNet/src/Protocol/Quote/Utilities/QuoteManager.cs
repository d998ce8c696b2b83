/*
 * Sends quote requests over one shared session. Each public helper checks its input, then wraps
 * one or more requests in an AskData whose DataHead carries the message type, and sometimes the
 * code as PrivateKey. CalculateSize is called after all requests are added, and the packet then
 * goes to GetAnswerData(AskData). That method fetches the session named artwork_quote on every
 * call and writes the packet only if the session is connected. Nothing is returned; answers arrive
 * through the session.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Com.Tornenor.Net.Connection;

    public static class QuoteManager
    {
        /// <summary>
        /// 获取当日成交单
        /// </summary>
        /// <param name="codeInfo">代码</param>
        /// <param name="count">数量</param>
        public static void GetLimitTick(CodeInfo codeInfo, int count)
        {
            if (codeInfo == null)
            {
                throw new ArgumentNullException("codeInfo");
            }
            // Counts below 1 are refused; there is no upper bound here.
            if (count < 1)
            {
                throw new ArgumentException("count");
            }

            GetAnswerData(1539,
                new Quote.StockTick.ReqLimitTick(codeInfo) { Count = count });
        }

        /// <summary>
        /// 请求股票tick数据(逐笔成交)
        /// </summary>
        /// <param name="codeInfo">股票代码</param>
        public static void GetStockTick(CodeInfo codeInfo)
        {
            if (codeInfo == null)
            {
                throw new ArgumentNullException("codeInfo");
            }
            // The cast routes the single code to the IQuoteRequest overload, which also puts it in
            // the header's PrivateKey.
            GetAnswerData(1537, (IQuoteRequest)codeInfo);

        }

        /// <summary>
        /// 获取实时数据
        /// </summary>
        /// <param name="codes">代码集合</param>
        public static void GetRealTimeData(IEnumerable<CodeInfo> codes)
        {
            // Null, empty and all-null input all throw ArgumentNullException here. Once at least
            // one code is present, null entries are skipped below.
            if (codes == null || codes.Count() == 0 || Array.TrueForAll(codes.ToArray(), codeInfo => codeInfo == null))
            {
                throw new ArgumentNullException("codes");
            }

            // Unlike the single-code overload, this sets no PrivateKey, even when only one code is
            // passed.
            var askData = new AskData(new DataHead(513));
            foreach (var code in codes)
            {
                if (code != null)
                {
                    askData.AddRequest(code);
                }
            }
            askData.CalculateSize();

            GetAnswerData(askData);
        }

        /// <summary>
        /// 获取实时数据
        /// </summary>
        /// <param name="codeInfo">代码</param>
        public static void GetRealTimeData(CodeInfo codeInfo)
        {
            if (codeInfo == null)
            {
                throw new ArgumentNullException("codeInfo");
            }
            GetAnswerData(513, (IQuoteRequest)codeInfo);
        }

        /// <summary>
        /// 获取走势图数据
        /// </summary>
        /// <param name="codeInfo">代码</param>
        public static void GetTrendData(CodeInfo codeInfo)
        {
            if (codeInfo == null)
            {
                throw new ArgumentNullException("codeInfo");
            }

            // Routed as a single request, so the code becomes PrivateKey, the field AnsTrendData
            // reads to pick its snapshot type.
            GetAnswerData(769, (IQuoteRequest)codeInfo);
        }

        /// <summary>
        /// 获取日周期线
        /// </summary>
        /// <param name="codeInfo">股票代码</param>
        /// <param name="day">日期</param>
        /// <param name="period">周期</param>
        /// <param name="begin">起始位置</param>
        public static void GetCandlestickData(CodeInfo codeInfo, short day, ushort period, int begin)
        {
            if (codeInfo == null)
            {
                throw new ArgumentNullException("codeInfo");
            }

            // Key carries the period and PrivateKey carries the code, so both travel in the header
            // as well as in the body.
            var askData = new AskData(new DataHead(1026)
            {
                PrivateKey = codeInfo,
                Key = period,
            });

            // PeriodNum is fixed at 5, and Size is left at its default of 0.
            var reqData = new Quote.Candlestick.ReqDayData(codeInfo)
            {
                BeginPosition = begin,
                Day = day,
                Period = period,
                PeriodNum = 5,
            };

            askData.AddRequest(reqData);
            askData.CalculateSize();

            GetAnswerData(askData);
        }

        /// <summary>
        /// 获取报价排序
        /// </summary>
        /// <param name="request">请求</param>
        public static void GetReportSort(Quote.ReportSort.ReqAnyReport request)
        {
            // There is no null check here; a null request throws ArgumentNullException in
            // GetAnswerData.
            GetAnswerData(515, request);
        }

        /// <summary>
        /// 获取行情排序数据
        /// </summary>
        /// <param name="marketType">市场类型，全部0x0, 所有A股服务器0x1000, 沪A榜0x400, 深A榜0x1, 所有B股服务器0x2000,
        /// 沪B榜0x80, 深B榜0x2, 所有基金服务器0x8000, 沪基金榜0x1000, 深基金榜0x400, 所有债券服务器0x10000, 沪债券榜0x2000,
        /// 深债券榜0x800, 所有其他服务器0x40000, 沪其他榜0x8000, 深其他榜0x1000, 所有分类板块0x100000，所有子类板块0x200000，
        /// 所有港股服务器0x20000, 港股榜0x10000, 所有国债现货0x202000, 自定义板块0x400000, 所有黄金服务器0x800000</param>
        /// <param name="count">请求数量</param>
        /// <param name="begin">起始位置</param>
        /// <param name="columnId">排序列号，升序0-N， 降序-1-(-N)</param>
        public static void GetReportData(UInt16 marketType, Int16 count, Int16 begin, Int16 columnId)
        {
            var request = new Quote.ReportSort.ReqAnyReport();
            request.Begin = begin;
            // The sign picks the order and the magnitude picks the column. For example, columnId
            // -3 sends column 3 with Order 0, and columnId 3 sends column 3 with Order 1. Math.Abs
            // throws OverflowException for Int16.MinValue.
            request.ColumnId = Math.Abs(columnId);
            request.Count = count;
            request.MarketType = marketType;
            // Zero counts as ascending, so column 0 is sent with Order 1.
            if (columnId >= 0)
            {
                request.Order = 1;
            }
            else
            {
                request.Order = 0;
            }

            GetAnswerData(515, request);
        }

        /// <summary>
        /// 获取行情排序数据
        /// </summary>
        /// <param name="codes">证券代码</param>
        /// <param name="begin">起始位置</param>
        /// <param name="columnId">排序列号，升序0-N， 降序-1-(-N)</param>
        public static void GetReportData(IEnumerable<CodeInfo> codes, Int16 begin, Int16 columnId)
        {
            if (codes == null)
            {
                throw new ArgumentNullException("codes");
            }
            if (codes.Count() == 0 || Array.TrueForAll(codes.ToArray(), codeInfo => codeInfo == null))
            {
                throw new ArgumentException("codes");
            }
            var request = new Quote.ReportSort.ReqAnyReport();
            // A code-list report always uses market type 0x0800, whatever the codes are.
            request.MarketType = 0x0800;
            request.Begin = begin;
            request.ColumnId = Math.Abs(columnId);
            if (columnId >= 0)
            {
                request.Order = 1;
            }
            else
            {
                request.Order = 0;
            }

            foreach (var code in codes)
            {
                request.AddReportData(code);
            }

            // Count is set after the codes are added and equals the number of entries passed; for
            // example, 5 codes send Count 5.
            request.Count = (Int16)codes.Count();

            GetAnswerData(515, request);
        }

        /// <summary>
        /// 获取初始化信息
        /// </summary>
        /// <param name="marketType">市场类型</param>
        public static void GetInitialInfo(UInt16 marketType = 0x1000)
        {
            var request = new Quote.Init.ReqInitSrv();
            // A single ServerCompare for the market type is added, and SrvCompareSize is then set
            // to 0. When no market type is given, it defaults to 0x1000.
            var srvCompare = new Quote.Init.ServerCompare(marketType, 0);
            request.AddServerCompare(srvCompare);
            request.SrvCompareSize = 0;

            GetAnswerData(257, request);
        }

        /// <summary>
        /// 获取历史分时
        /// </summary>
        /// <param name="codeInfo">证券代码</param>
        /// <param name="date">请求日期</param> 
        /// <remarks>0-今天，1-昨日...</remarks>
        public static void GetHisTrend(CodeInfo codeInfo, long date)
        {
            if (codeInfo == null)
            {
                throw new ArgumentNullException("codeInfo");
            }

            var req = new Quote.Trend.ReqHisTrend(codeInfo, date);
            // Type 772 matches the number AnsHisTrend lists, and PrivateKey is the field
            // AnsHisTrend reads to build the head's snapshot.
            var askData = new AskData(new DataHead(772){PrivateKey = codeInfo});
            askData.AddRequest(req);
            askData.CalculateSize();

            GetAnswerData(askData);
        }

        /// <summary>
        /// 获取服务器时间
        /// </summary>
        public static void GetServerTime()
        {
            // A header-only request: no body is added, so CalculateSize covers no requests.
            var askData = new AskData(new DataHead(2306));
            askData.CalculateSize();
            GetAnswerData(askData);
        }

        /// <summary>
        /// 请求服务器计算数据
        /// </summary>
        /// <param name="codeInfo">代码</param>
        public static void GetServerCalc(CodeInfo codeInfo)
        {
            if (codeInfo == null)
            {
                throw new ArgumentNullException("codeInfo");
            }

            GetAnswerData(519, (IQuoteRequest)codeInfo);
        }

        /// <summary>
        /// 请求服务器计算数据
        /// </summary>
        /// <param name="codes">代码</param>
        public static void GetServerCalc(params CodeInfo[] codes)
        {
            if (codes == null)
            {
                throw new ArgumentNullException("codes");
            }
            // These checks are repeated by the IEnumerable overload of GetAnswerData, which
            // AsEnumerable selects for the array.
            if (codes.Length == 0 || Array.TrueForAll(codes, codeInfo => codeInfo == null))
            {
                throw new ArgumentException("codes");
            }

            GetAnswerData(519, codes.AsEnumerable());
        }

        /// <summary>
        /// 请求服务器计算数据
        /// </summary>
        /// <param name="codes">代码</param>
        public static void GetServerCalc(IEnumerable<CodeInfo> codes)
        {
            // Input checks are left to GetAnswerData(ushort, IEnumerable<CodeInfo>), which throws
            // on null, empty or all-null lists.
            GetAnswerData(519, codes);
        }

        /// <summary>
        /// 要求股票综合排名排序响应或者要求涨跌家数响应
        /// </summary>
        /// <param name="marketType">市场类型</param>
        /// <param name="count">返回数量</param>
        /// <param name="sortType">排序类型</param>
        public static void GetGeneralSortData(UInt16 marketType, short count,
            Quote.GeneralSort.ReqGeneralSort.SortTypeEnum sortType)
        {
            var request = new Quote.GeneralSort.ReqGeneralSort();
            request.MarketType = marketType;
            request.SortType = sortType;
            request.RequestCount = count;

            // CalculateSize runs after the request is added, as in the other helpers that build AskData.
            var askData = new AskData(new DataHead(517));
            askData.AddRequest(request);
            askData.CalculateSize();
            GetAnswerData(askData);
        }

        /// <summary>
        /// 要求当前特殊数据
        /// </summary>
        public static void GetFinanceData()
        {
            var request = new Quote.Finance.ReqCurrentFinanceData();
            // CalculateSize runs after the request is added here too.
            var askData = new AskData(new DataHead(2049));
            askData.AddRequest(request);
            askData.CalculateSize();
            GetAnswerData(askData);
        }

        //攻击事件响应，提供股票代码列表
        public static void Subscribe(params CodeInfo[] codes)
        {
            // A params call always uses append = false.
            Subscribe(codes, false);
        }

        /// <summary>
        /// 攻击事件响应，提供股票代码列表
        /// </summary>
        /// <param name="codes">代码</param>
        public static void Subscribe(IEnumerable<CodeInfo> codes, bool append = false)
        {
            if (codes == null)
            {
                throw new ArgumentNullException("codes");
            }
            // Once at least one code is present, null entries are still passed on to GetAskData.
            if (codes.Count() == 0 || Array.TrueForAll(codes.ToArray(), codeInfo => codeInfo == null))
            {
                throw new ArgumentException("codes");
            }

            // CodeInfo converts to IQuoteRequest, so the code list is passed as requests and no
            // PrivateKey is set.
            var askData = GetAskData(2561, codes);
            if (append)
            {
                // Option is set to 1 only when appending; otherwise it keeps AskData's default.
                askData.Option = 1;
            }

            GetAnswerData(askData);
        }

        public static void CancelSubsribeCode(UInt16 marketType)
        {
            // Sends the same message type as Subscribe, with an empty request list.
            var askData = GetAskData(2561, null);
            GetAnswerData(askData);
        }

        /// <summary>
        /// 请求当日成交队列价量
        /// </summary>
        /// <param name="codeInfo">代码</param>
        /// <param name="time">请求时间</param>
        /// <param name="offset">起始偏移</param>
        /// <param name="count">请求数量</param>
        public static void GetCurrDayTick(CodeInfo codeInfo, short time, short offset, short count)
        {
            if (codeInfo == null)
            {
                throw new ArgumentNullException("codeInfo");
            }
            // time, offset and count go into the request unchecked.
            var reqTicks = new Quote.StockTick.ReqCurrDayTick(codeInfo);
            reqTicks.Minute = time;
            reqTicks.Offset = offset;
            reqTicks.Count = count;

            //(1554/0x612) 当日逐笔成交单档成交量、档数汇
            GetAnswerData(1554, reqTicks);
        }

        /// <summary>
        /// 请求服务器计算的数据
        /// </summary>
        /// <param name="codeInfo">代码</param>
        public static void GetValueData(CodeInfo codeInfo)
        {
            if (codeInfo == null)
            {
                throw new ArgumentNullException("codeInfo");
            }

            GetAnswerData(1542, (IQuoteRequest)codeInfo);
        }

        /// <summary>
        /// A null list gives a header-only packet. CalculateSize runs after the loop, so the size
        /// covers whatever was added.
        /// </summary>
        private static AskData GetAskData(ushort type, IEnumerable<IQuoteRequest> requests)
        {
            var askData = new AskData(new DataHead(type));
            if (requests != null)
            {
                foreach (var req in requests)
                {
                    askData.AddRequest(req);
                }
            }

            askData.CalculateSize();

            return askData;
        }

        public static void GetAnswerData(ushort type, IEnumerable<CodeInfo> codes)
        {
            if (codes == null)
            {
                throw new ArgumentNullException("codes");
            }
            if (codes.Count() == 0 || Array.TrueForAll(codes.ToArray(), codeInfo => codeInfo == null))
            {
                throw new ArgumentException("codes");
            }

            var dataHead = new DataHead(type);
            // PrivateKey is set only when there is exactly one code. For example, [A] keys the
            // header with A, while [A, B] leaves it unset.
            if (codes.Count() == 1)
            {
                dataHead.PrivateKey = codes.First();
            }
            var askData = new AskData(dataHead);
            foreach (var code in codes)
            {
                askData.AddRequest(code);
            }
            askData.CalculateSize();
            GetAnswerData(askData);
        }

        public static void GetAnswerData(ushort type, IQuoteRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // The header is keyed by a bare CodeInfo or by a SingleCodeRequest's CodeInfo; any
            // other request type leaves PrivateKey unset.
            var dataHead = new DataHead(type);
            //设置私有数据
            if (request is CodeInfo)
            {
                dataHead.PrivateKey = request as CodeInfo;
            }
            else if (request is Quote.SingleCodeRequest)
            {
                var req = request as Quote.SingleCodeRequest;
                if (req != null)
                {
                    dataHead.PrivateKey = req.CodeInfo;
                }
            }

            var askData = new AskData(dataHead);
            askData.AddRequest(request);
            askData.CalculateSize();
            GetAnswerData(askData);
        }

        public static void GetAnswerData(AskData askData)
        {
            if (askData == null)
            {
                throw new ArgumentNullException("askData");
            }

            // A null session drops the packet silently. If the session exists but is not
            // connected, Connect is called and this packet is not written, so it has to be sent
            // again after connecting.
            var session = GetSession();
            if (session != null)
            {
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
            // Looked up from the ConnectionManager singleton on every send, under the name
            // artwork_quote.
            return ConnectionManager.Instance().GetSession("artwork_quote", "", false);
        }
    }
}
