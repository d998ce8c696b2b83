/*
 * Computes the rate of change of closing prices over Period bars with TA-Lib's Roc. It then takes
 * a simple moving average of that series over MaPeriod bars; the defaults are 12 and 6. Caculate
 * appends outBeg NaNs followed by the TA-Lib results to each series, so entries line up with bars.
 * When the Roc call fails or yields nothing, SetNaN fills both series with Count NaNs instead.
 */
using Tornenor.Indicator.Core;
using Tornenor.Base.API;

namespace Tornenor.Indicator
{
    [Indicator("ROC", false)]
    public class RateOfChangeIndicator : IndicatorBase
    {
        string _name;
        string _fullName;
        string _description;

        public RateOfChangeIndicator(IBarCollection barCollection)
            : base(barCollection)
        {
            this.Period = 12;
            this.MaPeriod = 6;

            this._rocSeries = new DataSeries();
            this._rocMaSeries = new DataSeries();
        }

        [IndicatorParam]
        public int Period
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


        /// <summary>
        /// Created in the constructor and appended to by Caculate and SetNaN.
        /// </summary>
        private DataSeries _rocSeries;
        [IndicatorOut("ROC", "ROC", "#FFAFAFAF", IndicatorSharp.Line)]
        public ISeries RocSeries
        {
            get { return this._rocSeries; }
        }

        private DataSeries _rocMaSeries;
        [IndicatorOut("ROCMA", "ROCMA", "#FFEBC005", IndicatorSharp.Line)]
        public ISeries RocMaSeries
        {
            get { return this._rocMaSeries; }
        }



        /// <summary>
        /// Both series are appended to, not cleared, at the start of a run.
        /// </summary>
        public override void Caculate()
        {
            int outBeg;
            int outNum;
            double[] outMaRoc = new double[this.Count];
            // TA-Lib's Roc compares each close with the close Period bars back, so its look-back
            // equals Period. For Count 100 and Period 12, outBeg is 12 and outNum is 88. With
            // Count at or below Period there is no output, and SetNaN runs.
            TicTacTec.TA.Library.Core.RetCode _retCode = TicTacTec.TA.Library.Core.Roc(0, this.Count - 1, this.BarCollection.CloseDouble(), this.Period, out outBeg, out outNum, outMaRoc);
            if ((_retCode != TicTacTec.TA.Library.Core.RetCode.Success) || (outNum == 0))
            {
                this.SetNaN();
                return;
            }

            // 12 NaNs plus 88 values gives 100 entries, one per bar.
            for (int i = 0; i < outBeg; i++)
                this._rocSeries.Add(double.NaN);
            for (int i = 0; i < outNum; i++)
                this._rocSeries.Add(outMaRoc[i]);


            // Keeps the first valid ROC index, because the Sma call below overwrites outBeg.
            int arrBegIdx = outBeg;
            double[] outMaRocMa = new double[this.Count];
            // Starting at arrBegIdx + MaPeriod - 1 keeps the windows off the leading NaNs. With
            // the defaults the start is 17, so the first average covers ROC at bars 12 to 17, with
            // outBeg 17 and outNum 83.
            TicTacTec.TA.Library.Core.Sma(arrBegIdx + this.MaPeriod - 1, this.Count - 1, this._rocSeries.Data, this.MaPeriod, out outBeg, out outNum, outMaRocMa);
            for (int i = 0; i < outBeg; i++)
                this._rocMaSeries.Add(double.NaN);
            for (int i = 0; i < outNum; i++)
                this._rocMaSeries.Add(outMaRocMa[i]);
        }

        /// <summary>
        /// Adds Count NaNs to each series, giving both the bar count's length when no ROC can be
        /// computed.
        /// </summary>
        void SetNaN()
        {
            for (int i = 0; i < this.Count; i++)
            {
                this._rocSeries.Add(double.NaN);
                this._rocMaSeries.Add(double.NaN);
            }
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
