/*
 * Builds and fills a WinForms DataGridView that shows one read-only row per OPC entry, with one
 * text column per (property name, category) pair. A derived grid supplies the column list through
 * GetProperties and the rows through InitializeDataContext. InitializeDataGridView then creates
 * the themed columns, whose headers are localized names looked up in the PnId project database,
 * and adds one grid row per DataContext entry. Cell values come from each row's PropertyUnits,
 * which FillOPCListDataRowProperties reads from the view-model objects picked by category.
 * SetPropertyValue writes units back through the project's DataLinksManager. A static map shared
 * by all instances holds every known pair.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

using System.Windows.Forms;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;

using Autodesk.ProcessPower.PnPCommonUIMgdCs;

using Autodesk.ProcessPower.Common;
using Autodesk.Windows;
using Autodesk.Windows.Themes;
using Autodesk.Windows.Palettes;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>
    /// Base for OPC list grids; derived classes override GetProperties, InitializeDataContext and
    /// FormatRow. Dispose disposes the DataGridView passed to the constructor, so this object owns
    /// that control's lifetime.
    /// </summary>
    internal class BaseOPCListGrid : IDisposable
    {
        /// <summary>
        /// Rows to display. Grid row i is built from DataContext[i], and that data row is also
        /// stored in the grid row's Tag.
        /// </summary>
        public List<OPCListDataRow> DataContext;
        public DataGridView OPCDataGridView;
        
        /// <summary>
        /// Categories are the Item2 of each property tuple. They choose which model a value is read
        /// from and which row id a value is written to. All comparisons are ordinal and
        /// case-sensitive.
        /// </summary>
        protected const string OPCCATEGORY = "OPC";
        protected const string LINECATEGORY = "Line";
        protected const string LINEGROUPCATEGORY = "LineGroup";
        protected const string DRAWINGCATEGORY = "Drawing";

        /// <summary>
        /// Column list, fixed at construction: column i, cell i and Properties[i] always
        /// correspond.
        /// </summary>
        private List<Tuple<string, string>> Properties;
        
        /// <summary>
        /// Built lazily on the first GetPropertiesMap call and then shared by every instance.
        /// </summary>
        private static List<Tuple<string, string>> propertiesMap;

        private OPCViewModel m_opcViewModel;
        /// <summary>
        /// -1 means no source row; GetGroupType treats it as AdHoc.
        /// </summary>
        protected int m_sourceId = -1;

        /// <summary>
        /// GetProperties is virtual and called here in the base constructor, so a derived override
        /// runs before the derived constructor body and cannot rely on fields that body assigns.
        /// </summary>
        public BaseOPCListGrid(int opcSourceId, DataGridView gridView, OPCViewModel opcViewModel)
        {
            m_sourceId = opcSourceId;
            OPCDataGridView = gridView;
            DataContext = new List<OPCListDataRow>();
            m_opcViewModel = opcViewModel;

            this.Properties = GetProperties();
        }

        /// <summary>
        /// Order matters: the data context must be filled before rows are made, and
        /// MakeDataGridViewColumns clears any existing rows before MakeDataGridViewRows adds new
        /// ones.
        /// </summary>
        public void InitializeDataGridView()
        {
            InitializeDataContext();
            MakeDataGridViewColumns();
            MakeDataGridViewRows();
        }

        public void Dispose()
        {
            if (OPCDataGridView != null)
            {
                OPCDataGridView.Dispose();
            }
        }

        /// <summary>
        /// The default empty list yields a grid with no columns and rows with no cells.
        /// </summary>
        protected virtual List<Tuple<string, string>> GetProperties()
        {
            return new List<Tuple<string, string>>();
        }

        /*
        * Specific grid should override this method if they need something to do before
        * filling the data context.
        */
        protected virtual void InitializeDataContext()
        { 
        }
      
        /*
       * These definitions(category and propertyName) are created as a global shared static list.
       * One list for all instances. A list of name-value pair. That is: 
       * 
       * (category_1, property_Name_1) (category_2, property_Name_2) ...   (category_N, property_name_N)
       * 
       * 
       * the following default Properties are defined as Tuple of 2 string element(Item1 and Item2). Each Tuple is 
       * a combination of 2 strings : category name + property name.
       * item1 is property Name( for certain category) and item2 is category name.
       * 
       * In each property display, category and propertyName are required.
       */
        private static List<Tuple<string, string>> GetPropertiesMap()
        {
            // The list is created once; later calls return the same instance.
            if (propertiesMap == null)
            {
                propertiesMap = new List<Tuple<string, string>>();

                // For Object Class Properties
                propertiesMap.Add(new Tuple<string, string>("ConnectorNumber", OPCCATEGORY));
                // Each tuple is (property name, category). "Tag" appears under both Line and
                // LineGroup, so a lookup needs both parts to find the right entry.
                propertiesMap.Add(new Tuple<string, string>("OriginOrDestination", OPCCATEGORY));

                // For Line Class Properties
                propertiesMap.Add(new Tuple<string, string>("Tag", LINECATEGORY));
                propertiesMap.Add(new Tuple<string, string>("Size", LINECATEGORY));
                propertiesMap.Add(new Tuple<string, string>("Spec", LINECATEGORY));
                propertiesMap.Add(new Tuple<string, string>("InsulationType", LINECATEGORY));
                propertiesMap.Add(new Tuple<string, string>("Insulation", LINECATEGORY));
                propertiesMap.Add(new Tuple<string, string>("Tracing", LINECATEGORY));
                propertiesMap.Add(new Tuple<string, string>("To", LINECATEGORY));
                propertiesMap.Add(new Tuple<string, string>("From", LINECATEGORY));
                propertiesMap.Add(new Tuple<string, string>("ClassName", LINECATEGORY));
                propertiesMap.Add(new Tuple<string, string>("LoopNumber", LINECATEGORY));

                // For LineGroup Class Properties
                propertiesMap.Add(new Tuple<string, string>("Tag", LINEGROUPCATEGORY));
                propertiesMap.Add(new Tuple<string, string>("Service", LINEGROUPCATEGORY));

                // For Drawing Class Properties
                propertiesMap.Add(new Tuple<string, string>("Area", DRAWINGCATEGORY));
                propertiesMap.Add(new Tuple<string, string>("Dwg Name", DRAWINGCATEGORY));
            }

            return propertiesMap;
        }

        /// <summary>
        /// Returns the first map entry whose name and category both match exactly, or null when no
        /// pair matches.
        /// </summary>
        protected Tuple<string, string> GetProperty(string name, string category)
        {
            return(GetPropertiesMap().Find(p => (String.Compare(p.Item1, name, StringComparison.Ordinal) == 0) 
                && (String.Compare(p.Item2, category, StringComparison.Ordinal) == 0)));
        }

        protected OPCListDataRow CreateOPCListDataRow(int opcRowId)
        {
            OPCListDataRow opcDataRow = new OPCListDataRow(opcRowId, m_opcViewModel);

            FillOPCListDataRowProperties(opcDataRow);

            return opcDataRow;
        }

        /// <summary>
        /// Picks the columns from the group type of m_sourceId. AdHoc groups get 14 columns,
        /// including Size, Spec, both insulation fields, Service and Tracing. Other groups get 9,
        /// with LoopNumber in their place.
        /// </summary>
        protected List<Tuple<string, string>> GetUIProperties()
        {
            var retProperties = new List<Tuple<string, string>>();

            if (GetGroupType(this.m_sourceId) == GroupType.AdHoc)
            {
                retProperties.Add(GetProperty("Dwg Name", DRAWINGCATEGORY));
                retProperties.Add(GetProperty("Tag", LINECATEGORY));
                retProperties.Add(GetProperty("Size", LINECATEGORY));
                retProperties.Add(GetProperty("Spec", LINECATEGORY));
                retProperties.Add(GetProperty("ConnectorNumber", OPCCATEGORY));
                retProperties.Add(GetProperty("OriginOrDestination", OPCCATEGORY));
                retProperties.Add(GetProperty("InsulationType", LINECATEGORY));
                retProperties.Add(GetProperty("Insulation", LINECATEGORY));

                retProperties.Add(GetProperty("Service", LINEGROUPCATEGORY));
                retProperties.Add(GetProperty("Area", DRAWINGCATEGORY));
                retProperties.Add(GetProperty("Tracing", LINECATEGORY));
                retProperties.Add(GetProperty("To", LINECATEGORY));
                retProperties.Add(GetProperty("From", LINECATEGORY));
                retProperties.Add(GetProperty("ClassName", LINECATEGORY));
            }
            else
            {
                retProperties.Add(GetProperty("Dwg Name", DRAWINGCATEGORY));
                retProperties.Add(GetProperty("Tag", LINECATEGORY));
                retProperties.Add(GetProperty("LoopNumber", LINECATEGORY));
                retProperties.Add(GetProperty("ConnectorNumber", OPCCATEGORY));
                retProperties.Add(GetProperty("OriginOrDestination", OPCCATEGORY));

                retProperties.Add(GetProperty("Area", DRAWINGCATEGORY));
                retProperties.Add(GetProperty("To", LINECATEGORY));
                retProperties.Add(GetProperty("From", LINECATEGORY));
                retProperties.Add(GetProperty("ClassName", LINECATEGORY));
            }
            return retProperties;
        }

        /// <summary>
        /// Falls back to AdHoc when the id is -1 or there is no view model. It also falls back when
        /// any step of the connector, line and line-group chain throws, for example a null
        /// LineModel causing a NullReferenceException that the empty catch swallows.
        /// </summary>
        protected GroupType GetGroupType(int opcRowId)
        {
            if (opcRowId == -1 || ViewModel == null)
                return GroupType.AdHoc;


            GroupType retGroupType = GroupType.AdHoc;
            try
            {
                retGroupType = this.ViewModel.GetConnectorModel(opcRowId).LineModel.LineGroupModel.GroupType;
            }
            catch
            {
            }
            return retGroupType;
        }

        /// <summary>
        /// Returns the raw property name unless a loaded PnId project with a links manager and
        /// database is available. The category then selects the table: OPC uses the class name of
        /// the source row, and the other categories use fixed table names.
        /// </summary>
        private string PropertyNameToDisplayName(Tuple<string, string> property)
        {
            //By default it is the original name.
            string displayName = property.Item1;

            string propertyName = property.Item1;
            string category = property.Item2;
            string sourceObject = String.Empty;
            PnPDatabase pnpdatabase = null;

            Project project = PlantInstance.PlantApplication.ProjectPart("PnId");
            if (project == null || project.Isloaded() == false)
                return displayName;

            DataLinksManager linksMgr = project.DataLinksManager;
            if (linksMgr == null)
                return displayName;

            pnpdatabase = linksMgr.GetPnPDatabase();
            if (pnpdatabase == null)
                return displayName;

            if (category == OPCCATEGORY)
                sourceObject = linksMgr.GetObjectClassname(this.m_sourceId);
            else if (category == LINECATEGORY)
                sourceObject = "PipeLines";
            else if (category == LINEGROUPCATEGORY)
                sourceObject = "PipeLineGroup";
            else if (category == DRAWINGCATEGORY) 
                sourceObject = "PnPDrawings";          

            // An unrecognised category leaves sourceObject empty, so the raw name is shown.
            if (string.IsNullOrEmpty(sourceObject))
            {
                return displayName;
            }

            //For source from CLRs
            PnPTable table = pnpdatabase.Tables[sourceObject];
            // The try covers the string table reader and the column lookup. A null table or any
            // failure here is swallowed, and displayName keeps whatever value it holds at that
            // point.
            try
            {                
                AppStringTableReader tableReader = project.OwnerPlantProject.GetStringTableReader();
                // The localized string is tried only when the table has the column. The column's
                // DisplayName attribute is used only when the column exists and no localized
                // string was found.
                if (table.AllColumns.Contains(propertyName) &&
                    !tableReader.FindLocalizedString(AppStringTableReader.StringTableType.PropertyName, sourceObject, propertyName, ref displayName))
                {
                    displayName = table.GetColumnAttribute(propertyName, PnPDatabase.DisplayNameAttribute);
                }
            }
            catch (Exception)
            {
                //Do nothing.
            }

            return displayName;
        }

        /*
         * This method will fill datarow with property value from PnId project.
         */
        public void FillOPCListDataRowProperties(OPCListDataRow dataRow)
        {
            // Rows without an OPC or drawing row id return before the clear, so their existing
            // PropertyUnits stay untouched.
            if (dataRow.OPCRowId < 0)
                return;
            if (dataRow.DwgRowId < 0)
                return;

            // Cleared so that refilling the same row does not duplicate units.
            dataRow.PropertyUnits.Clear();
            
            // Get connector properties value.
            foreach (Tuple<string, string> property in this.Properties)
            {
                string strPropertyName = property.Item1;
                string strCategory = property.Item2;
                // some row Id could be invalid.
                OPCViewModel.IBaseModel model = null;

                // The category picks the model. A LineGroup is reached through the line, so a row
                // with no line gets no line-group values.
                if (strCategory == OPCCATEGORY)
                    model = dataRow.ConnectorModel;
                else if (strCategory == LINECATEGORY)
                    model = dataRow.LineModel;
                else if (strCategory == LINEGROUPCATEGORY)
                    model = dataRow.LineModel != null ? dataRow.LineModel.LineGroupModel : null;
                else if (strCategory == DRAWINGCATEGORY)
                    model = dataRow.DrawingModel;

                // A missing model or a negative row id produces no unit; GetDataRowPropertyValue
                // then shows an empty string for that column.
                if (model == null || model.RowId < 0)
                    continue;              

                // Get property value.
                string strValue = model.GetPropertyValue(strPropertyName);

                // Add into collection.
                PropertyUnit pu = new PropertyUnit(strCategory, strPropertyName, strValue, model.RowId);
                dataRow.PropertyUnits.Add(pu);
            }
        }

        /*
        * This method will set property with property units to PnId project.
        */
        public void SetPropertyValue(OPCListDataRow dataRow, List<PropertyUnit> punits)
        {
            Project project = PlantInstance.PlantApplication.ProjectPart("PnId");
            if (project == null)
                return;

            DataLinksManager linksMgr = project.DataLinksManager;
            if (linksMgr == null)
                return;

            StringCollection propertyNames = new StringCollection();
            StringCollection values = new StringCollection();

            foreach (PropertyUnit punit in punits)
            {
                string strPropertyName = punit.Name;
                string strValue = punit.Value;

                string strCategory = punit.Category;
                int nSetRowId = -1;
                if (strCategory == OPCCATEGORY)
                    nSetRowId = dataRow.OPCRowId;
                else if (strCategory == LINECATEGORY)
                    nSetRowId = dataRow.LineRowId;
                else if (strCategory == LINEGROUPCATEGORY)
                    nSetRowId = dataRow.LineGroupRowId;
                else if (strCategory == DRAWINGCATEGORY)
                    nSetRowId = dataRow.DwgRowId;

                if (nSetRowId < 0)
                    continue;

                // Fill in PropertyNameByObject.
                propertyNames.Clear();
                values.Clear();
                propertyNames.Add(strPropertyName);
                values.Add(strValue);
                linksMgr.SetProperties(nSetRowId, propertyNames, values);
            }
        }       

        /// <summary>
        /// Returns an empty string for an index outside Properties. For example, with 9 properties,
        /// index 9 gives "".
        /// </summary>
        private string GetColumnName(int index)
        {
            string retName = string.Empty;
          
            if (this.Properties == null ||
                (index < 0) ||
                (index > this.Properties.Count - 1))
            {
                return retName;
            }

            return this.PropertyNameToDisplayName(this.Properties[index]);
        }

        private DataGridViewColumn MakeDataGridViewColumn()
        {
            return new DataGridViewTextBoxColumn();
        }

        private DataGridViewCell MakeDataGridViewCell()
        {
            return new DataGridViewTextBoxCell();
        }

        /// <summary>
        /// Adds one text cell per property so the cell count matches the column count built in
        /// MakeDataGridViewColumns.
        /// </summary>
        private DataGridViewRow MakeGridRow()
        {
            DataGridViewRow gridRow = new DataGridViewRow();
            for (int count = 0; count < Properties.Count; count++)
            {
                gridRow.Cells.Add(MakeDataGridViewCell());          
            }
            return gridRow;
        }

        private void AssignValueForGridRow(OPCListDataRow dataRow, DataGridViewRow gridRow)
        {
            if (dataRow == null || gridRow == null)
                return;

            for (int count = 0; count < Properties.Count; count++)
            {
                // Each cell gets the unit whose name and category match its column's property, or
                // an empty string.
                gridRow.Cells[count].Value = GetDataRowPropertyValue(dataRow, Properties[count]);                
            }           

            gridRow.Tag = dataRow;
        }

        /// <summary>
        /// Linear search that returns the first unit matching both name and category. For example,
        /// ("Tag", "Line") never picks up a unit with category "LineGroup".
        /// </summary>
        public string GetDataRowPropertyValue(OPCListDataRow dataRow, Tuple<string, string> property)
        {            
            string retValue = string.Empty;
            if (dataRow.PropertyUnits == null)
                return retValue;

            foreach (PropertyUnit p in dataRow.PropertyUnits)
            {
                if (property.Item1 == p.Name && property.Item2 == p.Category)
                    return p.Value;
            }

            return retValue; 
        }
        
        /// <summary>
        /// Rows are cleared before columns because rows cannot outlive the columns their cells
        /// belong to.
        /// </summary>
        private void MakeDataGridViewColumns()
        {
            PaletteTheme theme = ThemeManager.PaletteSettings.CurrentTheme;

            OPCDataGridView.Rows.Clear();

            OPCDataGridView.Columns.Clear();

            OPCDataGridView.GridColor = Color.FromArgb(180, 180, 180);

            // Right top and bottom corner the Header default background color.
            OPCDataGridView.RowHeadersDefaultCellStyle.BackColor = PnPCommonUtilClass.FromMediaColor(theme.ListBoxColumnHeaderBackgroundTopColor);

            // The default background color for all columns expect column header.
            OPCDataGridView.DefaultCellStyle.BackColor = PnPCommonUtilClass.FromMediaColor(theme.MenuBackgroundColor);

            // it is the colum header background color.
            OPCDataGridView.ColumnHeadersDefaultCellStyle.BackColor = PnPCommonUtilClass.FromMediaColor(theme.ListBoxColumnHeaderBackgroundTopColor);

            // change the column header height.
            OPCDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;

            // column header text color.
            OPCDataGridView.ColumnHeadersDefaultCellStyle.ForeColor = PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor);

            // override the default style
            OPCDataGridView.EnableHeadersVisualStyles = false;

            // Disable to let user to add Rows.
            OPCDataGridView.AllowUserToAddRows = false;

            for (int count = 0; count < this.Properties.Count; count++)
            {
                DataGridViewColumn column = MakeDataGridViewColumn();  
                column.Name = GetColumnName(count);              
                OPCDataGridView.Columns.Add(column);                              

                // Set this flag will bing the column's width adjust automatically with data value it display.
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                column.SortMode = DataGridViewColumnSortMode.NotSortable;                
            }
        }

        /// <summary>
        /// Automatic sizing is suspended while rows are built. The using block disposes the
        /// disabler on exit, even if an exception is thrown.
        /// </summary>
        protected void MakeDataGridViewRows()
        {            
            using (new OPCDataGridViewAutoSizeDisabler(this.OPCDataGridView))
            {               
                MakeDataGridViewRowsImp();
            }
        }

        //  Derivative grid may override and change the default attributes/color of the data row.
        protected virtual void FormatRow(OPCListDataRow dataRow, DataGridViewRow gridRow)
        { 
        }

        /// <summary>
        /// Rows[row] matches the loop index because the grid is cleared first, rows are added in
        /// order, and there is no new-row placeholder. FormatRow styles the row before it is added,
        /// and values are assigned after it is added.
        /// </summary>
        private void MakeDataGridViewRowsImp()
        {
            OPCDataGridView.Rows.Clear();
            for (int row = 0; row < (this.DataContext.Count); row++)
            {
                OPCListDataRow dataRow = this.DataContext[row];
                DataGridViewRow gridRow = MakeGridRow();
                FormatRow(dataRow, gridRow);

                OPCDataGridView.Rows.Add(gridRow);
                AssignValueForGridRow(dataRow, OPCDataGridView.Rows[row]);
                RefreshReadonlyStatus((OPCDataGridView.Rows[row]));
            }

            // Selects the first row when there is any; an empty DataContext leaves no selection.
            if (OPCDataGridView.Rows.Count > 0)
            {
                OPCDataGridView.Rows[0].Selected = true;
            }
        }

        /// <summary>
        /// Every displayed row is made read-only, so cells cannot be edited in place.
        /// </summary>
        private void RefreshReadonlyStatus(DataGridViewRow newRow)
        {
            if (newRow == null)
                return;

            newRow.ReadOnly = true;
        }

        // Force to refresh the header of the dataGridView.
        private void RefreshTopLeftHeader()
        {
            if (this.OPCDataGridView.TopLeftHeaderCell != null)
            {
                this.OPCDataGridView.InvalidateCell(this.OPCDataGridView.TopLeftHeaderCell);                
            }
        }

        /// <summary>
        /// The view model given to the constructor; it can be null, which GetGroupType checks for.
        /// </summary>
        protected OPCViewModel ViewModel
        {
            get
            {
                return m_opcViewModel;
            }
        }        
    }
}
