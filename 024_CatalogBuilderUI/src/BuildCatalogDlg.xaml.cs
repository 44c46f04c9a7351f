/*
 * Validates one or more Excel files through CatalogBuilder, merges repeated issues within each
 * file's report, and shows the result in the dialog's flow document while writing it to a log file
 * beside the first file. The static HasErrors flag is the state the dialog and the commands share:
 * the constructor resets it and sets it when any file has errors, and the save-as-new,
 * add-to-existing and content-pack commands do nothing while it is true. Each command is an
 * ICommand subclass held as a single static instance in BuildCatalogrCommands. The commands read
 * their input list from BuildCatalog.buildWin.Files, so that window must be assigned before any of
 * them runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Autodesk.Internal.InfoCenter;
using Autodesk.Internal.Windows;
using Autodesk.PnP.PlantSTEP3D.PartsRepository;
using Autodesk.PnP.PlantSTEP3D.PartsRepository.Content;
using Autodesk.PnP.PlantSTEP3D.PartsRepository.Engineering.DimensionStandards;
using Autodesk.PnP.PlantSTEP3D.PartsRepository.Normalization;
using Autodesk.PnP.PlantSTEP3D.PartsRepository.UDP;
using Autodesk.PnP.PlantSTEP3D.PartsRepository.UDT;
using Autodesk.PnP.PlantSTEP3D.SpecAndCatalogEditor.Conversion;
using Autodesk.PnP.PlantSTEP3D.SpecAndCatalogEditor.Core;
using Autodesk.PnP.PlantSTEP3D.SpecAndCatalogEditor.Filter;
using Autodesk.PnP.PlantSTEP3D.SpecAndCatalogEditor.Filter.Normalization;
using Autodesk.PnP.PlantSTEP3D.SpecAndCatalogEditor.Generation;
using Autodesk.PnP.PlantSTEP3D.SpecAndCatalogEditor.Loader.Xls;
using Autodesk.PnP.PlantSTEP3D.SpecAndCatalogEditor.Loader.Xml;
using Autodesk.PnP.PlantSTEP3D.SpecAndCatalogEditor.Validation;
using Autodesk.ProcessPower.PartsRepositoryControl;
using Autodesk.ProcessPower.PartsRepositoryManager;
using Autodesk.ProcessPower.PnP3dApplication;
using Autodesk.ProcessPower.PnP3dCustomControlLib;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorHelp;

namespace CatalogBuilderUI
{
    using System.Xml.Serialization;

    /// <summary>
    /// Interaction logic for BuildCatalogDlg.xaml
    /// </summary>
    /// <summary>
    /// BuildCatalogDlg
    /// </summary>
    public partial class BuildCatalogDlg : Window
    {
        #region BuildCatalogrCommands

        /// <summary>
        /// Shared holder of the dialog's commands; its command properties are static, so they
        /// return the same objects no matter which holder instance is used.
        /// </summary>
        public static BuildCatalogrCommands buildCatalogCmds = new BuildCatalogrCommands();

        #endregion // BuildCatalogrCommands

        #region BuildCatalogDlg

        /// <summary>
        /// Path to the logfile
        /// </summary>
        private string m_LogFilePath = string.Empty;

        /// <summary>
        /// Static, so one value is shared by every dialog instance and by the commands; warnings
        /// alone never set it, only errors do.
        /// </summary>
        public static bool HasErrors = false;

        /// <summary>
        /// Builds the whole report up front; with no files, or a first file that does not exist, it
        /// returns early, leaving the report empty and HasErrors false.
        /// </summary>
        public BuildCatalogDlg(string[] xlsFiles)
        {
            InitializeComponent();
            Icon = HelperUtils.loadIcon(Autodesk.ProcessPower.PnPAcExeBrandRes.Resourses.CTBAppIcon);
            // Reset here because the flag is static and would otherwise carry a previous dialog's
            // result into this one.
            HasErrors = false;
            Files = xlsFiles;
            int nFiles = Files.Length;
            if (nFiles < 1)
            {
                return;
            }

            var fileName = Files[0];
            if (nFiles == 1)
                ReportTB.Content = @"Report - " + fileName;
            else
                ReportTB.Content = @"Report - Multiple Excel Files";
            if (!System.IO.File.Exists(fileName))
            {
                return;
            }

            // The log name comes from the first file only, e.g. C:\data\pipes.xls gives
            // C:\data\pipes_Report.log alone, or C:\data\pipes_multiple_files_Report.log when
            // several files are passed.
            string folderPath = System.IO.Path.GetDirectoryName(fileName);
            var rootName = System.IO.Path.GetFileNameWithoutExtension(fileName);
            if (nFiles == 1)
                m_LogFilePath = folderPath + @"\" + rootName + "_Report.log";
            else
                m_LogFilePath = folderPath + @"\" + rootName + "_multiple_files_Report.log";

            Validation.MultiExcelReport mulreport = null;
            // The builder is disposed right after validation; the report it returned is used after
            // disposal.
            using (var cb = new CatalogBuilder())
            {
                mulreport = cb.ValidateExcelFiles(xlsFiles);
            }

            if (mulreport == null)
            {
                return;
            }

            // A fresh report is rebuilt so that identical issues within one file collapse into a
            // single entry with a count.
            var mulr = new Validation.MultiExcelReport();
            foreach (var report in mulreport.Reports)
            {
                var r = new Validation.ExcelReport(report.FileName);
                // Equality decides whether an issue is new; a repeat is then matched by its
                // ToString text, its count goes up by one and its first related family is added if
                // absent, e.g. two issues with the same text for families A and B leave one issue
                // listing A and B.
                foreach (var e in report.Errors)
                {
                    if (!r.Errors.Contains(e))
                        r.Errors.Add(e);
                    else
                    {
                        Validation.Issue ee = r.Errors.Find(ii => ii.ToString().Equals(e.ToString()));
                        if (ee != null)
                        {
                            ee.count += 1;
                            // An issue with no related families contributes an empty string, which
                            // is then stored once like any family name.
                            string rf = e.RelatedFamiles.Count > 0 ? e.RelatedFamiles[0] : string.Empty;
                            if (!ee.RelatedFamiles.Contains(rf))
                                ee.RelatedFamiles.Add(rf);
                        }
                    } 
                }
                // Warnings are merged by the same rule as errors but never affect HasErrors.
                foreach (var e in report.Warnings)
                {
                    if (!r.Warnings.Contains(e))
                        r.Warnings.Add(e);
                    else
                    {
                        Validation.Issue ee = r.Warnings.Find(ii => ii.ToString().Equals(e.ToString()));
                        if (ee != null)
                        {
                            ee.count += 1;
                            string rf = e.RelatedFamiles.Count > 0 ? e.RelatedFamiles[0] : string.Empty;
                            if (!ee.RelatedFamiles.Contains(rf))
                                ee.RelatedFamiles.Add(rf);
                        }
                    }
                }
                // The summary is copied unchanged from the validator's report; only the issue
                // lists are merged.
                r.ResultSummary = report.ResultSummary;
                mulr.Reports.Add(r);
                if (r.Errors.Count > 0)
                {
                    HasErrors = true;
                }
            }

            // Writes the merged report to both the dialog and the log file in one call.
            mulr.Output(this.ReportFlowDocument, m_LogFilePath);
        }

        /// <summary>
        /// Also read by the commands through BuildCatalog.buildWin, so it carries the input list to
        /// the build steps.
        /// </summary>
        public string[] Files { get; set; }

        /// <summary>
        /// Pressing Z opens the same help topic as BuildCatalogHelpCmd.
        /// </summary>
        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Z)
            {
                HelpHookup.InvokeHelp("buildcatalogdialog");
            }
        }

        #endregion // BuildCatalogDlg
    }

    #region BuildCatalogCommand

    /// <summary>
    /// Base for every command here: it can always execute and does nothing unless a subclass
    /// overrides Execute.
    /// </summary>
    public class BuildCatalogCommand : System.Windows.Input.ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
        }

        /// <summary>
        /// Nothing in this class calls it; it lets a caller force bound controls to re-query
        /// CanExecute.
        /// </summary>
        public void RaiseCanExecutedChanged()
        {
            // The null check avoids an exception when no control has subscribed.
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new EventArgs());
            }
        }
    }
    #endregion // BuildCatalogCommand

    #region SaveAsNewCmd

    /// <summary>
    /// Asks for a new .pcat path and builds a catalog from the dialog's files into it.
    /// </summary>
    public class SaveAsNewCmd : BuildCatalogCommand
    {
        public override void Execute(object parameter)
        {
            if (BuildCatalogDlg.HasErrors) { return; }

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();

            saveFileDialog.Title = Properties.Resources.IDS_DLG_NEW_CATALOG_TITLE;

            saveFileDialog.Filter = Properties.Resources.IDS_DLG_FILTER_CATALOGFILE + " (*.pcat) | *.pcat";
            saveFileDialog.DefaultExt = "pcat";
            saveFileDialog.ValidateNames = true;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.OverwritePrompt = true;
            bool? saveNew = saveFileDialog.ShowDialog();
            // ShowDialog returns true only when the user confirms a file, so cancelling returns
            // here.
            if (!(bool)saveNew)
                return;

            string outCatalog = saveFileDialog.FileName;

            // Runs before the builder is created, as in every build command.
            HelperUtils.InitACADRuntime();
            using (var cb = new CatalogBuilder())
            {
                // Returning inside the using block still disposes the builder.
                if (BuildCatalog.buildWin.Files.Length < 1)
                    return;

                cb.SaveAsNewCatalog(BuildCatalog.buildWin.Files, outCatalog);
            }
        }
    }
    # endregion // SaveAsNewCmd

    #region AddToExistingCmd

    /// <summary>
    /// Asks for an existing .pcat file and hands it to the builder as the target for the dialog's
    /// files.
    /// </summary>
    public class AddToExistingCmd : BuildCatalogCommand
    {
        public override void Execute(object parameter)
        {
            if (BuildCatalogDlg.HasErrors) { return; }
            var addDlg = new Microsoft.Win32.OpenFileDialog();
            addDlg.Title = Properties.Resources.IDS_DLG_ADD_EXISTING_CATALOG_TITLE;
            addDlg.Filter = Properties.Resources.IDS_DLG_FILTER_CATALOGFILE +" (*.pcat) | *.pcat";
            addDlg.DefaultExt = "pcat";
            addDlg.RestoreDirectory = true;
            addDlg.ValidateNames = true;
            // Unlike the save dialogs, this one requires the chosen path to exist, since content
            // is added to that catalog.
            addDlg.CheckPathExists = true;
            bool? addExist = addDlg.ShowDialog();
            if (!(bool)addExist)
                return;
            string outCatalog = addDlg.FileName;

            HelperUtils.InitACADRuntime();
            using (var cb = new CatalogBuilder())
            {
                if (BuildCatalog.buildWin.Files.Length < 1)
                    return;

                cb.AddToExistingCatalog(BuildCatalog.buildWin.Files, outCatalog);
            }
        }
    }
    #endregion//AddToExistingCmd

    #region ContentPackCmd

    /// <summary>
    /// Builds a new catalog in a temporary folder and zips that folder to the chosen path.
    /// </summary>
    public class ContentPackCmd : BuildCatalogCommand
    {
        public override void Execute(object parameter)
        {
            if (BuildCatalogDlg.HasErrors) { return; }

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Title = Properties.Resources.IDS_DLG_CONTENT_PACK_TITLE;
            saveFileDialog.Filter = Properties.Resources.IDS_DLG_FILTER_PACKFILE + " (*.zip) | *.zip";
            saveFileDialog.DefaultExt = "zip";
            saveFileDialog.ValidateNames = true;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.OverwritePrompt = true;
            bool? zipFolder = saveFileDialog.ShowDialog();
            if (!(bool)zipFolder)
                return;

            string outZip = saveFileDialog.FileName;
            string folderToBeZip = System.IO.Path.GetDirectoryName(outZip);
            string fileName = System.IO.Path.GetFileNameWithoutExtension(outZip);
            // The temp folder is named after the zip, e.g. D:\packs\Valves.zip gives %TEMP%\Valves
            // containing Valves.pcat.
            string tempFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName);
            // Any earlier folder of the same name is removed so the zip holds only this run's
            // output.
            if (System.IO.Directory.Exists(tempFolder))
                System.IO.Directory.Delete(tempFolder, true);
            System.IO.Directory.CreateDirectory(tempFolder);
            string outCatalog = tempFolder + @"\" + fileName + ".pcat";
            string importFolder = tempFolder + @"\" + fileName;

            HelperUtils.InitACADRuntime();
            using (var cb = new CatalogBuilder())
            {
                if (BuildCatalog.buildWin.Files.Length < 1)
                    return;

                cb.SaveAsNewCatalog(BuildCatalog.buildWin.Files, outCatalog);
            }
            // The temp folder is deleted only after zipping has returned.
            ZipClass.ZipFileMain(tempFolder, outZip);
            System.IO.Directory.Delete(tempFolder, true);
        }
    }
    #endregion//ContentPackCmd

    #region CloseBuilderCmd
    public class CloseBuilderCmd : BuildCatalogCommand
    {
        public override void Execute(object parameter)
        {
            // Setting DialogResult also closes a window shown with ShowDialog; the shared
            // reference is cleared afterwards.
            BuildCatalog.buildWin.DialogResult = false;
            BuildCatalog.buildWin.Close();
            BuildCatalog.buildWin = null;
        }
    }
    #endregion//CloseBuilderCmd

    #region BuildCatalogHelpCmd
    public class BuildCatalogHelpCmd : BuildCatalogCommand
    {
        public override void Execute(object parameter)
        {
            HelpHookup.InvokeHelp("buildcatalogdialog");
        }
    }
    #endregion//BuildCatalogHelpCmd

    #region BuildCatalogrCommands
    /// <summary>
    /// Static fields are created once per type, so each getter hands out the same command object on
    /// every call.
    /// </summary>
    public class BuildCatalogrCommands
    {
        private static SaveAsNewCmd m_SaveAsNewCmd = new SaveAsNewCmd();
        private static AddToExistingCmd m_AddToExistingCmd = new AddToExistingCmd();
        private static ContentPackCmd m_ContentPackCmd = new ContentPackCmd();
        private static CloseBuilderCmd m_CloseBuilderCmd = new CloseBuilderCmd();
        private static BuildCatalogHelpCmd m_BuildCatalogHelpCmd = new BuildCatalogHelpCmd();

        #region SaveAsNew
        /// <summary>
        /// Get SaveAsNew command.
        /// </summary>
        public static SaveAsNewCmd SaveAsNew
        {
            get
            {
                return m_SaveAsNewCmd;
            }
        }
        #endregion // SaveAsNew

        #region AddToExisting
        /// <summary>
        /// Get AddToExisting command.
        /// </summary>
        public static AddToExistingCmd AddToExisting
        {
            get
            {
                return m_AddToExistingCmd;
            }
        }
        #endregion // AddToExisting

        #region ContentPack
        /// <summary>
        /// Get Content Pack command.
        /// </summary>
        public static ContentPackCmd ContentPack
        {
            get
            {
                return m_ContentPackCmd;
            }
        }
        #endregion // ContentPack

        #region CloseBuilder
        /// <summary>
        /// Get CloseBuilder command.
        /// </summary>
        public static CloseBuilderCmd CloseBuilder
        {
            get
            {
                return m_CloseBuilderCmd;
            }
        }
        #endregion // CloseBuilder

        #region BuildCatalogHelp
        /// <summary>
        /// Get BuildCatalogHelp command.
        /// </summary>
        public static BuildCatalogHelpCmd BuildCatalogHelp
        {
            get
            {
                return m_BuildCatalogHelpCmd;
            }
        }
        #endregion // BuildCatalogHelp

    }
    #endregion // BuildCatalogrCommands
}
