/*
 * Computes three RSI lines on bar volume rather than on price, using TA-Lib's Core.Rsi with
 * periods N1, N2 and N3. Each result is appended to its own DataSeries, which the RSI1 to RSI3
 * outputs expose for plotting. Every series is padded with leading NaN so that its indexes line up
 * with bar indexes. Caculate only appends to the series, so each call adds another run of values
 * after any earlier ones.
 */
using System;
using TicTacTec.TA.Library;
using Tornenor.Base.API;
using Tornenor.Indicator.Core;

namespace Tornenor.Indicator
{
    [Indicator("VRSI", false)]
    public class Vrsi : IndicatorBase
    {
        #region private attributes

        private string _name;
        private string _fullName;
        private string _description;

        private int _count;

        private double[] _data;
        private double _first;
        private double _last;

        private readonly DataSeries _rsi1Series;
        private readonly DataSeries _rsi2Series;
        private readonly DataSeries _rsi3Series;
        #endregion
        public Vrsi(IBarCollection barCollection)
            : base(barCollection)
        {
            // Default RSI periods of 6, 12 and 24 bars; as tagged parameters they can be changed
            // before Caculate runs.
            N1 = 6;
            N2 = 12;
            N3 = 24;

            _rsi1Series = new DataSeries();
            _rsi2Series = new DataSeries();
            _rsi3Series = new DataSeries();

            // The default of 0 makes TA-Lib compute from the first bar, and Caculate then pads the
            // skipped head with NaN.
            StartIndex = 0;
        }

        #region public attributes

        [IndicatorParam]
        public int N1 { get; set; }

        [IndicatorParam]
        public int N2 { get; set; }

        [IndicatorParam]
        public int N3 { get; set; }

        [IndicatorOut("RSI1", "RSI1", IndicatorColor.QuoteIndicator1, IndicatorSharp.Line)]
        public ISeries Rsi1Series
        {
            get { return _rsi1Series; }
        }

        [IndicatorOut("RSI2", "RSI2", IndicatorColor.QuoteIndicator2, IndicatorSharp.Line)]
        public ISeries Rsi2Series
        {
            get { return _rsi2Series; }
        }

        [IndicatorOut("RSI3", "RSI3", IndicatorColor.QuoteIndicator3, IndicatorSharp.Line)]
        public ISeries Rsi3Series
        {
            get { return _rsi3Series; }
        }

        /// <summary>
        /// Passed to TA-Lib as startIdx; outBegIdx is an absolute bar index, so the NaN padding
        /// keeps alignment for any start.
        /// </summary>
        public int StartIndex { get; set; }

        #endregion

        public override void Caculate()
        {
            int outBegIdx1, outNBElement1;
            int outBegIdx, outNbElement;
            int startIndex = StartIndex;
            // TA-Lib writes results from index 0 of this buffer, not from outBegIdx, so a buffer
            // of Count slots always fits the output.
            var dataArray = new Double[Count];
            // The range runs from startIndex to the last bar (Count - 1). With no bars, endIdx is
            // -1, TA-Lib returns an error code, and the fallback loop adds nothing.
            var result1 = TicTacTec.TA.Library.Core.Rsi(startIndex, Count - 1, BarCollection.VolDouble(), N1, out outBegIdx1, out outNBElement1, dataArray);
            // On failure, or when the data is too short for the period, the series still gets one
            // NaN per bar so its length matches the bars.
            if (result1 != TicTacTec.TA.Library.Core.RetCode.Success || outNBElement1 == 0)
            {
                for (var i = 0; i < Count; i++)
                {
                    _rsi1Series.Add(double.NaN);
                }
            }
            else
            {
                // Bars before outBegIdx have no RSI value. For example, with N1 = 6 and outBegIdx
                // = 6, bars 0 to 5 get NaN, and then outNBElement1 values follow, so the total is
                // Count.
                for (var i = 0; i < outBegIdx1; i++)
                {
                    _rsi1Series.Add(double.NaN);
                }
                for (var i = 0; i < outNBElement1; i++)
                {
                    _rsi1Series.Add(dataArray[i]);
                }
            }
            // Each period gets its own buffer, and only the first outNbElement entries of it are
            // read.
            dataArray = new Double[Count];
            // outBegIdx and outNbElement are shared by the RSI2 and RSI3 calls; each Rsi call
            // overwrites them before they are read.
            var result2 = TicTacTec.TA.Library.Core.Rsi(startIndex, Count - 1, BarCollection.VolDouble(), N2, out outBegIdx, out outNbElement, dataArray);

            if (result2 != TicTacTec.TA.Library.Core.RetCode.Success || outNbElement == 0)
            {
                for (var i = 0; i < Count; i++)
                {
                    _rsi2Series.Add(double.NaN);
                }
            }
            else
            {
                for (var i = 0; i < outBegIdx; i++)
                {
                    _rsi2Series.Add(double.NaN);
                }
                for (var i = 0; i < outNbElement; i++)
                {
                    _rsi2Series.Add(dataArray[i]);
                }
            }

            dataArray = new Double[Count];
            // The longest period (default 24) starts latest, so RSI3 carries the most leading NaN.
            var result3 = TicTacTec.TA.Library.Core.Rsi(startIndex, Count - 1, BarCollection.VolDouble(), N3, out outBegIdx, out outNbElement, dataArray);

            if (result3 != TicTacTec.TA.Library.Core.RetCode.Success || outNbElement == 0)
            {
                for (var i = 0; i < Count; i++)
                {
                    _rsi3Series.Add(double.NaN);
                }
            }
            else
            {
                for (var i = 0; i < outBegIdx; i++)
                {
                    _rsi3Series.Add(double.NaN);
                }
                for (var i = 0; i < outNbElement; i++)
                {
                    _rsi3Series.Add(dataArray[i]);
                }
            }
        }

        #region Implementation of IIndicator

        /// <summary>
        /// Count is read live from the bar collection, and each Caculate call sizes its buffers and
        /// ranges from it.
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
