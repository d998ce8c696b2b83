/*
 * A bar whose prices, volume, date and time are set once in the constructor. The symbol and
 * interval arguments are accepted but not stored, so a bar does not carry them.
 */
namespace Tornenor.Base.API
{
    public class BarImpl : IBar
    {
        public BarImpl(decimal open, decimal high, decimal low, decimal close, long vol, int date, int time,
            string symbol, int interval)
        {
            Open = open;
            High = high;
            Low = low;
            Close = close;
            Volume = vol;
            Date = date;
            Time = time;
        }

        public decimal Open { get; private set; }

        public decimal High { get; private set; }

        public decimal Low { get; private set; }

        public decimal Close { get; private set; }

        public long Volume { get; private set; }

        public int Date { get; private set; }

        public int Time { get; private set; }
    }
}
