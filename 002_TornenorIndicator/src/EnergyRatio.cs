/*
 * Computes a CR line and three shifted moving averages of it from high, low and close prices. Each
 * bar's mid price is the mean of its high, low and close. The next bar's upward reach above that
 * mid and its downward reach below it are summed over Period bars with TA-Lib's Sum, and CR is
 * their ratio times 100. TA-Lib's Sma then averages CR over three lengths, and each average is
 * moved forward a few bars before it is stored. Every output is padded with NaN so its index
 * matches the bar index.
 */
using System;
using Tornenor.Base.API;
using Tornenor.Indicator.Core;
using Tornenor.Indicator.Tool;
using TicTacTec.TA.Library;

namespace Tornenor.Indicator
{
    [Indicator("CR", false)]
    public class EnergyRatio : IndicatorBase
    {
        private string _name;
        private string _fullName;
        private string _description;
        private int _count;

        private double[] _data;
        private double _first;
        private double _last;

        #region 指标属性
        readonly DataSeries _midSeries = new DataSeries();
        readonly DataSeries _crSeries = new DataSeries();
        readonly DataSeries _ma1Series = new DataSeries();
        readonly DataSeries _ma2Series = new DataSeries();
        readonly DataSeries _ma3Series = new DataSeries();

        [IndicatorParam]
        public int Period
        {
            get;
            set;
        }

        [IndicatorParam]
        public int ShortMaPeriod
        {
            get;
            set;
        }

        [IndicatorParam]
        public int MidMaPeriod
        {
            get;
            set;
        }

        [IndicatorParam]
        public int LongMaPeriod
        {
            get;
            set;
        }

        [IndicatorOut("CR", "CR", "#FFAFAFAF", IndicatorSharp.Line)]
        public ISeries CrSeries
        {
            get
            {
                return _crSeries;
            }
        }

        [IndicatorOut("MA1", "MA1", "#FFEBC005", IndicatorSharp.Line)]
        public ISeries Ma1Series
        {
            get
            {
                return _ma1Series;
            }
        }

        [IndicatorOut("MA2", "MA2", "#FFC953CA", IndicatorSharp.Line)]
        public ISeries Ma2Series
        {
            get
            {
                return _ma2Series;
            }
        }

        [IndicatorOut("MA3", "MA3", "#FF00FF00", IndicatorSharp.Line)]
        public ISeries Ma3Series
        {
            get
            {
                return _ma3Series;
            }
        }
        #endregion

        public EnergyRatio(IBarCollection barCollection)
            : base(barCollection)
        {
            Period = 26;
            ShortMaPeriod = 5;
            MidMaPeriod = 10;
            LongMaPeriod = 20;
        }

        public override void Caculate()
        {
            // With no close prices nothing is computed, and every output series stays as it was.
            if (BarCollection.CloseDouble() == null || BarCollection.CloseDouble().Length == 0)
                return;

            int outBegIdx;
            int outNbElement;

            for (int idx = 0; idx < Count; idx++)
            {
                // Mid price per bar; high 12, low 9 and close 12 give 11.
                double mid = (BarCollection.HighDouble()[idx] + BarCollection.LowDouble()[idx] + BarCollection.CloseDouble()[idx]) / 3;
                _midSeries.Add(mid);
            }

            double[] ho = new double[Count];
            double[] lo = new double[Count];
            // Bar 0 has no previous mid, so both of its reaches are 0.
            ho[0] = 0;
            lo[0] = 0;

            //取1-(理想中的)Count-1
            for (int idx = 1; idx < Count; idx++)
            {
                // The upward reach is today's high above the previous mid, and the downward reach
                // is the previous mid above today's low; each is clamped at 0.
                double ho_n = BarCollection.HighDouble()[idx] - _midSeries[idx - 1];
                if (ho_n < 0)
                    ho_n = 0;
                ho[idx] = ho_n;

                double lo_n = _midSeries[idx - 1] - BarCollection.LowDouble()[idx];
                if (lo_n < 0)
                    lo_n = 0;
                lo[idx] = lo_n;
            }

            double[] sumHo = new double[Count];
            // Starting at index Period keeps every window clear of bar 0. With Count 100 and
            // Period 26, TA-Lib reports outBegIdx 26 and 74 sums, and sumHo[0] covers bars 1 to
            // 26.
            TicTacTec.TA.Library.Core.RetCode retCode = TicTacTec.TA.Library.Core.Sum(Period, Count - 1, ho, Period, out outBegIdx, out outNbElement, sumHo);
            if (retCode != TicTacTec.TA.Library.Core.RetCode.Success || outNbElement == 0)
            {
                // A failed call, or too few bars, fills every output with Count NaNs.
                SetNaN();
                return;
            }

            double[] sumLo = new double[Count];
            retCode = TicTacTec.TA.Library.Core.Sum(Period, Count - 1, lo, Period, out outBegIdx, out outNbElement, sumLo);
            if (retCode != TicTacTec.TA.Library.Core.RetCode.Success || outNbElement == 0)
            {
                SetNaN();
                return;
            }

            // Leading NaNs plus the sums make CR exactly Count long: 26 + 74 = 100 in the example
            // above.
            for (int idx = 0; idx < outBegIdx; idx++)
            {
                _crSeries.Add(Double.NaN);
            }

            //找到第outBegIdx 的位置

            for (int idx = 0; idx < outNbElement; idx++)
            {
                // sumHo[idx] and sumLo[idx] belong to bar outBegIdx + idx, which is the bar this
                // Add lands on.
                _crSeries.Add(sumHo[idx] / sumLo[idx] * 100);
            }

            int retStartIndex = outBegIdx;
            // cr is indexed by bar, so Sma can start at retStartIndex + length - 1, the first bar
            // with a full window of defined CR values.
            double[] cr = _crSeries.Data;
            //MA1
            double[] ma1 = new double[Count];
            retCode = TicTacTec.TA.Library.Core.Sma(retStartIndex + (ShortMaPeriod - 1), Count - 1, cr, ShortMaPeriod, out outBegIdx, out outNbElement, ma1);
            if (retCode != TicTacTec.TA.Library.Core.RetCode.Success || outNbElement == 0)
            {
                // On failure the whole line becomes NaN, still with Count entries once the shift
                // below is applied.
                outBegIdx = 0;
                outNbElement = Count;
                for (int idx = 0; idx < Count; idx++)
                    ma1[idx] = Double.NaN;
            }
            // moveIdx1 is the forward shift, which is (int)2 + 1 = 3 for ShortMaPeriod 5. With
            // Count 100 and CR from bar 26, Sma returns 70 values from bar 30. So 33 NaNs are
            // followed by ma1[0..66], 100 entries in all, and each average appears 3 bars after
            // its window ends.
            int moveIdx1 = (int)(ShortMaPeriod / 2.5) + 1;
            for (int idx = 0; idx < outBegIdx + moveIdx1; idx++)
            {
                _ma1Series.Add(Double.NaN);
            }

            for (int idx = moveIdx1; idx < outNbElement; idx++)
            {
                _ma1Series.Add(ma1[idx - moveIdx1]);
            }

            //MA2
            double[] ma2 = new double[Count];
            retCode = TicTacTec.TA.Library.Core.Sma(retStartIndex + (MidMaPeriod - 1), Count - 1, cr, MidMaPeriod, out outBegIdx, out outNbElement, ma2);
            if (retCode != TicTacTec.TA.Library.Core.RetCode.Success || outNbElement == 0)
            {
                outBegIdx = 0;
                outNbElement = Count;
                for (int idx = 0; idx < Count; idx++)
                    ma2[idx] = Double.NaN;
            }
            // Same shift rule: MidMaPeriod 10 gives (int)4 + 1 = 5 bars.
            int moveIdx2 = (int)(MidMaPeriod / 2.5) + 1;
            for (int idx = 0; idx < outBegIdx + moveIdx2; idx++)
            {
                _ma2Series.Add(Double.NaN);
            }

            for (int idx = moveIdx2; idx < outNbElement; idx++)
            {
                _ma2Series.Add(ma2[idx - moveIdx2]);
            }

            //MA3
            double[] ma3 = new double[Count];
            retCode = TicTacTec.TA.Library.Core.Sma(retStartIndex + (LongMaPeriod - 1), Count - 1, cr, LongMaPeriod, out outBegIdx, out outNbElement, ma3);
            if (retCode != TicTacTec.TA.Library.Core.RetCode.Success || outNbElement == 0)
            {
                outBegIdx = 0;
                outNbElement = Count;
                for (int idx = 0; idx < Count; idx++)
                    ma3[idx] = Double.NaN;
            }
            // Same shift rule: LongMaPeriod 20 gives (int)8 + 1 = 9 bars.
            int moveIdx3 = (int)(LongMaPeriod / 2.5) + 1;
            for (int idx = 0; idx < outBegIdx + moveIdx3; idx++)
            {
                _ma3Series.Add(Double.NaN);
            }

            for (int idx = moveIdx3; idx < outNbElement; idx++)
            {
                _ma3Series.Add(ma3[idx - moveIdx3]);
            }
        }

        /// <summary>
        /// Fills all four outputs with Count NaNs; _midSeries is left as it was built.
        /// </summary>
        private void SetNaN()
        {
            for (int idx = 0; idx < Count; idx++)
            {
                _crSeries.Add(Double.NaN);
                _ma1Series.Add(Double.NaN);
                _ma2Series.Add(Double.NaN);
                _ma3Series.Add(Double.NaN);
            }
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
