/*
 * Connects a project to the data grid and turns object-name query nodes into SQL text.
 * GridInterfaceImp keeps the project it is built with and hands it, and its DataLinksManager, to
 * the grid. All its other members answer with fixed values. FilterFormatter handles only name
 * nodes itself and passes every other node to the base formatter. It splits the last name's body
 * on dots and converts each piece with PnPDatabase.ToSQLIdentifier.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
namespace Autodesk.ProcessPower.PnPProjectSetup
{

   
    #region GridInterfaceImp
    class  GridInterfaceImp : Autodesk.ProcessPower.DataGrid.IPnPDataGridControlsHost
    {
        /// <summary>
        /// Set once by the constructor. ProjectPart and DLManagerObject both read it, so a null
        /// project makes DLManagerObject throw.
        /// </summary>
        Autodesk.ProcessPower.ProjectManager.Project m_project;

        #region "constructor"
        public GridInterfaceImp(Autodesk.ProcessPower.ProjectManager.Project prj)
        {
            m_project = prj;
        }
        #endregion

        #region "IPnPDataGridControlsHost Member"

        public Autodesk.ProcessPower.ProjectManager.Project ProjectPart 
        {
            get
            {
                return m_project;
            }
        }
        public Autodesk.ProcessPower.DataGrid.PnPControlType ControlType 
        {
            get
            {
                return Autodesk.ProcessPower.DataGrid.PnPControlType.PnPPartsViewer;
            }
        }
        public void SetCurrentValue(string strValue)
        {
        }
        public void SetFocusOnWindow()
        {
        }
        public void RemoveCurrentFilter(string strAssetName)
        {
        }
        public string ModeId
        {
        	// Constant mode key reported to the grid; together with ControlType it is the only
        	// identifying information this host gives.
        	get { return "ReportView";}
        }
        public void ExportExcel(string strNodeName)
        {
        }
        public void ImportExcel(string strNodeName)
        {
        }
        public void PrintView()
        {
        }
        public void EnableImportToolbar(bool bEnable)
        {
        }
        public bool FilterTree
        {
            get { return false; }
            set { }
        }
        public bool HideBlank
        {
            get { return false; }
        }
        public bool DoZoom
        {
            get { return false; }
        }
        public void EnableSelectionAddedReactor(bool bEnable)
        {

        }
        public void EnableZoomShowSelectButton(bool isEnable)
        {
        }
        public void EnableRemoveFilterButton(bool bEnable)
        {
        }
        public bool IsEditInProgress
        {
            get { return false; }
            set { }
        }
        public bool ShowSelected
        {
            get { return false; }
        }

        public DocumentLock LockRowDocument(string fguid, DocumentLock oDocLock, bool bLockCurrent, bool bCheckout, out bool bExist)
        {
            // Drawing lookups set bExist to false and return null, so a caller sees every drawing
            // as not found.
            bExist = false;
            return null;
        }
		public string FindDrawing(int dbId)
        {
			return null;
        }
		public Document OpenOrActivateDrawing(int dbid, bool bCheckout, out bool bExist)
        {
            bExist = false;
            return null;
        }
        public Document OpenOrActivateDrawing(string fguid,bool bCheckout, out bool bExist)
        {
            bExist = false;
            return null;
        }
		#endregion

        #region "IPnP3dControlsHost Member"
        public object DLManagerObject
        {
            get
            {
                // The getter always reads the project's manager; the empty setter discards
                // assigned values.
                return m_project.DataLinksManager;
            }
            set
            { 
            }
        }
        #endregion

        public string GetDrawingPath( int dwgId )
        {
            return null;
        }
    }
    #endregion

    #region "Filter Formatter"
    class FilterFormatter : Autodesk.ProcessPower.DataObjects.Expression.PnPSQLFormatter
    {
        internal FilterFormatter()
            : base()
        {
        }

        public override string ToSQLString(DataObjects.Expression.PnPQryNode node)
        {
            DataObjects.Expression.PnPQryObjectName name = node as DataObjects.Expression.PnPQryObjectName;
            if (name == null)
                return base.ToSQLString(node);

            string s = string.Empty;
            // Every part except the last is joined with "." as ident.ToString() gives it, without
            // identifier conversion; with Size 1 the loop is skipped and s stays empty.
            for (int i = 0; i < name.Size - 1; i++)
            {
                DataObjects.Expression.PnPIdent ident = name.GetName(i);

                if (i > 0)
                    s += ".";

                string r = ident.ToString();
                s += r;
            }
            string str = name.Name.Body;
            int index;
            // Requiring index > 0 stops at a leading dot. For body "a..b", "a" is appended and
            // ".b" is converted as one identifier.
            while ((index = str.IndexOf(".", StringComparison.Ordinal)) > 0)
            {
                string sub = str.Substring(0, index);
                s = AppendIdentifier(s, sub);

                str = str.Substring(index + 1);
            }
            // Example: parts "T" plus body "Tag.Part" give "T." + ToSQLIdentifier("Tag") + "." +
            // ToSQLIdentifier("Part").
            return AppendIdentifier(s, str);
        }

        private string AppendIdentifier(string r, string n)
        {
            // Empty pieces, such as the remainder after a trailing dot, are skipped, so no stray
            // separator is added.
            if (!string.IsNullOrEmpty(n))
            {
                // The separator is added only when text already exists, so a first identifier has
                // no leading dot.
                if (!string.IsNullOrEmpty(r))
                    r += ".";

                r += Autodesk.ProcessPower.DataObjects.PnPDatabase.ToSQLIdentifier(n);
            }
            return r;
        }
    }
    #endregion
}
