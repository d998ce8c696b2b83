/*
 * Computes the Commodity Channel Index by calling the TA-Lib Core.Cci function on the bars' high,
 * low and close arrays with one Period. The library writes its results packed from the start of
 * the output array and reports outBeg, the first bar index that has a value; Caculate pads that
 * many NaNs in front so the series lines up with the bars. If the call fails or returns no values,
 * every bar gets NaN. StartIndex, 0 by default, is the first bar the library is asked to compute.
 */
using System;
using TicTacTec.TA.Library;
using Tornenor.Base.API;
using Tornenor.Indicator.Core;

namespace Tornenor.Indicator
{
    /*
	==========================
	商品路径指数（CCI指标）
	==========================
	CCI(N日)=（TP－MA）÷MD÷0.015 　　其中，TP=（最高价+最低价+收盘价）÷3 　　MA=近N日收盘价的累和÷N 　　MD=近N日（MA－收盘价）的累和÷N 　　0.015为计算系数，N为计算周期（CCI中记为CCI，CCI指数的计算周期可以自行设置，默认值为14）
	CCI主要是测量股价是否已超出常态分布范围。属于超买超卖类指标的一种，但是又不同于其他单一的超买超卖指标。
    */

    [Indicator("CCI", false)]
    public class Cci : IndicatorBase
    {
        #region indicator private fields

        private string _name;
        private string _fullName;
        private string _description;
        private int _count;
        private double[] _data;
        private double _first;
        private double _last;

        private readonly DataSeries _cciSeries;

        #endregion

        public Cci(IBarCollection barCollection) : base(barCollection)
        {
            Period = 14;
            _cciSeries = new DataSeries();
            StartIndex = 0;
        }

        [IndicatorParam]
        public int Period { get; set; }

        [IndicatorOut("CCI", "CCI", "#FFAFAFAF", IndicatorSharp.Line)]
        public ISeries CciSeries
        {
            get { return _cciSeries; }
        }

        /// <summary>
        /// Outside code can set StartIndex, but only this class reads it, passing it to the library
        /// as the start of the range.
        /// </summary>
        public int StartIndex { private get; set; }

        #region methods

        public override void Caculate()
        {
            int outBeg;
            int outNbElement;
            var startIdx = StartIndex;
            // The buffer is sized for every bar, but the library fills only its first outNbElement
            // slots.
            double[] outRealData = new double[Count];

            // The range startIdx to Count - 1 is inclusive at both ends.
            var retCode = TicTacTec.TA.Library.Core.Cci(startIdx, Count - 1, BarCollection.HighDouble(),
                BarCollection.LowDouble(), BarCollection.CloseDouble(), Period, out outBeg, out outNbElement, outRealData);

            // This covers a failed call and a successful one that yields nothing, for example when
            // there are fewer bars than the period needs; the output still gets one NaN per bar.
            if (retCode != TicTacTec.TA.Library.Core.RetCode.Success || outNbElement == 0)
            {
                for (int i = 0; i < Count; i++)
                {
                    _cciSeries.Add(Double.NaN);
                }

                return;
            }

            // backfill with NaN
            for (var i = 0; i < outBeg; i++)
            {
                _cciSeries.Add(Double.NaN);
            }

            // Example: 100 bars with period 14 typically give outBeg 13 and outNbElement 87, so 13
            // NaNs plus 87 values make 100 entries.
            for (int i = 0; i < outNbElement; i++)
            {
                _cciSeries.Add(outRealData[i]);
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

        #endregion

        #region properties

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
