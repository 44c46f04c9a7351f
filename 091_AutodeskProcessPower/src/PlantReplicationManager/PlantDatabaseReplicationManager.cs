using System;

namespace Autodesk.ProcessPower.PlantReplicationManager
{
    /// <summary>
    /// The names of a replicated SQL Server database link's parameters, and the project
    /// database naming: a project's database is its prefix followed by "_PnId".
    /// </summary>
    public static class PlantDatabaseReplicationManager
    {
        public const string DataSource = "Data Source";
        public const string InitialCatalog = "Initial Catalog";
        public const string UserId = "User ID";
        public const string Password = "Password";
        public const string IntegratedSecurity = "Integrated Security";

        public const string DatabaseSuffix = "_PnId";

        /// <summary>
        /// The prefix of a project database name, e.g. "Plant1_PnId" gives "Plant1"; null when the
        /// name has no such suffix.
        /// </summary>
        public static string StripSuffix(string dbName)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                return null;
            }
            int pos = dbName.ToUpper().LastIndexOf(DatabaseSuffix.ToUpper());
            if (pos < 0)
            {
                return null;
            }
            return dbName.Substring(0, pos);
        }
    }
}
