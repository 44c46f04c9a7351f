using Autodesk.ProcessPower.DataObjects;
using System.Collections.ObjectModel;
namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    /// Represents a set of properties of a single P&ID drawing in a database.
    /// </summary>
    public class DrawingProperties : EntityProperties
    {
        private string m_dwgGUID;

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="database">Database to which the drawing belongs.</param>
        /// <param name="dwgGuid">GUID of the drawing whose properties are to be set.</param>
        public DrawingProperties(PlantDatabase database, string dwgGuid)
            : base(database)
        {
            m_dwgGUID = dwgGuid;
        }

        /// <summary>
        /// Categories and properties come from the drawings class definition and are fetched again
        /// on each call, not cached.
        /// </summary>
        public override Collection<PropertyCategory> GetCategories()
        {
            return m_database.GetDrawingsClassDefinition().Categories;
        }

        public override Collection<EntityProperty> GetProperties()
        {
            return m_database.GetDrawingsClassDefinition().EntityProperties;
        }

        protected override void PreparePnPDataView()
        {
            PnPTable pnpDrawingTable = m_database.PnPDatabase.Tables["PnPDrawings"];
            m_pnpDataView = new PnPDataView(pnpDrawingTable);
            // Null is treated as empty, and quotes are doubled so the GUID stays one literal. A
            // GUID that matches no drawing gives an empty view, which the base class handles by
            // returning an empty string or skipping the write.
            m_pnpDataView.Filter = "PnPDrawingGuid='" + (m_dwgGUID ?? string.Empty).Replace("'", "''") + "'";
        }
    }
}
