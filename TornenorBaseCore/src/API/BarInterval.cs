namespace Tornenor.Base.API
{
    /// <summary>
    /// The period of one bar.
    /// </summary>
    public enum BarInterval
    {
        NONE,
        Minute,
        Minute5,
        Minute15,
        Minute30,
        Minute60,
        Day,
        Week,
        Month,
    }
}
