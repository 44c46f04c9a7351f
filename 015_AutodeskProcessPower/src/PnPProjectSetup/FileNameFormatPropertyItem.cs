/*
 * Edits one segment of a file-name format (name, type, length and delimiter) as a row placed
 * inside a parent Panel together with sibling rows. Initialize fills the type list and loads a
 * FileNameFormat into the controls, and the Property getter writes the controls back into that
 * same object. Edits in the text and combo boxes run the validation handlers, which show or hide
 * the shared red error panel, and then mark the owner control dirty. The delete button removes the
 * row from its parent panel. Hovering over it sets the owner's IsCancelFileNameValidation flag, so
 * that leaving an invalid name box to click it does not cancel the focus change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class FileNameFormatPropertyItem : UserControl
    {
        /// <summary>
        /// Entry of the type combo box. ToString returns the display name, which the combo box and
        /// both owner-draw handlers show as the item text.
        /// </summary>
        private class TypeItem
        {
            /// <summary>
            /// Category of the entry. It decides the range of the length list and whether the
            /// length combo box is enabled.
            /// </summary>
            public FileNameFormatNameType Type;
            /// <summary>
            /// Key that is compared ordinally with m_property.Type in Initialize and written back
            /// by the Property getter. It holds the enum name for String and Number entries and the
            /// picklist name for Locatable entries.
            /// </summary>
            public string TypeName = string.Empty;
            public string TypeDisplayName = string.Empty;

            public TypeItem() { }
            public TypeItem(string name, string displayName, FileNameFormatNameType type)
            {
                this.TypeName = name;
                this.TypeDisplayName = displayName;
                this.Type = type;
            }

            public override string ToString()
            {
                return this.TypeDisplayName;
            }
        }

        /// <summary>
        /// Chooses the message that ShowErrorMsg shows. None is passed together with bShow false to
        /// hide the panel.
        /// </summary>
        public enum FileNameFormatErrorType
           {
                FileNameEmpty = 0,
                DelimiterContainInvalidChar,
                FileNameInvalidChars,
                FileNameTooLong,
                FileNameDuplicate,
                None
           }

        /// <summary>
        /// Dialog passed to the exclusive-mode check before a row is deleted. It is taken from the
        /// owner's ParentForm when the row is built.
        /// </summary>
        private EditProjectSettingsDlg m_form = null;
        private FileNameFormat m_property  = null;

        /// <summary>
        /// Exclusive upper bounds used by PopulateLengthComboBox. Its loop runs k &lt; max, so
        /// Number offers 1..9 and String offers 1..255.
        /// </summary>
        private const int MAX_LENFTH_FOR_NUMERIC = 10;
        private const int MAX_LENFTH_FOR_DELEMITER = 10;
        /// <summary>
        /// Checked against the untrimmed text, so leading and trailing spaces count toward the 30
        /// characters.
        /// </summary>
        private const int MAX_LENGTH_FOR_NAME = 30;
        private const int MAX_LENGTH_FOR_STRING = 256;

        /// <summary>
        /// Extra pixels added above the item at index 2 (the first picklist entry) so a separator
        /// line can be drawn between the built-in types and the picklist types.
        /// </summary>
        private const int COMBOBOX_SEPERATOR_HEIGHT = 3;

        /// <summary>
        /// Set by every delimiter TextChanged that runs while the handler is attached. Once true,
        /// AddOrRemoveDefaultDelimiter leaves the delimiter alone.
        /// </summary>
        bool m_bUserModifiedDelimiter = false;

        /// <summary>
        /// Puts "-" into an empty delimiter when bAdd is true, and otherwise clears a delimiter
        /// that is exactly "-". The handler is detached around the change, so this programmatic
        /// edit does not set m_bUserModifiedDelimiter, run validation or mark the owner dirty.
        /// </summary>
        public void AddOrRemoveDefaultDelimiter(bool bAdd)
        {
            if (m_bUserModifiedDelimiter)
            {
                return;
            }

            this.m_tb_dimiliter.TextChanged -= this.m_tb_dimiliter_TextChanged;
            if (bAdd == true)
            {
                // if the Delimiter TextBox is empty, set the text to "-".
                if (string.IsNullOrEmpty(this.m_tb_dimiliter.Text) == true)
                {
                    this.m_tb_dimiliter.Text = "-";
                }
            }
            else
            {
                // if the delimiter textbox contains "-", clear it
                if (String.Compare(this.m_tb_dimiliter.Text, "-", StringComparison.Ordinal) == 0)
                {
                    this.m_tb_dimiliter.Text = string.Empty;
                }
            }

            this.m_tb_dimiliter.TextChanged += this.m_tb_dimiliter_TextChanged;
        }

        /// <summary>
        /// Each read copies the current control values into m_property and returns that same
        /// instance. Length is set to -1 for empty text, to the number for numeric text (for
        /// example "5" gives 5), and is left unchanged for non-numeric text. Type and NameType stay
        /// unchanged when nothing is selected.
        /// </summary>
        public FileNameFormat Property
        {
            get
            {
                if (this.m_property == null)
                {
                    Debug.Fail("invalid property");
                    return null;
                }

                // set name  
                this.m_property.Name = this.m_tb_name.Text.Trim();

                // set type 
                if (this.m_cb_type.SelectedItem != null)
                {
                    TypeItem item = this.m_cb_type.SelectedItem as TypeItem;
                    if (item != null)
                    {
                        this.m_property.Type = item.TypeName;
                    }
                }

                TypeItem titem = this.m_cb_type.SelectedItem as TypeItem;
                if (titem != null)
                {
                    this.m_property.NameType = titem.Type;
                }

                // set length 
                int length = 0;
                if (!string.IsNullOrEmpty(this.m_cb_length.Text))
                {
                    if (int.TryParse(this.m_cb_length.Text, out length))
                    {
                        this.m_property.Length = length;
                    }
                }
                else
                {
                    this.m_property.Length = -1;
                }


                // set delimiter
                this.m_property.Delimiter = this.m_tb_dimiliter.Text;

                return this.m_property;

            }
        }

        public FileNameFormatPropertyItem(FileNameFormatDefinitionUserCtrl owner)
        {
            // Assigned first because the change handlers raised while Initialize runs dereference
            // FileNameFormatControl without a null check.
            this.FileNameFormatControl = owner;
            
            this.m_form = (EditProjectSettingsDlg)this.FileNameFormatControl.ParentForm;
            // A new, empty format for a row the user is adding.
            this.m_property = new FileNameFormat();

            InitializeComponent();
            // The delimiter handler is detached while values are loaded, so loading does not count
            // as a user edit. Changes to the name and type still raise their handlers and mark the
            // owner dirty.
            this.m_tb_dimiliter.TextChanged -= this.m_tb_dimiliter_TextChanged;
            this.Initialize();
            this.m_tb_dimiliter.TextChanged += this.m_tb_dimiliter_TextChanged;
        }

        /// <summary>
        /// Loads an existing format. A null property falls back to a new FileNameFormat, so
        /// m_property is never null after construction.
        /// </summary>
        public FileNameFormatPropertyItem(FileNameFormat property, FileNameFormatDefinitionUserCtrl owner)
        {
            this.FileNameFormatControl = owner;

            this.m_form = (EditProjectSettingsDlg)this.FileNameFormatControl.ParentForm;
            InitializeComponent();

            if (property != null)
            {
                this.m_property = property;
            }
            else
            {
                this.m_property = new FileNameFormat();
            }

            this.m_tb_dimiliter.TextChanged -= this.m_tb_dimiliter_TextChanged;
            this.Initialize();
            this.m_tb_dimiliter.TextChanged += this.m_tb_dimiliter_TextChanged;
        }

        public void SetNameFocused()
        {
            this.m_tb_name.Select();
        }

        /// <summary>
        /// Builds the type list in a fixed order: String (selected), Number, then the picklist
        /// entries. This puts the first picklist entry at index 2, where the owner-draw handlers
        /// draw the separator. Selecting String raises SelectedIndexChanged, which fills the length
        /// list with 1..255. The stored values are loaded afterwards, and length is loaded last
        /// because each type change clears the length text. The method always returns true.
        /// </summary>
        private bool Initialize()
        {
                        
            this.HeaderTitlesVisible = false;
           
            this.SetErrorVisible(false, null);

            // initialize the file name type comboxbox 
            TypeItem item = new TypeItem(FileNameFormatNameType.String.ToString(), LocalResources.IDS_FILE_NAME_FORMAT_TYPE_STRING, FileNameFormatNameType.String);
            // Selecting this item raises m_cb_type_SelectedIndexChanged right away, so the length
            // list is ready before any stored length is applied.
            this.m_cb_type.Items.Add(item);
            this.m_cb_type.SelectedItem = item;
           
            item = new TypeItem(FileNameFormatNameType.Number.ToString(), LocalResources.IDS_FILE_NAME_FORMAT_TYPE_NUMERIC, FileNameFormatNameType.Number);
            this.m_cb_type.Items.Add(item);

            // attributes 
            PnIdProject project = PlantApplication.ProjectPart("PnId") as PnIdProject;
            PnPPicklistCollection cols = project.Picklists;
            // Only regular picklists become Locatable types, the end-connection picklist is
            // skipped, and picklists with no type are ignored.
            foreach (PnPPicklist col in cols)
            {
                string type = col.Type;
                if (string.IsNullOrEmpty(type))
                {
                    continue;
                }

                if (string.Compare(type, Project.PicklistRegular, StringComparison.OrdinalIgnoreCase) == 0 &&
                    string.Compare(col.Name, Project.PicklistEndConnection, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // picklist in mdb uses displayname as hard-coded value, but name for LDB which displayname is actually the localized name.
                    string displayName = string.IsNullOrEmpty(col.DisplayName) ? col.Name : col.DisplayName;                   
                   
                    // check the localization dll to find out the lozalized string if we can't find the strint in the project string tabel
                    string localName = string.Empty;
                    // Looks up the display name in the layer-names string table. A found but empty
                    // translation leaves the display name as it was.
                    if (project.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.IDS_LAYER_NAMES, displayName, ref localName))
                    {
                        if (!string.IsNullOrEmpty(localName))
                        {
                            displayName = localName;
                        }
                    }

                    // Locatable entries keep the picklist name as their key and show the possibly
                    // localized display name.
                    item = new TypeItem(col.Name, displayName, FileNameFormatNameType.Locatable);
                    this.m_cb_type.Items.Add(item);
                }
            }

            // assigne value to fields
            if (m_property != null)
            {
                this.m_tb_name.Text = this.m_property.Name;
                string typeKey = this.m_property.Type.ToString();
                this.m_cb_type.Text = typeKey;
                // Selects the entry whose key matches the stored type exactly (ordinal,
                // case-sensitive). If no key matches, the selection made by the earlier steps
                // stays.
                foreach (object obj in this.m_cb_type.Items)
                {
                    TypeItem ti = obj as TypeItem;
                    if (ti != null && string.Compare(ti.TypeName, typeKey, StringComparison.Ordinal) == 0)
                    {
                        this.m_cb_type.SelectedItem = ti;
                        break;
                    }
                }

                // Zero or a negative value, such as the -1 the Property getter writes for an empty
                // length, is shown as empty text.
                if (this.m_property.Length > 0)
                {
                    this.m_cb_length.Text = this.m_property.Length.ToString();
                }
                else
                {
                    this.m_cb_length.Text = string.Empty;
                }

                this.m_tb_dimiliter.Text = this.m_property.Delimiter;
            }

            return true;
        }

        /// <summary>
        /// Sets max to 0 for any type other than Number or String, so ProjectInfo and Locatable get
        /// an empty list. m_cb_length_TextChanged then clears any text typed into it.
        /// </summary>
        private void PopulateLengthComboBox(FileNameFormatNameType type)
        {
            int max = type == FileNameFormatNameType.Number ? MAX_LENFTH_FOR_NUMERIC : type == FileNameFormatNameType.String ? MAX_LENGTH_FOR_STRING : 0;
            this.m_cb_length.Items.Clear();
            for (int k = 1; k < max; k++)
            {
                this.m_cb_length.Items.Add(k.ToString());
            }
        }

       

        /// <summary>
        /// One error panel serves the whole row. The given control is highlighted as white on red,
        /// or reset to black on white when the error is hidden.
        /// </summary>
        private void SetErrorVisible(bool bVisible, Control ctrl)
        {
            this.m_panel_error_msg.Visible = bVisible;

            if (ctrl != null)
            {
                if (bVisible)
                {
                    ctrl.ForeColor = Color.White;
                    ctrl.BackColor = Color.Red;
                }
                else
                {
                    ctrl.ForeColor = Color.Black;
                    ctrl.BackColor = Color.White;
                }
            }
        }

        public FileNameFormatDefinitionUserCtrl FileNameFormatControl
        {
            get;
            set;
        }

        /// <summary>
        /// Reading returns true if any header label is visible. Setting shows or hides every label
        /// in the titles panel.
        /// </summary>
        public bool HeaderTitlesVisible
        {
            get
            {
                foreach (Control ctrl in this.m_panel_titles.Controls)
                {
                    if (ctrl.Visible)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                foreach (Control ctrl in this.m_panel_titles.Controls)
                {
                    ctrl.Visible = value;
                }
            }
        }
        
        /// <summary>
        /// Checks run in this order and stop at the first failure: bypass flag, empty trimmed name,
        /// untrimmed length over 30, invalid characters, duplicate name. A failure shows its
        /// message and cancels, which keeps focus in the name box. Passing all checks hides the
        /// error panel.
        /// </summary>
        private void m_tb_name_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.FileNameFormatControl != null && this.FileNameFormatControl.IsCancelFileNameValidation)
            {
                e.Cancel = false;
                return;
            }

            if (string.IsNullOrEmpty(this.m_tb_name.Text.Trim()))
            {
                this.ShowErrorMsg(FileNameFormatErrorType.FileNameEmpty, true, this.m_tb_name);
                e.Cancel = true;
                return;
            }

            if (this.m_tb_name.Text.Length > MAX_LENGTH_FOR_NAME)
            {
                this.ShowErrorMsg(FileNameFormatErrorType.FileNameTooLong, true, this.m_tb_name);
                e.Cancel = true;
                return;
            }

            if (!Util.CheckValidCharactersForCategoryOrPropertyName(this.m_tb_name.Text))
            {
                this.ShowErrorMsg(FileNameFormatErrorType.FileNameInvalidChars, true, this.m_tb_name);
                e.Cancel = true;
                return;
            }

            // check duplicated names
            if (isPropertyNameDuplicate(this.m_tb_name.Text.Trim()))
            {
                this.ShowErrorMsg(FileNameFormatErrorType.FileNameDuplicate, true, this.m_tb_name);
                e.Cancel = true;
                return;
            }

            this.ShowErrorMsg(FileNameFormatErrorType.None, false, this.m_tb_name);
            e.Cancel = false;
        }

        /// <summary>
        /// Compares the trimmed name, ignoring case, with every other row in the same parent Panel,
        /// so "Area" and "area" clash. Reading item.Property also rewrites that row's
        /// FileNameFormat from its controls. A row that is not inside a Panel never reports a
        /// duplicate.
        /// </summary>
        private bool isPropertyNameDuplicate(string name)
        {
            Panel panel = this.Parent as Panel;
            if(panel == null)
            {
                return false;
            }

            foreach (FileNameFormatPropertyItem item in panel.Controls)
            {
                if (this != item)
                {
                    if (string.Compare(name, item.Property.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// The row is removed only when the exclusive-mode call succeeds. A false return leaves the
        /// row in place.
        /// </summary>
        private void m_bt_delete_Click(object sender, EventArgs e)
        {
            // Check Out the ProjectSetup.pmx file if needed
            if (Util.SetCurrentProjectExclusiveMode(true, true, m_form) == false)
            {
                return;                
            }

            Panel panel = this.Parent as Panel;
            if(panel != null)
            {
                panel.Controls.Remove(this);
            }
        }

        /// <summary>
        /// A type change rebuilds the length list for the new type and clears the current length.
        /// Length is disabled for ProjectInfo and Locatable types.
        /// </summary>
        private void m_cb_type_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_cb_type.SelectedItem != null)
            {
                TypeItem item = this.m_cb_type.SelectedItem as TypeItem;

                this.PopulateLengthComboBox(item.Type);
                this.m_cb_length.SelectedIndex = -1;
                this.m_cb_length.Text = string.Empty;

                if(item.Type == FileNameFormatNameType.ProjectInfo || item.Type == FileNameFormatNameType.Locatable)
                {
                    this.m_cb_length.Enabled = false;
                }
                else
                {
                    this.m_cb_length.Enabled = true;
                }

                this.FileNameFormatControl.IsDirty = true;
            }
        }

        /// <summary>
        /// Validates on every keystroke so the error shows at once. The throwaway CancelEventArgs
        /// means only the message and the highlight take effect here, not the focus cancel.
        /// </summary>
        private void m_tb_name_TextChanged(object sender, EventArgs e)
        {
            // through validation for the text
            m_tb_name_Validating(this.m_tb_name, new System.ComponentModel.CancelEventArgs());
            this.FileNameFormatControl.IsDirty = true;
        }

        /// <summary>
        /// Cuts the delimiter to 10 characters, so pasting 12 characters keeps the first 10.
        /// Assigning Text raises this handler again with the shortened text, which then passes the
        /// length check. Any edit that reaches this handler counts as a user edit.
        /// </summary>
        private void m_tb_dimiliter_TextChanged(object sender, EventArgs e)
        {
            if (this.m_tb_dimiliter.Text.Length > MAX_LENFTH_FOR_DELEMITER)
            {
                this.m_tb_dimiliter.Text = this.m_tb_dimiliter.Text.Substring(0, MAX_LENFTH_FOR_DELEMITER);
            }

            m_tb_dimiliter_Validating(this.m_tb_dimiliter, new System.ComponentModel.CancelEventArgs());

            m_bUserModifiedDelimiter = true;

            this.FileNameFormatControl.IsDirty = true;
        }

        /// <summary>
        /// Only the InvalidChar status is rejected. Any other status that IsValidFilename returns
        /// is accepted.
        /// </summary>
        private void m_tb_dimiliter_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (FileHelper.IsValidFilename(this.m_tb_dimiliter.Text) == FileHelper.ErrorStatus.InvalidChar)
            {
                this.ShowErrorMsg(FileNameFormatErrorType.DelimiterContainInvalidChar, true, this.m_tb_dimiliter);
                e.Cancel = true;
                return;
            }

            this.ShowErrorMsg(FileNameFormatErrorType.None, false, this.m_tb_dimiliter);
            e.Cancel = false;
        }

        /// <summary>
        /// Hiding resets the highlight and returns without touching the message text. Showing sets
        /// the text for the given error type, and the too-long message has MAX_LENGTH_FOR_NAME
        /// formatted into it.
        /// </summary>
        private void ShowErrorMsg(FileNameFormatErrorType type, bool bShow, Control ctrl)
        {
            this.SetErrorVisible(bShow, ctrl);
            if (!bShow)
            {
                return;
            }

            switch (type)
            {
                case FileNameFormatErrorType.FileNameEmpty:
                    this.m_lb_error_msg.Text = LocalResources.IDS_FILE_NAME_FORMAT_EMPTY_NAME_ERR;
                    break;
                case FileNameFormatErrorType.DelimiterContainInvalidChar:
                    this.m_lb_error_msg.Text = LocalResources.IDS_FILE_NAME_FORMAT_INVALIDE_FILE_NAME_CHAR;
                    break;
                case FileNameFormatErrorType.FileNameInvalidChars:
                    this.m_lb_error_msg.Text = LocalResources.IDS_WRN_FILE_NAME_FORMAT_INVALID_CHARS;
                    break;
                case FileNameFormatErrorType.FileNameTooLong:
                    this.m_lb_error_msg.Text = string.Format(LocalResources.IDS_WRN_FILE_NAME_FORMAT_EMPTY_NAME, MAX_LENGTH_FOR_NAME);
                    break;
                case FileNameFormatErrorType.FileNameDuplicate:
                    this.m_lb_error_msg.Text = LocalResources.IDS_FILE_NAME_FORMAT_DUPLICATE_NAME;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps the text only if it matches a list entry exactly. For Number (1..9), typing "10"
        /// is cleared at "10", while for String "12" is kept. Each change marks the owner dirty.
        /// </summary>
        private void m_cb_length_TextChanged(object sender, EventArgs e)
        {
            string len = this.m_cb_length.Text;
            if (!this.m_cb_length.Items.Contains(len))
            {
                this.m_cb_length.Text = string.Empty;
            }
            this.FileNameFormatControl.IsDirty = true;
        }

        /// <summary>
        /// Each item's height and width come from the measured text. Index 2 gets
        /// COMBOBOX_SEPERATOR_HEIGHT extra pixels for the separator strip.
        /// </summary>
        private void m_cb_type_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            var item = this.m_cb_type.Items[e.Index];

            int seperatorHeight = 0;

            Size size = e.Graphics.MeasureString(item.ToString(), this.m_cb_type.Font).ToSize();
            e.ItemHeight = size.Height + seperatorHeight;
            e.ItemWidth = size.Width;

            if (e.Index == 2)
            {
                e.ItemHeight += COMBOBOX_SEPERATOR_HEIGHT;
            }
        }

        /// <summary>
        /// The text of item 2 is drawn below the separator strip. The strip is painted with the
        /// combo box background, and a line is drawn one pixel below its top, only while the list
        /// is dropped down and only for the list item, not for the edit portion.
        /// </summary>
        private void m_cb_type_DrawItem(object sender, DrawItemEventArgs e)
        {
            var item = this.m_cb_type.Items[e.Index];

            e.DrawBackground();
            e.DrawFocusRectangle();

            using (var brush = new SolidBrush(this.m_cb_type.ForeColor))
            {
                Rectangle layoutRectangle = e.Bounds;
                if (e.Index == 2)
                {
                    layoutRectangle = new Rectangle(
                        e.Bounds.Left, e.Bounds.Top + COMBOBOX_SEPERATOR_HEIGHT,
                        e.Bounds.Width, e.Bounds.Height - COMBOBOX_SEPERATOR_HEIGHT);
                }
                using (var stringFormat = new StringFormat())
                {
                    stringFormat.LineAlignment = StringAlignment.Center;
                    stringFormat.Alignment = StringAlignment.Near;
                    e.Graphics.DrawString(item.ToString(), this.m_cb_type.Font, brush, layoutRectangle, stringFormat);
                }
            }

            // Get proper backgound color for the seperator
            if (e.Index == 2 && e.State != DrawItemState.ComboBoxEdit && this.m_cb_type.DroppedDown)
            {
                Rectangle seperatorRect = new Rectangle(
                    e.Bounds.Left, e.Bounds.Top,
                    e.Bounds.Width, COMBOBOX_SEPERATOR_HEIGHT);
                using (var brush = new SolidBrush(this.m_cb_type.BackColor))
                {
                    e.Graphics.FillRectangle(brush, seperatorRect);
                }
                e.Graphics.DrawLine(SystemPens.ControlText, seperatorRect.Left + 2, seperatorRect.Top + 1, seperatorRect.Right - 2, seperatorRect.Top + 1);
            }
        }

        /// <summary>
        /// While the pointer is over delete, validation of the name box is bypassed, so an invalid
        /// name does not block clicking delete.
        /// </summary>
        private void m_bt_delete_MouseEnter(object sender, EventArgs e)
        {
            if (this.FileNameFormatControl != null)
            {
                this.FileNameFormatControl.IsCancelFileNameValidation = true;
            }
        }

        /// <summary>
        /// Turns the bypass flag off again once the pointer leaves the delete button.
        /// </summary>
        private void m_bt_delete_MouseLeave(object sender, EventArgs e)
        {
            if (this.FileNameFormatControl != null)
            {
                this.FileNameFormatControl.IsCancelFileNameValidation = false;
            }
        }
    }
}
