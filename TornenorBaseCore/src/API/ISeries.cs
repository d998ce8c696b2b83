namespace Tornenor.Base.API
{
    /// <summary>
    /// A numeric series indexed from the oldest value (0) to the newest (Count - 1).
    /// </summary>
    public interface ISeries
    {
        int Count { get; }

        double this[int index] { get; }

        double First { get; }

        double Last { get; }

        /// <summary>
        /// The n-th value back from the newest one; 0 gives Last.
        /// </summary>
        double LookBack(int n);

        /// <summary>
        /// The values as an array, index i belonging to bar i.
        /// </summary>
        double[] Data { get; }
    }
}
