namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// A project's or part's length unit family.
    /// </summary>
    public enum Units
    {
        Imperial,
        English = Imperial,
        Metric,
        Other,
        eUnitsUS = Imperial,
        eUnitsMetric = Metric
    }
}
