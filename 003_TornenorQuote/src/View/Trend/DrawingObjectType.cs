/*
 * Internal set of drawing object kinds, adding a Trend member.
 */
namespace Tornenor.Quote.View.Trend
{
    internal enum DrawingObjectType
    {
        Line,
        ZeroVLines,
        CandleLine,
        VLines,
        MaLine,
        Trend
    }
}
