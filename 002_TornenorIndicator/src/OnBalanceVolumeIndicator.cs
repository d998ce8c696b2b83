/*
 * Computes on-balance volume from closes and volumes with TA-Lib's Obv. It then takes a simple
 * moving average of that series over MaPeriod bars, 30 by default. Caculate replaces both series
 * objects at the start, fills OBV, and feeds OBV's data into Sma. Each stage pads its leading
 * slots with NaN so entries line up with bars. A TA-Lib error or an empty result turns the
 * affected series into a run of NaNs.
 */
using Tornenor.Indicator.Core;
using Tornenor.Base.API;

namespace Tornenor.Indicator
{
    [Indicator("OBV", false)]
    public class OnBalanceVolumeIndicator : IndicatorBase
    {
        string _name;
        string _fullName;
        string _description;

        public OnBalanceVolumeIndicator(IBarCollection barCollection)
            : base(barCollection)
        {
            // 30 is the default averaging window for MAOBV; change it through the property before
            // Caculate.
            this.MaPeriod = 30;

            this._obvSeries = new DataSeries();
            this._maObvSeries = new DataSeries();
        }

        [IndicatorParam]
        public int MaPeriod
        {
            get;
            set;
        }


        /// <summary>
        /// Not readonly, because Caculate puts a new object here on each run; ObvSeries returns
        /// whichever object is current.
        /// </summary>
        DataSeries _obvSeries;
        [IndicatorOut("OBV", "OBV", "#FFAFAFAF", IndicatorSharp.Line)]
        public ISeries ObvSeries
        {
            get { return this._obvSeries; }
        }

        DataSeries _maObvSeries;
        [IndicatorOut("MAOBV", "MAOBV", "#FFEBC005", IndicatorSharp.Line)]
        public ISeries MaObvSeries
        {
            get { return this._maObvSeries; }
        }



        public override void Caculate()
        {
            // Fresh series mean repeated calls do not pile up values. A caller still holding the
            // previous objects keeps the old data.
            this._obvSeries = new DataSeries();
            this._maObvSeries = new DataSeries();

            // 计算 ObvSeries
            int outBeg;
            int outNum;
            double[] outObv = new double[this.Count];
            // TA-Lib's Obv has no look-back, so on success with start index 0, outBeg is 0 and
            // outNum is Count. An empty bar collection makes the end index -1, which TA-Lib
            // rejects with a non-success code.
            TicTacTec.TA.Library.Core.RetCode _retCode = TicTacTec.TA.Library.Core.Obv(0, this.Count - 1, this.BarCollection.CloseDouble(), this.BarCollection.VolDouble(), out outBeg, out outNum, outObv);
            if ((_retCode != TicTacTec.TA.Library.Core.RetCode.Success) || (outNum == 0))
            {
                // Both series get Count NaNs, so they still match the bar count.
                for (int i = 0; i < this.Count; i++)
                {
                    this._obvSeries.Add(double.NaN);
                    this._maObvSeries.Add(double.NaN);
                }

                return;
            }

            for (int i = 0; i < outBeg; i++)
                this._obvSeries.Add(double.NaN);
            for (int i = 0; i < outNum; i++)
                this._obvSeries.Add(outObv[i]);

            // 计算 MaObvSeries
            double[] outMaObv = new double[this.Count];
            // outBeg from the OBV call is 0 here, so the average covers the whole OBV series. With
            // Count 100 and MaPeriod 30, TA-Lib's look-back of 29 gives outBeg 29 and outNum 71.
            // With fewer than 30 bars, outNum is 0.
            _retCode = TicTacTec.TA.Library.Core.Sma(0, this.Count- 1 - outBeg, this._obvSeries.Data, this.MaPeriod, out outBeg, out outNum, outMaObv);
            // On this failure OBV keeps its values and only MAOBV becomes NaN.
            if ((_retCode != TicTacTec.TA.Library.Core.RetCode.Success) || (outNum == 0))
            {
                for (int i = 0; i < this.Count; i++)
                    this._maObvSeries.Add(double.NaN);

                return;
            }
            // 29 NaNs plus 71 averages gives 100 entries for 100 bars.
            for (int i = 0; i < outBeg; i++)
                this._maObvSeries.Add(double.NaN);
            for (int i = 0; i < outNum; i++)
                this._maObvSeries.Add(outMaObv[i]);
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
