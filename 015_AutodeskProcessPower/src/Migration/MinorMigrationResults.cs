/*
 * Holds the outcome of a minor project migration: whether settings changed, which project files
 * were touched, and whether it succeeded.
 */
using Autodesk.ProcessPower.ProjectManager;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.Migration
{
    /// <summary>
    /// Reveals details about minor migration.
    /// </summary>
    public class MinorMigrationResults
    {
        /// <summary>
        /// Starts as no change and failure, so callers set Success only once the migration has
        /// finished.
        /// </summary>
        internal MinorMigrationResults()
        {
            SettingsAffected = false;
            ProjectFilesAffected = new List<PnPProjectFile>();
            Success = false;
        }
        public bool SettingsAffected { get; set; }
        public List<PnPProjectFile> ProjectFilesAffected { get; set; }
        public bool Success { get; set; }
    }
}
