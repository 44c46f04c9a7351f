extern alias IsoAssembly;

using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public partial class SyncStyles
    {
        /// <summary>
        /// Stamps the drawing as synchronized now (its TimeStamp hint, UTC ticks), which IsDatabaseOutOfDate compares
        /// with the cache file's last write time.
        /// </summary>
        protected static void UpdateTimeStamp(Database db, Transaction tr)
        {
            new IsoAssembly::Autodesk.ProcessPower.Iso.PnPDrawingHintInfo(tr, db).TimeStamp = System.DateTime.UtcNow.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
