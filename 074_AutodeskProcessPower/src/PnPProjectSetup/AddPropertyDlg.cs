/*
 * A dialog that collects a new property's name, display name and kind for a class table. OK checks
 * the name against the table's columns and asks PropertyDefinitionFactory for the kind's
 * definition class. That class then defines the property, given the table, the owning settings
 * dialog, this dialog and the 2D flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Adds a property to a class table of the project setup: its name, display name and kind; OK defines it
    /// through the kind's definition class (PropertyDefinitionFactory). A name the table has already is refused.
    /// </summary>
    public class AddPropertyDlg : Form
    {
        private readonly EditProjectSettingsDlg m_form;
        private readonly PnPTable m_table;
        private readonly bool m_b2d;
        private readonly TextBox m_textName = new TextBox();
        private readonly TextBox m_textDisplayName = new TextBox();
        private readonly ComboBox m_comboType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// Kept parallel to the combo's items: combo index i is the kind at m_types[i], because
        /// AddType adds both together.
        /// </summary>
        private readonly List<PnPObjectPropertyType> m_types = new List<PnPObjectPropertyType>();

        /// <param name="bAllowClassBoolean">Offer the class boolean kind (a yes/no property set per class) too.</param>
        public AddPropertyDlg(EditProjectSettingsDlg form, PnPTable table, bool b2d, bool bAllowClassBoolean)
        {
            m_form = form;
            m_table = table;
            m_b2d = b2d;

            Text = "Add Property";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 150);

            AddRow("Name:", m_textName, 12);
            AddRow("Display name:", m_textDisplayName, 42);
            AddRow("Type:", m_comboType, 72);
            AddType("Text", PnPObjectPropertyType.eString);
            AddType("Number", PnPObjectPropertyType.eNumeric);
            AddType("Yes/No", PnPObjectPropertyType.eBoolean);
            // Class Yes/No is inserted mid-list only when allowed, so combo indexes differ between
            // the two cases; m_types keeps them matched.
            if (bAllowClassBoolean)
                AddType("Class Yes/No", PnPObjectPropertyType.eClassBoolean);
            AddType("Selection list", PnPObjectPropertyType.eSelectionList);
            AddType("Calculated", PnPObjectPropertyType.eCalculated);
            // Text is the kind selected at first.
            m_comboType.SelectedIndex = 0;
            // The display name copies the name until a key is typed into it; the Tag that KeyPress
            // sets then stops the copying for the rest of the dialog's life.
            m_textName.TextChanged += (s, e) => { if (m_textDisplayName.Tag == null) m_textDisplayName.Text = m_textName.Text; };
            m_textDisplayName.KeyPress += (s, e) => m_textDisplayName.Tag = true;

            Button ok = new Button { Text = "OK" };
            ok.SetBounds(194, 112, 75, 26);
            ok.Click += OnOK;
            // Cancel closes the dialog through its DialogResult; OK has none, so OnOK decides
            // whether the dialog closes.
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(275, 112, 75, 26);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Places a label and its control on one row at height y; the label sits 4 pixels lower to
        /// line up with the control's text.
        /// </summary>
        private void AddRow(string label, Control control, int y)
        {
            Controls.Add(new Label { Text = label, Left = 10, Top = y + 4, AutoSize = true });
            control.SetBounds(110, y, 240, 22);
            Controls.Add(control);
        }

        private void AddType(string name, PnPObjectPropertyType type)
        {
            m_comboType.Items.Add(name);
            m_types.Add(type);
        }

        private void OnOK(object sender, EventArgs e)
        {
            string name = m_textName.Text.Trim();
            // The name is trimmed before the checks; an empty name, or one already among the
            // table's columns, shows a warning and keeps the dialog open with focus on the name.
            if (name.Length == 0 || m_table.AllColumns.Contains(name))
            {
                MessageBox.Show(this, name.Length == 0 ? "Enter a property name." : "The class already has a property named " + name + ".",
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                m_textName.Focus();
                return;
            }
            BaseDefinitionClass definitionClass = PropertyDefinitionFactory.CreateDefinitionClass(m_types[m_comboType.SelectedIndex]);
            // When the factory gives no definition class for the kind, the dialog stays open
            // without a message.
            if (definitionClass == null)
                return;
            // The definition class does the adding with the trimmed display name; only after it
            // returns does setting DialogResult close the dialog with OK.
            definitionClass.DefineProperties(m_table, name, m_textDisplayName.Text.Trim(), m_form, this, m_b2d);
            DialogResult = DialogResult.OK;
        }
    }
}
