/*
 * Holds the database's manager of references to outside databases, built for this database on
 * first read unless one was assigned first.
 */
namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPDatabase
    {
        private PnPXDbReferenceManager m_xdbReferenceManager;

        /// <summary>The database's references to outside databases.</summary>
        public PnPXDbReferenceManager XDbReferenceManager
        {
            get { return m_xdbReferenceManager ?? (m_xdbReferenceManager = new PnPXDbReferenceManager(this)); }
            // Assigning null makes the next read build a new manager.
            set { m_xdbReferenceManager = value; }
        }
    }
}
