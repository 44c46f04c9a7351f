/*
 * Loads spec and catalog files into the editor window, follows a spec's catalog references,
 * switches workspace tabs, handles window load and close, polls the open catalog for outside
 * changes, and forwards undo and redo to the tab container. A file opened by path goes through
 * OpenFileFromPath, which classifies it as a spec or a catalog and calls AddSpec or AddCatalog.
 * Each of these records the file's type and version state through FileLoaded into m_openedFiles,
 * which VersionUtilities reads before EndLoadFiles clears it. AddSpec puts a current-version spec
 * into SpecFileCollection and then calls OpenReferencedCatalogs, which finds each referenced
 * catalog from the spec's stored references, the default content folder or a file dialog, and
 * loads it with AddCatalog. m_openedCatalogsAndModifiedTime is shared with a timer callback, so
 * every access to it in this code takes a lock, and a changed read-only catalog is reloaded
 * through the application dispatcher.
 */
using System;
using System.Windows;
using System.Collections.Specialized;
using System.Linq;
using System.Timers;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.ContentUpgrade;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using AcDbMgdHost;
using PnPLogging;
using Path = System.IO.Path;
using File = System.IO.File;
using Directory = System.IO.Directory;

#pragma warning disable IDE1006

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Creates spec and catalog editor.
    /// </summary>
    public partial class Window_SpecAndCatalogV2 : Window
    {
        #region Methods for Loading Files.

        /// <summary>
        /// Adds a spec.
        /// </summary>
        /// <param name="FileName">Name of the spec file you want to add.</param>
        private FileLoadStatus AddSpec(string FileName)
        {
            // The logger is disposed when the method exits. Assigning Error records an exception
            // before it is rethrown or swallowed below.
            using var uLog = new UnifiedLogger();
            try
            {
                // A missing file returns eFileNotFound before anything is opened, so the caller
                // gets a status instead of an exception.
                if (!File.Exists(FileName))
                {
                    return FileLoadStatus.eFileNotFound;
                }
                PipePartSpecification PPSpec = null;

                // The spec is opened first so its repository version can be read. A version that
                // is not current sends the method down the else branch, where the spec is only
                // inspected and then closed.
                PPSpec = PipePartSpecification.OpenSpecification(FileName);
                var SpecVersion = PPSpec.RepositoryVersion();
                var bOlderVersion = !SpecVersion.IsCurrentVersion();
                if (bOlderVersion)
                {
                    SpecVersion.IsKnownVersion();
                }

                // Type code 1 marks a spec in m_openedFiles, and the third argument records
                // whether its version is current; for an older spec the entry becomes {1, 0}.
                FileLoaded(FileName, 1, !bOlderVersion);

                if (!bOlderVersion) //New Spec or not needed to upgrade.
                {
                    // Display names come from the window's shared reader. AutoAccept is turned
                    // off, so the name update below calls AcceptChanges itself.
                    PPSpec.StringTable = DisplayNamesReader;
                    PPSpec.AutoAccept = false;
                    // Catalog references stored in the spec package are read into a fresh
                    // EditorCatalogFileReferences. OpenReferencedCatalog later looks names up in
                    // it and adds to it.
                    var editorCatalogReferences = new EditorCatalogFileReferences();
                    PPSpec.LoadXPackagePart(HelperUtils.CatReferences, HelperUtils.CatReferenceType, HelperUtils.CatReferenceUri, editorCatalogReferences);

                    var value = new SpecFileObject(PPSpec, FileName);
                    value.CatalogFileReferences = editorCatalogReferences;

                    // Handling of open PlaceHolder spec begins here 
                    // Loading of specs having name 'PlaceHolder' should be handled here
                    // as the task dialog will be shown only if the user opens a Placeholder spec by browsing and opening it,
                    // there will be no task dialogs shown to the user in case of loading specs during upgrade..

                    if (value.PartsRepository.Name.Contains("PlaceHolder"))
                    {
                        // Any spec whose repository name contains the text PlaceHolder, compared
                        // case-sensitively, is refused with a warning. It returns
                        // eWrongContentType and is never added to SpecFileCollection.
                        var plceHldrIt = new TaskDialog(
                                Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_WRNG_PLACEHOLDER_TITLE,
                                    Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_WRNG_PLACEHOLDER_HEADER,
                                    Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_WRNG_PLACEHOLDER_TEXT,
                                    MessageBoxImage.Warning);
                        plceHldrIt.Show(this);
                        return FileLoadStatus.eWrongContentType;
                    }

                    //Check if the spec is already open.
                    if (SpecFileCollection.Contains(value.FileName))
                    {
                        // A spec that is already open only has its tab selected. The collection is
                        // keyed by file name, so opening the same path twice never adds a second
                        // entry.
                        m_TabContainer.SelectSpec(value.FileName);
                        return FileLoadStatus.eFileAlreadyOpen;
                    } 
                    // Handling of open PlaceHolder spec is over here

                    SpecFileCollection.Add(value.FileName, value);
                    try
                    {
                        // The rename below runs with undo recording switched off, so matching the
                        // spec name to the file name is not recorded as an undoable edit. The
                        // finally block restores the previous recording state even if the rename
                        // throws.
                        var bSavedRecording = value.UndoRecorder.EnableRecording(false);
                        try
                        {
                            // Only a writable file gets its spec renamed; a read-only spec keeps
                            // whatever name it holds.
                            if (!Helper.IsFileReadOnly(FileName))
                            {
                                // update the name of the spec to match the file name
                                var sFileName = Path.GetFileNameWithoutExtension(FileName);
                                // The comparison ignores case. A spec named abc in ABC.pspx keeps
                                // its name, while a spec named old in new.pspx is renamed to new
                                // and accepted.
                                if (string.Compare(value.PipePartSpecification.Name, sFileName, StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    value.PipePartSpecification.Name = sFileName;
                                    value.PipePartSpecification.AcceptChanges();
                                }
                            }
                        }
                        finally
                        {
                            value.UndoRecorder.EnableRecording(bSavedRecording);
                        }
                    }
                    catch (Exception ex)
                    {
                            // A failed rename is logged, and loading goes on with the spec already
                            // in the collection.
                            uLog.Error = ex;
                    }
                    // Referenced catalogs are opened before the spec is shown in its tab. This
                    // step can raise dialogs that ask the user to locate missing catalogs.
                    OpenReferencedCatalogs(value);

                    m_TabContainer.SetSpec(ref value);

                    // The first argument true marks the recent-file entry as a spec; AddCatalog
                    // passes false.
                    Helper.AddRecentFile(true, value.ToString(), FileName);
                    return FileLoadStatus.eSuccess;
                }
                else
                {
                    // For an older spec nothing is opened for editing. Each referenced catalog is
                    // looked up by name among the default catalogs of the spec's original version,
                    // so that catalogs needing upgrade can also be reported.
                    foreach (var catalog in PPSpec.ReferencedCatalogs)
                    {
                        // The path stays empty when no default catalog matches the name.
                        var defaultCatalogPath = string.Empty;

                        // get the catalog full file path based on it's name.
                        FindDefaultCatalogPath(ref defaultCatalogPath, catalog, PPSpec.OriginalVersion);

                        var bNeedToUpgradeCatalog = true;
                        // When FileVersion yields an empty string, bNeedToUpgradeCatalog stays
                        // true and the catalog is still recorded as needing upgrade.
                        var catalogVersion = defaultCatalogPath.FileVersion();

                        if (!string.IsNullOrEmpty(catalogVersion))
                        {
                            bNeedToUpgradeCatalog = !catalogVersion.IsCurrentVersion();
                            if (bNeedToUpgradeCatalog)
                            {
                                catalogVersion.IsKnownVersion();
                            }
                        }
                        if (bNeedToUpgradeCatalog)
                        {
                            // In this branch !bOlderVersion is always false, so each recorded
                            // catalog entry is {2, 0}, meaning a catalog that is not current.
                            FileLoaded(defaultCatalogPath, 2, !bOlderVersion);
                        }
                    }
                    // The spec that was opened only for inspection is closed and disposed before
                    // eOlderVersion is returned.
                    PPSpec?.Close();
                    PPSpec?.Dispose();
                    return FileLoadStatus.eOlderVersion;
                }
            }

            catch (Exception ex)
            {
                // Exceptions from opening or reading the spec are logged and rethrown to the
                // caller.
                uLog.Error = ex;
                throw;
            }
        }

        /// <summary>
        /// Adds a catalog.
        /// </summary>
        /// <param name="FileName">Name of the catalog file you want to add.</param>
        private FileLoadStatus AddCatalog(string FileName)
        {
            // The lock covers the whole if/else, because the timer callback reads and writes the
            // same dictionary. The stored value is the file's last write time at open, and
            // ReloadCurrentCatalogFile compares against it.
            lock (m_openedCatalogsAndModifiedTime)
            if(m_openedCatalogsAndModifiedTime.ContainsKey(FileName))
            {
                m_openedCatalogsAndModifiedTime[FileName] = File.GetLastWriteTime(FileName);
              
            }
            else
            {
                m_openedCatalogsAndModifiedTime.Add(FileName, File.GetLastWriteTime(FileName));
            }
            // Passing true means an already open catalog gets its tab shown. Only this overload
            // stores a timestamp, so only catalogs opened through it are watched for changes.
            return AddCatalog(FileName, true);
        }
        /// <summary>
        /// Adds a catalog.
        /// </summary>
        /// <param name="FileName">Name of the catalog file you want to add.</param>
        /// <param name="bSwitchToCatalog">indicates whether to switch to catalog after successful load.</param>
        private FileLoadStatus AddCatalog(string FileName, bool bSwitchToCatalog)
        {
            using var uLog = new UnifiedLogger();
            try
            {
                if (!File.Exists(FileName))
                {
                    return FileLoadStatus.eFileNotFound;
                }
                // OpenCatalogCheckStatus returns null for a file it cannot open as a catalog, and
                // that maps to eWrongContentType.
                PipePartCatalog ppCat = OpenCatalogCheckStatus(FileName);

                if (ppCat == null)
                {
                    return FileLoadStatus.eWrongContentType;
                }
                var fileVersion = ppCat.RepositoryVersion();
                var bOlderVersion = !fileVersion.IsCurrentVersion();
                if (bOlderVersion)
                {
                    fileVersion.IsKnownVersion();
                }

                // Type code 2 marks a catalog in m_openedFiles, and the entry is {2, 1} for a
                // current catalog or {2, 0} for an older one.
                FileLoaded(FileName, 2, !bOlderVersion);

                if (!bOlderVersion)//New Catalog or not needed to upgrade.
                {
                    // AutoAccept is turned off, so the name update below calls AcceptChanges
                    // itself.
                    ppCat.AutoAccept = false;
					var value = new CatalogFileObject(ppCat, FileName);
                    // if the catalog is already open we need to switch to it's own tab.
                    if (CatalogFileCollection.Contains(value.FileName))
                    {
                        //Close the catalog which is getting created.
                        ppCat.Dispose();
                        // The newly opened copy is disposed because the collection already holds
                        // this file. When switching is requested, the collection's own object is
                        // fetched so the tab is bound to the live catalog and not to the disposed
                        // one.
                        if (bSwitchToCatalog)
                        {
                            // The progress dialog is owned by this window and is marked complete
                            // once the tab has been set.
                            var switchProgress = new ProgressDialog(ref m_SnCManager, 5.555555555555555);
                            switchProgress.Owner = this;
                            switchProgress.Show();
                            switchProgress.SetMainOperationText(string.Format(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PROGRESS_LOADING, value.FileName));
                            switchProgress.SetSubOperationText(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PROGRESS_OPENINGFILE);
                            // Fix to ensure we reference the pipe part catalog in the collection rather than risk referencing a deleted copy
                            value = CatalogFileCollection.GetCatalogFileObject(value.FileName);
                            m_TabContainer.SetCatalog(ref value);
                            switchProgress.ProgressStepComplete();
                        }
                        // eFileAlreadyOpen is returned whether or not the tab was switched.
                        return FileLoadStatus.eFileAlreadyOpen;
                    }else
					{
                    try
                    {
                        // Renaming runs with undo recording off, as in AddSpec. Unlike AddSpec, a
                        // failed rename here is logged and rethrown, so the catalog is not added.
                        var bSavedRecording = value.UndoRecorder.EnableRecording(false);
                        try
                        {
                            if (!Helper.IsFileReadOnly(FileName))
                            {
                                // update the name of the catalog to match the file name
                                var sFileName = Path.GetFileNameWithoutExtension(FileName);
                                // The comparison ignores case. A catalog named pipe in Pipe.pcat
                                // keeps its name, while one named old in new.pcat is renamed to
                                // new and accepted.
                                if (string.Compare(sFileName, value.PipePartCatalog.Name, StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    value.PipePartCatalog.Name = sFileName;
                                    value.PipePartCatalog.AcceptChanges();
                                }
                            }
                        }
                        finally
                        {
                            value.UndoRecorder.EnableRecording(bSavedRecording);
                        }
                    }
                    catch (Exception ex)
                    {
                        uLog.Error = ex;
                        throw;
                    }
                    }

                    // This code is reached only for a catalog that is not yet open, because the
                    // already-open case returned above.
                    var pd = new ProgressDialog(ref m_SnCManager, 5.555555555555555);
                    pd.Owner = this;
                    pd.Show();
                    pd.SetMainOperationText(string.Format(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PROGRESS_LOADING, value.FileName));
                    pd.SetSubOperationText(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_PROGRESS_OPENINGFILE);

                    try
                    {
                        // The collection entry, the tab and the recent-file list are updated
                        // together, and false marks the recent entry as a catalog. Any failure is
                        // logged, printed and rethrown.
                        CatalogFileCollection.Add(value.FileName, value);
                        m_TabContainer.SetCatalog(ref value);
                        Helper.AddRecentFile(false, value.ToString(), FileName);
                    }
                    catch (Exception ex)
                    {
                        uLog.Error = ex;
                        HelperUtils.PrintException(ex, true);
                        throw;
                    }

                    pd.ProgressStepComplete();

                    return FileLoadStatus.eSuccess;
                }
                else // Older version
                {
                    // An older catalog is disposed without being added to the collection or shown.
                    ppCat?.Dispose();
                }

            }

            catch (Exception ex)
            {
                uLog.Error = ex;
                throw;
            }
            return FileLoadStatus.eSuccess;
        }

        /// <summary>
        ///File iteration or command execution has been finished or stopped hence set the flag to false.
        /// </summary>
        private void EndLoadFiles()
        {
            // Clearing m_openedFiles stops FileLoaded from recording anything until the next load
            // begins.
            m_openedFiles = null;
        }
        
        /// <summary>
        /// Check for every file opened say the name of file located & file version
        /// </summary>
        /// <param name="name">Absolute file path</param>
        /// <param name="type">Component type whether is spec or catalog</param>
        /// <param name="isCurrent">Whether the file version is compatible with application version.</param>
        private void FileLoaded(string name, int type, bool isCurrent)
        {
            // Outside a load m_openedFiles is null, and these calls are ignored. Each entry holds
            // the type code (1 for a spec, 2 for a catalog) and 1 or 0 for a current or older
            // version; a later call for the same path overwrites the earlier entry.
            if(m_openedFiles!=null)
                m_openedFiles[name] = new[] { type, isCurrent ? 1 : 0 };
        }

        /// <summary>
        /// Gets the full default catalog path.
        /// </summary>
        /// <param name="DefaultCatalogPath">path</param>
        /// <param name="CatalogName">name of the catalog</param>
        /// <param name="origversion">version of the release</param>
        private void FindDefaultCatalogPath(ref string DefaultCatalogPath, string CatalogName, string origversion)
        {
            // grab the list of files from the content folder
            var Catalogs = Helper.GetDefaultCatalogs(origversion);

            // for each file, get the catalog name from the file and see if it matches
            // what we are looking for
            foreach (var catalog in Catalogs)
            {

                // get the file name without the extension

                if (string.Compare(Path.GetFileNameWithoutExtension(catalog), CatalogName, StringComparison.OrdinalIgnoreCase) ==
                    0)
                {
                    // The first file whose name without its extension equals CatalogName, ignoring
                    // case, wins, so pipe matches Pipe.pcat. If nothing matches,
                    // DefaultCatalogPath keeps the value that was passed in.
                    DefaultCatalogPath = catalog;
                    break;
                }
            }

        }
        /// <summary>
        /// Open all the catalog files referenced by the specification.
        /// </summary>
        /// <param name="SFO">specification object.</param>
        private void OpenReferencedCatalogs(SpecFileObject SFO)
        {
            // Each name in ReferencedCatalogs is resolved and opened in turn through
            // OpenReferencedCatalog.
            StringCollection SC = SFO.PipePartSpecification.ReferencedCatalogs;

            // get the catalog names from referenced catalogs
            foreach (string sCatalog in SC)
            {

                // if we haven't found the catalog then prompt the user to find it.
                OpenReferencedCatalog(SFO, sCatalog);
            }

            // catalog references hold the catalog name and absolute path so they are the
            // only way to work with the names that metaframev5 doesn't understand.  If we
            // don't have any then we can use the referencedcatalogs just like we are already
            // doing for metaframev5
            if (SC == null || SC.Count == 0)
            {
                // This runs only when ReferencedCatalogs is empty. Each stored reference name goes
                // through the same lookup as the names above.
                foreach (var item in SFO.CatalogFileReferences)
                {
                    OpenReferencedCatalog(SFO, item.Name);

                }
            }
        }
        /// <summary>
        /// Opens a referenced catalog.
        /// </summary>
        /// <param name="SFO">Specification.</param>
        /// <param name="ReferencedCatalog">Name of catalog.</param>
        private void OpenReferencedCatalog(SpecFileObject SFO, string ReferencedCatalog)
        {
            try
            {
                // The path is resolved in this order: the spec's stored reference, then a default
                // catalog of the spec's original version, then a file the user picks.
                var sCatPath = string.Empty;
                if (SFO.CatalogFileReferences.Contains(ReferencedCatalog))
                {
                    sCatPath = SFO.CatalogFileReferences.GetCatalogFileReference(ReferencedCatalog);
                }

                // A catalog that is already in CatalogFileCollection is not opened again.
                if (CatalogFileCollection.GetCatalogFileObject(sCatPath) != null)
                {
                    return;
                }
                var oname = SFO.PartsRepository.OriginalVersion;

                // if the catalog reference doesn't exist then see if we can 
                // find the file in the default locations.  This case happens
                // if the specification was saved in a different version.
                if (string.IsNullOrEmpty(sCatPath))
                {
                    // This runs only when the spec holds no reference for this name. A match found
                    // here is saved as a new reference only if the spec file is writable.
                    FindDefaultCatalogPath(ref sCatPath, ReferencedCatalog, oname);

                    // if we found the catalog then add reference to it in the open spec.
                    if (!string.IsNullOrEmpty(sCatPath) && !Helper.IsFileReadOnly(SFO.FileName))
                    {
                        SFO.CatalogFileReferences.Add(new EditorCatalogFileReference(ReferencedCatalog, sCatPath));
                    }
                }

                // if we found the specific catalog then just add it otherwise prompt
                // the user and see if they want to find it.
                if (!String.IsNullOrEmpty(sCatPath) && File.Exists(sCatPath))
                {
                    // Passing false keeps the spec's tab in front while its catalogs load in the
                    // background of the tabs.
                    AddCatalog(sCatPath, false);
                }
                else
                {
                    // The user is asked again and again until a catalog is picked or Cancel is
                    // pressed. A picked file that is rejected returns an empty name, and that
                    // brings the prompt back.
                    var sFileName = string.Empty;
                    do
                    {
                        var productName = Autodesk.ProcessPower.PnPAcExeBrandRes.Helper.GetPlantProuctNameWithReleaseYear();
                        var text = string.Format(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_CATALOGNOTFOUND, ReferencedCatalog, productName);

                        var dlg = new TaskDialog(
                            Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_WRNG_CATALOG_NOT_FOUND_CAPTION,
                            Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_WRNG_CATALOG_NOT_FOUND,
                            text,
                            MessageBoxImage.Error,
                            Autodesk.Windows.TaskDialogCommonButtons.Ok | Autodesk.Windows.TaskDialogCommonButtons.Cancel
                        );

                        // The dialog result is compared against the integer value of
                        // MessageBoxResult.OK.
                        var iOk = (int)System.Windows.MessageBoxResult.OK;
                        if (dlg.Show(this) == iOk)
                        {
                            sFileName = OpenReferencedCatalog(ReferencedCatalog);
                        }
                        else
                        {
                            break;
                        }
                    } while (string.IsNullOrEmpty(sFileName));

                    if (!String.IsNullOrEmpty(sFileName))
                    {
                        // The picked file is stored as this spec's reference for the catalog name,
                        // and the spec is marked modified.
                        SFO.CatalogFileReferences.Add(new EditorCatalogFileReference(ReferencedCatalog, sFileName));
                        SFO.SpecModified = true;
                    }
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Open the referenced catalog
        /// </summary>
        /// <param name="ReferencedCatalog">Name of catalog.</param>
        private string OpenReferencedCatalog(string ReferencedCatalog)
        {
            // The dialog starts in the default catalog folder with the catalog name filled in, and
            // it accepts only one existing file.
            var openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_CATALOG_FILE_FILTER;
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;

            openFileDialog.CheckFileExists = true;
            openFileDialog.Multiselect = false;
            openFileDialog.FileName = ReferencedCatalog;
            openFileDialog.InitialDirectory = Helper.GetDefaultCatalogPath();
            var bIsReadOnlyCatalog = false;
            var retry = OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.eContinue;
            do
            {
                if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return string.Empty;
                }
                // bIsReadOnlyCatalog is set from IsCatalogFile. A file that is not a catalog shows
                // an error and returns an empty name.
                bIsReadOnlyCatalog = Helper.IsCatalogFile(openFileDialog.FileName);
                if (!bIsReadOnlyCatalog)
                {
                    MessageBox.Show(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_ERR_INVALID_FILE_TYPE,
                                    Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_DLG_TITLE_ERROR);
                    return string.Empty;
                }
                // PromptToChangeReadOnlyStatus controls the loop. eBreak gives up with an empty
                // name, eRetry shows the dialog again, and any other status goes on to load the
                // file.
                retry = PromptToChangeReadOnlyStatus(openFileDialog.FileName);
                if (retry == OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.eBreak)
                {
                    return string.Empty;
                }


            } while(retry == OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.eRetry);

                        try
            {
                if (bIsReadOnlyCatalog)
                {
                    // The file is opened once to check its catalog name. A name that differs from
                    // the requested one, ignoring case, returns an empty name so the caller
                    // prompts again.
                    var PPCCheck = OpenCatalogCheckStatus(openFileDialog.FileName);
                    if (PPCCheck == null)
                    {
                        return string.Empty;
                    }
                    if (string.Compare(PPCCheck.Name, ReferencedCatalog, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        return string.Empty;
                    }
                    // A matching file is loaded through AddCatalog(string), which also stores its
                    // timestamp for change polling.
                    AddCatalog(openFileDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                // A load failure is printed, but the chosen path is still returned, so the caller
                // stores it as the reference.
                HelperUtils.PrintException(ex, true);
            }

            return openFileDialog.FileName;
        }
        #endregion

        #region Event Handling Methods
        private void WorkspaceButton_MouseDown(object sender, RoutedEventArgs e)
        {
            using var uLog = new UnifiedLogger();
            try
            {
                // The clicked button's name picks the workspace, and the tab container then saves
                // its settings.
                m_ControlType = GetControlType(e);
                SetCustomControlForTab(m_ControlType);
                m_TabContainer.SaveSettings();

            }
            catch (Exception ex)
            {
                uLog.Error = ex;
            }
        }

        private SnCTabType GetControlType(RoutedEventArgs e)
        {
            // A source named BranchTableTab yields eBranchTableEditor. A source that is not a
            // FrameworkElement, or has any other name, yields eNone.
            var fs = e.Source as FrameworkElement;
            if (fs == null)
            {
                return SnCTabType.eNone;
            }
            switch (fs.Name)
            {
            case "SpecTab":
                {
                    return SnCTabType.eSpecEditor;
                }
            case "BranchTableTab":
                {
                    return SnCTabType.eBranchTableEditor;
                }
            case "CatalogTab":
                {
                    return SnCTabType.eCatalogEditor;
                }
            default:
                return SnCTabType.eNone;
            }
        }

        /// <summary>
        /// Set custom control for tab
        /// </summary>
        /// <param name="tabType">tab type Specuser control match with switching tab</param>
        public void SetCustomControlForTab(SnCTabType tabType)
        {
            // All three buttons are reset before one is highlighted. The grid is emptied before
            // the same tab container is added again, so it is never added twice.
            ClearButtonSelection();
            CustomControlGrid.Children.Clear();
            if (m_ControlType != tabType)
            {
                m_ControlType = tabType;
            }
            CustomControlGrid.Children.Add(m_TabContainer);

            // eNone matches no case. In that case no button is highlighted and no tab is shown,
            // but the container is still placed in the grid.
            switch (tabType)
            {
                case SnCTabType.eSpecEditor:
                    HighlightWorkspaceButton(SpecTab);
                    m_TabContainer.ShowSpecEditorTab();
                    m_TabContainer.CalculateSpecDescriptionWidth();
                    break;
                case SnCTabType.eBranchTableEditor:
                    HighlightWorkspaceButton(BranchTableTab);
                    m_TabContainer.ShowBranchEditorTab();
                    m_TabContainer.CalculateSpecDescriptionWidth();
                    break;
                case SnCTabType.eCatalogEditor:
                    HighlightWorkspaceButton(CatalogTab);
                    m_TabContainer.ShowCatalogEditorTab();
                    break;
            }
            // Search controls are enabled only for the spec editor; the branch table editor, the
            // catalog editor and eNone disable them.
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eEnableDisableSearchControls, new BooleanData(tabType == SnCTabType.eSpecEditor)));
        }

        private void ClearButtonSelection()
        {
            SpecTab.Background = Brushes.White;
            BranchTableTab.Background = Brushes.White;
            CatalogTab.Background = Brushes.White;
            SpecTab.BorderBrush = FindResource("SpecTab.Border") as SolidColorBrush;
            BranchTableTab.BorderBrush = FindResource("SpecTab.Border") as SolidColorBrush;
            CatalogTab.BorderBrush = FindResource("SpecTab.Border") as SolidColorBrush;
        }

        private void HighlightWorkspaceButton(System.Windows.Controls.Button button)
        {
            button.Background = FindResource("Background.Select") as SolidColorBrush;
            button.BorderBrush = FindResource("Border.Select") as SolidColorBrush;
        }

        private void Window_SpecAndCatalogEditor_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Catalogs are closed only when closing the specs was not cancelled. A cancel from
            // either step stops the window from closing, and settings are saved in both cases.
            var saveSpec = FileSaveStatus.eNoSave;
            var saveCat = FileSaveStatus.eNoSave;

            // if canceled out of spec save then exit
            saveSpec = CloseAllSpecFiles(true);
            if (saveSpec != FileSaveStatus.eCancel)
            {
                // if canceled out of catalog save then exit
                saveCat = CloseAllCatalogFiles(true);
            }

            if (saveSpec == FileSaveStatus.eCancel || saveCat == FileSaveStatus.eCancel)
            {
                e.Cancel = true;
            }

            // save the settings
            Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Settings.Default.Save();
            Helper.SaveTaskDialogSettings(Autodesk.Windows.TaskDialog.HideableDialogSettingsDictionary.Save());
            m_TabContainer.SaveSettings();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failed time check requests application shutdown.
                if (!TimeBomb.CHECK_TIME_BOMB())
                {
                    System.Windows.Application.Current.Shutdown();
                }

                Services.Tracker.Track(this);

                // A missing content root only shows a warning, and loading goes on.
                var contentRoot = PnP3dContentConfig.getContentRootPath();
                if (!Directory.Exists(contentRoot))
                {
                    var dialog = new TaskDialog(
                        Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_CONTENTROOT_MISSING_DLGTITLE,
                        Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_CONTENTROOT_MISSING_DLGINSTRUCTION,
                        contentRoot,
                        MessageBoxImage.Warning
                        );
                    dialog.Show(this);
                }

                // The runtime is initialized before any file passed to the application is opened.
                Autodesk.AutoCAD.Runtime.RuntimeSystem.Initialize(new HostApp(), System.Threading.Thread.CurrentThread.CurrentUICulture.LCID);
                var files = Application.Current.Properties["FileNames"] as StringCollection;
                // When the first file passed in is a catalog, the catalog editor workspace is
                // shown before the files load.
                if (files != null && files.Count > 0 && Helper.IsCatalogFile(files[0]))
                {
                    m_ControlType = SnCTabType.eCatalogEditor;
                    SetCustomControlForTab(m_ControlType);
                }
                if (files != null)
                    foreach (string file in files)
                    {
                        OpenFileFromPath(file);
                    }
                WelcommonScreen.SnCManager = m_WelcomeScreenManager;
                // The welcome screen is hidden only when at least one file was passed in.
                if (files != null && files.Count > 0)
                {
                    ShowWelcomeScreen(false);
                }
                // The timer starts polling for changes to the current catalog. AutoReset keeps it
                // firing at every interval.
                m_timer.Elapsed += ReloadCurrentCatalogFile;
                m_timer.AutoReset = true;
                m_timer.Enabled = true;
                // Load the hidden dialog boxes list from the settings
                Helper.LoadTaskDialogSettings();
            }
            catch (Exception) { }

        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (Key.F1 == e.Key)
            {
                InvokeHelp();
            }
        }

        #endregion
        #region Methods to open files.

        /// <summary>
        /// Opens the file from URI path.
        /// </summary>
        /// <param name="FilePath">Absolute uri file path.</param>
        private void OpenFileFromPath(string FilePath)
        {
            // StartLoadFiles and the finally call to EndLoadFiles bracket the whole load. This
            // lets m_openedFiles collect every file recorded by AddSpec, AddCatalog and the
            // referenced catalogs before the version check.
            StartLoadFiles();
            try
            {
                var bIsSpecFile = false;
                var bIsCatalogFile = false;
                var retry = OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.eContinue;
                do
                {
                    if (!File.Exists(FilePath))
                    {
                        return;
                    }

                    // A PSPC spec path is converted by ConvertPSPCtoPSPXext before the file is
                    // classified, so the checks below run on the converted path.
                    if (Helper.IsSpecFilePSPC(FilePath))
                    {
                        FilePath = Helper.ConvertPSPCtoPSPXext(FilePath);
                    }

                    bIsSpecFile = Helper.IsSpecFile(FilePath);
                    bIsCatalogFile = Helper.IsCatalogFile(FilePath);
                    if (!bIsSpecFile && !bIsCatalogFile)
                    {
                        MessageBox.Show(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_ERR_INVALID_FILE_TYPE,
                                        Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_DLG_TITLE_ERROR);
                        return;
                    }
                    // eContinue leaves the loop and loads the file, and eBreak abandons the open.
                    // eRetry opens a file dialog filtered for the same kind of file and then
                    // returns, so the loop body runs at most once.
                    retry = PromptToChangeReadOnlyStatus(FilePath);
                    if (retry == OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.eBreak)
                    {
                        return;
                    }
                    if (retry == OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.eContinue)
                    {
                        break;
                    }
                    if(retry == OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.eRetry)
                    {
                        if (bIsSpecFile)
                        {
                            OpenFile(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_SPEC_FILE_FILTER);
                        }
                        else if (bIsCatalogFile)
                        {
                            OpenFile(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_CATALOG_FILE_FILTER);                            
                        }
                        return;
                    }
                }while(retry == OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.eRetry);

                if(bIsSpecFile)
                {
                    AddSpec(FilePath);
                }
                else if (bIsCatalogFile)
                {
                    AddCatalog(FilePath);
                }
                // The collected entries are checked once, after all loading, before finally clears
                // them.
                VersionUtilities.CheckAndNotifyFileVersions(m_openedFiles);
            }
            catch (Exception ex) // to avoid unexpected exception of app.
            {
                // Any exception is printed here instead of propagating to the caller.
                HelperUtils.PrintException(ex, true);
            }
            finally
            {
                EndLoadFiles();
            }

        }
        
        public void ReloadCurrentCatalogFile(object source, ElapsedEventArgs e)
        {
            if (!String.IsNullOrEmpty(m_TabContainer.CurrentOpenCatalog()))
            {
                var filePath = m_TabContainer.CurrentOpenCatalog();
                var modifiedTime = File.GetLastWriteTime(filePath); 
                var isReadOnly = Helper.IsFileReadOnly(filePath);
                // Only a read-only catalog is reloaded, and only when its last write time differs
                // from the stored one. A path with no entry, such as a catalog opened through
                // AddCatalog(string, bool), is skipped.
                bool bChanged;
                lock (m_openedCatalogsAndModifiedTime)
                {
                    bChanged = m_openedCatalogsAndModifiedTime.TryGetValue(filePath, out var storedTime) && modifiedTime != storedTime;
                }
                if(isReadOnly && bChanged)
                {
                    // The timer is stopped while the reload runs so later ticks cannot start
                    // another reload. Invoke blocks until ReopenFileFromPath finishes on the
                    // dispatcher thread.
                    m_timer.Stop();
                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new DeleLoadFile(ReopenFileFromPath), filePath);
                    // The stored time is refreshed after the reload, so the same change does not
                    // trigger a second reload.
                    lock (m_openedCatalogsAndModifiedTime) m_openedCatalogsAndModifiedTime[filePath] = File.GetLastWriteTime(filePath);
                    m_timer.Start();
                }
            }
        }
        /// <summary>
        /// This follows the same steps as OpenFileFromPath but never prompts about read-only status
        /// and has no retry loop.
        /// </summary>
        private void ReopenFileFromPath(string FilePath)
        {
            StartLoadFiles();
            try
            {
                var bIsSpecFile = false;
                var bIsCatalogFile = false;
                if (!File.Exists(FilePath))
                {
                    return;
                }

                if (Helper.IsSpecFilePSPC(FilePath))
                {
                    FilePath = Helper.ConvertPSPCtoPSPXext(FilePath);
                }

                bIsSpecFile = Helper.IsSpecFile(FilePath);
                bIsCatalogFile = Helper.IsCatalogFile(FilePath);
                if (!bIsSpecFile && !bIsCatalogFile)
                {
                    MessageBox.Show(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_ERR_INVALID_FILE_TYPE,
                                    Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_DLG_TITLE_ERROR);
                    return;
                }

                if (bIsSpecFile)
                {
                    AddSpec(FilePath);
                }
                else if (bIsCatalogFile)
                {
                    // AddCatalog(string) is used here, so the stored timestamp for the path is
                    // also updated.
                    AddCatalog(FilePath);
                }
                VersionUtilities.CheckAndNotifyFileVersions(m_openedFiles);
            }
            catch (Exception ex) // to avoid unexpected exception of app.
            {
                HelperUtils.PrintException(ex, true);
            }
            finally
            {
                EndLoadFiles();
            }
            
        }

        #endregion

        #region Undo and Redo Command Handlers

        private void UndoCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Undo acts on the workspace in m_ControlType, and the view is refreshed afterwards.
            m_TabContainer.Undo(m_ControlType);
            m_TabContainer.RefreshView(true);
        }
        private void CanUndoHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute asks the same container about the current workspace, so the command is
            // disabled when that workspace has nothing to undo.
            e.CanExecute = m_TabContainer.CanUndo(m_ControlType);
        }
        private void RedoCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Redo mirrors undo: it acts on the current workspace and then refreshes the view.
            m_TabContainer.Redo(m_ControlType);
            m_TabContainer.RefreshView(true);
        }
        private void CanRedoHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_TabContainer.CanRedo(m_ControlType);
        }
        #endregion
    }
}
