/*
 * Computes the psychological line and its moving average from closing prices by delegating to
 * MathUtil.CalcPsy. Period and MaPeriod default to 12 and 6, or take the values passed to the
 * second constructor. Caculate clears both output series before filling them, so each run replaces
 * the previous result rather than adding to it. An empty or missing close array leaves both series
 * empty.
 */
using System.Collections.Generic;
using Tornenor.Indicator.Core;
using Tornenor.Base.API;

using Tornenor.Base.Util;

namespace Tornenor.Indicator
{
    [Indicator("PSY", false)]
    public class PsychologicalLineIndicator : IndicatorBase
    {
        string _name;
        string _fullName;
        string _description;

        public PsychologicalLineIndicator(IBarCollection barCollection)
            : base(barCollection)
        {
            this.Period = 12;
            this.MaPeriod = 6;

            this._psySeries = new DataSeries();
            this._psymaSeries = new DataSeries();
        }

        /// <summary>
        /// n and m are stored without checks and reach MathUtil.CalcPsy as given.
        /// </summary>
        public PsychologicalLineIndicator(IBarCollection barCollection, int n, int m)
            : base(barCollection)
        {
            this.Period = n;
            this.MaPeriod = m;

            this._psySeries = new DataSeries();
            this._psymaSeries = new DataSeries();
        }

        /// <summary>
        /// Passed to MathUtil.CalcPsy as its first argument.
        /// </summary>
        [IndicatorParam]
        public int Period
        {
            get;
            set;
        }

        /// <summary>
        /// Passed to MathUtil.CalcPsy as its second argument.
        /// </summary>
        [IndicatorParam]
        public int MaPeriod
        {
            get;
            set;
        }


        /// <summary>
        /// Readonly, so PsySeries always returns the same object, and Caculate empties and refills
        /// it in place.
        /// </summary>
        readonly DataSeries _psySeries;
        [IndicatorOut("PSY", "PSY", "#FFAFAFAF", IndicatorSharp.Line)]
        public DataSeries PsySeries
        {
            get { return this._psySeries; }
        }


        readonly DataSeries _psymaSeries;
        [IndicatorOut("PSYMA", "PSYMA", "#FFEBC005", IndicatorSharp.Line)]
        public DataSeries PsymaSeries
        {
            get { return this._psymaSeries; }
        }



        /// <summary>
        /// Clearing happens before the empty check, so a run with no closes still wipes earlier
        /// results.
        /// </summary>
        public override void Caculate()
        {
            double[] arrC = this.BarCollection.CloseDouble();
            this.PsySeries.Clear();
            this.PsymaSeries.Clear();
            if ((arrC == null) || (arrC.Length == 0))
            {
                return;
            }

            double[] arrPSY;
            double[] arrPSYMA;
            // CalcPsy returns both arrays through out parameters. Their lengths decide how many
            // entries each series gets.
            MathUtil.CalcPsy(Period, MaPeriod, arrC, out arrPSY, out arrPSYMA);

            // Because both series were cleared above, AddRange leaves each holding only this run's
            // values.
            this.PsySeries.AddRange(arrPSY);
            this.PsymaSeries.AddRange(arrPSYMA);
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
