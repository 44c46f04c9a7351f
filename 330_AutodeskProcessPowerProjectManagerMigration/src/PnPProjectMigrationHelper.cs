using System.Globalization;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager.Migration
{
    /// <summary>The project format versions the migration steps start from, and whether a project still needs migrating.</summary>
    public static class PnPProjectMigrationHelper
    {
        /// <summary>The 2011 project format (migrated to 2012).</summary>
        public const string VERSION_4 = "4";

        /// <summary>The 2012 project format (migrated to 2013).</summary>
        public const string VERSION_5 = "5";

        /// <summary>The 2013 project format (migrated to 2014).</summary>
        public const string VERSION_6 = "6";

        /// <summary>Whether a project of this format version must be migrated before it is opened: a number older than this release's format.</summary>
        public static bool IsVersionRequireMigration(string version)
        {
            double number, current;
            return double.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                && double.TryParse(PnPProjectUtils.PRJ_VERSION_CURRENT, NumberStyles.Float, CultureInfo.InvariantCulture, out current)
                && number < current;
        }

        /// <summary>
        /// Whether moving the project's databases to SQL Server stopped midway: some parts' databases are on the server
        /// and others are still local files.
        /// </summary>
        public static bool IsMigrationToServerIncomplete(PlantProject prj)
        {
            int onServer = 0, local = 0;
            foreach (Project part in prj.ProjectParts)
            {
                PnPDatabase db = part.CacheDatabase;
                if (db == null || db.DBEngine == null)
                    continue;
                if (db.DBEngine.GetType().FullName == PnPDatabase.MsSQLEngineClass)
                    onServer++;
                else
                    local++;
            }
            return onServer > 0 && local > 0;
        }
    }
}
