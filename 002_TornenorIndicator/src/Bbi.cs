/*
 * Computes the BBI line by averaging four simple moving averages of the origin data series, each
 * built with its own period parameter. Caculate creates four Sma objects over OrigDataSeries, runs
 * each one, reads their Data arrays and appends one value per bar to _bbiSeries, which BbiSeries
 * exposes for drawing. A bar whose averages include a NaN gets NaN. The four periods must be set
 * before Caculate runs, and each Sma's Data must hold at least Count values, since the loop
 * indexes them by bar.
 */
using Tornenor.Base.API;
using Tornenor.Indicator.Core;
using Tornenor.Indicator.Tool;

namespace Tornenor.Indicator
{
    /*
	==========================
	多空指标BBI
	==========================
	公式：BBI=(3日均线+6日均线+12日均线+24日均线)/4
	BBI是属于均线类型的指标，通过不同时间周期的均线求平均得出，将其直接画在K线图上，可以看出均线系统的支撑与压力
	【参数说明】：FirstPeriod表示3日均线的3，SecondPeriod表示6日均线的6，ThirdPeriod表示12日均线的12，FourthPeriod表示24日均线的24。其中：FirstPeriod<SecondPeriod<ThirdPeriod<FourthPeriod
	PS:
	当股价在BBI之上，属于强势多头市场，投资者应该持有股票
	当股价在BBI之下，属于强势空头市场，投资者应该持币观望
    */

    [Indicator("BBI", true)]
    public class Bbi : IndicatorBase
    {
        #region indicator private fields

        private string _name;
        private string _fullName;
        private string _description;
        private int _count;
        private double[] _data;
        private double _first;
        private double _last;
        private readonly DataSeries _bbiSeries;


        #endregion

        public Bbi(IBarCollection barCollection) : base(barCollection)
        {
            FirstPeriod = 3;
            SecondPeriod = 6;
            ThirdPeriod = 12;
            FourthPeriod = 24;

            _bbiSeries = new DataSeries();
        }

        [IndicatorParam]
        public int FirstPeriod { get; set; }

        [IndicatorParam]
        public int SecondPeriod { get; set; }

        [IndicatorParam]
        public int ThirdPeriod { get; set; }

        [IndicatorParam]
        public int FourthPeriod { get; set; }

        /// <summary>
        /// Declares the single drawn output: identifier and header "BBI", colour parsed by
        /// IndicatorOut from the ARGB string, drawn as a line.
        /// </summary>
        [IndicatorOut("BBI", "BBI", "#FFAFAFAF", IndicatorSharp.Line)]
        public ISeries BbiSeries
        {
            get { return _bbiSeries; }
        }

        #region methods

        public override void Caculate()
        {
            // Each average is computed over the same origin series with its own period, and each
            // is calculated before its Data array is read below.
            var nx1 = new Sma(OrigDataSeries, FirstPeriod);
            var nx2 = new Sma(OrigDataSeries, SecondPeriod);
            var nx3 = new Sma(OrigDataSeries, ThirdPeriod);
            var nx4 = new Sma(OrigDataSeries, FourthPeriod);

            nx1.Caculate();
            nx2.Caculate();
            nx3.Caculate();
            nx4.Caculate();

            double[] nx1Data = nx1.Data;
            double[] nx2Data = nx2.Data;
            double[] nx3Data = nx3.Data;
            double[] nx4Data = nx4.Data;

            // The loop runs once per bar in the collection, so the output gets exactly Count
            // entries.
            for (int i = 0; i < Count; i++)
            {
                // One NaN among the four averages is enough to make the bar NaN, so a partial mean
                // of fewer than four averages is never produced.
                if (double.IsNaN(nx1Data[i]) || double.IsNaN(nx2Data[i]) || double.IsNaN(nx3Data[i]) || double.IsNaN(nx4Data[i]))
                {
                    _bbiSeries.Add(double.NaN);
                }
                else
                {
                    // Example: averages 10, 11, 12 and 13 give (10 + 11 + 12 + 13) / 4 = 11.5.
                    _bbiSeries.Add((nx1Data[i] + nx2Data[i] + nx3Data[i] + nx4Data[i]) / 4);
                }
            }
        }

        /// <summary>
        /// Count is the number of bars, not the length of the output series.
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
