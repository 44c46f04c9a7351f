/*
 * Collects a new folder's name, location, template and template prompt, and on OK creates the
 * folder both on disk and as a folder row in the project's cache database. The constructor lays
 * out three label and text-box rows, a check box, and OK and Cancel buttons. FolderLocation,
 * Template and PromptForTemplate are public settable properties that CreateFolder reads.
 * OkButton_Click runs CreateFolder, which validates the name, finds the parent folder (by guid, or
 * by matching FolderLocation to a folder's path), creates the directory, then creates the row,
 * fills its optional columns and accepts the change. A returned message keeps the dialog open;
 * success sets Guid and closes the dialog with OK.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The new folder dialog of the project manager tree: the folder's name under FolderLocation (a folder of the part,
    /// or the part's drawing folder for its top), the template its new drawings are made from and whether they ask for
    /// one. OK makes the folder on disk and as a folder item of the part (Guid: the new folder's).
    /// </summary>
    public class frmProjectFolderProperties : Form
    {
        private readonly Project m_project;
        /// <summary>
        /// Parent folder guid from the constructor; when it is null or empty, ParentFolder falls
        /// back to matching FolderLocation.
        /// </summary>
        private readonly string m_parentGuid;
        private readonly TextBox m_name = new TextBox();
        /// <summary>
        /// Read-only in the UI: the location only changes through FolderLocation, which
        /// ParentFolder resolves to a folder item.
        /// </summary>
        private readonly TextBox m_location = new TextBox { ReadOnly = true };
        private readonly TextBox m_template = new TextBox();
        private readonly CheckBox m_promptForTemplate = new CheckBox();

        /// <param name="folderName">The name the dialog starts with.</param>
        /// <param name="parentGuid">The folder the new one goes in; empty: the folder at FolderLocation.</param>
        public frmProjectFolderProperties(string folderName, string parentGuid, Project project)
        {
            m_project = project;
            m_parentGuid = parentGuid;
            Text = LocalResources.IDS_BOTTOM_PANEL_FOLDER;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(420, 170);

            m_name.Text = folderName;
            m_promptForTemplate.Text = LocalResources.IDS_BOTTOM_PANEL_PROMPTFORTEMPLATE;
            AddRow(LocalResources.IDS_BOTTOM_PANEL_FOLDER, m_name, 10);
            AddRow(LocalResources.IDS_PRJ_FOLDER_LOCATION, m_location, 40);
            AddRow(LocalResources.IDS_BOTTOM_PANEL_TEMPLATE, m_template, 70);
            m_promptForTemplate.SetBounds(130, 100, 280, 20);
            Controls.Add(m_promptForTemplate);

            // OK has no DialogResult of its own, so the form only closes when OkButton_Click sets
            // one after CreateFolder succeeds; Cancel closes directly.
            Button ok = new Button { Text = "OK" };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.SetBounds(250, 135, 75, 25);
            cancel.SetBounds(335, 135, 75, 25);
            ok.Click += OkButton_Click;
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Places a label at x=10, nudged 3 px down to line up with the text, and its 280-wide box
        /// at x=130; rows at 10, 40 and 70 leave the check box at 100 in the box column.
        /// </summary>
        private void AddRow(string label, TextBox box, int top)
        {
            Label text = new Label { Text = label };
            text.SetBounds(10, top + 3, 115, 20);
            box.SetBounds(130, top, 280, 20);
            Controls.Add(text);
            Controls.Add(box);
        }

        public string Template
        {
            get { return m_template.Text; }
            set { m_template.Text = value; }
        }

        public string FolderLocation
        {
            get { return m_location.Text; }
            set { m_location.Text = value; }
        }

        public bool PromptForTemplate
        {
            get { return m_promptForTemplate.Checked; }
            set { m_promptForTemplate.Checked = value; }
        }

        public string FolderName
        {
            // Trimmed, so a name made only of spaces counts as empty in CreateFolder.
            get { return m_name.Text.Trim(); }
        }

        /// <summary>The guid of the folder made by OK; empty before.</summary>
        public string Guid { get; private set; } = string.Empty;

        private void OkButton_Click(object sender, EventArgs e)
        {
            string error = CreateFolder();
            // A non-null result is a localized message; the dialog stays open and focus returns to
            // the name so it can be corrected.
            if (error != null)
            {
                MessageBox.Show(this, error, LocalResources.IDS_ERR_CREATE_FOLDER_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                m_name.Focus();
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>Makes the folder; the message of what is wrong with the input, or null.</summary>
        internal string CreateFolder()
        {
            string name = FolderName;
            if (name.Length == 0)
                return LocalResources.IDS_ERR_FOLDER_EMPTY;
            // Any status other than OK from FileHelper counts as an invalid name; the specific
            // status is not shown to the user.
            if (FileHelper.IsValidFilename(name) != FileHelper.ErrorStatus.OK)
                return LocalResources.IDS_ERR_INVALID_FOLDER_NAME;

            PnPProjectFolder parent = ParentFolder();
            // An empty guid stands for the top level in both the duplicate check and the new
            // folder row.
            string parentGuid = parent == null ? string.Empty : parent.Guid;
            // Duplicates are checked against the project's folder items under the same parent, not
            // against the disk; Directory.CreateDirectory does not fail on an existing directory,
            // so a leftover directory of that name is reused.
            if (m_project.GetChildFolder(parentGuid, name) != null)
                return LocalResources.IDS_ERR_FOLDER_ALREADY_EXISTS;

            // Top-level folders go under the drawing directory, or under the project directory
            // when that is null; nested folders go under the parent's resolved path.
            string parentPath = parent == null ? (m_project.ProjectDwgDirectory ?? m_project.ProjectDirectory) : parent.ResolvedFolderPath;
            // The directory is made before the database row, so an exception thrown here
            // propagates before any project row exists.
            Directory.CreateDirectory(Path.Combine(parentPath, name));

            // The returned row id is used both to fetch the row and to accept only that row's
            // changes.
            int rowId = m_project.DataLinksManager.CreateFolder(parentGuid, name);
            PnPRow row = m_project.CacheDatabase.GetRow(rowId);
            // SetColumn skips columns the table lacks, so these two settings are only stored when
            // the schema carries them.
            SetColumn(row, "PnPTemplateFile", Template);
            SetColumn(row, "PnPPromptForTemplate", PromptForTemplate);
            // Accepted after both columns are set, so the template values are committed together
            // with the new row.
            m_project.CacheDatabase.AcceptChanges(new PnPRowIdArray(new[] { rowId }));
            // Guid is only set on this success path; it stays empty whenever validation returns a
            // message.
            Guid = Convert.ToString(row[Project.DWGGUIDPROP]);
            return null;
        }

        /// <summary>
        /// A non-empty constructor guid wins; otherwise an empty FolderLocation gives null, and
        /// anything else gives the folder whose resolved path equals it. Null from any branch means
        /// the top level in CreateFolder.
        /// </summary>
        private PnPProjectFolder ParentFolder()
        {
            if (!string.IsNullOrEmpty(m_parentGuid))
                return m_project.GetFolder(m_parentGuid);
            if (string.IsNullOrEmpty(FolderLocation))
                return null;
            // Both sides are made absolute, stripped of trailing separators and compared ignoring
            // case, so C:\P\Dwg\Area1\ matches c:\p\dwg\area1; with no match the folder goes at
            // the top level.
            string location = Path.GetFullPath(FolderLocation).TrimEnd(Path.DirectorySeparatorChar);
            return m_project.GetProjectItemsByType("FOLDER").OfType<PnPProjectFolder>()
                .FirstOrDefault(f => string.Equals(Path.GetFullPath(f.ResolvedFolderPath).TrimEnd(Path.DirectorySeparatorChar), location, StringComparison.OrdinalIgnoreCase));
        }

        private static void SetColumn(PnPRow row, string column, object value)
        {
            if (row.Table.AllColumns.Contains(column))
                row[column] = value;
        }
    }
}
