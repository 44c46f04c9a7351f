/*
 * A grid cell, stored as a string, that edits through a combo box filled from its own Items list,
 * plus that combo box and the item type it lists. When editing starts, the cell copies Items into
 * a PnPDataGridViewPropertyComboBox and selects or shows the entry whose Value matches the cell
 * value. The combo box reports the selected PnPDataGridViewDescriptionComboBoxItem's Value, not
 * its display text, as the edited value. On Enter it writes the chosen or typed text into the
 * cell, first adding it to Items when ContainsItem finds no match, and ends the edit. Items
 * display as value and description joined by a separator.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Autodesk.ProcessPower.PnPCommon.PnPDictionary;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.ProjectManager.Data;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.DataGrid
{
    public class PnPDataGridViewPropertyComboBoxCell : DataGridViewTextBoxCell, IPnPAcquisiteCell 
    {
        private bool m_bMouseClicked = false;
        /// <summary>
        /// The source list is copied into the editor on every edit. Clone hands the same ArrayList
        /// to the copy, so an item added through one cell appears in every cell sharing it.
        /// </summary>
        private ArrayList m_items;
        private ComboBoxStyle m_dropDownStyle;

        private bool m_IsAquisiteMode = true;
        private string m_className = String.Empty;
        private string m_propertyName = String.Empty;

        public PnPDataGridViewPropertyComboBoxCell()
        {
            m_items = new ArrayList();
            // New cells edit with a fixed pick list unless DropDownStyle is changed.
            m_dropDownStyle = ComboBoxStyle.DropDownList;
        }

        
        #region IPnPAcquisiteComboBoxCell Members
        private bool m_boundColumnReadOnly = false;
        private bool m_isAq = false;

        private Project m_proj = null;

        /// <summary>
        /// Assigning false is ignored, so once the flag is set it stays set.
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

        public System.Collections.ArrayList Items
        {
            get
            {
                return m_items;
            }
            set
            {
                m_items = value;
            }
        }

        /// <summary>
        /// 重载是为了应对ACA2013不使用row而使用Cell的问题
        /// </summary>
        public override void PositionEditingControl(bool setLocation, bool setSize, Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            // Stock layout without the flag. With it, the editor is placed in the cell bounds
            // minus STATEBUTTONWIDTH, keeping the left edge and leaving a strip on the right.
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

            // The grid reuses its editing control, so the style and list are reset from this cell
            // every time editing starts. Any other editor type gets no setup.
            PnPDataGridViewPropertyComboBox detailsView = DataGridView.EditingControl as PnPDataGridViewPropertyComboBox;
            if (detailsView == null)
            {
                return;
            }


            detailsView.DropDownStyle = DropDownStyle;
            detailsView.Items.Clear();
            foreach (Object obj in Items)
            {
                detailsView.Items.Add(obj);
            }

            // Finds the first description item whose trimmed Value equals the trimmed cell value.
            // A null cell value ends the search at once and leaves index at -1. For example, a
            // cell value of " 4in" matches an item whose Value is "4in".
            int index = -1;
            PnPDataGridViewDescriptionComboBoxItem compItem = null;
            foreach (Object obj in Items)
            {
                if (Value == null)
                {
                    break;
                }
                // Entries of another type leave compItem null and are skipped.
                compItem = obj as PnPDataGridViewDescriptionComboBoxItem;

                if (compItem != null && compItem.Value.Trim() == Value.ToString().Trim())
                {
                    index = Items.IndexOf(compItem);
                    break;
                }
            }

            // In pick-list mode the match is selected, or else the first entry, so an unlisted
            // value shows as the first item. An empty list leaves nothing selected.
            if (detailsView.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                if (index != -1)
                {
                    detailsView.SelectedIndex = index;
                }
                else if (detailsView.Items.Count > 0)
                {
                    detailsView.SelectedIndex = 0;
                }
            }
            else
            {                
                // In editable mode the text is taken from the matching item, otherwise from the
                // cell value, or is cleared when the value is null.
                if (index != -1)
                    detailsView.Text = compItem.Value;
                else
                    detailsView.Text = Value == null ? string.Empty : Value.ToString();
            }
            
        }

        public override Type EditType
        {
            get
            {
                return typeof(PnPDataGridViewPropertyComboBox);
            }
        }

        /// <summary>
        /// Values are kept as strings, the same form the editing combo box reports.
        /// </summary>
        public override System.Type ValueType
        {
            get
            {
                return typeof(string);
            }
        }

        public  ComboBoxStyle DropDownStyle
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
        /// New rows start with an empty string instead of null.
        /// </summary>
        public override Object DefaultNewRowValue
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The click guard's current state and Items are copied too. Items is passed by reference,
        /// so both cells share one list.
        /// </summary>
        public override object Clone()
        {
            PnPDataGridViewPropertyComboBoxCell cell = base.Clone() as PnPDataGridViewPropertyComboBoxCell;
            if (cell == null)
                return null;
            cell.Items = Items;
            cell.DropDownStyle = DropDownStyle;
            cell.m_bMouseClicked = m_bMouseClicked;
            cell.IsAquisite = IsAquisite;
            cell.IsAquisiteMode = IsAquisiteMode;
            cell.PropertyName = PropertyName;
            cell.ClassName = ClassName;
            cell.IsBoundColumnReadOnly = this.IsBoundColumnReadOnly;
            cell.ProjectPart = ProjectPart;

            return cell;
        }

        /// <summary>
        /// An item matches when it is a description item whose trimmed Value equals the trimmed
        /// text, or when its ToString() equals the text exactly; both tests are ordinal. A
        /// description item ("6", "Pipe") matches "6", " 6 " and "6 - Pipe". An empty list gives
        /// false.
        /// </summary>
        public bool ContainsItem(String itemStr)
        {
            foreach (object item in m_items)
            {
                if (item is PnPDataGridViewDescriptionComboBoxItem && (String.Compare(((PnPDataGridViewDescriptionComboBoxItem)item).Value.Trim(), itemStr.Trim(), StringComparison.Ordinal) == 0))
                {
                    return true;
                }
                else if(String.Compare(item.ToString(),itemStr,StringComparison.Ordinal)==0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Ignores re-entrant calls and clicks while the grid or this cell is editing. It swallows
        /// exceptions and resets the guard in finally.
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
        /// Calls AcPpDataGrid.SetPsKeepFocus(true) only for a mouse-up during editing.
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

    public class PnPDataGridViewPropertyComboBox : PnPDataGridViewComboBox
    {
        public PnPDataGridViewPropertyComboBox()
        {
            // Starts as a pick list; the cell applies its own DropDownStyle when editing begins.
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public override Object EditingControlFormattedValue
        {
            get
            {
                // Only a selected description item yields a value, and that value is its Value
                // without the description. Typed text with no selection, or a selected item of
                // another type, yields an empty string.
                if (this.SelectedItem != null && this.SelectedItem is PnPDataGridViewDescriptionComboBoxItem)
                {
                    return (this.SelectedItem as PnPDataGridViewDescriptionComboBoxItem).Value;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // Only string values are applied, as the control's text; other values are ignored.
                string str = value as string;
                if (str != null)
                {
                    this.Text = str;
                }
            }
        }

        public override object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            // Ignores the context and returns the same value as EditingControlFormattedValue.
            return EditingControlFormattedValue;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter with non-empty text in a property cell commits directly. In pick-list mode the
            // selected item's Value replaces the display text, so "6 - Pipe" becomes "6". An
            // unlisted value is added with an empty description, the cell is set, the edit ends,
            // and returning true stops further handling of the key. Other keys, empty text or
            // other cell types go to the base.
            if (keyData == Keys.Enter)
            {
                if (this.Text != string.Empty)
                {
                    PnPDataGridViewPropertyComboBoxCell cell = EditingControlDataGridView.CurrentCell as PnPDataGridViewPropertyComboBoxCell;
                    if (cell != null)
                    {
                        string cellText = this.Text;
                        if (this.DropDownStyle == ComboBoxStyle.DropDownList && this.SelectedItem is PnPDataGridViewDescriptionComboBoxItem)
                            cellText = ((PnPDataGridViewDescriptionComboBoxItem)this.SelectedItem).Value;
                        if (!cell.ContainsItem(cellText))
                        {
                            cell.Items.Add(new PnPDataGridViewDescriptionComboBoxItem(cellText, ""));
                        }
                        EditingControlDataGridView.CurrentCell.Value = cellText;
                        EditingControlDataGridView.EndEdit();
                        return true;
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }

    public class PnPDataGridViewDescriptionComboBoxItem
    {
        private String m_value;
        private String m_description;
        /// <summary>
        /// Set only by the three-argument constructor or the property; it decides which separator
        /// ToString uses.
        /// </summary>
        private bool m_bSpecDrivenProject;

        /// <summary>
        /// Leaves IsSpecDrivenProject false, so ToString uses the " - " separator.
        /// </summary>
        public PnPDataGridViewDescriptionComboBoxItem(String strValue, String strDescription)
        {
            m_value = strValue;
            m_description = strDescription;
        }

        public PnPDataGridViewDescriptionComboBoxItem(String strValue, String strDescription, bool bSpecDriven)
        {
            m_value = strValue;
            m_description = strDescription;
            m_bSpecDrivenProject = bSpecDriven;
        }        

        public String Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }

        public String Description
        {
            get
            {
                return m_description;
            }
            set
            {
                m_description = value;
            }
        }

        public bool IsSpecDrivenProject
        {
            get
            {
                return m_bSpecDrivenProject;
            }
            set
            {
                m_bSpecDrivenProject = value;
            }
        }

        /// <summary>
        /// Joins Value and Description with " - ", or with nothing for spec-driven items, and shows
        /// just Value when Description is null or empty. ("6", "Pipe") gives "6 - Pipe", or "6Pipe"
        /// when spec-driven.
        /// </summary>
        public override String ToString()
        {
            String con = " - ";
            if (m_bSpecDrivenProject)
                con = "";

            if (!string.IsNullOrEmpty(Description))
                return Value + con + Description;
            else
                return Value;
        }
    }
}
