/*
 * Plain data holder for one candle-chart drawing: an Id, a type, a colour, a line thickness, a
 * Part number and up to four value arrays, plus fixed Ids for the candle, volume and four
 * moving-average lines.
 */
using System.Windows.Media;

namespace Tornenor.Quote.View.Candle
{
    public class DrawingObject
    {
        public readonly string DrawItemHandler;
        public Color Color;

        public string Id;

        public int Part;
        public double Thickness;
        public DrawingObjectType Type;
        public double[] Vals;
        public double[] Vals1;
        public double[] Vals2;
        public double[] Vals3;

        public const string DrawingIdCandle = "Candle";
        public const string DrawingIdVolume = "Volume";
        public const string DrawingIdMaline5 = "MA5";
        public const string DrawingIdMaline10 = "MA10";
        public const string DrawingIdMaline20 = "MA20";
        public const string DrawingIdMaline60 = "MA60";
    }
}
