/*
 * Lets the user pick a new shared content folder and then applies it. The path box holds either a
 * plain path or, when the path lies under m_A360Path, m_A360Prefix followed by the rest of the
 * path. checkOldNewLocation turns the box text back into a real path in newContentPath, sets
 * m_bA360, and enables the copy checkbox only when the old and new paths differ. The browse button
 * uses m_bA360 to choose between the A360 sub-folder dialog and the standard folder browser. OK
 * checks that the folder exists and handles a missing config XML, then closes the window and calls
 * updSharedContentFolder, keeping its result in ContentMoved.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Autodesk.ProcessPower.PnP3dContentMgd;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Interaction logic for ModifySharedContentFolder.xaml
    /// </summary>
    public partial class ModifySharedContentFolder : Window
    {
        private FolderBrowserDialog folderBrowserDialog1;
        private string oldContentPath;
        private string newContentPath;

        /// <summary>
        /// The display prefix that stands in for m_A360Path in the path box; it is only used when
        /// m_A360Path is non-empty.
        /// </summary>
        private string m_A360Prefix;
        private string m_A360Path;
        /// <summary>
        /// True while the box text is in A360 form; it decides which browse dialog opens.
        /// </summary>
        private bool m_bA360;

        public ModifySharedContentFolder(string newPath = null,
            string A360Prefix = null, 
            string A360Path = null)
        {
            InitializeComponent();
            Icon = HelperUtils.loadIcon(Autodesk.ProcessPower.PnPAcExeBrandRes.Resourses.SEAppIco);
            ContentMoved = false;
            m_A360Prefix = A360Prefix;
            m_A360Path = A360Path;

            this.oldContentPath = PnP3dContentConfig.getContentRootPath();
            // A null or empty newPath falls back to the current content root, so the box starts on
            // the existing location.
            this.newContentPath = String.IsNullOrEmpty(newPath) ? this.oldContentPath : newPath;

            // Ordinal prefix test: with m_A360Path "D:\Root" and newContentPath "D:\Root\Specs",
            // the tail "\Specs" is shown as m_A360Prefix + "\Specs".
            if ((String.IsNullOrEmpty(m_A360Path) == true) || 
                (this.newContentPath.StartsWith(this.m_A360Path, System.StringComparison.Ordinal) == false))
            {
                m_bA360 = false;
                this.edSharedContentFolder.Text = newContentPath;
            }
            else
            {
                m_bA360 = true;
                string tail = this.newContentPath.Substring(this.m_A360Path.Length);
                this.edSharedContentFolder.Text = this.m_A360Prefix + tail;
            }

            this.lbCopyAllContent.ToolTip = this.oldContentPath;
            // Runs once here to map the box text back to a real path and to set the checkbox's
            // enabled state for the starting location.
            this.checkOldNewLocation();

            this.folderBrowserDialog1 
                = new System.Windows.Forms.FolderBrowserDialog();
        }

        public void checkOldNewLocation()
        {
            // newContentPath briefly holds the display text, and is replaced by the real path only
            // when that text is in A360 form.
            this.newContentPath = this.edSharedContentFolder.Text;

            if (string.IsNullOrEmpty(m_A360Path) == false)
            {
                if (this.newContentPath.StartsWith(this.m_A360Prefix, System.StringComparison.Ordinal) == true)
                {
                    m_bA360 = true;

                    // StartsWith already guarantees the text is at least as long as the prefix, so
                    // this branch means the text is exactly the prefix, which maps to the A360
                    // root itself.
                    if (this.m_A360Prefix.Length >= this.newContentPath.Length)
                    {
                        this.newContentPath = this.m_A360Path;
                    }
                    else
                    {
                        // Skips the prefix plus one separator character: for prefix "P" and text
                        // "P\Specs", subPath is "Specs" and the result is Path.Combine(m_A360Path,
                        // "Specs").
                        string subPath = newContentPath.Substring(m_A360Prefix.Length + 1);
                        this.newContentPath = Path.Combine(m_A360Path, subPath);
                    }
                }
                else
                {
                    m_bA360 = false;
                }
            }

            // GetFullPath normalises both sides before an ordinal, case-sensitive compare. It
            // throws on an empty or malformed path, which is why the text-changed handler wraps
            // this call.
            if (Path.GetFullPath(this.oldContentPath)
                .Equals(Path.GetFullPath(this.newContentPath)) == true)
            {
                // The old and new paths name the same folder, so there is nothing to copy.
                this.cbCopyAllContent.IsEnabled = false;
                return;
            }

            this.cbCopyAllContent.IsEnabled = true;
        }

        private void edSharedContentFolder_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // A path that is still being typed can make GetFullPath throw. The exception is
            // dropped, leaving the checkbox and m_bA360 as they were last set.
            try
            {
                this.checkOldNewLocation();
            }
            catch
            {
            }
        }

        private void btSharedContentFolder_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (m_bA360 == true)
            {
                PnPUtilMgd.BrowseSubFolderDialog dlg =
                    new PnPUtilMgd.BrowseSubFolderDialog(
                    this.m_A360Path,
                    this.m_A360Prefix,
                    Properties.Resources.a360_drive);

                dlg.SelectedPath = this.newContentPath;
                dlg.TreeLabel = Properties.Resources.IDS_MSCF_DIALOGTITLE;

                // Wraps this WPF window's handle in an IWin32Window so the WinForms dialog gets
                // this window as its owner.
                var wih = new System.Windows.Interop.WindowInteropHelper(this);
                var win32 = new MyWin32(wih.Handle);

                if (dlg.ShowDialog(win32) == System.Windows.Forms.DialogResult.OK)
                {
                    // Expects the chosen path to begin with m_A360Path, and turns it back into
                    // display form by swapping that root for the prefix.
                    string tail = dlg.SelectedPath.Substring(this.m_A360Path.Length);

                    this.edSharedContentFolder.Text = this.m_A360Prefix + tail;
                }
            }
            else
            {
                this.folderBrowserDialog1.SelectedPath = this.newContentPath;
                this.folderBrowserDialog1.Description 
                    = Properties.Resources.IDS_MSCF_DIALOGTITLE;

                if (this.folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.edSharedContentFolder.Text = this.folderBrowserDialog1.SelectedPath;
                }
            }
        }

        private void btHelp_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                InvokeHelp();
            }
        }

        private void InvokeHelp()
        {
            // The help button and F1 both open this topic.
            string sTopic = "MigrateSpecsAndCatalogsDialog";
            HelpHookup.InvokeHelpTopic(sTopic);
        }

        /// <summary>
        /// Minimal IWin32Window adapter that only carries a raw window handle for WinForms
        /// ShowDialog.
        /// </summary>
        public class MyWin32 : System.Windows.Forms.IWin32Window
        {
            public IntPtr Handle { get; set; }
            public MyWin32(IntPtr handle)
            {
                this.Handle = handle;
            }
        }

        private void btCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Like CheckContentPath, but also puts focus back in the path box when the check fails, so
        /// the user can correct it.
        /// </summary>
        public bool ValidFilePath(String path)
        {
            bool bStatus = CheckContentPath(path);
            if (bStatus == false)
            {
                this.edSharedContentFolder.Focus();
            }
            return bStatus;
        }

        /// <summary>
        /// Static, so it can check a folder without an instance of this dialog; it shows an error
        /// box and returns false when the directory does not exist.
        /// </summary>
        public static bool CheckContentPath(String path)
        {
            bool bStatus = System.IO.Directory.Exists(path);
            if (bStatus == false)
            {
                System.Windows.Forms.MessageBox.Show(
                    String.Format(
                        "{0}\n\n{1}\n",
                        Properties.Resources.IDS_MSFC_NOTVALID_ERRORMESSAGE1,
                        Properties.Resources.IDS_MSFC_NOTVALID_ERRORMESSAGE2),
                    Properties.Resources.IDS_MSFC_NOTVALID_DIALOGTITLE,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            return bStatus;
        }

        /// <summary>
        /// Returns the mapped real path, not the display text in the box.
        /// </summary>
        public String newContentLocation { get { return this.newContentPath; } }
        /// <summary>
        /// Set to false in the constructor and updated only after OK, from updSharedContentFolder's
        /// result.
        /// </summary>
        public bool ContentMoved { get; set; }

        private void btOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool bStatus = ValidFilePath(this.newContentPath);
            if (bStatus == true)
            {
                // When copying is requested and allowed, a missing config file does not matter,
                // because the content will be copied into the folder.
                if ((this.cbCopyAllContent.IsChecked.Value == true) && (this.cbCopyAllContent.IsEnabled == true))
                {
                    bStatus = true;
                }
                else
                {
                    // Without copying, the target must already contain the content config XML, or
                    // the task dialog decides what happens.
                    string strXml = PnP3dContentConfig.getConfigFileXmlNameRAW();
                    if (System.IO.File.Exists(System.IO.Path.Combine(this.newContentPath, strXml)) == false)
                    {
                        // show task dialog

                        TaskDialog td = CreateContentPathInvalidDialog();
                        // 1001 keeps the window open and refocuses the path box, 1002 closes with
                        // no change, and 1003 goes ahead with copying switched on; any other
                        // result cancels.
                        int result = td.Show(this);
                        if (result == 1001)
                        {
                            bStatus = false;
                            edSharedContentFolder.Focus();
                        }
                        else if (result == 1002)
                        {
                            bStatus = false;
                            this.DialogResult = false;
                            this.Close();
                        }
                        else if (result == 1003)
                        {
                            bStatus = true;
                            // Checking the box here makes bCopy true below, but only if the box is
                            // enabled as well.
                            this.cbCopyAllContent.IsChecked = true;
                        }
                        else
                        {
                            // TaskDialogCommonButtons.Cancel clicked

                            bStatus = false;
                            // Setting DialogResult on a modally shown WPF window also closes it.
                            this.DialogResult = false;
                        }
                    }
                }
            }

            if (bStatus == true)
            {
                bool bCopy = false;
                // Copying needs the box to be both checked and enabled; a checked box stays
                // ignored when the old and new folders are the same.
                if ((this.cbCopyAllContent.IsChecked.Value == true) && (this.cbCopyAllContent.IsEnabled == true))
                {
                    bCopy = true;
                }

                // The window closes before the folder update runs, so callers should read
                // ContentMoved only after ShowDialog returns.
                this.DialogResult = true;
                this.Close();

                this.ContentMoved = PnP3dContentConfig.updSharedContentFolder(this.oldContentPath, this.newContentPath, bCopy);
            }
        }

        /// <summary>
        /// Static builder for the missing-config dialog: three custom options in the order added,
        /// plus a Cancel button, with the config XML name formatted into the message.
        /// </summary>
        public static TaskDialog CreateContentPathInvalidDialog()
        {
            StringCollection strings = new StringCollection();
            strings.Add(Properties.Resources.IDS_MSFC_TASKDIALOG_OPTION_OTHERLOCATION);
            strings.Add(Properties.Resources.IDS_MSFC_TASKDIALOG_OPTION_DONTCHANGE);
            strings.Add(Properties.Resources.IDS_MSFC_TASKDIALOG_OPTION_COPYTOLOCATION);

            string strXml = PnP3dContentConfig.getConfigFileXmlNameRAW();

            return new TaskDialog(
                Properties.Resources.IDS_MSFC_TASKDIALOG_TITLE,
                Properties.Resources.IDS_MSFC_TASKDIALOG_HEADER,
                String.Format(Properties.Resources.IDS_MSFC_TASKDIALOG_MESSAGE, strXml),
                MessageBoxImage.Exclamation,
                Autodesk.Windows.TaskDialogCommonButtons.Cancel,
                strings);
        }

        /// <summary>
        /// Joins the short and long no-access texts into one string for callers that show their own
        /// message.
        /// </summary>
        public String                       getNoAccessMessage()
        {
            return Properties.Resources.IDS_MSCF_NOACCESSMMESSAGE
                + "\n\n"
                + Properties.Resources.IDS_MSCF_NOACCESSMMESSAGELONG
                + "\n";
        }

        /// <summary>
        /// Shows the same no-access texts as a task dialog with only an OK button.
        /// </summary>
        public void                     ShowNoAccessMessage()
        {
            TaskDialog td = new TaskDialog(
                Properties.Resources.IDS_MSFC_NOACCESS_TITLE,
                Properties.Resources.IDS_MSCF_NOACCESSMMESSAGE,
                Properties.Resources.IDS_MSCF_NOACCESSMMESSAGELONG,
                MessageBoxImage.Exclamation,
                Autodesk.Windows.TaskDialogCommonButtons.Ok);

            td.Show();
        }
    }
}
