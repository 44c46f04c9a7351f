using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using XDbReferenceUI.Properties;
using Autodesk.ProcessPower.ProjectManager;
using Microsoft.Win32.SafeHandles;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Common;

namespace XDbReferenceUI
{
    public partial class XDbExtension : UserControl
    {
        private Project m_prj;             /* Pointer to Project */
        private PnPDatabase m_db;           /* Database object where properties are stored. */
        private string m_classname;            /* The name of the database table this relation
																 reference to */
        private PnPXDbReference? m_xref;        /* The PnPXDbReference object of the currently
														  selected extension.  This one refers to
														  the the currently selected extension.  */
        private DataTable? m_colmap;        /* DataTable to match PnPXDbRefetence.Columns
					   collection. This is to accommodate the use of
					   DataGridColumn.  */
        private bool m_bCreatingNew;       /* Flag whether user has initiated to create 
												  a new property.  This flag is need to know
												  whether name can be modified or not. When editing
												  a property, we don't want to allow the user to 
												  change name of the field.  This is to avoid
												  messing changes as the name is the reference key.  */

        private bool m_bIsExtension;       /* This flag tells whether this control is creating
												  a virtual or mapping property. */

        private bool m_bModified;          /* Flag whether the properties has been modified. */

        /* Extended columns */
        private string? ClassProperty;           /* Column name for class property */
        private string? TableColumn;             /* Column name for table column */

        /// <summary>
        /// The designer uses this constructor; Initialize must be called before the control is
        /// used.
        /// </summary>
        public XDbExtension()
        {
            InitializeComponent();
            m_bCreatingNew = false;
        }

        public XDbExtension(Project prj, string classname, PnPDatabase db = null)
        {
            InitializeComponent();
            m_bCreatingNew = false;
            this.Initialize(prj, classname, db);
        }

        /// <summary>
        /// Order matters: the list is rebuilt, stale edit state is cleared, and then selecting the
        /// first named item loads it through SelectedIndexChanged. This is also called after Apply
        /// and Delete to refresh from the database. The database is the one handed in, else the
        /// project's, else the one already shown.
        /// </summary>
        public void Initialize(Project prj, string classname, PnPDatabase db = null)
        {
            m_prj = prj;
            m_db = db ?? prj?.DataLinksManager?.GetPnPDatabase() ?? m_db;
            m_classname = classname;


            InitializeExtensions();
            Clear();
            SelectFirstExtension();

            UpdateApplyDeleteButtonState();  // May or may not needed.
        }

        /// <summary>
        /// The value is a probe and need not be an item in the list. Headers match by type, and
        /// names match by case-insensitive comparison. If nothing matches, the selection is left as
        /// it was.
        /// </summary>
        public ExtensionSelectionItem? SelectedItem
        {
            get
            {
                return (m_cmbExtensions.SelectedItem as ExtensionSelectionItem);
            }

            set
            {
                ExtensionSelectionItem item = value;

                if (item.Type == ExtensionSelectionItem.ItemType.SourceExtensionHeader)
                {
                    foreach (var obj in m_cmbExtensions.Items)
                    {
                        ExtensionSelectionItem itemText = (ExtensionSelectionItem)obj;
                        if (itemText.Type == ExtensionSelectionItem.ItemType.SourceExtensionHeader)
                        {
                            m_cmbExtensions.SelectedItem = itemText;
                            break;
                        }
                    }
                }
                else if (item.Type == ExtensionSelectionItem.ItemType.VirtualExtensionHeader)
                {
                    foreach (var obj in m_cmbExtensions.Items)
                    {
                        ExtensionSelectionItem itemText = (ExtensionSelectionItem)obj;
                        if (itemText.Type == ExtensionSelectionItem.ItemType.VirtualExtensionHeader)
                        {
                            m_cmbExtensions.SelectedItem = itemText;
                            break;
                        }
                    }
                }
                else if (item.Type == ExtensionSelectionItem.ItemType.ExtensionName)
                {
                    foreach (var obj in m_cmbExtensions.Items)
                    {
                        ExtensionSelectionItem itemText = (ExtensionSelectionItem)obj;
                        if (itemText.Type == ExtensionSelectionItem.ItemType.ExtensionName)
                        {
                            if (String.Compare(itemText.Name, item.Name,
                                StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_cmbExtensions.SelectedItem = itemText;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This picks the first virtual reference if there is one, otherwise the first mapping to
        /// an existing property. With no named items nothing is selected.
        /// </summary>
        public void SelectFirstExtension()
        {
            foreach (var obj in m_cmbExtensions.Items)
            {
                ExtensionSelectionItem itemText = (ExtensionSelectionItem)obj;

                if (itemText.Type == ExtensionSelectionItem.ItemType.ExtensionName)
                {
                    this.SelectedItem = itemText;
                    break;
                }
            }
        }

        public void Clear()
        {
            m_bCreatingNew = false;
            m_bModified = false;
            m_xref = null;

            m_txtExtName.Enabled = false;
            m_txtExtName.Text = String.Empty;
            m_chkUse.Checked = false;
            m_chkUse.Enabled = false;
            m_xDbReferencing.Clear();
            m_xDbReferencing.Enabled = false;
            m_dataGridViewColumnMapping.DataSource = null;
            m_dataGridViewColumnMapping.Enabled = false;
            m_dataGridViewColumnMapping.AllowUserToAddRows = false;
            m_lblExtensionType.Text = string.Empty;
        }

        private void InitializeExtensions()
        {
            m_cmbExtensions.Items.Clear();

            // If the class has no table, the list stays empty.
            if (m_db.Tables.Contains(m_classname))
            {
                StringCollection virtualProps = new StringCollection();
                StringCollection sourceProps = new StringCollection();
                PnPTable pnpTable = m_db.Tables[m_classname];

                // Separate source or virtual properties
                foreach (var xref in m_db.XDbReferenceManager.References)
                {
                    if (PnPDatabase.CompareIdentifiers(xref.Referencing.TableName, m_classname) == 0)
                    {
                        if (xref.IsExtension)
                            virtualProps.Add(xref.Name);
                        else
                            sourceProps.Add(xref.Name);
                    }
                }

                // The list order is: virtual header, virtual names, existing header, existing
                // names. Both headers are added even when their group is empty.
                m_cmbExtensions.Items.Add(new ExtensionSelectionItem
                    (Resources.VirtualPropComboItem, ExtensionSelectionItem.ItemType.VirtualExtensionHeader));

                if (virtualProps.Count > 0)
                {
                    foreach (string propName in virtualProps)
                        m_cmbExtensions.Items.Add(new ExtensionSelectionItem
                            (propName, ExtensionSelectionItem.ItemType.ExtensionName));
                }

                m_cmbExtensions.Items.Add(new ExtensionSelectionItem
                    (Resources.ExistingPropComboItem, ExtensionSelectionItem.ItemType.SourceExtensionHeader));

                if (sourceProps.Count > 0)
                {
                    foreach (string propName in sourceProps)
                        m_cmbExtensions.Items.Add(new ExtensionSelectionItem
                            (propName, ExtensionSelectionItem.ItemType.ExtensionName));
                }
            }
        }

        private DataTable CreateColumnMapTable(PnPXDbColumnMapCollection? colmap)
        {
            // The grid and PopulateColumnMapFromDataTable look up columns by these names, so
            // m_bIsExtension must be set (see DisplayXDbRef) before this runs. For example,
            // entries (A, X) and (B, Y) give two rows, and a null map gives an empty two-column
            // table.
            ClassProperty = m_bIsExtension ? Resources.VirtualPropName : Resources.ExistingPropName;
            TableColumn = Resources.ExternalPropName;

            DataTable dataTable = new DataTable();

            DataColumn dataColumn = new DataColumn(ClassProperty, System.Type.GetType("System.String"));

            dataTable.Columns.Add(dataColumn);

            dataColumn = new DataColumn(TableColumn, System.Type.GetType("System.String"));
            dataTable.Columns.Add(dataColumn);

            if (colmap != null)
            {
                foreach (PnPXDbColumnMapEntry entry in colmap)
                {
                    DataRow row = dataTable.NewRow();
                    row[ClassProperty] = entry.LocalColumn;
                    row[TableColumn] = entry.ExternalColumn;
                    dataTable.Rows.Add(row);
                }
            }

            return dataTable;
        }

        private void SetColumnMapGridView()
        {
            try
            {
                // DataSource must be cleared before Rows.Clear, because a bound DataGridView
                // throws when its rows are cleared directly.
                m_dataGridViewColumnMapping.DataSource = null;
                m_dataGridViewColumnMapping.Columns.Clear();
                m_dataGridViewColumnMapping.Rows.Clear();

                if (m_colmap == null)
                    return;

                m_dataGridViewColumnMapping.AllowUserToAddRows = true;
                m_dataGridViewColumnMapping.AllowUserToDeleteRows = true;

                // Prepare columns
                foreach (DataColumn col in m_colmap.Columns)
                {
                    DataGridViewColumn dataColumn = new DataGridViewColumn();
                    dataColumn.Name = col.ColumnName;

                    DataGridViewCell? cell = null;

                    // Deal with class column.
                    if (string.Compare(col.ColumnName, ClassProperty,
                            StringComparison.Ordinal) == 0)
                    {
                        if (!m_bIsExtension)   // Only virtual column can be edited
                        {
                            // For existing-property mappings the class-side cell lists the class
                            // table's columns, leaving out system and read-only ones. The other
                            // case falls back to a text cell.
                            string className = m_xref.Referencing.TableName;
                            if (!string.IsNullOrEmpty(className) && m_db.Tables.Contains(className))
                            {
                                PnPTable pnpTable = m_db.Tables[className];
                                DataGridViewComboBoxCell combo = new DataGridViewComboBoxCell();
                                // The drop-down arrow is drawn only on the current cell; other
                                // cells look like plain text.
                                combo.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                                combo.DisplayStyleForCurrentCellOnly = true;

                                foreach (PnPColumn pnpColumn in pnpTable.AllColumns)
                                {
                                    if (!pnpColumn.IsSystem && !pnpColumn.IsReadOnly)
                                        combo.Items.Add(pnpColumn.Name);
                                }
                                cell = combo;
                            }
                        }
                    }
                    else if (string.Compare(col.ColumnName, TableColumn,
                            StringComparison.Ordinal) == 0)
                    {
                        PnPXDbReferencedKey referenced = m_xref.Referenced;
                        string dsName = referenced.DatasourceName;
                        // Without a known datasource and a referenced table there is no schema to
                        // list, so the external column falls back to a text cell.
                        if (!String.IsNullOrEmpty(dsName) && m_db.XDbReferenceManager.Datasources.Contains(dsName))
                        {
                            string tableName = referenced.TableName;
                            if (!string.IsNullOrEmpty(tableName))
                            {
                                DataGridViewComboBoxCell combo = new DataGridViewComboBoxCell();
                                combo.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                                combo.DisplayStyleForCurrentCellOnly = true;

                                foreach (PnPXDbColumnDescriptor columnDesc in
                                    m_db.XDbReferenceManager.Datasources[dsName].GetTableSchema(tableName, null))
                                    combo.Items.Add(columnDesc.Name);

                                cell = combo;
                            }
                        }
                    }

                    // Use text cell as a default
                    if (cell == null)
                        cell = new DataGridViewTextBoxCell();

                    dataColumn.CellTemplate = cell;
                    dataColumn.DataPropertyName = col.ColumnName;
                    dataColumn.SortMode = DataGridViewColumnSortMode.Automatic;

                    m_dataGridViewColumnMapping.Columns.Add(dataColumn);
                }

                // Columns are built by hand with combo templates and bound through
                // DataPropertyName. Automatic generation is turned off before binding, so the grid
                // does not add its own text columns.
                m_dataGridViewColumnMapping.AutoGenerateColumns = false;
                m_dataGridViewColumnMapping.EditMode = DataGridViewEditMode.EditOnEnter;

                m_dataGridViewColumnMapping.DataSource = m_colmap;

                // Add event handler to detect if any value is changed in the grid;
                m_colmap.RowChanged += m_colmap_RowChanged;
                // Each call binds a new DataTable, so the handlers are attached to that table.
                m_colmap.RowDeleted += m_colmap_RowDeleted;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Resources.ErrorDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void PopulateColumnMapFromDataTable()
        {
            /* We need this function because we use DataTable() to bridge the mapping
			grid, before we actually blast the values to PnPXDbReference object. We could
			have use PnPXDbColumnMapCollection but in .NET 2.0, there is no way to synch
			between a collection object and DataGridView.  Hence, we use a DataTable, then
			when necessary, we populate the PnPXDbReference.Columns with all mapping available
			in the DataTable. */

            m_xref.ColumnMap.Clear();
            foreach (DataRow row in m_colmap.Rows)
            {
                // A cell left empty holds DBNull, and the cast throws. The row handlers catch this,
                // leave m_bModified unchanged and empty ColumnMap, so Apply stays off until every
                // row is complete.
                var newEntry = new PnPXDbColumnMapEntry((string)row[ClassProperty], (string)row[TableColumn]);
                m_xref.ColumnMap.Add(newEntry);
            }
        }

        private string MakeNewExtensionName(bool bIsExtension)
        {
            string strRoot = string.Format("{0}_{1}", m_classname,
                (bIsExtension ? Resources.Virtual : Resources.Mapping));

            // Suffixes 1 to 99 are tried and the first unused one wins. With classname "Pump" and
            // "Pump_<Virtual>_1" and "_2" taken, "_3" is returned. If all 99 are taken, the empty
            // result keeps Apply disabled and is ignored by m_btnApply_Click.
            for (int idx = 1; idx < 100; idx++)
            {
                string proposedName = string.Format("{0}_{1}", strRoot, idx);
                if (!m_db.XDbReferenceManager.References.Contains(proposedName))
                    return proposedName;
            }
            return string.Empty;
        }

        private void m_colmap_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            try
            {
                PopulateColumnMapFromDataTable();
            }
            catch (Exception)
            {
                // In case when the use editing empty rows.
                m_xref?.ColumnMap.Clear();
                UpdateApplyDeleteButtonState();
                return;
            }

            m_bModified = true;
            UpdateApplyDeleteButtonState();
        }

        private void m_colmap_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            try
            {
                PopulateColumnMapFromDataTable();
            }
            catch (Exception)
            {
                // In case when the use editing empty rows.
                m_xref?.ColumnMap.Clear();
                UpdateApplyDeleteButtonState();
                return;
            }

            m_bModified = true;
            UpdateApplyDeleteButtonState();
        }

        private void DisplayXDbRef()
        {
            if (m_xref != null)    // Existing extension is selected.
            {
                // The name is the key in References, so it can only be typed for a new reference.
                m_txtExtName.Enabled = m_bCreatingNew;

                m_chkUse.Enabled = true;
                m_xDbReferencing.Enabled = true;
                m_dataGridViewColumnMapping.Enabled = true;
                m_dataGridViewColumnMapping.AllowUserToAddRows = true;

                this.m_txtExtName.Text = m_xref.Name;
                m_bIsExtension = m_xref.IsExtension;

                if (m_bIsExtension)
                    m_lblExtensionType.Text = Resources.VirtualPropTypeLbl;
                else
                    m_lblExtensionType.Text = Resources.ExistingPropTypeLbl;

                PnPTable table = m_db.Tables[m_classname];

                // Update UI when extension is chosen
                if (!m_bIsExtension)
                {
                    // Mappings to existing properties never carry the Use state. The box is kept
                    // unchecked and hidden, so Apply removes any used entry under this name.
                    m_chkUse.Checked = false;
                    m_chkUse.Enabled = false;
                    m_chkUse.Hide();
                    m_grpBoxBottom.Text = Resources.ExistingPropGrpLbl;
                }
                else
                {
                    m_chkUse.Show();
                    // The Use state is stored per project by reference name in the persist
                    // manager, not in the reference itself. With no manager the box shows
                    // unchecked.
                    if ((XDbReferencePersistManager.PersistManager?.HasUsedRef(m_prj, m_xref.Name) == true))
                        m_chkUse.Checked = true;
                    else
                        m_chkUse.Checked = false;
                    m_grpBoxBottom.Text = Resources.VirtualPropGrpLbl;
                }

                m_colmap = CreateColumnMapTable(m_xref.ColumnMap);
                SetColumnMapGridView();
            }
            else    // No extension selected, should be clear all the UI.
            {
                this.Clear();
            }

            // This reset must come after the display work above, because setting m_chkUse.Checked
            // and rebuilding the grid raise handlers that set m_bModified; without it a freshly
            // loaded reference would look modified and enable Apply.
            m_bModified = false;
            UpdateApplyDeleteButtonState();
        }

        /// <summary>
        /// Apply needs a name, at least one column mapping, a referencing table with at least one
        /// foreign key column, and a datasource and referenced table with at least one primary key
        /// column.
        /// </summary>
        private bool IsCompleteXDbReference(PnPXDbReference? xref)
        {
            // see if every thing is set apply button,
            if (m_xref == null)
                return false;

            if (string.IsNullOrEmpty(m_xref.Name))  // No name is defined.
                return false;

            if (m_xref.ColumnMap.Count == 0)   // No map entry
                return false;

            if (string.IsNullOrEmpty(this.m_xref.Referencing.TableName))
                return false;

            if (m_xref.Referencing.ForeignKey.Count == 0)
                return false;

            if (string.IsNullOrEmpty(m_xref.Referenced.DatasourceName))
                return false;

            if (string.IsNullOrEmpty(m_xref.Referenced.TableName))
                return false;

            if (m_xref.Referenced.PrimaryKey.Count == 0)
                return false;

            return true;
        }

        private bool HasSelectedMappings()
        {
            var selectedRows = m_dataGridViewColumnMapping.SelectedRows;
            if (selectedRows == null || selectedRows.Count == 0)
                return false;

            foreach (DataGridViewRow row in selectedRows)
            {
                // Only the placeholder row for new entries counts as nothing to delete.
                if (!row.IsNewRow)
                    return true;    // The selection is really valid if the row is not a new row.
            }
            return false;
        }

        private void UpdateApplyDeleteButtonState()
        {
            if (IsCompleteXDbReference(m_xref))
            {
                // Apply also requires unsaved work, either a new reference or a change. Delete is
                // available whenever a reference is loaded, including an unsaved new one, which is
                // only discarded.
                if (m_bCreatingNew || m_bModified)
                    m_btnApply.Enabled = true;
                else
                    m_btnApply.Enabled = false;
            }
            else
                m_btnApply.Enabled = false;
            m_btnDelete.Enabled = (m_xref != null);
        }

        private void m_cmbExtensions_SelectedIndexChanged(object sender, EventArgs e)
        {
            ExtensionSelectionItem? item = (ExtensionSelectionItem?)m_cmbExtensions.SelectedItem;

            if (item.Type == ExtensionSelectionItem.ItemType.ExtensionName)
            {
                m_bCreatingNew = false;

                // Get a copy of currently selected extension, so if the user changed,
                // m_xref will discarded.  Otherwise, if the user change other extension,
                // original one will be destroyed.
                PnPXDbReference xref = m_db.XDbReferenceManager.References[item.Name];
                // Edits work on this clone, so the stored reference is untouched until Apply
                // removes it by name and adds the clone in its place. Switching away without
                // applying discards the clone.
                m_xref = (PnPXDbReference)xref.Clone();

                m_txtExtName.Enabled = false;

                m_xDbReferencing.Initialize(m_db, m_xref, XRefEditMode.Edit);
            }
            else
                m_xref = null;

            DisplayXDbRef();
        }

        private void m_xDbReferencing_ControlValueChanged(object sender, CurrentValueChangedEventArgs e)
        {
            switch (e.Type)
            {
                case ValueType.Datasource:
                case ValueType.SourceTable:
                    {
                        // Clear column mapping values when change to virtual to make sure,
                        // everything necessary are reselected before creating a new extension.
                        m_colmap = CreateColumnMapTable(null);
                        SetColumnMapGridView();
                        m_xref.ColumnMap.Clear();
                    }
                    break;
                default:
                    break;
            }

            // Any change in the referencing control, including the ones above, counts as a
            // modification.
            m_bModified = true;
            UpdateApplyDeleteButtonState();
        }

        private void m_btnDelete_Click(object sender, EventArgs e)
        {
            if (!m_bCreatingNew)
            {
                string strName = this.m_txtExtName.Text;

                if (string.IsNullOrEmpty(strName))
                    return;

                // The name box holds the stored name here, because it is only editable while
                // creating.
                m_db.XDbReferenceManager.References.Remove(strName);

                // Remove from m_cmbExtensions and delete from project datasource.
                this.Initialize(m_prj, m_classname);
            }
            else  // Delete the current editing one.
            {
                m_xref = null;
                DisplayXDbRef();
            }
            // Selecting the header leaves the editor empty after a delete.
            this.SelectedItem = new ExtensionSelectionItem(ExtensionSelectionItem.ItemType.VirtualExtensionHeader);
        }

        private void m_btnApply_Click(object sender, EventArgs e)
        {
            if (m_xref == null)
                return;

            string strName = this.m_xref.Name;
            if (string.IsNullOrEmpty(strName))
                return;

            try
            {
                PnPTable pnpTable = m_db.Tables[m_classname];
                // A new reference must not reuse a stored name. An edited one replaces its stored
                // original by name, which works because the name box is disabled while editing, so
                // m_xref.Name still matches the stored entry.
                if (m_bCreatingNew)
                {
                    // Check whether the name alread existed!
                    if (m_db.XDbReferenceManager.References.Contains(strName))
                    {
                        MessageBox.Show(
                            Resources.ExtNameExistsMsg,
                            Resources.ErrorDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                else
                {
                    // It is ok to directly removed existing xref and rewrite to the current one
                    // since we have fully created the new or modified xref.
                    m_db.XDbReferenceManager.References.Remove(m_xref.Name);
                }

                // Add to datasource
                m_db.XDbReferenceManager.References.Add(m_xref);

                // Add or remove from current selection.
                if (m_chkUse.Checked)
                {
                    // For virtual references, the used entry follows the check box and is saved
                    // only after the reference itself has been added.
                    XDbReferencePersistManager.PersistManager?.AddUsedRef(m_prj, m_xref.Name);
                }
                else
                {
                    XDbReferencePersistManager.PersistManager?.RemoveUsedRef(m_prj, m_xref.Name);
                }

                // Refresh controls.
                this.Initialize(m_prj, m_xref.Referencing.TableName);

                // Select the saved item
                this.SelectedItem = new ExtensionSelectionItem(strName, ExtensionSelectionItem.ItemType.ExtensionName);
            }
            catch (Exception excp)
            {
                MessageBox.Show(excp.Message, Resources.ErrorDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The name box is enabled only while creating. Cancelling keeps focus in the box until the
        /// name is unique. An empty name leaves the generated name in m_xref unchanged.
        /// </summary>
        private void m_txtExtName_Validating(object sender, CancelEventArgs e)
        {
            string strExtensionName = this.m_txtExtName.Text;

            if (string.IsNullOrEmpty(strExtensionName))
                return;

            if (m_db.XDbReferenceManager.References.Contains(strExtensionName))
            {
                MessageBox.Show(Resources.ExtNameExistsMsg,
                    Resources.ErrorDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
            else
                m_xref.Name = m_txtExtName.Text;

            this.UpdateApplyDeleteButtonState();
        }

        private void m_btnCreateVirtual_Click(object sender, EventArgs e)
        {
            // Selecting the header first raises SelectedIndexChanged, which sets m_xref to null
            // and clears the editor. The new reference must therefore be created after this line,
            // or it would be wiped.
            this.SelectedItem = new ExtensionSelectionItem(ExtensionSelectionItem.ItemType.VirtualExtensionHeader);

            m_bCreatingNew = true;

            m_xref = new PnPXDbReference(MakeNewExtensionName(true));
            m_xref.IsExtension = true;

            m_xref.Referencing.TableName = this.m_classname;

            m_txtExtName.Enabled = true;
            m_xDbReferencing.Initialize(m_db, m_xref, XRefEditMode.Create);

            this.DisplayXDbRef();
        }

        private void m_btnCreateSource_Click(object sender, EventArgs e)
        {
            this.SelectedItem = new ExtensionSelectionItem(ExtensionSelectionItem.ItemType.SourceExtensionHeader);

            m_bCreatingNew = true;

            m_xref = new PnPXDbReference(MakeNewExtensionName(false));
            m_xref.IsExtension = false;

            m_xref.Referencing.TableName = this.m_classname;

            m_txtExtName.Enabled = true;
            m_xDbReferencing.Initialize(m_db, m_xref, XRefEditMode.Create);

            this.DisplayXDbRef();
        }

        /// <summary>
        /// Programmatic changes also land here; DisplayXDbRef resets the flag afterwards.
        /// </summary>
        private void m_chkUse_CheckedChanged(object sender, EventArgs e)
        {
            m_bModified = true;
            UpdateApplyDeleteButtonState();
        }

        private void m_dataGridViewColumnMapping_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // With EditOnEnter, any click opens an editor. Cancelling edits on selected rows lets
            // a whole row stay selected so it can be deleted from the context menu.
            if (m_dataGridViewColumnMapping.Rows[e.RowIndex].Selected)
                e.Cancel = true;
        }

        /// <summary>
        /// When a row becomes selected, an open editor is closed. EndEdit is run under
        /// EditProgrammatically so the grid does not reopen the editor at once, and then
        /// EditOnEnter is restored.
        /// </summary>
        private void m_dataGridViewColumnMapping_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            // Change back to edit
            if (e.StateChanged == DataGridViewElementStates.Selected
                && e.Row.Selected == true)
            {
                // Temporary turn on edit, so the selected cell can be unhighlighted.
                m_dataGridViewColumnMapping.EditMode = DataGridViewEditMode.EditProgrammatically;
                m_dataGridViewColumnMapping.EndEdit();
                m_dataGridViewColumnMapping.EditMode = DataGridViewEditMode.EditOnEnter;
            }
        }

        private void m_menuDataGridView_Opening(object sender, CancelEventArgs e)
        {
            bool hasSelectedRows = HasSelectedMappings();

            m_menuitemDelRows.Enabled = hasSelectedRows;
            m_menuitemDelRows.Visible = hasSelectedRows;

            // Cancel the whold menu if there is nothing enabled.
            foreach (ToolStripItem item in m_menuForMappingGrid.Items)
            {
                // The menu holds only the delete item, so it opens only when real rows are
                // selected.
                if (item.Enabled)
                {
                    e.Cancel = false;
                    return;
                }
            }

            e.Cancel = true;
        }

        private void m_menuitemDelRows_Click(object sender, EventArgs e)
        {
            if (m_dataGridViewColumnMapping.SelectedRows == null
                || m_dataGridViewColumnMapping.SelectedRows.Count == 0)
                return;

            // When deleting rows, one has to call SendMessage since the VK_DELETE
            // event is delayed to after the casual delete event onthe dataGridView.
            const int WM_KEYDOWN = 0x0100;
            const int VK_DELETE = 0x2E;
            // The grid handles the key as if it were pressed and deletes its selected rows from
            // the bound DataTable, which raises m_colmap_RowDeleted.
            SendMessage(m_dataGridViewColumnMapping.Handle, WM_KEYDOWN, VK_DELETE, IntPtr.Zero);
        }

        /// <summary>
        /// No string is passed, so the ANSI entry point behaves like the wide one here. nint keeps
        /// the handle and the parameters pointer-sized.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessage(nint hwnd, int wMsg, nint wParam, nint lParam);
    }
}
