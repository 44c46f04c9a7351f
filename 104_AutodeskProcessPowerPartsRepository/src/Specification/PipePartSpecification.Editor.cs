using System.Collections.Specialized;
using System.Data.Common;
using System.IO;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    /// <summary>A package part writes its content to a stream and reads it back.</summary>
    public partial interface SpecificationPackagePart
    {
        void ToStream(Stream stream);
        void FromStream(Stream stream);
    }

    /// <summary>
    /// What the spec editor adds to a spec: spec parts made from catalog parts, and the package parts kept with
    /// the spec (in its XPackageParts table, one row per part name, with its content type, its path in the
    /// package and its content).
    /// </summary>
    public partial class PipePartSpecification
    {
        public const string PackagePartsTable = "XPackageParts";

        /// <summary>
        /// A new spec part (not yet added) of the catalog part's type, holding the catalog part's values for the
        /// properties the spec's table has, with copies of its ports.
        /// </summary>
        public Part NewPartFromCatalogPart(Part catalogPart)
        {
            Part part = NewPart(catalogPart.PartType);
            StringCollection names = part.PropertyNames;
            foreach (string name in catalogPart.PropertyNames)
                if (names.Contains(name))
                    part[name] = catalogPart[name];
            foreach (Port catalogPort in catalogPart.Ports)
            {
                Port port = part.NewPort(System.Convert.ToString(catalogPort[Part.PortNameProperty]));
                StringCollection portNames = port.PropertyNames;
                foreach (string name in catalogPort.PropertyNames)
                    if (portNames.Contains(name))
                        port[name] = catalogPort[name];
                part.Ports.Add(port);
            }
            return part;
        }

        /// <summary>Reads the named package part into the given part; false when the spec holds none of that name.</summary>
        public bool LoadXPackagePart(string name, string contentType, string uri, SpecificationPackagePart part)
        {
            if (!HasPackagePartsTable())
                return false;
            using (DbCommand command = Command("SELECT Content FROM " + PackagePartsTable + " WHERE Name = @name", name))
            {
                byte[] content = command.ExecuteScalar() as byte[];
                if (content == null)
                    return false;
                using (MemoryStream stream = new MemoryStream(content))
                    part.FromStream(stream);
                return true;
            }
        }

        /// <summary>Writes the part under its name (replacing what the spec held under it).</summary>
        public void SaveXPackagePart(string name, string contentType, string uri, SpecificationPackagePart part)
        {
            byte[] content;
            using (MemoryStream stream = new MemoryStream())
            {
                part.ToStream(stream);
                content = stream.ToArray();
            }
            if (!HasPackagePartsTable())
                using (DbCommand create = Command("CREATE TABLE " + PackagePartsTable + " (Name TEXT PRIMARY KEY, ContentType TEXT, Uri TEXT, Content BLOB)", null))
                    create.ExecuteNonQuery();
            using (DbCommand command = Command("INSERT OR REPLACE INTO " + PackagePartsTable + " (Name, ContentType, Uri, Content) VALUES (@name, @type, @uri, @content)", name))
            {
                AddParameter(command, "@type", contentType);
                AddParameter(command, "@uri", uri);
                AddParameter(command, "@content", content);
                command.ExecuteNonQuery();
            }
        }

        private bool HasPackagePartsTable()
        {
            using (DbCommand command = Command("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @name", PackagePartsTable))
                return System.Convert.ToInt32(command.ExecuteScalar()) > 0;
        }

        private DbCommand Command(string sql, string name)
        {
            DbCommand command = Database.DBEngine.CreateCommand(sql);
            if (name != null)
                AddParameter(command, "@name", name);
            return command;
        }

        private static void AddParameter(DbCommand command, string parameterName, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.Value = value ?? (object)System.DBNull.Value;
            command.Parameters.Add(parameter);
        }
    }
}
