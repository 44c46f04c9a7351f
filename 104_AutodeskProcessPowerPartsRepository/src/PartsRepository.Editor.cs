using System;
using System.Collections.Specialized;
using System.IO;
using Autodesk.ProcessPower.DataObjects;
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

        /// <summary>The kind of content the repository holds (its descriptor's ContentType, e.g. "Structural"); empty when not set.</summary>
        public string ContentType
        {
            get { return GetDescriptorValue("ContentType"); }
        }

        /// <summary>The part with that GUID (given as text), or null.</summary>
        public Part FindPart(string partGuid)
        {
            return Guid.TryParse(partGuid, out Guid guid) ? FindPart(guid) : null;
        }

        /// <summary>The parts of a type that pass the filter, only those row ids (when given), ordered by the sort properties.</summary>
        public PartQueryResults SelectParts(string partType, string filter, PnPRowIdArray rowIds, StringCollection sortProperties)
        {
            return SelectParts(partType, filter, null, rowIds, sortProperties);
        }
    }
}
