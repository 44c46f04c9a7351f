using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// A catalog or specification: a database of part tables (one table per part type, derived
    /// tables for the kinds of a type) and a RepositoryDescriptor table whose one row holds the
    /// repository's name, description and content version. Edits made through the repository
    /// (AddPart, descriptor values) are accepted and written at once while AutoAccept is on;
    /// with it off they wait for AcceptChanges, and a repository closed before that drops them.
    /// </summary>
    public partial class PartsRepository : IDisposable
    {
        public const string RepositoryDescriptorTable = "RepositoryDescriptor";

        private PnPDatabase m_database;
        private bool m_autoAccept = true;
        // A repository over a database that another holds (AttachedRepository) leaves it open when closed.
        private bool m_attached;

        protected PartsRepository(PnPDatabase database)
        {
            m_database = database;
        }

        /// <summary>
        /// Opens a repository file of any kind (catalog, specification or other parts database).
        /// </summary>
        public static PartsRepository Open(string fileName)
        {
            return new PartsRepository(PnPDatabase.Open(fileName));
        }

        /// <summary>
        /// The parts repository held in a database another (the project's) has attached: the
        /// repository over that database. Changes are accepted one by one unless readOnly.
        /// </summary>
        public static PartsRepository AttachedRepository(PnPDatabase database, bool readOnly)
        {
            PartsRepository repository = new PartsRepository(database);
            repository.AutoAccept = !readOnly;
            repository.m_attached = true;
            return repository;
        }

        public PnPDatabase Database
        {
            get { return m_database; }
        }

        /// <summary>
        /// The repository's name: its file name without the extension, or the name its link gives. Setting it
        /// writes the name into the descriptor (the editor renames a spec after its file).
        /// </summary>
        public string Name
        {
            get { return m_database.Name; }
            set { SetDescriptorValue("Name", value); }
        }

        public bool AutoAccept
        {
            get { return m_autoAccept; }
            set { m_autoAccept = value; }
        }

        /// <summary>
        /// The content version, empty when the descriptor holds none (content saved before the
        /// descriptor had a Version column). Setting it needs the Version column.
        /// </summary>
        public string Version
        {
            get { return GetDescriptorValue("Version"); }
            set { SetDescriptorValue("Version", value); }
        }

        /// <summary>
        /// The version the content had before it was last upgraded.
        /// </summary>
        public string OriginalVersion
        {
            get { return GetDescriptorValue("OriginalVersion"); }
            set { SetDescriptorValue("OriginalVersion", value); }
        }

        public string Description
        {
            get { return GetDescriptorValue("Description"); }
            set { SetDescriptorValue("Description", value); }
        }

        public bool PartTypeExists(string partType)
        {
            return m_database.Tables.Contains(partType);
        }

        /// <summary>
        /// The table of a part type, or null when the repository has no such type.
        /// </summary>
        public PnPTable GetPartTable(string partType)
        {
            return m_database.Tables[partType];
        }

        /// <summary>
        /// A new part of the given type, not yet in the repository (see AddPart).
        /// </summary>
        public Part NewPart(string partType)
        {
            PnPTable table = GetPartTable(partType);
            if (table == null)
                throw new PnPException(PnPCompletionStatus.TableNotFound, "Part type " + partType + " not found in " + Name);
            return CreatePartFromRow(table.NewRow());
        }

        public void AddPart(Part part)
        {
            part.Row.Table.Rows.Add(part.Row);
            part.AddNewPorts();
            OnPartAdded(part);
            OnChanged();
        }

        /// <summary>
        /// The parts of a type, its derived types included, that match the filter (a column
        /// expression such as "NominalDiameter = 2"); an empty filter selects them all.
        /// </summary>
        public PartQueryResults SelectParts(string partType, string filter)
        {
            PnPTable table = GetPartTable(partType);
            if (table == null)
                return new PartQueryResults(new Part[0]);
            return new PartQueryResults(table.Select(filter).Select(row => CreatePartFromRow(row)).ToArray());
        }

        /// <summary>
        /// The parts of a type (derived types included) whose PartFamilyId is the given family.
        /// </summary>
        public PartQueryResults SelectPartsByFamilyGuid(string partType, string partFamilyId)
        {
            PartQueryResults all = SelectParts(partType, null);
            return new PartQueryResults(all.Where(part => string.Compare(part.PartFamilyID, partFamilyId, StringComparison.OrdinalIgnoreCase) == 0).ToArray());
        }

        public PartQueryResults SelectPartsByFamilyGuid(string partType, Guid partFamilyId)
        {
            return SelectPartsByFamilyGuid(partType, partFamilyId.ToString());
        }

        /// <summary>
        /// The part with the given GUID, or null.
        /// </summary>
        public Part FindPart(Guid partGuid)
        {
            foreach (PnPTable table in m_database.Tables)
            {
                PnPRow row = table.Rows.FirstOrDefault(r => r.RowGuid == partGuid);
                if (row != null)
                    return CreatePartFromRow(row);
            }
            return null;
        }

        /// <summary>
        /// The part with the given row id, or null.
        /// </summary>
        public Part FindPart(int rowId)
        {
            PnPRow row = m_database.GetRow(rowId);
            return row == null ? null : CreatePartFromRow(row);
        }

        public void AcceptChanges()
        {
            m_database.AcceptChanges();
        }

        public void RejectChanges()
        {
            m_database.RejectChanges();
        }

        /// <summary>
        /// Closes the database; edits not yet accepted are not written.
        /// </summary>
        public void Close()
        {
            if (!m_attached)
                m_database.Close();
        }

        public void Dispose()
        {
            Close();
        }

        protected void OnChanged()
        {
            if (m_autoAccept)
                AcceptChanges();
        }

        private PnPRow DescriptorRow(bool create)
        {
            PnPTable table = GetPartTable(RepositoryDescriptorTable);
            if (table == null)
            {
                if (!create)
                    return null;
                throw new PnPException(PnPCompletionStatus.TableNotFound, RepositoryDescriptorTable + " not found in " + Name);
            }
            PnPRow row = table.Rows.FirstOrDefault();
            if (row == null && create)
            {
                row = table.NewRow();
                table.Rows.Add(row);
            }
            return row;
        }

        private string GetDescriptorValue(string column)
        {
            PnPRow row = DescriptorRow(false);
            if (row == null || !row.Table.AllColumns.Contains(column))
                return string.Empty;
            return row[column] as string ?? string.Empty;
        }

        protected void SetDescriptorValue(string column, string value)
        {
            DescriptorRow(true)[column] = value;
            OnChanged();
        }
    }
}
