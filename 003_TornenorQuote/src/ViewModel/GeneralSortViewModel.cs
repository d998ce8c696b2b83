/*
 * Drives the combined ranking screen, made of nine GeneralSortControlViewModel tables with one per
 * ranking, each given a fixed title at construction. A DispatcherTimer created and started in the
 * constructor calls SendRequest every six seconds. SendRequest asks QuoteComm for ranking data,
 * using GetGeneralSortDataSp or GetGeneralSortData according to IsSp. GotGeneralSort takes an
 * AnsGeneralSort answer and picks one table by its SortType. It clears that table and adds a
 * GeneralSortModel row for each answer entry whose code is found in the QuoteCacheInstance
 * security cache. The timer keeps running until StopTimer is called.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Com.Tornenor.Net.Protocol.Quote.GeneralSort;
using GalaSoft.MvvmLight;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Quote.Core;
using Tornenor.Quote.Model;

namespace Tornenor.Quote.ViewModel
{
    /// <summary>
    /// 综合排序界面的数据控制
    /// </summary>
    [LifeCycle(LifeCycleType.Singleton)]
    internal class GeneralSortViewModel : ViewModelBase
    {
        /// <summary>
        /// 定时器
        /// </summary>
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// 涨幅控制
        /// </summary>
        private GeneralSortControlViewModel _riseViewModel;
        /// <summary>
        /// 跌幅控制
        /// </summary>
        private GeneralSortControlViewModel _downViewModel;
        /// <summary>
        /// 5分钟涨幅控制
        /// </summary>
        private GeneralSortControlViewModel _fiveMinuteRiseViewModel;
        /// <summary>
        /// 5分钟跌幅控制
        /// </summary>
        private GeneralSortControlViewModel _fiveMinuteDownViewModel;
        /// <summary>
        /// 振幅控制
        /// </summary>
        private GeneralSortControlViewModel _amplitudeViewModel;
        /// <summary>
        /// 量比控制
        /// </summary>
        private GeneralSortControlViewModel _volumeRatioViewModel;
        /// <summary>
        /// 委比前控制
        /// </summary>
        private GeneralSortControlViewModel _commissionRatioBeforeViewModel;
        /// <summary>
        /// 委比后控制
        /// </summary>
        private GeneralSortControlViewModel _commissionRatioBehindViewModel;
        /// <summary>
        /// 总金额控制
        /// </summary>
        private GeneralSortControlViewModel _totalAmountViewModel;
        /// <summary>
        /// 构造方法
        /// </summary>
        public GeneralSortViewModel()
        {
            // IsSp starts false, so unless a caller changes it, every tick sends the regular
            // request.
            IsSp = false;
            // All nine tables are created here, each with its own empty DataList, so
            // GotGeneralSort can clear and fill them without null checks.
            RiseViewModel=new GeneralSortControlViewModel
                              {
                                  Title = "今日涨幅排名"
                              };
            FiveMinuteRiseViewModel = new GeneralSortControlViewModel
            {
                Title = "5分钟涨幅排名"
            };
            DownViewModel = new GeneralSortControlViewModel
            {
                Title = "今日跌幅排名"
            };
            FiveMinuteDownViewModel = new GeneralSortControlViewModel
            {
                Title = "5分钟跌幅排名"
            };
            // Titles are set once here and never changed by this class; GotGeneralSort only
            // touches each table's DataList.
            AmplitudeViewModel = new GeneralSortControlViewModel
            {
                Title = "今日振幅排名"
            };
            VolumeRatioViewModel = new GeneralSortControlViewModel
            {
                Title = "今日量比排名"
            };
            CommissionRatioBeforeViewModel = new GeneralSortControlViewModel
            {
                Title = "今日委比前排名"
            };
            CommissionRatioBehindViewModel = new GeneralSortControlViewModel
            {
                Title = "今日委比后排名"
            };
            TotalAmountViewModel = new GeneralSortControlViewModel
            {
                Title = "今日总金额排名"
            };

            // The interval is six seconds (0 hours, 0 minutes, 6 seconds). No request is sent at
            // construction, so the tables stay empty until the first tick, unless SendRequest is
            // called directly.
            _timer = new DispatcherTimer
                         {
                             Interval = new TimeSpan(0, 0, 6)
                         };
            // DispatcherTimer raises Tick on the dispatcher of the thread that created it, so
            // Timer_Tick runs on the same thread as this constructor.
            _timer.Tick += Timer_Tick;
            // Because the timer starts inside the constructor, creating this view model begins
            // periodic requests. StopTimer is the only member here that halts them.
            _timer.Start();
        }

        /// <summary>
        /// 是否是精灵端
        /// </summary>
        public bool IsSp { get; set; }

        /// <summary>
        /// 涨幅控制
        /// </summary>
        public GeneralSortControlViewModel RiseViewModel
        {
            // The nine table properties notify when replaced, but GotGeneralSort never replaces
            // them; it edits each table's DataList in place.
            get { return _riseViewModel; }
            set
            {
                _riseViewModel = value;
                RaisePropertyChanged("RiseViewModel");
            }
        }

        /// <summary>
        /// 5分钟涨幅控制
        /// </summary>
        public GeneralSortControlViewModel FiveMinuteRiseViewModel
        {
            get { return _fiveMinuteRiseViewModel; }
            set
            {
                _fiveMinuteRiseViewModel = value;
                RaisePropertyChanged("FiveMinuteRiseViewModel");
            }
        }

        /// <summary>
        /// 跌幅控制
        /// </summary>
        public GeneralSortControlViewModel DownViewModel
        {
            get { return _downViewModel; }
            set
            {
                _downViewModel = value;
                RaisePropertyChanged("DownViewModel");
            }
        }

        /// <summary>
        /// 5分钟跌幅控制
        /// </summary>
        public GeneralSortControlViewModel FiveMinuteDownViewModel
        {
            get { return _fiveMinuteDownViewModel; }
            set
            {
                _fiveMinuteDownViewModel = value;
                RaisePropertyChanged("FiveMinuteDownViewModel");
            }
        }

        /// <summary>
        /// 振幅控制
        /// </summary>
        public GeneralSortControlViewModel AmplitudeViewModel
        {
            get { return _amplitudeViewModel; }
            set
            {
                _amplitudeViewModel = value;
                RaisePropertyChanged("AmplitudeViewModel");
            }
        }

        /// <summary>
        /// 量比控制
        /// </summary>
        public GeneralSortControlViewModel VolumeRatioViewModel
        {
            get { return _volumeRatioViewModel; }
            set
            {
                _volumeRatioViewModel = value;
                RaisePropertyChanged("VolumeRatioViewModel");
            }
        }

        /// <summary>
        /// 委比前控制
        /// </summary>
        public GeneralSortControlViewModel CommissionRatioBeforeViewModel
        {
            get { return _commissionRatioBeforeViewModel; }
            set
            {
                _commissionRatioBeforeViewModel = value;
                RaisePropertyChanged("CommissionRatioBeforeViewModel");
            }
        }

        /// <summary>
        /// 委比后控制
        /// </summary>
        public GeneralSortControlViewModel CommissionRatioBehindViewModel
        {
            get { return _commissionRatioBehindViewModel; }
            set
            {
                _commissionRatioBehindViewModel = value;
                RaisePropertyChanged("CommissionRatioBehindViewModel");
            }
        }

        /// <summary>
        /// 总金额控制
        /// </summary>
        public GeneralSortControlViewModel TotalAmountViewModel
        {
            get { return _totalAmountViewModel; }
            set
            {
                _totalAmountViewModel = value;
                RaisePropertyChanged("TotalAmountViewModel");
            }
        }

        /// <summary>
        /// 定时器刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Each tick only sends a request and neither waits for nor applies a reply; filling
            // the tables is left to GotGeneralSort.
            SendRequest();
        }

        /// <summary>
        /// 关闭定时器
        /// </summary>
        public void StopTimer()
        {
            // Stopping the timer does not clear the tables, so the last rows received stay
            // visible. No member of this class calls Start again afterwards.
            _timer.Stop();
        }

        /// <summary>
        /// 发送请求
        /// </summary>
        public void SendRequest()
        {
            // For example, with IsSp true, each six-second tick calls GetGeneralSortDataSp.
            // Setting it back to false switches the very next tick to GetGeneralSortData, with no
            // restart needed.
            if (IsSp)
            {
                // The request kind is chosen per call, and nothing here records which kind
                // produced an answer later passed to GotGeneralSort.
                QuoteComm.Instance().GetGeneralSortDataSp();
            }
            else
            {
                QuoteComm.Instance().GetGeneralSortData();
            }
        }

        /// <summary>
        /// 获得综合排序数据
        /// </summary>
        /// <param name="answerData">服务端应答数据</param>
        public void GotGeneralSort(AnsGeneralSort answerData)
        {
            // SortType selects at most one of the nine tables. The handled values are 1, 2, 4, 8,
            // 16, 32, 64, 128 and 256.
            switch (answerData.SortType)
            {
                // Type 1 fills RiseViewModel. Every case follows the same steps: clear the table,
                // look up each entry's code in the cache, skip entries with no cached security,
                // and add one row per hit in answer order.
                case 1:
                    #region 涨幅
                    // Clearing first means the table shows only this answer's rows. An answer with
                    // no entries leaves the table empty rather than keeping the previous rows.
                    RiseViewModel.DataList.Clear();
                    // If SortData is null, the foreach throws after the Clear, leaving this table
                    // empty.
                    foreach (GeneralSortData generalSortData in answerData.SortData)
                    {
                        // Rows are built mostly from the cached Security: the name, code, latest
                        // price and previous close come from the cache, and only
                        // generalSortData.Value comes from the answer.
                        Security security =
                            QuoteCacheInstance.Instance().GetSecurity(generalSortData.CodeInfo.Code);
                        // A code missing from the cache is dropped without notice, so a table can
                        // hold fewer rows than the answer had entries. For example, 10 entries
                        // with 2 unknown codes give 8 rows.
                        if (security != null)
                        {
                            // ValueOne is the latest price, shown as "-" when NewPrice is 0, and
                            // its colour is still computed from NewPrice and PrevClose in that
                            // case. ValueTwo is the ranked figure from the answer, formatted and
                            // coloured as a rise/down percentage.
                            var model = new GeneralSortModel
                                            {
                                                CodeName = security.StockName,
                                                Code = security.Code,
                                                ValueOne = security.CurrentTick.NewPrice == 0
                                                               ? "-"
                                                               : CommonUtil.FormatPrice(
                                                                   security.CurrentTick.NewPrice, security),
                                                ValueOneColor =
                                                    QuoteUtil.GetPriceColor(security.CurrentTick.NewPrice,
                                                                            security.PrevClose),
                                                ValueTwo =
                                                    QuoteUtil.GetPriceRiseDownPer(generalSortData.Value),
                                                ValueTwoColor =
                                                    QuoteUtil.GetPriceRiseDownPerColor(generalSortData.Value)
                                            };
                            // Each Add raises a collection change on the bound DataList. WPF
                            // expects changes to a bound ObservableCollection on the UI thread, so
                            // GotGeneralSort should be called on that thread.
                            RiseViewModel.DataList.Add(model);
                        }
                    }
                    #endregion
                    // Each case ends with break after its loop, so only one table changes per
                    // answer.
                    break;
                // Type 2 fills DownViewModel with exactly the row layout used for type 1; only the
                // target table differs.
                case 2:
                    #region 跌幅
                    DownViewModel.DataList.Clear();
                    foreach (GeneralSortData generalSortData in answerData.SortData)
                    {
                        Security security =
                            QuoteCacheInstance.Instance().GetSecurity(generalSortData.CodeInfo.Code);
                        if (security != null)
                        {
                            // This initializer is identical to the rise table's, so any change to
                            // how price or percentage cells are built has to be repeated in each
                            // case that shares it.
                            var model = new GeneralSortModel
                            {
                                CodeName = security.StockName,
                                Code = security.Code,
                                ValueOne = security.CurrentTick.NewPrice == 0
                                               ? "-"
                                               : CommonUtil.FormatPrice(
                                                   security.CurrentTick.NewPrice, security),
                                ValueOneColor =
                                    QuoteUtil.GetPriceColor(security.CurrentTick.NewPrice,
                                                            security.PrevClose),
                                ValueTwo =
                                    QuoteUtil.GetPriceRiseDownPer(generalSortData.Value),
                                ValueTwoColor =
                                    QuoteUtil.GetPriceRiseDownPerColor(generalSortData.Value)
                            };
                            DownViewModel.DataList.Add(model);
                        }
                    }
                    #endregion
                    break;
                // Type 4 fills FiveMinuteRiseViewModel, again formatting Value as a rise/down
                // percentage with no special case for 0.
                case 4:
                    #region 5分钟涨幅
                    FiveMinuteRiseViewModel.DataList.Clear();
                    foreach (GeneralSortData generalSortData in answerData.SortData)
                    {
                        Security security =
                            QuoteCacheInstance.Instance().GetSecurity(generalSortData.CodeInfo.Code);
                        if (security != null)
                        {
                            // The left-hand value in this table is still the latest price from the
                            // cache; only ValueTwo carries the ranked figure from the answer.
                            var model = new GeneralSortModel
                            {
                                CodeName = security.StockName,
                                Code = security.Code,
                                ValueOne = security.CurrentTick.NewPrice == 0
                                               ? "-"
                                               : CommonUtil.FormatPrice(
                                                   security.CurrentTick.NewPrice, security),
                                ValueOneColor =
                                    QuoteUtil.GetPriceColor(security.CurrentTick.NewPrice,
                                                            security.PrevClose),
                                ValueTwo =
                                    QuoteUtil.GetPriceRiseDownPer(generalSortData.Value),
                                ValueTwoColor =
                                    QuoteUtil.GetPriceRiseDownPerColor(generalSortData.Value)
                            };
                            FiveMinuteRiseViewModel.DataList.Add(model);
                        }
                    }
                    #endregion
                    break;
                // Type 8 fills FiveMinuteDownViewModel with the same layout as types 1, 2 and 4.
                case 8:
                    #region 5分钟跌幅
                    FiveMinuteDownViewModel.DataList.Clear();
                    foreach (GeneralSortData generalSortData in answerData.SortData)
                    {
                        Security security =
                            QuoteCacheInstance.Instance().GetSecurity(generalSortData.CodeInfo.Code);
                        if (security != null)
                        {
                            var model = new GeneralSortModel
                            {
                                CodeName = security.StockName,
                                Code = security.Code,
                                ValueOne = security.CurrentTick.NewPrice == 0
                                               ? "-"
                                               : CommonUtil.FormatPrice(
                                                   security.CurrentTick.NewPrice, security),
                                ValueOneColor =
                                    QuoteUtil.GetPriceColor(security.CurrentTick.NewPrice,
                                                            security.PrevClose),
                                ValueTwo =
                                    QuoteUtil.GetPriceRiseDownPer(generalSortData.Value),
                                ValueTwoColor =
                                    QuoteUtil.GetPriceRiseDownPerColor(generalSortData.Value)
                            };
                            FiveMinuteDownViewModel.DataList.Add(model);
                        }
                    }
                    #endregion
                    break;
                // Type 16 fills CommissionRatioBeforeViewModel. Unlike types 1 to 8, a Value of
                // exactly 0 is shown as "-" instead of being formatted, while ValueTwoColor is
                // still computed from that 0.
                case 16:
                    #region 委比前
                    // The clear happens before the loop even when every entry is then skipped, so
                    // an answer whose codes are all unknown empties this table.
                    CommissionRatioBeforeViewModel.DataList.Clear();
                    foreach (GeneralSortData generalSortData in answerData.SortData)
                    {
                        Security security =
                            QuoteCacheInstance.Instance().GetSecurity(generalSortData.CodeInfo.Code);
                        if (security != null)
                        {
                            var model = new GeneralSortModel
                            {
                                CodeName = security.StockName,
                                Code = security.Code,
                                ValueOne = security.CurrentTick.NewPrice == 0
                                               ? "-"
                                               : CommonUtil.FormatPrice(
                                                   security.CurrentTick.NewPrice, security),
                                ValueOneColor =
                                    QuoteUtil.GetPriceColor(security.CurrentTick.NewPrice,
                                                            security.PrevClose),
                                ValueTwo =
                                    generalSortData.Value == 0
                                        ? "-"
                                        : QuoteUtil.GetPriceRiseDownPer(generalSortData.Value),
                                ValueTwoColor =
                                    QuoteUtil.GetPriceRiseDownPerColor(generalSortData.Value)
                            };
                            CommissionRatioBeforeViewModel.DataList.Add(model);
                        }
                    }
                    #endregion
                    break;
                // Type 32 fills CommissionRatioBehindViewModel and, like type 16, shows "-" when
                // Value is 0.
                case 32:
                    #region 委比后
                    CommissionRatioBehindViewModel.DataList.Clear();
                    foreach (GeneralSortData generalSortData in answerData.SortData)
                    {
                        Security security =
                            QuoteCacheInstance.Instance().GetSecurity(generalSortData.CodeInfo.Code);
                        if (security != null)
                        {
                            var model = new GeneralSortModel
                            {
                                CodeName = security.StockName,
                                Code = security.Code,
                                ValueOne = security.CurrentTick.NewPrice == 0
                                               ? "-"
                                               : CommonUtil.FormatPrice(
                                                   security.CurrentTick.NewPrice, security),
                                ValueOneColor =
                                    QuoteUtil.GetPriceColor(security.CurrentTick.NewPrice,
                                                            security.PrevClose),
                                ValueTwo =
                                    generalSortData.Value == 0
                                        ? "-"
                                        : QuoteUtil.GetPriceRiseDownPer(generalSortData.Value),
                                ValueTwoColor =
                                    QuoteUtil.GetPriceRiseDownPerColor(generalSortData.Value)
                            };
                            CommissionRatioBehindViewModel.DataList.Add(model);
                        }
                    }
                    #endregion
                    break;
                // Type 64 fills AmplitudeViewModel and formats Value through the same percentage
                // helper as the rise and fall tables, with no special case for 0.
                case 64:
                    #region 振幅
                    AmplitudeViewModel.DataList.Clear();
                    foreach (GeneralSortData generalSortData in answerData.SortData)
                    {
                        Security security =
                            QuoteCacheInstance.Instance().GetSecurity(generalSortData.CodeInfo.Code);
                        if (security != null)
                        {
                            var model = new GeneralSortModel
                            {
                                CodeName = security.StockName,
                                Code = security.Code,
                                ValueOne = security.CurrentTick.NewPrice == 0
                                               ? "-"
                                               : CommonUtil.FormatPrice(
                                                   security.CurrentTick.NewPrice, security),
                                ValueOneColor =
                                    QuoteUtil.GetPriceColor(security.CurrentTick.NewPrice,
                                                            security.PrevClose),
                                ValueTwo =
                                    QuoteUtil.GetPriceRiseDownPer(generalSortData.Value),
                                ValueTwoColor =
                                    QuoteUtil.GetPriceRiseDownPerColor(generalSortData.Value)
                            };
                            AmplitudeViewModel.DataList.Add(model);
                        }
                    }
                    #endregion
                    break;
                // Type 128 fills VolumeRatioViewModel. Here GetLiangBi formats Value instead of
                // the percentage helper, and 0 shows as "-". ValueTwoColor is one brush looked up
                // by resource key, the same for every row, and does not depend on Value.
                case 128:
                    #region 量比
                    // Rows in this table still get their own PrevClose-based colour in
                    // ValueOneColor, even though ValueTwoColor is fixed.
                    VolumeRatioViewModel.DataList.Clear();
                    foreach (GeneralSortData generalSortData in answerData.SortData)
                    {
                        Security security =
                            QuoteCacheInstance.Instance().GetSecurity(generalSortData.CodeInfo.Code);
                        if (security != null)
                        {
                            // If the resource lookup returns anything that is not a Brush, the as
                            // cast yields null and this row's ValueTwoColor is null.
                            var model = new GeneralSortModel
                            {
                                CodeName = security.StockName,
                                Code = security.Code,
                                ValueOne = security.CurrentTick.NewPrice == 0
                                               ? "-"
                                               : CommonUtil.FormatPrice(
                                                   security.CurrentTick.NewPrice, security),
                                ValueOneColor =
                                    QuoteUtil.GetPriceColor(security.CurrentTick.NewPrice,
                                                            security.PrevClose),
                                ValueTwo =
                                    generalSortData.Value == 0
                                        ? "-"
                                        : QuoteUtil.GetLiangBi(generalSortData.Value),
                                ValueTwoColor =
                                    CoreResource.FindRsource("QuoteValueBrush") as Brush
                            };
                            VolumeRatioViewModel.DataList.Add(model);
                        }
                    }
                    #endregion
                    break;
                // Type 256 fills TotalAmountViewModel. Value goes to GetTotalMoney together with
                // 100 and "-", and its colour is another fixed brush resource shared by every row.
                case 256:
                    #region 总金额排名
                    TotalAmountViewModel.DataList.Clear();
                    foreach (GeneralSortData generalSortData in answerData.SortData)
                    {
                        Security security =
                            QuoteCacheInstance.Instance().GetSecurity(generalSortData.CodeInfo.Code);
                        if (security != null)
                        {
                            // ValueOne here is still the latest price, not the amount; the amount
                            // appears only in ValueTwo.
                            var model = new GeneralSortModel
                                            {
                                                CodeName = security.StockName,
                                                Code = security.Code,
                                                ValueOne = security.CurrentTick.NewPrice == 0
                                                               ? "-"
                                                               : CommonUtil.FormatPrice(
                                                                   security.CurrentTick.NewPrice, security),
                                                ValueOneColor =
                                                    QuoteUtil.GetPriceColor(security.CurrentTick.NewPrice,
                                                                            security.PrevClose),
                                                ValueTwo =
                                                    QuoteUtil.GetTotalMoney(generalSortData.Value, 100,@"-"),
                                                ValueTwoColor =
                                                    CoreResource.FindRsource("QuoteValueYellowBrush") as Brush
                                            };
                            // Rows are added in answer order, so the order shown is the order of
                            // SortData, with no sorting in this class.
                            TotalAmountViewModel.DataList.Add(model);
                        }
                    }
                    #endregion
                    // There is no default case: a SortType outside the listed values returns
                    // without touching any table, so all nine keep their previous rows.
                    break;
            }
        }
    }
}
