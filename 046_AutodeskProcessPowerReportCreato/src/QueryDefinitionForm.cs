/*
 * Lets the user edit a QueryDefinition in place: a radio group picks the query type, a tree shows
 * the class hierarchy supplied by Manager, and chosen classes go into an ordered list. Each list
 * row keeps its QueryDefinitionItem in Tag. Selecting a row binds a DataTable of that class's
 * properties to the grid, with filter and sort columns. Grid edits, double-clicks and row moves
 * are written back through CommitSortFilters, which rebuilds the item's column info from the grid
 * rows. After that, UpdateIncludedSelectedClass refreshes the row's filter and sort summary.
 * Layout settings are restored on Load and saved on FormClosing, and OK only closes once the
 * definition validates.
 */
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using Autodesk.ProcessPower.ReportCreator.Resources;
using Autodesk.ProcessPower.ReportCreatorUtils;
using Autodesk.ProcessPower.ReportCreatorUtils.Database;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ReportCreator
{
    public partial class QueryDefinitionForm : Form
    {
        /// <summary>
        /// The query being edited. Every handler changes this same instance, so the caller sees the
        /// changes whether the dialog ends with OK or Cancel.
        /// </summary>
        private readonly QueryDefinition m_currentQueryDef;
        /// <summary>
        /// Whether the filter examples panel is shown. It starts false, so the constructor's call
        /// to UpdateFiltersExample hides the panel and shrinks the form by the panel's height.
        /// </summary>
        private bool m_filtersExampleVisible;
        /// <summary>
        /// True only while the constructor runs. HandleQueryTypeChanged returns early while it is
        /// set, because InitializeComponent and UpdateQueryType change radio Checked states, and
        /// those raise CheckedChanged before the form is ready.
        /// </summary>
        private bool m_initializing;

        /// <summary>
        /// Top-level key under which UserSettings stores this form's layout; InitializeComponent
        /// also uses it as the form's Name. The four constants below are sub-keys for the
        /// splitters, the list view and the grid.
        /// </summary>
        const string QueryDefinitionFormAlias = "QueryDefinitionForm";
        const string MainSplitter = "MainSplitter";
        const string SecondarySplitter = "SecondarySplitter";
        const string IncludedClassesListView = "IncludedClassesListView";
        const string PropertiesDataGridView = "PropertiesDataGridView";

        /// <summary>
        /// Name of the drawing-type pseudo column. It is not one of the class definition's
        /// properties. It gets its own grid row only for Drawings queries and is checked locally in
        /// CellValidating rather than by Manager.
        /// </summary>
        const string DrawingType = "DrawingType";

        public QueryDefinitionForm(QueryDefinition queryDef)
        {
            try
            {
                // Set before anything else so that radio events raised during setup are ignored.
                // The finally block clears it even when the null check below throws.
                m_initializing = true;

                if (queryDef == null)
                {
                    throw new ArgumentNullException("queryDef");
                }

                m_currentQueryDef = queryDef;

                // The order matters: LocalizeForm and SetVisualStyle touch controls that exist
                // only after InitializeComponent has created them.
                InitializeComponent();
                LocalizeForm();
                SetVisualStyle();

                m_executeQueryBtn.BringToFront();

                // BeforeExpand does lazy loading: expanding a node fills in its children's
                // children, so the tree grows one level ahead of what the user has opened.
                m_classDefinitionsTreeView.BeforeExpand += new TreeViewCancelEventHandler(OnClassDefinitionsTreeView_BeforeExpand);

                // Delays are in milliseconds: one second before the first tooltip, half a second
                // between tooltips, and five seconds on screen.
                m_toolTip.InitialDelay = 1000;
                m_toolTip.ReshowDelay = 500;
                m_toolTip.AutoPopDelay = 5000;
                m_toolTip.ShowAlways = true;
                // Sorting orders sibling nodes by their text, which is the localized display name,
                // not by the order GetDerivedClasses returns.
                m_classDefinitionsTreeView.Sorted = true;

                // Grid value changes are pushed back into the selected QueryDefinitionItem through
                // this handler, which commits all rows at once.
                m_propertiesGridView.CellValueChanged += OnPropertiesGridView_CellValueChanged;
                m_propertiesGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;

                // With m_filtersExampleVisible still false, this hides the examples panel and
                // reduces the form height by that panel's height.
                UpdateFiltersExample();
                // Fills every control from m_currentQueryDef. Load calls this again after the
                // saved layout has been applied.
                UpdateCurrentQueryFields();
                Icon = Resourses.RCAppIcon;
            }
            finally
            {
                m_initializing = false;
            }
        }

        internal void SetVisualStyle()
        {
            // Each arrow button gets its own ImageList, with the normal arrow at index 0 and the
            // greyed arrow at index 1; ImageIndex picks between them from Enabled. For the two
            // class buttons, the EnabledChanged handlers keep this choice current later.
            m_upBtn.ImageList = new ImageList();
            m_upBtn.ImageList.Images.Add(Resources.ReportCreator.UpArrow);
            m_upBtn.ImageList.Images.Add(Resources.ReportCreator.UpArrowDisabled);
            m_upBtn.ImageList.TransparentColor = Color.White;
            m_upBtn.ImageIndex = m_upBtn.Enabled ? 0 : 1;
            m_upBtn.ImageAlign = ContentAlignment.MiddleCenter;
            m_upBtn.ImageList.ImageSize = new Size(15, 8);

            m_downBtn.ImageList = new ImageList();
            m_downBtn.ImageList.Images.Add(Resources.ReportCreator.DownArrow);
            m_downBtn.ImageList.Images.Add(Resources.ReportCreator.DownArrowDisabled);
            m_downBtn.ImageList.TransparentColor = Color.White;
            m_downBtn.ImageList.ImageSize = new Size(15, 8);
            m_downBtn.ImageIndex = m_downBtn.Enabled ? 0 : 1;
            m_downBtn.ImageAlign = ContentAlignment.MiddleCenter;

            m_propertyUpBtn.ImageList = new ImageList();
            m_propertyUpBtn.ImageList.Images.Add(Resources.ReportCreator.UpArrow);
            m_propertyUpBtn.ImageList.Images.Add(Resources.ReportCreator.UpArrowDisabled);
            m_propertyUpBtn.ImageList.TransparentColor = Color.White;
            m_propertyUpBtn.ImageIndex = m_upBtn.Enabled ? 0 : 1;
            m_propertyUpBtn.ImageAlign = ContentAlignment.MiddleCenter;
            m_propertyUpBtn.ImageList.ImageSize = new Size(15, 8);

            m_propertyDownBtn.ImageList = new ImageList();
            m_propertyDownBtn.ImageList.Images.Add(Resources.ReportCreator.DownArrow);
            m_propertyDownBtn.ImageList.Images.Add(Resources.ReportCreator.DownArrowDisabled);
            m_propertyDownBtn.ImageList.TransparentColor = Color.White;
            m_propertyDownBtn.ImageList.ImageSize = new Size(15, 8);
            m_propertyDownBtn.ImageIndex = m_downBtn.Enabled ? 0 : 1;
            m_propertyDownBtn.ImageAlign = ContentAlignment.MiddleCenter;

            m_showHideBtn.ImageList = new ImageList();
            m_showHideBtn.ImageList.Images.Add(Resources.ReportCreator.ShowArrows);
            m_showHideBtn.ImageList.Images.Add(Resources.ReportCreator.HideArrows);
            m_showHideBtn.ImageList.TransparentColor = Color.White;
            // Index 0 is the show arrows and index 1 the hide arrows, the same mapping
            // UpdateFiltersExample uses when the panel is toggled.
            m_showHideBtn.ImageIndex = m_filtersExampleVisible ? 1 : 0;
            m_showHideBtn.ImageAlign = ContentAlignment.MiddleLeft;
            m_showHideBtn.ImageList.ImageSize = new Size(18, 9);
        }

        private void LocalizeForm()
        {
            // These resource strings replace whatever text the designer's resource file gave the
            // controls, so the labels follow the product's string tables.
            Text = Resources.ReportCreator.QryDefForm_Title;

            m_availableClassesLbl.Text = Resources.ReportCreator.QryDefForm_AvailableClassesLbl;
            m_includedClassesLbl.Text = Resources.ReportCreator.QryDefForm_IncludedClassesLbl;

            m_classNameColumn.Text = Resources.ReportCreator.QryDefForm_ClassNameColumn;
            m_filtersColumn.Text = Resources.ReportCreator.QryDefForm_FiltersColumn;
            m_orderColumn.Text = Resources.ReportCreator.QryDefForm_OrderColumn;

            m_okBtn.Text = Resources.ReportCreator.OK;
            m_cancelBtn.Text = Resources.ReportCreator.Cancel;

            m_drawingsRadioBtn.Text = Resources.ReportCreator.QryDefForm_Drawings;
            m_pidClassesRadioBtn.Text = Resources.ReportCreator.QryDefForm_PIDClasses;
            m_plant3DRadioBtn.Text = Resources.ReportCreator.QryDefForm_Plant3DClasses;
            m_queryTypeLbl.Text = Resources.ReportCreator.QryDefForm_QueryTypeLbl;

            m_operatorsDescription1Lbl.Text = Resources.ReportCreator.Filter_Operators1Description;
            m_operatorsDescription2Lbl.Text = Resources.ReportCreator.Filter_Operators2Description;
            m_examples1Lbl.Text = Resources.ReportCreator.Filter_Examples1;
            m_examples2Lbl.Text = Resources.ReportCreator.Filter_Examples2;
            m_helpLbl.Text = Resources.ReportCreator.Filter_Help;

            m_executeQueryBtn.Text = Resources.ReportCreator.QryDefForm_ExecuteQueryBtn;
        }

        /// <summary>
        /// Refreshes the filter and sort summary cells of the selected list row from its
        /// QueryDefinitionItem. It is called after grid changes have been committed to that item.
        /// </summary>
        private void UpdateIncludedSelectedClass()
        {
            if (m_includedClassesList.SelectedItems.Count < 1)
            {
                return;
            }

            ListViewItem item = m_includedClassesList.SelectedItems[0];

            var qryDefItem = item.Tag as QueryDefinitionItem;
            if (qryDefItem == null)
            {
                return;
            }

            // Both summaries are built again from the item's current column info rather than
            // edited in place.
            string filterString = AssembleClassFilters(qryDefItem);
            string sortString = AssembleClassSortOrder(qryDefItem);

            // Sub-item 0 is the class name, 1 the filter summary and 2 the sort summary, in the
            // order CreateListViewItem adds them. The count check skips rows that lack the two
            // summary cells.
            if (item.SubItems != null
                && item.SubItems.Count > 2)
            {
                // update the filters and sort columns
                item.SubItems[1].Text = filterString;
                item.SubItems[2].Text = sortString;
            }
        }

        /// <summary>
        /// Copies one grid row into the QueryDefinitionItem kept in the grid's Tag. Cells are: 0
        /// display name, 1 filter, 2 sort order text, 3 the hidden column name used as the key.
        /// </summary>
        private void UpdateProperty(int row)
        {
            var qryDefItem = m_propertiesGridView.Tag as QueryDefinitionItem;
            if (qryDefItem == null)
            {
                return;
            }

            var columnName = m_propertiesGridView.Rows[row].Cells[3].Value as string;
            // A row without a stored column name cannot be mapped to a column and is skipped.
            if (string.IsNullOrEmpty(columnName))
            {
                return;
            }

            // A DBNull cell gives null here through the as cast, so an empty filter cell reaches
            // SetColumnInfo as null.
            var filterString = m_propertiesGridView.Rows[row].Cells[1].Value as string;

            // The sort cell holds enum names written by the same converter, for example
            // "Ascending". DBNull or empty text means None; anything else is parsed back, so
            // "Descending" becomes SortOrderType.Descending.
            SortOrderType sortOrder = SortOrderType.None;
            TypeConverter converter = TypeDescriptor.GetConverter(SortOrderType.None);
            var sortOrderObj = m_propertiesGridView.Rows[row].Cells[2].Value;
            if (sortOrderObj != DBNull.Value)
            {
                var sortOrderStr = sortOrderObj as string;
                if (!string.IsNullOrEmpty(sortOrderStr))
                {
                    sortOrder = (SortOrderType)converter.ConvertFromString(sortOrderStr);
                }
            }

            qryDefItem.SetColumnInfo(columnName, filterString, sortOrder);
        }

        /// <summary>
        /// Shows or hides the examples panel and grows or shrinks the form by the panel's height,
        /// so the other areas keep their size. For example, a 600 px form with an 80 px panel
        /// becomes 680 px when shown and returns to 600 px when hidden.
        /// </summary>
        private void UpdateFiltersExample()
        {
            // The height is read before Visible changes, so the same amount is added and later
            // taken away.
            int exampleHeigth = m_filterExamplesTableLayoutPanel.Height;

            m_showHideBtn.ImageIndex = m_filtersExampleVisible ? 1 : 0;
            m_showHideBtn.Text = m_filtersExampleVisible ? Resources.ReportCreator.Filter_HideFilterExamplesBtn : Resources.ReportCreator.Filter_ShowFilterExamplesBtn;

            // Layout is suspended so that the resize and the visibility change are laid out in a
            // single pass.
            m_mainDBufferedTableLayoutPanel.SuspendLayout();

            this.Size = m_filtersExampleVisible ? new Size(Width, Height + exampleHeigth) : new Size(Width, Height - exampleHeigth);
            m_filterExamplesTableLayoutPanel.Visible = m_filtersExampleVisible;

            m_mainDBufferedTableLayoutPanel.ResumeLayout(true);
        }

        /// <summary>
        /// The root itself is not shown; its derived classes become the top-level nodes. Each
        /// top-level node gets its children at once through ExploreNode, so it can be expanded, and
        /// expanding it then loads the next level through BeforeExpand. A null root leaves the tree
        /// empty.
        /// </summary>
        private void DisplayClassDefinitions(ClassDefinition root)
        {
            if (root != null)
            {
                var roots = root.GetDerivedClasses();

                foreach (ClassDefinition clsDef in roots)
                {
                    TreeNode newNode = CreateClassTreeNode(clsDef);
                    m_classDefinitionsTreeView.Nodes.Add(newNode);
                    ExploreNode(newNode);
                }

                foreach (TreeNode node in m_classDefinitionsTreeView.Nodes)
                {
                    node.Expand();
                }
            }
        }

        /// <summary>
        /// Drawings queries show a single node for the drawings class from the P&amp;ID database.
        /// ExploreNode is not called for it, so it has no child nodes.
        /// </summary>
        private void DisplayDrawingsClassDefinition()
        {
            var drawingsRoot = Manager.Instance.PidDatabase.GetDrawingsClassDefinition();
            if (drawingsRoot != null)
            {
                m_classDefinitionsTreeView.Nodes.Add(CreateClassTreeNode(drawingsRoot));
            }
        }

        /// <summary>
        /// QueryType is applied first because the tree content and the button states depend on it.
        /// The list is rebuilt before the button updates because those read the list's selection.
        /// </summary>
        private void UpdateCurrentQueryFields()
        {
            UpdateQueryType();
            UpdateAvailableClasses();
            UpdateIncludedClassesList();
            UpdateAddClassBtnState();
            UpdateRemoveClassBtnState();
            UpdateClassUpDownButtons();
            UpdatePropertyUpDownButtons();
        }

        private void UpdateExecuteQueryBtnState()
        {
            // Running a query from the dialog is allowed only while the definition reports itself
            // valid.
            m_executeQueryBtn.Enabled = m_currentQueryDef != null ? m_currentQueryDef.IsValid() : false;
        }

        private void UpdateQueryType()
        {
            m_pidClassesRadioBtn.Enabled = true;
            m_drawingsRadioBtn.Enabled = true;
            // Setting Checked raises CheckedChanged, which leads to HandleQueryTypeChanged. That
            // method ignores it during construction and otherwise acts only when the radios differ
            // from the stored QueryType.
            m_pidClassesRadioBtn.Checked = m_currentQueryDef.QueryType == QueryType.PIDClasses;
            m_drawingsRadioBtn.Checked = m_currentQueryDef.QueryType == QueryType.Drawings;
            m_plant3DRadioBtn.Checked = m_currentQueryDef.QueryType == QueryType.Plant3DClasses;
        }

        /// <summary>
        /// Rebuilds the tree for the current query type. P&amp;ID and Plant 3D queries each show
        /// their own class hierarchy; Drawings shows the single drawings class.
        /// </summary>
        private void UpdateAvailableClasses()
        {
            m_classDefinitionsTreeView.Enabled = true;
            // Clearing the nodes also drops the tree selection, which is why the add button state
            // is recomputed at the end.
            m_classDefinitionsTreeView.Nodes.Clear();

            switch (m_currentQueryDef.QueryType)
            {
                case QueryType.PIDClasses:
                    ClassDefinition pidRoot = Manager.Instance.GetPIDClassDefsHierarchy();
                    DisplayClassDefinitions(pidRoot);
                    break;

                case QueryType.Drawings:
                    DisplayDrawingsClassDefinition();
                    break;

                case QueryType.Plant3DClasses:
                    ClassDefinition plant3DRoot = Manager.Instance.GetPipingClassDefsHierarchy();
                    DisplayClassDefinitions(plant3DRoot);
                    break;
            }

            UpdateAddClassBtnState();
        }

        /// <summary>
        /// Rebuilds the list from m_currentQueryDef.Items while keeping the selected position,
        /// clamped to the new length. For example, with three rows and row 2 selected, a rebuild to
        /// two rows selects row 1; an empty list selects nothing.
        /// </summary>
        private void UpdateIncludedClassesList()
        {
            int selectRow = 0;
            if (m_includedClassesList.SelectedIndices.Count > 0)
            {
                selectRow = m_includedClassesList.SelectedIndices[0];
            }

            m_includedClassesList.Items.Clear();

            m_includedClassesList.Enabled = true;

            List<QueryDefinitionItem> qryDefList = m_currentQueryDef.Items;
            if (qryDefList != null)
            {
                foreach (var item in qryDefList)
                {
                    ListViewItem lvItem = CreateListViewItem(item);
                    m_includedClassesList.Items.Add(lvItem);
                }
            }

            if (m_includedClassesList.Items.Count > 0)
            {
                if (selectRow >= m_includedClassesList.Items.Count)
                {
                    selectRow = m_includedClassesList.Items.Count - 1;
                }
                m_includedClassesList.Items[selectRow].Selected = true;
            }

            UpdateExecuteQueryBtnState();
        }

        /// <summary>
        /// Drawings queries get their single class from HandleQueryTypeChanged, so adding is
        /// disabled for that type.
        /// </summary>
        private void UpdateAddClassBtnState()
        {
            if (m_currentQueryDef.QueryType == QueryType.Drawings)
            {
                m_addClassBtn.Enabled = false;
                return;
            }

            TreeNode selectedNode = m_classDefinitionsTreeView.SelectedNode;

            if (selectedNode != null)
            {
                ClassDefinition selectedClsDef = selectedNode.Tag as ClassDefinition;
                // Classes are matched by name, so a class already in the query cannot be added
                // twice from the tree.
                m_addClassBtn.Enabled = !m_currentQueryDef.IsClassAdded(selectedClsDef.Name);
            }
            else
            {
                m_addClassBtn.Enabled = false;
            }
        }

        private void UpdateRemoveClassBtnState()
        {
            // Removal needs a selected row, and it is not offered for Drawings queries, whose
            // class is managed by the query type switch.
            m_removeClassBtn.Enabled = (m_currentQueryDef != null)
                                    && (m_includedClassesList.SelectedIndices.Count > 0)
                                    && !(m_currentQueryDef.QueryType == QueryType.Drawings);
        }

        /// <summary>
        /// Up is enabled unless the first row is selected, and down unless the last row is. For
        /// example, with four rows, row 0 allows only down, row 3 allows only up, and rows 1 and 2
        /// allow both.
        /// </summary>
        private void UpdateClassUpDownButtons()
        {
            ListView.SelectedIndexCollection selectedRows = m_includedClassesList.SelectedIndices;

            if (m_includedClassesList.Items.Count > 0 &&
                selectedRows.Count > 0)
            {
                m_upBtn.Enabled = (selectedRows[0] != 0);
                m_downBtn.Enabled = !(selectedRows[0] == (m_includedClassesList.Items.Count - 1));
            }
            else
            {
                m_upBtn.Enabled = false;
                m_downBtn.Enabled = false;
            }
        }

        /// <summary>
        /// Binds the grid to a fresh properties table for the selected class and stores that
        /// class's QueryDefinitionItem in the grid's Tag. UpdateProperty, CommitSortFilters and
        /// CellValidating read the item from Tag to know where edits go.
        /// </summary>
        private void UpdatePropertyGrid()
        {
            if (m_includedClassesList.SelectedItems.Count < 1)
            {
                m_propertiesGridView.DataSource = null;
                m_propertiesGridView.Tag = null;
                return;
            }

            QueryDefinitionItem qryDefItem = m_includedClassesList.SelectedItems[0].Tag as QueryDefinitionItem;
            if (qryDefItem == null)
            {
                m_propertiesGridView.DataSource = null;
                m_propertiesGridView.Tag = null;
                return;
            }

            // This returns null when the class definition cannot be found. The grid is then empty,
            // but Tag still holds the item.
            DataTable dataTable = PreparePropertiesDataTable(qryDefItem);

            m_propertiesGridView.DataSource = dataTable;
            m_propertiesGridView.Tag = qryDefItem;

            if (dataTable != null)
            {
                // Column 3 holds the property names used for lookups; it stays bound so rows can
                // be mapped back, but it is hidden from the user.
                if (m_propertiesGridView.Columns.Count > 3)
                {
                    m_propertiesGridView.Columns[3].Visible = false;
                }
            }
        }

        /// <summary>
        /// Same first/last logic as the class buttons, applied to the selected grid row.
        /// </summary>
        private void UpdatePropertyUpDownButtons()
        {
            DataGridViewSelectedRowCollection selectedRows = m_propertiesGridView.SelectedRows;
            if (selectedRows.Count > 0)
            {
                int selectedRowIndex = selectedRows[0].Index;

                m_propertyUpBtn.Enabled = (selectedRowIndex > 0);
                m_propertyDownBtn.Enabled = (selectedRowIndex < m_propertiesGridView.Rows.Count - 1);
            }
            else
            {
                m_propertyUpBtn.Enabled = false;
                m_propertyDownBtn.Enabled = false;
            }
        }

        private QueryType GetSelectedQueryType()
        {
            // If neither of the first two radios is checked, the result is Drawings, including the
            // case where no radio is checked.
            if (m_pidClassesRadioBtn.Checked)
            {
                return QueryType.PIDClasses;
            }
            else if (m_plant3DRadioBtn.Checked)
            {
                return QueryType.Plant3DClasses;
            }
            else
            {
                return QueryType.Drawings;
            }
        }

        /// <summary>
        /// Acts only when the type read from the radios differs from the stored QueryType, so
        /// repeated events for an unchanged selection do nothing.
        /// </summary>
        private void HandleQueryTypeChanged()
        {
            if (m_initializing == true)
            {
                return;
            }

            QueryType newQueryType = GetSelectedQueryType();
            if (m_currentQueryDef.QueryType != newQueryType)
            {
                m_currentQueryDef.QueryType = newQueryType;
                // The tree is rebuilt after the new type is stored, because UpdateAvailableClasses
                // chooses the hierarchy from m_currentQueryDef.QueryType.
                this.UpdateAvailableClasses();

                // For Drawings the drawings class is added to the query automatically, since the
                // add button is disabled for that type.
                if (m_currentQueryDef.QueryType == QueryType.Drawings)
                {
                    var drawingsDef = Manager.Instance.PidDatabase.GetDrawingsClassDefinition();
                    m_currentQueryDef.AddClassDefinition(drawingsDef.Name);
                }

                // The list is refreshed after any automatic add so the new class appears. The grid
                // and its buttons then follow the list's new selection.
                this.UpdateIncludedClassesList();
                this.UpdateClassUpDownButtons();
                UpdatePropertyGrid();
                this.UpdatePropertyUpDownButtons();
            }
        }

        // prepares the properties data source for usage in a data grid view
        private DataTable PreparePropertiesDataTable(QueryDefinitionItem qryDefItem)
        {
            if (qryDefItem == null)
            {
                return null;
            }

            // The class definition is looked up according to the query type. Drawings items are
            // looked up among the P&ID class definitions. If no definition is found, null is
            // returned and the grid stays empty.
            ClassDefinition clsDef = null;

            if (m_currentQueryDef.QueryType == QueryType.PIDClasses)
            {
                clsDef = Manager.Instance.GetPidClassDefinition(qryDefItem.ClassName);
            }
            else if (m_currentQueryDef.QueryType == QueryType.Plant3DClasses)
            {
                clsDef = Manager.Instance.GetPipingClassDefinition(qryDefItem.ClassName);
            }
            else if (m_currentQueryDef.QueryType == QueryType.Drawings)
            {
                clsDef = Manager.Instance.GetPidClassDefinition(qryDefItem.ClassName);
            }

            if (clsDef == null)
            {
                return null;
            }

            var dt = new DataTable();
            // 1st column  - contains localized property names
            dt.Columns.Add(Resources.ReportCreator.Column_Field);
            // 2nd colum - contains filter strings
            dt.Columns.Add(Resources.ReportCreator.Column_Filter);
            // 3rd column - contains sort orders
            dt.Columns.Add(Resources.ReportCreator.Column_SortOrder);
            // it does not need to be displayed
            // 4th column - contains property names as displayed in DB
            dt.Columns.Add("Name");

            // make column 0 read-only
            dt.Columns[0].ReadOnly = true;

            // Rows are built in two passes. First come the stored column infos, in their stored
            // order, so columns the user has ordered, filtered or sorted appear at the top. Then
            // come all remaining properties with no filter and sort None. sortProps records every
            // column name already shown, so no property gets two rows.
            var columnInfos = qryDefItem.ColumnInfos;
            var props = clsDef.Properties;

            var converter = TypeDescriptor.GetConverter(SortOrderType.None);

            var sortProps = new List<string>();

            foreach (ColumnInfo colInfo in columnInfos)
            {
                if (colInfo == null)
                {
                    continue;
                }

                // DrawingType is not a class property. For Drawings it gets a row with a localized
                // label. For other query types a stored DrawingType entry is dropped without a
                // row.
                if (colInfo.ColumnName.Equals(DrawingType))
                {
                    if (m_currentQueryDef.QueryType == QueryType.Drawings)
                    {
                        DataRow row = dt.NewRow();
                        row[0] = Resources.ReportCreator.DrawingType;
                        row[1] = colInfo.Filter;
                        row[2] = converter.ConvertToString(colInfo.SortOrder);
                        row[3] = DrawingType;
                        dt.Rows.Add(row);

                        sortProps.Add(DrawingType);
                    }
                }
                else
                {
                    // A stored column is shown here only if the class still has that property and
                    // the column has a filter or a sort. A stored column with neither is added
                    // again in the second pass as a plain row.
                    PropertyDefinition propDef = clsDef.GetProperty(colInfo.ColumnName);
                    // proceed only if property definition is found and is valid for current class
                    if (propDef != null &&
                        (!string.IsNullOrEmpty(colInfo.Filter) ||
                         !(colInfo.SortOrder == SortOrderType.None)))
                    {
                        DataRow row = dt.NewRow();
                        row[0] = propDef.LocalizedDisplayName;
                        row[1] = colInfo.Filter;
                        row[2] = converter.ConvertToString(colInfo.SortOrder);
                        row[3] = colInfo.ColumnName;
                        dt.Rows.Add(row);

                        sortProps.Add(colInfo.ColumnName);
                    }
                }
            }


            // count is the number of real class properties shown so far; DrawingType is not
            // counted. For example, a class with 10 properties, 3 stored filtered columns and a
            // DrawingType row gives count 3, so the loop below adds the other 7 properties.
            int count = 0;
            if (sortProps.Contains(DrawingType))
            {
                count = sortProps.Count - 1;
            }
            else
            {
                count = sortProps.Count;
            }

            if (count < props.Count)
            {
                foreach (var propDef in props)
                {
                    if (!sortProps.Contains(propDef.Name))
                    {
                        DataRow row = dt.NewRow();
                        row[0] = propDef.LocalizedDisplayName;
                        row[1] = "";
                        row[2] = converter.ConvertToString(SortOrder.None);
                        row[3] = propDef.Name;
                        dt.Rows.Add(row);

                        sortProps.Add(propDef.Name);
                    }
                }
            }

            // Drawings queries always end with a DrawingType row, even when no filter or sort has
            // been stored for it yet.
            if (m_currentQueryDef.QueryType == QueryType.Drawings &&
                !sortProps.Contains(DrawingType))
            {
                DataRow row = dt.NewRow();
                row[0] = Resources.ReportCreator.DrawingType;
                row[1] = "";
                row[2] = converter.ConvertToString(SortOrder.None);
                row[3] = DrawingType;
                dt.Rows.Add(row);

                sortProps.Add(DrawingType);
            }

            return dt;
        }

        /// <summary>
        /// Rebuilds the column info of the item in the grid's Tag. It clears everything, then
        /// replays every grid row from top to bottom through UpdateProperty. This is how row moves
        /// made with the property arrows, and edits in any row, reach the item.
        /// </summary>
        private void CommitSortFilters()
        {
            var qryDefItem = m_propertiesGridView.Tag as QueryDefinitionItem;
            if (qryDefItem != null)
            {
                qryDefItem.RemoveAllColumnInfo();
                for (int i = 0; i < m_propertiesGridView.Rows.Count; i++)
                {
                    UpdateProperty(i);
                }
            }
        }

        /// <summary>
        /// Cycles None, then Ascending, then Descending, then back to None. Any other value
        /// restarts at None.
        /// </summary>
        private static SortOrderType GetNextSortOrder(SortOrderType order)
        {
            switch (order)
            {
                case SortOrderType.None:
                    return SortOrderType.Ascending;

                case SortOrderType.Ascending:
                    return SortOrderType.Descending;

                case SortOrderType.Descending:
                    return SortOrderType.None;

                default:
                    return SortOrderType.None;
            }
        }

        /// <summary>
        /// Loads one level of children for a node. It returns at once if children are already
        /// present, so expanding a node again never duplicates them.
        /// </summary>
        private static void ExploreNode(TreeNode node)
        {
            if (node.Nodes.Count > 0)
            {
                return;
            }

            ClassDefinition clsDef = node.Tag as ClassDefinition;
            if (clsDef != null)
            {
                foreach (ClassDefinition clsDefChild in clsDef.GetDerivedClasses())
                {
                    node.Nodes.Add(CreateClassTreeNode(clsDefChild));
                }
            }
        }

        private static TreeNode CreateClassTreeNode(ClassDefinition clsDef)
        {
            // The node's Tag holds the class definition; UpdateAddClassBtnState and OnAddBtn_Click
            // read it back from the selected node.
            return new TreeNode(clsDef.LocalizedDisplayName) { Tag = clsDef };
        }

        /// <summary>
        /// Builds the list view's filter summary as comma-separated "DisplayName filter" pairs. For
        /// example, filters F1 on property P and F2 on property Q give "P F1, Q F2".
        /// </summary>
        private static string AssembleClassFilters(QueryDefinitionItem qryDefItem)
        {
            string filterString = string.Empty;

            if (qryDefItem == null)
            {
                return filterString;
            }

            // The class is looked up among P&ID class definitions. If no class has that name, or a
            // column's property is missing, nothing is added for it.
            ClassDefinition clsDef = Manager.Instance.GetPidClassDefinition(qryDefItem.ClassName);
            if (clsDef == null)
            {
                return filterString;
            }

            foreach (ColumnInfo columnInfo in qryDefItem.ColumnInfos)
            {
                if (string.IsNullOrEmpty(columnInfo.Filter))
                {
                    continue;
                }

                PropertyDefinition prop = clsDef.GetProperty(columnInfo.ColumnName);
                if (prop == null)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(filterString))
                {
                    filterString += ", ";
                }

                filterString += prop.DisplayName + " " + columnInfo.Filter;
            }

            return filterString;
        }

        /// <summary>
        /// Builds the sort summary in column info order, using the raw column names. For example,
        /// columns [Tag Ascending, Size None, Date Descending] give "Tag A-Z, Date Z-A".
        /// </summary>
        private static string AssembleClassSortOrder(QueryDefinitionItem qryDefItem)
        {
            string sortString = "";

            if (qryDefItem == null)
            {
                return sortString;
            }

            foreach (ColumnInfo columnInfo in qryDefItem.ColumnInfos)
            {
                if (columnInfo.SortOrder == SortOrderType.None)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(sortString))
                {
                    sortString += ", ";
                }

                if (columnInfo.SortOrder == SortOrderType.Ascending)
                {
                    sortString += columnInfo.ColumnName + " A-Z";
                }
                else if (columnInfo.SortOrder == SortOrderType.Descending)
                {
                    sortString += columnInfo.ColumnName + " Z-A";
                }
            }

            return sortString;
        }

        /// <summary>
        /// Creates a list row whose Tag is the query item, followed by the filter and sort summary
        /// sub-items in the column order set up by the designer. The row text is the localized
        /// class name when a P&amp;ID class definition with that name exists, and the raw class
        /// name otherwise.
        /// </summary>
        private static ListViewItem CreateListViewItem(QueryDefinitionItem qryDefItem)
        {
            var item = new ListViewItem();

            ClassDefinition clsDef = Manager.Instance.GetPidClassDefinition(qryDefItem.ClassName);

            item.Tag = qryDefItem;

            string filterString = AssembleClassFilters(qryDefItem);
            string sortString = AssembleClassSortOrder(qryDefItem);

            item.Text = (clsDef != null) ? clsDef.LocalizedDisplayName : qryDefItem.ClassName;
            item.SubItems.Add(filterString);
            item.SubItems.Add(sortString);

            return item;
        }

        #region Event Handlers

        void OnClassDefinitionsTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Loads the children of the nodes about to become visible, so each of them shows an
            // expand glyph when it has children of its own.
            foreach (TreeNode node in e.Node.Nodes)
            {
                ExploreNode(node);
            }
        }

        void OnQueryDefinitionForm_Load(object sender, EventArgs e)
        {
            // The saved form, splitter, list and grid layout is restored before the controls are
            // refilled, all under the same keys FormClosing writes.
            UserSettings.LoadFormSettings(QueryDefinitionFormAlias, this);
            UserSettings.LoadSplitterSettings(QueryDefinitionFormAlias, MainSplitter, m_mainDBufferedSplitContainer);
            UserSettings.LoadSplitterSettings(QueryDefinitionFormAlias, SecondarySplitter, m_secDBufferedSplitContainer);

            UserSettings.LoadListViewSettings(QueryDefinitionFormAlias, IncludedClassesListView, m_includedClassesList);
            UserSettings.LoadDataGridViewSettings(QueryDefinitionFormAlias, PropertiesDataGridView, m_propertiesGridView);

            UpdateCurrentQueryFields();
        }

        void OnIncludedClassesList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The grid is rebound to the newly selected class first, because the property buttons
            // then read the new grid's selection.
            UpdatePropertyGrid();
            UpdatePropertyUpDownButtons();

            UpdateRemoveClassBtnState();
            UpdateClassUpDownButtons();
        }

        void OnAddBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // The add button is enabled only while a tree node is selected, so SelectedNode is
                // expected to be set here.
                ClassDefinition clsDef = m_classDefinitionsTreeView.SelectedNode.Tag as ClassDefinition;
                ListViewItem item = CreateListViewItem(m_currentQueryDef.AddClassDefinition(clsDef.Name));

                // The new row is appended at the end of the list, matching AddClassDefinition
                // adding the class to the query definition.
                m_includedClassesList.Items.Add(item);

                UpdateAddClassBtnState();
                UpdateRemoveClassBtnState();
                UpdateClassUpDownButtons();
                UpdateExecuteQueryBtnState();

                // Moving the tree selection to the next sibling raises AfterSelect, which
                // re-evaluates the add button for that node; this makes it quick to add several
                // classes in a row.
                if (m_classDefinitionsTreeView.SelectedNode.NextNode != null)
                {
                    m_classDefinitionsTreeView.SelectedNode = m_classDefinitionsTreeView.SelectedNode.NextNode;
                }

                // Activate item as a one with selected property
                item.Selected = true;
            }
            catch (ReportCreatorException)
            {
            }
        }

        void OnRemoveBtn_Click(object sender, EventArgs e)
        {
            ListView.SelectedIndexCollection selIndexCol = m_includedClassesList.SelectedIndices;
            if (selIndexCol.Count != 1)
            {
                return;
            }

            int index = selIndexCol[0];

            var qryDefItem = m_includedClassesList.Items[selIndexCol[0]].Tag as QueryDefinitionItem;

            // Classes are removed by name, and the list is then rebuilt from the query definition
            // rather than by deleting the row.
            m_currentQueryDef.RemoveClassDefinition(qryDefItem.ClassName);

            UpdateIncludedClassesList();
            UpdatePropertyGrid();

            UpdateRemoveClassBtnState();
            UpdateClassUpDownButtons();
            UpdateExecuteQueryBtnState();

            // Reselects the row that took the removed one's place, or the new last row. For
            // example, removing row 2 of 3 leaves 2 rows, so index 2 equals the count and row 1 is
            // selected.
            if (index < m_includedClassesList.Items.Count)
            {
                m_includedClassesList.Items[index].Selected = true;
            }
            else if (index == m_includedClassesList.Items.Count && m_includedClassesList.Items.Count > 0)
            {
                m_includedClassesList.Items[index - 1].Selected = true;
            }
        }

        /// <summary>
        /// The up button is enabled only for rows after the first, so selIndexCol[0] - 1 is a valid
        /// row here.
        /// </summary>
        void OnUpBtn_Click(object sender, EventArgs e)
        {
            ListView.SelectedIndexCollection selIndexCol = m_includedClassesList.SelectedIndices;
            if (selIndexCol.Count != 1)
            {
                return;
            }

            int index = selIndexCol[0];

            var qryDefItem = m_includedClassesList.Items[selIndexCol[0]].Tag as QueryDefinitionItem;
            var prevItem = m_includedClassesList.Items[selIndexCol[0] - 1].Tag as QueryDefinitionItem;

            // The two classes are swapped in the query definition by name, and the list is rebuilt
            // from that new order.
            m_currentQueryDef.SwitchClassDefOrder(prevItem.ClassName, qryDefItem.ClassName);

            UpdateIncludedClassesList();

            // The rebuild first keeps the old index selected; this then moves the selection to the
            // moved class. For example, moving row 2 up puts the class at row 1 and selects row 1.
            m_includedClassesList.Items[index - 1].Selected = true;
        }

        /// <summary>
        /// Mirror of OnUpBtn_Click: the down button is enabled only for rows before the last, and
        /// the moved class ends up selected at index + 1.
        /// </summary>
        void OnDownBtn_Click(object sender, EventArgs e)
        {
            ListView.SelectedIndexCollection selIndexCol = m_includedClassesList.SelectedIndices;
            if (selIndexCol.Count != 1)
            {
                return;
            }

            int index = selIndexCol[0];

            var qryDefItem = m_includedClassesList.Items[selIndexCol[0]].Tag as QueryDefinitionItem;
            var nextItem = m_includedClassesList.Items[selIndexCol[0] + 1].Tag as QueryDefinitionItem;

            m_currentQueryDef.SwitchClassDefOrder(qryDefItem.ClassName, nextItem.ClassName);

            UpdateIncludedClassesList();

            m_includedClassesList.Items[index + 1].Selected = true;
        }

        void OnClassDefinitionsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateAddClassBtnState();
        }

        /// <summary>
        /// Validate throws ValidationException when the definition has problems. The details are
        /// shown in ValidationInfoForm and the dialog stays open. On success the dialog closes with
        /// OK.
        /// </summary>
        void OnOkBtn_Click(object sender, EventArgs e)
        {
            try
            {
                m_currentQueryDef.Validate();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (ValidationException exc)
            {
                var info = new ValidationInfoForm(exc);
                info.ShowDialog();
            }
        }

        void OnUpBtn_EnabledChanged(object sender, EventArgs e)
        {
            // Keeps the arrow image in step with Enabled: index 0 for the normal arrow, index 1
            // for the greyed one.
            m_upBtn.ImageIndex = m_upBtn.Enabled ? 0 : 1;
        }

        void OnDownBtn_EnabledChanged(object sender, EventArgs e)
        {
            m_downBtn.ImageIndex = m_downBtn.Enabled ? 0 : 1;
        }

        /// <summary>
        /// Only closes the dialog; changes already written into m_currentQueryDef are not undone
        /// here.
        /// </summary>
        void OnCancelBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        void OnPIDClassesRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            HandleQueryTypeChanged();
        }

        /// <summary>
        /// Flips the flag, then resizes and relabels through UpdateFiltersExample.
        /// </summary>
        void OnShowHideBtn_Click(object sender, EventArgs e)
        {
            m_filtersExampleVisible = !m_filtersExampleVisible;
            UpdateFiltersExample();
        }

        /// <summary>
        /// The grid's EditMode is EditProgrammatically, so the filter column (1) is made editable
        /// only through this double-click. A double-click on the sort column (2) cycles that row's
        /// sort order instead of editing text.
        /// </summary>
        void OnPropertiesGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 1)
            {
                m_propertiesGridView.BeginEdit(false);
            }
            else if (e.ColumnIndex == 2 && e.RowIndex >= 0)
            {
                var dt = (DataTable)m_propertiesGridView.DataSource;
                SortOrderType currentSortOrder = SortOrderType.None;
                TypeConverter converter = TypeDescriptor.GetConverter(SortOrderType.None);
                // A DBNull cell counts as None. Otherwise the stored enum name is parsed, for
                // example "Ascending" becomes Descending after the cycle, and "Descending" is
                // written back into the table.
                if (dt.Rows[e.RowIndex][e.ColumnIndex] != DBNull.Value)
                {
                    var sortOrderStr = dt.Rows[e.RowIndex][e.ColumnIndex] as string;
                    currentSortOrder = (SortOrderType)converter.ConvertFromString(sortOrderStr);
                }

                SortOrderType nextSortOrder = GetNextSortOrder(currentSortOrder);
                ((DataTable)m_propertiesGridView.DataSource).Rows[e.RowIndex][e.ColumnIndex] = converter.ConvertToString(nextSortOrder);

                // The new sort value is committed with all the other rows, and the list row's sort
                // summary is then refreshed.
                CommitSortFilters();
                UpdateIncludedSelectedClass();
            }
        }

        /// <summary>
        /// Checks only filter column (1) text typed while the cell is in edit mode. Setting
        /// e.Cancel keeps the user in the cell until the text is corrected or cleared. Empty text
        /// is not checked, so clearing a filter is always accepted.
        /// </summary>
        void OnPropertiesGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (!m_propertiesGridView.IsCurrentCellInEditMode)
            {
                return;
            }

            if (e.ColumnIndex != 1)
            {
                return;
            }

            var columnName = m_propertiesGridView.Rows[e.RowIndex].Cells[3].Value as string;
            if (string.IsNullOrEmpty(columnName))
            {
                return;
            }

            var qryDefItem = (QueryDefinitionItem)m_propertiesGridView.Tag;

            if (m_propertiesGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value != null)
            {
                var txt = e.FormattedValue.ToString();
                if (!string.IsNullOrEmpty(txt))
                {
                    // Builds the filter expression for this column from the typed text. Both
                    // branches below test that expression, not the raw text.
                    string filter = ColumnInfo.BuildColumnFilterString(columnName, txt, false);

                    // DrawingType is not a database property, so its filter is tried as a
                    // DataTable.Select expression against a small in-memory table of drawing type
                    // names. It is accepted only if it matches at least one row and does not
                    // throw.
                    if (columnName.Equals(DrawingType))
                    {
                        var dt = new DataTable();
                        dt.Columns.Add(Resources.ReportCreator.DrawingType);
                        dt.Rows.Add(new object[] { "PID" });
                        dt.Rows.Add(new object[] { "Plant3D" });
                        dt.Rows.Add(new object[] { "Iso" });
                        dt.Rows.Add(new object[] { "Ortho" });

                        bool isValid = true;

                        try
                        {
                            if (dt.Select(filter) == null ||
                                dt.Select(filter).Length == 0)
                            {
                                isValid = false;
                            }
                        }
                        catch
                        {
                            isValid = false;
                        }

                        if (!isValid)
                        {
                            MessageHelper.ShowError(Resources.ReportCreator.Msg_InvalidFilter);
                            e.Cancel = true;
                            return;
                        }
                    }
                    else
                    {
                        // Every other property is checked by Manager for the item's class. The
                        // last argument is true for Plant 3D queries.
                        if (!Manager.Instance.IsValidFilter(qryDefItem.ClassName, filter, m_currentQueryDef.QueryType == QueryType.Plant3DClasses))
                        {
                            MessageHelper.ShowError(Resources.ReportCreator.Msg_InvalidFilter);
                            e.Cancel = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fires after a cell's value has been committed. The whole grid is written back to the
        /// item, and the list row's summaries are refreshed.
        /// </summary>
        void OnPropertiesGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            CommitSortFilters();
            UpdateIncludedSelectedClass();
        }

        /// <summary>
        /// Moves the selected property row up one place in the bound DataTable. The values are
        /// copied into a fresh row before RemoveAt, because the removed row is detached from the
        /// table. For example, row 3 becomes row 2, and the selection and current cell follow it.
        /// </summary>
        void OnPropertyUpBtn_Click(object sender, EventArgs e)
        {
            DataGridViewSelectedRowCollection selectedRows = m_propertiesGridView.SelectedRows;
            if (selectedRows.Count < 1)
            {
                return;
            }

            int selectedRowIndex = selectedRows[0].Index;

            if (selectedRowIndex > 0)
            {
                var dt = (DataTable)m_propertiesGridView.DataSource;
                var upRow = dt.Rows[selectedRowIndex];
                var row = dt.NewRow();

                row[0] = upRow[0];
                row[1] = upRow[1];
                row[2] = upRow[2];
                row[3] = upRow[3];

                dt.Rows.RemoveAt(selectedRowIndex);
                dt.Rows.InsertAt(row, selectedRowIndex - 1);

                m_propertiesGridView.Rows[selectedRowIndex - 1].Selected = true;
                m_propertiesGridView.CurrentCell = m_propertiesGridView.Rows[selectedRowIndex - 1].Cells[0];
                // Committing after the move stores the new column order in the item, since
                // CommitSortFilters replays the rows in grid order.
                CommitSortFilters();
                UpdateIncludedSelectedClass();
            }
        }

        /// <summary>
        /// Mirror of OnPropertyUpBtn_Click: the selected row moves one place down, then the order
        /// is committed and the summary refreshed.
        /// </summary>
        void OnPropertyDownBtn_Click(object sender, EventArgs e)
        {
            DataGridViewSelectedRowCollection selectedRows = m_propertiesGridView.SelectedRows;
            if (selectedRows.Count < 1)
            {
                return;
            }

            int selectedRowIndex = selectedRows[0].Index;

            if (selectedRowIndex < m_propertiesGridView.Rows.Count - 1)
            {
                var dt = (DataTable)m_propertiesGridView.DataSource;
                var upRow = dt.Rows[selectedRowIndex];
                var row = dt.NewRow();

                row[0] = upRow[0];
                row[1] = upRow[1];
                row[2] = upRow[2];
                row[3] = upRow[3];

                dt.Rows.RemoveAt(selectedRowIndex);
                dt.Rows.InsertAt(row, selectedRowIndex + 1);

                m_propertiesGridView.Rows[selectedRowIndex + 1].Selected = true;
                m_propertiesGridView.CurrentCell = m_propertiesGridView.Rows[selectedRowIndex + 1].Cells[0];
                CommitSortFilters();
                UpdateIncludedSelectedClass();
            }
        }

        void OnPropertiesGridView_SelectionChanged(object sender, EventArgs e)
        {
            UpdatePropertyUpDownButtons();
        }

        /// <summary>
        /// Runs the definition as it stands now, including changes not yet confirmed with OK, and
        /// shows the rows in a modal QueryDataForm. Nothing is shown if Manager returns null.
        /// </summary>
        void OnExecuteQueryBtn_Click(object sender, EventArgs e)
        {
            var dt = Manager.Instance.GetQueryData(m_currentQueryDef);
            if (dt == null)
            {
                return;
            }

            var dataForm = new QueryDataForm();
            dataForm.SetDataSource(dt);
            dataForm.ShowDialog();
        }

        /// <summary>
        /// Runs whenever the form closes, whether by OK or Cancel, and saves the layout under the
        /// same keys OnQueryDefinitionForm_Load reads.
        /// </summary>
        void OnQueryDefinitionForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            UserSettings.SaveFormSettings(QueryDefinitionFormAlias, this);
            UserSettings.SaveSplitterSettings(QueryDefinitionFormAlias, MainSplitter, m_mainDBufferedSplitContainer);
            UserSettings.SaveSplitterSettings(QueryDefinitionFormAlias, SecondarySplitter, m_secDBufferedSplitContainer);
            UserSettings.SaveListViewSettings(QueryDefinitionFormAlias, IncludedClassesListView, m_includedClassesList);
            UserSettings.SaveDataGridViewSettings(QueryDefinitionFormAlias, PropertiesDataGridView, m_propertiesGridView);
        }

        /// <summary>
        /// All three query type radios take this same path, so the type change logic lives only in
        /// HandleQueryTypeChanged.
        /// </summary>
        private void OnPlant3DRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            this.HandleQueryTypeChanged();
        }

        private void OnDrawingsRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            this.HandleQueryTypeChanged();
        }

        #endregion
    }
}
