namespace Tornenor.Base.API
{
    /// <summary>
    /// A numeric series indexed from the oldest value (0) to the newest (Count - 1).
    /// </summary>
    public interface ISeries
    {
        int Count { get; }

        double this[int index] { get; }

        /// <summary>
        /// The values as an array, index i belonging to bar i.
        /// </summary>
        double[] Data { get; }
    }
}
