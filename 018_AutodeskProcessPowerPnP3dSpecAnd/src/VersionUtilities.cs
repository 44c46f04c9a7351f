/*
 * VersionUtilities upgrades spec and catalog files from older content versions, and reports files
 * that still need migration. ValveOperatorMapRow is a row item for the valve-actuator mapping
 * grid. MigrateFiles passes each file to UpgradeHelper.CopyAndUpgrade with UpgradeEventHandler as
 * the callback. When original content for an old version is needed, that handler asks the user
 * through a task dialog and a folder picker, and caches the answer per version. The static
 * s_canceled and s_verpath are shared by the two methods and are reset at the start and end of
 * every MigrateFiles call.
 */
using Autodesk.ProcessPower.ContentUpgrade;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    //
    // Summary:
    //     Check the version of Specs/Catalog from different drop and handler old drop by call Export/Import.
    internal class VersionUtilities
    {
        /// <summary>
        /// These are compared against the TaskDialog result to tell the two custom options apart.
        /// Option 1 leads to a folder picker, and option 2 to an empty cached path.
        /// </summary>
        private const int ManualOption1Result = 1001;
        private const int ManualOption2Result = 1002;

        //
        // Summary:
        //     Upgrade event handler.
        private static void UpgradeEventHandler(CopyAndUpgradeEventArgs args)
        {
            // Only requests for migration source content are handled, and every other event type
            // is left unchanged.
            if (args.Type != CopyUpgradeEventType.MigrationSourceNeeded)
                return;

            string migrationSrcFolder = string.Empty;
            // A cached answer for the same version is reused, so the user is asked at most once
            // per version in a run. That answer is either a chosen folder or, after option 2, an
            // empty string.
            if (s_verpath.TryGetValue(args.Version, out migrationSrcFolder))
            {
                args.ContentPath = migrationSrcFolder;
                return;
            }

            string strVersionDesc = string.Empty;
            string version = args.Version;
            // Only these two versions get a description, and any other version formats the dialog
            // text with an empty name.
            if (string.CompareOrdinal(version, Autodesk.ProcessPower.ContentUpgrade.ContentVersion.PLANT2010) == 0)
            {
                strVersionDesc = Properties.Resources.IDS_MIGRATE_PLANT2010;
            }
            else if (string.CompareOrdinal(version, Autodesk.ProcessPower.ContentUpgrade.ContentVersion.PLANT2011) == 0)
            {
                strVersionDesc = Properties.Resources.IDS_MIGRATE_PLANT2011;
            }

            StringCollection mbtnText = new StringCollection();
            mbtnText.Add(string.Format(Properties.Resources.IDS_MIGRATE_ORIG_CONTENT_NEEDED_OP1, strVersionDesc));
            mbtnText.Add(Properties.Resources.IDS_MIGRATE_ORIG_CONTENT_NEEDED_OP2);

            StringCollection strflyoutText = new StringCollection();

            int result = new PnP3dCustomControlLibrary.TaskDialog(
            Properties.Resources.IDS_MIGRATE_ORIG_CONTENT_NEEDED_TITLE,
            Properties.Resources.IDS_MIGRATE_ORIG_CONTENT_NEEDED_HEADER,
            string.Format(Properties.Resources.IDS_MIGRATE_ORIG_CONTENT_NEEDED_DESC, strVersionDesc),
            System.Windows.MessageBoxImage.Warning,
            Autodesk.Windows.TaskDialogCommonButtons.Cancel,
            mbtnText,
            strflyoutText).Show();

            // Any result other than the two options, such as Cancel, sets s_canceled. MigrateFiles
            // checks that flag after each file and stops the whole migration.
            if (result != ManualOption1Result && result != ManualOption2Result)
            {
                s_canceled = true;
                args.Cancel = true;
            }
            else
            {
                if (result == ManualOption1Result)
                {
                    FolderBrowserDialog fbd = new FolderBrowserDialog();
                    fbd.Description = string.Format(Properties.Resources.IDS_MIGRATE_ORIG_FOLDER_SELECT, strVersionDesc);
                    fbd.RootFolder = Environment.SpecialFolder.MyComputer;
                    fbd.ShowNewFolderButton = false;
                    // Dismissing the folder picker also cancels the whole migration, not just this
                    // file.
                    if (fbd.ShowDialog() != DialogResult.OK)
                    {
                        s_canceled = true;
                        args.Cancel = true;
                        return;
                    }

                    args.ContentPath = fbd.SelectedPath;
                    // The chosen folder is cached so later files of the same version reuse it
                    // without asking again.
                    s_verpath[args.Version] = fbd.SelectedPath;
                }
                if (result == ManualOption2Result)
                {
                    // The first time option 2 is chosen, args.ContentPath is left untouched. Later
                    // requests for that version get the cached empty path.
                    s_verpath[args.Version] = string.Empty;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true only when at least one file was upgraded to a new path. It returns false
        /// for null or empty input, on cancel, or when every file was already current or failed.
        /// Each result is classified: empty means failed, equal to the input name means already
        /// current, any other path means migrated. For example, results "", "a.dwg" for a.dwg, and
        /// "x\b.dwg" for b.dwg count one of each, show a message for one current and one failed
        /// file, and return true.
        /// </summary>
        public static bool MigrateFiles(Window owner, string destfolderroot, string[] fnames)
        {
            if (fnames == null || fnames.Length == 0)
                return false;

            // The static state is reset so that answers and a cancel from an earlier run do not
            // carry over.
            s_canceled = false;
            s_verpath.Clear();

            int errorCount = 0;
            int migratedCount = 0;
            int validCount = 0;
            ProgressDialog progressDlg = null;
            try
            {
                int nTotal = fnames.Length;
                Upgrader up = ContentVersion.CurrentUpgrader();
                foreach (string fname in fnames)
                {
                    try
                    {
                        string srcFolder = string.Empty;
                        // The progress dialog is created on the first file, and each file advances
                        // it by 100/nTotal. For example, four files advance it by 25 each.
                        if (progressDlg == null)
                        {
                            progressDlg = new ProgressDialog();
                            progressDlg.Owner = owner;
                            progressDlg.ProgressIncrement = 100.0 / nTotal;
                            progressDlg.SetMainOperationText(Properties.Resources.IDS_MIGRATION_PROGRESS);
                            progressDlg.Show();
                        }
                        progressDlg.ProgressStep();

                        progressDlg.SetSubOperationText(fname);
                        progressDlg.UpdateLayout();

                        //Load Spec from the dwg/xml file
                        string ret = UpgradeHelper.CopyAndUpgrade(up, fname, srcFolder, destfolderroot, true, UpgradeEventHandler);
                        // A cancel returns at once without the summary message, while the finally
                        // block still completes the progress dialog and resets the static state.
                        if (s_canceled)
                        {
                            return false;
                        }
                        if (string.IsNullOrEmpty(ret))
                        {
                            ++errorCount;
                        }
                        else if (string.Compare(ret, fname, StringComparison.Ordinal) == 0)
                        {
                            ++validCount;
                        }
                        else
                        {
                            ++migratedCount;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // A file whose upgrade throws counts as failed, and its exception message
                        // is shown in the progress dialog. The loop then continues with the next
                        // file.
                        ++errorCount;
                        progressDlg.SetSubOperationText(ex.Message);
                        progressDlg.UpdateLayout();
                    }
                }
            }
            finally
            {
                progressDlg.ProgressStepComplete();
                s_canceled = false;
                s_verpath.Clear();
            }

            // A summary is shown only when some files were already current or failed, so a run
            // that migrated every file shows no message.
            if (validCount > 0 || errorCount > 0)
            {
                string strMsg = string.Empty;
                if (validCount > 0)
                {
                    strMsg += string.Format(Properties.Resources.IDS_MIGRATION_FILES_UP_TO_DATE, validCount);
                }

                if (errorCount > 0)
                {
                    strMsg += string.Format(Properties.Resources.IDS_MIGRATION_FILES_FAILED, errorCount);
                }

                System.Windows.MessageBox.Show(owner, strMsg, Properties.Resources.IDS_MIGRATION_FILES_FAILED_HEADER);
            }

            return migratedCount > 0;
        }
        //
        // Summary:
        //     Checks the and notify file versions.
        public static bool CheckAndNotifyFileVersions(Dictionary<string, int[]> files)
        {
            // Each value array is read as [kind, flag]. A file is listed only when flag is 0,
            // under specs when kind is 1 or under catalogs when kind is 2, and any other kind is
            // ignored. The method returns true when the dialog was shown.
            if (files == null)
                return false;

            StringCollection specnames = new StringCollection();
            StringCollection catnames = new StringCollection();
            foreach (KeyValuePair<string, int[]> p in files)
            {
                if (p.Value[1] == 0)
                {
                    if (p.Value[0] == 1)
                    {
                        specnames.Add(p.Key);
                    }
                    else if (p.Value[0] == 2)
                    {
                        catnames.Add(p.Key);
                    }
                }
            }

            if (specnames.Count > 0 || catnames.Count > 0)
            {
                StringCollection msgs = new StringCollection();
                if (specnames.Count > 0)
                {
                    msgs.Add(Properties.Resources.IDS_MIGRATE_SPECS);
                    foreach (string s in specnames)
                    {
                        msgs.Add(s);
                    }
                }

                if (catnames.Count > 0)
                {
                    // A blank entry separates the catalog group from the spec group only when a
                    // spec group precedes it.
                    if (msgs.Count > 0)
                        msgs.Add(string.Empty);

                    msgs.Add(Properties.Resources.IDS_MIGRATE_CATALOGS);
                    foreach (string s in catnames)
                    {
                        msgs.Add(s);
                    }
                }

                UpgradeMigrationRequiredDialog f = new UpgradeMigrationRequiredDialog(msgs);
                f.ShowDialog();
                return true;
            }

            return false;
        }

        private static bool s_canceled = false;
        /// <summary>
        /// Keys are content version strings, and values are the chosen source folder, or an empty
        /// string for option 2.
        /// </summary>
        private static Dictionary<string, string> s_verpath = new Dictionary<string, string>();
    }

    /// <summary>
    /// Row item for the valve-actuator mapping grid. MinSource, MaxSource and AllActuators supply
    /// its choice lists, and VFItem is the mapping being edited.
    /// </summary>
    public class ValveOperatorMapRow : System.ComponentModel.INotifyPropertyChanged
    {
        public ValveFamilyItem VFItem  {get; set;}
        public IEnumerable<double> MinSource { get; set; }
        public IEnumerable<double> MaxSource { get; set; }
        public IEnumerable<string> AllActuators { get; set; }
        string m_currentActuator;
        public string CurrentActuator
        {
            get { return m_currentActuator; }
            set
            {
                // UpdateAction is called with VFItem and the new actuator name before
                // notification. If the callback throws, the exception is swallowed, the old name
                // is restored and no change is announced.
                string oldValue = m_currentActuator;
                try
                {
                    m_currentActuator = value;
                    UpdateAction?.Invoke(VFItem, value);
                    OnPropertyChange("CurrentActuator");
                }
                catch (Exception)
                {
                    m_currentActuator = oldValue;
                }
            }
        }

        public System.Action<object, object> UpdateAction { get; set; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChange(string propertyname)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyname));
        }
    }
}
