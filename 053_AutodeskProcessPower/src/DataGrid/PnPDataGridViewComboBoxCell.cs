/*
 * Two grid cells that carry the IPnPAcquisiteCell settings: a text box cell and a combo box cell.
 * Both hold a class name, a property name, a project, a bound-column read-only flag and two
 * acquisition flags. Both narrow the editing control by PnPDataGridViewControl.STATEBUTTONWIDTH
 * when IsAquisite is on, ignore clicks while the grid is editing, and copy all settings in Clone.
 * The text box cell enables or disables its editor from the two flags each time editing starts.
 * The combo box cell edits through PnPDataGridViewComboBox, whose list widens to fit its items,
 * and calls AcPpDataGrid.SetPsKeepFocus(true) after a mouse-up during editing.
 */
using System;
using System.Windows.Forms;

using Autodesk.ProcessPower.ProjectManager.XmlUtils;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPCommon.PnPDictionary;
using System.Drawing;
using Autodesk.ProcessPower.ProjectManager.Data;

namespace Autodesk.ProcessPower.DataGrid
{
    public class PnPDataGridViewTextBoxCell : DataGridViewTextBoxCell, IPnPAcquisiteCell
    {
        /// <summary>
        /// Starts true, while IsAquisite starts false, so only IsAquisite decides whether
        /// InitializeEditingControl disables the editor until this is changed.
        /// </summary>
        private bool m_IsAquisiteMode = true;
        private string m_className = String.Empty;
        private string m_propertyName = String.Empty;

        public PnPDataGridViewTextBoxCell()
        {
        }

        #region IPnPAcquisiteCell Members
        /// <summary>
        /// Re-entry guard for OnMouseClick; it is true only while that method runs.
        /// </summary>
        private bool m_bMouseClicked = false;
        private bool m_isAq = false;
        private bool m_boundColumnReadOnly = false;
        private Project m_proj = null;

        /// <summary>
        /// The setter ignores false, so the flag can be turned on but never back off for this cell.
        /// </summary>
        public bool IsAquisite
        {
            get
            {
                return m_isAq && m_isAq;
            }
            set
            {
                if (value)
                    m_isAq = value;
            }
        }

        public bool IsAquisiteMode
        {
            get
            {
                return m_IsAquisiteMode;
            }
            set
            {
                m_IsAquisiteMode = value;
            }
        }

        public bool IsBoundColumnReadOnly
        {
            get
            {
                return m_boundColumnReadOnly;
            }
            set
            {
                m_boundColumnReadOnly = value;
            }
        }

        /// <summary>
        /// Class name of this element
        /// </summary>
        public string ClassName
        {
            get
            {
                return m_className;
            }
            set
            {
                m_className = value;
            }
        }

        /// <summary>
        /// Property Name of this property
        /// </summary>
        public string PropertyName
        {
            get
            {
                return m_propertyName;
            }
            set
            {
                m_propertyName = value;
            }
        }

        public Project ProjectPart
        {
            get
            {
                return m_proj;
            }
            set
            {
                m_proj = value;
            }
        }

        #endregion

        /// <summary>
        /// A call made while another is in progress returns at once. Clicks while the grid or this
        /// cell is editing never reach the base. Exceptions are swallowed, and the guard is reset
        /// in finally on every path.
        /// </summary>
        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            if (m_bMouseClicked)
                return;
            m_bMouseClicked = true;
            try
            {
                if (this.DataGridView.IsCurrentCellInEditMode || this.IsInEditMode)
                    return;
                base.OnMouseClick(e);
            }
            catch
            {
                return;
            }
            finally
            {
                m_bMouseClicked = false;
            }
        }

        /// <summary>
        /// 重载是为了应对ACA2013不使用row而使用Cell的问题
        /// </summary>
        public override void PositionEditingControl(bool setLocation, bool setSize, Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            // With IsAquisite off, the base layout is used as is. Otherwise the cell bounds,
            // shortened by STATEBUTTONWIDTH, serve as both bounds and clip. The editor keeps the
            // cell's left edge and leaves that strip free on the right; for a 150-pixel cell and a
            // constant of 20, the editor is 130 wide.
            if (!IsAquisite)
            {
                base.PositionEditingControl(setLocation, setSize, cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
                return;
            }
            Rectangle stickBounds = cellBounds;
            stickBounds.Width -= PnPDataGridViewControl.STATEBUTTONWIDTH;
            Rectangle editingPanelBounds = PositionEditingPanel(stickBounds, stickBounds, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
            Control editingControl = this.DataGridView.EditingControl;
            editingControl.Location = new Point(editingPanelBounds.X, editingPanelBounds.Y);
            editingControl.Size = new Size(cellBounds.Width - PnPDataGridViewControl.STATEBUTTONWIDTH, editingPanelBounds.Height); ;
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // The base call runs first so the shared editing control holds this cell's value
            // before its enabled state is set.
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            DataGridViewTextBoxEditingControl ctrl = DataGridView.EditingControl as DataGridViewTextBoxEditingControl;

            if (ctrl == null)
                return;
            // The grid reuses one editing control across cells of this type, so the control is
            // explicitly re-enabled in the other case. Otherwise a cell edited after an acquired
            // one would stay locked. It is disabled only when both IsAquisiteMode and IsAquisite
            // are true.
            if (IsAquisiteMode && IsAquisite)
            {
                if (ctrl != null)
                {
                    ctrl.Enabled = false;
                }
            }
            else
            {
                if (ctrl != null)
                {
                    ctrl.Enabled = true;
                }
            }            
        }

        /// <summary>
        /// Copies each custom setting onto the base clone, returning null if the base produced
        /// another type. IsAquisite copies correctly because the clone starts false and only true
        /// is stored.
        /// </summary>
        public override object Clone()
        {
            PnPDataGridViewTextBoxCell cell = base.Clone() as PnPDataGridViewTextBoxCell;
            if (cell == null)
                return null;
            cell.IsAquisite = IsAquisite;
            cell.IsAquisiteMode = IsAquisiteMode;
            cell.PropertyName = PropertyName;
            cell.ClassName = ClassName;
            cell.ProjectPart = ProjectPart;
            cell.IsBoundColumnReadOnly = this.IsBoundColumnReadOnly;
            return cell;
        }
     }

    public class PnPDataGridViewComboBoxCell : DataGridViewComboBoxCell, IPnPAcquisiteCell
    {
        private bool m_IsAquisiteMode = true;
        private string m_className = String.Empty;
        private string m_propertyName = String.Empty;

        public PnPDataGridViewComboBoxCell()
        {
        }

        /// <summary>
        /// Kept and copied by Clone. InitializeEditingControl sets the editor's style itself and
        /// does not read this value.
        /// </summary>
        public ComboBoxStyle DropDownStyle
        {
            get
            {
                return m_dropdownstyle;
            }
            set
            {
                m_dropdownstyle = value;
            }
        }

        #region IPnPAcquisiteCell Members
        /// <summary>
        /// Re-entry guard for OnMouseClick.
        /// </summary>
        private bool m_bMouseClicked = false;
        private ComboBoxStyle m_dropdownstyle;
        private bool m_isAq = false;
        private bool m_boundColumnReadOnly = false;
        private Project m_proj = null;

        /// <summary>
        /// Only true is stored; assigning false leaves the flag unchanged.
        /// </summary>
        public bool IsAquisite
        {
            get
            {
                return m_isAq && m_isAq;
            }
            set
            {
                if (value)
                    m_isAq = value;
            }
        }

        public bool IsAquisiteMode
        {
            get
            {
                return m_IsAquisiteMode;
            }
            set
            {
                m_IsAquisiteMode = value;
            }
        }

        public bool IsBoundColumnReadOnly
        {
            get
            {
                return m_boundColumnReadOnly;
            }
            set
            {
                m_boundColumnReadOnly = value;
            }
        }

        /// <summary>
        /// Class name of this element
        /// </summary>
        public string ClassName
        {
            get
            {
                return m_className;
            }
            set
            {
                m_className = value;
            }
        }

        /// <summary>
        /// Property Name of this property
        /// </summary>
        public string PropertyName
        {
            get
            {
                return m_propertyName;
            }
            set
            {
                m_propertyName = value;
            }
        }

        public Project ProjectPart
        {
            get
            {
                return m_proj;
            }
            set
            {
                m_proj = value;
            }
        }
        #endregion

        /// <summary>
        /// 重载是为了应对ACA2013不使用row而使用Cell的问题
        /// </summary>
        public override void PositionEditingControl(bool setLocation, bool setSize, Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            // Same layout as the text box cell: the stock layout applies without the flag. With
            // it, the editor is placed in the cell bounds minus STATEBUTTONWIDTH on the right, and
            // its height is taken from the positioned panel.
            if (!IsAquisite)
            {
                base.PositionEditingControl(setLocation, setSize, cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
                return;
            }
            Rectangle stickBounds = cellBounds;
            stickBounds.Width -= PnPDataGridViewControl.STATEBUTTONWIDTH;
            Rectangle editingPanelBounds = PositionEditingPanel(stickBounds, stickBounds, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
            Control editingControl = this.DataGridView.EditingControl;
            editingControl.Location = new Point(editingPanelBounds.X, editingPanelBounds.Y);
            editingControl.Size = new Size(cellBounds.Width - PnPDataGridViewControl.STATEBUTTONWIDTH, editingPanelBounds.Height); ;

        }

        /// <summary>
        /// Returns early on re-entry or while the grid or this cell is editing. Any exception is
        /// swallowed, and finally clears the guard.
        /// </summary>
        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            if (m_bMouseClicked)
                return;
            m_bMouseClicked = true;
            try
            {
                if ((this.DataGridView.IsCurrentCellInEditMode) || (this.IsInEditMode))
                    return;
                base.OnMouseClick(e);
            }
            catch
            {
                return;
            }
            finally
            {
                m_bMouseClicked = false;
            }
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // After the base has loaded the items and value, the editor is switched to the
            // editable DropDown style, so text can be typed even though this cell's DropDownStyle
            // property may say otherwise.
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            ComboBox detailsView = DataGridView.EditingControl as ComboBox;
            if (detailsView != null)
            {
                detailsView.DropDownStyle = ComboBoxStyle.DropDown;
            }
        }

        /// <summary>
        /// Makes the grid host the widening combo box for this cell instead of the stock editing
        /// control.
        /// </summary>
        public override Type EditType
        {
            get
            {
                return typeof(PnPDataGridViewComboBox);
            }
        }

        /// <summary>
        /// Calls AcPpDataGrid.SetPsKeepFocus(true) only when the mouse-up arrives while this cell
        /// is editing.
        /// </summary>
        protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (IsInEditMode)
            {
                AcPpDataGrid.SetPsKeepFocus(true);
            }
        }

        public override object Clone()
        {
            // Copies the drop-down style and all acquisition settings onto the base clone.
            PnPDataGridViewComboBoxCell cell = base.Clone() as PnPDataGridViewComboBoxCell;
            cell.DropDownStyle = DropDownStyle;
            cell.IsAquisite = IsAquisite;
            cell.IsAquisiteMode = IsAquisiteMode;
            cell.PropertyName = PropertyName;
            cell.ClassName = ClassName;
            cell.ProjectPart = ProjectPart;
            
            cell.IsBoundColumnReadOnly = this.IsBoundColumnReadOnly;
            return cell;
        }
    }
}
