namespace Tornenor.Base.API
{
    /// <summary>
    /// Base of every indicator. It is built over a series, or over bars whose closing prices then
    /// serve as the series (OrigDataSeries).
    /// </summary>
    public abstract class AbstractIndicator : IIndicator
    {
        protected AbstractIndicator(ISeries series)
        {
            OrigDataSeries = series;
        }

        protected AbstractIndicator(IBarCollection barCollection)
        {
            BarCollection = barCollection;
            OrigDataSeries = new CloseSeries(barCollection);
        }

        /// <summary>
        /// The bars, or null for an indicator built over a series.
        /// </summary>
        protected IBarCollection BarCollection { get; private set; }

        /// <summary>
        /// The input series: the given series, or the closing prices of the bars.
        /// </summary>
        protected ISeries OrigDataSeries { get; private set; }

        public abstract int Count { get; }

        public abstract double First { get; }

        public abstract double Last { get; }

        public abstract double[] Data { get; }

        public abstract string Name { get; set; }

        public abstract string FullName { get; set; }

        public abstract string Description { get; set; }

        public abstract void Caculate();

        public virtual double this[int index]
        {
            get { return Data[index]; }
        }

        public virtual double LookBack(int n)
        {
            return this[Count - 1 - n];
        }

        /// <summary>
        /// Indicators that keep state between calculations clear it here.
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// The closing prices of a bar collection, read as they are when asked for.
        /// </summary>
        private sealed class CloseSeries : ISeries
        {
            private readonly IBarCollection _bars;

            public CloseSeries(IBarCollection bars)
            {
                _bars = bars;
            }

            public int Count
            {
                get { return _bars.Count; }
            }

            public double this[int index]
            {
                get { return _bars.CloseDouble()[index]; }
            }

            public double[] Data
            {
                get { return _bars.CloseDouble(); }
            }
        }
    }
}
