/*
 * Builds the DDD line as the difference between a short and a long simple moving average of
 * OrigDataSeries, and the AMA line as a simple moving average of DDD. Caculate clears both output
 * series first, so each run replaces the previous result. It then appends one DDD value per bar
 * and pads AMA at the front so that its values end on the last bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tornenor.Indicator.Core;
using Tornenor.Indicator.Tool;
using Tornenor.Base.API;

namespace Tornenor.Indicator
{
    [Indicator("DMA", false)]
    public class DynamicMovingAverage : IndicatorBase
    {
        private string _name;
        private string _fullName;
        private string _description;
        private int _count;

        private double[] _data;
        private double _first;
        private double _last;

        #region 指标属性
        readonly DataSeries _dddSeries = new DataSeries();
        readonly DataSeries _amaSeries = new DataSeries();

        [IndicatorParam]
        public int Short
        {
            get;
            set;
        }

        [IndicatorParam]
        public int Long
        {
            get;
            set;
        }

        [IndicatorParam]
        public int AmaPeriod
        {
            get;
            set;
        }

        [IndicatorOut("DDD", "DDD", "#FFAFAFAF", IndicatorSharp.Line)]
        public ISeries DddSeries
        {
            get
            {
                return _dddSeries;
            }
        }

        [IndicatorOut("AMA", "AMA", "#FFEBC005", IndicatorSharp.Line)]
        public ISeries AmaSeries
        {
            get
            {
                return _amaSeries;
            }
        }
        #endregion
        public DynamicMovingAverage(IBarCollection barCollection)
            : base(barCollection)
        {
            // Defaults: 10- and 50-bar averages for DDD, and 10 bars for AMA.
            Short = 10;
            Long = 50;
            AmaPeriod = 10;
        }

        public override void Caculate()
        {
            Sma spre = new Sma(OrigDataSeries, Short);
            Sma lpre = new Sma(OrigDataSeries, Long);
            spre.Caculate();
            lpre.Caculate();

            _dddSeries.Clear();
            _amaSeries.Clear();
            for (int idx = 0; idx < Count; idx++)
            {
                // A bar where either average has no value yet gets NaN, which keeps DDD aligned
                // with the bars.
                if (Double.IsNaN(spre[idx]) || Double.IsNaN(lpre[idx]))
                    _dddSeries.Add(Double.NaN);
                else
                    _dddSeries.Add(spre[idx] - lpre[idx]);
            }

            // SkipWhile drops only the leading NaNs, so the inner average starts on the first real
            // DDD value. A NaN later in DDD would stay in its input.
            var notNan = _dddSeries.SkipWhile(Double.IsNaN);
            var ma = new Sma(new DataSeries(notNan), AmaPeriod);
            ma.Caculate();

            // Front padding aligns AMA with the bars; with Count 100 and ma.Count 51, 49 NaNs
            // precede ma.Data.
            int skipCount = Count - ma.Count;
            for (int idx = 0; idx < skipCount; idx++)
            {
                _amaSeries.Add(Double.NaN);
            }
            _amaSeries.AddRange(ma.Data);
        }

        public override int Count
        {
            get { return BarCollection.Count; }
        }

        public override double Last
        {
            get { return _last; }
        }

        public override double[] Data
        {
            get { return _data; }
        }

        public override double First
        {
            get { return _first; }
        }

        public override double LookBack(int n)
        {
            throw new NotImplementedException();
        }

        public override double this[int index]
        {
            get { throw new NotImplementedException(); }
        }

        public override void Reset()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// IndicatorLoader fills this with the class name when it is left empty.
        /// </summary>
        public override string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public override string FullName
        {
            get
            {
                return _fullName;
            }
            set
            {
                _fullName = value;
            }
        }

        public override string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }
    }
}
