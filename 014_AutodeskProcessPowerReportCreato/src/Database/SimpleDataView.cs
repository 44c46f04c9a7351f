namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    /// Top-level class for "Document settings / Sheet set info" views in the 'Report Creator'.
    /// </summary>
    public abstract class SimpleDataView : DataView
    {
        protected SimpleDataView(PlantDatabase database, bool readOnlyMode)
            : base(database, readOnlyMode)
        {
        }

        /// <summary>
        /// Returns one flat table with no node hierarchy, unlike the hierarchical views.
        /// </summary>
        public abstract PelberaDataTable GetDataTable();
    }
}
