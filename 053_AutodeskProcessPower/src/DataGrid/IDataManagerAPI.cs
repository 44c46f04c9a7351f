using Autodesk.ProcessPower.PnPDataManager;

namespace Autodesk.ProcessPower.DataGrid
{
    /// <summary>
    /// Public interface for passing data from the updated Data Grid View to the Data Manager.
    /// </summary>
    public interface IDataManagerAPI : IPnPDataGridControlsHost
    {
        /// <summary>
        /// Gives the grid direct access to the data manager behind the host.
        /// </summary>
        PnPDataManager.PnPDataManager DataManager { get; }
    }
}
