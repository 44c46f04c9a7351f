using System.Collections.Specialized;

namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// Names, per table, the columns holding row ids of the same database; their values are
    /// translated to the target database's ids when rows are copied.
    /// </summary>
    public interface IPnPSyncXlateProvider
    {
        StringCollection GetColumns(string strTable);

        bool IsApplicable(string strTable);
    }
}
