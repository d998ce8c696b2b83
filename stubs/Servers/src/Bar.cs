namespace Servers
{
    /// <summary>
    /// One candle of the stand-in quote server: prices in yuan, volume in shares, money in yuan; Date as the answer carries it.
    /// </summary>
    public class Bar
    {
        public uint Date { get; set; }

        public double Open { get; set; }

        public double High { get; set; }

        public double Low { get; set; }

        public double Close { get; set; }

        public long Volume { get; set; }

        public double Money { get; set; }
    }
}
