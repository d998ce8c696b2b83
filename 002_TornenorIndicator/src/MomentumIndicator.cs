/*
 * Computes momentum, which is each close minus the close Lag bars earlier. It also computes a
 * simple moving average of that difference over MaPeriod bars, using TA-Lib's Sma. Both outputs
 * are padded with leading NaN values so that index i in each series lines up with bar i of the
 * collection. Lag and MaPeriod default to 12 and 6. The only constructor sets those defaults, so
 * other values must be assigned to the properties before Caculate.
 */
using Tornenor.Indicator.Core;
using Tornenor.Base.API;

namespace Tornenor.Indicator
{
    [Indicator("MTM", false)]
    public class MomentumIndicator : IndicatorBase
    {
        string _name;
        string _fullName;
        string _description;

        public MomentumIndicator(IBarCollection barCollection)
            : base(barCollection)
        {
            this.Lag = 12;
            this.MaPeriod = 6;

            // Both series are created once here and then filled by Caculate, which appends to
            // them.
            this._mtmSeries = new DataSeries();
            this._mtmMaSeries = new DataSeries();
        }

        [IndicatorParam]
        public int Lag
        {
            get;
            set;
        }

        [IndicatorParam]
        public int MaPeriod
        {
            get;
            set;
        }


        readonly DataSeries _mtmSeries;
        [IndicatorOut("MTM", "MTM", "#FFAFAFAF", IndicatorSharp.Line)]
        public ISeries MtmSeries
        {
            get { return this._mtmSeries; }
        }

        readonly DataSeries _mtmMaSeries;
        [IndicatorOut("MTMMA", "MTMMA", "#FFEBC005", IndicatorSharp.Line)]
        public ISeries MtmMaSeries
        {
            get { return this._mtmMaSeries; }
        }




        /// <summary>
        /// The first loop adds exactly Count entries: NaN for the first Lag bars, which have no
        /// earlier close, and close[i] - close[i - Lag] after that. With Lag 12, bar 12 gets
        /// close[12] - close[0].
        /// </summary>
        public override void Caculate()
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (i < Lag)
                    this._mtmSeries.Add(double.NaN);
                else
                    this._mtmSeries.Add(this.BarCollection.CloseDouble()[i] - this.BarCollection.CloseDouble()[i - Lag]);
            }

            int outBeg;
            int outNum;
            double[] outMTMMA = new double[this.Count];
            // Starting at Lag + MaPeriod - 1 keeps every averaging window clear of the leading
            // NaNs. For Count 100, Lag 12 and MaPeriod 6, the start is 17. TA-Lib's look-back of 5
            // leaves outBeg at 17 and outNum at 83, and the first value averages momentum at bars
            // 12 to 17. TA-Lib writes results from outMTMMA[0], which is why padding follows.
            TicTacTec.TA.Library.Core.RetCode _retCode = TicTacTec.TA.Library.Core.Sma(this.Lag + this.MaPeriod - 1, this.Count - 1, this._mtmSeries.Data, this.MaPeriod, out outBeg, out outNum, outMTMMA);
            // Handles too few bars. With Count 10 and the defaults, the start index 17 lies past
            // the end index 9, so there is no output. MTMMA then becomes Count NaNs while MTM
            // keeps its values.
            if ((_retCode != TicTacTec.TA.Library.Core.RetCode.Success) || (outNum == 0))
            {
                for (int i = 0; i < this.Count; i++)
                    this._mtmMaSeries.Add(double.NaN);

                return;
            }
            // outBeg NaNs plus outNum values gives Count entries, for example 17 + 83 = 100,
            // matching the MTM series index for index.
            for (int i = 0; i < outBeg; i++)
                this._mtmMaSeries.Add(double.NaN);
            for (int i = 0; i < outNum; i++)
                this._mtmMaSeries.Add(outMTMMA[i]);
        }



        /// <summary>
        /// 获取数量 (DataSeries成员)
        /// </summary>
        public override int Count
        {
            // Read from the bar collection on every access.
            get { return this.BarCollection.Count; }
        }

        double _last;
        /// <summary>
        /// 获取最后一个数据
        /// </summary>
        public override double Last
        {
            get
            {
                return _last;
            }
        }

        double[] _data;
        /// <summary>
        /// 获取数据
        /// </summary>
        public override double[] Data
        {
            get
            {
                return _data;
            }
        }

        double _first;
        /// <summary>
        /// 获取第一个元素
        /// </summary>
        public override double First
        {
            get
            {
                return _first;
            }
        }




        /// <summary>
        /// 名称 (IndicatorBase 成员)
        /// </summary>
        public override string Name
        {
            // The setter stores the value in _name, which starts as null.
            get { return this._name; }
            set { this._name = value; }
        }

        /// <summary>
        /// 全称 (IndicatorBase 成员)
        /// </summary>
        public override string FullName
        {
            get { return this._fullName; }
            set { this._fullName = value; }
        }

        /// <summary>
        /// 描述信息 (IndicatorBase 成员)
        /// </summary>
        public override string Description
        {
            get { return this._description; }
            set { this._description = value; }
        }
    }
}
