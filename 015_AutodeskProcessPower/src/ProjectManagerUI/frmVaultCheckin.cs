using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.InternalUtils;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The check-in dialog of a project file: the file and the files it takes along (all checked at first; the user may
    /// leave some out), the check-in notes, whether the files stay checked out, whether the local copies are deleted, and
    /// whether the checked drawings get a visualization file.
    /// </summary>
    public class frmVaultCheckin : Form
    {
        private readonly CheckedListBox m_files = new CheckedListBox { CheckOnClick = true };
        private readonly TextBox m_notes = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical };
        private readonly CheckBox m_keepCheckedOut = new CheckBox { Text = "Keep files checked out" };
        private readonly CheckBox m_deleteWorkingCopies = new CheckBox { Text = "Delete working copies" };
        private readonly CheckBox m_visualization = new CheckBox { Text = "Create visualization attachment" };
        private readonly List<PnPProjectFile> m_fileList;

        public frmVaultCheckin(PnPProjectFile pitem, List<PnPProjectFile> files, string partName, DocumentServer server)
        {
            m_fileList = files.Any(f => f.Guid == pitem.Guid) ? files : new[] { pitem }.Concat(files).ToList();
            Text = LocalResources.IDS_VAULT_CHECKIN_TITLE;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(440, 360);

            foreach (PnPProjectFile file in m_fileList)
                m_files.Items.Add(server.LocalResolvedFilePath(file), true);
            m_files.SetBounds(10, 10, 420, 140);
            m_notes.SetBounds(10, 160, 420, 90);
            m_keepCheckedOut.SetBounds(10, 258, 420, 20);
            m_deleteWorkingCopies.SetBounds(10, 280, 420, 20);
            m_visualization.SetBounds(10, 302, 420, 20);
            m_keepCheckedOut.CheckedChanged += (s, e) => m_deleteWorkingCopies.Enabled = !m_keepCheckedOut.Checked;

            Button ok = new Button { Text = "OK" };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.SetBounds(270, 328, 75, 25);
            cancel.SetBounds(355, 328, 75, 25);
            ok.Click += (s, e) =>
            {
                if (m_files.CheckedIndices.Count == 0)
                {
                    MessageBox.Show(this, LocalResources.IDS_VAULT_CHECKIN_NOFILE_SELECTED, Text);
                    return;
                }
                DialogResult = DialogResult.OK;
                Close();
            };
            Controls.AddRange(new Control[] { m_files, m_notes, m_keepCheckedOut, m_deleteWorkingCopies, m_visualization, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Notes
        {
            get { return m_notes.Text; }
        }

        public bool KeepCheckedOut
        {
            get { return m_keepCheckedOut.Checked; }
        }

        /// <summary>Whether the local copies go after the check-in (never while the files stay checked out).</summary>
        public bool DeleteWorkingCopies
        {
            get { return m_deleteWorkingCopies.Checked && !m_keepCheckedOut.Checked; }
        }

        /// <summary>The files left checked in the list.</summary>
        public List<PnPProjectFile> CheckinItemList
        {
            get { return m_files.CheckedIndices.Cast<int>().Select(i => m_fileList[i]).ToList(); }
        }

        /// <summary>For each checked drawing whether it gets a visualization file.</summary>
        public Dictionary<PnPProjectFile, DSDIncludeOverride?> VisualizationOptions
        {
            get
            {
                DSDIncludeOverride option = m_visualization.Checked ? DSDIncludeOverride.ForceTrue : DSDIncludeOverride.ForceFalse;
                return CheckinItemList.OfType<PnPProjectDrawing>().ToDictionary(f => (PnPProjectFile)f, f => (DSDIncludeOverride?)option);
            }
        }
    }
}
