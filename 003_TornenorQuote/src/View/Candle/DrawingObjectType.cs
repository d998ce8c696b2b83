/*
 * Enumerates five drawing object kinds, such as lines and candle lines.
 */
namespace Tornenor.Quote.View.Candle
{
    public enum DrawingObjectType
    {
        Line,
        ZeroVLines,
        CandleLine,
        VLines,
        MaLine
    }
}
