namespace Tornenor.Base.API
{
    /// <summary>
    /// The bars of one symbol and interval, oldest first. Every array has Count entries, index i
    /// belonging to bar i.
    /// </summary>
    public interface IBarCollection
    {
        int Count { get; }

        bool IsValid { get; }

        double[] OpenDouble();

        double[] HighDouble();

        double[] LowDouble();

        double[] CloseDouble();

        double[] VolDouble();

        /// <summary>
        /// The time of each bar as yyyyMMddHHmmss.
        /// </summary>
        long[] Date();
    }
}
