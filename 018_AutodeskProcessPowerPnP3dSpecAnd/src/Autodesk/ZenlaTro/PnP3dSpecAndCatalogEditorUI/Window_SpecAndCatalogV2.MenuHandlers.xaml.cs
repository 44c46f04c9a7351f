using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dCatalogUtilities;
using Autodesk.ProcessPower.P3dHelpHookups;
using Autodesk.ProcessPower.P3dVersionUtility;
using Autodesk.ProcessPower.P3dVersionVerifier;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using Autodesk.Windows;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;
using DialogResult = System.Windows.Forms.DialogResult;
using FileDialog = System.Windows.Forms.FileDialog;
using IWin32Window = System.Windows.Forms.IWin32Window;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using TaskDialog = Autodesk.ProcessPower.PnP3dCustomControlLibrary.TaskDialog;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public partial class Window_SpecAndCatalogV2 : Window
    {
        private void DeleteValveActuatorMappings(
            SpecFileObject sfo, Guid valvePartFamilyId)
        {
            string whereClause = string.Format("{0}={1}",
                PnPDatabase.ToSQLIdentifier("ValvePartFamilyId"),
                PnPDatabase.ToSQLLiteral(valvePartFamilyId));

            PartQueryResults pqResults =
                sfo.PartsRepository.SelectParts("ValveActuatorMap", whereClause);

            Part valveActuatormapPart;
            // Each matching ValveActuatorMap row is deleted as the results are walked.
            while ((valveActuatormapPart = pqResults.NextPart()) != null)
            {
                valveActuatormapPart.Delete();
            }
            // Results are disposed only after the loop; an exception during a delete skips this
            // dispose.
            pqResults.Dispose();
        }
        private void ImportCatalogActuatorMappings(
            SpecFileObject sfo, List<CatalogFileObject> cfos, Guid valvePartFamilyId)
        {
            foreach (CatalogFileObject cfo in cfos)
            {
                ValveActuatorMapEntry[] result =
                    cfo.PartsRepository.SelectValveActuatorMapEntries(valvePartFamilyId);

                // A catalog with no entries for this family adds nothing and the next catalog is
                // tried.
                if (result != null && result.Length > 0)
                {
                    foreach (ValveActuatorMapEntry va in result)
                    {
                        // Checks if actuator part with current record id
                        // already exists after importing previous catalogs
                        Part existingActuatorPart =
                            sfo.PartsRepository.FindPart(va.ActuatorSizeRecordId);

                        // If actuator part from current profile doesn't exists
                        // in the sfoRepository, Copy that actuator part
                        // into the sfoRepository with a new recordId
                        Part actuatorPartFromCatalog =
                            cfo.PartsRepository.FindPart(va.ActuatorSizeRecordId);

                        // The actuator part is copied only once per spec. A later catalog that
                        // maps the same actuator record id only adds its mapping row and does not
                        // add a second part.
                        if (existingActuatorPart == null && actuatorPartFromCatalog != null)
                        {
                            // Pass 3rd parameter as false to regenerate the record ID
                            Part newActuatorPart =
                                sfo.PipePartSpecification.NewPart
                                (actuatorPartFromCatalog, actuatorPartFromCatalog.PartFamilyID, false);

                            // Copy Part Guid from Catalog to Spec file
                            newActuatorPart.PartGuid = actuatorPartFromCatalog.PartGuid;
                            // CatalogId records which catalog the actuator came from, so the part
                            // can be traced back to that catalog.
                            newActuatorPart["CatalogId"] = cfo.PartsRepository.Name;

                            sfo.PipePartSpecification.AddPart(newActuatorPart);
                        }

                        // Copy mapping data from Catalog to Spec file
                        if (actuatorPartFromCatalog != null)
                        {
                            // A mapping row is added for every catalog entry whose actuator exists
                            // in that catalog, even when the part itself was already present, so
                            // repeated entries across catalogs give repeated mapping rows.
                            Part newActuatorMapPart =
                                sfo.PipePartSpecification.NewPart("ValveActuatorMap");

                            // The mapping stores the catalog part's PartGuid, which matches the
                            // spec copy because the copy's PartGuid was set to it above.
                            newActuatorMapPart["ActuatorPartSizeId"] = actuatorPartFromCatalog.PartGuid;
                            newActuatorMapPart["ValvePartFamilyId"] = valvePartFamilyId;
                            // Only the From diameter's units are stored; the To value is assumed
                            // to share the same unit.
                            newActuatorMapPart["NominalUnit"] = va.NdFrom.Units;
                            newActuatorMapPart["ValveNominalDiameterFrom"] = va.NdFrom.Value;
                            newActuatorMapPart["ValveNominalDiameterTo"] = va.NdTo.Value;

                            sfo.PipePartSpecification.AddPart(newActuatorMapPart);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the default ActuatorPartSizeId for the given ValveBodyFamilyId 
        /// and NominalDiameter
        /// </summary>
        private void SetDefaultValveActuatorPartSizeId(
            Part valvePart, SpecFileObject sfo)
        {
            if (valvePart == null || sfo == null)
                return;

            // ValveBodyFamilyId must hold a Guid string; an empty or malformed value throws here.
            Guid valveBodyFamilyId = new Guid(valvePart["ValveBodyFamilyId"].ToString());

            // An empty ActuatorPartSizeId is read as Guid.Empty so that it compares as "no
            // actuator" instead of failing to parse.
            Guid currentActuatorId = string.IsNullOrEmpty
                (valvePart["ActuatorPartSizeId"].ToString()) ?
                Guid.Empty : new Guid(valvePart["ActuatorPartSizeId"].ToString());

            List<Guid> actuatorIds =
                GetMatchedActuatorIds(sfo, valveBodyFamilyId, valvePart.NominalDiameter);

            // With no matching map entries the valve part is left untouched, including any
            // actuator id that no longer fits its size.
            if (actuatorIds.Count == 0)
                return;

            // If the valve's current actuator is still among the matches it is kept; otherwise the
            // first match in map order replaces it. An empty current id never appears among the
            // matches, so it always takes the first match.
            bool needFamilySettings = !actuatorIds.Contains(currentActuatorId);
            Guid primaryActuatorId = needFamilySettings ? actuatorIds[0] : currentActuatorId;

            if (needFamilySettings)
                valvePart["ActuatorPartSizeId"] = primaryActuatorId;

            string whereClause = string.Format("{0}={1}",
                PnPDatabase.ToSQLIdentifier(HelperUtils.SizeRecordId),
                PnPDatabase.ToSQLLiteral(primaryActuatorId));

            PartQueryResults actuatorParts =
                sfo.PartsRepository.SelectParts(HelperUtils.ValveActuator, whereClause);

            if (actuatorParts != null)
            {
                Part actuatorPart = null;
                while ((actuatorPart = actuatorParts.NextPart()) != null)
                {
                    // Family info is copied when the current actuator is kept, when the valve
                    // had none before, and when its actuator was swapped for another, so the
                    // ActuatorFamilyId always matches the applied actuator.
                    bool includeFamilyInfo = true;
                    ApplyActuatorPropertiesToValvePart(valvePart, actuatorPart, includeFamilyInfo);
                }
                // Disposed after every matched actuator has been applied; with more than one match
                // the last one's properties win.
                actuatorParts.Dispose();
            }
        }

        /// <summary>
        /// Returns actuator IDs that match the given valve body family and nominal diameter
        /// </summary>
        private List<Guid> GetMatchedActuatorIds(SpecFileObject sfo, Guid valveBodyFamilyId, NominalDiameter nd)
        {
            List<Guid> matchingActuatorIds = new List<Guid>();

            // Each entry is tested directly, so an empty array yields an empty list.
            ValveActuatorMapEntry[] arrValveActuatorMapEntries =
                sfo.PartsRepository.SelectValveActuatorMapEntries(valveBodyFamilyId);

            // Get all actuator ids that matches with the valve nominaldiameter
            foreach (ValveActuatorMapEntry entry in arrValveActuatorMapEntries)
            {
                // An entry matches when the valve's nominal diameter lies in the closed range
                // NdFrom..NdTo, so both bounds count; a 4 inch valve matches an entry of 2 to 4
                // and one of 4 to 6.
                if (nd.CompareTo(entry.NdFrom) >= 0 && nd.CompareTo(entry.NdTo) <= 0)
                {
                    matchingActuatorIds.Add(entry.ActuatorSizeRecordId);
                }
            }
            return matchingActuatorIds;
        }

        /// <summary>
        /// Applies actuator properties to the given valve part
        /// </summary>
        private void ApplyActuatorPropertiesToValvePart(Part valvePart, Part actuatorPart, bool includeFamilyInfo)
        {
            valvePart["ActuatorType"] = actuatorPart["ActuatorType"];
            valvePart["ActuatorHeight"] = actuatorPart["ActuatorHeight"];
            valvePart["ActuatorWidth"] = actuatorPart["ActuatorWidth"];
            valvePart["ActuatorFamilyName"] = actuatorPart[HelperUtils.PartFamilyLongDesc];
            valvePart["OperatorType"] = actuatorPart["OperatorType"];

            if (includeFamilyInfo)
            {
                // ActuatorFamilyId is set only when requested, while type, size, family name and
                // operator type are always overwritten.
                valvePart["ActuatorFamilyId"] = actuatorPart[HelperUtils.CatalogPartFamilyId];
            }
        }

        private void SpecUpdateSettings_Click(object sender, RoutedEventArgs e)
        {
            SpecUpdateSetting specUpdateSetting = new SpecUpdateSetting(DisplayNamesReader);
            specUpdateSetting.Owner = this;
            specUpdateSetting.ShowDialog();
        }

        private void BatchAssignLDStyles_Click(object sender, RoutedEventArgs e)
        {
            LongDescriptionBatchDialog longDescriptionBatchDialog = new LongDescriptionBatchDialog(DisplayNamesReader);
            longDescriptionBatchDialog.Owner = this;
            longDescriptionBatchDialog.ShowDialog();
        }

        private void LayoutAndSettings_Click(object sender, RoutedEventArgs e)
        {
            // An empty RootEventArgsData represents no context menu selection to send
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eShowSetup, new RootEventArgsData()));
        }

        private void ModifyCatalogProperties_Click(object sender, RoutedEventArgs e)
        {
            m_TabContainer.ShowCatalogPropertyEditor();
        }

        private void DuplicateDuplicateComponent_Click(object sender, RoutedEventArgs e)
        {
            HandleDuplicateDuplicateComponent();
        }

        /// <summary>
        /// Brings up the Duplicate/Duplicate dialog based on tab/user selection
        /// </summary>
        private void HandleDuplicateDuplicateComponent()
        {
            // Not Supported on Spec Editors
            if (m_ControlType != SnCTabType.eCatalogEditor)
                return;

            m_TabContainer.DuplicateDuplicateComponent();
        }

        /// <summary>
        /// This function is to correctly identify the catalog in the editor in which the part belongs
        /// </summary>
        /// <param name="part"></param>
        private void SelectPartsInCatalog(Part part)
        {
            if (part == null)
            {
                return;
            }

            string strCatalogFileYear = string.Empty;
            string strPartFamilyId = string.Empty;
            try
            {
                // There might be cases when CatalogId is not present in the spec file 
                // or the catalog used is linked to the sfo
                object objCatalogId = part[HelperUtils.CatalogId];
                if (objCatalogId != null)
                {
                    strCatalogFileYear = objCatalogId.ToString();
                }

                var familyId = part[HelperUtils.CatalogPartFamilyId];
                if (familyId != null)
                {
                    strPartFamilyId = familyId.ToString();
                }

                // There might be cases when CatalogPartFamilyId is not present in the spec file 
                // or the catalog used is linked to the sfo
                if (string.IsNullOrEmpty(strPartFamilyId))
                {
                    var partFamilyId = part[HelperUtils.PartFamilyId];
                    if (partFamilyId != null)
                    {
                        strPartFamilyId = partFamilyId.ToString();
                    }
                }

                if (string.IsNullOrEmpty(strCatalogFileYear))
                {
                    // If we can't find the catalog info in the part, just leave and do nothing.
                    return;
                }
                // If the editor does not have this catalog added to it
                // Add the corresponding catalog to the editor
                SpecFileObject sfo = GetCurrentSpecFileObject();
                OpenReferencedCatalog(sfo, strCatalogFileYear);

                // Check to make sure the sfo has information about this catalog file
                string strCatalogFile = string.Empty;
                // The catalog name from the part is turned into a file path through the spec's
                // references; without a reference there is nothing to select.
                if (sfo.CatalogFileReferences.Contains(strCatalogFileYear))
                {
                    strCatalogFile = sfo.CatalogFileReferences.GetCatalogFileReference(strCatalogFileYear);
                }

                if (string.IsNullOrEmpty(strCatalogFile))
                {
                    return;
                }
                // Check the corresponding catalog is added in the editor
                // If not just leave and do nothing; unlikely case
                if (!CatalogFileCollection.Contains(strCatalogFile))
                {
                    return;
                }

                // Check if the catalog is already set
                // SetCatalog takes too long for reselection
                // Avoid setcatalog if its not needed
                if (string.Compare(m_TabContainer.CurrentOpenCatalog(), strCatalogFile, StringComparison.Ordinal) != 0)
                {
                    CatalogFileObject cfo = null;
                    cfo = CatalogFileCollection.GetCatalogFileObject(strCatalogFile);
                    m_TabContainer.SetCatalog(ref cfo);
                }
                // Runs even when the family id is empty, because a missing CatalogPartFamilyId and
                // PartFamilyId both leave it empty.
                m_TabContainer.SelectPFInCatalog(strPartFamilyId);
            }
            catch (Exception)
            {
            }
        }

        private void EditBoltLengthMapping_Click(object sender, RoutedEventArgs e)
        {
            HandleEditBoltLengthMapping();
        }

        /// <summary>
        /// Opens a dialog and handle Edit bolt length mapping
        /// </summary>
        private void HandleEditBoltLengthMapping()
        {
            try
            {
                string CurrentFileName = m_TabContainer.CurrentOpenCatalog();
                Dictionary<string, CatalogFileObject> dictCatalogFile = CatalogFileCollection.GetCatalogFileDictionary();

                StandardBoltLengthEditMapping StandardBoltDialog =
                    new StandardBoltLengthEditMapping(CurrentFileName, ref dictCatalogFile);

                StandardBoltDialog.Owner = this;
                StandardBoltDialog.ShowDialog();
            }
            catch (Exception)
            {
            }
        }

        #region Tools

        private void ImperialUnits_Click(object sender, RoutedEventArgs e)
        {
            if (m_TabContainer == null)
                return;
            string catalogFile = m_TabContainer.CurrentOpenCatalog();
            if (string.IsNullOrEmpty(catalogFile))
                return;

            // The two unit items act as a toggle pair: unchecking one returns to face names only,
            // and checking one clears the other.
            if (ImperialUnitsEdit.IsChecked == true)
            {
                // User is unchecking the imperial units.
                //   Set the unit type back to only facename (neutral).
                ImperialUnitsEdit.IsChecked = false;
                Helper.SetEditUnit(catalogFile, Units.ItemFaceNameOnly);
            }
            else
            {
                ImperialUnitsEdit.IsChecked = true;
                MetricUnitsEdit.IsChecked = false;

                Helper.SetEditUnit(catalogFile, Units.ItemFaceNameWithImperialUnit);
            }
            // The catalog editor is refreshed after either change so the new unit display is
            // shown.
            if (m_SnCManager != null)
            {
                m_SnCManager.RaiseEvent(this,
                        new SpecAndCatalog_EventArgs(SnCEventType.eRefreshCatalogEditor, new RootEventArgsData()));
            }
        }

        private void MetricUnits_Click(object sender, RoutedEventArgs e)
        {
            if (m_TabContainer == null)
                return;
            string catalogFile = m_TabContainer.CurrentOpenCatalog();
            if (string.IsNullOrEmpty(catalogFile))
                return;
            if (MetricUnitsEdit.IsChecked == true)
            {
                // User is unchecking the metric units.
                //   Set the unit type to only facename (neutral).
                MetricUnitsEdit.IsChecked = false;
                Helper.SetEditUnit(catalogFile, Units.ItemFaceNameOnly);
            }
            else
            {
                MetricUnitsEdit.IsChecked = true;
                ImperialUnitsEdit.IsChecked = false;

                Helper.SetEditUnit(catalogFile, Units.ModelBaseMetric);
            }
            if (m_SnCManager != null)
            {
                m_SnCManager.RaiseEvent(this,
                        new SpecAndCatalog_EventArgs(SnCEventType.eRefreshCatalogEditor, new RootEventArgsData()));
            }
        }

        private void Tools_SubmenuOpened(object sender, RoutedEventArgs e)
        {
        }

        private void LaunchCatalogBuilder_Click(object sender, RoutedEventArgs e)
        {
            Helper.StartCatalogBuilder();
        }

        private void MigrateSpecsAndCatalogs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Result of the task dialog when its first command button is chosen
                const int firstCommandButton = 1001;
                // Get default content path
                string strDefaultContentPath = Helper.GetDefaultContentPath();
                // Migrated files are written to the default content path, which is also the folder
                // shown after migration.
                string strSpecialContentPath = strDefaultContentPath;
                string[] OldFileNames = null;
                StringCollection scOptions = new StringCollection();
                // Initialize form for migration option
                scOptions.Add(Properties.Resources.IDS_MIGRATE_OPT1);
                scOptions.Add(Properties.Resources.IDS_MIGRATE_OPT2);
                StringCollection scDescription = new StringCollection();
                // Populate the form with migration description text
                scDescription.Add(string.Format(Properties.Resources.IDS_MIGRATE_DESC1,
                                                Path.Combine(strDefaultContentPath, "Migrated Content")));
                scDescription.Add(Properties.Resources.IDS_MIGRATE_DESC2);
                // Show Migration form
                TaskDialog showIt = new TaskDialog(Properties.Resources.IDS_MIGRATE_TITLE, Properties.Resources.IDS_MIGRATE_TEXT, string.Empty,
                                                   MessageBoxImage.Information, TaskDialogCommonButtons.None,
                                                   scOptions, scDescription);
                if (showIt.Show(this) == firstCommandButton)
                {
                    // show OpenFileDialog to select the files to migrate
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.RestoreDirectory = true;
                    openFileDialog.Title = Properties.Resources.IDS_MIGRATE_SELECT_TITLE;
                    openFileDialog.Filter = Properties.Resources.IDS_MIGRATE_SELECT_FILTER;
                    openFileDialog.FilterIndex = 1;
                    openFileDialog.CheckFileExists = true;
                    openFileDialog.Multiselect = true;
                    openFileDialog.InitialDirectory = Helper.GetDefaultContentPath();

                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        OldFileNames = openFileDialog.FileNames;
                        // Call to migrate the selected files
                        if (VersionUtilities.MigrateFiles(this, strSpecialContentPath, OldFileNames))
                        {
                            StringCollection Options = new StringCollection();
                            Options.Add(Properties.Resources.IDS_MIGRATE_COMPLETE_OPT1);
                            Options.Add(Properties.Resources.IDS_MIGRATE_COMPLETE_OPT2);
                            StringCollection description = new StringCollection();
                            description.Add(strSpecialContentPath);
                            // The second option has no description, so an empty entry keeps the
                            // two lists aligned.
                            description.Add(string.Empty);

                            TaskDialog completeDialog = new TaskDialog(Properties.Resources.IDS_MIGRATE_COMPLETE_TITLE,
                                                                       Properties.Resources.IDS_MIGRATE_COMPLETE_TEXT, string.Empty,
                                                                       MessageBoxImage.Information, TaskDialogCommonButtons.None,
                                                                       Options, description);
                            if (completeDialog.Show(this) == firstCommandButton)
                            {
                                Process.Start("explorer.exe", strSpecialContentPath);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void ModifySharedContentFolder_Click(object sender, RoutedEventArgs e)
        {
            Autodesk.ProcessPower.PnP3dCustomControlLibrary.ModifySharedContentFolder change_shared_cf_dlg =
                new Autodesk.ProcessPower.PnP3dCustomControlLibrary.ModifySharedContentFolder(null, null, null);
            // The dialog is owned by this window's owner rather than by this window.
            change_shared_cf_dlg.Owner = Owner;
            // Without write access to the local content folder setting, only the no-access message
            // is shown.
            if (PnP3dContentMgd.PnP3dContentConfig.isLocalPlantContentFolderKeyRW())
            {
                change_shared_cf_dlg.ShowDialog();
            }
            else
            {
                change_shared_cf_dlg.ShowNoAccessMessage();
            }
        }
        #endregion

        #region Help
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        /// <summary>
        /// Gets the help topic based on the editor/tab that has focus and
        /// calls the HelpHookup to get the URL for this topic
        /// </summary>
        private void InvokeHelp()
        {
            string strTopic = null;
            // check the instance of the window
            switch (m_ControlType)
            {
                case SnCTabType.eNone:
                    strTopic = "SpecsAndCatalogsEditor";
                    break;
                case SnCTabType.eSpecEditor:
                    strTopic = "SpecEditor";
                    break;
                case SnCTabType.eBranchTableEditor:
                    strTopic = "BranchTableEditor";
                    break;
                case SnCTabType.eCatalogEditor:
                    strTopic = "CatalogEditor";
                    break;
            }

            // An editor type with no topic opens no help.
            if (strTopic != null)
            {
                HelpHookup.InvokeHelp(strTopic);
            }
        }
        #endregion

        #region ToolBar events
        /// <summary>
        /// Hook to the mouse enter event, and update the toolbar buttons to the
        /// correct status/availability.
        /// </summary>
        private void ToolBar_MouseEnter(object sender, RoutedEventArgs e)
        {
            UpdateToolBarButtons();
        }
		
        private void NewFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Spec and branch table editors create a spec file; the catalog editor creates a
            // catalog; any other type does nothing.
            if (m_ControlType == SnCTabType.eSpecEditor ||
                m_ControlType == SnCTabType.eBranchTableEditor)
            {
                NewFile(false, false);
            }
            else if (m_ControlType == SnCTabType.eCatalogEditor)
            {
                NewFile(true, true);
            }
        }

        /// <summary>
        /// Handle opening a file for all tabs/control types
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_ControlType == SnCTabType.eSpecEditor ||
                m_ControlType == SnCTabType.eBranchTableEditor)
            {
                // when in spec and branch table mode, open a spec file
                OpenFile(Properties.Resources.IDS_FILE_FILTER_SPECPRIORITY);
            }
            else
            {
                // catalog mode
                OpenFile(Properties.Resources.IDS_FILE_FILTER_CATALOGPRIORITY);
            }
        }
		
        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            HandlePrint();
        }
		
        private void ExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            if (m_ControlType == SnCTabType.eSpecEditor ||
                m_ControlType == SnCTabType.eBranchTableEditor)
            {
                HandleExportToExcel(false);
            }
            else
            {
                HandleExportToExcel(true);
            }
        }

        private void ImportFromExcel_Click(object sender, RoutedEventArgs e)
        {
            HandleImportFromExcel();
        }

        /// <summary>
        /// Handle the logic to invoke/prompt for options/export
        /// the selected sections to Excel.
        /// </summary>
        /// <param name="bFromCatalogEditor"></param>
        private void HandleExportToExcel(bool bFromCatalogEditor)
        {
            try
            {
                bool bDataExported = false;
                ExcelExportDlg prompt = new ExcelExportDlg(bFromCatalogEditor);
                prompt.Owner = this;
                if (prompt.ShowDialog() == true)
                {
                    // if OK is pressed, export the data
                    StringCollection scExportSheetNames = new StringCollection();
                    System.Collections.ArrayList dataSources = new System.Collections.ArrayList();
                    // Spec exports need an open spec file, catalog exports an open catalog file
                    if (prompt.exportType == ExportType.eFullSpec || prompt.exportType == 0)
                    {
                        // Check whether a spec file is open to export
                        // Else Exit and return to tree with a notification
                        if (string.IsNullOrEmpty(m_TabContainer.CurrentOpenSpec()))
                        {
                            MessageBox.Show(Properties.Resources.IDS_EXPORT_FILENOTOPEN,
                                Properties.Resources.IDS_EXPORT_FILENOTOPEN_TITLE,
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    else
                    {
                        // Check whether a catalog file is open to export
                        // Else Exit and return to tree with a notification
                        if (string.IsNullOrEmpty(m_TabContainer.CurrentOpenCatalog()))
                        {
                            MessageBox.Show(Properties.Resources.IDS_EXPORT_FILENOTOPEN,
                                Properties.Resources.IDS_EXPORT_FILENOTOPEN_TITLE,
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }

                    switch (prompt.exportType)
                    {
                        case ExportType.eSpecAndBranchTable:

                            // get the branch table, and attempt export that as well
                            PnP3dBrachTableExportSource btExportSource = m_TabContainer.GetBranchTableExportElement();
                            if (btExportSource.IsValidExportSource())
                            {
                                dataSources.Add(btExportSource);
                                scExportSheetNames.Add(btExportSource.SheetName);
                            }
                            // get the spec sheet, and attempt export that as well
                            PnP3dSpecSheetExportSource ssExportSource = m_TabContainer.GetSpecSheetExportElement();
                            if (ssExportSource.IsValidExportSource())
                            {
                                dataSources.Add(ssExportSource);
                                scExportSheetNames.Add(ssExportSource.SheetName);
                            }
                            // if there are 0 sheets to export, error out.
                            if (scExportSheetNames == null || scExportSheetNames.Count == 0)
                                return;

                            // We need to handle the multi-sheet support here for the different options
                            PnPExcelMultiSheetExportTarget target = new PnPExcelMultiSheetExportTarget(prompt.ExcelFileName, scExportSheetNames);
                            PnPExportManager PnPExportMgr = new PnPExportManager(null, target, dataSources);
                            try
                            {
                                // An exception shows its full text and returns, so the generic
                                // error message is not shown a second time.
                                PnPExportMgr.Export(true, null, true);
                                bDataExported = true;
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.ToString());
                                return;
                            }
                            // This check never fires, since reaching it means the export
                            // succeeded; the check after the switch covers the other cases.
                            if (bDataExported == false)
                            {
                                MessageBox.Show(Properties.Resources.IDS_EXPORT_ERRORTEXT, Properties.Resources.IDS_EXPORT_ERROR);
                            }
                            break;
                        case ExportType.eFullSpec:
                            PnP3dSpecDataExportSource ssdExportSource = m_TabContainer.GetSpecDataExportElement();
                            if (ssdExportSource.IsValidExportSource())
                            {
                                dataSources.Add(ssdExportSource);
                                scExportSheetNames.Add(ssdExportSource.SheetName);
                            }
                            PnP3dBrachTableExportSource btdExportSource = m_TabContainer.GetBranchTableExportElement();
                            if (btdExportSource.IsValidExportSource())
                            {
                                dataSources.Add(btdExportSource);
                                scExportSheetNames.Add(btdExportSource.SheetName);
                            }
                            PnP3dSpecSheetExportSource ssdExportsource = m_TabContainer.GetSpecSheetExportElement();
                            if (ssdExportsource.IsValidExportSource())
                            {
                                dataSources.Add(ssdExportsource);
                                scExportSheetNames.Add(ssdExportsource.SheetName);
                            }

                            // The spec and branch sources are gathered before the spec object is
                            // checked; without one, the export stops without a message.
                            SpecFileObject sfo = GetCurrentSpecFileObject();
                            if (sfo == null)
                                return;

                            try
                            {
                                // All gathered sheets are written in one call with the spec data,
                                // and any failure turns into the generic error message.
                                G2FormatExcelExporter.ExportToXlsFile(sfo.PipePartSpecification, prompt.ExcelFileName, true, false, null, null, scExportSheetNames, dataSources);
                                bDataExported = true;
                            }
                            catch (Exception)
                            {
                                bDataExported = false;
                            }
                            break;
                        case ExportType.eCurrentCatalogFilter:
                            // The flag selects whether only the current catalog filter is exported
                            // or the whole catalog.
                            bDataExported = m_TabContainer.GetCatalogDataExportElement(true, prompt.ExcelFileName);
                            break;
                        case ExportType.eFullCatalog:
                            bDataExported = m_TabContainer.GetCatalogDataExportElement(false, prompt.ExcelFileName);
                            break;
                    }
                    // An export type not handled in the switch also ends here and reports an
                    // error, since the flag stays false.
                    if (bDataExported == false)
                    {
                        MessageBox.Show(Properties.Resources.IDS_EXPORT_ERRORTEXT, Properties.Resources.IDS_EXPORT_ERROR);
                    }

                }
            }
            catch (Exception)
            { }
        }

        #endregion
    }
}
