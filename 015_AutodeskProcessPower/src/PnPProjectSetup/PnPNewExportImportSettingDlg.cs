/*
 * Builds a PnPMap from a name, a description and a checked list of class tables. The constructor
 * lists the project's tables that are kinds of EngineeringItems, sorted by name, and checks those
 * the given setting already maps. OnOK then builds a fresh map from the checked names only,
 * reading each table's columns from the database again. Nothing else from an edited setting is
 * carried over into the result.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Defines an import/export setting of the part (a PnPMap): its name, description and the classes it exports, each
    /// class to a sheet of its name with one column per property. Given a setting, it is edited (its classes checked).
    /// Setting is the new map after OK.
    /// </summary>
    public class PnPNewExportImportSettingDlg : Form
    {
        private readonly Project m_project;
        private readonly TextBox m_textName;
        private readonly TextBox m_textDescription;
        private readonly CheckedListBox m_classes;

        /// <summary>
        /// A null setting means a new one: the title is "New Setting" and both boxes start empty;
        /// otherwise the title and boxes take the setting's name and description.
        /// </summary>
        public PnPNewExportImportSettingDlg(Project project, PnPMap setting = null)
        {
            m_project = project;
            Text = setting == null ? "New Setting" : setting.Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 360);
            m_textName = new TextBox { Location = new System.Drawing.Point(10, 10), Width = 340, Text = setting?.Name ?? string.Empty };
            m_textDescription = new TextBox { Location = new System.Drawing.Point(10, 40), Width = 340, Text = setting?.Description ?? string.Empty };
            m_classes = new CheckedListBox { Location = new System.Drawing.Point(10, 70), Size = new System.Drawing.Size(340, 245), CheckOnClick = true };
            Button ok = new Button { Text = "OK", Location = new System.Drawing.Point(194, 325), Width = 75 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(275, 325), Width = 75 };
            ok.Click += OnOK;
            Controls.AddRange(new Control[] { m_textName, m_textDescription, m_classes, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;

            // Without a project, links manager or database the class list stays empty.
            PnPDatabase db = project?.DataLinksManager?.GetPnPDatabase();
            if (db == null)
                return;
            // A table is checked when the setting has a class map under the same name. Classes the
            // setting maps that are not engineering item tables here do not appear at all.
            foreach (PnPTable table in db.Tables.Where(t => t.IsKindOf("EngineeringItems")).OrderBy(t => t.Name))
                m_classes.Items.Add(table.Name, setting?.FindClassPropertyMapByClassName(table.Name) != null);
        }

        /// <summary>The setting defined; null until OK.</summary>
        public PnPMap Setting { get; private set; }

        /// <summary>
        /// The OK button has no DialogResult of its own, so returning early keeps the dialog open.
        /// </summary>
        private void OnOK(object sender, EventArgs e)
        {
            string name = m_textName.Text.Trim();
            // The name is trimmed first, so a name of only spaces counts as empty, and Setting
            // stays null.
            if (string.IsNullOrEmpty(name))
            {
                MessageBox.Show(this, LocalResources.IDS_PS_NAME_EMPTY_ERR, Text);
                return;
            }
            PnPDatabase db = m_project.DataLinksManager.GetPnPDatabase();
            PnPMap map = new PnPMap { Name = name, Description = m_textDescription.Text.Trim() };
            foreach (string className in m_classes.CheckedItems.Cast<string>())
            {
                PnPPropertyPairCollection pairs = new PnPPropertyPairCollection();
                // Each column except the PnPID key becomes a pair whose two names are the same.
                // The other arguments are passed unchanged for every column.
                foreach (PnPColumn column in db.Tables[className].AllColumns)
                {
                    if (column.Name != PnPDatabase.PnPID)
                        pairs.Add(new PnPPropertyPair(column.Name, column.Name, true, false, null));
                }
                // The class name is used on both sides, so checking a table Valve yields a
                // Valve-to-Valve entry with one pair per column.
                map.ClassPropertyMaps.Add(new PnPClassMap(className, className, pairs, null));
            }
            // Setting is assigned before DialogResult closes the modal dialog, so a caller reading
            // it after OK gets the map.
            Setting = map;
            DialogResult = DialogResult.OK;
        }
    }
}
