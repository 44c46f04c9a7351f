/*
 * Loads the end code configuration from the XML file under the host's roamable Support folder and
 * shows one list row per end code. The dialog's only copy of the data is `_config`. Add and Modify
 * hand `_config`'s own list to `AddAndModifyEndcodeDlg`, which edits it in place. Delete removes
 * entries from it directly. Every change is followed by `FillList`, which rebuilds the rows. OK
 * serializes `_config` back to the file and then reloads it as the active configuration.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.P3dConnectionManagerUI
{
    /// <summary>
    /// The end codes of the host's Support\EndCodesConfig.xml: add, modify and delete them; OK writes the file and
    /// makes it the configuration in use, Cancel leaves it as it was. A missing file starts an empty list.
    /// </summary>
    public partial class EndConditionsDlg : Form
    {
        public const string EndCodesConfigFileName = "EndCodesConfig.xml";

        /// <summary>
        /// The same serializer reads and writes the file, so what OK writes is what the constructor
        /// reads next time.
        /// </summary>
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(P3dEndConditionsConfiguration));

        private readonly string _fileName;
        private readonly P3dEndConditionsConfiguration _config;

        public EndConditionsDlg()
        {
            InitializeComponent();

            _fileName = Path.Combine(HostApplicationServices.Current.RoamableRootFolder, "Support", EndCodesConfigFileName);
            _config = new P3dEndConditionsConfiguration();
            // When the file is absent, `_config` stays the empty default; an exception while
            // reading passes out of the constructor.
            if (File.Exists(_fileName))
            {
                using (StreamReader reader = new StreamReader(_fileName))
                    _config = (P3dEndConditionsConfiguration)s_serializer.Deserialize(reader);
            }
            FillList(0);
        }

        private int SelectedIndex
        {
            // `MultiSelect` is false, so there is at most one selected index; -1 means nothing is
            // selected.
            get { return lvEndcodes.SelectedIndices.Count == 0 ? -1 : lvEndcodes.SelectedIndices[0]; }
        }

        /// <summary>
        /// The rows are rebuilt in `_config` order, so a row index always equals its list index. An
        /// out-of-range `select`, such as -1 on an empty list, selects nothing.
        /// </summary>
        private void FillList(int select)
        {
            lvEndcodes.Items.Clear();
            foreach (P3dEndCondition endCondition in _config.EndConditions)
            {
                ListViewItem item = new ListViewItem(endCondition.Name);
                item.SubItems.Add(endCondition.Description);
                item.SubItems.Add(endCondition.CanCutback ? "Yes" : "No");
                item.SubItems.Add(endCondition.IsFlangeLike ? "Yes" : "No");
                item.SubItems.Add(endCondition.IsWaferLike ? "Yes" : "No");
                item.SubItems.Add(endCondition.IsLAPLike ? "Yes" : "No");
                lvEndcodes.Items.Add(item);
            }
            if (select >= 0 && select < lvEndcodes.Items.Count)
                lvEndcodes.Items[select].Selected = true;
            EnableButtons();
        }

        private void EnableButtons()
        {
            btnModify.Enabled = SelectedIndex >= 0;
            btnDelete.Enabled = SelectedIndex >= 0;
        }

        private void EditEndcode(int index)
        {
            // The child dialog edits `_config`'s list in place; -1 asks for a new entry. Its
            // `Index` tells which row to reselect afterwards.
            AddAndModifyEndcodeDlg dlg = new AddAndModifyEndcodeDlg(_config.EndConditions, index);
            if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this, dlg) == DialogResult.OK)
                FillList(dlg.Index);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            EditEndcode(-1);
        }

        private void btnModify_Click(object sender, EventArgs e)
        {
            if (SelectedIndex >= 0)
                EditEndcode(SelectedIndex);
        }

        /// <summary>An end code a joint of the piping project uses is not deleted; any other is after confirmation.</summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            int index = SelectedIndex;
            if (index < 0)
                return;
            string name = _config.EndConditions[index].Name;
            string jointType = string.Empty;
            // `IsEndCodeInUse` returns the using joint type through `ref` for the error message.
            if (ConnectionHelper.IsEndCodeInUse(name, ref jointType))
            {
                TaskDialogs.ShowEndcodeDeletionErrorDialog(this, name, jointType);
                return;
            }
            if (TaskDialogs.ShowConfirmEndcodeDeletionDialog(this, name) != TaskDialogResult.Delete)
                return;
            _config.EndConditions.RemoveAt(index);
            // Deleting index 3 of 4 leaves 3 entries, and `Math.Min(3, 2)` selects the new last
            // one. Deleting the only entry gives -1, so nothing is selected.
            FillList(Math.Min(index, _config.EndConditions.Count - 1));
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // The file is written before it is loaded as the active instance. A failure in
                // either step shows the error and returns before `DialogResult` is set, so the
                // dialog stays open.
                Directory.CreateDirectory(Path.GetDirectoryName(_fileName));
                using (StreamWriter writer = new StreamWriter(_fileName))
                    s_serializer.Serialize(writer, _config);
                P3dEndConditionsUtils.LoadAndSetInstance(_fileName);
            }
            catch (Exception)
            {
                TaskDialogs.ShowEndcodeSaveErrorDialog(this);
                return;
            }
            // `btnOK` has no designer `DialogResult`, so only this line closes the dialog with OK.
            DialogResult = DialogResult.OK;
        }

        private void lvEndcodes_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        private void lvEndcodes_DoubleClick(object sender, EventArgs e)
        {
            // A double-click acts as Modify, which does nothing without a selection.
            btnModify_Click(sender, e);
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            HelpHookup.InvokeHelp(HelpHookup.PnP3D_TOPIC_ID_MANAGE_END_CODES_DLG);
        }

        private void EndConditionsDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // F1 opens the same help topic as the Help button.
            HelpHookup.InvokeHelp(HelpHookup.PnP3D_TOPIC_ID_MANAGE_END_CODES_DLG);
        }
    }
}
