/*
 * Computes the Williams %R indicator as two lines. Caculate reads the high, low and close arrays
 * from the bars and passes them, with periods N and N1, to MathUtil.CalcWr. CalcWr returns two
 * arrays, and these are appended whole to the WR1 and WR2 series. Caculate only appends, so
 * calling it again adds a second run of values after the first.
 */
using System;
using Tornenor.Base.API;
using Tornenor.Base.Util;
using Tornenor.Indicator.Core;

namespace Tornenor.Indicator
{
    [Indicator("WR", false)]
    public class Wr : IndicatorBase
    {
        #region private attributes

        /// <summary>
        /// Unlike Description, the short and display names start preset, and setters can replace
        /// them.
        /// </summary>
        private string _name="WR";
        private string _fullName="威廉指标(WR)";
        private string _description;

        private int _count;

        private double[] _data;
        private double _first;
        private double _last;

        private readonly DataSeries _wr1Series;
        private readonly DataSeries _wr2Series;
        #endregion
        public Wr(IBarCollection barCollection) : base(barCollection)
        {
            // Default periods are 10 and 6, passed to CalcWr in that order as its first two
            // arguments.
            N = 10;
            N1 = 6;

            _wr1Series = new DataSeries();
            _wr2Series = new DataSeries();
        }

        /// <summary>
        /// Lets a caller supply both periods directly instead of setting the parameter properties
        /// after construction.
        /// </summary>
        public Wr(IBarCollection barCollection, int n, int n1)
            : base(barCollection)
        {
            N = n;
            N1 = n1;
            _wr1Series = new DataSeries();
            _wr2Series = new DataSeries();
        }

        #region public attributes

        [IndicatorParam]
        public int N { get; set; }

        [IndicatorParam]
        public int N1 { get; set; }

        [IndicatorOut("WR1", "WR1", IndicatorColor.QuoteIndicator1, IndicatorSharp.Line)]
        public DataSeries Wr1Series
        {
            get { return _wr1Series; }
        }

        /// <summary>
        /// WR2 takes the third palette colour, QuoteIndicator3, rather than QuoteIndicator2.
        /// </summary>
        [IndicatorOut("WR2", "WR2", IndicatorColor.QuoteIndicator3, IndicatorSharp.Line)]
        public DataSeries Wr2Series
        {
            get { return _wr2Series; }
        }

        #endregion

        public override void Caculate()
        {
            var high = BarCollection.HighDouble();
            var low = BarCollection.LowDouble();
            var close = BarCollection.CloseDouble();
            // Only the close array is checked. With no closes, both series stay empty rather than
            // being NaN-filled, so their lengths can then differ from Count.
            if (close == null || close.Length == 0)
            {
                return;
            }
            double[] wr1, wr2;
            // Argument order is N, N1, then close, high and low. The lengths of the two returned
            // arrays are whatever CalcWr produces, and they are appended without padding.
            MathUtil.CalcWr(N, N1, close, high, low, out wr1, out wr2);
            Wr1Series.AddRange(wr1);
            Wr2Series.AddRange(wr2);
        }

        #region Implementation of IIndicator

        /// <summary>
        /// Reports the bar count, not the number of values in either output series.
        /// </summary>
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
        #endregion

        #region Implementation of ICaculate

        public override string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public override string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }

        public override string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        #endregion
    }
}
