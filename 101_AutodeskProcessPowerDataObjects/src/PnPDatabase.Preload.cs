namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPDatabase
    {
        /// <summary>
        /// Loads the rows with these ids ahead of use. The database holds all its rows in memory
        /// from the moment it is opened, so they are loaded already.
        /// </summary>
        public void PreloadRows(PnPRowIdArray rowIds)
        {
        }
    }
}
