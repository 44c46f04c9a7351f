using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PlantReplicationManager
{
    /// <summary>
    /// A panel that edits the parameters of one kind of database link.
    /// </summary>
    public interface IConnectionParameters
    {
        PnPDatabaseLink DatabaseLink { get; set; }

        /// <summary>
        /// When set, a link is handed out only for a database that is there.
        /// </summary>
        bool CheckDbExistance { get; set; }
    }
}
