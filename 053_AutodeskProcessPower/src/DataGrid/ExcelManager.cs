using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPProjectManager;
using Microsoft.Win32;
using System.Drawing;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.Windows;
using Autodesk.Internal.Windows;
using PnPDataGrid.Properties;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using TaskDialog = Autodesk.Windows.TaskDialog;

namespace Autodesk.ProcessPower.DataGrid
{
    /// <summary>
    /// Implements the Excel Import/Export processoess
    /// </summary>
    public class ExcelManager
    {
        private string          m_filePath;
        private string          m_sheetName;       
        public string           ImportSheetName;   //sheetname to Import will differ from m_sheetName(nodetag)
        private PnPMap          m_setting;
        private string          m_settingName;
        Hashtable                m_userHiddenColumns;
        DataGridPersistView     m_persistView;
        Project                 m_projectPart;
        private string          m_modeId;          //.ModeID {"ReportView" or DrawingView}      

        public static ExportType ExportControl;
        public static ImportType ImportControl;

        public string SettingName 
        { 
            get 
            { 
                  return m_settingName;  
            }
            set
            {
                // With no project or no maps the setting is left unchanged, so the previous
                // setting name and map remain in effect.
                if (m_projectPart != null)
                {
                    if (m_projectPart.ImportExportMaps != null)
                    {
                        try
                        {
                            // The displayed-data flag is cleared before the lookup so that a
                            // failed lookup can restore it in the catch block.
                            m_bIsDisplayedData = false;
                            m_settingName = value;
                            m_setting = m_projectPart.ImportExportMaps[value];
                        }
                        catch
                        {
                            // An unknown map name falls back to exporting the displayed data and
                            // clears the name, but the earlier m_setting stays assigned.
                            m_bIsDisplayedData = true;
                            m_settingName = string.Empty;
                        }
                    }
                }
            }
        }

        public Hashtable UserHiddenColumns
        {
            get { return m_userHiddenColumns; }
            set { m_userHiddenColumns = value; }
        }

        public DataGridPersistView PersistView
        {
            get { return m_persistView; }
            set { m_persistView = value;}
        }

        public PnPMap Setting
        {
            get { return m_setting; }
        }

        private bool m_bIsDisplayedData = true;
        /// <summary>
        /// Creates an excel manager including one otherwise given dataview and sheetname
        /// </summary>
        /// <param name="filePath">path of the excel file</param>
        /// <param name="objName">exposes the sheet name in the excel file</param>
        /// <param name="dataView">The dataview </param>
        /// <param name="sheetName">The row seleckted node name</param>
        public ExcelManager(Project projectPart, string modeid , string filePath, PnPDataView dataView, string sheetName)
        {
            m_filePath = filePath;
            m_sheetName = sheetName;
            // Only this constructor sets ImportSheetName; the other constructors leave it null
            // until the import code assigns it.
            ImportSheetName = sheetName;
            m_projectPart = projectPart;
            m_modeId = modeid;
        }

        /// <summary>
        /// Creates an excel manager including one otherwise given dataview and sheetname
        /// </summary>
        /// <param name="filePath">path of the excel file</param>
        /// <param name="objName">exposes the sheet name in the excel file</param>
        /// <param name="dataView">The dataview </param>
        /// <param name="sheetName">The row seleckted node name</param>
        public ExcelManager(Project projectPart, string modeid ,string filePath, PnPTable table, string sheetName)
        {
            m_filePath = filePath;
            m_sheetName = sheetName;
            m_projectPart = projectPart;
            m_modeId = modeid;
        }

        /// <summary>
        /// Creates an excel manager for import
        /// </summary>
        /// <param name="filePath">path of the excel file</param>
        /// <param name="objName">exposes the sheet name in the excel file</param>
        /// <param name="dataView">the data view</param>
        public ExcelManager(Project projectPart, string modeid, string filePath) // for Import
        {
            m_filePath = filePath;
            m_projectPart = projectPart;
            m_modeId = modeid;
        }

        /// <summary>
        /// Creates an excel manager for import with a filepath and the selected node name.
        /// </summary>
        /// <param name="filePath">path of the excel file</param>
        /// <param name="bObjName">exposes the sheet name in the excel file</param>
        /// <param name="dataView">the data view.(Used SheetName For Import)</param>
        public ExcelManager(Project projectPart, string modeid, string filePath, string sheetName) // for Import
        {
            m_filePath = filePath;
            m_sheetName = sheetName;
            m_projectPart = projectPart;
            m_modeId = modeid;
        }

        //The selected row node name.
        public string SheetName
        {
            get { return m_sheetName; }
        }

        //The Active Project
        public Project ProjectPart
        {
            get { return m_projectPart; }
        }
        /// <summary>
        /// Checks if the file extension is ".csv" or not.
        /// <remarks>
        /// if "true" -> pure text file is selected else the file seleceted is Excelsheet
        /// </remarks>
        /// </summary>
        /// <param name="filepath">Path of the file to be checked</param>
        /// <returns>true/false</returns>
        private static bool IsCsvFile(string filepath)
        {
            // The extension test ignores case, so ".CSV" also counts as a CSV file; every other
            // extension is handled as an Excel workbook.
            return (string.Compare(Path.GetExtension(filepath), ".csv", StringComparison.OrdinalIgnoreCase) == 0);

        }

        /// <summary>
        /// Creates the an instance of an appropriate PnPExportSource derivative, depending on the file extension
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="sheet"></param>
        /// <returns></returns>
        /// <remarks>
        /// if file name ends with ".csv", creates an object of type PnPCsvImportSource. Else returns 
        /// </remarks>
        public static PnPImportSource CreateImportSource(string filename, string sheet)
        {
            // The choice rests only on the file extension, so a CSV file is read as text whatever
            // its content.
            if (IsCsvFile(filename))
            {
                return new PnPCsvImportSource(filename, sheet);
            }
            else
            {
                return new PnPExcelSheetImportSource(filename, sheet);
            }
                     
        }
        /// <summary>
        /// Creates an object of an appropriate PnPExportTarget derivative.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="sheet"></param>
        /// <returns></returns>
        /// <remarks>
        /// If the filename ends at ".csv" we create a CSV export target (which in this case can only handle a single sheet!).
        /// Otherwise create a multisheet export target that can export multiple sheets to an Excel file.
        /// </remarks>
        public static PnPExportTarget CreateExportTarget(string filename, string sheet)
        {
            if (IsCsvFile(filename))
            {
                // NOTE: The CSV version only supports a single sheet so we ignore the sheet name here.
                return new PnPCsvExportTarget(filename);
            }
            else
            {
                return new PnPExcelMultiSheetExportTarget(filename, sheet);
            }
        }
        /// <summary>
        /// Creates an object of an appropriate PnPExportTarget derivative.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="sheet"></param>
        /// <returns></returns>
        /// <remarks>
        /// If the filename ends at ".csv" we create a CSV export target filename+sheet.csv.
        /// Otherwise create a multisheet export target that can export multiple sheets to an Excel file.
        /// </remarks>
        public static PnPExportTarget CreateExportTargets(string filename,StringCollection sheets)
        {
            if (IsCsvFile(filename))
            {
                // For CSV the multi-sheet target receives every sheet name, because a single CSV
                // file holds only one sheet.
                return new PnPCsvMultiSheetExportTarget(filename, sheets);
            }
            else
            {
                return new PnPExcelMultiSheetExportTarget(filename, sheets);
            }
        }
        
        /// <summary>
        /// The ImportOperation of the Excel file to Report dataview
        /// </summary>
        /// <param name="gridView"></param>
        /// <returns></returns>
        public Hashtable ImportExcelToReport(IPnPDataGridControlsHost parentControl)
        {
            {
                PnPDifferances change = null;
                PnPDataGridMainFrame gridbase = parentControl as PnPDataGridMainFrame;
                if (gridbase == null)
                {
                    return null;
                }
                var dataGrid = gridbase.gridView;

            {    
           
                    string strSheetName = string.Empty;
                    
                    // Mapping Setting
                    Hashtable sheetsHashMap = null;

                    StringCollection selectedsheetList = null;


                    //Filters thenodeNames, gets the names of the Report nodes, and mappings.
                    StringCollection componentsList = AcPpDataGrid.ReportNodeNames(m_projectPart, ref sheetsHashMap);

                    // Getting the localized name for each report name
                    if(m_projectPart!=null)
                    {
                      // Report names are replaced in place with their localized display names so
                      // they can be compared with the worksheet names.
                      for(int i=0; i<componentsList.Count; i++)
                      {
                          string locName = string.Empty;
                          if(m_projectPart.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.DISPLAY, componentsList[i], ref locName))
                              componentsList[i] = locName;

                      }
                    }

                    if (!IsCsvFile(m_filePath))
                    {                   
                        List<string> sheetNames = null;

                        // Cheking if the file already opened or not
                        FileStream stream = null;
                        try
                        {
                            // The file is opened for read and write only to test whether another
                            // process holds it, and it is closed again at once.
                            stream = System.IO.File.Open(m_filePath, FileMode.Open, FileAccess.ReadWrite);
                        }
                        catch (IOException) // if the file is already opened then the control comes here
                        {
                            MessageBox.Show(Resources.IDS_EXCEL_AlreadyOpenError,
                                 Resources.IDS_EXCEL_AlreadyOpen_ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return null;
                        }
                        finally
                        {
                            if (stream != null)
                                stream.Close();
                        }
                        // getting the worksheets names
                        try
                        {
                            // A failure while reading sheet names is ignored, which leaves
                            // sheetNames null and later gives an empty selection.
                            sheetNames = ExcelUtils.GetSheets(m_filePath);
                        }
                        catch
                        {

                        }
                        selectedsheetList = new StringCollection();

                        //Clearses the incorrect worksheet names
                        if ((sheetNames != null) && (sheetNames.Count > 0))
                        {
                            // Only reports that match a worksheet name, ignoring case, are kept,
                            // and each report is added at most once.
                            foreach (string componentName in componentsList)
                            {                           
                                foreach (string sheetName in sheetNames)
                                {                                  
                                    if (string.Compare(componentName, sheetName, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        selectedsheetList.Add(componentName);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A CSV file has no worksheets, so every report name is offered.
                        selectedsheetList = componentsList;
                    }

                    //Report the user that the report names does not match with sheet names
                    if (selectedsheetList.Count == 0 )
                    {
                            MessageBox.Show(
                                           Resources.IDS_EXCEL_InvalidReportError,
                                           Resources.IDS_EXCEL_ImportErrorTitle,
                                           MessageBoxButtons.OK,
                                           MessageBoxIcon.Error);
                        return null;
                    }


                    PnPImportSource source = null;

                    //if the file import is "Excel to Report",
                    //Import operation will ask the user to select 
                    //from the Abailable worksheet
                    if (ImportControl == ImportType.AllReport)
                    {
                        //Sheet selection dialog.
                        SheetSelectionDlg sheetSelectionDlg = new SheetSelectionDlg(selectedsheetList);
                        // The dialog labels are changed for CSV import even when the file is an
                        // Excel workbook.
                        sheetSelectionDlg.ChangeLabelsForCsvFileImport();

                        DialogResult result = AcAp.ShowModalDialog(sheetSelectionDlg);
                        if (result == DialogResult.OK)
                        {
                            strSheetName = sheetSelectionDlg.SheetName;
                            ImportSheetName = strSheetName;
                        }
                    }
                    //If the file import is "Excel to List Report",
                    // Excel sheet name will match the active node name
                    else if (ImportControl == ImportType.ListReport)
                    {
                        if (m_projectPart != null)
                        {
                            string strShName = string.Empty;
                            // The localized name of the active node is looked up; if none is found
                            // the raw node name is used.
                            m_projectPart.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.DISPLAY, ImportSheetName, ref strShName);
                            strSheetName = strShName;
                            if (string.IsNullOrEmpty(strSheetName))
                                strSheetName = ImportSheetName;
                        }
                    }
                    
                    //if the user Cancel the Excel sheet selection.
                    if (string.IsNullOrEmpty(strSheetName))
                    {
                        return null;
                    }

                    //Creating the import source.
                    source = CreateImportSource(m_filePath, strSheetName);
                    if (source != null)
                    {
                        // This maps the localized sheet name back to the internal report name,
                        // because the import target needs the internal name.
                        foreach (string componentName in m_projectPart != null ? m_projectPart.GetReportNames() : new StringCollection())
                        {
                            string strCompName = string.Empty;
                            m_projectPart.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.DISPLAY, componentName, ref strCompName);
                            // The comparison is case-sensitive here, unlike the case-insensitive
                            // matching of worksheet names above.
                            if (string.Compare((string.IsNullOrEmpty(strCompName) ? componentName : strCompName), ImportSheetName, StringComparison.Ordinal) == 0)
                            {
                                ImportSheetName = componentName;
                                break;
                            }
                        }
                        // Select and Show the Sheetname
                        DataGridView gridView = dataGrid.GridView;
                        
                        gridbase.Visible = true;
                        // The grid is shown and scrolled to the report before the differences are
                        // computed against it.
                        gridbase.ScrollToReportNode(strSheetName);

                        PnPImportTarget target = new PnPDataGridViewImportTarget(gridView, ImportSheetName);
                        // Rows are matched by PnPID and the GUID column, and the current setting
                        // map is used.
                        change = new PnPImportManager(PnPDatabase.PnPID, PnPInformationSchema.PNPBASE_TABLE.PNPGUID,
                                target, source, m_setting).FindDifferances();
                    }
                }
            // If no source was created, change is still null at this point.
            return change.HashTable; //may be null
            }
        }

        /// <summary>
        /// 'Impoort operation from a .csv or .xvls file
        ///  to GridView.
        /// </summary>
        /// <param name="gridView">the GridView</param>
        /// <returns>the number of rows .</returns>       
        public Hashtable ImportExcelToDataGrid(DataGridView gridView)
        {
            PnPDifferances change = null;
            PnPClassMap pMap = null;
            // When a named setting is active, the node must have a class map in it, or a warning
            // is shown and nothing is imported.
            if (!m_bIsDisplayedData)
            {
                
                if ((pMap = m_setting.FindClassPropertyMapByClassName(m_sheetName)) == null)
                {
                    Uri uri = new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resources/PnPTaskDialogs.xaml", UriKind.Relative);
                    Dictionary<string, string> substitutions = new Dictionary<string, string>();
                    substitutions.Add("Active_Node", m_sheetName);
                    substitutions.Add("Setting_Name", SettingName);
                    TaskDialog taskDialog = TaskDialog.CreateFromFile(uri, "PnPDataGrid.ActiveNodeNotInSetting", substitutions);
                    taskDialog.WindowIcon = AcAp.MainWindow.GetIcon();
                    taskDialog.Show(AcAp.MainWindow.Handle);
                    return null;
                }
            }
            try
            {

                DataLinksManager dlm = m_projectPart.DataLinksManager;               
                var db = dlm.GetPnPDatabase();  
                // With no class map and an internal table name, the sheet name is switched to its
                // unique display name, because the sheet was exported under that name.
                if (pMap == null && db.Tables.Contains(m_sheetName))   //Mapping the display name of the datasource with the internal name because the mapping finctionality works with internal classname only                 
                    m_sheetName = m_projectPart.GetUniqueClassDisplayName(m_sheetName);
             
                 //Creating the import source.
                PnPImportSource source = CreateImportSource(m_filePath, m_sheetName);
             
                //Creating the target.
                PnPImportTarget target = new PnPDataGridViewImportTarget(gridView, m_sheetName);
                if (source != null)
                {
                    var import = new PnPImportManager(PnPDatabase.PnPID, PnPInformationSchema.PNPBASE_TABLE.PNPGUID,
                                                              target, source, m_setting);

                    //Need to exclude because grid will populate new GUID, and Excel having old GUID
                    if (string.Compare(m_projectPart.PartName, "Piping", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        import.IgnoringColumns = new List<string>() { "Spec", "Size", "NominalDiameter", "NominalUnit" };
                    }

                    change = import.FindDifferances();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.IDS_EXCEL_ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            return change != null ? change.HashTable : null;
        }

        public void ExportDataSets(List<ExportDataSet> viewList, bool bFilter, PnPDataManager.PnPDataManager dm)
        {
            try
            {
                // An empty list only warns when filtering is on; otherwise an empty export still
                // runs.
                if (viewList == null || viewList.Count == 0)
                {
                    if (bFilter)
                    {
                        ShowActiveNodeIsNotPartOfSettingWarning();
                        return;
                    }
                }
                StringCollection sheets = new StringCollection();
                PnPDatabase pnpDatabase = m_projectPart.DataLinksManager != null ? m_projectPart.DataLinksManager.GetPnPDatabase() : null;

                ArrayList exportSourceCollection = new ArrayList();
                PnPExportSource exportSource = null;

                foreach (ExportDataSet t in viewList)
                {
                    string uniqueDisplayName = t.SheetName;
                    // Sheets already covered by the setting keep their name, and all other sheets
                    // get a display name.
                    if (m_setting == null || !m_setting.ClassPropertyMaps.Contains(t.SheetName))
                    {
                        // Outside report view the internal table name becomes its unique display
                        // name, and in report view the localized report name is used.
                        if (string.Compare(m_modeId, "ReportView",StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            if (pnpDatabase.Tables.Contains(t.SheetName))
                                uniqueDisplayName = m_projectPart.GetUniqueClassDisplayName(t.SheetName);
                        }
                        else
                        {
                            string locRep = string.Empty; ;
                            m_projectPart.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.DISPLAY, t.SheetName, ref locRep);
                            if (!string.IsNullOrEmpty(locRep))
                            {
                                uniqueDisplayName = locRep;
                            }
                        }
                    }

                    // The original name is kept for the hidden-column lookup and the export
                    // source, while the set is renamed for the sheet.
                    string DisplayName = t.SheetName;
                    // This changes the caller's data set, so a repeated export starts from the
                    // display name instead of the internal name.
                    t.SheetName = uniqueDisplayName;

                    PnPDataViewExportSource source = new PnPDataViewExportSource(t, m_modeId, ProjectPart, dm, PnPDatabase.PnPID, DisplayName);
                    source.PersistView = PersistView;
                    if (UserHiddenColumns != null && UserHiddenColumns.Contains(DisplayName))
                        source.UserHiddenColumns = UserHiddenColumns[DisplayName] as List<int>;
                    exportSource = source;

                    if (exportSource != null)
                    {
                        exportSourceCollection.Add(exportSource);
                        exportSource = null;
                        sheets.Add(t.SheetName);
                    }
                }

                PnPExportTarget exportTarget = CreateExportTargets(m_filePath, sheets);
                PnPExportManager exportManager = new PnPExportManager(m_setting, exportTarget, exportSourceCollection);
                exportManager.Export(false, null, true);
                // Despite its name, this flag becomes true when any source had valid data; the
                // error appears only if none did.
                bool isNullDataView = false;
                foreach (var exportSourceItem in exportSourceCollection)
                {
                    if (((PnPDataViewExportSource)exportSourceItem).HadValidData)
                    {
                        isNullDataView = true;
                        break;
                    }
                }
                if (!isNullDataView)
                {
                    MessageBox.Show(Resources.IDS_EXPORT_NULLDATAVIEW, Resources.IDS_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception)
            {
                // The exception is rethrown without any handling.
                throw;
            }
        }

        /// <summary>
        /// Shows warning when the tag selected in the datamanager tree does not exist in the setting
        /// </summary>
        public void ShowActiveNodeIsNotPartOfSettingWarning()
        {
            Uri uri = new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resources/PnPTaskDialogs.xaml", UriKind.Relative);
            // This dialog and the verification handler are created but never shown; only the
            // second dialog is displayed.
            TaskDialog replaceDialog = TaskDialog.CreateFromFile(uri, "PnPDataGrid.ReplaceExistingFiles", null);
            TaskDialog.VerificationHandler = new TaskDialogVerificationHandler();
            

            Dictionary<string, string> substitutions = new Dictionary<string, string>();
            substitutions.Add("Active_Node", m_sheetName);
            substitutions.Add("Setting_Name", SettingName);
            TaskDialog taskDialog = TaskDialog.CreateFromFile(uri, "PnPDataGrid.ActiveNodeNotInSetting", substitutions);
            taskDialog.WindowIcon = AcAp.MainWindow.GetIcon();
            taskDialog.Show(AcAp.MainWindow.Handle);
            return;
        }

        
        /// <summary>
        /// The numeric values are explicit, so existing code keeps working if the member order
        /// changes.
        /// </summary>
        public enum ExportType : int
        {
            AllReport = 0,
            ListReport = 1,
            TableDrawing = 2,
            TableProject = 3,
            // the name the project manager's "export data to Excel" (015) sets: all reports of the part
            SpreadSheet = AllReport
        }

        public enum ImportType : int
        {
            AllReport = 0,
            ListReport = 1,
            TableDrawing = 2,
            TableProject = 3
        }
    }
}
