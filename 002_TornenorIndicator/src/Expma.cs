/*
 * Produces two exponential moving average lines of OrigDataSeries, using Period1 and Period2. Each
 * Caculate builds new Ema objects from the current periods and runs them. The output properties
 * therefore return null until the first Caculate, and they reflect parameter changes only after
 * the next one.
 */
using System;
using Tornenor.Indicator.Core;
using Tornenor.Indicator.Tool;
using Tornenor.Base.API;

namespace Tornenor.Indicator
{
    [Indicator("EXPMA", true)]
    public class Expma : IndicatorBase
    {
        private string _name;
        private string _fullName;
        private string _description;
        private int _count;

        private double[] _data;
        private double _first;
        private double _last;

        #region 指标属性
        /// <summary>
        /// Created anew by PreCaculate and returned directly as the EXP1 and EXP2 outputs.
        /// </summary>
        private Ema _exp1Series;
        private Ema _exp2Series;

        [IndicatorParam]
        public int Period1
        {
            get;
            set;
        }

        [IndicatorParam]
        public int Period2
        {
            get;
            set;
        }

        [IndicatorOut("EXP1", "EXP1", "#FFAFAFAF", IndicatorSharp.Line)]
        public ISeries Exp1Series
        {
            get
            {
                return _exp1Series;
            }
        }

        [IndicatorOut("EXP2", "EXP2", "#FFEBC005", IndicatorSharp.Line)]
        public ISeries Exp2Series
        {
            get
            {
                return _exp2Series;
            }
        }
        #endregion
        public Expma(IBarCollection barCollection)
            :base(barCollection)
        {
            // Defaults: 12 and 50 bars.
            Period1 = 12;
            Period2 = 50;
        }

        private void PreCaculate()
        {
            // Bound to OrigDataSeries as it is at this call; the previous Ema objects are
            // replaced, not updated.
            _exp1Series = new Ema(OrigDataSeries, Period1);
            _exp2Series = new Ema(OrigDataSeries, Period2);
        }

        public override void Caculate()
        {
            // PreCaculate must come first, since both fields are null until it runs.
            PreCaculate();
            _exp1Series.Caculate();
            _exp2Series.Caculate();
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
