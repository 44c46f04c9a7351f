/*
 * Edits one cross-database reference: the local class that refers out, the external data source
 * and table it points to, and a grid of key pairs that map local columns to external columns. The
 * host calls Initialize(db, xref, mode), which fills the combo boxes and builds the grid's backing
 * DataTable from the reference's ForeignKey and PrimaryKey lists. User changes are written
 * straight back into that same reference object and then raised through ControlValueChanged. Row
 * edits or deletions rebuild both key lists from the table. Picking a data source refills the
 * table list, and picking a table clears the pairs or copies them from a matching stored
 * reference. The m_bInitalizing flag separates the control filling itself from changes made by the
 * user.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.ProcessPower.DataObjects;
using XDbReferenceUI.Properties;
using System.Runtime.InteropServices;

namespace XDbReferenceUI
{
    /// <summary>
    /// Holds the reference it edits and changes it in place (Referencing, Referenced and their
    /// fields), so the host reads the result through XDbReference without a separate save call.
    /// </summary>
    public class XDbReferencing : UserControl
    {
        /// <summary>
        /// ANSI SendMessage, used by the delete menu item to hand the grid a Delete key press.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        public XDbReferencing( )
        {
            InitializeComponent( );
            // Only the field is set here; RefreshControls is not called, so the controls keep
            // their designer states until Initialize runs or Mode is assigned.
            m_mode = XRefEditMode.View;
        }

        /// <summary>
        /// Must run before user interaction, because the handlers read m_xref and Database. A null
        /// xref stores the values but leaves the controls untouched.
        /// </summary>
        public void Initialize(PnPDatabase db, PnPXDbReference xref, XRefEditMode mode)
        {
            m_db = db;
            m_xref = xref;
            m_mode = mode;
            Initialize( );
        }

        public PnPDatabase Database
        {
            get { return m_db; }
        }

        public PnPXDbReference XDbReference
        {
            get { return m_xref; }
        }


        /// <summary>
        /// Builds the local side from the whole table, one key per row in row order. An empty cell
        /// becomes an empty string through Convert.ToString, so both sides keep the same count and
        /// stay paired by index. With no table yet, an empty default key is returned.
        /// </summary>
        private PnPXDbReferencingKey GetReferencingKey( )
        {
            if (m_dtab == null)
                return new PnPXDbReferencingKey( );

            StringCollection keys = new StringCollection( );
            foreach (DataRow row in m_dtab.Rows)
            {
                keys.Add(Convert.ToString(row[XDbReferencing.CLASSKEYCOLUMN]));
            }

            // The class name comes from the label filled in Initialize, not from m_xref.
            return new PnPXDbReferencingKey(m_labelPnPTableName.Text, keys);
        }

        /// <summary>
        /// Same row walk as GetReferencingKey, taking the external column of each row. Data source
        /// and table are read from the combo boxes' current text.
        /// </summary>
        private PnPXDbReferencedKey GetReferencedKey( )
        {
            if (m_dtab == null)
                return new PnPXDbReferencedKey( );

            StringCollection keys = new StringCollection( );
            foreach (DataRow row in m_dtab.Rows)
            {
                keys.Add(Convert.ToString(row[XDbReferencing.TABLEKEYCOLUMN]));
            }

            return new PnPXDbReferencedKey(m_comboBoxDataSource.Text, m_comboBoxReferencedTable.Text, keys);
        }

        public XRefEditMode Mode
        {
            get { return m_mode; }
            // The new mode's enabled and read-only states apply at once.
            set { m_mode = value; RefreshControls( ); }
        }

        //---------ValueChangedEvent
        public event ValueChangedHandler ControlValueChanged
        {
            add { m_vevents += value; }
            remove { m_vevents -= value; }
        }

        //---------Value Changed Event-----------
        protected void FireValueChangedEvent(string v, ValueType type)
        {
            // With no subscribers, or while the controls are filled from the reference, nothing is
            // raised: the host hears only the user's changes.
            if (m_vevents != null && !m_bInitalizing)
                m_vevents(this,
                            new CurrentValueChangedEventArgs(v, type));
        }
        // private data members

        PnPDatabase     m_db    = null;
        XRefEditMode    m_mode;
        PnPXDbReference m_xref  = null;
        /// <summary>
        /// Two string columns, CLASSKEYCOLUMN then TABLEKEYCOLUMN; null until the first Initialize
        /// with a reference, and replaced whole by InitializeForeignPrimaryKeyTable.
        /// </summary>
        DataTable       m_dtab = null;
        ValueChangedHandler m_vevents;

        // True while the controls are being filled from the reference
        bool    m_bInitalizing = false;

        /// <summary>
        /// These names serve as the DataColumn names, the grid column names and DataPropertyName,
        /// and the lookup keys in the Get...Key methods; all of them must stay equal.
        /// </summary>
        const string CLASSKEYCOLUMN = "Existing Key Name";
        const string TABLEKEYCOLUMN = "External Key Name";

        private IContainer components;
        private Label m_labelPnPTable;
        private Label m_labelPnPTableName;
        private GroupBox m_groupBox;
        private Label m_labelDataSource;
        private ComboBox m_comboBoxReferencedTable;
        private Label m_labelReferencedTable;
        private Label m_labelForeignPrimary;
        private ComboBox m_comboBoxDataSource;
        private DataGridView m_dataGridViewKeyMapping;
        private ContextMenuStrip m_menuForKeysGrid;
        private ToolStripMenuItem m_menuItemDelRows;

        // internal methods

        internal void Initialize( )
        {
            // Setting combo texts below can raise SelectedIndexChanged; this flag stops the table
            // handler from replacing keys with those of a stored reference, and the host from
            // clearing the reference's column map. The finally block resets it even on the early
            // return.
            m_bInitalizing = true;
            try
            {
                if (XDbReference == null) return;
                PnPXDbReferenceManager mgr = Database.XDbReferenceManager;

                m_comboBoxDataSource.Items.Clear();
                if (mgr != null)
                {

                    foreach (PnPXDbDatasource ds in mgr.Datasources)
                    {
                        m_comboBoxDataSource.Items.Add(ds.Name);
                    }
                }
                // The data source is set before the table because the data source handler refills
                // the table list and blanks the table text; assigning the table afterwards puts it
                // back.
                m_comboBoxDataSource.Text = XDbReference.Referenced.DatasourceName;

                // This label is later the source of the referencing table name and of the local
                // column choices in the grid.
                m_labelPnPTableName.Text = XDbReference.Referencing.TableName;
                m_comboBoxReferencedTable.Text = XDbReference.Referenced.TableName;

                // The table is built after the table combo is assigned, since that combo's handler
                // clears m_dtab; reversing the order would wipe the freshly loaded pairs.
                InitializeForeignPrimaryKeyTable( );
                SetForeignPrimaryGridView( );
                RefreshControls( );
            }
            finally
            {
                m_bInitalizing = false;
            }
        }

        /// <summary>
        /// Empties the lists and unbinds the grid only; the reference, mode and m_dtab are left as
        /// they are.
        /// </summary>
        public void Clear( )
        {
            m_comboBoxDataSource.Items.Clear( );
            m_comboBoxReferencedTable.Items.Clear( );
            m_dataGridViewKeyMapping.DataSource = null;
        }

        /// <summary>
        /// Rebuilds m_dtab from the reference's stored key lists. Example: ForeignKey [A, B],
        /// PrimaryKey [X, Y, Z], and the class has A but not B. Index 0 gives (A, X), index 1 is
        /// skipped, and index 2 gives (empty, Z), so 2 rows result.
        /// </summary>
        private void InitializeForeignPrimaryKeyTable( )
        {
            string tableName = XDbReference.Referencing.TableName;

            PnPTable foreignTable = Database.Tables[tableName];

            DataTable dt = new DataTable( );
            DataColumn fc = new DataColumn(CLASSKEYCOLUMN, typeof(string));
            StringCollection foreignKey, primaryKey;

            dt.Columns.Add(fc);
            DataColumn pc = new DataColumn(TABLEKEYCOLUMN, typeof(string));
            dt.Columns.Add(pc);

            foreignKey = XDbReference.Referencing.ForeignKey;
            primaryKey = XDbReference.Referenced.PrimaryKey;

            // Pairs line up by index: foreign key i maps to primary key i. A pair that has a local
            // key is kept only when that key still names a column of the referencing class.
            for (int i = 0; i < Math.Max(foreignKey.Count, primaryKey.Count); i++)
            {
                if (i < foreignKey.Count && !foreignTable.AllColumns.Contains(foreignKey[i]))
                    continue;

                DataRow row = dt.NewRow( );
                if (i < foreignKey.Count)
                    row[0] = foreignKey[i];

                if (i < primaryKey.Count)
                    row[1] = primaryKey[i];

                dt.Rows.Add(row);

            }

            m_dtab = dt;
        }

        /// <summary>
        /// Rebuilds the grid's columns on each call, choosing combo cells with valid choices where
        /// the source is known and plain text cells otherwise, then rebinds m_dtab. Any exception
        /// is shown in a message box, which can leave the grid partly built.
        /// </summary>
        private void SetForeignPrimaryGridView( )
        {
            try
            {
                // A bound DataGridView does not allow Rows.Clear, so the data source is detached
                // before the columns and rows are cleared.
                m_dataGridViewKeyMapping.DataSource = null;
                m_dataGridViewKeyMapping.Columns.Clear( );
                m_dataGridViewKeyMapping.Rows.Clear( );

                if (m_dtab == null)
                    return;

                // Edit-friendly defaults; RefreshControls, called afterwards in Initialize,
                // narrows them by mode.
                m_dataGridViewKeyMapping.AllowUserToAddRows = true;
                m_dataGridViewKeyMapping.AllowUserToDeleteRows = true;

                foreach (DataColumn dc in m_dtab.Columns)
                {
                    DataGridViewColumn column = new DataGridViewColumn( );
                    column.Name = dc.ColumnName;

                    DataGridViewCell cell = null;
                    if (string.Compare(dc.ColumnName, CLASSKEYCOLUMN, StringComparison.Ordinal) == 0)
                    {
                        string tableName = m_labelPnPTableName.Text;

                        if (!string.IsNullOrEmpty(tableName) && Database.Tables.Contains(tableName))
                        {
                            DataGridViewComboBoxCell ccell = new DataGridViewComboBoxCell( );
                            // The drop-down button shows only on the current cell; other cells
                            // look like plain text.
                            ccell.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                            ccell.DisplayStyleForCurrentCellOnly = true;
                            foreach (PnPColumn c in Database.Tables[tableName].AllColumns)
                            {
                                ccell.Items.Add(c.Name);
                            }
                            cell = ccell;
                        }

                    }
                    else if (string.Compare(dc.ColumnName, TABLEKEYCOLUMN, StringComparison.Ordinal) == 0)
                    {
                        string datasourceName = m_comboBoxDataSource.Text;

                        // External choices exist only when the named data source is known to the
                        // manager and a table is chosen; otherwise the column falls back to text
                        // cells.
                        if (!string.IsNullOrEmpty(datasourceName) && Database.XDbReferenceManager.Datasources.Contains(datasourceName))
                        {
                            string tableName = m_comboBoxReferencedTable.Text;
                            if (!string.IsNullOrEmpty(tableName))
                            {
                                DataGridViewComboBoxCell ccell = new DataGridViewComboBoxCell( );
                                ccell.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                                ccell.DisplayStyleForCurrentCellOnly = true;
                                foreach (PnPXDbColumnDescriptor cdesc in Database.XDbReferenceManager.Datasources[datasourceName].GetTableSchema(tableName, null))
                                {
                                    ccell.Items.Add(cdesc.Name);
                                }
                                cell = ccell;
                            }
                        }
                    }
                    if (cell == null)
                        cell = new DataGridViewTextBoxCell( );

                    column.CellTemplate = cell;
                    column.DataPropertyName = dc.ColumnName;
                    column.SortMode = DataGridViewColumnSortMode.Automatic;

                    m_dataGridViewKeyMapping.Columns.Add(column);
                }

                // Set before DataSource so the binding uses only the columns built above, matched
                // through DataPropertyName.
                m_dataGridViewKeyMapping.AutoGenerateColumns = false;
                m_dataGridViewKeyMapping.EditMode = DataGridViewEditMode.EditOnEnter;
                m_dataGridViewKeyMapping.DataSource = m_dtab;

                m_dataGridViewKeyMapping.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                // After binding, every committed row change or deletion rewrites the reference's
                // key lists.
                m_dtab.RowChanged += new DataRowChangeEventHandler(m_dtab_RowChanged);
                m_dtab.RowDeleted += new DataRowChangeEventHandler(m_dtab_RowDeleted);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.ErrorDialogTitle, 
                                             MessageBoxButtons.OK, MessageBoxIcon.Error);
                               
            }
        }

        /// <summary>
        /// Both lists are rebuilt from the whole table rather than patched, which keeps local and
        /// external keys aligned by row. The event value is the table's string form, not a key.
        /// </summary>
        private void m_dtab_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            m_xref.Referencing = GetReferencingKey();
            m_xref.Referenced = GetReferencedKey();
            FireValueChangedEvent(sender.ToString(), ValueType.KeyMapping);
        }

        private void m_dtab_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            m_xref.Referencing = GetReferencingKey();
            m_xref.Referenced = GetReferencedKey();
            FireValueChangedEvent(sender.ToString(), ValueType.KeyMapping);
        }


        /// <summary>
        /// View makes the grid read-only with no new-row line and disables both combos. Edit and
        /// Create apply the same editable states, and any other value changes nothing.
        /// </summary>
        private void RefreshControls( )
        {
            switch (Mode)
            {
                case XRefEditMode.View:
                    m_dataGridViewKeyMapping.ReadOnly = true;
                    m_dataGridViewKeyMapping.AllowUserToAddRows = false;
                    m_comboBoxReferencedTable.Enabled = false;
                    m_comboBoxDataSource.Enabled = false;
                    break;
                case XRefEditMode.Edit:
                    m_dataGridViewKeyMapping.ReadOnly = false;
                    m_dataGridViewKeyMapping.AllowUserToAddRows = true;
                    m_comboBoxReferencedTable.Enabled = true;
                    m_comboBoxDataSource.Enabled = true;
                    break;
                case XRefEditMode.Create:
                    m_dataGridViewKeyMapping.ReadOnly = false;
                    m_dataGridViewKeyMapping.AllowUserToAddRows = true;
                    m_comboBoxReferencedTable.Enabled = true;
                    m_comboBoxDataSource.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// The placeholder new row at the grid's bottom does not count. Example: if only that row
        /// is selected, the result is false and the delete item stays hidden.
        /// </summary>
        private bool HasSelectedKeyPairs( )
        {
            DataGridViewSelectedRowCollection selected = m_dataGridViewKeyMapping.SelectedRows;

            if (selected == null || selected.Count == 0)
                return false;

            foreach (DataGridViewRow row in selected)
            {
                if (!row.IsNewRow)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Fills the table list from the source's "Tables" schema as "schema.table", or just the
        /// table name when there is no schema. Example: schema "sales" and table "Orders" give
        /// "sales.Orders". Rows whose TABLE_TYPE is present and not "TABLE" (case-insensitive) are
        /// skipped. A null source leaves the list alone, and any exception is swallowed.
        /// </summary>
        private void PopulateSourceTablesControl(PnPXDbDatasource ds)
        {
            if (ds == null)
                return;

            try
            {
                // The schema is read before the list is cleared, so a failing GetSchema leaves the
                // previous list in place.
                DataTable dt = ds.GetSchema("Tables");
                m_comboBoxReferencedTable.Items.Clear( );
                foreach (DataRow r in dt.Rows)
                {
                    string name = null;
                    if (dt.Columns.Contains("TABLE_SCHEMA") && !r.IsNull("TABLE_SCHEMA"))
                    {
                        name = (string)r["TABLE_SCHEMA"];
                    }

                    if (dt.Columns.Contains("TABLE_NAME") && !r.IsNull("TABLE_NAME"))
                    {
                        string tableName = (string)r["TABLE_NAME"];
                        if (name == null)
                        {
                            name = tableName;
                        }
                        else
                        {
                            name = name + "." + tableName;
                        }
                    }
                    if (dt.Columns.Contains("TABLE_TYPE") && !r.IsNull("TABLE_TYPE") &&
                        string.Compare((string)r["TABLE_TYPE"], "TABLE", StringComparison.OrdinalIgnoreCase) != 0)
                        continue;

                    m_comboBoxReferencedTable.Items.Add(name);
                }

            }
            catch
            {

            }
        }

        private void m_comboBoxDataSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Text typed without matching an item gives index -1 and is ignored here.
            if (m_comboBoxDataSource.SelectedIndex < 0)
                return;

            string datasourceName = (string)m_comboBoxDataSource.Items[m_comboBoxDataSource.SelectedIndex];
            m_xref.Referenced.DatasourceName = datasourceName;


            PnPXDbDatasource ds = null;
            if (Database.XDbReferenceManager.Datasources.Contains(datasourceName))
            {
                ds = Database.XDbReferenceManager.Datasources[datasourceName];
            }

            PopulateSourceTablesControl(ds);

            // The data source change is raised before the table text is blanked, so the host hears
            // it ahead of the resulting table change.
            FireValueChangedEvent(m_comboBoxDataSource.Text, ValueType.Datasource);
            m_comboBoxReferencedTable.Text = string.Empty;
        }

        /// <summary>
        /// Clearing the DataTable raises no RowDeleted, so the old pairs vanish silently. The keys
        /// written next are empty lists carrying the new names.
        /// </summary>
        private void m_comboBoxReferencedTable_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_dtab != null)
                m_dtab.Clear( );

            m_xref.Referenced.TableName = m_comboBoxReferencedTable.Text;
            if (!m_bInitalizing)
            {
                if (m_dtab != null)
                {
                    m_xref.Referencing = GetReferencingKey();
                    m_xref.Referenced = GetReferencedKey();
                }
                PnPXDbReference existingRef = null;
                foreach (PnPXDbReference r in Database.XDbReferenceManager.References)
                {
                    // Matches on class, data source and table, case-insensitively; if several
                    // stored references match, the last one wins.
                    if (string.Compare(r.Referencing.TableName, XDbReference.Referencing.TableName, StringComparison.OrdinalIgnoreCase) == 0 &&
                        string.Compare(r.Referenced.DatasourceName, XDbReference.Referenced.DatasourceName, StringComparison.OrdinalIgnoreCase) == 0 &&
                        string.Compare(r.Referenced.TableName, XDbReference.Referenced.TableName, StringComparison.OrdinalIgnoreCase) == 0)
                        existingRef = r;
                }

                if (existingRef != null)
                {
                    // The matching reference's key lists are copied into the edited reference, and
                    // the table is rebuilt from them.
                    XDbReference.Referenced.PrimaryKey = existingRef.Referenced.PrimaryKey;
                    XDbReference.Referencing.ForeignKey = existingRef.Referencing.ForeignKey;
                    InitializeForeignPrimaryKeyTable( );
                }
            }
            SetForeignPrimaryGridView( );
            FireValueChangedEvent(m_comboBoxReferencedTable.Text, ValueType.SourceTable);
        }


        /// <summary>
        /// A row selected as a whole is not put into edit mode, so the Delete key acts on the row
        /// instead of a cell.
        /// </summary>
        private void m_dataGridViewKeyMapping_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (m_dataGridViewKeyMapping.Rows[e.RowIndex].Selected)
                e.Cancel = true;
            return;
        }

        /// <summary>
        /// When a row becomes selected, any open cell edit is ended so the row is committed;
        /// EditOnEnter is restored afterwards.
        /// </summary>
        private void m_dataGridViewKeyMapping_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            if ((e.StateChanged & DataGridViewElementStates.Selected) != 0 &&
                e.Row.Selected)
            {
                m_dataGridViewKeyMapping.EditMode = DataGridViewEditMode.EditProgrammatically;
                m_dataGridViewKeyMapping.EndEdit( );
                m_dataGridViewKeyMapping.EditMode = DataGridViewEditMode.EditOnEnter;
            }
        }
        /// <summary>
        /// The delete item shows only when real key rows are selected. Since it is the menu's only
        /// item, the menu opens only in that case.
        /// </summary>
        private void m_menuForKeyGrid_Opening(object sender, CancelEventArgs e)
        {
            bool hasSelectedKeyPairs = HasSelectedKeyPairs( );
            m_menuItemDelRows.Enabled = hasSelectedKeyPairs;
            m_menuItemDelRows.Visible = hasSelectedKeyPairs;

            // Do not show the context menu if no item is available to display
            foreach (ToolStripItem i in m_menuForKeysGrid.Items)
            {
                if (i.Enabled)
                {
                    e.Cancel = false;
                    return;
                }
            }
            e.Cancel = true;
        }

        /// <summary>
        /// The grid receives a Delete key press, so its own deletion path removes the selected
        /// rows, and through the binding m_dtab_RowDeleted updates the reference.
        /// </summary>
        private void m_menuItenDelRows_Click(object sender, EventArgs e)
        {
            if (m_dataGridViewKeyMapping.SelectedRows == null ||
                m_dataGridViewKeyMapping.SelectedRows.Count == 0)
                return;

            int WM_KEYDOWN = 0x0100;
            int VK_DELETE = 0x2e;
            SendMessage(m_dataGridViewKeyMapping.Handle,
                        WM_KEYDOWN,
                        (IntPtr)VK_DELETE,
                        IntPtr.Zero);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose( );
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls and wires the handlers: the grid's edit and selection
        /// events, the menu opening and click events, and both combos' selection changes.
        /// </summary>
        private void InitializeComponent( )
        {
            this.components = new System.ComponentModel.Container( );
            this.m_labelPnPTable = new System.Windows.Forms.Label( );
            this.m_labelPnPTableName = new System.Windows.Forms.Label( );
            this.m_groupBox = new System.Windows.Forms.GroupBox( );
            this.m_dataGridViewKeyMapping = new System.Windows.Forms.DataGridView( );
            this.m_menuForKeysGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_menuItemDelRows = new System.Windows.Forms.ToolStripMenuItem( );
            this.m_comboBoxReferencedTable = new System.Windows.Forms.ComboBox( );
            this.m_labelReferencedTable = new System.Windows.Forms.Label( );
            this.m_labelForeignPrimary = new System.Windows.Forms.Label( );
            this.m_comboBoxDataSource = new System.Windows.Forms.ComboBox( );
            this.m_labelDataSource = new System.Windows.Forms.Label( );
            this.m_groupBox.SuspendLayout( );
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridViewKeyMapping)).BeginInit( );
            this.m_menuForKeysGrid.SuspendLayout( );
            this.SuspendLayout( );
            // 
            // m_labelPnPTable
            // 
            this.m_labelPnPTable.AutoSize = true;
            this.m_labelPnPTable.Location = new System.Drawing.Point(4, 19);
            this.m_labelPnPTable.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.m_labelPnPTable.Name = "m_labelPnPTable";
            this.m_labelPnPTable.Size = new System.Drawing.Size(95, 13);
            this.m_labelPnPTable.TabIndex = 0;
            this.m_labelPnPTable.Text = "Referencing class:";
            // 
            // m_labelPnPTableName
            // 
            this.m_labelPnPTableName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_labelPnPTableName.Location = new System.Drawing.Point(143, 19);
            this.m_labelPnPTableName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.m_labelPnPTableName.Name = "m_labelPnPTableName";
            this.m_labelPnPTableName.Size = new System.Drawing.Size(207, 14);
            this.m_labelPnPTableName.TabIndex = 1;
            // 
            // m_groupBox
            // 
            this.m_groupBox.Controls.Add(this.m_dataGridViewKeyMapping);
            this.m_groupBox.Controls.Add(this.m_comboBoxReferencedTable);
            this.m_groupBox.Controls.Add(this.m_labelReferencedTable);
            this.m_groupBox.Controls.Add(this.m_labelForeignPrimary);
            this.m_groupBox.Controls.Add(this.m_comboBoxDataSource);
            this.m_groupBox.Controls.Add(this.m_labelDataSource);
            this.m_groupBox.Controls.Add(this.m_labelPnPTableName);
            this.m_groupBox.Controls.Add(this.m_labelPnPTable);
            this.m_groupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_groupBox.Location = new System.Drawing.Point(0, 0);
            this.m_groupBox.Margin = new System.Windows.Forms.Padding(2);
            this.m_groupBox.Name = "m_groupBox";
            this.m_groupBox.Padding = new System.Windows.Forms.Padding(2);
            this.m_groupBox.Size = new System.Drawing.Size(355, 217);
            this.m_groupBox.TabIndex = 3;
            this.m_groupBox.TabStop = false;
            this.m_groupBox.Text = "Referencing/Referenced Keys";
            // 
            // m_dataGridViewKeyMapping
            // 
            this.m_dataGridViewKeyMapping.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_dataGridViewKeyMapping.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.m_dataGridViewKeyMapping.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_dataGridViewKeyMapping.ContextMenuStrip = this.m_menuForKeysGrid;
            this.m_dataGridViewKeyMapping.Location = new System.Drawing.Point(7, 123);
            this.m_dataGridViewKeyMapping.Margin = new System.Windows.Forms.Padding(2);
            this.m_dataGridViewKeyMapping.Name = "m_dataGridViewKeyMapping";
            this.m_dataGridViewKeyMapping.RowTemplate.Height = 24;
            this.m_dataGridViewKeyMapping.Size = new System.Drawing.Size(344, 86);
            this.m_dataGridViewKeyMapping.TabIndex = 9;
            this.m_dataGridViewKeyMapping.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.m_dataGridViewKeyMapping_CellBeginEdit);
            this.m_dataGridViewKeyMapping.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.m_dataGridViewKeyMapping_RowStateChanged);
            // 
            // m_menuForKeysGrid
            // 
            this.m_menuForKeysGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_menuItemDelRows});
            this.m_menuForKeysGrid.Name = "m_menuForKeyGrid";
            this.m_menuForKeysGrid.Size = new System.Drawing.Size(197, 48);
            this.m_menuForKeysGrid.Opening += new System.ComponentModel.CancelEventHandler(this.m_menuForKeyGrid_Opening);
            // 
            // m_menuItemDelRows
            // 
            this.m_menuItemDelRows.Name = "m_menuItenDelRows";
            this.m_menuItemDelRows.Size = new System.Drawing.Size(196, 22);
            this.m_menuItemDelRows.Text = "Delete Selected Key Pairs";
            this.m_menuItemDelRows.Click += new System.EventHandler(this.m_menuItenDelRows_Click);
            // 
            // m_comboBoxReferencedTable
            // 
            this.m_comboBoxReferencedTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_comboBoxReferencedTable.FormattingEnabled = true;
            this.m_comboBoxReferencedTable.Location = new System.Drawing.Point(143, 71);
            this.m_comboBoxReferencedTable.Margin = new System.Windows.Forms.Padding(2);
            this.m_comboBoxReferencedTable.Name = "m_comboBoxReferencedTable";
            this.m_comboBoxReferencedTable.Size = new System.Drawing.Size(208, 21);
            this.m_comboBoxReferencedTable.TabIndex = 8;
            this.m_comboBoxReferencedTable.SelectedIndexChanged += new System.EventHandler(this.m_comboBoxReferencedTable_SelectedIndexChanged);
            // 
            // m_labelReferencedTable
            // 
            this.m_labelReferencedTable.AutoSize = true;
            this.m_labelReferencedTable.Location = new System.Drawing.Point(4, 71);
            this.m_labelReferencedTable.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.m_labelReferencedTable.Name = "m_labelReferencedTable";
            this.m_labelReferencedTable.Size = new System.Drawing.Size(92, 13);
            this.m_labelReferencedTable.TabIndex = 7;
            this.m_labelReferencedTable.Text = "Referenced table:";
            // 
            // m_labelForeignPrimary
            // 
            this.m_labelForeignPrimary.AutoSize = true;
            this.m_labelForeignPrimary.Location = new System.Drawing.Point(4, 97);
            this.m_labelForeignPrimary.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.m_labelForeignPrimary.Name = "m_labelForeignPrimary";
            this.m_labelForeignPrimary.Size = new System.Drawing.Size(109, 13);
            this.m_labelForeignPrimary.TabIndex = 6;
            this.m_labelForeignPrimary.Text = "Foreign/Primary keys:";
            // 
            // m_comboBoxDataSource
            // 
            this.m_comboBoxDataSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_comboBoxDataSource.FormattingEnabled = true;
            this.m_comboBoxDataSource.Location = new System.Drawing.Point(143, 42);
            this.m_comboBoxDataSource.Margin = new System.Windows.Forms.Padding(2);
            this.m_comboBoxDataSource.Name = "m_comboBoxDataSource";
            this.m_comboBoxDataSource.Size = new System.Drawing.Size(208, 21);
            this.m_comboBoxDataSource.TabIndex = 4;
            this.m_comboBoxDataSource.SelectedIndexChanged += new System.EventHandler(this.m_comboBoxDataSource_SelectedIndexChanged);
            // 
            // m_labelDataSource
            // 
            this.m_labelDataSource.AutoSize = true;
            this.m_labelDataSource.Location = new System.Drawing.Point(4, 45);
            this.m_labelDataSource.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.m_labelDataSource.Name = "m_labelDataSource";
            this.m_labelDataSource.Size = new System.Drawing.Size(125, 13);
            this.m_labelDataSource.TabIndex = 3;
            this.m_labelDataSource.Text = "Referenced data source:";
            // 
            // XDbReferencing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.m_groupBox);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "XDbReferencing";
            this.Size = new System.Drawing.Size(355, 217);
            this.m_groupBox.ResumeLayout(false);
            this.m_groupBox.PerformLayout( );
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridViewKeyMapping)).EndInit( );
            this.m_menuForKeysGrid.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }
}
