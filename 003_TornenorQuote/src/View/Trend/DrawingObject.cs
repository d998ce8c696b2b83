using System;
using System.Windows.Media;

namespace Tornenor.Quote.View.Trend
{
    /// <summary>
    /// 画图对象
    /// </summary>
    class DrawingObject
    {
        /// <summary>
        /// 价格
        /// </summary>
        public const string DrawingIdTrend = "Trend";

        /// <summary>
        /// 价格均线
        /// </summary>
        public const string DrawingIdTrendma = "TrendMa";

        /// <summary>
        /// K线
        /// </summary>
        public const string DrawingIdCandle = "Candle";

        /// <summary>
        /// 成交量
        /// </summary>
        public const string DrawingIdVolume = "Volume";

        /// <summary>
        /// 5日均线
        /// </summary>
        public const string DrawingIdMaline5 = "MA5";

        /// <summary>
        /// 10日均线
        /// </summary>
        public const string DrawingIdMaline10 = "MA10";

        /// <summary>
        /// 20日均线
        /// </summary>
        public const string DrawingIdMaline20 = "MA20";

        /// <summary>
        /// 60日均线
        /// </summary>
        public const string DrawingIdMaline60 = "MA60";

        /// <summary>
        /// DIF
        /// </summary>
        public const string DrawingIdDif = "DIF";

        /// <summary>
        /// DEA
        /// </summary>
        public const string DrawingIdDea = "DEA";

        /// <summary>
        /// MACD
        /// </summary>
        public const string DrawingIdMacd = "MACD";

        /// <summary>
        /// K
        /// </summary>
        public const string DrawingIdK = "K";

        /// <summary>
        /// D
        /// </summary>
        public const string DrawingIdD = "D";

        /// <summary>
        /// J
        /// </summary>
        public const string DrawingIdJ = "J";

        /// <summary>
        /// RSI1
        /// </summary>
        public const string DrawingIdRsi1 = "RSI1";

        /// <summary>
        /// RSI2
        /// </summary>
        public const string DrawingIdRsi2 = "RSI2";

        /// <summary>
        /// RSI3
        /// </summary>
        public const string DrawingIdRsi3 = "RSI3";

        /// <summary>
        /// PSY和PSY_MA5
        /// </summary>
        public const string DrawingIdPsyma = "PSYMA";

        /// <summary>
        /// WR1
        /// </summary>
        public const string DrawingIdWr1 = "WR1";

        /// <summary>
        /// WR2
        /// </summary>
        public const string DrawingIdWr2 = "WR2";

        /// <summary>
        /// 颜色
        /// </summary>
        public Color Color;

        /// <summary>
        /// 画图函数
        /// </summary>
        public string DrawItemHandler;

        /// <summary>
        /// ID
        /// </summary>
        public string Id;

        /// <summary>
        /// This class checks no range and keeps whatever integer is assigned; a new instance holds
        /// 0 until the field is set, so a reader must decide for itself whether 0 is a real value
        /// or unset.
        /// </summary>
        public int Part;

        /// <summary>
        /// 粗细
        /// </summary>
        public double Thickness;

        /// <summary>
        /// 类型
        /// </summary>
        public DrawingObjectType Type;

        /// <summary>
        /// 坐标值
        /// </summary>
        public double[] Vals;
        
        /// <summary>
        /// 价格和均线
        /// </summary>
        public double[] Vals1;
        
        /// <summary>
        /// 成交量
        /// </summary>
        public double[] Vals2;

        /// <summary>
        /// A fourth value array beside Vals, Vals1 and Vals2, with no content fixed by this class.
        /// Like the others it starts as null, and assigning an array stores the reference, so later
        /// changes to that array show through here.
        /// </summary>
        public double[] Vals3;
    }
}
