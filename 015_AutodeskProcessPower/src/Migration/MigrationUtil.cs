using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Migration
{
    /// <summary>
    /// The P&amp;ID drawing steps of the 2013->2014 migration. The old styles drawing and line group (PNP_SLINEGROUP)
    /// formats they convert are told by no caller or part, so nothing is converted: each reports it was not migrated.
    /// </summary>
    internal static class MigrationUtil
    {
        /// <summary>Migrates the styles of the source styles drawing into the target; false: not migrated.</summary>
        public static bool migrateDWG(Database source, Database target, object options)
        {
            return false;
        }

        /// <summary>Migrates the drawing's line groups before their dictionary is removed; false: not migrated.</summary>
        public static bool migrateSlineGroups(Database dwg)
        {
            return false;
        }
    }
}
