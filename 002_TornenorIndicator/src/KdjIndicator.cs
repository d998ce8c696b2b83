/*
 * Computes the KDJ stochastic oscillator over a bar collection and exposes its K, D and J lines as
 * three output series. Period, SmoothingK and SmoothingD default to 9, 3 and 3, or take the values
 * passed to the second constructor. Caculate reads the high, low and close arrays from
 * BarCollection and passes them with those parameters to MathUtil.CalcKdj. It then appends the
 * three returned arrays to the matching series. The series objects are created once in each
 * constructor and are the same objects the output properties hand out, so a consumer can hold them
 * before Caculate runs.
 */
using System.Collections.Generic;
using Tornenor.Indicator.Core;

using Tornenor.Base.Common;
using Tornenor.Base.API;

using Tornenor.Base.Util;

namespace Tornenor.Indicator
{
    [Indicator("KDJ", false)]
    public class KdjIndicator : IndicatorBase
    {
        /// <summary>
        /// Default texts returned by Name, FullName and Description until a caller replaces them
        /// through the setters.
        /// </summary>
        string _name = "KDJ";
        string _fullName ="随机指标(KDJ)";
        string _description = "用目前股价在近阶段股价分布中的相对位置来预测可能发生的趋势反转";

        /// <summary>
        /// Uses the defaults of a 9-bar window and 3-bar smoothing for both K and D.
        /// </summary>
        public KdjIndicator(IBarCollection barCollection)
            : base(barCollection)
        {
            this.Period = 9;
            this.SmoothingK = 3;
            this.SmoothingD = 3;

            this._kSeries = new DataSeries();
            this._dSeries = new DataSeries();
            this._jSeries = new DataSeries();
        }

        /// <summary>
        /// n, m1 and m2 are stored without any check, so zero or negative values reach
        /// MathUtil.CalcKdj unchanged when Caculate runs.
        /// </summary>
        public KdjIndicator(IBarCollection barCollection, int n, int m1, int m2)
            : base(barCollection)
        {
            this.Period = n;
            this.SmoothingK = m1;
            this.SmoothingD = m2;

            this._kSeries = new DataSeries();
            this._dSeries = new DataSeries();
            this._jSeries = new DataSeries();
        }

        /// <summary>
        /// Passed to MathUtil.CalcKdj as its first argument and to TA-Lib Stoch as the fast-K
        /// period.
        /// </summary>
        [IndicatorParam]
        public int Period
        {
            get;
            set;
        }

        /// <summary>
        /// Passed to MathUtil.CalcKdj as its second argument and to TA-Lib Stoch as the slow-K
        /// period, smoothed with a simple moving average.
        /// </summary>
        [IndicatorParam]
        public int SmoothingK
        {
            get;
            set;
        }

        /// <summary>
        /// Passed to MathUtil.CalcKdj as its third argument and to TA-Lib Stoch as the slow-D
        /// period, smoothed with a simple moving average.
        /// </summary>
        [IndicatorParam]
        public int SmoothingD
        {
            get;
            set;
        }


        /// <summary>
        /// Readonly, so KSeries always returns the object built in the constructor, and Caculate
        /// only adds to it.
        /// </summary>
        readonly DataSeries _kSeries;
        [IndicatorOut("K", "K", "#FFAFAFAF", IndicatorSharp.Line)]
        public DataSeries KSeries
        {
            get { return this._kSeries; }
        }

        readonly DataSeries _dSeries;
        [IndicatorOut("D", "K", "#FFEBC005", IndicatorSharp.Line)]
        public DataSeries DSeries
        {
            get { return this._dSeries; }
        }


        readonly DataSeries _jSeries;
        [IndicatorOut("J", "J", "#FFC953CA", IndicatorSharp.Line)]
        public DataSeries JSeries
        {
            get { return this._jSeries; }
        }


        /// <summary>
        /// AddRange appends, so results are placed after any values already in the three series.
        /// Each series grows by the length of the array CalcKdj returns for it.
        /// </summary>
        public override void Caculate()
        {
            // Only arrC is checked below, so the high and low arrays must exist and match the
            // close array in length for CalcKdj to see consistent bars.
            double[] arrH = this.BarCollection.HighDouble();
            double[] arrL = this.BarCollection.LowDouble();
            double[] arrC = this.BarCollection.CloseDouble();
            // With no closes nothing is computed, and the three series keep whatever they held
            // before.
            if ((arrC == null) || (arrC.Length == 0))
            {
                return;
            }
            double[] arrSlowK;
            double[] arrSlowD;
            double[] arrSlowJ;
            // The arguments go in the order close, high, low; a change here must follow the
            // parameter order of CalcKdj.
            MathUtil.CalcKdj(Period, SmoothingK, SmoothingD, arrC, arrH, arrL, out arrSlowK, out arrSlowD, out arrSlowJ);

            this.KSeries.AddRange(arrSlowK);
            this.DSeries.AddRange(arrSlowD);
            this.JSeries.AddRange(arrSlowJ);
        }





        void CalcStoch()
        {
            double[] arrH = this.BarCollection.HighDouble();
            double[] arrL = this.BarCollection.LowDouble();
            double[] arrC = this.BarCollection.CloseDouble();

            double[] arrSlowK = new double[this.Count];
            double[] arrSlowD = new double[this.Count];

            int outBeg;
            int outNum;
            TicTacTec.TA.Library.Core.Stoch(0, this.Count - 1,
                arrH, arrL, arrC,
                this.Period,
                this.SmoothingK, TicTacTec.TA.Library.Core.MAType.Sma,
                this.SmoothingD, TicTacTec.TA.Library.Core.MAType.Sma,
                out outBeg, out outNum,
                arrSlowK, arrSlowD);

            this.KSeries.AddRange(arrSlowK);
            this.DSeries.AddRange(arrSlowD);
            this.JSeries.AddRange(arrSlowD);
        }

        void CalcStochF()
        {
            double[] arrH = this.BarCollection.HighDouble();
            double[] arrL = this.BarCollection.LowDouble();
            double[] arrC = this.BarCollection.CloseDouble();

            double[] arrSlowK = new double[this.Count];
            double[] arrSlowD = new double[this.Count];

            int outBeg;
            int outNum;
            TicTacTec.TA.Library.Core.StochF(0, this.Count - 1,
                arrH, arrL, arrC,
                this.SmoothingK,
                this.SmoothingD, TicTacTec.TA.Library.Core.MAType.Sma,
                out outBeg, out outNum,
                arrSlowK, arrSlowD);

            this.KSeries.AddRange(arrSlowK);
            this.DSeries.AddRange(arrSlowD);
            this.JSeries.AddRange(arrSlowD);
        }

        /// <summary>
        /// 获取数量 (DataSeries成员)
        /// </summary>
        public override int Count
        {
            get {
                // Read from the bar collection on every access, so Count changes as soon as bars
                // are added, even before Caculate runs again.
                return this.BarCollection.Count;
            }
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
            // The setter stores the value in _name, which replaces the default "KDJ" for later
            // reads.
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
