/*
 * Computes MACD from the indicator's original data series. It takes a short and a long exponential
 * moving average and derives the DIF line from them. The DEA line is an EMA of DIF, and the MACD
 * bar values are derived from DIF and DEA. Periods default to 12, 26 and 9, or take the values
 * passed to the second constructor. Caculate builds each Tool.Ema fresh, runs it, and only then
 * reads its Data, so each stage depends on the one before it. The three results are appended to
 * the series the output properties expose.
 */
using System.Collections.Generic;
using Tornenor.Indicator.Core;
using Tornenor.Base.API;

using Tornenor.Base.Common;
using Tornenor.Base.Util;

namespace Tornenor.Indicator
{
    [Indicator("MACD", false)]
    public class Macd : IndicatorBase
    {
        /// <summary>
        /// These fields start with no text, so Name, FullName and Description return null until a
        /// caller assigns them.
        /// </summary>
        string _name;
        string _fullName;
        string _description;

        public Macd(IBarCollection barCollection)
            : base(barCollection)
        {
            this.ShortDays = 12;
            this.LongDays = 26;
            this.MidDays = 9;

            this._difSeries = new DataSeries();
            this._deaSeries = new DataSeries();
            this._macdSeries = new DataSeries();
        }

        /// <summary>
        /// The three periods are stored as given; nothing here requires shortDays to be smaller
        /// than longDays.
        /// </summary>
        public Macd(IBarCollection barCollection, int shortDays, int longDays, int midDays)
            : base(barCollection)
        {
            this.ShortDays = shortDays;
            this.LongDays = longDays;
            this.MidDays = midDays;

            this._difSeries = new DataSeries();
            this._deaSeries = new DataSeries();
            this._macdSeries = new DataSeries();
        }

        [IndicatorParam]
        public int ShortDays
        {
            get;
            set;
        }

        [IndicatorParam]
        public int LongDays
        {
            get;
            set;
        }

        [IndicatorParam]
        public int MidDays
        {
            get;
            set;
        }


        /// <summary>
        /// Readonly, so DifSeries always returns the object created in the constructor, and
        /// Caculate appends to it.
        /// </summary>
        readonly DataSeries _difSeries;
        [IndicatorOut("DIF", "DIF", "#FFAFAFAF", IndicatorSharp.Line)]
        public DataSeries DifSeries
        {
            get { return this._difSeries; }
        }

        readonly DataSeries _deaSeries;
        [IndicatorOut("DEA", "DEA", "#FFEBC005", IndicatorSharp.Line)]
        public DataSeries DeaSeries
        {
            get { return this._deaSeries; }
        }


        readonly DataSeries _macdSeries;
        /// <summary>
        /// Unlike DIF and DEA, the MACD values are drawn with the ZeroVLines style rather than as a
        /// line.
        /// </summary>
        [IndicatorOut("MACD", "MACD", "#FFC953CA", IndicatorSharp.ZeroVLines)]
        public DataSeries MacdSeries
        {
            get { return this._macdSeries; }
        }


        /// <summary>
        /// Replaced on every Caculate call, these fields keep the EMAs of the most recent run.
        /// </summary>
        Tool.Ema _emaShort;
        Tool.Ema _emaLong;

        public override void Caculate()
        {
            // Both averages read the same OrigDataSeries from the base class. Each must run
            // Caculate before its Data is read for the DIF step.
            this._emaShort = new Tool.Ema(this.OrigDataSeries, ShortDays);
            this._emaLong = new Tool.Ema(this.OrigDataSeries, LongDays);
            this._emaShort.Caculate();
            this._emaLong.Caculate();

            //// 计算 DIF
            double[] _difData = MathUtil.CalcDiff(this._emaShort.Data, this._emaLong.Data, 1.0);

            //// 计算 DEA
            Tool.Ema _deaEma = new Tool.Ema(new DataSeries(_difData), MidDays);
            // The DIF array is wrapped in a new DataSeries so Tool.Ema can smooth it over MidDays.
            // This Caculate must finish before _deaEma.Data feeds the MACD step. The MACD step
            // passes 2.0 as the third argument where DIF used 1.0.
            _deaEma.Caculate();

            //// 计算 MACD
            double[] _macdData = MathUtil.CalcDiff(_difData, _deaEma.Data, 2.0);

            // AddRange appends after any existing values. The DEA data comes from the local
            // _deaEma, which is not kept once the method returns.
            this.DifSeries.AddRange(_difData);
            this.DeaSeries.AddRange(_deaEma.Data);
            this.MacdSeries.AddRange(_macdData);
        }




        /// <summary>
        /// 获取数量 (DataSeries成员)
        /// </summary>
        public override int Count
        {
            // Taken live from the bar collection on each read, not from the length of the computed
            // series.
            get { return this.BarCollection.Count; }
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
