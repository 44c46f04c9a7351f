namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    /// Tells whether a view covers a single drawing or the whole project.
    /// </summary>
    public enum DataViewScope
    {
        Drawing,
        Project,
        /// <summary>The drawings chosen for the view (the rows linked to them).</summary>
        Intelligent
    }
}
