/*
 * Lets the user pick a connection part class from a tree and mark which of its properties must
 * match, then builds a filter string from those choices. The constructor fills the tree and
 * selects a node, which raises the tree's select events; selecting a node fills the grid with the
 * class's spec properties and restores earlier choices. Choices are kept per class in a nested
 * dictionary: they are saved before each selection change and reloaded after it. The first
 * selection of a leaf class parses the incoming filter into the grid. Clicking OK turns the
 * checked rows into a new filter, which the Filter property returns.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;

using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.DataObjects.Expression;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
using Autodesk.ProcessPower.PnPUtilMgd;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class SetConnectionComponentDlg : System.Windows.Forms.Form
    {
        #region Declarations

        /// <summary>
        /// These are the Name values that the designer gives the three grid columns, so they can
        /// index Columns and cells by name.
        /// </summary>
        const string Required = "cRequired";
        const string Property = "cProperty";
        const string MatchesTo = "cMatchesTo";

        /// <summary>
        /// Text passed into the end-1 and end-2 match formats, both when building a row's display
        /// text and when opening the match dialog.
        /// </summary>
        string m_checkedEnd1s;
        string m_checkedEnd2s;

        /// <summary>
        /// A single browse button that floats over the selected MatchesTo cell. It is added to the
        /// grid's own controls, so cell display rectangles can place it directly.
        /// </summary>
        Button m_btnBrowse;
        string m_filter;
        /// <summary>
        /// Set when the match dialog is cancelled, so that the following CellEndEdit unchecks the
        /// box the click had just set.
        /// </summary>
        bool m_revertChecked;

        ClassPropDictionary m_dict;
        /// <summary>
        /// Stays true until a leaf class is first selected. While it is true the incoming filter
        /// has not yet been parsed into the grid.
        /// </summary>
        bool m_initOnly;

        /// <summary>
        /// When true, the tree is rooted at the initial class instead of the pipe run component
        /// class.
        /// </summary>
        bool m_bIsFastener;

        string m_sInitialClassName;
		#endregion

		#region Constructors

        /// <summary>
        /// Same as the full constructor, with the fastener flag set to false.
        /// </summary>
        public SetConnectionComponentDlg(string sJoint, string sInitialClass,
                                         string filter,
                                         string checkedEnd1s, string checkedEnd2s)
            : this(sJoint, sInitialClass, filter, checkedEnd1s, checkedEnd2s, false)
        {   
        }

        public SetConnectionComponentDlg(string sJoint, string sInitialClass,
                                         string filter,
                                         string checkedEnd1s, string checkedEnd2s, bool bIsFastener)
        {
            // Builds the designer controls first, because the browse button is hosted inside the
            // grid that this call creates.
            InitializeComponent();

            m_btnBrowse = new Button();
            m_btnBrowse.Visible = false;
            m_btnBrowse.Text = "...";
            m_btnBrowse.Click += new EventHandler(btnBrowse_Click);
            dgviewProps.Controls.Add(m_btnBrowse);
            
            // All fields must be set before the tree is filled and a node selected. Selecting a
            // node raises AfterSelect, which reads m_filter, m_initOnly and the end strings.
            m_filter = filter;
            
            m_checkedEnd1s = checkedEnd1s;
            m_checkedEnd2s = checkedEnd2s;
            m_revertChecked = false;

            m_dict = new ClassPropDictionary();
            m_initOnly = true;

            m_bIsFastener = bIsFastener;
            m_sInitialClassName = sInitialClass;

            // A null or empty joint name is shown as the localized unnamed text.
            this.lblComplexJointName.Text = string.IsNullOrEmpty(sJoint) ? LocalResources.IDS_JOINT_UNNAMED : sJoint;

            TreeNode dummy = null;
            PopulateTreeViewForClass(ref treeviewObjDef, ref dummy);

            // Find searches by node key (Name) through all levels. If no node matches, the first
            // root is selected instead. If that root has children, AfterSelect disables OK and
            // leaves the filter unparsed until a leaf is picked.
            TreeNode[] nodes = string.IsNullOrEmpty(sInitialClass) ? null : treeviewObjDef.Nodes.Find(sInitialClass, true);
            if (nodes != null && nodes.Length > 0)
                treeviewObjDef.SelectedNode = nodes[0];
            else if (treeviewObjDef.Nodes != null && treeviewObjDef.Nodes.Count > 0)
                treeviewObjDef.SelectedNode = treeviewObjDef.Nodes[0];
        }
		#endregion

		#region Methods

        /// <summary>
        /// BeginUpdate and EndUpdate hold back repaints while the shared helper adds nodes under
        /// the chosen root class.
        /// </summary>
        private void PopulateTreeViewForClass(ref TreeView treeviewObjDef, ref TreeNode dummy)
        {
            treeviewObjDef.BeginUpdate();

            string sClassName = m_bIsFastener ? m_sInitialClassName : "PipeRunComponent";
            BaseUserControl.PopulateTreeViewForClass(ref treeviewObjDef, ref dummy, false, sClassName);
            treeviewObjDef.EndUpdate();
        }

        /// <summary>
        /// An empty filter leaves the grid as it is. The parsed node is handed to
        /// DecomposeFilterQueryString, and any parse exception is swallowed, so a bad filter simply
        /// leaves no rows checked.
        /// </summary>
        private void ParseFilterQueryString(string filter)
        {
            if (String.IsNullOrEmpty(filter))
                return;

            try
            {
                PnPQryParser parser = new PnPQryParser();

                PnPQryNode node = parser.ParseCondition(filter);
                DecomposeFilterQueryString(node);
            }
            catch (Exception)
            {
                //parse error here...
            }
        }
        
        /// <summary>
        /// Finds the first row whose Tag (internal property name) equals sProperty exactly, fills
        /// in its MatchesTo display text and checks it. Rows with no matching tag are left
        /// unchanged.
        /// </summary>
        private void SetDataGridPropertyMatches(string sProperty, string sMatchesTo)
        {
            DataGridViewCheckBoxColumn chkCol = dgviewProps.Columns[Required] as DataGridViewCheckBoxColumn;
            foreach (DataGridViewRow row in dgviewProps.Rows)
            {
                if (row.Tag != null && string.Compare(row.Tag.ToString(), sProperty, StringComparison.Ordinal) == 0)
                {                    
                    // The display name from the Property column goes into the formatted text. The
                    // internal name does not.
                    String sPropName = row.Cells[Property].Value.ToString();

                    //already selected for property comparison?
                    if (string.Compare(sMatchesTo, LocalResources.IDS_PROPERTY_MATCH_END1_PREFIX, StringComparison.Ordinal) == 0)
                    {
                        // If the row already shows an end-2 match, an end-1 match turns it into a
                        // both-ends match rather than replacing it. The end-2 branch below handles
                        // the reverse case.
                        if (row.Cells[MatchesTo].Value != null && row.Cells[MatchesTo].Value.ToString() != ""
                            && row.Cells[MatchesTo].Value.ToString().StartsWith(LocalResources.IDS_PROPERTY_MATCH_END2_PREFIX, StringComparison.Ordinal))
                        {
                            row.Cells[MatchesTo].Value = string.Format(LocalResources.IDS_PROPERTY_MATCH_BOTH, sPropName);
                        }
                        else
                            row.Cells[MatchesTo].Value = string.Format(LocalResources.IDS_PROPERTY_MATCH_END, 1, m_checkedEnd1s, sPropName);
                    }
                    else if (string.Compare(sMatchesTo, LocalResources.IDS_PROPERTY_MATCH_END2_PREFIX, StringComparison.Ordinal) == 0)
                    {
                        if (row.Cells[MatchesTo].Value != null && row.Cells[MatchesTo].Value.ToString() != ""
                            && row.Cells[MatchesTo].Value.ToString().StartsWith(LocalResources.IDS_PROPERTY_MATCH_END1_PREFIX, StringComparison.Ordinal))
                        {
                            row.Cells[MatchesTo].Value = string.Format(LocalResources.IDS_PROPERTY_MATCH_BOTH, sPropName);
                        }
                        else
                            row.Cells[MatchesTo].Value = string.Format(LocalResources.IDS_PROPERTY_MATCH_END, 2, m_checkedEnd2s, sPropName);
                    }
                    else
                    {
                        // Any other value is a literal. A value that does not parse as a double
                        // has its single quotes trimmed, so 'CS' becomes CS, while 2.5 is kept as
                        // it is.
                        double parsedNumber;
                        bool bParseError = false;
                        try
                        {
                            parsedNumber = double.Parse(sMatchesTo);
                        }
                        catch
                        {
                            bParseError = true;
                        }
                        if (bParseError)
                            sMatchesTo = sMatchesTo.Trim(new char[] { '\'' });
                        row.Cells[MatchesTo].Value = sMatchesTo;
                    }
                    
                    //set required = true
                    row.Cells[Required].Value = chkCol.TrueValue;

                    break;
                }
            }
        }

        /// <summary>
        /// Joins one clause per checked row with " AND ". For a property P, as returned by
        /// ToSQLIdentifier, the clauses are: both ends gives P=E1.P AND P=E2.P; end 1 gives P=E1.P;
        /// end 2 gives P=E2.P; a literal gives P=&lt;SQL literal&gt;. A property listed among the
        /// spec's port properties gets a C1. or C2. prefix, so both ends gives C1.P=E1.P AND
        /// C2.P=E2.P. No checked rows yields an empty string.
        /// </summary>
        private string ComposeFilterQueryString()
        {
            StringBuilder sb = new StringBuilder();
            DataGridViewCheckBoxColumn chkCol = dgviewProps.Columns[Required] as DataGridViewCheckBoxColumn;
            StringCollection portPropertyNames =
                 PnP3dUtils.GetSpecPropertiesForPort(PnP3dUtils.GetCurrentSpec(), ConnectionPartClass);

            for (int i = 0; i < dgviewProps.Rows.Count; i++)
            {
                // Compares with ==, so a row counts as checked only when its value is the same
                // object as TrueValue, as set by the handlers. The false set by getClassProperties
                // never matches.
                if (dgviewProps.Rows[i].Cells[Required].Value == chkCol.TrueValue)
                {
                    string sPropertyName = dgviewProps.Rows[i].Tag.ToString();
                    string sMatches = dgviewProps.Rows[i].Cells[MatchesTo].Value.ToString();
                    string sPropUnquoted = PnPDatabase.ToSQLIdentifier(sPropertyName);

                    if (sMatches.StartsWith(LocalResources.IDS_PROPERTY_MATCH_BOTH_PREFIX, StringComparison.Ordinal))
                    {
                        if (sb.Length > 0)
                            sb.Append(" AND ");

                        if (portPropertyNames != null && portPropertyNames.Contains(sPropertyName))
                        {
                            sb.Append("C1."); sb.Append(sPropUnquoted);
                            sb.Append("=E1."); sb.Append(sPropUnquoted);
                            sb.Append(" AND ");
                            sb.Append("C2."); sb.Append(sPropUnquoted);
                            sb.Append("=E2."); sb.Append(sPropUnquoted);
                        }
                        else
                        {
                            sb.Append(sPropUnquoted);
                            sb.Append("=E1."); sb.Append(sPropUnquoted);
                            sb.Append(" AND ");
                            sb.Append(sPropUnquoted);
                            sb.Append("=E2."); sb.Append(sPropUnquoted);
                        }
                    }
                    else if (sMatches.StartsWith(LocalResources.IDS_PROPERTY_MATCH_END1_PREFIX, StringComparison.Ordinal))
                    {
                        if (sb.Length > 0)
                            sb.Append(" AND ");

                        if (portPropertyNames != null && portPropertyNames.Contains(sPropertyName))
                        {
                            sb.Append("C1.");
                        }

                        sb.Append(sPropUnquoted);
                        sb.Append("=E1.");
                        sb.Append(sPropUnquoted);
                    }
                    else if (sMatches.StartsWith(LocalResources.IDS_PROPERTY_MATCH_END2_PREFIX, StringComparison.Ordinal))
                    {
                        if (sb.Length > 0)
                            sb.Append(" AND ");

                        if (portPropertyNames != null && portPropertyNames.Contains(sPropertyName))
                        {
                            sb.Append("C2.");
                        }

                        sb.Append(sPropUnquoted);
                        sb.Append("=E2.");
                        sb.Append(sPropUnquoted);
                    }
                    else
                    {
                        // When the literal cannot be turned into a typed value,
                        // ToPropertyObjectType returns null. The row is then skipped entirely,
                        // including its " AND ".
                        object obj = ToPropertyObjectType(sPropertyName, sMatches);
                        if (obj != null)
                        {
                            if (sb.Length > 0)
                                sb.Append(" AND ");

                            sb.Append(sPropUnquoted);
                            sb.Append("="); sb.Append(PnPDatabase.ToSQLLiteral(obj));
                        }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Converts a literal into the CLR type of the column with that name in the selected
        /// class's table. It returns null when no node is selected, the column is absent, the type
        /// is not one of the listed codes, or parsing or lookup throws.
        /// </summary>
        private object ToPropertyObjectType(string prop, string value)
        {
            if (treeviewObjDef.SelectedNode == null)
                return null;

            string sClassName = treeviewObjDef.SelectedNode.Name;
            
            try
            {
                PnPDatabase db = PlantInstance.PlantApplication.ProjectPart("Piping").DataLinksManager.GetPnPDatabase();
                // IsLugSet is parsed as Int16 before the table lookup, because it is added to the
                // grid separately from the table's columns.
                if (string.Compare(prop, "IsLugSet", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return Int16.Parse(value);
                }

                PnPTable table = db.Tables[sClassName];
                if (!table.AllColumns.Contains(prop))
                    return null;

                switch (Type.GetTypeCode(table.AllColumns[prop].ColumnType))
                {
                    case TypeCode.Boolean: return Boolean.Parse(value);
                    case TypeCode.Int16: return Int16.Parse(value);
                    case TypeCode.UInt16: return UInt16.Parse(value);
                    case TypeCode.Int32: return Int32.Parse(value);
                    case TypeCode.UInt32: return UInt32.Parse(value);
                    case TypeCode.Single: return Single.Parse(value);
                    case TypeCode.Double: return double.Parse(value);
                    case TypeCode.String: return value;
                    default:
                        break;
                }
            }
            catch 
            {
            }
            return null;
        }

        /// <summary>
        /// Fills the two collections in step, so index i of propNames and index i of displayNames
        /// describe the same property. Both are cleared first, so any early return or exception
        /// leaves them empty or partly filled.
        /// </summary>
        private void Get3dPropertiesForClass(string className,
                                StringCollection propNames, StringCollection displayNames)
        {
            propNames.Clear();
            displayNames.Clear();

            Project project = PlantInstance.PlantApplication.ProjectPart("Piping");
            if (project == null)
                return;
            
            DataLinksManager pDLM = project.DataLinksManager;
            if (pDLM == null)
                return;

            PnPDatabase db = pDLM.GetPnPDatabase();
            if (db == null)
                return;
            try
            {
                PnPTable table = db.Tables[className];
                int columnCount = table.AllColumns.Count;
                int attributeCount = table.GetTableAttributeNames().Count;
                if (columnCount + attributeCount < 1)
                {
                    return;
                }

                PnPColumn pCol = null;
                String sPropName = String.Empty;
                String sPropDisplayName = String.Empty;
                String sType = String.Empty;

                string spec = PnP3dUtils.GetCurrentSpec();
                StringCollection partPropertyNames = PnP3dUtils.GetSpecPropertiesForPart(spec, className);
                StringCollection portPropertyNames = PnP3dUtils.GetSpecPropertiesForPort(spec, className);

                // Without both spec lists no property can qualify, so the result stays empty.
                if ((partPropertyNames == null) || (portPropertyNames == null))
                {
                    return;
                }

                for (int i = 0; i < columnCount; i++)
                {
                    pCol = table.AllColumns[i];
                    if (pCol == null)
                        continue;

                    sPropName = pCol.Name;
                    if (String.IsNullOrEmpty(sPropName))
                        continue;
                    
                    // A column is kept only if it is not a system column, is not
                    // AcquisitionProperties, is not typed PnPFlagType, and is named in the spec's
                    // part or port properties.
                    if (!pCol.IsSystem)
                    {
                        if (string.Compare(sPropName, "AcquisitionProperties", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            continue;
                        }

                        sType = table.GetColumnAttribute(sPropName, "type");
                        if (String.IsNullOrEmpty(sType) ||
                            (String.Compare(sType, "PnPFlagType", StringComparison.OrdinalIgnoreCase) != 0))
                        {
                            if (partPropertyNames.Contains(sPropName) || portPropertyNames.Contains(sPropName))
                            {
                                propNames.Add(sPropName);
                                sPropDisplayName = String.Empty;

                                // Display name order: the localized class-property string first,
                                // then the column's display-name attribute, then the raw name.
                                if (project == null || !project.OwnerPlantProject.GetStringTableReader().FindLocalizedString(
                                    AppStringTableReader.StringTableType.StrTableClassProperty, table.Name, sPropName, ref sPropDisplayName))
                                    sPropDisplayName = table.GetColumnAttribute(sPropName, PnPDatabase.DisplayNameAttribute);

                                if (String.IsNullOrEmpty(sPropDisplayName))
                                    sPropDisplayName = sPropName;
                                displayNames.Add(sPropDisplayName);
                            }
                        }
                    }
                }

                // For BoltSet, IsLugSet is appended after the column loop when the part spec lists
                // it. Its display name comes only from the string table lookup.
                if ((string.Compare(className, "BoltSet", StringComparison.OrdinalIgnoreCase) == 0) && partPropertyNames.Contains("IsLugSet"))
                {
                    propNames.Add("IsLugSet");
                    sPropDisplayName = string.Empty;
                    if (project != null)
                        project.OwnerPlantProject.GetStringTableReader().FindLocalizedString(
                            AppStringTableReader.StringTableType.StrTableClassProperty, "BoltSet", "IsLugSet", ref sPropDisplayName);
                    displayNames.Add(sPropDisplayName);
                }
            }
            catch 
            {
            }
        }

		/// <summary>
		/// Adds one row per property. Row i is written by index, so the grid must be empty first,
		/// as AfterSelect ensures. Tag holds the internal name and the Property cell holds the
		/// display name. The rows are then sorted by display name, so later code finds rows by Tag
		/// rather than by position.
		/// </summary>
		private void getClassProperties(TreeNode node)
		{
			if (node == null)
				return;

            StringCollection propNames = new StringCollection();
            StringCollection displayNames = new StringCollection();

            Get3dPropertiesForClass(node.Name, propNames, displayNames);

			for (Int32 i = 0; i < displayNames.Count; ++i)
			{
				dgviewProps.Rows.Add();
				dgviewProps[Required, i].Value = false;
				dgviewProps[Property, i].Value = displayNames[i];
				dgviewProps[MatchesTo, i].Value = "";
                dgviewProps.Rows[i].Tag = propNames[i];
			}

			dgviewProps.Sort(dgviewProps.Columns[Property], System.ComponentModel.ListSortDirection.Ascending);
		}

		#pragma warning disable 6007
		/// <summary>
		/// Turns a match string from the match dialog into the MatchesTo display text. Both-ends,
		/// end-1 and end-2 prefixes become formatted texts using the property display name. Any
		/// other non-empty string is shown as it is, and an empty string clears the cell.
		/// </summary>
		private void ParseMatchString(String sProperty, Int32 rowIndex, String sMatch)
		{
			String sDisplayMatch = String.Empty;
            if (sMatch.StartsWith(LocalResources.IDS_PROPERTY_MATCH_BOTH_PREFIX, StringComparison.Ordinal))
            {
                sDisplayMatch = string.Format(LocalResources.IDS_PROPERTY_MATCH_BOTH, sProperty);
            }
			else if (sMatch.StartsWith(LocalResources.IDS_PROPERTY_MATCH_END1_PREFIX, StringComparison.Ordinal))
			{
                sDisplayMatch = string.Format(LocalResources.IDS_PROPERTY_MATCH_END, 1, m_checkedEnd1s, sProperty);
			}
			else if (sMatch.StartsWith(LocalResources.IDS_PROPERTY_MATCH_END2_PREFIX, StringComparison.Ordinal))
			{
                sDisplayMatch = string.Format(LocalResources.IDS_PROPERTY_MATCH_END, 2, m_checkedEnd2s, sProperty);
			}
			else if (!String.IsNullOrEmpty(sMatch))
			{
				sDisplayMatch = sMatch;
			}

			dgviewProps[MatchesTo, rowIndex].Value = sDisplayMatch;
		}
		#pragma warning restore 6007

		/// <summary>
		/// Places the browse button at the cell's right edge, as wide as the cell is high plus 2.
		/// For a 100x20 cell the button is 22 wide, at X offset 78. A rectangle with no size, or
		/// with X or Y at or below zero, hides the button instead.
		/// </summary>
		private void ShowBrowseButton(DataGridViewCell cell)
		{
			if (cell == null)
				return;

			Rectangle r = dgviewProps.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
			if (r.Height <= 0 || r.Width <= 0 || r.X <= 0 || r.Y <= 0)
			{
				m_btnBrowse.Visible = false;
				return;
			}
			Point p = r.Location;

			int oneButtonWidth = cell.Size.Height + 2;
			p.Offset(cell.Size.Width - oneButtonWidth, 0);
			m_btnBrowse.Location = p;
			m_btnBrowse.Width = oneButtonWidth;
			m_btnBrowse.Height = cell.Size.Height;
			m_btnBrowse.Visible = true;
		}

		/// <summary>
		/// Only the first selected cell is used. The grid has MultiSelect off and cell selection,
		/// so it is normally the current cell.
		/// </summary>
		private DataGridViewCell GetSelectedCell()
		{
			DataGridViewSelectedCellCollection selCells = dgviewProps.SelectedCells;
			if (selCells == null || selCells.Count == 0)
				return null;

			return selCells[0];
		}

		/// <summary>
		/// Only checked rows are written. The class's earlier entries are cleared first, so an
		/// unchecked row is not restored.
		/// </summary>
		private void SavePropertyMatches(String className)
		{
			DataGridViewCheckBoxColumn chkCol = dgviewProps.Columns[Required] as DataGridViewCheckBoxColumn;
			m_dict.ClearClass(className);
			for (int i = 0; i < dgviewProps.Rows.Count; i++)
			{
				if (dgviewProps.Rows[i].Cells[Required].Value == chkCol.TrueValue)
				{
					m_dict.AddItem(className, dgviewProps.Rows[i].Tag.ToString(), dgviewProps.Rows[i].Cells[Property].Value.ToString(),
						dgviewProps.Rows[i].Cells[MatchesTo].Value.ToString());
				}
			}
		}

		/// <summary>
		/// Returns false only when the class has never been saved. A class saved with nothing
		/// checked still returns true, so the NominalDiameter default in AfterSelect is not applied
		/// again.
		/// </summary>
		private Boolean LoadPropertyMatches(String className)
		{
			if (!m_dict.DoesClassDictExist(className))
				return false;

			DataGridViewCheckBoxColumn chkCol = dgviewProps.Columns[Required] as DataGridViewCheckBoxColumn;
			for (int i = 0; i < dgviewProps.Rows.Count; i++)
			{
				String matchesTo = String.Empty;
                string name = dgviewProps.Rows[i].Tag.ToString();
				if (m_dict.GetMatchesTo(className, name, ref matchesTo))
				{
					dgviewProps.Rows[i].Cells[Required].Value = chkCol.TrueValue;
					dgviewProps.Rows[i].Cells[MatchesTo].Value = matchesTo;
				}
			}

			return true;
		}

		#endregion

		#region Event Handlers

        /// <summary>
        /// Runs after BeforeSelect has saved the previous class, and rebuilds the grid for the new
        /// node. Nodes with children are treated as categories: they leave the grid empty and
        /// disable OK.
        /// </summary>
        private void treeviewObjDef_AfterSelect(object sender,
                                                TreeViewEventArgs e)
		{
			dgviewProps.Rows.Clear();

            if ((e.Node == null) || (e.Node.Nodes.Count > 0))
            {
                this.btnOK.Enabled = false;
                return;
            }

            // The grid Tag records which class the rows belong to, so that BeforeSelect can save
            // them under that name.
            dgviewProps.Tag = e.Node.Name;

            getClassProperties(e.Node);

            // A class not visited before gets NominalDiameter checked as a both-ends match. This
            // does not happen on the first selection, where the incoming filter is parsed instead.
            if (!LoadPropertyMatches(e.Node.Name))
            {
                if (!m_initOnly)
                {
                    for (int i = 0; i < dgviewProps.Rows.Count; i++)
                    {
                        DataGridViewRow row = dgviewProps.Rows[i];
                        if (row.Tag != null && string.Compare(row.Tag.ToString(), "NominalDiameter", StringComparison.Ordinal) == 0)
                        {
                            DataGridViewCheckBoxColumn checkCol = dgviewProps.Columns[Required] as DataGridViewCheckBoxColumn;
                            dgviewProps[Required, i].Value = checkCol.TrueValue;
                            dgviewProps[MatchesTo, i].Value = string.Format(LocalResources.IDS_PROPERTY_MATCH_BOTH, dgviewProps[Property, i].Value);
                            break;
                        }
                    }
                }
            }
            
			if (m_initOnly)
			{
				ParseFilterQueryString(m_filter);
				m_initOnly = false;
			}

            // Moves focus back to the tree, since the grid was just rebuilt under it.
            treeviewObjDef.Select();
            this.btnOK.Enabled = true;
		}

        private void treeviewObjDef_BeforeSelect(object sender,
                                                 TreeViewCancelEventArgs e)
		{
			// Tag is null until a leaf has been shown, so there is nothing to save before then.
			if (dgviewProps.Tag == null)
				return;

			SavePropertyMatches(dgviewProps.Tag.ToString());
		}

		private void dgviewProps_CurrentCellChanged(object sender, EventArgs e)
		{
			m_btnBrowse.Visible = false;
			DataGridViewCell cell = GetSelectedCell();
			if (cell == null) 
				return;

			// Column 2 is MatchesTo. The browse button appears only on a non-empty MatchesTo cell.
			if (cell.RowIndex >= 0 && cell.ColumnIndex == 2 && !String.IsNullOrEmpty(cell.Value.ToString()))
				ShowBrowseButton(cell);
		}

		private void dgviewProps_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			// Column 0 is Required. Checking a box first asks for a match string, and the box
			// stays checked only if the dialog returns OK. Unchecking clears the match text.
			if (e.ColumnIndex == 0 && e.RowIndex >= 0)
			{
				//user toggled checkbox
				DataGridViewCheckBoxCell chkCell = dgviewProps[Required, e.RowIndex] as DataGridViewCheckBoxCell;
				if (chkCell == null)
					return;

				DataGridViewCheckBoxColumn chkCol = dgviewProps.Columns[Required] as DataGridViewCheckBoxColumn;
				if (chkCell.Value != chkCol.TrueValue)
				{
					SetPropertyMatchesDlg dlg = new SetPropertyMatchesDlg(String.Empty, m_checkedEnd1s, m_checkedEnd2s);
					if (DialogResult.OK == dlg.ShowDialog())
					{
						String sProp = dgviewProps[Property, e.RowIndex].Value.ToString();
						ParseMatchString(sProp, e.RowIndex, dlg.MatchString);

						//set column to checked
						chkCell.Value = chkCol.TrueValue;
					}
					else
					{
						// The click has already toggled the edited value. Committing the edit
						// raises CellEndEdit, which sees the flag and sets the box back to false.
						m_revertChecked = true;
						dgviewProps.EndEdit(DataGridViewDataErrorContexts.Commit);
					}
				}
				else
				{
					dgviewProps[MatchesTo, e.RowIndex].Value = "";
					chkCell.Value = chkCol.FalseValue;
				}

			}
		}

		private void dgviewProps_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// A double click toggles the box the same way a single click does, so each click of
			// the pair is handled.
			dgviewProps_CellContentClick(sender, e);
		}

		private void dgviewProps_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex != 0 || e.RowIndex < 0)
				return;

			//revert checkbox value
			if (m_revertChecked)
			{
				m_revertChecked = false;
				DataGridViewCheckBoxColumn chkCol = dgviewProps.Columns[Required] as DataGridViewCheckBoxColumn;
				dgviewProps[Required, e.RowIndex].Value = chkCol.FalseValue;
			}
		}

		/// <summary>
		/// Keeps the browse button on the selected MatchesTo cell while the grid repaints, for
		/// example after scrolling or resizing. It acts only when the painted cell is in the
		/// selected cell's column, and is either that cell or the button is already shown. It hides
		/// the button if the cell has been emptied.
		/// </summary>
		private void dgviewProps_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			DataGridViewSelectedCellCollection selCells = dgviewProps.SelectedCells;
			if (selCells == null || selCells.Count == 0)
				return;

			DataGridViewCell cell = selCells[0];
			if (cell.ColumnIndex != e.ColumnIndex)
				return;
			if (cell.RowIndex != e.RowIndex && !m_btnBrowse.Visible)
				return;

 			if (cell.ColumnIndex == 2 && cell.RowIndex >= 0)
			{
				if (!m_btnBrowse.Visible)
				{
					if (cell.Value != null && cell.Value.ToString() != String.Empty)
						ShowBrowseButton(cell);
				}
				else
				{
					if (cell.Value != null && cell.Value.ToString() != String.Empty)
						ShowBrowseButton(cell);
					else
						m_btnBrowse.Visible = false;
				}
			}
		}

		/// <summary>
		/// Opens the match dialog with the cell's current display text and replaces that text only
		/// on OK. The Required box is not changed.
		/// </summary>
		private void btnBrowse_Click(object sender, EventArgs e)
		{
			DataGridViewCell cell = GetSelectedCell();
			if (cell == null)
				return;

			Int32 rowIndex = cell.RowIndex;
			SetPropertyMatchesDlg dlg = new SetPropertyMatchesDlg(cell.Value.ToString(),
				m_checkedEnd1s, m_checkedEnd2s);
			if (DialogResult.OK == dlg.ShowDialog())
			{
				String sProp = dgviewProps[Property, rowIndex].Value.ToString();
				ParseMatchString(sProp, rowIndex, dlg.MatchString);
			}
		}

        /// <summary>
        /// Both properties read the selected node, so they need a selection. Name is the class name
        /// and Text is what the tree shows.
        /// </summary>
        public string ConnectionPartClass
        {
            get { return treeviewObjDef.SelectedNode.Name; }
        }

        public string ConnectionPartDisplayName
        {
            get { return treeviewObjDef.SelectedNode.Text; }
        }

        /// <summary>
        /// Holds the filter passed to the constructor until OK is clicked, and the composed filter
        /// after that.
        /// </summary>
        public string Filter
        {
            get { return m_filter; }
        }

        #endregion

        /// <summary>
        /// btnOK also has DialogResult OK, so this handler runs before the dialog closes with that
        /// result.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.m_filter = ComposeFilterQueryString();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            this.InvokeHelp();
        }

        /// <summary>
        /// The Help button and F1 (HelpRequested) open the same help topic.
        /// </summary>
        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("ProjectSetupDialogPlant3DDWGSettingsConnectionsJointSettingsSetupConnectionComponent");
        }

        private void SetConnectionComponentDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            this.InvokeHelp();
        }

        #region Nested Types

        /// <summary>
        /// This class stores the property matches for the specified class name.
        /// </summary>
        class ClassPropDictionary
        {
            /// <summary>
            /// Maps class name to a map from property name pair to the match display text.
            /// </summary>
            Dictionary<string, Dictionary<PnPNamePair, string>> m_dict;

            public ClassPropDictionary()
            {
                //for every class
                //   a collection of properties and the property matches
                m_dict = new Dictionary<string, Dictionary<PnPNamePair, string>>();
            }

            public bool DoesClassDictExist(string className)
            {
                return m_dict.ContainsKey(className);
            }

            /// <summary>
            /// Replaces an existing class's entries with an empty map but never adds a class. After
            /// a clear, the class still exists even if nothing is added back.
            /// </summary>
            public void ClearClass(string className)
            {
                if (m_dict.ContainsKey(className))
                    m_dict[className] = new Dictionary<PnPNamePair, string>();
            }

            /// <summary>
            /// Searches the keys by pair.Name, ignoring case, instead of using key equality. A name
            /// that differs only in case still finds the stored entry.
            /// </summary>
            public bool GetMatchesTo(string className, string propName, ref string matchesTo)
            {
                if (!DoesClassDictExist(className))
                    return false;

                Dictionary<PnPNamePair, string> dict = m_dict[className];
                foreach (PnPNamePair pair in dict.Keys)
                {
                    if (String.Compare(pair.Name, propName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        matchesTo = dict[pair];
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// A new class gets a map holding just this pair. In an existing class, a pair whose
            /// Name matches propName ignoring case has its value replaced, so no duplicate is
            /// added. Otherwise a new pair is added.
            /// </summary>
            public void AddItem(string className, string propName, string propDispName, string matchesTo)
            {
                if (!m_dict.ContainsKey(className))
                {
                    Dictionary<PnPNamePair, string> dict = new 
                        Dictionary<PnPNamePair, string>();
                    PnPNamePair pair = new PnPNamePair(propName, propDispName);
                    dict[pair] = matchesTo;
                    m_dict[className] = dict;
                }
                else
                {
                    Dictionary<PnPNamePair, string> dict = m_dict[className];
                    foreach (PnPNamePair pair in dict.Keys)
                    {
                        if (String.Compare(pair.Name, propName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            dict[pair] = matchesTo;
                            return;
                        }
                    }
                    PnPNamePair newPair = new PnPNamePair(propName, propDispName);
                    dict[newPair] = matchesTo;
                }
            }
        }

        #endregion
    }
}
