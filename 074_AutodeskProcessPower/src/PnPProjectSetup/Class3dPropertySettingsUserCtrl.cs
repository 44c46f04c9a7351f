/*
 * Shows and edits the property definitions of one class table selected in the parent dialog's
 * class tree, and manages that class's tag formats and annotation styles. Initialize takes a tree
 * node whose Tag holds a PnPTable, and RefreshProperties rebuilds the grid: first one row per
 * shown column, then, from m_nTableAttStartIndex on, one row per table attribute. FillTypeColumn
 * then labels each row from the type string kept in its value cell's Tag. The tag-format list and
 * the annotation combo are copied from the value cells tagged PnPTagFormat and PnPAnnotation. Cell
 * edits are written back to the table in CellEndEdit, and every editing action first asks
 * Util.SetCurrentProjectExclusiveMode, then re-runs the refresh steps and sets
 * m_form.m_bDatabase3dModified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Interop;

using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase;
using Autodesk.ProcessPower.ProjectManagerUI;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class Class3dPropertySettingsUserCtrl : UserControl
    {
        /// <summary>
        /// Column indices of m_dataGridView, in the order the columns were added to the grid; they
        /// must stay in step with that order. Several methods also use the bare numbers 0 (name), 3
        /// (value), 4 (type), 5 (acquisition) and 7 (area view) instead of these names.
        /// </summary>
        private enum colType : int
        {
            ePropName = 0,
            ePropDesc = 1,
            ePropDisplayName = 2,
            ePropValue = 3,
            /// <summary>
            /// Never typed by the user: FillTypeColumn writes it from the value cell's Tag after
            /// each rebuild.
            /// </summary>
            ePropType = 4,
            /// <summary>
            /// Holds DataGridViewAcquisitionCell cells, whose button routes to
            /// AcqCellButton3d_Click; Initialize installs that cell type as the column template.
            /// </summary>
            ePropAcquisition = 5,
            ePropReadOnly = 6,
            /// <summary>
            /// Only editable when m_bEnableVisibleAreaCheckBox is true, that is, for the table
            /// names accepted by IsAreaColumnEditable.
            /// </summary>
            ePropVisibleInDatatManagerAreaView = 7,
            ePropVisibleInDataManagerObjectView = 8,
        };
        /// <summary>
        /// Table attribute holding a set of bit flags. RefreshProperties2 shows it as two rows: a
        /// Substitution row for bit 0 and the SupportedStandards row for the whole number.
        /// CellEndEdit maps both labels back to this attribute name.
        /// </summary>
        internal const string BITWISEFLAGVALUE = "BitwiseFlagValue";

        /// <summary>
        /// Node names from the topmost class under the class-definitions root down to the selected
        /// class, built in RefreshProperties2. TagFormatCombo uses its last entry and
        /// StyleNameCombo passes the whole list.
        /// </summary>
        private StringCollection m_sClassNamesInHierarchy;
        /// <summary>
        /// Created on the first Initialize, placed over m_previewStaticAnn inside the annotation
        /// group box, reused on later calls and released in Dispose.
        /// </summary>
        public GSPreviewCtrl m_PreviewCtrlAnn;

        [DllImport("PnIdAssetTool.dll", EntryPoint = "AcPpCreateToolFromStyle",
             CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool AcPpCreateToolFromStyle(string strStyle, string strClass, string strPalette);

        /// <summary>
        /// Name of the annotation style currently chosen. StyleNameCombo sets it when the table's
        /// stored value matches a style, and the combo's SelectedIndexChanged handler updates it;
        /// when it is empty ShowPreviewAnn disables the edit, modify and remove buttons.
        /// </summary>
        private String m_AnnStyleName = String.Empty;
        /// <summary>
        /// Parent dialog, read in Initialize by an explicit cast, so this control must be hosted in
        /// an EditProjectSettingsDlg. Its history slots, tree view and modified flag are shared
        /// with the rest of the dialog.
        /// </summary>
        private EditProjectSettingsDlg m_form;
        /// <summary>
        /// Table of the selected class. Every column or table attribute read and written here goes
        /// through it, so it must be set by RefreshProperties2 before any grid event runs.
        /// </summary>
        private PnPTable m_table;
        /// <summary>
        /// Remembered so that add, edit, remove and style actions can rebuild the grid for the same
        /// class after they change the table.
        /// </summary>
        private TreeNode m_selectTreeNode;
        /// <summary>
        /// First grid row that holds a table attribute; rows below it are column properties. It is
        /// -1 until the first rebuild, CellEndEdit uses &gt;= against it, and SelectUnselectColumn
        /// stops before it.
        /// </summary>
        private int m_nTableAttStartIndex = -1;
        /// <summary>
        /// True only around the CheckForSpecialFields call for table attributes. It makes the combo
        /// builders add plain cells for the later columns, so those slots can show empty text
        /// instead of check boxes.
        /// </summary>
        private bool m_bTableAttributes = false;
        /// <summary>
        /// Set during the rebuild when the table has an attribute of type PnPTagFormat;
        /// UpdateTagFormatButtons enables the New button only when it is true.
        /// </summary>
        private bool m_bTagFormatPropertySupported = false;
        /// <summary>
        /// Set during the rebuild when the table has an attribute of type PnPAnnotation;
        /// ShowPreviewAnn enables the Add annotation button only when it is true.
        /// </summary>
        private bool m_bAnnStylePropertySupported = false;
        /// <summary>
        /// Mirrors IsAreaColumnEditable for the current table. CellEndEdit and SelectUnselectColumn
        /// write isHiddenInAreaView only when it is true.
        /// </summary>
        private bool m_bEnableVisibleAreaCheckBox = false;

        /// <summary>
        /// Name of the selected tree node, used as the class key for acquisition lookups, the 3d
        /// preview image and the annotation style class check.
        /// </summary>
        private String m_strClassName = String.Empty;

        /// <summary>
        /// Project part used for every lookup here. Both Initialize overloads fill it from the
        /// "Piping" part when it is still null.
        /// </summary>
        private Project m_Project;
        /// <summary>
        /// Hit-test result saved by the right-click handler, so that the Select all and Unselect
        /// all items know which column and row were clicked.
        /// </summary>
        private DataGridView.HitTestInfo m_GridHitTestInfo;
        /// <summary>
        /// Raised by EditBlock with the block definition name of the chosen annotation style. The
        /// dialog's history slots are written before it is raised, so Initialize can restore the
        /// combo selection.
        /// </summary>
        public event EventHandler EditBlockClick;
        //
        public Class3dPropertySettingsUserCtrl()
        {
            // The designer code must run first, because the next two calls size and toggle the
            // controls it creates.
            InitializeComponent();
            // Starts with the placeholder label visible and the picture hidden until a preview
            // image is found.
            EnablePreview(false);
            // Recomputes layout sizes from the actual row height and the monitor scale.
            HippiScaleControls();
        }

        ~Class3dPropertySettingsUserCtrl()
        {
        }
        //
        private void HippiScaleControls()
        {
            // Magic numbers are the minimum gap between them on actual machine hardware (HiPPi support x 1.00 scale factor)
            int minGapBetweenGroupBoxAndListAndButtons = 5;
            // Together with the 5 pixel gap above, 17 pixels are kept between the tag box and the
            // properties box above it plus the outer box's bottom edge.
            int minGapGroupBoxAndBottom = 12;

            // A fresh row's default height becomes the template height, replacing the fixed 24 set
            // at design time, so rows follow the current font scaling.
            System.Windows.Forms.DataGridViewRow row = new System.Windows.Forms.DataGridViewRow();
            m_dataGridView.RowTemplate.Height = row.Height;

            // Port changes form top to bottom on the left side
            m_groupBoxTag.Height = (m_groupBox.Location.Y + m_groupBox.Height) - m_groupBoxProperties.Location.Y - (m_groupBoxProperties.Height) - minGapBetweenGroupBoxAndListAndButtons - minGapGroupBoxAndBottom;
            // The tag box height just computed fills the space under the properties box. For
            // example, an outer box at Y 0 with height 600 and a properties box at Y 20 with
            // height 400 give 600 - 20 - 400 - 5 - 12 = 163. The annotation box copies that height
            // so the two boxes line up.
            m_groupBoxAnn.Height = m_groupBoxTag.Height;

            // Horizontal DPI scale of the monitor. It scales the fixed 25 and 5 pixel offsets
            // below: at 1.5, a 400 pixel tag box and an 80 pixel button give a list 400 - 80 - 37
            // = 283 wide, with the buttons starting 7 pixels to its right.
            double scaleX = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            m_listBoxTag.Width = m_groupBoxTag.Width - m_btnNewTag.Width - (int)(25.0 * scaleX);
            int x = m_listBoxTag.Location.X + m_listBoxTag.Width + (int)(5.0 * scaleX);
            // All three tag buttons share the same X so they stay in one column beside the resized
            // list.
            m_btnNewTag.Location = new System.Drawing.Point(x, m_btnNewTag.Location.Y);
            m_btnModifyTag.Location = new System.Drawing.Point(x, m_btnModifyTag.Location.Y);
            m_btnDeleteTag.Location = new System.Drawing.Point(x, m_btnDeleteTag.Location.Y);
        }
        //
        public void Initialize(TreeNode nodeSelected)
        {
            // Only the first call resolves the project part; later calls reuse the stored one.
            if (m_Project == null)
            {
                // May return null, in which case the overload below throws.
                m_Project = PlantApplication.ProjectPart("Piping");
            }

            // Always passes the stored project; the overload works on m_Project as well.
            Initialize(nodeSelected, m_Project);
        }
        //
        public void Initialize(TreeNode nodeSelected, Project prj)
        {
            // Repeated here because this overload can be called directly without the one above.
            if (m_Project == null)
            {
                m_Project = PlantApplication.ProjectPart("Piping");
            }

            // Without a project part nothing below can run, so this stops with an
            // ArgumentNullException.
            if (m_Project == null)
                throw new ArgumentNullException();

            // Rows added with a plain Rows.Add() take their acquisition cell from this template.
            // The type check avoids replacing the template on every Initialize.
            if (!(m_dataGridView.Columns[5].CellTemplate is DataGridViewAcquisitionCell))
                m_dataGridView.Columns[5].CellTemplate = new DataGridViewAcquisitionCell();

            // Set through the cell type itself, so all acquisition cells share it and the control
            // initialized most recently receives their button clicks.
            DataGridViewAcquisitionCell.AcquisitionButtonClick = AcqCellButton3d_Click;

            // Grid and property buttons stay hidden until RefreshProperties2 finds a table and
            // shows them again; for the class-definitions root they remain hidden.
            EnablePreview(false);
            m_dataGridView.Hide();

            m_btnAddProperty.Hide();
            m_btnEditProperties.Hide();
            m_btnRemoveProperties.Hide();
            m_btnMapProperties.Hide();

            // The node name is the class key used by acquisition lookups, the preview image and
            // the annotation style check.
            m_strClassName = nodeSelected.Name;
            this.m_selectTreeNode = nodeSelected;
            this.m_GroupBoxGraphical.Visible = true;
            // Places the properties box 6 pixels below the graphical preview box.
            this.m_groupBoxProperties.Location =
                new System.Drawing.Point(this.m_groupBoxProperties.Location.X,
                                         this.m_GroupBoxGraphical.Height + this.m_GroupBoxGraphical.Location.Y + 6);

            // The preview control draws from the active document's database.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;

            // Built only once; later Initialize calls keep the same preview control and its group
            // box entry.
            if (m_PreviewCtrlAnn == null)
            {
                this.m_PreviewCtrlAnn = new GSPreviewCtrl();
                // Takes the place and size of the placeholder label so either one can be shown in
                // the same spot.
                this.m_PreviewCtrlAnn.Location = this.m_previewStaticAnn.Location;
                this.m_PreviewCtrlAnn.Size = this.m_previewStaticAnn.Size;
                this.m_PreviewCtrlAnn.TabStop = false;
                this.m_PreviewCtrlAnn.Visible = true;

                // Init runs between PushDbmod and PopDbmod. Any exception it raises is ignored and
                // the control is added anyway, so a failed init leaves an empty preview.
                try
                {
                    //Allow the dependency writes to be initiated in the thumbnail generation.
                    doc.PushDbmod();
                    m_PreviewCtrlAnn.Init(doc, database, true);
                }
                catch { }
                finally
                {
                    // Call in finally, to ensure it is called, even if an exception is thrown.
                    doc.PopDbmod();
                }
                // Added to the annotation group box so it is enabled and disabled together with
                // that box.
                m_groupBoxAnn.Controls.Add(this.m_PreviewCtrlAnn);
            }

            // Cleared so the annotation name from the previous class does not survive;
            // StyleNameCombo sets it again during the rebuild.
            m_AnnStyleName = String.Empty;
            m_form = (EditProjectSettingsDlg)ParentForm;
            // Without a hosting dialog or a node there is nothing to load, so only the annotation
            // preview is hidden.
            if (m_form == null || nodeSelected == null)
            {
                ShowPreviewAnn(false);
                return;
            }

            m_AnnStyleName = String.Empty;
            m_form = (EditProjectSettingsDlg)ParentForm;

            // False for the class-definitions root, for a node without a table, for a table with
            // no columns and no attributes, or without a project. In those cases the preview
            // image, type labels, tag list and annotation combo are not refilled.
            if (!RefreshProperties(nodeSelected)) return;

            // Get the 3d Preview
            string strPreviewImage = PnP3dInterop.GetLarge3dPreviewImage(m_strClassName);
            // An empty path leaves the placeholder label showing, since EnablePreview(false) ran
            // above.
            if (!string.IsNullOrEmpty(strPreviewImage))
            {
                // Image.FromFile keeps the file open for as long as the image is in use.
                m_pictureBox.Image = System.Drawing.Image.FromFile(strPreviewImage);
                EnablePreview(true);
            }

            // Needs the rows and value cell Tags that RefreshProperties has just built.
            FillTypeColumn();

            // Set before filling, so the copied ListControlItem entries show their DisplayName.
            m_listBoxTag.DisplayMember = "DisplayName";
            m_listBoxTag.ValueMember = "Value";
            // Copies the items of the PnPTagFormat value cell into the list box.
            FillListBoxTag();

            m_comboBoxAnn.DisplayMember = "DisplayName";
            m_comboBoxAnn.ValueMember = "Value";

            // Sets the button states from the name StyleNameCombo stored during the rebuild.
            // Selecting an item in FillComboBoxAnn then raises SelectedIndexChanged, which calls
            // ShowPreviewAnn again for the chosen name.
            ShowPreviewAnn(true);
            FillComboBoxAnn();
            refreshViewAnn();
            // Uses m_bTagFormatPropertySupported, which the rebuild has just set.
            UpdateTagFormatButtons();


            // Slot 3 holds the annotation combo index that EditBlock saved before raising
            // EditBlockClick; it is restored once here.
            if (!String.IsNullOrEmpty(m_form.projSetupHistory[3]))
            {
                m_comboBoxAnn.SelectedIndex = Int32.Parse(m_form.projSetupHistory[3]);
            }
            // Slots 0 to 3 are cleared after use, so the saved selection is applied only on the
            // first Initialize after it was stored.
            for (int i = 0; i < 4; i++)
            {
                m_form.projSetupHistory[i] = String.Empty;
            }
            //Try to set default selection
            if (m_dataGridView.RowCount > 0)
            {
                // Sets the Remove and Edit buttons from the first row's name cell, since the grid
                // enters that cell by default.
                DataGridViewCell cell = m_dataGridView[0, 0];
                UpdateRemoveButton(cell);
                UpdateEditButton(cell);
            }
        }
        //
        private void FillComboBoxAnn()
        {
            // Rebuilt from the grid on every call, so the combo always matches the annotation
            // value cell created by the last refresh.
            m_comboBoxAnn.Items.Clear();
            // Only the first row whose value cell is tagged PnPAnnotation is used; the loop ends
            // there.
            for (int i = 0; i < m_dataGridView.RowCount; i++)
            {
                DataGridViewCell cell = m_dataGridView[3, i]; //get the cell which hold the value column
                if (cell != null && cell.Tag != null && !String.IsNullOrEmpty((string)cell.Tag))
                {
                    if (String.Compare((string)cell.Tag, "PnPAnnotation", StringComparison.Ordinal) == 0)
                    {
                        DataGridViewComboBoxCell valueCell = (DataGridViewComboBoxCell)cell;
                        if (valueCell == null) break;

                        // Blank entries, such as the empty first item StyleNameCombo adds, are
                        // left out of the combo.
                        for (int j = 0; j < valueCell.Items.Count; j++)
                        {
                            if (valueCell.Items[j] != null && !String.IsNullOrEmpty(valueCell.Items[j].ToString()))
                            {
                                m_comboBoxAnn.Items.Add(valueCell.Items[j]);
                            }
                        }
                        // Looks up the stored style name; a result of -1 leaves nothing selected.
                        // With no stored name the first style is selected, which also sets
                        // m_AnnStyleName through the change handler.
                        if (!String.IsNullOrEmpty(m_AnnStyleName))
                            m_comboBoxAnn.SelectedIndex = m_comboBoxAnn.Items.IndexOf(m_AnnStyleName);
                        else if (m_comboBoxAnn.Items.Count > 0)
                            m_comboBoxAnn.SelectedIndex = 0;
                        break;
                    }
                }
            }
        }
        //
        private bool IsAcquisitionProperty(Project prj, string PropName)
        {
            // A leading '*' marks an inherited column in the name cell (see RefreshProperties2)
            // and must be stripped before any table or project lookup.
            if (PropName[0] == '*')
                PropName = PropName.Remove(0, 1);
            //
            return prj.IsAcquisitionProperty(m_strClassName, PropName);
        }

        //This returns true IFF the property is managed (readonly) because it is set
        //directly as a 3d acquisition property.
        private bool IsAcquisitionPropertyExact(Project prj, string PropName)
        {
            // Same '*' stripping as in IsAcquisitionProperty.
            if (PropName[0] == '*')
                PropName = PropName.Remove(0, 1);
            // An empty class or property name can never match a rule.
            if (String.IsNullOrEmpty(m_strClassName) || String.IsNullOrEmpty(PropName))
                return false;
            try
            {
                // Matches only a PnPPropertyAcquisitionRule whose class and column equal these
                // names exactly (case-sensitive). AcquisitionCombo uses it to make the value cell
                // read-only when the project reports acquisition but no such rule names this
                // class. An exception while reading the rules counts as no match.
                foreach (PnPRule rule in prj.Rules)
                {
                    PnPPropertyAcquisitionRule propRule = rule as PnPPropertyAcquisitionRule;
                    if (propRule != null && propRule.Classname == m_strClassName && propRule.ColumnName == PropName)
                        return true;
                }
            }
            catch (System.Exception) { }
            return false;
        }
        //
        private void FillTypeColumn()
        {
            // Without a project the mapping check below cannot run, so no type labels are written.
            if (m_Project == null) return;
            //
            for (int i = 0; i < m_dataGridView.RowCount; i++)
            {
                // Rows whose value cell has no Tag keep an empty type cell.
                if (m_dataGridView[3, i].Tag != null)
                {
                    // The name may still carry the '*' prefix; the virtual, calculated and mapping
                    // checks get it as shown in the grid.
                    string sPropertyName = m_dataGridView[0, i].Value.ToString();

                    //If the property is a virtual property these are the D3 object properties, show them as it is. They are readonly and mapped. 
                    if (ClassPropertySettingsUserCtrl.IsVirtualProperty(m_table, sPropertyName))
                    {
                        // Virtual properties are labeled as mapped and their read-only box is
                        // ticked for display; nothing is written to the table here.
                        m_dataGridView[4, i].Value = LocalResources.IDS_XDB_PROPERTY_MAPPED;
                        m_dataGridView[6, i].Value = true;
                    }
                    else if (ClassPropertySettingsUserCtrl.IsCalculatedProperty(m_table, sPropertyName))
                    {
                        //If the property is calculated property, add the display text as Calculated
                        m_dataGridView[4, i].Value = LocalResources.IDS_PROP_CALCULATED;
                    }
                    else
                    {
                        //If it's regular property.
                        string sType = m_dataGridView[3, i].Tag.ToString();
                        // The value cell's Tag holds the type string and is compared
                        // case-insensitively; any type not listed below falls back to the string
                        // label. For example, a Tag of "PnPClassFlagType" gives the flag label.
                        if (String.Compare(sType, "PnPStringType", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_STR;
                        }
                        else if (String.Compare(sType, "PnPPickListType", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_LIST;

                            // A pick list whose pickListType attribute equals
                            // Project.PicklistSymbol is relabeled as a symbol list; the '*' is
                            // removed first because the attribute is read from the table.
                            string strPropName = m_dataGridView[0, i].Value.ToString();
                            if (strPropName.StartsWith("*", StringComparison.CurrentCultureIgnoreCase))
                                strPropName = strPropName.Remove(0, 1);
                            string sPickListType = m_table.GetColumnAttribute(strPropName, "pickListType");
                            if (!String.IsNullOrEmpty(sPickListType))
                            {
                                if (String.Compare(sPickListType, Project.PicklistSymbol, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    m_dataGridView[4, i].Value = LocalResources.IDS_PROP_SYMLIST;
                                }
                            }
                        }
                        else if (String.Compare(sType, "PnPUnitEnum", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_ENUM;
                        }
                        else if (String.Compare(sType, "PnPClassFlagType", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_FLAG;
                        }
                        else if (String.Compare(sType, "PnPNumberUnitType", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_NUM;
                        }
                        else if (String.Compare(sType, "PnPClassStringType", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_STR;
                        }
                        else if (String.Compare(sType, "PnPClassStyleType", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_STYLE;
                        }
                        else if (String.Compare(sType, "PnPIntType", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_NUM;
                        }
                        else if (String.Compare(sType, "PnPBooleanType", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_BOOL;
                        }
                        else if (String.Compare(sType, "PnPClassBooleanType", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_BOOL;
                        }
                        else if (String.Compare(sType, "PnPNumberUnitType", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_NUM;
                        }
                        else if (String.Compare(sType, "PnPDoubleType", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_NUM;
                        }
                        else if (String.Compare(sType, "PnPGraphical", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_GRAPH;
                        }
                        else if (String.Compare(sType, "PnPAnnotation", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_ANNOT;
                        }
                        else if (String.Compare(sType, "PnPTagFormat", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_TAG;
                        }
                        else if (String.Compare(sType, "PnPBlockListType", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_BLKLIST;
                        }
                        else if (String.Compare(sType, "PnPEndConnectionType", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_ENDCONN;
                        }
                        else if (String.Compare(sType, "PnPSymbolListType", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_SYMLIST;
                        }
                        else
                        {
                            // Unknown types are shown as strings.
                            m_dataGridView[4, i].Value = LocalResources.IDS_PROP_STR;
                        }

                        //Check if the property is mapped to external database.
                        if (Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase.XDBUtils.IsExistingPropertyMapped(m_Project, m_table, sPropertyName))
                        {
                            // The mapped note is appended to the base label each time. Since every
                            // call first rewrites the base label, repeated calls do not stack the
                            // suffix, giving for example "<number label> (<mapped label>)".
                            string strAcqType = m_dataGridView[4, i].Value as String;
                            m_dataGridView[4, i].Value = strAcqType + " (" + LocalResources.IDS_XDB_PROPERTY_MAPPED + ")";
                        }

                    }
                }
            }
        }
        //
        private void dataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Editing needs exclusive use of the project. When that is refused, the whole grid
            // becomes read-only and the edit is canceled; RefreshProperties clears the read-only
            // state again on the next rebuild.
            if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
            {
                m_dataGridView.ReadOnly = true;
                e.Cancel = true;
                return;
            }
        }
        //
        private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // The property is identified by the name cell of the edited row, whatever column
                // was edited.
                DataGridViewCell classNameCell = m_dataGridView[0, e.RowIndex];
                if (classNameCell == null || classNameCell.Value == null) return;

                string sName = classNameCell.Value.ToString();
                // Inherited columns carry a '*' in the grid that is not part of the table's column
                // name.
                if (sName[0] == '*')
                    sName = sName.Remove(0, 1);

                Project prj = m_Project;
                if (prj == null) return;

                DataGridViewCell cell = m_dataGridView[e.ColumnIndex, e.RowIndex];
                // Clearing the display name restores the localized string, or else the displayName
                // attribute. The restored text is then what the write below stores, so the column
                // is not saved with an empty display name.
                if ((cell.Value == null || cell.Value.ToString() == "") && e.ColumnIndex == 2)
                {
                    string localizedName = "";

                    var localization = prj.OwnerPlantProject.GetStringTableReader();

                    if (localization.FindLocalizedString(AppStringTableReader.StringTableType.Property, m_table.Name, sName, ref localizedName))
                    {
                        cell.Value = localizedName;
                    }
                    else
                    {
                        cell.Value = m_table.GetColumnAttribute(sName, PnPDatabase.DisplayNameAttribute);
                    }
                }
                // A null cell value is written as an empty string.
                string cellValue = (cell.Value == null) ? "" : cell.Value.ToString();
                // The edited cell's Tag; only value cells carry one, and it is used only for table
                // attribute rows, where the value column is the only editable one.
                string strColumnType = (string)cell.Tag;

                // Any completed edit marks the 3d settings as modified for the parent dialog.
                m_form.m_bDatabase3dModified = true;

                bool bIsColumnAttribute = false;
                // Rows at or after the attribute start index are table attributes, including the
                // inserted Substitution row.
                if (e.RowIndex >= m_nTableAttStartIndex)
                    bIsColumnAttribute = true;

                if (!bIsColumnAttribute)
                {
                    //Prop name is column name.
                    switch (e.ColumnIndex)
                    {
                        // The name column is read-only, so there is nothing to store.
                        case (int)colType.ePropName:
                            break;
                        case (int)colType.ePropDesc:
                            m_table.SetColumnAttribute(sName, "description", cellValue);
                            break;
                        case (int)colType.ePropDisplayName:
                            // The display name is stored both as a column attribute and as the
                            // localized string for this table and column, so both sources agree on
                            // the next refresh.
                            m_table.SetColumnAttribute(sName, PnPDatabase.DisplayNameAttribute, cellValue);
                            prj.OwnerPlantProject.GetStringTableReader().SetLocalizedString(AppStringTableReader.StringTableType.Property, m_table.Name, sName, cellValue);
                            break;
                        case (int)colType.ePropValue:
                            // Acquisition properties have no stored default; their value combo
                            // chooses between acquisition and initialize-only instead.
                            if (!IsAcquisitionProperty(prj, sName))
                                m_table.SetColumnAttribute(sName, "value", cellValue);

                            if (IsAcquisitionProperty(prj, sName))
                            {
                                bool bInitOnly = false;
                                // Maps the combo text to the flag: the initialize-only label gives
                                // true, the acquisition label or any other text gives false.
                                if (cellValue == LocalResources.IDS_ACQ_ACQUISITION)
                                    bInitOnly = false;
                                else if (cellValue == LocalResources.IDS_ACQ_INITIALIZATIONONLY)
                                    bInitOnly = true;
                                prj.SetAcquisitionIsInitializeOnly(new Autodesk.ProcessPower.ProjectManager.Acquisition.PnPObjectProperty(m_strClassName, sName), bInitOnly);
                            }
                            break;
                        case (int)colType.ePropReadOnly:
                            // Stored as the cell's value turned into text.
                            m_table.SetColumnAttribute(sName, "isReadOnly", cellValue);
                            break;
                        case (int)colType.ePropVisibleInDatatManagerAreaView:
                            // The grid shows visibility while the attribute stores hiddenness, so
                            // VisibleHiddenTransfer inverts the value. Nothing is written for
                            // tables whose area column is not editable.
                            if (m_bEnableVisibleAreaCheckBox)
                                m_table.SetColumnAttribute(sName, "isHiddenInAreaView", VisibleHiddenTransfer(cellValue));
                            break;
                        case (int)colType.ePropVisibleInDataManagerObjectView:
                            // Same inversion for the object view: a ticked box stores isHidden as
                            // "False".
                            m_table.SetColumnAttribute(sName, "isHidden", VisibleHiddenTransfer(cellValue));
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    //Prop name is table attribute.
                    if (e.ColumnIndex == 3)
                    {
                        // The Substitution row edits bit 0 of the stored flags. For example, a
                        // stored "6" with True gives 7, and a stored "7" with False gives 6. The
                        // result is written under BITWISEFLAGVALUE as a flag type. If the stored
                        // value or the combo text does not parse, name and value go on unchanged
                        // to the write below.
                        if (String.Compare(sName, LocalResources.IDS_Substitution, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            //Fetch existing flag value
                            string flagValue = m_table.GetTableAttributeValue(BITWISEFLAGVALUE);
                            uint nFlagValue;
                            bool bValueFromGui;
                            if (!String.IsNullOrEmpty(flagValue) &&
                                UInt32.TryParse(flagValue, out nFlagValue) &&
                                Boolean.TryParse(cellValue, out bValueFromGui))
                            {
                                if (bValueFromGui)
                                    nFlagValue |= 1u;
                                else
                                    nFlagValue &= ~1u;
                                sName = BITWISEFLAGVALUE;
                                cellValue = nFlagValue.ToString();
                                strColumnType = "PnPClassFlagType";
                            }
                        }
                        else if (String.Compare(sName, LocalResources.IDS_SupportedStandards, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // The SupportedStandards label stands for the real BitwiseFlagValue
                            // attribute.
                            sName = BITWISEFLAGVALUE;
                        }

                        // The table's display name is kept only as the table-level localized
                        // string (null property name), not as a table attribute.
                        if (String.Compare(sName, "DisplayName", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            prj.OwnerPlantProject.GetStringTableReader().SetLocalizedString(AppStringTableReader.StringTableType.Property, m_table.Name, null, cellValue);
                        }
                        else
                        {
                            //sName is Table Attribute
                            m_table.SetTableAttribute(sName, cellValue, strColumnType);
                        }

                        // For graphical attributes, a 32 pixel preview of the chosen style is made
                        // and stored for the class selected in the tree; if no preview can be
                        // made, nothing is stored.
                        if (String.Compare(strColumnType, "PnPGraphical", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            var sStyleName = m_form.m_treeView.SelectedNode.Name;
                            byte[] bytePreview = null;
                            if (Autodesk.ProcessPower.PnIDGUIUtil.Util.CreatePreviewImageForStyle(cellValue, ref bytePreview, 32))
                            {
                                m_form.UpdateImageForClassInSubstituteXml(sStyleName, cellValue, bytePreview);
                            }
                        }

                    }
                }
            }
            catch (System.Exception) { }
        }
        //
        private void EnablePreview(bool bVisible)
        {
            // Picture and placeholder label are never shown together.
            m_pictureBox.Visible = bVisible;
            m_PreviewStatic.Visible = (!bVisible);
        }
        //
        private String VisibleHiddenTransfer(String textValue)
        {
            // Inverts a visibility flag into a hidden flag, ignoring case: "True" or "TRUE" gives
            // "False", "false" gives "True", and any other text gives an empty string.
            if (string.Compare(textValue, true.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                return false.ToString();
            else if (string.Compare(textValue, false.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                return true.ToString();
            else
                return String.Empty;
        }
        //
        private bool IsRemovableProperty(String sPropertyName)
        {
            // Any exception during the checks makes the property count as not removable.
            try
            {
                // This is a special case; these are only here for purposes of acquisition definitions, they should not be editable and
                // therefore deletable either.
                if (m_table.GetTableAttributeNames().Contains(sPropertyName)) return false;

                // Columns that already exist in the base table are inherited here and cannot be
                // removed from this class.
                PnPTable ptBase = m_table.BaseTable;
                if (ptBase != null && ptBase.AllColumns.Contains(sPropertyName)) return false;

                if (m_table.Columns.Contains(sPropertyName))
                {
                    // Own columns are removable unless their isRemovable attribute is "false"
                    // (ignoring case); names that are not own columns are not.
                    if (String.Compare(m_table.GetColumnAttribute(sPropertyName, "isRemovable"), "false",
                                     StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else return false;

            }
            catch
            { return false; }
        }
        //
        private void UpdateRemoveButton(DataGridViewCell cell)
        {
            // Disabled first, so every path that does not enable it leaves it off.
            m_btnRemoveProperties.Enabled = false;
            if (cell != null && cell.Value != null)
            {
                string strColumnName = cell.Value.ToString();
                //If it's Virtual Column from External Database, we can delete them.
                if (ClassPropertySettingsUserCtrl.IsVirtualProperty(m_table, strColumnName))
                {
                    m_btnRemoveProperties.Enabled = true;
                    return;
                }

                if (!String.IsNullOrEmpty(strColumnName))
                {
                    //Remove first "*"
                    if (strColumnName.StartsWith("*", StringComparison.CurrentCultureIgnoreCase))
                        strColumnName = strColumnName.Remove(0, 1);

                    // A '*' name of an inherited column fails here because the base table holds
                    // it.
                    if (IsRemovableProperty(strColumnName))
                    {
                        m_btnRemoveProperties.Enabled = true;
                    }
                }
            }
        }
        //
        private void UpdateEditButton(DataGridViewCell cell)
        {
            // Disabled first. The checks run in order: SupportedStandards enables; Substitution,
            // EndConnections, other table attributes and IsEditable false disable; list types
            // enable; acquisition disables; calculated properties enable again at the end, even
            // after acquisition disabled the button.
            m_btnEditProperties.Enabled = false;
            if (cell != null && cell.Value != null)
            {
                string strColumnName = cell.Value.ToString();
                if (!String.IsNullOrEmpty(strColumnName))
                {
                    //Remove first "*"
                    if (strColumnName.StartsWith("*", StringComparison.CurrentCultureIgnoreCase))
                        strColumnName = strColumnName.Remove(0, 1);

                    if (String.Compare(strColumnName, LocalResources.IDS_SupportedStandards, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_btnEditProperties.Enabled = true;
                        return;
                    }
                    if (String.Compare(strColumnName, LocalResources.IDS_Substitution, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_btnEditProperties.Enabled = false;
                        return;
                    }

                    // End connections are not edited here, whatever their column type.
                    if (String.Compare(strColumnName, LocalResources.IDS_EndConnections, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_btnEditProperties.Enabled = false;
                        return;
                    }

                    if (m_table.GetTableAttributeNames().Contains(strColumnName))
                    {
                        //Don't allow editing table attribute.
                        m_btnEditProperties.Enabled = false;
                        return;
                    }
                    else
                    {
                        // test if object is readonly. readonly CLSID_Column attributes will not be editable
                        if (String.Compare(m_table.GetColumnAttribute(strColumnName, "IsEditable"), "false",
                                              StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_btnEditProperties.Enabled = false;
                            return;
                        }
                        // Only pick list, block list, symbol list and end connection types have an
                        // editor here; other types stay disabled.
                        string strColumnType = m_table.GetColumnAttribute(strColumnName, "type");
                        if (!String.IsNullOrEmpty(strColumnType))
                        {
                            if (String.Compare(strColumnType, "PnPPickListType", StringComparison.OrdinalIgnoreCase) == 0 ||
                                String.Compare(strColumnType, "PnPBlockListType", StringComparison.OrdinalIgnoreCase) == 0 ||
                                String.Compare(strColumnType, "PnPSymbolListType", StringComparison.OrdinalIgnoreCase) == 0 ||
                                String.Compare(strColumnType, "PnPEndConnectionType", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_btnEditProperties.Enabled = true;
                            }
                        }

                    }
                    {
                        Project prj = m_Project;
                        // Acquisition properties are edited through the acquisition cell's menu,
                        // not through this button.
                        if ((prj != null) && IsAcquisitionProperty(prj, strColumnName))
                        {
                            m_btnEditProperties.Enabled = false;
                        }
                    }
                    //
                    if (!m_btnEditProperties.Enabled)
                    {
                        // Calculated properties are checked last, so they can still be edited
                        // after an earlier rule disabled the button.
                        if (ClassPropertySettingsUserCtrl.IsCalculatedProperty(m_table, strColumnName))
                        {
                            m_btnEditProperties.Enabled = true;
                        }
                    }
                }
            }
        }
        //
        private void dataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Button states follow the row of the entered cell, whatever column was entered;
                // any error while updating them is ignored.
                DataGridViewCell cell = m_dataGridView[0, e.RowIndex];
                UpdateRemoveButton(cell);
                UpdateEditButton(cell);
            }
            catch (System.Exception) { }
        }
        //
        private void dataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            try
            {
                // Validation is skipped when there is no cell at these indices.
                DataGridViewCell cell = m_dataGridView[e.ColumnIndex, e.RowIndex];

                if (cell == null)
                {
                    return;
                }

                string oldValue = (cell.Value == null) ? "" : cell.Value.ToString();

                // We are not validating the headers.
                if (e.RowIndex < 0)
                    return;

                //Check the length of the edited string for existing property name columns
                if(cell.EditedFormattedValue != null && cell.EditedFormattedValue.ToString().Length > 255)
                {
                    e.Cancel = true;
                    MessageBox.Show(LocalResources.IDS_PS_CELL_VALUE_TOO_LONG, LocalResources.IDS_PS_DLG_CAPTION_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The display name column only gets the length check: read-only or blank input
                // returns here, and any other input reaches the column check below, which returns
                // for every column other than 3.
                if (e.ColumnIndex == 2)//LocalizedDisplayName
                {
                    if (cell.ReadOnly)
                        return;

                    // Empty string is a valid column name.
                    string newValue = (cell.EditedFormattedValue == null) ? "" : cell.EditedFormattedValue.ToString();
                    if (newValue.Trim() == "")
                        return;
                }

                if (e.ColumnIndex != 3)
                    return;

                // Empty text is accepted, and so is text equal to the old value ignoring case, for
                // example "abc" over "ABC".
                string newCellValue = (cell.EditedFormattedValue == null) ? "" : cell.EditedFormattedValue.ToString();

                if (String.IsNullOrEmpty(newCellValue))
                    return;
                if (String.Compare(newCellValue, oldValue, StringComparison.OrdinalIgnoreCase) == 0)
                    return;
                // get the property type from the "Type" cell
                string propertyType = (string)m_dataGridView[3, e.RowIndex].Tag;
                if (String.IsNullOrEmpty(propertyType))
                    return;

                // Acquisition properties are skipped, since their value is an acquisition combo
                // choice rather than a number.
                string strClassName = m_form.m_treeView.SelectedNode.Name;
                if (Autodesk.ProcessPower.PnIDGUIUtil.TagUtil.isPropertyAcquisition(m_dataGridView[0, e.RowIndex].Value.ToString(), strClassName))
                    return;
                //
                //I need validation for double and numberunit and for int
                if ((String.Compare(propertyType, "PnPDoubleType", StringComparison.OrdinalIgnoreCase) == 0) ||
                   (String.Compare(propertyType, "PnPNumberUnitType", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    // Double.TryParse follows the current culture, so the accepted decimal
                    // separator depends on the user's settings; text such as "12 mm" is rejected.
                    double dValue = 0.0;
                    bool bRes = Double.TryParse(newCellValue, out dValue);
                    if (!bRes)
                    {
                        e.Cancel = true;
                        MessageBox.Show(LocalResources.IDS_PS_INVALID_NUMBER, LocalResources.IDS_PS_DLG_CAPTION_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                else if (String.Compare(propertyType, "PnPIntType", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Only whole numbers are accepted; "2.5" or "1e3" is rejected.
                    int nValue = 0;
                    bool bRes = Int32.TryParse(newCellValue, out nValue);
                    if (!bRes)
                    {
                        e.Cancel = true;//Get back to the error message, but with ms updated way of error display
                        MessageBox.Show(LocalResources.IDS_PS_INVALID_NUMBER, LocalResources.IDS_PS_DLG_CAPTION_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
            }
            catch (System.Exception) { }
        }
        //
        public bool CheckForSpecialFields(PnPColumn column, string sType, string sValue1)
        {
            // Works in two modes: with a column it reads the type and value from that column's
            // attributes; with null, used for table attributes, it takes the given type and value.
            // It returns true when it added a grid row itself and false when the caller must add a
            // plain row.
            string sColumnType = sType;
            string sColumnValue = sValue1;
            if (column != null)
                sColumnType = m_table.GetColumnAttribute(column.Name, "type");

            Project prj = m_Project;
            // Acquisition is checked before the type, so an acquisition property always gets the
            // acquisition combo, whatever its declared type.
            if ((prj != null) && (column != null) && IsAcquisitionProperty(prj, column.Name))
            {
                return AcquisitionCombo(column.Name, sColumnType, LocalResources.IDS_ACQ_ACQUISITION);
            }

            // Without a type no special row is built.
            if (String.IsNullOrEmpty(sColumnType))
                return false;

            if (column != null)
                sColumnValue = m_table.GetColumnAttribute(column.Name, "value");

            //
            if (String.Compare(sColumnType, "PnPBooleanType", StringComparison.OrdinalIgnoreCase) == 0 ||
                String.Compare(sColumnType, "PnPClassBooleanType", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return BooleanCombo(sColumnValue);
            }
            else if (String.Compare(sColumnType, "PnPPickListType", StringComparison.OrdinalIgnoreCase) == 0)
            {
                string sPickListType = m_table.GetColumnAttribute(column.Name, "pickListType");
                // A pick list marked with Project.PicklistSymbol is shown from symbol pick lists;
                // other pick lists use the list named by the pickListName attribute.
                if (String.Compare(sPickListType, Project.PicklistSymbol, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return SymbolListCombo(sColumnValue, column.Name);
                }
                else
                {
                    string strPropName = m_table.GetColumnAttribute(column.Name, "pickListName");
                    return PickListCombo(sColumnValue, strPropName);
                }
            }
            else if (String.Compare(sColumnType, "PnPTagFormat", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return TagFormatCombo(sColumnValue, sColumnType);
            }
            else if (String.Compare(sColumnType, "PnPAnnotation", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return StyleNameCombo(sColumnValue, sColumnType);
            }

            // Other types get a plain row from the caller.
            return false;
        }

        //
        public bool BooleanCombo(string sValue)
        {
            // The first three cells are plain text for name, description and display name, and the
            // value slot becomes a combo. The four extra plain cells are added only for table
            // attribute rows, so that their later slots can show empty text; column rows get those
            // slots from the columns' own cell types.
            DataGridViewRow row = new DataGridViewRow();
            row.Cells.Add(new DataGridViewTextBoxCell());
            row.Cells.Add(new DataGridViewTextBoxCell());
            row.Cells.Add(new DataGridViewTextBoxCell());

            DataGridViewComboBoxCell comboBoxCell = new DataGridViewComboBoxCell();
            comboBoxCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
            comboBoxCell.Items.Add(LocalResources.IDS_FALSE);
            comboBoxCell.Items.Add(LocalResources.IDS_TRUE);
            row.Cells.Add(comboBoxCell);

            if (m_bTableAttributes)
            {
                row.Cells.Add(new DataGridViewTextBoxCell());
                row.Cells.Add(new DataGridViewAcquisitionCell());
                row.Cells.Add(new DataGridViewTextBoxCell());
                row.Cells.Add(new DataGridViewTextBoxCell());
            }

            int nRow = m_dataGridView.Rows.Add(row);
            // Tags the value cell so FillTypeColumn and validation see a Boolean. The stored text
            // is compared with "true" ignoring case: "TRUE" selects the true label, while an empty
            // or other value selects false.
            m_dataGridView[3, nRow].Tag = "PnPBooleanType";
            if (String.Compare(sValue, "true", StringComparison.OrdinalIgnoreCase) == 0)
                m_dataGridView[3, nRow].Value = LocalResources.IDS_TRUE;
            else
                m_dataGridView[3, nRow].Value = LocalResources.IDS_FALSE;

            // Always true, since the row is added in every case.
            return true;
        }

        //
        public bool AcquisitionCombo(string sPropName, string sRealType, string sValue)
        {
            // Builds a two-choice combo: acquisition or initialize only. The Tag keeps the
            // column's real data type, so FillTypeColumn still reports that type.
            DataGridViewRow row = new DataGridViewRow();
            row.Cells.Add(new DataGridViewTextBoxCell());
            row.Cells.Add(new DataGridViewTextBoxCell());
            row.Cells.Add(new DataGridViewTextBoxCell());

            DataGridViewComboBoxCell comboBoxCell = new DataGridViewComboBoxCell();
            comboBoxCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
            comboBoxCell.Items.Add(LocalResources.IDS_ACQ_ACQUISITION);
            comboBoxCell.Items.Add(LocalResources.IDS_ACQ_INITIALIZATIONONLY);
            row.Cells.Add(comboBoxCell);
            if (m_bTableAttributes)
            {
                row.Cells.Add(new DataGridViewTextBoxCell());
                row.Cells.Add(new DataGridViewAcquisitionCell());
                row.Cells.Add(new DataGridViewTextBoxCell());
                row.Cells.Add(new DataGridViewTextBoxCell());
            }

            int nRow = m_dataGridView.Rows.Add(row);
            m_dataGridView[3, nRow].Tag = sRealType;
            Project prj = m_Project;
            if (prj == null)
                return false;

            // Only an explicit true selects initialize only; false or no value shows the
            // acquisition label.
            if (prj.GetAcquisitionIsInitializeOnly(new Autodesk.ProcessPower.ProjectManager.Acquisition.PnPObjectProperty(m_strClassName, sPropName)) == true)
                m_dataGridView[3, nRow].Value = LocalResources.IDS_ACQ_INITIALIZATIONONLY;
            else
                m_dataGridView[3, nRow].Value = LocalResources.IDS_ACQ_ACQUISITION;
            //
            //Check the rule if the Acquisition is back
            m_dataGridView[3, nRow].ReadOnly = !IsAcquisitionPropertyExact(prj, sPropName);
            // Read-only when the project reports acquisition but no rule names this exact class
            // and column; such cells are shown grey.
            if (m_dataGridView[3, nRow].ReadOnly)
            {
                m_dataGridView[3, nRow].Style.BackColor = SystemColors.InactiveBorder;
            }
            //

            return true;
        }

        /// <summary>
        /// Starts with a single blank item as its value, so the row is usable even when no pick
        /// list can be loaded.
        /// </summary>
        public bool PickListCombo(string sValue, string sPickListName)
        {
            //
            DataGridViewRow row = new DataGridViewRow();
            row.Cells.Add(new DataGridViewTextBoxCell());
            row.Cells.Add(new DataGridViewTextBoxCell());
            row.Cells.Add(new DataGridViewTextBoxCell());

            DataGridViewComboBoxCell comboBoxCell = new DataGridViewComboBoxCell();
            comboBoxCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
            comboBoxCell.Items.Add(String.Empty);
            comboBoxCell.Value = String.Empty; // Empty
            row.Cells.Add(comboBoxCell);

            if (m_bTableAttributes)
            {
                row.Cells.Add(new DataGridViewTextBoxCell());
                row.Cells.Add(new DataGridViewAcquisitionCell());
                row.Cells.Add(new DataGridViewTextBoxCell());
                row.Cells.Add(new DataGridViewTextBoxCell());
            }

            int nRow = m_dataGridView.Rows.Add(row);
            m_dataGridView[3, nRow].Tag = "PnPPickListType";
            // Without a pick list name, or without a project or loaded 3d project document, the
            // row keeps only the blank choice.
            if (String.IsNullOrEmpty(sPickListName))
                return true;
            //
            Project prj = m_Project;
            if (prj == null)
                return false;
            //
            if (m_form == null || m_form.m_doc3dProject == null)
                return true;
            //
            comboBoxCell.Items.Clear();
            comboBoxCell.Items.Add(String.Empty); // Empty

            PnPPicklistCollection col = prj.Picklists;
            if (col.Contains(sPickListName))
            {
                foreach (Autodesk.ProcessPower.ProjectManager.PnPPicklistItem listItem in col[sPickListName])
                {
                    comboBoxCell.Items.Add(listItem.Value);
                }
            }

            //Select the current setting
            int nCount = comboBoxCell.Items.Count;
            // The stored value is matched ignoring case, so "steel" selects an item "Steel". With
            // no match the cell keeps the blank value.
            for (int i = 0; i < nCount; i++)
            {
                if (String.Compare(comboBoxCell.Items[i].ToString(), sValue, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    m_dataGridView[3, nRow].Value = comboBoxCell.Items[i].ToString();
                    break;
                }
            }

            return true;
        }
        //
        public bool SymbolListCombo(string sValue, string sSymbolListName)
        {
            // Same pattern as PickListCombo, but the items come from a symbol pick list, and no
            // extra cells are ever added.
            DataGridViewRow row = new DataGridViewRow();
            row.Cells.Add(new DataGridViewTextBoxCell());
            row.Cells.Add(new DataGridViewTextBoxCell());
            row.Cells.Add(new DataGridViewTextBoxCell());

            DataGridViewComboBoxCell comboBoxCell = new DataGridViewComboBoxCell();
            comboBoxCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
            comboBoxCell.Items.Add(String.Empty);
            comboBoxCell.Value = String.Empty; // Empty
            row.Cells.Add(comboBoxCell);

            int nRow = m_dataGridView.Rows.Add(row);
            m_dataGridView[3, nRow].Tag = "PnPSymbolListType";
            if (String.IsNullOrEmpty(sSymbolListName))
                return true;
            //
            Project prj = m_Project;
            if (prj == null)
                return true;
            //
            if (m_form == null || m_form.m_doc3dProject == null)
                return true;

            PnPSymbolPicklist symbolPickList = null;
            try
            {
                // The pick list name is derived from the table name and the property name by the
                // helper. A missing list, or one of another type, makes the cast or lookup fail,
                // and the combo keeps only the blank choice.
                String picklistName = Autodesk.ProcessPower.ProjectManager.SymbolPicklists.PnPSymbolPicklistHelper.GetPicklistName(m_table.Name, sSymbolListName);
                symbolPickList = (PnPSymbolPicklist)prj.Picklists[picklistName];
            }
            catch
            {
                symbolPickList = null;
            }
            if (symbolPickList == null || symbolPickList.Count == 0)
                return true;

            foreach (PnPSymbolPicklistItem listItem in symbolPickList)
            {
                comboBoxCell.Items.Add(listItem.Value);
            }

            //Select the current setting
            int nCount = comboBoxCell.Items.Count;
            // The stored value is matched ignoring case; with no match the cell stays blank.
            for (int i = 0; i < nCount; i++)
            {
                if (String.Compare(comboBoxCell.Items[i].ToString(), sValue, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    m_dataGridView[3, nRow].Value = comboBoxCell.Items[i].ToString();
                    break;
                }
            }

            return true;
        }
        //
        private bool TagFormatCombo(string sValue, string sStyleType)
        {
            // The items are ListControlItem entries that pair the stored format name with its
            // localized display name. For table attribute rows, the pattern and example cells are
            // added read-only.
            DataGridViewRow row = new DataGridViewRow();
            row.Cells.Add(new DataGridViewTextBoxCell());
            row.Cells.Add(new DataGridViewTextBoxCell());
            row.Cells.Add(new DataGridViewTextBoxCell());


            DataGridViewComboBoxCell comboBoxCell = new DataGridViewComboBoxCell(); //create free combobox
            //Specify the list item type as well as the display value member and value member
            comboBoxCell.DisplayMember = "DisplayName";
            comboBoxCell.ValueMember = "Value";
            comboBoxCell.Items.Add(string.Empty);
            comboBoxCell.Value = String.Empty; // Empty
            row.Cells.Add(comboBoxCell); //add combobox to cell

            if (m_bTableAttributes)
            {
                row.Cells.Add(new DataGridViewTextBoxCell());
                row.Cells.Add(new DataGridViewAcquisitionCell());
                row.Cells.Add(new DataGridViewTextBoxCell());
                DataGridViewTextBoxCell patternCell = new DataGridViewTextBoxCell();//add ability to edit patern
                patternCell.ReadOnly = true;
                row.Cells.Add(patternCell);
                DataGridViewTextBoxCell exampleCell = new DataGridViewTextBoxCell();
                exampleCell.ReadOnly = true;
                row.Cells.Add(exampleCell);
            }

            int nRow = m_dataGridView.Rows.Add(row);
            // The value cell's Tag keeps the type string that CellEndEdit writes back with the
            // attribute.
            m_dataGridView[3, nRow].Tag = sStyleType; // we use this data to persist the datatype in the table.

            StringCollection listTagFormats = null;

            bool bRes = false;
            if (m_Project.DataLinksManager != null)
            {
                string sClassName = null;
                // Both branches pick the last hierarchy entry, which is the selected class: for
                // [Piping, Pipe, Elbow] the formats of Elbow are loaded. An empty list loads
                // nothing.
                if (m_sClassNamesInHierarchy.Count > 1)
                {
                    sClassName = m_sClassNamesInHierarchy[m_sClassNamesInHierarchy.Count - 1];
                }
                else if (m_sClassNamesInHierarchy.Count == 1)
                {
                    sClassName = m_sClassNamesInHierarchy[0];
                }
                if (sClassName != null)
                    listTagFormats = m_Project.GetTagFormats(sClassName, true);

                if (listTagFormats != null && listTagFormats.Count > 0)
                    bRes = true;

            }

            if (bRes == true)
            {
                foreach (string sName in listTagFormats)
                {
                    if (!String.IsNullOrEmpty(sName))
                    {
                        String localizedName = String.Empty;
                        PlantProject plantProject = PlantApplication.CurrentProject;

                        // If the project has no string table, the localized name stays empty; if
                        // the table has no entry, the format name itself is shown.
                        AppStringTableReader localization = plantProject?.GetStringTableReader();

                        if (localization != null)
                        {
                            if (!localization.FindLocalizedString(AppStringTableReader.StringTableType.TagFormat, sName, ref localizedName))
                            {
                                localizedName = sName;
                            }
                        }

                        comboBoxCell.Items.Add(new ListControlItem(sName, localizedName));
                    }
                }

                //Select the current setting
                int nCount = comboBoxCell.Items.Count;
                // Compares each item's text with the stored value ignoring case; the matching text
                // becomes the cell value.
                for (int i = 0; i < nCount; i++)
                {
                    if (String.Compare(comboBoxCell.Items[i].ToString(), sValue, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_dataGridView[3, nRow].Value = comboBoxCell.Items[i].ToString();
                        break;
                    }
                }
            }

            // Always true, so the caller never adds a second row for a tag format.
            return true;
        }

        //!Helper method to clear the cache from the Part repository
        private void ClearPropertyNamesCacheFromPartRepository(string partType)
        {
            // Only piping projects keep a part repository; other projects return at once.
            var project = m_Project as PipingProject;

            if (project == null)
            {
                return;
            }

            var manager = project.DataLinksManager3d;
            if (manager != null)
            {
                var repository = manager.ProjectPartsRepository;
                if (repository != null){
                    // Drops the cached property names of this part type, so a newly added column
                    // is seen on the next read.
                    repository.ClearPartPropertyCache(partType);
                }
            }
        }

        //!<button to open a dialog to set up a new property for the current part type class
        private void m_btnAddProperty_Click(object sender, EventArgs e)
        {
            // Exclusive use of the project is required before the table changes; on refusal
            // nothing happens.
            if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
            {
                return;
            }
            AddPropertyDlg dlg = new AddPropertyDlg(m_form, m_table, false, false);

            DialogResult dr = DialogResult.Cancel;
            // Shown modally and then closed and disposed explicitly. Only an OK result changes
            // anything here.
            dr = Application.ShowModalDialog(this, dlg);
            dlg.Close();
            dlg.Dispose();
            if (dr == DialogResult.OK)
            {
                ((PipingProject)m_Project).HasNewlyAddedProperty = true;
                
                // The cache is cleared before the rebuild, so the refresh and later readers see
                // the new column.
                ClearPropertyNamesCacheFromPartRepository(m_table.Name);
                
                RefreshProperties(m_selectTreeNode);
                m_form.m_bDatabase3dModified = true;
                FillTypeColumn();
                UpdateTagFormatButtons(); //Enable TagFormatNumberingRuleButton to allow user to update TagFormatCounter
            }
        }

        private bool isDefaultReducerAnnotationStyle(String name)
        {
            // Exact, case-sensitive names; Modify annotation uses this check to block renaming of
            // these five styles.
            var Defaults = new StringCollection();
            Defaults.Add("Adjacent Pipe Reducer Style");
            Defaults.Add("Adjacent Pipe Reducer ISO Style");
            Defaults.Add("Fixed Reducer Style");
            Defaults.Add("Flow Based Reducer Style");
            Defaults.Add("Large By Small Reducer Style");
            if (Defaults.Contains(name))
                return true;
            return false;
        }

        //!<fill the tag format list from the dataGrid
        private void FillListBoxTag()
        {
            // Rebuilt from the grid, so the list matches the tag format value cell of the last
            // rebuild.
            m_listBoxTag.Items.Clear();
            string sValueType = "PnPTagFormat";


            for (int i=0; i < m_dataGridView.RowCount; i++)
            {

                DataGridViewCell cell = m_dataGridView[3, i]; //get the cell which hold the value column
                if ((cell != null) && (cell.Tag != null) && (!String.IsNullOrEmpty((string)cell.Tag)))
                {
                    // Only the first tag format row is used: blank items are skipped and the
                    // method returns after copying it.
                    if (String.Compare((string)cell.Tag, sValueType, StringComparison.Ordinal) == 0)
                    {
                        DataGridViewComboBoxCell valueCell = (DataGridViewComboBoxCell)cell;
                        if (valueCell == null) break;

                        for (int j = 0; j < valueCell.Items.Count; j++)
                        {
                            object myType = valueCell.Items[j];
                            if (myType != null && !String.IsNullOrEmpty(myType.ToString()))
                            {
                                m_listBoxTag.Items.Add(myType);
                            }
                        }
                        return;
                    }
                }
            }
        }
        //!<add the newly created tag format to the dataGrid
        private void AddNewlyCreatedFormatToDataGrid(string sNewFormat)
        {
            // Needs a selected list entry; OnNewTagStyle selects the new format just before
            // calling this.
            if (String.IsNullOrEmpty(sNewFormat))
                return;
            
            if (m_listBoxTag.SelectedIndex == -1)
                return;

            int i;
            for (i = 0; i < m_dataGridView.Rows.Count; i++)
            {
                // Finds the row whose name cell is "TagFormatName"; if no such row exists, nothing
                // is changed.
                if (m_dataGridView[0,i].Value.ToString() ==  "TagFormatName")
                    break;
            }

            if (i >= m_dataGridView.Rows.Count )
                return;
            DataGridViewComboBoxCell valueCell = (DataGridViewComboBoxCell)m_dataGridView[3,i];
            // Duplicates are not added to the combo.
            if (!valueCell.Items.Contains(sNewFormat))
                valueCell.Items.Add(sNewFormat);

            // Two items means the blank entry plus the new format, so the new format becomes the
            // value and is written to the table at once. With more formats already present, the
            // current choice is kept.
            if(valueCell.Items.Count == 2) // because one must be none and the new one is what we want
            {
                valueCell.Value = sNewFormat;
                m_table.SetTableAttribute("TagFormatName", sNewFormat, "PnPTagFormat");
            }
        }
        //!<remove the newly deleted tag format from the dataGrid
        public void DeleteTagFormatFromDataGrid(string tagFormat)
        {
            // Formats still in use are left in the combo.
            if (BaseStyleControl.IsStyleInUse(tagFormat, StyleType.TagFormat, false, false))
            {
                return;
            }

            int i;
            for (i = 0; i < m_dataGridView.Rows.Count; i++)
            {
                if (m_dataGridView[0, i].Value.ToString() == "TagFormatName")
                    break;
            }

            if (i >= m_dataGridView.Rows.Count)
                return;
            DataGridViewComboBoxCell valueCell = (DataGridViewComboBoxCell)m_dataGridView[3, i];
            // Removes the matching item from the "TagFormatName" row's combo; the table attribute
            // is not changed here.
            valueCell.Items.Remove(tagFormat);
        }

        private void Class3dPropertySettingsUserCtrl_Resize(object sender, EventArgs e)
        {
            // The tag box takes 45% of the control's width and the annotation box the rest of the
            // properties width, less an 8 pixel gap. For example, a width of 800 and a properties
            // box of 780 give 360 and 780 - 360 - 8 = 412.
            this.m_groupBoxTag.Size = new System.Drawing.Size((int)(this.Size.Width * 0.45), this.m_groupBoxTag.Size.Height);
            this.m_groupBoxAnn.Size = new System.Drawing.Size(this.m_groupBoxProperties.Width - this.m_groupBoxTag.Width - 8, this.m_groupBoxAnn.Size.Height);
            // Both boxes sit 8 pixels below the properties box, side by side.
            this.m_groupBoxTag.Location = new System.Drawing.Point(this.m_groupBoxProperties.Location.X,
                                         m_groupBoxProperties.Height + m_groupBoxProperties.Location.Y + 8);
            this.m_groupBoxAnn.Location = new System.Drawing.Point(this.m_groupBoxTag.Location.X + this.m_groupBoxTag.Width + 8, this.m_groupBoxTag.Location.Y);
        }

        private string GetSourcePropertyString(string sClsName, string sPropName)
        {
            // Non-acquisition properties show the none label; acquisition properties show the
            // source property of their definition, or the none label when no definition is found.
            string sSource = LocalResources.IDS_ACQUISITION_NONE;
            {
                Project prj = m_Project;
                if (IsAcquisitionProperty(prj, sPropName))
                {
                    Autodesk.ProcessPower.ProjectManager.Acquisition.PnPAcquisitionDefinition acqDef = Autodesk.ProcessPower.DataGrid.AcPpDataGrid.GetAcqDefFromClassName(prj, sClsName, sPropName);
                    if (acqDef != null)
                        sSource = acqDef.SourceProperty.ToString();
                }
            }
            return sSource;
        }

        //
        private bool RefreshProperties(TreeNode nodeSelected)
        {
            // Edit handlers are detached while rows are rebuilt, so no edit started or ended
            // meanwhile asks for exclusive mode or writes cell values back to the table.
            m_dataGridView.CellBeginEdit -= new DataGridViewCellCancelEventHandler(dataGridView_CellBeginEdit);
            m_dataGridView.CellEndEdit -= new DataGridViewCellEventHandler(dataGridView_CellEndEdit);
            try
            {
                return RefreshProperties2(nodeSelected);
            }
            finally
            {
                // Runs even when the rebuild fails. It clears the read-only state a refused
                // CellBeginEdit may have set, then reattaches both handlers.
                if (m_dataGridView.ReadOnly)
                    m_dataGridView.ReadOnly = false;
                m_dataGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(dataGridView_CellBeginEdit);
                m_dataGridView.CellEndEdit += new DataGridViewCellEventHandler(dataGridView_CellEndEdit);
            }
        }
        //
        private bool RefreshProperties2(TreeNode nodeSelected)
        {
            try
            {
                // Allows editing again for the new rows.
                m_dataGridView.ReadOnly = false;

                // The class-definitions root has no table: the preview, annotation and tag boxes
                // are disabled, and false tells Initialize to stop.
                if (String.Compare(nodeSelected.Text, LocalResources.IDS_PS_TREENODE_PLANT3D_CLASS_DEFINITIONS,
                    StringComparison.OrdinalIgnoreCase) == 0)
                {
                    m_groupBox.Text = LocalResources.IDS_PS_TREENODE_PLANT3D_CLASS_DEFINITIONS;

                    m_AnnStyleName = String.Empty;
                    m_listBoxTag.Items.Clear();
                    m_GroupBoxGraphical.Enabled = false;
                    m_groupBoxAnn.Enabled = false;
                    m_groupBoxTag.Enabled = false;

                    return false;
                }
                else
                {
                    m_GroupBoxGraphical.Enabled = true;
                    m_groupBoxAnn.Enabled = true;
                    m_groupBoxTag.Enabled = true;
                }

                //
                m_table = (PnPTable)nodeSelected.Tag;
                if (m_table == null)
                {
                    return false;
                }
                //
                m_dataGridView.Rows.Clear();

                m_dataGridView.Show();
                m_btnAddProperty.Show();
                m_btnEditProperties.Show();
                m_btnRemoveProperties.Show();
                m_btnMapProperties.Show();

                //
                PlantProject plantProject = PlantApplication.CurrentProject;
                string localizedName = String.Empty;

                AppStringTableReader localization = plantProject?.GetStringTableReader();

                // The localized table name is used in the group box title when one exists;
                // otherwise the table name itself.
                localization?.FindLocalizedString(AppStringTableReader.StringTableType.Property, m_table.Name, ref localizedName);

                var finalName = !String.IsNullOrEmpty(localizedName) ? localizedName : m_table.Name;

                m_groupBox.Text = String.Format(LocalResources.IDS_PS_CLASS_PROPERTY_PANEL_GROUPBOX_TEXT, finalName);
                //
                int nCount = m_table.AllColumns.Count;
                StringCollection colTableAttrNames = m_table.GetTableAttributeNames();
                int nTblAttsCount = colTableAttrNames.Count;
                // A table with neither columns nor attributes ends the rebuild with false.
                if ((nCount + nTblAttsCount) < 1)
                {
                    return false;
                }
                m_dataGridView.Columns[(int)colType.ePropName].DefaultCellStyle.BackColor = SystemColors.InactiveBorder;
                m_dataGridView.AllowUserToResizeRows = false;
                m_dataGridView.EditMode = DataGridViewEditMode.EditOnEnter;

                TreeNode node = nodeSelected;
                m_sClassNamesInHierarchy = new StringCollection();
                m_sClassNamesInHierarchy.Clear();

                // Walks up from the selected node, inserting each name at the front, and stops
                // below the class-definitions root. For example, root > Piping > Pipe gives
                // [Piping, Pipe].
                while (true)
                {
                    if (node == null)
                        break;
                    m_sClassNamesInHierarchy.Insert(0, node.Name);
                    if (node.Parent == null || node.Parent.Text == LocalResources.IDS_PS_TREENODE_PLANT3D_CLASS_DEFINITIONS)
                        break;
                    node = node.Parent; // get parent node
                }
                //
                PnPColumn column = null;

                string sPropName = String.Empty;
                string sPropDesc = String.Empty;
                string sPropDisplayName = String.Empty;
                string sPropValue = String.Empty;
                string sDataType = String.Empty;

                Project prj = m_Project;
                if (prj == null)
                    return false;

                int nRow = -1;
                // Decides whether area visibility is read from this table's own column attributes.
                bool isArea = IsAreaColumnEditable(m_table.Name);
                // For each column in the database create a row
                for (int i = 0; i < nCount; i++)
                {
                    column = m_table.AllColumns[i];
                    if (column == null) { continue; }
                    //
                    sPropName = column.Name;
                    // System columns, unnamed columns, the AcquisitionProperties column and
                    // flag-type columns get no row.
                    if (String.IsNullOrEmpty(sPropName) ||
                       (column.IsSystem == true) || (String.Compare(sPropName, "AcquisitionProperties", StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        continue;
                    }

                    sDataType = m_table.GetColumnAttribute(sPropName, "type");
                    if (!String.IsNullOrEmpty(sDataType) && (String.Compare(sDataType, "PnPFlagType", StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        continue;
                    }

                    // nRow is advanced before the row exists. Combo builders append their own row
                    // and other types get a blank one; both land at index nRow because rows are
                    // only appended.
                    nRow++; // next row
                    bool bSpecialType = CheckForSpecialFields(column, string.Empty, string.Empty);
                    if (!bSpecialType)
                        m_dataGridView.Rows.Add();

                    // Show * in front of readonly Column Name struct & columns
                    string sShowReadOnlyTagName = String.Empty;
                    bool bDBColumns = false;
                    // Columns in AllColumns but not in this table's own Columns come from a base
                    // table; they get a '*' prefix that every handler strips again.
                    if (!m_table.Columns.Contains(sPropName))
                    {
                        bDBColumns = true;
                        sShowReadOnlyTagName = "*";
                        sShowReadOnlyTagName += sPropName;
                    }
                    else
                    {
                        sShowReadOnlyTagName = sPropName;
                    }

                    m_dataGridView[(int)colType.ePropName,
                                          nRow].Value = sShowReadOnlyTagName;

                    sPropDesc = m_table.GetColumnAttribute(sPropName, "description");
                    m_dataGridView[(int)colType.ePropDesc, nRow].Value = sPropDesc;

                    string sClsName = m_dataGridView[0, nRow].Value.ToString();
                    DataGridViewAcquisitionCell cell = null;
                    // this should be set as true only for Acquisition property
                    cell = m_dataGridView[5, nRow] as DataGridViewAcquisitionCell;
                    if (cell != null)
                    {
                        cell.Value = GetSourcePropertyString(m_strClassName, sPropName);
                    }

                    // An acquisition property's description is read-only and shown grey.
                    if (IsAcquisitionProperty(m_Project, sPropName))
                    {
                        m_dataGridView[1, nRow].ReadOnly = true;
                        m_dataGridView[1, nRow].Style.BackColor = SystemColors.InactiveBorder;
                    }
                    //
                    if (String.Compare(m_table.GetColumnAttribute(sPropName, "isReadOnly"), "true", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_dataGridView[(int)colType.ePropReadOnly, nRow].Value = true;
                    }
                    else
                    {
                        m_dataGridView[(int)colType.ePropReadOnly, nRow].Value = false;
                    }

                    // Defaults to hidden. Area tables read their own attribute; an inherited
                    // column takes the attribute from the first base table that both contains it
                    // and accepts area editing, walking further up past bases that only contain
                    // it. For example, a column of an EngineeringItems base shows that table's
                    // setting.
                    string isHiddenInAreaView = "true";
                    if (isArea)
                    {
                        isHiddenInAreaView = m_table.GetColumnAttribute(sPropName, "isHiddenInAreaView");
                    }
                    else if (bDBColumns)
                    {
                        PnPTable baseTable = m_table;
                        while (true)
                        {
                            baseTable = baseTable.BaseTable;
                            if (baseTable == null)
                                break;
                            if (!baseTable.Columns.Contains(sPropName))
                                continue;
                            if (IsAreaColumnEditable(baseTable.Name))
                            {
                                isHiddenInAreaView = baseTable.GetColumnAttribute(sPropName, "isHiddenInAreaView");
                                break;
                            }
                        }
                    }
                    // The grid shows visibility, so a hidden value of "true" unticks the box and
                    // anything else ticks it.
                    if (String.Compare(isHiddenInAreaView, "true", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_dataGridView[(int)colType.ePropVisibleInDatatManagerAreaView, nRow].Value = false;
                    }
                    else
                    {
                        m_dataGridView[(int)colType.ePropVisibleInDatatManagerAreaView, nRow].Value = true;
                    }

                    // Same inversion for the object view flag isHidden.
                    if (String.Compare(m_table.GetColumnAttribute(sPropName, "isHidden"), "true",
                                          StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_dataGridView[(int)colType.ePropVisibleInDataManagerObjectView, nRow].Value = false;
                    }
                    else
                    {
                        m_dataGridView[(int)colType.ePropVisibleInDataManagerObjectView, nRow].Value = true;
                    }

                    sPropDisplayName = String.Empty;
                    String localizedPropName = String.Empty;

                    // The localized display name comes first; the displayName attribute is the
                    // fallback. An empty result leaves the cell blank.
                    if (prj != null && prj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.Property, m_table.Name, sPropName, ref localizedPropName))
                    {
                        sPropDisplayName = localizedPropName;
                    }
                    else
                    {
                        sPropDisplayName = m_table.GetColumnAttribute(sPropName, PnPDatabase.DisplayNameAttribute);
                    }


                    if (!String.IsNullOrEmpty(sPropDisplayName))
                    {
                        m_dataGridView[(int)colType.ePropDisplayName, nRow].Value = sPropDisplayName;
                    }

                    //
                    if (!bSpecialType)
                    {
                        // Plain rows get their Tag from the declared type. A stored value is shown
                        // only when it parses for int and double types, so "12a" on an int column
                        // leaves the cell blank while keeping the int Tag.
                        sPropValue = m_table.GetColumnAttribute(sPropName, "value");

                        if (!String.IsNullOrEmpty(sDataType) && sDataType.StartsWith("PnP", true, null))
                        {
                            if (String.Compare(sDataType, "PnPIntType", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_dataGridView[(int)colType.ePropValue, nRow].Tag = sDataType;
                                if (!String.IsNullOrEmpty(sPropValue))
                                {
                                    int value = 0;
                                    if (Int32.TryParse(sPropValue, out value))
                                    {
                                        m_dataGridView[(int)colType.ePropValue, nRow].Value = sPropValue;
                                    }
                                }
                            }
                            else if (String.Compare(sDataType, "PnPDoubleType", StringComparison.OrdinalIgnoreCase) == 0 ||
                                     String.Compare(sDataType, "PnPNumberUnitType", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_dataGridView[(int)colType.ePropValue, nRow].Tag = sDataType;
                                if (!String.IsNullOrEmpty(sPropValue))
                                {
                                    double value = 0.0;
                                    if (Double.TryParse(sPropValue, out value))
                                    {
                                        m_dataGridView[(int)colType.ePropValue, nRow].Value = sPropValue;
                                    }
                                }
                            }
                            else if (String.Compare(sDataType, "PnPBooleanType", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // Boolean values are stored as real bool values in the cell, not
                                // as text.
                                m_dataGridView[(int)colType.ePropValue, nRow].Tag = sDataType;
                                if (!String.IsNullOrEmpty(sPropValue))
                                {
                                    if (String.Compare(sPropValue, "true", StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        m_dataGridView[(int)colType.ePropValue, nRow].Value = true;
                                    }
                                    else
                                    {
                                        m_dataGridView[(int)colType.ePropValue, nRow].Value = false;
                                    }
                                }
                            }
                            else
                            {
                                // Other PnP types, and types without the PnP prefix, are tagged as
                                // strings, so validation does not check their values.
                                m_dataGridView[(int)colType.ePropValue, nRow].Tag = "PnPStringType";
                                if (!String.IsNullOrEmpty(sPropValue))
                                {
                                    m_dataGridView[(int)colType.ePropValue, nRow].Value = sPropValue;
                                }
                            }
                        }
                        else
                        {
                            m_dataGridView[(int)colType.ePropValue, nRow].Tag = "PnPStringType";
                            if (!String.IsNullOrEmpty(sPropValue))
                            {
                                m_dataGridView[(int)colType.ePropValue, nRow].Value = sPropValue;
                            }
                        }
                        //
                    }
                }
                //

                if (IsAreaColumnEditable(m_table.Name))
                {
                    m_bEnableVisibleAreaCheckBox = true;
                }
                else
                {
                    m_bEnableVisibleAreaCheckBox = false;
                }

                // Runs before the attribute rows are added, so every row here still has the
                // column's disable-checkbox cell in slot 7; attribute rows added later use text
                // cells there.
                nCount = m_dataGridView.Rows.Count;
                for (int i = 0; i < nCount; i++)
                {
                    ((DataGridViewDisableCheckBoxCell)m_dataGridView[7, i]).Enabled = m_bEnableVisibleAreaCheckBox;
                }

                // The column as a whole is also locked when area editing is not allowed.
                m_dataGridView.Columns[7].ReadOnly = !m_bEnableVisibleAreaCheckBox;

                //
                m_nTableAttStartIndex = m_dataGridView.RowCount;
                //
                string sTableAttrName = String.Empty;
                // Both flags start false on each rebuild and are set only when a matching
                // attribute type is found below.
                m_bTagFormatPropertySupported = false;
                m_bAnnStylePropertySupported = false;
                // For each table attribute create a row
                for (int i = 0; i < nTblAttsCount; i++)
                {
                    sTableAttrName = colTableAttrNames[i];

                    if (!String.IsNullOrEmpty(sTableAttrName))
                    {
                        sDataType = m_table.GetTableAttributeType(sTableAttrName);
                        if (String.Compare(sDataType, "PnPAnnotation", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_bAnnStylePropertySupported = true;
                        }
                        else if (String.Compare(sDataType, "PnPTagFormat", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_bTagFormatPropertySupported = true;
                        }


                        sPropValue = String.Empty;

                        string localizedAttrName = String.Empty;

                        // The table's display name prefers its localized string; the stored
                        // attribute value is the fallback.
                        if (sTableAttrName.Equals("DisplayName"))
                        {
                            if (prj != null && prj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.Property, m_table.Name, ref localizedAttrName))
                            {
                                sPropValue = localizedAttrName;
                            }
                            else
                            {
                                sPropValue = m_table.GetTableAttributeValue(sTableAttrName);
                            }
                        }
                        else
                        {
                            sPropValue = m_table.GetTableAttributeValue(sTableAttrName);
                        }
                        //Hack: the bitwise flag value is made editable by proxy through an addition field called
                        //"SuppportedStandards" - we need to generate a pseudo row for it using the original table name
                        //:BitwiseFlagValue() - we also know we will embed this line between the original rows, so we 
                        //also need to increment the row counter
                        bool bSuppStdsRow = (String.Compare(sTableAttrName, BITWISEFLAGVALUE, StringComparison.OrdinalIgnoreCase) == 0);
                        // For example, with attributes [DisplayName, BitwiseFlagValue] and the
                        // start index at 20, row 20 is DisplayName, row 21 the Substitution row,
                        // and row 22 the flags row labeled SupportedStandards.
                        if (bSuppStdsRow)
                        {
                            nRow++;
                            AddSubstitutionRow(sPropValue, nRow);
                        }

                        nRow++;
                        // Makes the combo builders add the extra plain cells, and is switched off
                        // right after so column rows built later do not get them.
                        m_bTableAttributes = true;

                        bool bSpecialType = CheckForSpecialFields(null, sDataType, sPropValue);
                        //

                        m_bTableAttributes = false;
                        if (bSpecialType)
                        {
                            // Rows built by CheckForSpecialFields show the raw attribute name.
                            m_dataGridView[(int)colType.ePropName, nRow].Value = sTableAttrName;
                        }
                        else
                        {
                            // Nine plain text cells, one per column, so the empty strings set
                            // below fit every slot.
                            DataGridViewRow row = new DataGridViewRow();
                            for (int j = 0; j <= (int)colType.ePropVisibleInDataManagerObjectView; j++)
                                row.Cells.Add(new DataGridViewTextBoxCell());

                            m_dataGridView.Rows.Add(row);
                            m_dataGridView[(int)colType.ePropName, nRow].Value = (bSuppStdsRow ? LocalResources.IDS_SupportedStandards : sTableAttrName);
                            // The displayName attribute keeps its own Tag, so CellEndEdit can tell
                            // it apart by type.
                            if (String.Compare(sDataType, "PnPClassDisplayName", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_dataGridView[(int)colType.ePropValue, nRow].Value = sPropValue;
                                m_dataGridView[(int)colType.ePropValue, nRow].Tag = "PnPClassDisplayName";
                            }
                            else if (String.Compare(sDataType, "PnPClassFlagType", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                //read as uint
                                uint nValue = 0;
                                // Flags are shown as an unsigned number and edited only through
                                // the SupportedStandards editor: text that does not parse, such as
                                // "abc", is shown as "0", and the cell is read-only.
                                if (!UInt32.TryParse(sPropValue, out nValue))
                                {
                                    nValue = 0;
                                }
                                m_dataGridView[(int)colType.ePropValue, nRow].Value = nValue.ToString();
                                m_dataGridView[(int)colType.ePropValue, nRow].Tag = "PnPClassFlagType";
                                m_dataGridView[(int)colType.ePropValue, nRow].ReadOnly = true;
                                m_dataGridView[(int)colType.ePropValue, nRow].Style.BackColor = SystemColors.InactiveBorder;
                            }
                            else
                            {
                                m_dataGridView[(int)colType.ePropValue, nRow].Value = sPropValue;
                                m_dataGridView[(int)colType.ePropValue, nRow].Tag = "PnPClassStringType";
                            }
                        }
                        // Every cell of an attribute row except the value is read-only and grey,
                        // with empty text where a check box would be.
                        m_dataGridView[(int)colType.ePropDesc, nRow].ReadOnly = true;
                        m_dataGridView[(int)colType.ePropDesc, nRow].Style.BackColor = SystemColors.InactiveBorder;
                        m_dataGridView[(int)colType.ePropDisplayName, nRow].ReadOnly = true;
                        m_dataGridView[(int)colType.ePropDisplayName, nRow].Style.BackColor = SystemColors.InactiveBorder;
                        m_dataGridView[(int)colType.ePropReadOnly, nRow].Value = "";
                        m_dataGridView[(int)colType.ePropReadOnly, nRow].ReadOnly = true;
                        m_dataGridView[(int)colType.ePropReadOnly, nRow].Style.BackColor = SystemColors.InactiveBorder;
                        m_dataGridView[(int)colType.ePropAcquisition, nRow].Value = "";
                        m_dataGridView[(int)colType.ePropAcquisition, nRow].ReadOnly = true;
                        m_dataGridView[(int)colType.ePropAcquisition, nRow].Style.BackColor = SystemColors.InactiveBorder;
                        m_dataGridView[(int)colType.ePropVisibleInDatatManagerAreaView, nRow].Value = "";
                        m_dataGridView[(int)colType.ePropVisibleInDatatManagerAreaView, nRow].ReadOnly = true;
                        m_dataGridView[(int)colType.ePropVisibleInDatatManagerAreaView, nRow].Style.BackColor = SystemColors.InactiveBorder;
                        m_dataGridView[(int)colType.ePropVisibleInDataManagerObjectView, nRow].Value = "";
                        m_dataGridView[(int)colType.ePropVisibleInDataManagerObjectView, nRow].ReadOnly = true;
                        m_dataGridView[(int)colType.ePropVisibleInDataManagerObjectView, nRow].Style.BackColor = SystemColors.InactiveBorder;
                    }
                }
            }
            catch (System.Exception) { }
            //
            return true;
        }
        //
        private void AddSubstitutionRow(string sValue, int nRowIndex)
        {
            uint nFlags;
            // Text that does not parse counts as no flags. Bit 0 selects the Boolean choice: "5"
            // gives True and "4" gives False.
            if (!UInt32.TryParse(sValue, out nFlags))
            {
                nFlags = 0;
            }
            bool bAllowsSubstitution = ((nFlags & 1u) != 0);
            // Appends the row at nRowIndex, which the caller has advanced to the next free index.
            // m_bTableAttributes is false here, so the later slots come from the column cell
            // types.
            BooleanCombo(bAllowsSubstitution.ToString());
            m_dataGridView[(int)colType.ePropName, nRowIndex].Value = LocalResources.IDS_Substitution;
            m_dataGridView[(int)colType.ePropDesc, nRowIndex].ReadOnly = true;
            m_dataGridView[(int)colType.ePropDesc, nRowIndex].Style.BackColor = SystemColors.InactiveBorder;
            m_dataGridView[(int)colType.ePropDisplayName, nRowIndex].ReadOnly = true;
            m_dataGridView[(int)colType.ePropDisplayName, nRowIndex].Style.BackColor = SystemColors.InactiveBorder;
            m_dataGridView[(int)colType.ePropAcquisition, nRowIndex].Value = "";
            m_dataGridView[(int)colType.ePropAcquisition, nRowIndex].ReadOnly = true;
            m_dataGridView[(int)colType.ePropAcquisition, nRowIndex].Style.BackColor = SystemColors.InactiveBorder;
            // The check box cells are replaced by text cells so that the empty, read-only text can
            // be shown.
            m_dataGridView[(int)colType.ePropReadOnly, nRowIndex] = new DataGridViewTextBoxCell();
            m_dataGridView[(int)colType.ePropReadOnly, nRowIndex].Value = "";
            m_dataGridView[(int)colType.ePropReadOnly, nRowIndex].ReadOnly = true;
            m_dataGridView[(int)colType.ePropReadOnly, nRowIndex].Style.BackColor = SystemColors.InactiveBorder;
            m_dataGridView[(int)colType.ePropVisibleInDatatManagerAreaView, nRowIndex] = new DataGridViewTextBoxCell();
            m_dataGridView[(int)colType.ePropVisibleInDatatManagerAreaView, nRowIndex].Value = "";
            m_dataGridView[(int)colType.ePropVisibleInDatatManagerAreaView, nRowIndex].ReadOnly = true;
            m_dataGridView[(int)colType.ePropVisibleInDatatManagerAreaView, nRowIndex].Style.BackColor = SystemColors.InactiveBorder;
            m_dataGridView[(int)colType.ePropVisibleInDataManagerObjectView, nRowIndex] = new DataGridViewTextBoxCell();
            m_dataGridView[(int)colType.ePropVisibleInDataManagerObjectView, nRowIndex].Value = "";
            m_dataGridView[(int)colType.ePropVisibleInDataManagerObjectView, nRowIndex].ReadOnly = true;
            m_dataGridView[(int)colType.ePropVisibleInDataManagerObjectView, nRowIndex].Style.BackColor = SystemColors.InactiveBorder;
        }
        //
        private void CheckRemoveAndEditButton()
        {
            try
            {
                m_btnRemoveProperties.Enabled = false;
                m_btnEditProperties.Enabled = false;
                //
                DataGridViewCell cell = m_dataGridView.CurrentCell;
                if (cell == null) return;
                //
                string sName = cell.Value.ToString();
                if (!m_table.Columns.Contains(sName)) return;
                //
                string sNewCreation = m_table.GetColumnAttribute(sName, "isNewCreation");
                string sDataType = m_table.GetColumnAttribute(sName, "type");
                if (sNewCreation != null && String.Compare(sNewCreation, "true", StringComparison.Ordinal) == 0 && m_table.Rows.Count == 0)
                {
                    m_btnRemoveProperties.Enabled = true;
                }
                if (sDataType != null &&
                    String.Compare(sDataType, "PnPStringType", StringComparison.OrdinalIgnoreCase) != 0 &&
                    String.Compare(sDataType, "PnPIntType", StringComparison.OrdinalIgnoreCase) != 0 &&
                    String.Compare(sDataType, "PnPBooleanType", StringComparison.OrdinalIgnoreCase) != 0 &&
                    String.Compare(sDataType, "PnPNumberUnitType", StringComparison.OrdinalIgnoreCase) != 0 &&
                    String.Compare(sDataType, "PnPDoubleType", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    m_btnEditProperties.Enabled = true;
                }
            }
            catch (System.Exception) { }
        }
        //
        private void m_dataGridView_CurrentCellChanged(object sender, EventArgs e)
        {
        }
        //
        private void m_btnRemoveProperties_Click(object sender, EventArgs e)
        {
            // Exclusive use of the project is required before a column is removed.
            if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
            {
                return;
            }
            RemoveProperty();
        }
        //
        private void RemoveProperty()
        {
            try
            {
                DataGridViewCell currentCell = m_dataGridView.CurrentCell;
                if (currentCell == null) return;

                // Uses the name cell of the current row, whatever column is current.
                DataGridViewCell cell = m_dataGridView[0, currentCell.RowIndex];
                if (cell == null || cell.Value == null) return;

                string colName = cell.Value.ToString();
                if (colName[0] == '*')
                    colName = colName.Remove(0, 1);

                PipingProject proj = m_Project as PipingProject;
                if (proj != null)
                {
                    // A property that any color scheme uses for its color or layer cannot be
                    // removed; names are compared exactly, case included.
                    foreach (string scheme in proj.GetAllSchemes())
                    {
                        string prop = string.Empty;
                        proj.GetColorByProp(scheme, ref prop);
                        if (string.Equals(colName, prop))
                        {
                            MessageBox.Show(LocalResources.IDS_WRN_DELETE_PROPERTY_INUSE_INSCHEMES, LocalResources.IDS_WRN_DELETE_PROPERTY_TITLE, MessageBoxButtons.OK);
                            return;
                        }
                        proj.GetLayerByProp(scheme, ref prop);
                        if (string.Equals(colName, prop))
                        {
                            MessageBox.Show(LocalResources.IDS_WRN_DELETE_PROPERTY_INUSE_INSCHEMES, LocalResources.IDS_WRN_DELETE_PROPERTY_TITLE, MessageBoxButtons.OK);
                            return;
                        }
                    }
                }

                Project prj = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("Piping");
                
                // The confirmation names the property by its localized name, or by its column name
                // when there is none.
                String localizedName = String.Empty;

                if (prj != null)
                {
                    prj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.Property, m_table.Name, colName, ref localizedName);
                }
                String displayName = String.Empty;
                if (!String.IsNullOrEmpty(localizedName))
                    displayName = localizedName;
                else
                    displayName = colName;

                // No is the default button, so pressing Enter keeps the property.
                if (MessageBox.Show(String.Format(LocalResources.IDS_PS_DEL_PROPERTY, displayName), LocalResources.IDS_PS_DLG_TITLE_CONFIRM_DELETE, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return;


                if (ClassPropertySettingsUserCtrl.IsVirtualProperty(m_table, colName))
                {
                    // Virtual properties only lose their external mapping; no table column is
                    // removed.
                    Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase.XDBUtils.RemoveMapping(m_Project, m_table, colName);
                }
                else
                {
                    // Inherited columns stop here without a message, after the confirmation.
                    if (!m_table.Columns.Contains(colName)) return; //Can be readonly struct
                    //
                    if (prj != null)
                    {
                        //Delete mapping of existing external database property.
                        Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase.XDBUtils.RemoveMappingForExistingProperty(m_Project, m_table, colName);
                        //
                        if (IsAcquisitionProperty(prj, colName)) prj.RemoveAcquisitionDefinition(new Autodesk.ProcessPower.ProjectManager.Acquisition.PnPObjectProperty(m_strClassName, colName));
                        //
                        removeSymbolsList(colName);
                        //
                        m_table.Columns.Remove(colName); // Delete column in database
                    }
                }
                // Rebuilds the grid and type labels for the changed table, and marks the settings
                // as modified.
                RefreshProperties(m_selectTreeNode);
                m_form.m_bDatabase3dModified = true;
                FillTypeColumn();
                if (m_dataGridView.Rows.Count < 1)
                {
                    m_btnRemoveProperties.Enabled = false;
                }
            }
            catch (System.Exception) { }
        }
        //
        private void m_btnEditProperties_Click(object sender, EventArgs e)
        {
            // Exclusive use of the project is required before opening any property editor.
            if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
            {
                return;
            }
            EditProperties();
        }
        //
        private void EditProperties()
        {
            try
            {
                DataGridViewCell currentCell = m_dataGridView.CurrentCell;
                DataGridViewCell cell = m_dataGridView[0, currentCell.RowIndex];
                if (cell == null || cell.Value == null) return;

                string colName = cell.Value.ToString();
                if (colName[0] == '*')
                    colName = colName.Remove(0, 1);
                Project prj = m_Project;
                if (prj == null)
                    return;
                // Pick list is the default kind; the checks below may replace it.
                PnPObjectPropertyType propType = PnPObjectPropertyType.PnPPickListProperty;
                string sDataType = string.Empty;
                // Kind of editor: acquisition properties get the acquisition editor; otherwise a
                // calculated property, a SupportedStandards row without a type, or a pick list is
                // chosen. A missing type attribute is accepted only when the error is
                // DataNotFound.
                if (!IsAcquisitionProperty(prj, colName))
                {
                    try
                    {
                        sDataType = m_table.GetColumnAttribute(colName, "type");
                    }
                    catch (PnPException e)
                    {
                        if (e.ErrorCode != PnPCompletionStatus.DataNotFound) throw;
                    }
                    //

                    if (ClassPropertySettingsUserCtrl.IsCalculatedProperty(m_table, colName))
                    {
                        propType = PnPObjectPropertyType.PnPCalculatedProperty;
                    }
                    else if (String.IsNullOrEmpty(sDataType))
                    {
                        if (String.Compare(colName, LocalResources.IDS_SupportedStandards, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            propType = PnPObjectPropertyType.PnPBitwiseFlagProperty;
                        }
                    }
                    else if (String.Compare(sDataType, "PnPPickListType", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        propType = PnPObjectPropertyType.PnPPickListProperty;
                        string sPicklist = string.Empty;
                        sPicklist = m_table.GetColumnAttribute(colName, "pickListName");
                        PnPPicklist picklist = null;
                        try
                        {
                            picklist = m_Project.Picklists[sPicklist];
                        }
                        catch
                        {
                            picklist = null;
                        }
                        if (picklist != null)
                        {
                            // A pick list of symbol type gets the symbol pick list editor.
                            if (String.Compare(picklist.Type, Project.PicklistSymbol, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                propType = PnPObjectPropertyType.PnPSymbolPicklistProperty;
                            }
                        }
                        else
                        {
                            // When the named list does not exist but the column is marked as a
                            // symbol list, a new list is created for it and its name stored in
                            // pickListName, so the editor has a list to work on.
                            string sPickListType = m_table.GetColumnAttribute(colName, "pickListType");
                            if (!String.IsNullOrEmpty(sPickListType) && String.Compare(sPickListType, Project.PicklistSymbol, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                propType = PnPObjectPropertyType.PnPSymbolPicklistProperty;
                                try
                                {
                                    picklist = m_Project.Picklists.Add(m_table.Name, colName, string.Empty);
                                }
                                catch
                                {
                                    picklist = null;
                                }
                                if (picklist != null)
                                {
                                    m_table.SetColumnAttribute(colName, "pickListName", picklist.Name);
                                    sPicklist = picklist.Name;
                                }
                            }
                        }
                    }
                }
                else
                {
                    propType = PnPObjectPropertyType.PnPAcquisitionProperty;
                }
                //Get the localized name from the data grid box itself
                string sLocalizedName = "";
                // Properties without a type get no localized name. Otherwise "(P3D)" is appended
                // to the grid's display name: "Size" becomes "Size(P3D)", and an empty cell gives
                // just "(P3D)".
                if (String.IsNullOrEmpty(sDataType))
                {
                    sLocalizedName = "";
                }
                else
                {
                    sLocalizedName = m_dataGridView[(int)colType.ePropDisplayName, currentCell.RowIndex].Value?.ToString() + "(P3D)";
                }

                // The factory picks the editor for the chosen kind; if it returns null, no editor
                // is shown but the grid is still rebuilt.
                BaseDefinitionClass definitionClass = PropertyDefinitionFactory.CreateDefinitionClass(propType);
                if (definitionClass != null)
                {
                    definitionClass.DefineProperties(m_table, colName, sLocalizedName, m_form, this, false);
                }

                // The current cell's position is saved before the rebuild and restored after it.
                int nRow = currentCell.RowIndex;
                int nCol = currentCell.ColumnIndex;
                //
                RefreshProperties(m_selectTreeNode);
                m_form.m_bDatabase3dModified = true;
                FillTypeColumn();
                m_dataGridView.CurrentCell = m_dataGridView[nCol, nRow];
            }
            catch (System.Exception) { }
        }
        //
        private void removeSymbolsList(string sDeletedProperty)
        {
            //
            try
            {
                // Needs a project, its data links manager and its database; any missing piece or
                // exception skips the removal.
                Project prj = m_Project;
                if (prj == null)
                    return;
                //
                Autodesk.ProcessPower.DataLinks.DataLinksManager dlm = prj.DataLinksManager;
                if (dlm == null)
                    return;
                //
                PnPDatabase database = dlm.GetPnPDatabase();
                if (database == null)
                    return;
                //
                SymbolListUtility.removeSymbolsList(prj, database, m_table.Name, sDeletedProperty);
                //
            }
            catch (System.Exception) { }
        }

        //
        private void AcqCellButton3d_Click(object sender, EventArgs e)
        {
            // Runs from the acquisition cell's button, so the cell is being edited and its editing
            // panel anchors the menu.
            Panel parent = m_dataGridView.EditingPanel;
            if (parent == null)
                return;
            Project prj = m_Project;

            DataGridViewCell cell = m_dataGridView.CurrentCell;
            if (cell == null)
                return;
            string sColName = m_dataGridView[0, cell.RowIndex].Value.ToString();

            // Add is offered only for properties without acquisition; Edit and Remove only for
            // acquisition properties. Remove is enabled only when a rule names this exact class
            // and column.
            bool bIsAcquisition = IsAcquisitionProperty(prj, sColName);
            MenuAdd.Visible = !    bIsAcquisition;
            MenuEdit.Visible = bIsAcquisition;
            MenuRemove.Visible = bIsAcquisition;
            MenuRemove.Enabled = (bIsAcquisition == true) ? (IsAcquisitionPropertyExact(prj, sColName)) : false;
            // Opens at the right edge of the editing panel.
            m_contextMenu.Show(parent, new System.Drawing.Point(parent.Width, 0));
        }
        //
        private void MenuAdd_Click(object sender, EventArgs e)
        {
            // Exclusive use of the project is required. On OK the dialog's acquisition definition
            // is added, then the grid and type labels are rebuilt.
            if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
                return;
            Project prj = m_Project;

            DataGridViewCell cell = m_dataGridView.CurrentCell;
            string sColName = m_dataGridView[0, cell.RowIndex].Value.ToString();
            if (sColName[0] == '*')
                sColName = sColName.Remove(0, 1);

            SelectDataSource dlg = new SelectDataSource(m_strClassName, sColName, m_Project);
            DialogResult dr = DialogResult.Cancel;
            dr = Application.ShowModalDialog(this, dlg);
            if (dr == DialogResult.OK)
            {
                prj.AddAcquisitionDefinition(dlg.AcquisitionDefinition);
                RefreshProperties(m_selectTreeNode);
                FillTypeColumn();
            }
        }
        //
        private void MenuRemove_Click(object sender, EventArgs e)
        {
            // Removes the acquisition definition of the current row's property without a
            // confirmation, then rebuilds the grid.
            if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
                return;
            DataGridViewCell cell = m_dataGridView.CurrentCell;
            string sColName = m_dataGridView[0, cell.RowIndex].Value.ToString();
            if (sColName[0] == '*')
                sColName = sColName.Remove(0, 1);

            m_Project.RemoveAcquisitionDefinition(new Autodesk.ProcessPower.ProjectManager.Acquisition.PnPObjectProperty(m_strClassName, sColName));
            RefreshProperties(m_selectTreeNode);
            FillTypeColumn();
        }
        //
        private void MenuEdit_Click(object sender, EventArgs e)
        {
            if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
                return;

            DataGridViewCell cell = m_dataGridView.CurrentCell;
            string sColName = m_dataGridView[0, cell.RowIndex].Value.ToString();
            if (sColName[0] == '*')
                sColName = sColName.Remove(0, 1);

            // Edit reuses the selection dialog; on OK only the source and the relationship
            // constraint change.
            SelectDataSource dlg = new SelectDataSource(m_strClassName, sColName, m_Project);
            DialogResult dr = DialogResult.Cancel;
            dr = Application.ShowModalDialog(this, dlg);
            if (dr == DialogResult.OK)
            {
                //
                Project prj = m_Project;
                // The existing initialize-only setting is read first and passed back, so changing
                // the source keeps it.
                bool? isInitializeOnly = prj.GetAcquisitionIsInitializeOnly(dlg.AcquisitionDefinition.TargetProperty);
                prj.SetAcquisitionSource(dlg.AcquisitionDefinition.TargetProperty, dlg.AcquisitionDefinition.SourceProperty, isInitializeOnly, dlg.AcquisitionDefinition.RelationshipConstraint);
                // After the source changes, a pick list property may need to follow the source's
                // pick list.
                MenuEdit_Click_PickListChanged(dlg, m_strClassName, sColName, dlg.SourceName, dlg.SourcePropertyName);
                RefreshProperties(m_selectTreeNode);
                FillTypeColumn();
            }
        }

        //
        private void MenuEdit_Click_PickListChanged(SelectDataSource SDSDlg, string TargetClassName, string TargetPropertyName, string SourceClassName, string SourcePropertyName)
        {
            // Any missing piece, or a target that is not a pick list, leaves the table unchanged.
            if (SDSDlg == null || String.IsNullOrEmpty(TargetClassName) || String.IsNullOrEmpty(TargetPropertyName) ||
                 String.IsNullOrEmpty(SourceClassName) || String.IsNullOrEmpty(SourcePropertyName)) return;
            //
            Project prj = m_Project;
            if (prj == null)
                return;
            //
            Autodesk.ProcessPower.DataLinks.DataLinksManager dlm = prj.DataLinksManager;
            if (dlm == null)
                return;
            //
            PnPDatabase database = dlm.GetPnPDatabase();
            //
            if (database == null) return;
            if (SDSDlg.getSourcePropertyType(database, TargetClassName, TargetPropertyName) != "PnPPickListType") return;
            //
            PnPTable srcTable = database.Tables[SourceClassName];
            if (srcTable == null) return;
            //
            PnPTable tgtTable = database.Tables[TargetClassName];
            if (tgtTable == null) return;
            //
            string srcPichList = srcTable.GetColumnAttribute(SourcePropertyName, "pickListName");
            // When the pick list names differ and the target is this table's own column, the
            // target takes the source's list, its default value is cleared, and its type is set
            // again. For example, a target on list A with a source on list B ends with list B and
            // an empty value.
            string tgtPichList = tgtTable.GetColumnAttribute(TargetPropertyName, "pickListName");
            //
            if (srcPichList == tgtPichList) return;
            //
            if (!tgtTable.Columns.Contains(TargetPropertyName)) return;
            //
            tgtTable.SetColumnAttribute(TargetPropertyName, "pickListName", srcPichList);
            tgtTable.SetColumnAttribute(TargetPropertyName, "value", "");
            tgtTable.SetColumnAttribute(TargetPropertyName, "type", "PnPPickListType");
        }

        //
        private void m_btnNewTag_Click(object sender, EventArgs e)
        {
            // Each tag format button first needs exclusive use of the project.
            if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
            {
                return;
            }
            OnNewTagStyle(ref m_listBoxTag);
        }
        //
        private void m_btnModifyTag_Click(object sender, EventArgs e)
        {
            if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
            {
                return;
            }
            OnModifyTagStyle(ref m_listBoxTag);
        }
        //
        private void m_btnDeleteTag_Click(object sender, EventArgs e)
        {
            if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
            {
                return;
            }
            OnDeleteTagStyle(ref m_listBoxTag);
        }

        private void m_listBoxTag_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateTagFormatButtons();
        }

        private void UpdateTagFormatButtons()
        {
            // New is possible only when the class has a tag format attribute; Modify and Delete
            // also need a selected entry.
            if (!m_bTagFormatPropertySupported)
            {
                m_btnNewTag.Enabled = false;
            }
            else
            {
                m_btnNewTag.Enabled = true;
            }

            if(this.m_listBoxTag.SelectedIndex == -1)
            {
                this.m_btnModifyTag.Enabled = this.m_btnDeleteTag.Enabled = false;
                return;
            }

            this.m_btnModifyTag.Enabled = this.m_btnDeleteTag.Enabled = true;
        }
        //
        private void OnNewTagStyle(ref ListBox listBox)
        {
            // With an entry selected, the new format starts as a copy of it and is named with the
            // copy prefix plus its name.
            string sFormatName = String.Empty;
            string tagFormat = String.Empty;
            if (listBox.SelectedIndex != -1)
            {
                sFormatName = LocalResources.IDS_PS_COPY_OF + listBox.SelectedItem.ToString();
                tagFormat = listBox.SelectedItem.ToString();
            }
            string sClassName = m_form.m_treeView.SelectedNode.Name;
            TagformatSetupDlg dlg = new TagformatSetupDlg(m_form, sClassName, sFormatName, tagFormat, true, true, true, false);
            if (Application.ShowModalDialog(dlg) == DialogResult.OK)
            {
                // If the dialog returns a name already in the list, that entry is selected; a new
                // name is added, selected, and passed on to the grid.
                if (listBox.Items.Contains(dlg.m_sStyleName))
                {
                    listBox.SelectedItem = dlg.m_sStyleName;
                }
                else
                {
                    int idx = listBox.Items.Add(dlg.m_sStyleName);
                    listBox.SelectedIndex = idx;

                    // we don't need to reinialize because we add the new format to the database directly
                    AddNewlyCreatedFormatToDataGrid(dlg.m_sStyleName);
                }
                UpdateTagFormatButtons();
            }
        }
        //
        private void OnModifyTagStyle(ref ListBox listBox)
        {
            // Changes are allowed only for formats that are not in use; renaming is always
            // switched off. The dialog's result is not used.
            bool bEnableModificationOption = !BaseStyleControl.IsStyleInUse(listBox.SelectedItem.ToString(), StyleType.TagFormat, false, false);
            string sClassName = StyleUtil.GetClassFromStyleType(listBox.SelectedItem.ToString(), StyleType.TagFormat, false);
            TagformatSetupDlg dlg = new TagformatSetupDlg(m_form, sClassName, listBox.SelectedItem.ToString(), string.Empty, true, false, bEnableModificationOption, false);
            dlg.EnableModifyName = false;
            DialogResult dr = DialogResult.Cancel;
            Application.ShowModalDialog(dlg);
        }
        //
        private void OnDeleteTagStyle(ref ListBox listBox)
        {
            // Nothing happens without a selection. After a purge the whole control is
            // re-initialized, which refills the list from the grid.
            int nSelIdx = listBox.SelectedIndex;
            if (nSelIdx < 0) return;

            if (BaseStyleControl.purgeStyle(listBox.SelectedItem.ToString(), StyleType.TagFormat, true, false))
            {
                ListBox lb = m_listBoxTag;
                int nIndex = lb.SelectedIndex;
                m_form.m_bDatabase3dModified = true;
                if (m_selectTreeNode != null)
                {
                    Initialize(m_selectTreeNode);
                }
                //

                int nCount2 = listBox.Items.Count;
                // The same index is selected again when it still exists, otherwise the first
                // entry. For example, purging C (index 2) from A, B, C leaves two entries, so the
                // first one is selected.
                int nCount = lb.Items.Count;
                if (nIndex >= 0 && nIndex < nCount)
                {
                    lb.SelectedIndex = nIndex;
                }
                else
                {
                    if (nCount > 0)
                        lb.SelectedIndex = 0;
                }
                //
                listBox.Focus();
                //
                if (nCount2 > 0)
                {
                    if (nSelIdx < nCount2)
                    {
                        listBox.SelectedIndex = nSelIdx;
                    }
                    else
                    {
                        listBox.SelectedIndex = 0;
                    }
                }
            }
        }

        #region Graphical Line Style
        private void m_dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Stops the grid from throwing for values it cannot show, such as a combo value that
            // is not among its items.
            e.ThrowException = false;
        }
        #endregion
        //
        private bool IsAreaColumnEditable(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return false;
            }
            // Only these four table names, compared ignoring case, carry their own area-view
            // visibility setting.
            if (String.Compare(name, "EngineeringItems", StringComparison.OrdinalIgnoreCase) == 0 ||
                String.Compare(name, "Equipment", StringComparison.OrdinalIgnoreCase) == 0 ||
                String.Compare(name, "P3dLineGroup", StringComparison.OrdinalIgnoreCase) == 0 ||
                String.Compare(name, "SteelStructure", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            return false;
        }
        //
        private void SelectUnselectColumn(bool bChecked)
        {
            // Applies to the column under the last right-click and only to column rows before the
            // attribute start index; cells that are not check boxes are skipped.
            int nColIndex = m_GridHitTestInfo.ColumnIndex;
            int nRow = 0;
            // "TRUE" and "FALSE" are written for read-only; VisibleHiddenTransfer ignores case, so
            // selecting all visibility boxes stores "False" as the hidden value.
            string strValue = bChecked ? "TRUE" : "FALSE";
            int nCount = m_dataGridView.Rows.Count;
            for (nRow = 0; nRow < m_nTableAttStartIndex; nRow++)
            {
                if (!(m_dataGridView[nColIndex, nRow] is DataGridViewCheckBoxCell)) continue;
                //
                m_dataGridView[nColIndex, nRow].Value = bChecked;
                DataGridViewCell cell = m_dataGridView[0, nRow];
                if (cell != null && cell.Value != null)
                {
                    string sName = cell.Value.ToString();
                    if (sName[0] == '*')
                        sName = sName.Remove(0, 1);

                    switch (nColIndex)
                    {
                        case (int)colType.ePropReadOnly:
                            m_table.SetColumnAttribute(sName, "isReadOnly", strValue);
                            break;
                        case (int)colType.ePropVisibleInDatatManagerAreaView:
                            if (m_bEnableVisibleAreaCheckBox)
                                m_table.SetColumnAttribute(sName, "isHiddenInAreaView", VisibleHiddenTransfer(strValue));
                            break;
                        case (int)colType.ePropVisibleInDataManagerObjectView:
                            m_table.SetColumnAttribute(sName, "isHidden", VisibleHiddenTransfer(strValue));
                            break;
                        default:
                            break;
                    }
                }
            }
            // The clicked row's name cell and the clicked cell are selected again after the
            // update.
            m_dataGridView[0, m_GridHitTestInfo.RowIndex].Selected = true;
            m_dataGridView[nColIndex, m_GridHitTestInfo.RowIndex].Selected = true;
        }
        //
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectUnselectColumn(true);
        }
        //
        private void unselectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectUnselectColumn(false);
        }
        //
        private void m_dataGridView_MouseDown(object sender, MouseEventArgs e)
        {
            // Only right-clicks on data rows open the select menu; header clicks have a negative
            // row index.
            if (e.Button != MouseButtons.Right)
                return;

            m_GridHitTestInfo = m_dataGridView.HitTest(e.X, e.Y);
            if (m_GridHitTestInfo.RowIndex < 0)
                return;
            int nColIndex = m_GridHitTestInfo.ColumnIndex;
            switch (nColIndex)
            {
                // The read-only and object-view columns always get the menu; the area column gets
                // it only for tables accepted by IsAreaColumnEditable.
                case (int)colType.ePropReadOnly:
                case (int)colType.ePropVisibleInDataManagerObjectView:
                    {
                        m_contextMenuSelUnselect.Show(m_dataGridView, e.X, e.Y);
                        break;
                    }
                case (int)colType.ePropVisibleInDatatManagerAreaView:
                    {
                        if (IsAreaColumnEditable(m_table.Name))
                            m_contextMenuSelUnselect.Show(m_dataGridView, e.X, e.Y);
                        break;
                    }
                default:
                    break;
            }
        }

        ///
        public bool StyleNameCombo(string sValue, string sStyleType)
        {
            // The type is fixed to PnPAnnotation whatever the caller passes. The row always gets
            // its later cells, and the combo starts with a blank ListControlItem as its value.
            sStyleType = "PnPAnnotation";
            DataGridViewRow row = new DataGridViewRow();
            row.Cells.Add(new DataGridViewTextBoxCell());
            row.Cells.Add(new DataGridViewTextBoxCell());
            row.Cells.Add(new DataGridViewTextBoxCell());

            //Add combobox to manage graphical
            DataGridViewComboBoxCell comboBoxCell = new DataGridViewComboBoxCell(); //create free combobox
            comboBoxCell.DisplayMember = "DisplayName";
            comboBoxCell.ValueMember = "Value";
            comboBoxCell.Items.Add(new ListControlItem());
            comboBoxCell.Value = new ListControlItem(); // Empty
            row.Cells.Add(comboBoxCell); //add combobox to cell

            //
            // Add the text box for Default value
            row.Cells.Add(new DataGridViewTextBoxCell());

            // Add the cell for Accqusition Combobox
            row.Cells.Add(new DataGridViewAcquisitionCell());

            // Add the Visible Area CheckBox
            row.Cells.Add(new DataGridViewTextBoxCell());

            // Pattern and example column to add the Tag Format specifics
            DataGridViewTextBoxCell patternCell = new DataGridViewTextBoxCell();
            patternCell.ReadOnly = true;
            row.Cells.Add(patternCell);

            int nRow = m_dataGridView.Rows.Add(row);
            StyleType strStyle = StyleType.Graphical_Annotation;
            m_dataGridView[3, nRow].Tag = sStyleType; // we use this data to persist the datatype in the table.
            //
            StringCollection colStyleNames = null;
            // Styles are looked up across the whole class hierarchy. Blank names are skipped, and
            // each style is shown by its localized name, or by its own name when there is none.
            if (StyleUtil.GetStylesForClassName(out colStyleNames, m_sClassNamesInHierarchy, strStyle) == true)
            {
                foreach (string sName in colStyleNames)
                {
                    if (!String.IsNullOrEmpty(sName))
                    {
                        string localizedName = String.Empty;
                        PlantProject plantProject = PlantApplication.CurrentProject;

                        AppStringTableReader localization = plantProject?.GetStringTableReader();
                        if (localization != null)
                        {
                            AppStringTableReader.StringTableType stt = AppStringTableReader.StringTableType.AnnStyleName;
                            if (!localization.FindLocalizedString(stt, sName, ref localizedName))
                            {
                                localizedName = sName;
                            }
                        }

                        comboBoxCell.Items.Add(new ListControlItem(sName, localizedName));
                    }
                }

                //Select the current setting
                int nCount = comboBoxCell.Items.Count;
                // The first item whose text matches the stored value ignoring case becomes the
                // cell value, and its text becomes m_AnnStyleName.
                for (int i = 0; i < nCount; i++)
                {
                    if (String.Compare(comboBoxCell.Items[i].ToString(), sValue, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_dataGridView[3, nRow].Value = comboBoxCell.Items[i];
                        m_AnnStyleName = comboBoxCell.Items[i].ToString();
                        break;
                    }
                }
            }

            return true;
        }

        private void m_btnModifyAnn_Click(object sender, EventArgs e)
        {
            // Exclusive use of the project is required, and an annotation style must be selected.
            if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
            {
                return;
            }
            if (String.IsNullOrEmpty(m_AnnStyleName)) //% Why we need this check, the button should be already disabled
                return;

            // Changes and renaming are allowed only for styles that are not in use and not one of
            // the five default reducer styles.
            bool bEnableModificationOption = !BaseStyleControl.IsStyleInUse(m_AnnStyleName, StyleType.Graphical_Annotation, false, true); //!returns TRUE if not in use
            bool bEnableRenameOption = (isDefaultReducerAnnotationStyle(m_AnnStyleName)) ? false : true;
            int res = LaunchEditDialog(true, m_AnnStyleName, "", "", "3dAnnotation", bEnableModificationOption && bEnableRenameOption);
            // A nonzero result means the dialog made a change. For an in-use style only the
            // preview is redrawn; otherwise the old names are recorded, the control is
            // re-initialized, and the same name is selected again, or else the first name that was
            // not there before.
            if (res != 0)
            {
                if (!bEnableModificationOption)
                {
                    GenerateAnnPreview(ref m_PreviewCtrlAnn, m_AnnStyleName, StyleType.Graphical_Annotation);
                }
                else
                {
                    StringCollection oldNames = new StringCollection();
                    //% Strings names should be stored in a variable which refers to the environment/localization code
                    string newName = m_AnnStyleName;
                    foreach (object item in m_comboBoxAnn.Items)
                    {
                        oldNames.Add(item.ToString());
                    }
                    if (m_selectTreeNode != null)
                    {
                        Initialize(m_selectTreeNode);
                    }
                    if (m_comboBoxAnn.Items.Contains(newName))
                    {
                        m_comboBoxAnn.SelectedItem = newName;
                    }
                    else
                    {
                        foreach (var item in m_comboBoxAnn.Items)
                        {
                            if (!oldNames.Contains(item.ToString()))
                            {
                                m_comboBoxAnn.SelectedItem = item;
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void m_btnAddAnn_Click(object sender, EventArgs e)
        {
            if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
            {
                return;
            }
            // The new style starts as a copy of the selected style's display name, or of the
            // stored name when no item is selected.
            string sFormatName = String.Empty;
            // edit or launch and set base on
            ListControlItem selected = (ListControlItem)m_comboBoxAnn.SelectedItem;
            if (selected != null && !String.IsNullOrEmpty(selected.DisplayName))
            {
                sFormatName = LocalResources.IDS_PS_COPY_OF + selected.DisplayName;
            }
            else if (!String.IsNullOrEmpty(m_AnnStyleName))
            {
                sFormatName = LocalResources.IDS_PS_COPY_OF + m_AnnStyleName;
            }
            //
            int res = LaunchEditDialog(false, sFormatName, m_strClassName, m_AnnStyleName, "3dAnnotation", true);
            if (res != 0)
            {
                // After a successful add, the control is re-initialized and the first style that
                // did not exist before is selected.
                StringCollection oldNames = new StringCollection();
                //Strings names should be stored in a variable which refers to the environment/localization code
                foreach (object item in m_comboBoxAnn.Items)
                {
                    oldNames.Add(item.ToString());
                }
                if (m_selectTreeNode != null)
                {
                    Initialize(m_selectTreeNode);
                }
                //
                foreach (var item in m_comboBoxAnn.Items)
                {
                    if (!oldNames.Contains(item.ToString()))
                    {
                        m_comboBoxAnn.SelectedItem = item;
                        break;
                    }
                }
            }
        }
        //!<remove the specifiled annotation style from the combo box
        private void m_btnRemoveAnn_Click(object sender, EventArgs e)
        {
            if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
            {
                return;
            }
            // Nothing is removed without a chosen style; after a purge the control is
            // re-initialized so the combo and preview drop it.
            if (String.IsNullOrEmpty(m_AnnStyleName))
                return;

            if (BaseStyleControl.purgeStyle(m_AnnStyleName, StyleType.Graphical_Annotation, true, false))
            {
                if (m_selectTreeNode != null)
                {
                    Initialize(m_selectTreeNode);
                }
                m_comboBoxAnn.Focus();
            }
        }
        //!<Edit the current selected annotation style
        private void m_btnEditAnn_Click(object sender, EventArgs e)
        {
            // Exclusive use of the project is required before the block of the chosen style is
            // opened for editing.
            if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
            {
                return;
            }
            EditBlock(m_AnnStyleName, StyleType.Graphical_Annotation);
        }

        private void EditBlock(String GraphicalOrAnnStyleName, StyleType type)
        {
            // Nothing happens when no handler is attached. Before raising the event, slot 2 is
            // cleared and slot 3 gets the combo index, so Initialize can restore the selection
            // when the panel returns.
            String blockName = BaseStyleControl.GetBlockDefNameForStyle(GraphicalOrAnnStyleName, type);

            //
            if (EditBlockClick != null)
            {
                m_form.projSetupHistory[2] = String.Empty;
                m_form.projSetupHistory[3] = (m_comboBoxAnn.SelectedIndex < 0) ? string.Empty : m_comboBoxAnn.SelectedIndex.ToString();
                EditBlockEventArgs eba = new EditBlockEventArgs(blockName);
                EditBlockClick(this, eba);
            }
        }
        //!<Set the style preview and the status of buttons after the selected annotation style changed
        private void m_comboBoxAnn_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Takes the selected item's text, or the typed text when nothing is selected. The
            // preview and button states then follow the new name.
            m_AnnStyleName = (m_comboBoxAnn.SelectedItem != null) ? m_comboBoxAnn.SelectedItem.ToString() : m_comboBoxAnn.Text;

            ShowPreviewAnn(true);
            refreshViewAnn();
        }
        //
        public int LaunchEditDialog(bool bEdit, String sStyleName, String sClassName, String sBaseOn, String sType, bool bAllowRename)
        {
            // The edit-style module is loaded when its service is not yet registered.
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            if (Autodesk.AutoCAD.Runtime.SystemObjects.ServiceDictionary.At("PnIDUi") == null)
                Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.LoadModule("PnIDUi.arx", false, false);

            try
            {
                // The dialog's mode number is 0 for editing and 1 for a new style. Callers treat a
                // nonzero return as a change; a runtime exception is written to the command line
                // and gives 0.
                int edit = 0;
                if (!bEdit)
                    edit = 1;

                return PnPInternalUtils.Utils.LaunchEditStyleDlg(edit, sStyleName, sClassName, sBaseOn, sType, (int)this.Handle, bAllowRename);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception e) { ed.WriteMessage(e.ToString()); }

            return 0;
        }
        //!<display preview for given style name
        private void ShowPreviewAnn(bool bShow)
        {
            // Add is enabled by the class's annotation support alone, whatever the current
            // selection.
            if (!m_bAnnStylePropertySupported)
            {
                m_btnAddAnn.Enabled = false;
            }
            else
            {
                m_btnAddAnn.Enabled = true;
            }

            // Hiding disables the whole annotation box and the preview control.
            if (!bShow)
            {
                m_groupBoxAnn.Enabled = false;
                m_PreviewCtrlAnn.Visible = false;
                return;
            }

            m_groupBoxAnn.Enabled = true;
            // Without a style the placeholder label shows and edit, modify and remove are
            // disabled.
            if (String.IsNullOrEmpty(m_AnnStyleName))
            {
                m_previewStaticAnn.Visible = true;
                m_PreviewCtrlAnn.Visible = false;
                m_btnEditAnn.Enabled = false;
                m_btnModifyAnn.Enabled = false;
                m_btnRemoveAnn.Enabled = false;
                return;
            }
            else
            {
                m_previewStaticAnn.Visible = false;
                m_btnEditAnn.Enabled = true;
                m_btnModifyAnn.Enabled = true;
                m_btnRemoveAnn.Enabled = true;
            }

            // The preview is resized to the placeholder before drawing; GenerateAnnPreview may
            // disable remove and edit again.
            m_PreviewCtrlAnn.Visible = true;
            m_PreviewCtrlAnn.Size = m_previewStaticAnn.Size;
            GenerateAnnPreview(ref m_PreviewCtrlAnn, m_AnnStyleName, StyleType.Graphical_Annotation);
        }
        //
        private void GenerateAnnPreview(ref GSPreviewCtrl previewCtrl, String sStyleName, StyleType type)
        {
            // With no control nothing is drawn, and an empty style name only clears the view.
            if (previewCtrl == null)
                return;

            if (String.IsNullOrEmpty(sStyleName))
            {
                previewCtrl.m_View.EraseAll();
                previewCtrl.m_View.Invalidate();
                return;
            }

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            ObjectId blockDefID = ObjectId.Null;
            try
            {
                // The lookup reads the style from the annotation styles dictionary inside the
                // project's named-objects dictionary. Any exception is ignored, and PopDbmod
                // always runs in the finally block.
                doc.PushDbmod();

                bool bMissing = false;
                using (OpenCloseTransaction tr = database.TransactionManager.StartOpenCloseTransaction())
                {
                    DBDictionary namedObjs = (DBDictionary)tr.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
                    DBDictionary pnpDict = (DBDictionary)tr.GetObject(namedObjs.GetAt("Autodesk_PNP"), OpenMode.ForRead);
                    DBDictionary stylesDict = null;

                    try
                    {
                        stylesDict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_3DANNOTATIONSTYLES"), OpenMode.ForRead);
                    }
                    catch { }
                    Autodesk.ProcessPower.Styles.Style style = (Autodesk.ProcessPower.Styles.Style)tr.GetObject(stylesDict.GetAt(sStyleName), OpenMode.ForRead, false);

                    // A style is treated as missing when it is absent or belongs to another class;
                    // a style without a class name counts as belonging to this class.
                    if (style == null)
                    {
                        bMissing = true;
                    }
                    else
                    {
                        bMissing = false;

                        String className = style.ClassName;
                        if (!String.IsNullOrEmpty(className))
                        {
                            if (String.Compare(className, m_strClassName, StringComparison.OrdinalIgnoreCase) != 0)
                                bMissing = true;
                        }

                        blockDefID = style.BlockTableRecord;
                    }

                    tr.Commit();
                }

                // The block is drawn whenever its id is valid, even for a style of another class.
                if (blockDefID.IsValid && !blockDefID.IsNull)
                {
                    previewCtrl.ShowPreview(blockDefID, false, false, true, null, null);
                }

                // For annotation styles, remove and edit follow whether the style belongs to this
                // class.
                if (bMissing)
                {
                    if (type == StyleType.Graphical_Annotation)
                    {
                        m_btnRemoveAnn.Enabled = false;
                        m_btnEditAnn.Enabled = false;
                    }
                }
                else
                {
                    if (type == StyleType.Graphical_Annotation)
                    {
                        m_btnRemoveAnn.Enabled = true;
                        m_btnEditAnn.Enabled = true;
                    }
                }
            }
            catch { }
            finally
            {
                // Call in finally, to ensure it is called, even if an exception is thrown.
                doc.PopDbmod();
            }
        }
        //
        public void refreshViewAnn()
        {
            // Invalidate followed by Update repaints the preview at once instead of waiting for
            // the next paint message.
            m_PreviewCtrlAnn.m_View.Invalidate();
            m_PreviewCtrlAnn.m_View.Update();
        }

        private void m_btnMapProperties_Click(object sender, EventArgs e)
        {
            try
            {
                // Logs the mapping operation; any failure while logging is ignored and the dialog
                // still opens.
                var wayPoint = XDBCIP.CreateWayPoint(ADPOperationType.IDS_XDB_CIP_OPERATIONTYPE_UPF);
                wayPoint?.AddAttribute("PROPERTY", "MAPPING", "True");
                if (wayPoint != null)
                {
                    wayPoint.LogCIP();
                }
            }
            catch
            {

            }

            // Stops only on an explicit false. With no persist manager the null result is not
            // equal to false, so the dialog still opens.
            if (XDbReferencePersistManager.PersistManager?.MigrateOldProperties(ParentForm) == false)
            {
                return;
            }

            // The grid is rebuilt when the dialog returns true or when old properties were
            // migrated, since either can change the mappings.
            var dlg = new XDBMapPropertiesDlg(m_table,m_Project);

            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dlg) == true 
                || (XDbReferencePersistManager.PersistManager?.Migrated == true))
            {
                RefreshProperties(m_selectTreeNode);
                FillTypeColumn();
            }
        }
    }
}
