namespace Tornenor.Base.API
{
    /// <summary>
    /// One bar: prices, volume and the time it belongs to.
    /// </summary>
    public interface IBar
    {
        decimal Open { get; }

        decimal High { get; }

        decimal Low { get; }

        decimal Close { get; }

        long Volume { get; }

        /// <summary>
        /// yyyyMMdd
        /// </summary>
        int Date { get; }

        /// <summary>
        /// HHmmss
        /// </summary>
        int Time { get; }
    }
}
