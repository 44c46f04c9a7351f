/*
 * Holds the data for one offpage-connector row in the list or preview. Each row wraps the
 * connector model that an OPCViewModel returns for the row id, and reads the drawing, line and
 * line-group models and their ids through it. It also carries a list of category/name/value
 * property units, a source flag and a 3D extent that stays at its default until the preview helper
 * computes it.
 */
using System.Collections.Generic;

using System.ComponentModel;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    using Autodesk.ProcessPower.PnIDDrawingTools;
    using Autodesk.ProcessPower.PnIDObjects;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.ProcessPower.PnIDUiMgd;

    ///*********************************************************************
    ///
    ///      OPCListDataRow class definition. A row to be displayed in the OPC list or preview
    ///
    ///*********************************************************************
    internal class PropertyUnit
    {
        public string Name;
        public string Value;
        public string Category;
        public int RowId;
        /// <summary>
        /// Stores the four arguments as given, with no checks, so a unit can hold null strings or
        /// any row id.
        /// </summary>
        public PropertyUnit(string category, string name, string value, int id)
        {
            Category = category;
            Name = name;
            Value = value;
            RowId = id;
        }
    }
    internal class OPCListDataRow
    {
        #region Member Variables
        public Extents3d Extent;
        public bool IsSource;
        public System.Collections.Generic.List<PropertyUnit> PropertyUnits;
        private OPCViewModel.IConnectorModel m_cnModel;
        #endregion
        #region public interface
        /// <summary>
        /// These ids are read through the connector model on every access rather than being copied
        /// into the row.
        /// </summary>
        public int OPCRowId { get { return m_cnModel.RowId; } }
        public int LineRowId { get { return this.LineModel.RowId; } }
        public int LineGroupRowId { get { return this.LineModel.LineGroupModel.RowId; } }
        public int DwgRowId { get { return this.DrawingModel.RowId; } }
        public OPCViewModel.IConnectorModel ConnectorModel { get { return m_cnModel; } }
        public OPCViewModel.IDrawingModel DrawingModel { get { return m_cnModel.DrawingModel; } }
        public OPCViewModel.ILineModel LineModel {get { return m_cnModel.LineModel; } }
        public bool IsConnected {get { return m_cnModel.IsConnected; } }
        #endregion
        public OPCListDataRow(int opcRowId, OPCViewModel ovm)
        {
            IsSource = false;
            PropertyUnits = new System.Collections.Generic.List<PropertyUnit>();
            // A default-constructed Extents3d is the "not yet computed" marker that
            // IsExtentInitialized tests for.
            Extent = new Extents3d();
            m_cnModel = ovm.GetConnectorModel(opcRowId);
        }
        /// <summary>
        /// Returns true once Extent differs from a default Extents3d; a computed extent equal to
        /// the default would still read as uninitialized.
        /// </summary>
        public bool IsExtentInitialized()
        {
            return !Extent.IsEqualTo(new Extents3d());
        }
    }
}
