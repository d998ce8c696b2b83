namespace Tornenor.Base.API
{
    /// <summary>
    /// An indicator created by name and calculated over its input series or bars.
    /// </summary>
    public interface IIndicator : ISeries
    {
        string Name { get; set; }

        string FullName { get; set; }

        void Caculate();
    }
}
