/*
 * Computes directional movement lines, ADX and ADXR from the bar collection's high, low and close
 * arrays. It uses running averages that drop 1/Period of their value on each bar before adding the
 * new amount. Caculate hands the arrays to CalcAdx, which checks its range and parameters. CalcAdx
 * then walks the bars once and appends one value per bar to each of the four DataSeries fields,
 * with NaN where a line is not yet defined. If anything throws during that walk, Caculate clears
 * all four series and refills them with Count NaNs.
 */
using System;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Indicator.Core;
using Tornenor.Indicator.Tool;
using TicTacTec.TA.Library;

namespace Tornenor.Indicator
{
    /// <summary>
    /// IndicatorLoader registers this class under the Name of this attribute.
    /// </summary>
    [Indicator("DMI", false)]
    public class DirectionalMovementIndex : IndicatorBase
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
        /// Output buffers filled by CalcAdx. Each gets one entry per bar, so index i lines up with
        /// bar i.
        /// </summary>
        readonly DataSeries _pdiSeries = new DataSeries();
        readonly DataSeries _mdiSeries = new DataSeries();
        readonly DataSeries _adxSeries = new DataSeries();
        readonly DataSeries _adxrSeries = new DataSeries();

        /// <summary>
        /// Smoothing length for directional movement and true range.
        /// </summary>
        [IndicatorParam]
        public int Period
        {
            get;
            set;
        }

        /// <summary>
        /// Averaging length for ADX and ADXR.
        /// </summary>
        [IndicatorParam]
        public int SmoothingPeriod
        {
            get;
            set;
        }

        [IndicatorOut("PDI", "PDI", "#FFAFAFAF", IndicatorSharp.Line)]
        public ISeries PdiSeries
        {
            get
            {
                return _pdiSeries;
            }
        }

        [IndicatorOut("MDI", "MDI", "#FFEBC005", IndicatorSharp.Line)]
        public ISeries MdiSeries
        {
            get
            {
                return _mdiSeries;
            }
        }

        [IndicatorOut("ADX", "ADX", "#FFC953CA", IndicatorSharp.Line)]
        public ISeries AdxSeries
        {
            get
            {
                return _adxSeries;
            }
        }

        [IndicatorOut("ADXR", "ADXR", "#FF00FF00", IndicatorSharp.Line)]
        public ISeries AdxrSeries
        {
            get
            {
                return _adxrSeries;
            }
        }

        /// <summary>
        /// First bar index CalcAdx may output. Values below Period + SmoothingPeriod - 1 are raised
        /// to that value, and earlier bars are padded with NaN.
        /// </summary>
        public int StartIndex { private get; set; }
        #endregion

        public DirectionalMovementIndex(IBarCollection barCollection) : base(barCollection)
        {
            Period = 14;
            SmoothingPeriod = 7;
        }

        public override void Caculate()
        {
            int outBegIdx;
            int outNbElement;


            // tt is the outReal buffer for CalcAdx; the per-bar results go into the series fields
            // instead.
            double[] tt = new double[Count];
            try
            {
                // The whole bar range is processed, from StartIndex to the last bar.
                CalcAdx(StartIndex, Count - 1, BarCollection.HighDouble(), BarCollection.LowDouble(), BarCollection.CloseDouble(), out outBegIdx, out outNbElement, tt);
            }
            catch (Exception)
            {
                // Any exception lands here, including CalcAdx's WfException range and parameter
                // checks. The series are cleared and refilled with Count NaNs, so each output
                // still has one value per bar.
                _pdiSeries.Clear();
                _mdiSeries.Clear();
                _adxSeries.Clear();
                _adxrSeries.Clear();

                for (int i = 0; i < Count; i++)
                {
                    _pdiSeries.Add(Double.NaN);
                    _mdiSeries.Add(Double.NaN);
                    _adxSeries.Add(Double.NaN);
                    _adxrSeries.Add(Double.NaN);
                }
            }
            
        }

        /// <summary>
        /// Walks the bars in four phases, and every phase appends one value per bar to each series.
        /// First come a NaN prefix and Period - 1 bars that sum raw directional movement and true
        /// range. Next come SmoothingPeriod - 1 bars that produce DI values and sum DX, then
        /// SmoothingPeriod - 1 bars that produce ADX and sum it. The last phase covers the
        /// remaining bars up to endIdx and also produces ADXR.
        /// </summary>
        private void CalcAdx(int startIdx, int endIdx, double[] inHigh, double[] inLow, double[] inClose, out int outBegIdx, out int outNbElement, double[] outReal)
        {
            int today, lookbackTotal, outIdx;
            double tempReal, prevMinusDM, prevPlusDM;
            double prevTR, plusDI = 0, minusDI = 0;

            /* Adjust startIdx to absorb the unstable period.
			 * Unstable period is skip here because the calculation
			 * of lookback is involving the unstable period.
			 */
            if (startIdx < 0)
            {
                throw new WfException("OutOfRangeStartIndex");
            }
            if ((endIdx < 0) || (endIdx < startIdx))
            {
                throw new WfException("OutOfRangeEndIndex");
            }
            // Int32.MinValue stands for an unset parameter and is replaced with the default. Any
            // other value outside 2 to 100000 for Period, or 1 to 100000 for SmoothingPeriod,
            // throws.
            if (Period == Int32.MinValue)
                this.Period = 14;
            else if ((Period < 2) || (Period > 100000))
            {
                throw new WfException("BadParam");
            }
            if (SmoothingPeriod == Int32.MinValue)
                this.SmoothingPeriod = 7;
            else if ((SmoothingPeriod < 1) || (SmoothingPeriod > 100000))
            {
                throw new WfException("BadParam");
            }


            // Bars needed before the first ADX: with the defaults, 14 + 7 - 1 = 20. So with
            // StartIndex 0, ADX first appears at bar 20 and ADXR at bar 26.
            lookbackTotal = Period + SmoothingPeriod - 1;
            if (startIdx < lookbackTotal)
                startIdx = lookbackTotal;

            /* Check the range */
            if (startIdx > endIdx)
            {
                outBegIdx = 0;
                outNbElement = 0;
                // Too few bars up to endIdx throws here; for example, 15 bars with the defaults
                // give endIdx 14, which is below 20.
                throw new WfException("DataNotEnough");
            }

            outIdx = 0;
            outBegIdx = today = startIdx;
            /* Accumulate Directional Index over the initial period.
             *
             * Cash a hold of the prevHigh/prevLow/prevClose.
             */
            prevPlusDM = prevMinusDM = prevTR = 0.0;
            // today moves back to the first bar the accumulation reads. For StartIndex 30 with the
            // defaults it becomes 10, so bars 0 to 9 get NaN padding first.
            today = startIdx - lookbackTotal;
            for (int i = 0; i < today; i++)
            {
                _pdiSeries.Add(Double.NaN);
                _mdiSeries.Add(Double.NaN);
                _adxSeries.Add(Double.NaN);
                _adxrSeries.Add(Double.NaN);
            }
            // Bar today only seeds the previous high, low and close, and gets a NaN entry of its
            // own.
            double prevHigh = inHigh[today];
            double prevLow = inLow[today];
            double prevClose = inClose[today];

            _pdiSeries.Add(Double.NaN);
            _mdiSeries.Add(Double.NaN);
            _adxSeries.Add(Double.NaN);
            _adxrSeries.Add(Double.NaN);

            today++;

            // Period - 1 bars of plain sums seed the running averages; every output is NaN on
            // these bars.
            for (int i = Period - 1; i > 0; i--)
            {
                double high = inHigh[today];
                // diffP is how far today's high rose over the previous high, and diffM how far
                // today's low fell below the previous low. After these lines, prevHigh and prevLow
                // hold today's values.
                double diffP = high - prevHigh;
                prevHigh = high;

                double low = inLow[today];
                double diffM = prevLow - low;
                prevLow = low;

                // At most one movement counts per bar: the larger one, and only when it is
                // positive. Equal moves add to neither.
                if (diffM > 0 && diffP < diffM)
                    /* Minus Directional Movement */
                    prevMinusDM += diffM;
                else if (diffP > 0 && diffP > diffM)
                    /* Plus Directional Movement */
                    prevPlusDM += diffP;

                /* Calculate the max of the following three. */
                tempReal = prevHigh - prevLow;

                // prevHigh and prevLow already hold today's bar, while prevClose is still the
                // prior close. The true range is therefore the largest of today's range and the
                // two gaps to the prior close; high 12, low 10 and prior close 9 give max(2, 3, 1)
                // = 3.
                double tempReal2 = Math.Abs(prevHigh - prevClose);
                if (tempReal2 > tempReal)
                    tempReal = tempReal2;

                tempReal2 = Math.Abs(prevLow - prevClose);
                if (tempReal2 > tempReal)
                    tempReal = tempReal2;

                prevTR += tempReal;
                // prevClose advances only after the true range has used the prior close.
                prevClose = inClose[today];

                _pdiSeries.Add(Double.NaN);
                _mdiSeries.Add(Double.NaN);
                _adxSeries.Add(Double.NaN);
                _adxrSeries.Add(Double.NaN);

                today++;
            }

            /* Accumulate the first Directional Index.
             */
            double sumDX = 0.0;
            // SmoothingPeriod - 1 bars that start DI output and add up DX to seed the first ADX;
            // ADX and ADXR stay NaN on these bars.
            for (int i = SmoothingPeriod - 1; i > 0; i--)
            {
                /* Calculate DX */
                double high = inHigh[today];
                double diffP = high - prevHigh;
                prevHigh = high;

                double low = inLow[today];
                double diffM = prevLow - low;
                prevLow = low;

                /* This must remain below to the += from the prevMinusDM/prevPlusDM,
                * no break the Welles definition.
                */
                prevMinusDM -= prevMinusDM / Period;
                prevPlusDM -= prevPlusDM / Period;

                if (diffM > 0 && diffP < diffM)
                    /* Minus Directional Movement */
                    prevMinusDM += diffM;
                else if (diffP > 0 && diffP > diffM)
                    /* Plus Directional Movement */
                    prevPlusDM += diffP;

                /* Calculate the max of the following three. */
                tempReal = prevHigh - prevLow;
                double tempReal2 = Math.Abs(prevHigh - prevClose);
                if (tempReal2 > tempReal)
                    tempReal = tempReal2;

                tempReal2 = Math.Abs(prevLow - prevClose);
                if (tempReal2 > tempReal)
                    tempReal = tempReal2;

                /* No break the Welles definition. */
                prevTR = prevTR - (prevTR / Period) + tempReal;

                prevClose = inClose[today];

                // Values within 1e-8 of zero are treated as zero, to avoid dividing by them. In
                // that case the DI values from the previous bar, or 0 before any were computed,
                // are written again and DX adds nothing.
                if ((!(((-0.00000001) < prevTR) && (prevTR < (0.00000001)))))
                {
                    plusDI = 100.0 * (prevMinusDM / prevTR);
                    minusDI = 100.0 * (prevPlusDM / prevTR);
                    // DX is 100 * |difference| / sum of the two DI values; 30 and 10 give 100 * 20
                    // / 40 = 50.
                    tempReal = plusDI + minusDI;
                    if ((!(((-0.00000001) < tempReal) && (tempReal < (0.00000001)))))
                        sumDX += 100.0 * (Math.Abs(plusDI - minusDI) / tempReal);
                }

                _pdiSeries.Add(minusDI);
                _mdiSeries.Add(plusDI);
                _adxSeries.Add(Double.NaN);
                _adxrSeries.Add(Double.NaN);

                today++;
            }

            /* Calculate the first ADX.
             */
            double prevADX = sumDX / (SmoothingPeriod > 1 ? SmoothingPeriod - 1 : 1);
            // The first ADX is the mean of the SmoothingPeriod - 1 DX values summed above. With
            // SmoothingPeriod 1 that loop did not run, and the divisor guard gives 0 / 1 = 0.
            outReal[0] = prevADX;
            double sumADX = prevADX;

            /* Skip the unstable period. Note that lookback+1 aren't
             * skipped because a price is also retrieve from the input
             * during those period.
             *
             * The number of price retreived during those extra periods
             * are used to calculate the smoothed ADX.
             */
            for (int i = SmoothingPeriod - 1; i > 0; i--)
            {
                double high = inHigh[today];
                double diffP = high - prevHigh;
                prevHigh = high;

                double low = inLow[today];
                double diffM = prevLow - low;
                prevLow = low;

                prevMinusDM -= prevMinusDM / Period;
                prevPlusDM -= prevPlusDM / Period;

                if (diffM > 0 && diffP < diffM)
                    prevMinusDM += diffM;
                else if (diffP > 0 && diffP > diffM)
                    prevPlusDM += diffP;

                tempReal = prevHigh - prevLow;
                double tempReal2 = Math.Abs(prevHigh - prevClose);
                if (tempReal2 > tempReal)
                    tempReal = tempReal2;

                tempReal2 = Math.Abs(prevLow - prevClose);
                if (tempReal2 > tempReal)
                    tempReal = tempReal2;

                prevTR = prevTR - (prevTR / Period) + tempReal;
                prevClose = inClose[today];

                if ((!(((-0.00000001) < prevTR) && (prevTR < (0.00000001)))))
                {
                    plusDI = 100.0 * (prevMinusDM / prevTR);
                    minusDI = 100.0 * (prevPlusDM / prevTR);
                    tempReal = plusDI + minusDI;
                    if ((!(((-0.00000001) < tempReal) && (tempReal < (0.00000001)))))
                    {
                        tempReal = 100.0 * (Math.Abs(plusDI - minusDI) / tempReal);
                        // ADX smoothing: with SmoothingPeriod 7, a previous ADX of 20 and a DX of
                        // 34 give (20 * 6 + 34) / 7 = 22.
                        prevADX = ((prevADX * (SmoothingPeriod - 1)) + tempReal) / SmoothingPeriod;
                    }
                }

                // sumADX gathers the first ADX plus these SmoothingPeriod - 1 values,
                // SmoothingPeriod terms in all, to seed ADXR.
                sumADX += prevADX;

                _pdiSeries.Add(minusDI);
                _mdiSeries.Add(plusDI);
                _adxSeries.Add(prevADX);
                _adxrSeries.Add(Double.NaN);

                today++;
            }

            /* Now that we have the initial ADX. We can calculate the smoothed 
             * ADX.
             */
            double prevADXR = sumADX / SmoothingPeriod;
            // ADXR starts as the mean of those SmoothingPeriod ADX values and is smoothed the same
            // way as ADX on every remaining bar. outReal slot 0 already holds the first ADX.
            outIdx = 1;

            // The main pass runs to endIdx and is the only phase that writes ADXR.
            while (today <= endIdx)
            {
                double high = inHigh[today];
                double diffP = high - prevHigh;
                prevHigh = high;

                double low = inLow[today];
                double diffM = prevLow - low;
                prevLow = low;

                /* This must remain below to the += from the prevMinusDM/prevPlusDM,
                 * no break the Welles definition.
                 */
                prevMinusDM -= prevMinusDM / Period;
                prevPlusDM -= prevPlusDM / Period;

                if (diffM > 0 && diffP < diffM)
                    /* Minus Directional Movement */
                    prevMinusDM += diffM;
                else if (diffP > 0 && diffP > diffM)
                    /* Plus Directional Movement */
                    prevPlusDM += diffP;

                /* Calculate the max of the following three. */
                tempReal = prevHigh - prevLow;
                double tempReal2 = Math.Abs(prevHigh - prevClose);
                if (tempReal2 > tempReal)
                    tempReal = tempReal2;

                tempReal2 = Math.Abs(prevLow - prevClose);
                if (tempReal2 > tempReal)
                    tempReal = tempReal2;

                /* No break the Welles definition. */
                prevTR = prevTR - (prevTR / Period) + tempReal;

                prevClose = inClose[today];

                if ((!(((-0.00000001) < prevTR) && (prevTR < (0.00000001)))))
                {
                    plusDI = 100.0 * (prevMinusDM / prevTR);
                    minusDI = 100.0 * (prevPlusDM / prevTR);

                    tempReal = plusDI + minusDI;
                    if ((!(((-0.00000001) < tempReal) && (tempReal < (0.00000001)))))
                    {
                        tempReal = 100.0 * (Math.Abs(plusDI - minusDI) / tempReal);
                        prevADX = ((prevADX * (SmoothingPeriod - 1)) + tempReal) / SmoothingPeriod;
                    }
                }

                outReal[outIdx++] = prevADX;

                prevADXR = (prevADXR * (SmoothingPeriod - 1) + prevADX) / SmoothingPeriod;

                _pdiSeries.Add(minusDI);
                _mdiSeries.Add(plusDI);
                _adxSeries.Add(prevADX);
                _adxrSeries.Add(prevADXR);

                today++;
            }

            // Counts the outReal slots filled: the first ADX plus one per main-pass bar.
            outNbElement = outIdx;
        }

        public override int Count
        {
            // The length follows the bar collection, not the output series.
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
        /// IndicatorLoader fills this with the class name when it is still empty after
        /// construction.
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
