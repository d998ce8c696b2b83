/*
 * Computes three bias lines, each giving, for every bar, the percentage by which the origin series
 * value sits above or below one simple moving average. Caculate builds and runs three Sma objects
 * with the three periods, then walks every bar once and appends one value to each of the three
 * DataSeries exposed as the BIAS1, BIAS2 and BIAS3 outputs. Each line checks only its own average,
 * so a NaN in one average leaves the other two lines unaffected. The periods must be set before
 * Caculate runs.
 */
using System;
using Tornenor.Base.API;
using Tornenor.Indicator.Core;
using Tornenor.Indicator.Tool;

namespace Tornenor.Indicator
{
    /*
==========================
设置三条均线，比如N1=6日，N2=12日，N3=24日，计算这三条均线的乖离率，计算公式如下

BIAS1=(今天收盘价 - N1日均值)除以 N1日均值
BIAS2=(今天收盘价 - N2日均值)除以 N2日均值
BIAS3=(今天收盘价 - N3日均值)除以 N3日均值

指标解读法则
BIAS过高，表示买进的力量比较大，价格过高的部分会在市场力量的调整下而回调。
BIAS<0(即负乖离大，低于均价10%以上)，空头市场的反弹(即买点)，值越小，买点越有效。
BIAS>0(即正乖离大，高于均价10%以上)，多头市场的回调(即卖点)值越大，卖点越有效。
    */

    [Indicator("BIAS", false)]
    public class Bias : IndicatorBase
    {
        #region indicator private fields

        private string _name;
        private string _fullName;
        private string _description;
        private int _count;
        private double[] _data;
        private double _first;
        private double _last;

        private readonly DataSeries _bias1Series;
        private readonly DataSeries _bias2Series;
        private readonly DataSeries _bias3Series;

        #endregion

        public Bias(IBarCollection barCollection) : base(barCollection)
        {
            // Default periods are 6, 12 and 24 bars.
            FirstPeriod = 6;
            SecondPeriod = 12;
            ThirdPeriod = 24;
            _bias1Series = new DataSeries();
            _bias2Series = new DataSeries();
            _bias3Series = new DataSeries();
            StartIndex = 0;
        }

        [IndicatorParam]
        public int FirstPeriod { get; set; }

        [IndicatorParam]
        public int SecondPeriod { get; set; }

        [IndicatorParam]
        public int ThirdPeriod { get; set; }

        /// <summary>
        /// The three outputs differ only in identifier, header and line colour.
        /// </summary>
        [IndicatorOut("BIAS1", "BIAS1", "#FFAFAFAF", IndicatorSharp.Line)]
        public ISeries Bias1Series
        {
            get { return _bias1Series; }
        }

        [IndicatorOut("BIAS2", "BIAS2", "#FFEBC005", IndicatorSharp.Line)]
        public ISeries Bias2Series
        {
            get { return _bias2Series; }
        }

        [IndicatorOut("BIAS3", "BIAS3", "#FFC953CA", IndicatorSharp.Line)]
        public ISeries Bias3Series
        {
            get { return _bias3Series; }
        }

        /// <summary>
        /// Outside code can set StartIndex, but only this class can read it.
        /// </summary>
        public int StartIndex { private get; set; }
        #region methods

        public override void Caculate()
        {
            // The averages are read below by indexing the Sma objects directly, after each has
            // been calculated.
            var sma1 = new Sma(OrigDataSeries, FirstPeriod);
            var sma2 = new Sma(OrigDataSeries, SecondPeriod);
            var sma3 = new Sma(OrigDataSeries, ThirdPeriod);

            sma1.Caculate();
            sma2.Caculate();
            sma3.Caculate();

            // One pass appends exactly one value per bar to each of the three series, keeping all
            // three aligned with the bars.
            for (int i = 0; i < Count; i++)
            {
                if (Double.IsNaN(sma1[i]))
                {
                    _bias1Series.Add(Double.NaN);
                }
                else
                {
                    // Example: value 105 and average 100 give (105 - 100) / 100 * 100 = 5; value
                    // 95 gives -5. A zero average yields infinity or NaN by double arithmetic
                    // rather than an exception.
                    _bias1Series.Add((OrigDataSeries[i] - sma1[i])/sma1[i]*100);
                }

                if (Double.IsNaN(sma2[i]))
                {
                    _bias2Series.Add(Double.NaN);
                }
                else
                {
                    _bias2Series.Add((OrigDataSeries[i] - sma2[i])/sma2[i]*100);
                }

                if (Double.IsNaN(sma3[i]))
                {
                    _bias3Series.Add(Double.NaN);
                }
                else
                {
                    _bias3Series.Add((OrigDataSeries[i] - sma3[i])/sma3[i]*100);
                }
            }
        }

        /// <summary>
        /// Count comes from the bar collection, so the origin series and each Sma must hold at
        /// least that many values.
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
