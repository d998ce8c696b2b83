/*
 * Shared colour constants, written as hex strings, that indicator classes pass to their
 * IndicatorOut attributes to style plotted series.
 */
namespace Tornenor.Indicator.Core
{
    public static class IndicatorColor
    {
        public const string QuoteIndicator1 = "#FFAFAFAF";
        public const string QuoteIndicator2 = "#FFEBC005";
        public const string QuoteIndicator3 = "#FFC953CA";
        public const string QuoteIndicator4 = "#FF00FF00";
    }
}
