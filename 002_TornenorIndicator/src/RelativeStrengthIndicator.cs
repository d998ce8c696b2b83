/*
 * Computes three relative strength index lines over short, mid and long periods by passing the
 * closing prices to MathUtil.CalcRsi in one call. The periods default to 6, 12 and 24, or take the
 * values passed to the second constructor. Caculate appends each returned array to its series.
 * When the close array is null or empty, it returns before any computation and leaves the series
 * as they were.
 */
using System;
using System.Collections.Generic;
using Tornenor.Indicator.Core;
using Tornenor.Base.API;

namespace Tornenor.Indicator
{
    [Indicator("RSI", false)]
    public class RelativeStrengthIndicator : IndicatorBase
    {
        /// <summary>
        /// Default texts returned by Name and FullName until a caller assigns new ones;
        /// _description starts as null.
        /// </summary>
        string _name = "RSI";
        string _fullName = "相对强弱指标(Relative Strenth Index)";
        string _description;

        public RelativeStrengthIndicator(IBarCollection barCollection)
            : base(barCollection)
        {
            this.ShortPeriod = 6;
            this.MidPeriod = 12;
            this.LongPeriod = 24;

            this._rsi1Series = new DataSeries();
            this._rsi2Series = new DataSeries();
            this._rsi3Series = new DataSeries();
        }

        /// <summary>
        /// n1, n2 and n3 are stored as given; nothing requires them to be in increasing order.
        /// </summary>
        public RelativeStrengthIndicator(IBarCollection barCollection, int n1, int n2, int n3)
            : base(barCollection)
        {
            this.ShortPeriod = n1;
            this.MidPeriod = n2;
            this.LongPeriod = n3;

            this._rsi1Series = new DataSeries();
            this._rsi2Series = new DataSeries();
            this._rsi3Series = new DataSeries();
        }

        /// <summary>
        /// Passed first to CalcRsi, in the same position as the out array that fills Rsi1Series.
        /// </summary>
        [IndicatorParam]
        public int ShortPeriod
        {
            get;
            set;
        }

        /// <summary>
        /// Passed second to CalcRsi, in the same position as the out array that fills Rsi2Series.
        /// </summary>
        [IndicatorParam]
        public int MidPeriod
        {
            get;
            set;
        }

        /// <summary>
        /// Passed third to CalcRsi, in the same position as the out array that fills Rsi3Series.
        /// </summary>
        [IndicatorParam]
        public int LongPeriod
        {
            get;
            set;
        }


        /// <summary>
        /// Readonly, so Rsi1Series always returns the object built in the constructor.
        /// </summary>
        readonly DataSeries _rsi1Series;
        [IndicatorOut("RSI1", "RSI1", "#FFAFAFAF", IndicatorSharp.Line)]
        public DataSeries Rsi1Series
        {
            get { return this._rsi1Series; }
        }

        readonly DataSeries _rsi2Series;
        [IndicatorOut("RSI2", "RSI2", "#FFEBC005", IndicatorSharp.Line)]
        public DataSeries Rsi2Series
        {
            get { return this._rsi2Series; }
        }

        readonly DataSeries _rsi3Series;
        [IndicatorOut("RSI3", "RSI3", "#FFC953CA", IndicatorSharp.Line)]
        public DataSeries Rsi3Series
        {
            get { return this._rsi3Series; }
        }



        /// <summary>
        /// The three series are appended to, not cleared, so results follow any values already
        /// present.
        /// </summary>
        public override void Caculate()
        {
            double[] arrClose = this.BarCollection.CloseDouble();
            if ((arrClose == null) || (arrClose.Length == 0))
            {
                return;
            }

            double[] arrRsi1;
            double[] arrRsi2;
            double[] arrRsi3;
            // The periods and the out arrays pair up by position in this call: the first period
            // with arrRsi1, the second with arrRsi2 and the third with arrRsi3.
            Tornenor.Base.Util.MathUtil.CalcRsi(ShortPeriod, MidPeriod, LongPeriod, arrClose, out arrRsi1, out arrRsi2, out arrRsi3);

            this.Rsi1Series.AddRange(arrRsi1);
            this.Rsi2Series.AddRange(arrRsi2);
            this.Rsi3Series.AddRange(arrRsi3);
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
            // The setter stores the value in _name, replacing the default "RSI" for later reads.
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
