using Autodesk.ProcessPower.DataObjects;
using System.Xml.Serialization;
using System.IO;


namespace Autodesk.ProcessPower.Migration
{
    /// <summary>
    /// Contains methods for migrating project parts
    /// </summary>
    internal class ProjectMigrationUtils
    {
        /// <summary>
        /// The file's presence alone marks a migration as pending; its contents are not read here.
        /// </summary>
        public static bool DoesProjectPartSchemaRequireMigration(string XMLFileName)
        {
            // if XMLFileName exists, then an update is required.
            if (File.Exists(XMLFileName))
            {
                return (true);
            }
            else
            {
                return (false);
            }
        }

        /// <summary>
        /// Incremental schema updates to the project part.
        /// Applies each change listed in the XML file to the given database.
        /// </summary>
        /// <param name="XMLFileName"></param>
        /// <param name="db"></param>
        /// <returns>true if at least one change was applied.</returns>
        public static bool UpdateProjectPartSchema(string XMLFileName, PnPDatabase db)
        {
            bool performedMigration = false;
            // No change file means nothing to apply, so the result is false and the database is
            // left alone.
            if (DoesProjectPartSchemaRequireMigration(XMLFileName) == false)
            {
                return performedMigration;
            }
            try
            {
                // A file that cannot be opened or parsed ends here, and the outer catch turns it
                // into a false result.
                PnPSchemaUpdateItemCollection pnpUpdateItemCollection = PnPSchemaUpdateItemCollection.FromXmlFile(XMLFileName);
                foreach (PnPDbChange pnpDbChange in pnpUpdateItemCollection)
                {
                    // Each change is guarded on its own so one failing change does not stop the
                    // ones after it; a failed change simply leaves the flag as it was.
                    try
                    {
                        if (pnpDbChange.Execute(db) == true)
                        { performedMigration = true; }
                    }
                    catch
                    { }
                }
            }
            catch
            { }
            return performedMigration;
        }
   }
}
