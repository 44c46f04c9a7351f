using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// A part of a repository: one row of its part type's table, with its values by property name.
    /// </summary>
    public partial class Part : PropertyContainer
    {
        private PartsRepository m_repository;
        private PnPRow m_row;

        internal Part(PartsRepository repository, PnPRow row)
        {
            m_repository = repository;
            m_row = row;
        }

        public PartsRepository Repository
        {
            get { return m_repository; }
        }

        /// <summary>
        /// The part's type: the name of its table.
        /// </summary>
        public string PartType
        {
            get { return m_row.ClassName; }
        }

        /// <summary>
        /// The part's id in its repository (0 until it is added).
        /// </summary>
        public int RowId
        {
            get { return m_row.RowId; }
        }

        public string PartGuid
        {
            get { return m_row.IsNull("PnPGuid") ? string.Empty : m_row.RowGuid.ToString(); }
            set { m_row.RowGuid = new Guid(value); }
        }

        /// <summary>
        /// The part family the part belongs to (its PartFamilyId), as text.
        /// </summary>
        public string PartFamilyID
        {
            get { return Convert.ToString(m_row["PartFamilyId"]); }
        }

        /// <summary>
        /// A property value; one that is not set reads as null.
        /// </summary>
        public override object this[string propertyName]
        {
            get { return m_row[propertyName]; }
            set { m_row[propertyName] = value; }
        }

        internal PnPRow Row
        {
            get { return m_row; }
        }
    }
}
