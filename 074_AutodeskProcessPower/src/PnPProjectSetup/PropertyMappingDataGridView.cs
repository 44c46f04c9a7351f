using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.HiPPI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class PropertyMappingDataGridView : UserControl, ICheckAllorNoneCellsInCheckBoxColumn
    {
        private enum CheckAllOrNone
        {
            CheckAll = 1,
            CheckNone = 2
        }
        /// Determines the string name for the P&ID class in which the properties are being mapped
        private string m_strPnIDClassName = null;
        /// Contains the list of P&ID property names for the class
        private StringCollection m_PnIDPropertyNames = null;
        /// List of the P&ID properties that are inherited from a base class
        private HashSet<string> m_PnIDBasePropertyNames = null;
        /// Wrapper to call into PnP3dMapping object
        private PnP3dInteropMapping m_pnp3dMapping = null;
        /// Flag to mark window already initialized
        private bool m_bInitializeGridView = false;
        /// True - Class is already mapped, False - class not mapped
        private bool m_bClassMapped = false;
        private readonly DataGridViewTextBoxColumn m_columnPnIDProperty = new DataGridViewTextBoxColumn();
        private readonly DataGridViewComboBoxColumn m_columnP3dPipingProperty = new DataGridViewComboBoxColumn();
        private readonly DataGridViewCheckBoxColumn m_columnValidate = new DataGridViewCheckBoxColumn();
        private bool m_bShowValidateColumn = true;

        /// <summary>
        /// Name of the P&ID base class from which properties are inherited in the grid view.
        /// </summary>
        private string m_BaseClassName = null;
        /// <summary>
        /// Display name of the P&ID base class from which properties are inherited in the grid view.
        /// </summary>
        private string m_BaseClassDisplayName = null;

        /// <summary>
        /// One-off class to track whether a P&ID property has been mapped to a 3D property
        /// and thus is being acquired from the 3D object or will still be using the static value
        /// inherited from the base class.
        /// </summary>
        private class PropertyType
        {
            /// <summary>
            /// Property that tracks whether the P&ID property is overriden.
            /// </summary>
            public bool IsOverriden { get; set; }
            /// <summary>
            /// Property that tracks whether the P&ID property is inherited from a parent class.
            /// </summary>
            public bool IsBaseClassProperty { get; set; }
        };
        /// <summary>
        /// The bitmap for the acquire property icons
        /// </summary>
        Bitmap m_AcquireBitmap = null;
        /// <summary>
        /// The bitmap for the override property icon
        /// </summary>
        Bitmap m_OverrideBitmap = null;
        /// <summary>
        /// The menu used to choose between acquiring or overriding the property value.
        /// </summary>
        ContextMenuStrip m_AcquireMenu = null;

        public PropertyMappingDataGridView()
        {
            InitializeComponent();

            // Do not show row headers
            m_datagridviewPropertyMapping.RowHeadersVisible = false;

            // Allow user to edit for the combox cell.
            m_datagridviewPropertyMapping.EditMode = DataGridViewEditMode.EditOnEnter;

            // The user should not be able to select multiple rows at a time
            m_datagridviewPropertyMapping.MultiSelect = false;

            // The user can not to add row for the grid
            m_datagridviewPropertyMapping.AllowUserToAddRows = false;

            // The user can not delete row for the grid
            m_datagridviewPropertyMapping.AllowUserToDeleteRows = false;

            // User can not resize rows in the grid
            m_datagridviewPropertyMapping.AllowUserToResizeRows = false;

            m_datagridviewPropertyMapping.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            //Set the size for header cells in order to get the size for checkbox column
            m_headercellValidate.SetSizeForHeaderCell();

            m_datagridviewPropertyMapping.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            // The header row is fixed at the header cell's height plus 2, so the overlaid checkbox
            // header fits.
            m_datagridviewPropertyMapping.ColumnHeadersHeight = m_headercellValidate.Size.Height + 2;
            // Add columns and set properties
            m_columnPnIDProperty.Name = "P&ID Property Column";
            m_columnPnIDProperty.HeaderText = LocalResources.IDS_PID_PROP;
            m_columnPnIDProperty.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            m_columnPnIDProperty.DefaultCellStyle.BackColor = SystemColors.InactiveBorder;
            m_columnPnIDProperty.ReadOnly = true; // Not editable
            m_datagridviewPropertyMapping.Columns.Add(m_columnPnIDProperty);

            m_columnP3dPipingProperty.Name = "3D Piping Property Column";
            m_columnP3dPipingProperty.HeaderText = LocalResources.IDS_PIPING_PROP;
            m_columnP3dPipingProperty.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            m_columnP3dPipingProperty.DefaultCellStyle = m_datagridviewPropertyMapping.DefaultCellStyle;
            // Cell values are the item objects themselves. The handlers cast them back to
            // PropertyNameAndDisplayName.
            m_columnP3dPipingProperty.DisplayMember = "DisplayName";
            m_columnP3dPipingProperty.ValueMember = "Self";
            m_datagridviewPropertyMapping.Columns.Add(m_columnP3dPipingProperty);

            m_columnValidate.Name = "Validate Column";
            m_columnValidate.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            // Keeps the Validate column at least as wide as the overlaid header cell plus padding.
            m_columnValidate.MinimumWidth = m_headercellValidate.Width+6;
            m_columnValidate.HeaderText = ""; // so blank title space above the check box column
            m_datagridviewPropertyMapping.Columns.Add(m_columnValidate);

            // The header cell calls back through ICheckAllorNoneCellsInCheckBoxColumn to check or
            // clear the Validate column.
            m_headercellValidate.ICheckAllorNone = this;
            m_headercellValidate.BackColor = m_datagridviewPropertyMapping.ColumnHeadersDefaultCellStyle.BackColor;

            m_bInitializeGridView = false;
        }
        #region ICheckAllOrNoneCellsInCheckBoxColumn members
        public void CheckAllCellsInCheckBoxColumn()
        {
            CheckAllOrNoneOfValidateColumn(CheckAllOrNone.CheckAll);
        }

        public void UncheckAllCellsInCheckBoxColumn()
        {
            CheckAllOrNoneOfValidateColumn(CheckAllOrNone.CheckNone);
        }
        #endregion

        /// <summary>
        /// Initialize this control for acquiring and overriding the property values.
        /// </summary>
        /// <param name="strPnIDClassName">The name of the P&ID class.</param>
        /// <param name="strBaseClass">The name of the base class from which properties for the control are inherited.</param>
        /// <param name="strPipingClassNames">The mapped piping class name</param>
        public void InitializeGridView(string strPnIDClassName, string strBaseClass, StringCollection strPipingClassNames)
        {
            // An empty class name just clears the grid. The initialization flag is not needed
            // because no cell values are written.
            if (string.IsNullOrEmpty(strPnIDClassName))
            {
                m_datagridviewPropertyMapping.Rows.Clear();
                return;
            }
            // Prevent the "Cell Value Changed" event from firing while we are re-initializing
            m_bInitializeGridView = true;

            m_strPnIDClassName = strPnIDClassName;
            StringCollection propNames = new StringCollection();
            StringCollection propDisplayNames = new StringCollection();
            PnP3dInterop.GetPIDPropertiesForClass(strPnIDClassName, propNames,
                                                               propDisplayNames);
            // Move "Size" to the front of both lists at the same index so names and display names
            // stay parallel. Row i later corresponds to m_PnIDPropertyNames[i], so both lists must
            // keep the same order as the rows.
            if (propNames.Contains("Size"))
            {
                int index = propNames.IndexOf("Size");
                propNames.RemoveAt(index);
                propNames.Insert(0, "Size");
                string strSize = propDisplayNames[index];
                propDisplayNames.RemoveAt(index);
                propDisplayNames.Insert(0, strSize);
            }

            StringCollection PIDBasePropNames = new StringCollection();
            if (!string.IsNullOrEmpty(strBaseClass))
            {
                m_BaseClassName = strBaseClass;
                m_BaseClassDisplayName = PnP3dInterop.PIDClassDisplayName(strBaseClass);
                StringCollection baseDisplayNames = new StringCollection();
                PnP3dInterop.GetPIDPropertiesForClass(strBaseClass, PIDBasePropNames, baseDisplayNames);
            }

            AddPnIDClassProperties(propNames, propDisplayNames, PIDBasePropNames);

            m_bClassMapped = true;
            // With no piping classes given, the class counts as unmapped. Its first mapped 3D
            // classes are used only to show values, and every cell stays read-only.
            if (strPipingClassNames == null || strPipingClassNames.Count == 0)
            {
                m_bClassMapped = false;
                strPipingClassNames = m_pnp3dMapping.GetFirstMapped3dClasses(strPnIDClassName);
            }

            if (strPipingClassNames != null && strPipingClassNames.Count > 0)
            {
                // Called before the mappings are read back for this class.
                m_pnp3dMapping.ValidatePIDProperties(strPnIDClassName, propNames);

                StringCollection propPipingNames = new StringCollection();
                StringCollection propPipingDisplayNames = new StringCollection();
                List<bool> validationRules = new List<bool>();
                PnP3dInterop.Get3dPropertiesForClasses(strPipingClassNames, propPipingNames,
                                                                     propPipingDisplayNames, validationRules);
                AddPipingClassProperties(propPipingNames, propPipingDisplayNames, validationRules);

                // Get P&ID Class Properties mapped for Validate
                StringCollection pnidProperties = new StringCollection();
                StringCollection pipingProperties = new StringCollection();
                m_pnp3dMapping.GetMappedPropertiesForValidate(strPnIDClassName, pnidProperties, pipingProperties);
                AddMappedPropertiesForValidate(pnidProperties, pipingProperties);
            }
            else
            {
                AddNoPipingClassProperties();
            }

            // Set the Check All and Check None buttons from the freshly loaded values before edits
            // are tracked again.
            SetValidateAllNoneEnabledStatus();
            m_bInitializeGridView = false;
        }

        #region PropertyMappingDataGridView members

        /// <summary>
        /// Must be set before InitializeGridView is called with a class name, because every path
        /// after the early return calls into m_pnp3dMapping.
        /// </summary>
        public PnP3dInteropMapping Pnp3dMapping
        {
            set { m_pnp3dMapping = value; }
        }

        public bool ValidateColumnVisible
        {
            set
            {
                m_bShowValidateColumn = value;
                m_headercellValidate.Visible = m_bShowValidateColumn;
                m_columnValidate.Visible = m_bShowValidateColumn;

                if (value)
                {
                    m_labelInfo.Text = LocalResources.IDS_VALIDATION_INFORMATION_1;
                }
                else
                {
                    m_labelInfo.Text = LocalResources.IDS_VALIDATION_INFORMATION_2;
                }
            }
        }

        /// <summary>
        /// Adds the P&ID objects properties into the tool. The properties that are inherited
        /// from a parent P&ID class are flagged as base class properties.
        /// </summary>
        /// <param name="propNames">The names of the properties being added to the dialog.</param>
        /// <param name="propDisplayNames">The display names of the properties being added to the dialog.</param>
        /// <param name="PnIDBasePropertyNames">The names of all the properties which are inherited from a base class.</param>
        private void AddPnIDClassProperties(StringCollection propNames, StringCollection propDisplayNames, StringCollection PnIDBasePropertyNames)
        {
            // Remember this
            m_PnIDPropertyNames = propNames;
            // A set gives quick lookups, both when rows are tagged and when the handler checks for
            // inherited properties.
            m_PnIDBasePropertyNames = new HashSet<string>();
            foreach (string prop in PnIDBasePropertyNames)
            {
                m_PnIDBasePropertyNames.Add(prop);
            }

            //List each property along with equipment, line, instrumentation properties assigned for
            //the class name
            int iCount = propNames.Count;
            // Rows are added in list order so that row i matches propNames[i].
            m_datagridviewPropertyMapping.Rows.Clear();
            if (iCount > 0)
            {
                m_datagridviewPropertyMapping.Rows.Add(iCount);

                for (int i = 0; i < iCount; i++)
                {
                    // Each row's Tag holds its PropertyType. Painting, clicks and read-only rules
                    // read the row state from it.
                    m_datagridviewPropertyMapping.Rows[i].Tag = new PropertyType
                    {
                        IsBaseClassProperty = m_PnIDBasePropertyNames.Contains(propNames[i]),
                    };
                    m_datagridviewPropertyMapping.Rows[i].Cells["P&ID Property Column"].Value = propDisplayNames[i];
                    // The internal name is the key for every mapping call. The displayed text is
                    // only for the user.
                    m_datagridviewPropertyMapping.Rows[i].Cells["P&ID Property Column"].Tag = propNames[i];
                }
            }
        }

        /// <summary>
        /// Add the P&ID objects properties into the tool along with all 3D properties that are mapped
        /// to them based on the object's equipment, instrument, or line customization.
        /// </summary>
        private void AddPipingClassProperties(StringCollection propNames, StringCollection propDisplayNames, List<bool> validationOnly)
        {
            //List each property along with equipment, line, instrumentation properties assigned for
            //the class name
            int iCount = m_datagridviewPropertyMapping.RowCount;
            for (int i = 0; i < iCount; i++)
            {
                bool bMappedIn3d = false;
                bool bOverriden = false;
                // The internal property name is kept in the cell's Tag. The Value holds only the
                // display name.
                string strPIDPropName = m_datagridviewPropertyMapping.Rows[i].Cells["P&ID Property Column"].Tag.ToString();
                string strMappedIn3d = string.Empty;
                // IsOverriden records whether this class has its own mapping for the property, as
                // opposed to one that comes from the base class.
                bOverriden = m_pnp3dMapping.IsPIDPropertyMapped(m_strPnIDClassName, strPIDPropName);
                strMappedIn3d = m_pnp3dMapping.GetMappedProperty(m_strPnIDClassName, strPIDPropName);
                // The saved mapping only counts when that name is among the offered 3D properties.
                // Otherwise the row falls back to "No Mapping".
                if(propNames.Contains(strMappedIn3d))
                {
                    bMappedIn3d = true;
                }
                PropertyType property = m_datagridviewPropertyMapping.Rows[i].Tag as PropertyType;
                if (property != null)
                {
                    property.IsOverriden = bOverriden;
                }

                bool bSizeProperty  = string.Compare(strPIDPropName, "Size", StringComparison.Ordinal) == 0;

                DataGridViewComboBoxCell comboboxcell = (DataGridViewComboBoxCell)m_datagridviewPropertyMapping.Rows[i].Cells["3D Piping Property Column"];
                comboboxcell.Items.Clear();
                for (int j = 0; j < propNames.Count; j++)
                {
                    PropertyNameAndDisplayName namedisplayname = new PropertyNameAndDisplayName
                    {
                        Name = propNames[j],
                        ValidationOnly = validationOnly[j]
                    };

                    bool match = string.Compare(namedisplayname.Name, strMappedIn3d, StringComparison.Ordinal) == 0;
                    bool bProcessDiameter = false;
                    // The Size row offers only NominalDiameter plus whatever it is currently
                    // mapped to. Every other 3D property is skipped for it.
                    if (bSizeProperty)
                    {
                        bProcessDiameter = string.Compare(namedisplayname.Name, "NominalDiameter", StringComparison.Ordinal) == 0;
                        if (!bProcessDiameter && !match)
                        {
                            continue;
                        }
                        if (bProcessDiameter)
                        {
                            // NominalDiameter for the Size row gets neither the asterisk nor
                            // italics, even when the 3D class flags it as validation only.
                            namedisplayname.ValidationOnly = false; // Nominal Diameter is never validation only
                        }
                    }

                    if (namedisplayname.ValidationOnly)
                    {
                        // The asterisk marks validation-only properties in the dropdown text. The
                        // no-mapping check compares display names, and these carry the asterisk in
                        // front.
                        namedisplayname.DisplayName = "*" + propDisplayNames[j]; 
                    }
                    else
                    {
                        namedisplayname.DisplayName = propDisplayNames[j];
                    }

                    comboboxcell.Items.Add(namedisplayname);

                    // Mark previous saved property
                    if (bMappedIn3d && match)
                    {
                        comboboxcell.Value = namedisplayname;
                        ChangeCellFont(comboboxcell, namedisplayname);
                    }
                }
                // Appended after the 3D properties so it is always the last item.
                PropertyNameAndDisplayName noMapping = new PropertyNameAndDisplayName
                {
                    Name = string.Empty,
                    DisplayName = LocalResources.IDS_NO_MAPPING
                };
                // "No Mapping" is always the last item in every combo. Code that resets a cell to
                // no mapping picks Items[Count - 1], so nothing may be appended after it.
                comboboxcell.Items.Add(noMapping);
                if (!bMappedIn3d)
                {
                    // With no valid saved mapping, select the trailing "No Mapping" item.
                    comboboxcell.Value = comboboxcell.Items[comboboxcell.Items.Count - 1];
                }
                if (!m_bClassMapped)
                {
                    comboboxcell.ReadOnly = true;
                }
                // If class is mapped,
                // set readonly for base class property which is not overriden
                else if ((property != null) && property.IsBaseClassProperty && (!bOverriden))
                {
                    comboboxcell.ReadOnly = true;
                }
            }
        }


        /// <summary>
        /// For P&ID classes without any entry in the 3d mapping, insert "No Mapping" for all rows in 3D property column.
        /// </summary>
        private void AddNoPipingClassProperties()
        {
            int iRowCount = m_datagridviewPropertyMapping.RowCount;
            for (int i = 0; i < iRowCount; i++)
            {
                DataGridViewRow row = m_datagridviewPropertyMapping.Rows[i];
                DataGridViewComboBoxCell comboboxcell = (DataGridViewComboBoxCell) row.Cells["3D Piping Property Column"];
                comboboxcell.Items.Clear();

                PropertyNameAndDisplayName noMapping = new PropertyNameAndDisplayName
                {
                    Name = string.Empty,
                    DisplayName = LocalResources.IDS_NO_MAPPING
                };
                comboboxcell.Items.Add(noMapping);
                comboboxcell.Value = comboboxcell.Items[comboboxcell.Items.Count - 1];
                // Without any 3D classes there is nothing to map or validate, so every row is
                // unchecked and locked.
                row.Cells["Validate Column"].Value = false;
                row.Cells["3D Piping Property Column"].ReadOnly = true; 
                row.Cells["Validate Column"].ReadOnly = true; 
            }
        }

        /// <summary>
        /// Add the Properties mapped in Validate to the DataGridView 
        /// </summary>
        /// <param name="pnidProperties">Collection of P&ID properties to make checked</param>
        /// <param name="pipingProperties">Collection of Piping properties</param>
        private void AddMappedPropertiesForValidate(StringCollection pnidProperties, StringCollection pipingProperties)
        {
            int iCount = m_datagridviewPropertyMapping.RowCount;
            for (int i = 0; i < iCount; i++)
            {
                DataGridViewRow row = m_datagridviewPropertyMapping.Rows[i];
                DataGridViewCell cell = row.Cells["Validate Column"];
                // Relies on row i holding m_PnIDPropertyNames[i], which AddPnIDClassProperties
                // guarantees by adding rows in list order.
                if (pnidProperties.Contains(m_PnIDPropertyNames[i]))
                {
                    cell.Value = true;
                }
                else
                {
                    cell.Value = false;
                }

                // The Validate cell is editable only when the class is mapped and the row holds
                // its own (overridden) mapping. Every other row only displays the value.
                if (!m_bClassMapped)
                {
                    cell.ReadOnly = true;
                }
                else
                {
                    PropertyType property = row.Tag as PropertyType;
                    if ((property != null) && !property.IsOverriden)
                    {
                        cell.ReadOnly = true;
                    }
                }
            }
        }

        /// <summary>
        /// Set the Location for headercell Validate posited at top right of the grid
        /// </summary>
        private void SetHeaderCellValidateLocation()
        {
            if(m_bShowValidateColumn)
            {
                // With the grid at X 10 and the first two columns 200 and 180 wide, the Select All
                // or None header goes at X 396, just over the Validate column.
                Point location = new Point(m_datagridviewPropertyMapping.Location.X + m_columnPnIDProperty.Width
                    + m_columnP3dPipingProperty.Width + 6, m_datagridviewPropertyMapping.Location.Y+2);
                m_headercellValidate.Location = location;
            }
        }

        private void CheckAllOrNoneOfValidateColumn(CheckAllOrNone value)
        {
            bool bCheck = value == CheckAllOrNone.CheckAll;
            int iRowCount = m_datagridviewPropertyMapping.RowCount;
            
            for (int i = 0; i < iRowCount; i++)
            {
                // Read-only cells keep their value, so Check All never touches rows that are
                // inherited or unmapped.
                if(!m_datagridviewPropertyMapping.Rows[i].Cells["Validate Column"].ReadOnly)
                {
                    m_datagridviewPropertyMapping.Rows[i].Cells["Validate Column"].Value = bCheck;

                    // Only the selected cell needs the selection toggle. Unselected cells display
                    // the new value directly.
                    if (m_datagridviewPropertyMapping.Rows[i].Cells["Validate Column"].Selected)
                    {
                         //Change value of cell for Validate Column immediately since setting Value does not mean
                         //choosing the cell
                        ChangeCellValueOfValidateColumnImmediately(i);
                    }
                }
            }
        }

        /// <summary>
        /// With CheckAll or CheckNone changed, set enabled status of each one
        /// </summary>
        private void SetValidateAllNoneEnabledStatus()
        {
            int iCount = 0;
            int iCheckedCount = 0;
            for (int i = 0; i < m_datagridviewPropertyMapping.RowCount; i++)
            {
                if(!m_datagridviewPropertyMapping.Rows[i].Cells["Validate Column"].ReadOnly)
                {
                    iCount++;
                    // Every editable Validate cell must already hold a bool here. The cast does
                    // not accept an unset value.
                    if(((bool)m_datagridviewPropertyMapping.Rows[i].Cells["Validate Column"].Value))
                    {
                         iCheckedCount++;
                    }
                }
            }

            // Only editable cells are counted. With none editable, both counts are 0, so both
            // flags are true and the second block wins: Check All is enabled and Check None is
            // disabled. With 3 editable cells and 1 checked, both buttons are enabled.
            bool bCheckedAll = iCheckedCount == iCount;
            bool bCheckedNone = iCheckedCount == 0;

            if(bCheckedAll)
            {
                m_headercellValidate.ClickAllEnabled = false;
                m_headercellValidate.ClickNoneEnabled = true;
            }
            if(bCheckedNone)
            {
                m_headercellValidate.ClickAllEnabled = true;
                m_headercellValidate.ClickNoneEnabled = false;
            }
            if( !bCheckedAll && !bCheckedNone)
            {
                m_headercellValidate.ClickAllEnabled = true;
                m_headercellValidate.ClickNoneEnabled = true;
            }
         }

        /// <summary>
        /// Note: _datagridviewPropertyMapping_CommitCellEdit method sets the new value to Value parametre, but 
        /// it does not give the focus on cell, it only focuses after opening dropdown list. 
        /// So setting value inside of this method does not mean choosing the cell,
        /// and necessary function is being called imlicitly by calling selected property
        /// of the corresponding cell
        /// </summary>
        /// <param name="iRowIndex"></param>
        private void ChangeCellValueOfValidateColumnImmediately(int iRowIndex)
        {
            // Moving the selection to the P&ID cell and back makes the grid treat the Validate
            // cell as freshly chosen, so a value set in code is shown at once.
            m_datagridviewPropertyMapping.Rows[iRowIndex].Cells["Validate Column"].Selected = false;
            m_datagridviewPropertyMapping.Rows[iRowIndex].Cells["P&ID Property Column"].Selected = true;

            m_datagridviewPropertyMapping.Rows[iRowIndex].Cells["Validate Column"].Selected = true;
            m_datagridviewPropertyMapping.Rows[iRowIndex].Cells["P&ID Property Column"].Selected = false;
        }

        /// <summary>
        /// The Item, which is Validation property, is marked in italic differ from the others
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="item"></param>
        private void ChangeCellFont(DataGridViewCell cell, PropertyNameAndDisplayName item)
        {
            if(cell != null && item != null)
            {
                // A new Font is built on each call. Validation-only mappings are shown in italics
                // and all others in regular style.
                Font orgFont = m_datagridviewPropertyMapping.DefaultCellStyle.Font;
                if (item.ValidationOnly)
                {
                    cell.Style.Font = new Font(orgFont, FontStyle.Italic);
                }
                else
                {
                    cell.Style.Font = new Font(orgFont.FontFamily, orgFont.Size, FontStyle.Regular);
                }
            }
        }

        /// <summary>
        /// Control size has been changed, so set the location for headercell Validate also
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_datagridviewPropertyMapping_Resize(object sender, EventArgs e)
        {
            SetHeaderCellValidateLocation();
        }

        /// <summary>
        /// Width of column has been changed, so adjust header cell Validate size
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_datagridviewPropertyMapping_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            SetHeaderCellValidateLocation();
        }

        /// <summary>
        /// Event handler for finish editing of a cell in grid view.
        /// </summary>
        /// <param name="sender">The TableControl for which an entry was made.</param>
        /// <param name="e">Event args for the event.</param>
        private void m_datagridviewPropertyMapping_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_bInitializeGridView)
            {
                return;
            }
            // Recompute the Check All and Check None state on every edit, including combo changes,
            // before the mapping is updated.
            SetValidateAllNoneEnabledStatus(); 
            int row = e.RowIndex;
            DataGridViewRow rowNew = m_datagridviewPropertyMapping.Rows[row];
            PropertyType property = rowNew.Tag as PropertyType;

            string strPIDPropName = rowNew.Cells["P&ID Property Column"].Tag.ToString();
            DataGridViewCell cell = rowNew.Cells["3D Piping Property Column"];
            if (cell == null)
            {
                return;
            }
            PropertyNameAndDisplayName item = (PropertyNameAndDisplayName)cell.Value;
            // Index 1 is the 3D piping column because of the order in which the constructor adds
            // the columns. Only that column's change restyles the font.
            if (e.ColumnIndex == 1)
            {
                ChangeCellFont(cell, item);
            }
            string strDisplayName = item.DisplayName;
            string strItemName = string.Empty;
            if (string.Compare(strDisplayName, LocalResources.IDS_NO_MAPPING, StringComparison.Ordinal) == 0)
            {
                // Only a property that is not inherited is unmapped when "No Mapping" is chosen.
                // An inherited property falls through and is mapped with an empty 3D name, which
                // keeps it overridden with no mapping rather than going back to the base class
                // mapping.
                if (!m_PnIDBasePropertyNames.Contains(strPIDPropName))
                {
                    if (m_pnp3dMapping.UnMapPIDPropertyTo3dProperty(m_strPnIDClassName, strPIDPropName))
                    {
                        if (property != null)
                        {
                            property.IsOverriden = false;
                        }
                        // Raise the initialization flag so that writing the Validate cell does not
                        // re-enter this handler and map the property again.
                        m_bInitializeGridView = true;
                        rowNew.Cells["Validate Column"].Value = false;
                        rowNew.Cells["Validate Column"].ReadOnly = true; 
                        m_bInitializeGridView = false;
                    }
                    return;
                }
            }
            else
            {
                strItemName = item.Name;
            }

            // The Validate value is read as a bool and sent along with the new mapping. Changing
            // the combo therefore keeps the row's current validation choice.
            bool bValidate = (bool)rowNew.Cells["Validate Column"].Value;
            if (m_pnp3dMapping.MapPIDPropertyTo3dProperty(m_strPnIDClassName, strPIDPropName, strItemName, bValidate))
            {
                if (property != null)
                {
                    property.IsOverriden = true;
                }
                rowNew.Cells["Validate Column"].ReadOnly = false; 
            }
        }

        /// <summary>
        /// Event handler for click of a cell in grid view.
        /// </summary>
        /// <param name="sender">The TableControl for which an entry was made.</param>
        /// <param name="e">Event args for the event.</param>
        private void m_datagridviewPropertyMapping_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Index 2 is the Validate column, matching the order in which the columns are added.
            if(e.ColumnIndex == 2)
            {
                //Change value of cell for Validate Column immediately since setting Value does not mean
                //choosing the cell
                ChangeCellValueOfValidateColumnImmediately(e.RowIndex);
            }
        }

        /// <summary>
        /// Marks the validation property in italic
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_datagridviewPropertyMapping_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            ComboBox comboBox = e.Control as ComboBox;
            if (comboBox != null)
            {
                // Owner draw lets validation-only items appear in italics in the dropdown.
                comboBox.DrawMode = DrawMode.OwnerDrawFixed;
                // The editing combo is reused across cells, so the handler is removed before it is
                // added again to avoid drawing each item twice.
                comboBox.DrawItem -= comboboxcell_DrawItem;
                comboBox.DrawItem += comboboxcell_DrawItem;
            }
        }

        private void comboboxcell_DrawItem(object sender, DrawItemEventArgs e)
        {
            // An index of -1 means there is no item to draw.
            if (e.Index < 0)
            {
                return;
            }
            ComboBox comboBox = sender as ComboBox;
            e.DrawBackground();
            e.DrawFocusRectangle();
            PropertyNameAndDisplayName item = (PropertyNameAndDisplayName)comboBox.Items[e.Index];
            Font drawFont = null;
            if (item.ValidationOnly)
            {
                drawFont = new Font(e.Font, FontStyle.Italic);
            }
            else
            {
                drawFont = new Font(e.Font.FontFamily, e.Font.Size, FontStyle.Regular);
            }
            if (drawFont == null)
            {
                drawFont = e.Font;
            }
            e.Graphics.DrawString(comboBox.Items[e.Index].ToString(),
                                              drawFont,
                                              new SolidBrush(e.ForeColor),
                                              e.Bounds.Left, e.Bounds.Top); 
        }
        /// <summary>
        /// Shown property value is being acquired from class or not
        /// </summary>
        private Bitmap AcquireBitmap
        {
            get
            {
                if (m_AcquireBitmap == null)
                {
                    // The bitmap is loaded on first use and then reused for every paint.
                    m_AcquireBitmap = HiPPiUtils.GetBitmap("RCDATA_ICO_ACQUIRINGMODE_16");
                }
                return m_AcquireBitmap;
            }
        }
        /// <summary>
        /// Shown property value is overridden or not
        /// </summary>
        private Bitmap OverrideBitmap
        {
            get
            {
                if (m_OverrideBitmap == null)
                {
                    m_OverrideBitmap = HiPPiUtils.GetBitmap("RCDATA_ICO_LOCALMODE_16");
                }
                return m_OverrideBitmap;
            }
        }
        /// <summary>
        /// Menu item for acquiring
        /// </summary>
          private ToolStripMenuItem AcquireItem
         {
             get;
             set;
         }
        /// <summary>
        /// Menu item for overriding
        /// </summary>
        private ToolStripMenuItem OverrideItem
        {
            get;
            set;
        }
         /// <summary>
         /// Menu to be displayed to acquire or override mode
         /// </summary>
         private ContextMenuStrip AcquireMenu
         {
             get
             {
                 if (m_AcquireMenu == null)
                 {
                     // The menu and its items are built once. The click handler is attached only
                     // here, so it is never attached twice.
                     m_AcquireMenu = new ContextMenuStrip();
                     AcquireItem = new ToolStripMenuItem();
                     AcquireItem.Image = AcquireBitmap;
                     OverrideItem = new ToolStripMenuItem(Local_Resources.IDS_OVERRIDE_TOOLSTRIP);
                     OverrideItem.Image = OverrideBitmap;

                     m_AcquireMenu.Items.Add(AcquireItem);
                     m_AcquireMenu.Items.Add(OverrideItem);
                     m_AcquireMenu.ShowCheckMargin = true;
                     m_AcquireMenu.ItemClicked +=
                         new ToolStripItemClickedEventHandler(m_AcquireMenu_ItemClicked);
                 }
                 return m_AcquireMenu;
             }
         }

        /// <summary>
        /// Pixel width of each border style, used to keep text and icon inside the border. Unlisted
        /// styles count as 1.
        /// </summary>
        private int BorderWidth(DataGridViewAdvancedCellBorderStyle cellBorderStyle)
        {
            switch (cellBorderStyle)
            {
                case DataGridViewAdvancedCellBorderStyle.None: return 0;
                case DataGridViewAdvancedCellBorderStyle.Single: return 1;
                case DataGridViewAdvancedCellBorderStyle.Inset: return 1;
                case DataGridViewAdvancedCellBorderStyle.Outset: return 1;
                case DataGridViewAdvancedCellBorderStyle.OutsetPartial: return 1;
                case DataGridViewAdvancedCellBorderStyle.InsetDouble: return 2;
                case DataGridViewAdvancedCellBorderStyle.OutsetDouble: return 2;
                default: return 1;
            }
        }

        /// <summary>
        /// Prepare acquiring or override of the mode
        /// </summary>
        private void m_datagridviewPropertyMapping_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.ColumnIndex >= m_datagridviewPropertyMapping.Columns.Count)
            {
                return;
            }

            if (m_datagridviewPropertyMapping.Columns[e.ColumnIndex].Name != "P&ID Property Column")
            {
                return;
            }

            if (e.RowIndex < 0 || e.RowIndex >= m_datagridviewPropertyMapping.Rows.Count)
            {
                return;
            }

            DataGridViewRow Row = m_datagridviewPropertyMapping.Rows[e.RowIndex];
            PropertyType property = Row.Tag as PropertyType;
            // Only inherited properties are custom painted. All other cells use the default
            // painting.
            if ((property == null) || (!property.IsBaseClassProperty))
            {
                return; // Only base class property has Acquire Icon
            }

            DataGridViewCell Cell = Row.Cells[e.ColumnIndex];

            // Paint cell background and border
            e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);

            // Calculate Border size
            int topBorderWidth = 1;
            int bottomBorderWidth = 1;
            int leftBorderWidth = 1;
            int rightBorderWidth = 1;
            if (e.AdvancedBorderStyle.All != DataGridViewAdvancedCellBorderStyle.NotSet)
            {
                // All edges share the same border style
                int borderWidth = BorderWidth(e.AdvancedBorderStyle.All);
                rightBorderWidth = borderWidth;
                leftBorderWidth = borderWidth;
                bottomBorderWidth = borderWidth;
                topBorderWidth = borderWidth;
            }
            else
            {
                // Each edge has its own border style
                topBorderWidth = BorderWidth(e.AdvancedBorderStyle.Top);
                bottomBorderWidth = BorderWidth(e.AdvancedBorderStyle.Bottom);
                leftBorderWidth = BorderWidth(e.AdvancedBorderStyle.Left);
                rightBorderWidth = BorderWidth(e.AdvancedBorderStyle.Right);
            }

            // Paint cell value - Check for display width before centering
            int hightMinusBorder = e.CellBounds.Height - topBorderWidth - bottomBorderWidth;
            int topPoint = 1;
            if (e.CellStyle.Font.Size < hightMinusBorder)
            {
                topPoint = System.Convert.ToInt32((hightMinusBorder - e.CellStyle.Font.Height) / 2);
            }
            e.Graphics.DrawString(
                Cell.Value.ToString(),
                e.CellStyle.Font,
                new SolidBrush(e.CellStyle.ForeColor),
                new PointF(e.CellBounds.X + leftBorderWidth, e.CellBounds.Y + topPoint));

            // Draw Bitmap and reserve Rectangle on the right
            Bitmap image = property.IsOverriden ? OverrideBitmap : AcquireBitmap;
            
            double dpiX = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            double dpiY = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);

            // The 16 px icon is scaled by the monitor DPI factor, so a factor of 1.5 gives 24 px.
            int imageWidth = System.Convert.ToInt32(16d * dpiX);
            int imageHeight = System.Convert.ToInt32(16d * dpiY);

            // Draw background color
            Rectangle innerRect = new Rectangle(
                e.CellBounds.Right -rightBorderWidth - imageWidth-6,
                e.CellBounds.Y + topBorderWidth,
                imageWidth+6,
                hightMinusBorder);
            e.Graphics.FillRectangle(new SolidBrush(e.CellStyle.BackColor), innerRect);

            // Draw image to inner background
            topPoint = 1;
            if (imageHeight < hightMinusBorder)
            {
                topPoint = System.Convert.ToInt32((hightMinusBorder - imageHeight) / 2);
            }
            // The icon sits 3 px inside the right end of the cleared strip.
            innerRect = new Rectangle(
                e.CellBounds.Right - rightBorderWidth - imageWidth-3,
                e.CellBounds.Y + topPoint,
                imageWidth,
                imageHeight);
            e.Graphics.DrawImage(image, innerRect);

            // The tooltip names the base class it inherits from or overrides. It is only set when
            // the class is mapped, matching the clicks, which are ignored otherwise.
            if (m_bClassMapped)
            {
                Cell.ToolTipText = string.Format(
                    property.IsOverriden ? LocalResources.IDS_PROPERTY_MAPPING_CUSTOM_TOOLTIP : LocalResources.IDS_PROPERTY_MAPPING_INHERIT_TOOLTIP, m_BaseClassDisplayName);
            }

            // We finished painting
            e.Handled = true;
        }

        /// <summary>
        /// Event handler to popup menu of the mode or change the Aquire column all the property values in the grid.
        /// </summary>
        private void m_datagridviewPropertyMapping_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // An unmapped class is read-only, so the acquire and override menu is not offered.
            if (!m_bClassMapped)
            {
                return;
            }

            // We listen for the click on the Acquire column only
            if (e.ColumnIndex < 0 || e.ColumnIndex >= m_datagridviewPropertyMapping.Columns.Count)
            {
                return;
            }

            if (m_datagridviewPropertyMapping.Columns[e.ColumnIndex].Name != "P&ID Property Column")
            {
                return;
            }

            // Valid row
            if (e.RowIndex < 0 || e.RowIndex >= m_datagridviewPropertyMapping.Rows.Count)
            {
                return;
            }

            // Only base class property has Acquire Icon
            PropertyType property = m_datagridviewPropertyMapping.Rows[e.RowIndex].Tag as PropertyType;
            if ((property == null) || (!property.IsBaseClassProperty))
            {
                return;
            }

            // Control key held
            if (Control.ModifierKeys == Keys.Control)
            {
                // Add/override all if not current state
                bool bOverride = !property.IsOverriden;
                for (int row = 0; row < m_datagridviewPropertyMapping.RowCount; row++)
                {
                    PropertyType current = m_datagridviewPropertyMapping.Rows[row].Tag as PropertyType;
                    if (current.IsBaseClassProperty)
                    {
                        ChangeAcquisionState(e.ColumnIndex, row, bOverride);
                    }
                }
                return;
            }

            // Popup Selection Menu
            ContextMenuStrip Menu = AcquireMenu;
            AcquireItem.Text = string.Format(Local_Resources.IDS_ACQUIRE_TOOLSTRIP, m_BaseClassDisplayName);
            AcquireItem.Checked = !property.IsOverriden;
            OverrideItem.Checked = property.IsOverriden;
            Rectangle rectangle = m_datagridviewPropertyMapping.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            Point location = m_datagridviewPropertyMapping.PointToScreen(rectangle.Location);
            // With a cell 200 wide and 22 high, the menu opens 50 px right of and 11 px below the
            // cell's top-left corner.
            int left = rectangle.Width / 4; // keep the menu closer to the imaeg center
            int top = rectangle.Height / 2; // mouse pointer on the menu
            // The menu's Tag carries the clicked cell's event args so that the item handler knows
            // which row to change.
            Menu.Tag = e;
            Menu.Show(location.X +left, location.Y+top);
        }

        /// <summary>
        /// Event listener for the selection of an item from the Acquire Property menu.
        /// </summary>
        private void m_AcquireMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Don't change unless switch to new item
            ToolStripMenuItem SelectedMenu = e.ClickedItem as ToolStripMenuItem;
            // The checked item is the current state, so clicking it changes nothing.
            if ((SelectedMenu== null) || (SelectedMenu.Checked))
            {
                return;
            }

            // Indicator for which cell this is for
            DataGridViewCellEventArgs cellEventArgs = AcquireMenu.Tag as DataGridViewCellEventArgs;
            if (cellEventArgs == null)
            {
                return;
            }

            // A null value toggles the row between acquiring and overriding.
            ChangeAcquisionState(cellEventArgs.ColumnIndex, cellEventArgs.RowIndex, null);
        }

        /// <summary>
        /// Change the aquistion state of the property
        /// </summary>
        /// <param name="columnIndex">Columnindex of the acquire column</param>
        /// <param name="rowIndex">Rowindex of the property</param>
        /// <param name="bOverride">Override mode True, otherwise false</param>
        private void ChangeAcquisionState(int columnIndex, int rowIndex, bool? bOverride)
        {
            // Get the related objects
            DataGridViewRow row = m_datagridviewPropertyMapping.Rows[rowIndex];
            DataGridViewCell cell = row.Cells[columnIndex];
            PropertyType property = row.Tag as PropertyType;
            if (property == null)
            {
                return; // Not a valid cell
            }

            // Only if actual shift state
            if ((bOverride != null) && ((property.IsOverriden && bOverride == true) || (!property.IsOverriden && bOverride == false)))
            {
                return;
            }

            // Scope the settings
            string strPIDPropName = cell.Tag.ToString();
            if (property.IsOverriden)
            {
                if (m_pnp3dMapping.UnMapPIDPropertyTo3dProperty(m_strPnIDClassName, strPIDPropName))
                {
                    property.IsOverriden = false;

                    // refresh values
                    m_bInitializeGridView = true;
                    // Display the Validation only setting
                    row.Cells["Validate Column"].Value = m_pnp3dMapping.GetPIDPropertyValidate(m_strPnIDClassName, strPIDPropName);

                    // Display mapped value in class
                    string strMappedIn3d = m_pnp3dMapping.GetMappedProperty(m_strPnIDClassName, strPIDPropName);
                    DataGridViewComboBoxCell comboboxcell = row.Cells["3D Piping Property Column"] as DataGridViewComboBoxCell;
                    // An empty mapped name selects the trailing "No Mapping" item. A name that
                    // matches no item leaves the combo's value unchanged.
                    if (string.IsNullOrEmpty(strMappedIn3d))
                    {
                        comboboxcell.Value = comboboxcell.Items[comboboxcell.Items.Count - 1];
                    }
                    else
                    {
                        foreach (PropertyNameAndDisplayName item in comboboxcell.Items)
                        {
                            if (string.Compare(item.Name, strMappedIn3d, StringComparison.Ordinal) == 0)
                            {
                                comboboxcell.Value = item;
                                break;
                            }
                        }
                    }

                    m_bInitializeGridView = false;
                    // The font is applied after the flag is cleared. Restyling does not change the
                    // value, so no mapping call follows.
                    ChangeCellFont(comboboxcell, (PropertyNameAndDisplayName)comboboxcell.Value);

                    // Back on the inherited mapping, the row is locked again, as in the initial
                    // load.
                    row.Cells["Validate Column"].ReadOnly = true;
                    row.Cells["3D Piping Property Column"].ReadOnly = true;
                }
            }
            else
            {
                // Switching to override stores the row's current combo choice and Validate value
                // as this class's own mapping. "No Mapping" is stored as an empty name.
                bool bValidate = (bool)row.Cells["Validate Column"].Value;
                PropertyNameAndDisplayName value = row.Cells["3D Piping Property Column"].Value as PropertyNameAndDisplayName;
                string strItemName = string.Empty;
                if (string.Compare(value.DisplayName, LocalResources.IDS_NO_MAPPING, StringComparison.Ordinal) != 0)
                {
                    strItemName = value.Name;
                }
                if (m_pnp3dMapping.MapPIDPropertyTo3dProperty(m_strPnIDClassName, strPIDPropName, strItemName, bValidate))
                {
                    property.IsOverriden = true;
                    // An overridden row becomes editable in both the combo and the Validate
                    // column.
                    row.Cells["Validate Column"].ReadOnly = false;
                    row.Cells["3D Piping Property Column"].ReadOnly = false;
                }
            }

            // Draw appropriate symbol in cell
            m_datagridviewPropertyMapping.UpdateCellValue(columnIndex, rowIndex);
                
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
