using System.Collections.Generic;
using System.Linq;

namespace Tornenor.Base.API
{
    /// <summary>
    /// The bars of one symbol and interval in the order they were added. The arrays handed out are
    /// built on first use and rebuilt after the next AddBar.
    /// </summary>
    public class BarCollectionImpl : IBarCollection
    {
        private readonly List<IBar> _bars = new List<IBar>();
        private double[] _open;
        private double[] _high;
        private double[] _low;
        private double[] _close;
        private double[] _vol;
        private long[] _date;

        public BarCollectionImpl(BarInterval interval, string symbol)
        {
        }

        public int Count
        {
            get { return _bars.Count; }
        }

        public bool IsValid
        {
            get { return _bars.Count > 0; }
        }

        /// <summary>
        /// Appends a bar. instdataidx is the index of the data set the bar belongs to; a collection
        /// holds one data set, index 0.
        /// </summary>
        public static void AddBar(BarCollectionImpl barCollection, IBar bar, int instdataidx)
        {
            barCollection._bars.Add(bar);
            barCollection._open = barCollection._high = barCollection._low = null;
            barCollection._close = barCollection._vol = null;
            barCollection._date = null;
        }

        public double[] OpenDouble()
        {
            return _open ?? (_open = _bars.Select(bar => (double)bar.Open).ToArray());
        }

        public double[] HighDouble()
        {
            return _high ?? (_high = _bars.Select(bar => (double)bar.High).ToArray());
        }

        public double[] LowDouble()
        {
            return _low ?? (_low = _bars.Select(bar => (double)bar.Low).ToArray());
        }

        public double[] CloseDouble()
        {
            return _close ?? (_close = _bars.Select(bar => (double)bar.Close).ToArray());
        }

        public double[] VolDouble()
        {
            return _vol ?? (_vol = _bars.Select(bar => (double)bar.Volume).ToArray());
        }

        public long[] Date()
        {
            return _date ?? (_date = _bars.Select(bar => bar.Date * 1000000L + bar.Time).ToArray());
        }
    }
}
