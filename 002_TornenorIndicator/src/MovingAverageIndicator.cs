/*
 * Wraps four simple moving averages of the indicator's original data series, with periods
 * defaulting to 5, 10, 20 and 60. Each output property returns a Tool.Sma object directly, so the
 * averages themselves are the series a consumer reads. Caculate first rebuilds all four Tool.Sma
 * objects from the current periods through PreCaculate, then asks each one to compute. Until the
 * first Caculate call the four fields, and so the four output properties, are null.
 */
using Tornenor.Indicator.Core;
using Tornenor.Base.API;

namespace Tornenor.Indicator
{
    [Indicator("MA", true)]
    public class MovingAverageIndicator : IndicatorBase
    {
        string _name;
        string _fullName;
        string _description;


        /// <summary>
        /// Only the periods are set here; unlike the other indicators in this set, the output
        /// objects are created later, in PreCaculate.
        /// </summary>
        public MovingAverageIndicator(IBarCollection barCollection)
            : base(barCollection)
        {
            this.Period1 = 5;
            this.Period2 = 10;
            this.Period3 = 20;
            this.Period4 = 60;
        }


        /// <summary>
        /// Period1 to Period4 feed Ma1Series to Ma4Series in the same order.
        /// </summary>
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

        [IndicatorParam]
        public int Period3
        {
            get;
            set;
        }

        [IndicatorParam]
        public int Period4
        {
            get;
            set;
        }


        /// <summary>
        /// Reassigned on every Caculate call, so a reference taken from Ma1Series before a
        /// recalculation still points at the old average.
        /// </summary>
        Tool.Sma _ma1Series;
        [IndicatorOut("MA1", "MA1", "#FFAFAFAF", IndicatorSharp.Line)]
        public ISeries Ma1Series
        {
            get { return this._ma1Series; }
        }

        Tool.Sma _ma2Series;
        [IndicatorOut("MA2", "MA2", "#FFEBC005", IndicatorSharp.Line)]
        public ISeries Ma2Series
        {
            get { return this._ma2Series; }
        }

        Tool.Sma _ma3Series;
        [IndicatorOut("MA3", "MA3", "#FFC953CA", IndicatorSharp.Line)]
        public ISeries Ma3Series
        {
            get { return this._ma3Series; }
        }

        Tool.Sma _ma4Series;
        [IndicatorOut("MA4", "MA4", "#FF00FF00", IndicatorSharp.Line)]
        public ISeries Ma4Series
        {
            get { return this._ma4Series; }
        }



        /// <summary>
        /// Builds new averages from the current periods, so a period changed through its property
        /// takes effect on the next Caculate.
        /// </summary>
        void PreCaculate()
        {
            this._ma1Series = new Tool.Sma(this.OrigDataSeries, this.Period1);

            this._ma2Series = new Tool.Sma(this.OrigDataSeries, this.Period2);

            this._ma3Series = new Tool.Sma(this.OrigDataSeries, this.Period3);

            this._ma4Series = new Tool.Sma(this.OrigDataSeries, this.Period4);
        }

        /// <summary>
        /// PreCaculate must come first; the four Caculate calls below would otherwise run on null
        /// fields or on averages built with old periods.
        /// </summary>
        public override void Caculate()
        {
            this.PreCaculate();
            this._ma1Series.Caculate();
            this._ma2Series.Caculate();
            this._ma3Series.Caculate();
            this._ma4Series.Caculate();
        }




        /// <summary>
        /// Count returns this field rather than the bar collection's count.
        /// </summary>
        int _count;
        /// <summary>
        /// 获取数量 (DataSeries成员)
        /// </summary>
        public override int Count
        {
            get { return this._count; }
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
            // The setter stores the value in _name, which starts as null.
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
