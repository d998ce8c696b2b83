/*
 * Packs a color's byte channels and a line thickness into one value.
 */
namespace Tornenor.Quote.Core
{
    public struct ColorArgs
    {
        public byte Alpah;
        public byte B;
        public byte G;
        public byte R;
        public double Thickness;
    }
}
