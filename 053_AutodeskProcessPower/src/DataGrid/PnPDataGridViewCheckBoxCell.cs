/*
 * A DataGridView check box cell that carries the IPnPAcquisiteCell settings: a class name, a
 * property name, a project, a bound-column read-only flag and two acquisition flags. When
 * IsAquisite is on, PositionEditingControl narrows the editing area by
 * PnPDataGridViewControl.STATEBUTTONWIDTH; otherwise the stock layout is used. OnMouseClick
 * forwards a click only while the grid is not editing. Clone copies every custom setting, so
 * copies of the cell behave the same.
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
    public class PnPDataGridViewCheckBoxCell : DataGridViewCheckBoxCell, IPnPAcquisiteCell
    {
        private bool m_IsAquisiteMode = true;
        private string m_className = String.Empty;
        private string m_propertyName = String.Empty;

        public PnPDataGridViewCheckBoxCell()
        {
        }
        #region IPnPAcquisiteComboBoxCell Members
        /// <summary>
        /// Set only while OnMouseClick runs, so a nested call made during the base handler returns
        /// at once.
        /// </summary>
        private bool m_bMouseClicked = false;
        private bool m_isAq = false;
        private bool m_boundColumnReadOnly = false;
        private Project m_proj = null;

        /// <summary>
        /// Only true is ever stored and a false assignment is ignored, so once the flag is on it
        /// stays on for this cell.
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

        /// <summary>
        /// 重载是为了应对ACA2013不使用row而使用Cell的问题
        /// </summary>
        public override void PositionEditingControl(bool setLocation, bool setSize, Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            // Without the acquisition flag the stock layout applies, honoring setLocation and
            // setSize.
            if (!IsAquisite)
            {
                base.PositionEditingControl(setLocation, setSize, cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
                return;
            }
            // The reduced rectangle is passed as both bounds and clip, so the panel keeps the
            // cell's left edge and leaves a strip of STATEBUTTONWIDTH free on the right. With a
            // 120-pixel cell and a constant of 20, the control gets 100 pixels. Location and size
            // are always set here, whatever setLocation and setSize say.
            Rectangle stickBounds = cellBounds;
            stickBounds.Width -= PnPDataGridViewControl.STATEBUTTONWIDTH;
            Rectangle editingPanelBounds = PositionEditingPanel(stickBounds, stickBounds, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
            Control editingControl = this.DataGridView.EditingControl;
            editingControl.Location = new Point(editingPanelBounds.X, editingPanelBounds.Y);
            editingControl.Size = new Size(cellBounds.Width - PnPDataGridViewControl.STATEBUTTONWIDTH, editingPanelBounds.Height); ;
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            if (m_bMouseClicked)
                return;
            m_bMouseClicked = true;
            try
            {
                // Clicks are dropped while the grid's current cell or this cell is editing. Any
                // exception from this check or from the base handler is swallowed, and the finally
                // block clears the guard on every path.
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

        public override object Clone()
        {
            // A clone starts with IsAquisite false, and the setter stores only true, so the copied
            // flag ends up equal to this cell's. A base result of another type returns null.
            PnPDataGridViewCheckBoxCell cell = base.Clone() as PnPDataGridViewCheckBoxCell;
            if (cell == null)
                return null;
            cell.IsAquisite = IsAquisite;
            cell.IsAquisiteMode = IsAquisiteMode;
            cell.PropertyName = PropertyName;
            cell.ClassName = ClassName;
            cell.IsBoundColumnReadOnly = this.IsBoundColumnReadOnly;
            cell.ProjectPart = ProjectPart;
            return cell;
        }
    }
}
