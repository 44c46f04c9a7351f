using System.IO;
using Autodesk.ProcessPower.DataObjects.DbEngine;

namespace Autodesk.ProcessPower.PartsRepository
{
    public partial class PartsRepository
    {
        /// <summary>Whether the repository's file is read-only (a server database never is).</summary>
        public bool IsReadOnly
        {
            get
            {
                string fileName = (Database.DBEngine as PnPSQLiteDbEngine)?.FileName;
                return !string.IsNullOrEmpty(fileName) && File.Exists(fileName) && new FileInfo(fileName).IsReadOnly;
            }
        }

        /// <summary>
        /// The display-name string table the spec and catalog editor hands the repository (its
        /// AppStringTableReader, typed here as object: that reader's assembly references this one).
        /// </summary>
        public object StringTable { get; set; }
    }
}
