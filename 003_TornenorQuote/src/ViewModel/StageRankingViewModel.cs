/*
 * Ranks every non-index security of one market over a date range by open, close, high, low,
 * change, volume, amount, turnover and amplitude. Candle data is fetched one security at a time.
 * StartDownLoadData or ReStartDownLoadData requests the first code, each reply must be passed to
 * GotCandle, and ContinueDownLoadData then requests the next code. After the last code,
 * ContinueDownLoadData refreshes DataList on the UI thread and writes all candle lists to a cache
 * file for the market type. A later start reuses that file when its entry count matches the code
 * list. DealData pairs CodeList[i] with _candleListArry[i], so replies must be added in the order
 * the codes were requested.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Tornenor.Base.Common;
using Tornenor.Base.Util;
using Tornenor.Quote.Core;
using Tornenor.Quote.Model;
using System.Globalization;

namespace Tornenor.Quote.ViewModel
{
    public class StageRankingViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private string _showStartEndDateText;
        public string ShowStartEndDateText
        {
            get
            {
                return _showStartEndDateText;
            }
            set
            {
                _showStartEndDateText = value;
                this.RaisePropertyChanged("ShowStartEndDateText");
            }
        }

        private ObservableCollection<StageRankingModel> _dataList;
        public ObservableCollection<StageRankingModel> DataList
        {
            get
            {
                return _dataList;
            }
            set
            {
                _dataList = value;
                this.RaisePropertyChanged("DataList");
            }
        }

        /// <summary>
        /// Non-index securities of the current market. Each one's position must match its candle
        /// list's position in _candleListArry.
        /// </summary>
        private List<Security> _codeList;
        public List<Security> CodeList
        {
            get
            {
                return _codeList;
            }
            set
            {
                _codeList = value;
            }
        }

        /// <summary>
        /// Position in CodeList of the security whose candles were last requested.
        /// </summary>
        private int _curIndex;
        public int CurIndex
        {
            get
            {
                return _curIndex;
            }
            set
            {
                _curIndex = value;
            }
        }

        /// <summary>
        /// StartDate and EndDate are compared directly with the values in CandleList.Dates, so they
        /// must use the same encoding.
        /// </summary>
        private long _startDate;
        public long StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                _startDate = value;
            }
        }

        private long _endDate;
        public long EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                _endDate = value;
            }
        }

        /// <summary>
        /// Filled in request order by GotCandle, or loaded whole from the cache file.
        /// </summary>
        private List<CandleList> _candleListArry;//K线数据数据

        private readonly string _kLineDataDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Tornenor/AppData/";
        /// <summary>
        /// Each market type has its own cache file, chosen in SetMarketType.
        /// </summary>
        private string _kLineDataFilePath;

        /// <summary>
        /// When true, finishing the download only rewrites the cache and leaves DataList unchanged.
        /// </summary>
        private bool _isReDownLoadData { get; set; } //是否重新下载K线数据
        private int _marketType { get; set; } //快照类型【0：A股，1：现货】

        public StageRankingViewModel()
        {
            DataList = new ObservableCollection<StageRankingModel>();
            CodeList = new List<Security>();
            CurIndex = 0;
            _marketType = 0;
            _candleListArry = new List<CandleList>();
            _kLineDataFilePath = _kLineDataDirectoryPath + "KLine.dat";
            _isReDownLoadData = false;
        }

        /// <summary>
        /// 设置市场类型
        /// </summary>
        /// <param name="type"></param>
        public void SetMarketType(int type)
        {
            // Any value other than 0 or 1 leaves the file path unchanged. StartDownLoadData then
            // finds no source list and keeps the current CodeList.
            _marketType = type;
            switch (_marketType)
            {
                case 0:
                    _kLineDataFilePath = _kLineDataDirectoryPath + "KLine.dat";
                    break;

                case 1:
                    _kLineDataFilePath = _kLineDataDirectoryPath + "SpKLine.dat";
                    break;
            }
        }

        public void Init(long startDate, long endDate)
        {
            StartDate = startDate;
            EndDate = endDate;
            // Sets the date range used by DealData and the header text. Call it before results are
            // computed.
            ShowStartEndDateText = $"阶段排名   时间: 从{CommonUtil.FormatDate(StartDate)}到{CommonUtil.FormatDate(EndDate)}";
        }

        public void StartDownLoadData()
        {
            List<Security> srcList = null;
            // Market 1 reads the source list stored under key 4610, and market 0 reads the one
            // under 4609. If the key is missing, CodeList is left as it is.
            if (_marketType == 1 && QuoteCacheInstance.Instance().InitSecurities.ContainsKey(4610))
            {
                srcList = QuoteCacheInstance.Instance().InitSecurities[4610];
            }
            else if (_marketType == 0 && QuoteCacheInstance.Instance().InitSecurities.ContainsKey(4609))
            {
                srcList = QuoteCacheInstance.Instance().InitSecurities[4609];
            }

            if (srcList != null)
            {
                // CodeList is rebuilt only when its count differs from the source count. Index
                // securities are left out.
                if (CodeList.Count != srcList.Count)
                {
                    CodeList.Clear();
                    foreach (var item in srcList)
                    {
                        if (!item.IsIndex())
                        {
                            CodeList.Add(item);
                        }
                    }
                }
            }

            // With no securities there is nothing to request, and CodeList[0] below would fail.
            if (CodeList.Count == 0) return;

            if (File.Exists(_kLineDataFilePath))
            {
                //原来已存储过K线数据
                FileStream fs = new FileStream(_kLineDataFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                fs.Position = 0;
                BinaryFormatter bf = new BinaryFormatter();
                // The binder limits which types the cache may contain. Any other type throws
                // SerializationException out of this method.
                bf.Binder = new CandleCacheBinder();
                _candleListArry.Clear();
                _candleListArry = (List<CandleList>)bf.Deserialize(fs);
                fs.Close();

                // The cache is accepted on count alone: one candle list per current security is
                // taken as a match.
                if (CodeList.Count == _candleListArry.Count)
                {
                    //原来数据与现在数据一样，直接展示
                    DealData();
                    return;
                }
                else
                {
                    //原来数据与现在数据不一样，需要重新下载
                    File.Delete(_kLineDataFilePath);//删除文件

                    _isReDownLoadData = false;//不是重新下载
                    CurIndex = 0;
                    _candleListArry.Clear();
                    // Every request, here and in ContinueDownLoadData, uses these same three
                    // trailing arguments.
                    QuoteComm.Instance().GetCandleData(CodeList[CurIndex], 1200, 16, 0);
                }
            }
            else
            {
                //没有存储过数据，下载
                _isReDownLoadData = false;//不是重新下载
                CurIndex = 0;
                _candleListArry.Clear();
                QuoteComm.Instance().GetCandleData(CodeList[CurIndex], 1200, 16, 0);
            }
        }

        /// <summary>
        /// Always downloads afresh, even when a matching cache exists. The flag set below means
        /// completion only rewrites the cache and does not refresh DataList.
        /// </summary>
        public void ReStartDownLoadData()
        {
            List<Security> srcList = null;
            if (_marketType == 1 && QuoteCacheInstance.Instance().InitSecurities.ContainsKey(4610))
            {
                srcList = QuoteCacheInstance.Instance().InitSecurities[4610];
            }
            else if (_marketType == 0 && QuoteCacheInstance.Instance().InitSecurities.ContainsKey(4609))
            {
                srcList = QuoteCacheInstance.Instance().InitSecurities[4609];
            }

            if (srcList != null)
            {
                if (CodeList.Count != srcList.Count)
                {
                    CodeList.Clear();
                    foreach (var item in srcList)
                    {
                        if (!item.IsIndex())
                        {
                            CodeList.Add(item);
                        }
                    }
                }
            }

            if (CodeList.Count == 0) return;

            _isReDownLoadData = true;//是重新下载
            CurIndex = 0;
            _candleListArry.Clear();
            QuoteComm.Instance().GetCandleData(CodeList[CurIndex], 1200, 16, 0);
        }

        /// <summary>
        /// Moves to the next code, or finishes after the last one. With three codes, calls at
        /// indexes 0 and 1 request codes 1 and 2, and the call at index 2 finishes. GotCandle for
        /// the current code must run before this call, so the last list is included in the saved
        /// file.
        /// </summary>
        public void ContinueDownLoadData()
        {
            if (CurIndex < CodeList.Count - 1)
            {
                CurIndex++;
                QuoteComm.Instance().GetCandleData(CodeList[CurIndex], 1200, 16, 0);
            }
            else
            {
                if (!_isReDownLoadData) //不是重新下载
                {
                    // DealData fills an ObservableCollection, so it is run through the dispatcher
                    // on the UI thread.
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(new Action(this.DealData));
                }

                if (!Directory.Exists(_kLineDataDirectoryPath))
                {
                    Directory.CreateDirectory(_kLineDataDirectoryPath);
                }

                // FileMode.Create overwrites any earlier cache with the full list.
                FileStream fs = new FileStream(_kLineDataFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(fs, _candleListArry);
                fs.Close();
            }
        }

        /// <summary>
        /// The list is appended without checking its code, so the order of calls is what links it
        /// to a CodeList entry.
        /// </summary>
        public void GotCandle(CandleList candleList)
        {
            _candleListArry.Add(candleList);
        }

        private void DealData()
        {
            // Shows nothing until one candle list exists for each security, for example while a
            // download is still partial.
            if (CodeList.Count != _candleListArry.Count)
            {
                return;
            }

            DataList.Clear();
            for (int i = 0; i < _candleListArry.Count; i++)
            {
                CandleList candleList = _candleListArry[i];
                // A security with no candles gets no row, so DataList can hold fewer rows than
                // CodeList.
                if (candleList.Dates.Length == 0)
                    continue;

                StageRankingModel model = new StageRankingModel();
                model.Code = CodeList[i].Code;
                model.CodeName = CodeList[i].StockName;

                int startIndex = GetStartIndex(candleList);
                model.StartDate = candleList.Dates[startIndex].ToString(CultureInfo.InvariantCulture);
                double startOpenPrice = candleList.Opens[startIndex];
                model.OpenPrice = CommonUtil.FormatPrice(startOpenPrice, CodeList[i]);
                // The open, close, high and low are coloured against the security's PrevClose,
                // while the change below is coloured against the period's opening price.
                model.OpenPriceColor = QuoteUtil.GetPriceColor(startOpenPrice, CodeList[i].PrevClose);

                int endIndex = GetEndIndex(startIndex, candleList);
                model.EndDate = candleList.Dates[endIndex].ToString(CultureInfo.InvariantCulture);
                double endClosePrice = candleList.Closes[endIndex];
                model.ClosePrice = CommonUtil.FormatPrice(endClosePrice, CodeList[i]);
                model.ClosePriceColor = QuoteUtil.GetPriceColor(endClosePrice, CodeList[i].PrevClose);

                // Uses the same start-to-end span as the sums, with an end argument one past
                // endIndex.
                double highPrice = candleList.GetHighestPrice(startIndex, endIndex + 1);
                model.HighPrice = CommonUtil.FormatPrice(highPrice, CodeList[i]);
                model.HighPriceColor = QuoteUtil.GetPriceColor(highPrice, CodeList[i].PrevClose);

                double lowPrice = candleList.GetLowestPrice(startIndex, endIndex + 1);
                model.LowPrice = CommonUtil.FormatPrice(lowPrice, CodeList[i]);
                model.LowPriceColor = QuoteUtil.GetPriceColor(lowPrice, CodeList[i].PrevClose);

                // The change is the move from the first selected candle's open to the last
                // selected candle's close.
                model.RiseDownPer = QuoteUtil.GetPriceRiseDownPer(endClosePrice, startOpenPrice, "-");
                model.RiseDownPerColor = QuoteUtil.GetPriceColor(endClosePrice, startOpenPrice);

                model.TotalHandValue = GetTotalHand(candleList, startIndex, endIndex);
                model.TotalHand = QuoteUtil.DealCount(model.TotalHandValue, 0, "-");
                model.TotalMoneyValue = GetTotalMoney(candleList, startIndex, endIndex);
                model.TotalMoney = QuoteUtil.DealCount(model.TotalMoneyValue, 2, "-");
                // Turnover is found from the summed volume multiplied by the current tick's Hand
                // value, measured against CurrencyShare.
                model.ChangeHand = QuoteUtil.GetHuanShou(CodeList[i].CurrencyShare, model.TotalHandValue * CodeList[i].CurrentTick.Hand, "-");
                model.Zhenfu = QuoteUtil.GetZF(highPrice, lowPrice, lowPrice, "-");

                DataList.Add(model);
            }
        }

        /// <summary>
        /// 统计总手
        /// </summary>
        /// <param name="candleList"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <returns></returns>
        private double GetTotalHand(CandleList candleList, int startIndex, int endIndex)
        {
            double totalHand = 0.0;
            // Both ends are included. With start 2 and end 4, Vols[2], Vols[3] and Vols[4] are
            // summed.
            for (int i = startIndex; i <= endIndex; i++)
            {
                totalHand += candleList.Vols[i];
            }

            return totalHand;
        }

        /// <summary>
        /// 统计总金额
        /// </summary>
        /// <param name="candleList"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <returns></returns>
        private double GetTotalMoney(CandleList candleList, int startIndex, int endIndex)
        {
            double totalMoney = 0.0;
            // Sums Amounts over the same inclusive range as GetTotalHand.
            for (int i = startIndex; i <= endIndex; i++)
            {
                totalMoney += candleList.Amounts[i];
            }

            return totalMoney;
        }

        /// <summary>
        /// 获取起始日期对应的下标
        /// </summary>
        /// <param name="candleList"></param>
        /// <returns></returns>
        private int GetStartIndex(CandleList candleList)
        {
            // Returns the first candle dated on or after StartDate. With Dates [5, 6, 8],
            // StartDate 7 gives 2. When every candle is earlier, it falls back to index 0.
            for (int i = 0; i < candleList.ItemCount; i++)
            {
                if (candleList.Dates[i] >= StartDate)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// 获取截止日期对应的下标
        /// </summary>
        /// <param name="candleList"></param>
        /// <returns></returns>
        private int GetEndIndex(int start, CandleList candleList)
        {
            // Last candle on or before EndDate, but never before start; if none is later, the last
            // candle is used.
            for (int i = start; i < candleList.ItemCount; i++)
            {
                // With Dates [5, 6, 8, 9] and start 0, EndDate 7 gives 1, EndDate 8 gives 2 and
                // EndDate 10 gives 3. With start 2 and EndDate 7, the result is 2, because i
                // equals start.
                if (candleList.Dates[i] >= EndDate)
                {
                    return (candleList.Dates[i] > EndDate && i > start) ? i - 1 : i;
                }
            }

            return candleList.ItemCount - 1;
        }

        /// <summary>
        /// 只允许K线缓存中的类型被反序列化
        /// </summary>
        private sealed class CandleCacheBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Passing false means an unresolvable name yields null, which leads to the same
                // exception as a rejected type.
                var type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null && IsAllowed(type))
                {
                    return type;
                }
                throw new SerializationException("Unexpected type in K-line cache: " + typeName);
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are allowed when their element type is allowed, so double[] passes.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                // The only generic type accepted is List<>, and its type argument must pass the
                // same test. Under that rule List<CandleList> passes and any Dictionary is
                // rejected.
                if (type.IsGenericType)
                {
                    return type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(IsAllowed);
                }
                // Also accepted are primitives, string, decimal, DateTime and any type from the
                // assembly that defines CandleList.
                return type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                       || type.Assembly == typeof(CandleList).Assembly;
            }
        }
    }
}
