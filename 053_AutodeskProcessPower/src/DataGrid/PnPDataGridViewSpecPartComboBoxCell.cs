/*
 * A grid cell, stored as a string, that edits through PnPDataGridViewComboBox bound to a
 * DataTable. Each time editing starts, InitializeEditingControl makes sure DataSource holds a
 * table with PartDesc and PartGuid columns and empties it. It then adds one row holding the cell's
 * current value and binds the combo box with PartDesc as both display and value member. Like the
 * other IPnPAcquisiteCell cells, it carries class, property, project and flag settings and narrows
 * the editor when IsAquisite is on. It ignores clicks while the grid is editing and calls
 * AcPpDataGrid.SetPsKeepFocus(true) on a mouse-up during editing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

using Autodesk.ProcessPower.PnPCommon.PnPDictionary;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.ProjectManager.Data;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.DataGrid
{
    public class PnPDataGridViewSpecPartComboBoxCell : DataGridViewTextBoxCell, IPnPAcquisiteCell
    {
        /// <summary>
        /// Re-entry guard for OnMouseClick; Clone copies its current state.
        /// </summary>
        private bool m_bMouseClicked = false;
        private ComboBoxStyle m_dropDownStyle;
        private bool m_IsAquisiteMode = true;
        private string m_className = String.Empty;
        private string m_propertyName = String.Empty;

        public PnPDataGridViewSpecPartComboBoxCell()
        {
            // New cells edit with a fixed pick list unless DropDownStyle is changed.
            m_dropDownStyle = ComboBoxStyle.DropDownList;
        }

        #region IPnPAcquisiteComboBoxCell Members
        private bool m_boundColumnReadOnly = false;
        private bool m_isAq = false;

        private Project m_proj = null;

        /// <summary>
        /// Only true is stored, so the flag cannot be switched off once set.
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
        /// Property Name of this element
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

        public ComboBoxStyle DropDownStyle
        {
            get
            {
                return m_dropDownStyle;
            }
            set
            {
                m_dropDownStyle = value;
            }
        }

        /// <summary>
        /// Shared by reference with clones. InitializeEditingControl replaces anything that is not
        /// a DataTable with a new table.
        /// </summary>
        public Object DataSource
        {
            get;
            set;
        }

        /// <summary>
        /// 重载是为了应对ACA2013不使用row而使用Cell的问题
        /// </summary>
        public override void PositionEditingControl(bool setLocation, bool setSize, Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            // Stock layout without the flag. With it, the editor keeps the cell's left edge, is
            // STATEBUTTONWIDTH narrower than the cell, and takes the panel's height.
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
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            // Only the widening combo box is set up; any other editor is left as the base prepared
            // it.
            PnPDataGridViewComboBox detailsView = DataGridView.EditingControl as PnPDataGridViewComboBox;
            if (detailsView == null)
            {
                return;
            }

            // A missing or non-table DataSource is replaced by a new two-column string table. An
            // existing table is reused but emptied, which also empties it for any clone sharing
            // it.
            DataTable dt = DataSource as DataTable;
            if (dt == null)
            {
                dt = new DataTable();
               
                DataColumn newCol = new DataColumn();
                newCol.DataType = System.Type.GetType("System.String");
                newCol.ColumnName = "PartDesc";
                dt.Columns.Add(newCol);

                newCol = new DataColumn();
                newCol.DataType = System.Type.GetType("System.String");
                newCol.ColumnName = "PartGuid";
                dt.Columns.Add(newCol);

                DataSource = dt;
            }
            else
            {
                dt.Rows.Clear();
            }

            // The list holds one row with the cell's current value in PartDesc and nothing in
            // PartGuid, so the editor offers just that value.
            DataRow defDr = dt.NewRow();
            defDr["PartDesc"] = this.Value;
            dt.Rows.Add(defDr);
            
            // The table is filled before binding. PartDesc serves as both the shown text and the
            // selected value, so the value written back is the same description text.
            detailsView.DropDownStyle = DropDownStyle;
            detailsView.FlatStyle = FlatStyle.Flat;
            detailsView.DataSource = DataSource;
            detailsView.DisplayMember = "PartDesc";
            detailsView.ValueMember = "PartDesc";
        }

        /// <summary>
        /// Makes the grid host the widening combo box for this cell.
        /// </summary>
        public override Type EditType
        {
            get
            {
                return typeof(PnPDataGridViewComboBox);
            }
        }

        public override System.Type ValueType
        {
            get
            {
                return typeof(string);
            }
        }

        public override Object DefaultNewRowValue
        {
            get { return string.Empty; }
        }

        public override object Clone()
        {
            // Copies the settings, the guard's current state and the DataSource reference onto the
            // base clone, so both cells use the same table.
            PnPDataGridViewSpecPartComboBoxCell cell = base.Clone() as PnPDataGridViewSpecPartComboBoxCell;
            if (cell == null)
                return null;
            cell.DropDownStyle = DropDownStyle;
            cell.m_bMouseClicked = m_bMouseClicked;
            cell.IsAquisite = IsAquisite;
            cell.IsAquisiteMode = IsAquisiteMode;
            cell.PropertyName = PropertyName;
            cell.ClassName = ClassName;
            cell.IsBoundColumnReadOnly = this.IsBoundColumnReadOnly;
            cell.ProjectPart = ProjectPart;                     
            cell.DataSource = DataSource;
            return cell;
        }

        /// <summary>
        /// Returns early on re-entry or while the grid or this cell is editing. It swallows
        /// exceptions and clears the guard in finally.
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
        /// Calls AcPpDataGrid.SetPsKeepFocus(true) only when the mouse-up comes during editing.
        /// </summary>
        protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (IsInEditMode)
            {
                AcPpDataGrid.SetPsKeepFocus(true);
            }
        }
    }
}
