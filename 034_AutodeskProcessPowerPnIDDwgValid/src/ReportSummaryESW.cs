/*
 * Shows validation results for project drawings in a palette: a multi-select tree of root,
 * drawing, rule, Ignored and error nodes sits above a collapsible details grid. ReportSummaryESW
 * owns the controls and handles AutoCAD document, command and system-variable events. Its nested
 * RSNodeManager builds the tree from RSNodeTag objects kept in each TreeNode.Tag, and those tags
 * look errors up by guid in the shared AcPpValidationManager.Errors. Selecting a node runs
 * RefreshDetails, which zooms to and highlights the entity and fills the grid; the grid's removed,
 * ignored and refresh-ignored events then update the tree. Some highlights wait for the next ZOOM
 * command, and exports write error nodes to CSV or .xlsx.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Validation;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataGrid;
using CsvHelper;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AcWindows = Autodesk.AutoCAD.Windows;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    /// <summary>
    /// Palette control that ties the validation tree, the details grid and the header buttons
    /// together. The constructor subscribes to application-wide document, command and
    /// system-variable events, so these handlers run for every open drawing even while the palette
    /// is hidden. Most tree work goes through the lazily created NodeManager property.
    /// </summary>
    internal class ReportSummaryESW : UserControl
    {
        /// <summary>
        /// Created on first read of NodeManager, which needs the tree view built by
        /// InitializeComponent; it stays null until then.
        /// </summary>
        private RSNodeManager m_nodeMgr;
        /// <summary>
        /// Shared source of errors and settings. The node manager reads the same instance, so
        /// removing a guid here detaches the matching tree node from its error.
        /// </summary>
        private AcPpValidationManager m_validationMgr;
        /// <summary>
        /// Entities to highlight once the ZOOM started by zoomAndHighlightObject has ended.
        /// Document_CommandInputEnd highlights them in one transaction and then empties the list.
        /// The default highlight branch of each zoom clears the list before adding its own ids.
        /// </summary>
        private List<ObjectId> m_deferHighlightIds = new List<ObjectId>();
        /// <summary>
        /// Palette set that hosts this control. DocumentCreated may make it visible again, and the
        /// BEDIT handler disables the control only while this set is visible.
        /// </summary>
        private AcWindows.PaletteSet m_ps;
        /// <summary>
        /// Last project name passed to RefreshProjectName.
        /// </summary>
        private string m_projectName = string.Empty;
        /// <summary>
        /// When true and the palette is hidden, opening a drawing of the current project whose
        /// error history matches makes the palette visible again; the flag is then reset to false.
        /// </summary>
        private bool m_hideOnZeroDoc;
        /// <summary>
        /// Extra pixels kept below the details grid when the splitter is moved after rows are
        /// added.
        /// </summary>
        private const int PANEL2MARGIN = 5;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="validationMgr"></param>
        public ReportSummaryESW(AcPpValidationManager validationMgr, AcWindows.PaletteSet ps)
        {
            // Must be set before NodeManager is first read, since the node manager is built with
            // this instance.
            this.m_validationMgr = validationMgr;
            // Creates every child control. The lines below all touch those controls and would hit
            // null references if moved above this call.
            this.InitializeComponent();
            this.m_chkHideIgnored.Text = LocalResources.IDS_CHECKHIDDEN;
            this.m_errorDetailsGrid.ParentControl = this;
            this.m_ps = ps;
            // These handlers are global to the application. DocumentCreated wires command handlers
            // for new drawings and DocumentToBeDestroyed removes them.
            Application.DocumentManager.DocumentDestroyed += new DocumentDestroyedEventHandler(this.DocumentManager_DocumentDestroyed);
            Application.DocumentManager.DocumentCreated += new DocumentCollectionEventHandler(this.DocumentManager_DocumentCreated);
            Application.DocumentManager.DocumentToBeDestroyed += new DocumentCollectionEventHandler(this.DocumentManager_DocumentToBeDestroyed);
            // Drawings that are already open when the palette is built never raise
            // DocumentCreated, so their command handlers are wired here.
            foreach (Document doc in Application.DocumentManager)
            {
                // add handler for command ended
                doc.CommandWillStart += new CommandEventHandler(this.Document_CommandWillStart);
                doc.CommandEnded += new CommandEventHandler(this.Document_CommandInputEnd);
                doc.CommandCancelled += new CommandEventHandler(this.Document_CommandCancelled);
            }

            this.m_detailsCollapsibleButton.Title = LocalResources.IDS_COLLAPSIBLE_BUTTON_TEXT;
            // Each batch of added rows moves the splitter so the grid panel keeps its height plus
            // PANEL2MARGIN at the bottom.
            m_errorDetailsGrid.ErrorDetailsGridView.RowsAdded += ErrorDetailsGridView_RowsAdded;
            m_errorValidationLabel.MouseHover += new EventHandler(this.m_errorValidationLabel_MouseHover);
            // Only a change of the ColorTheme variable is acted on; see
            // acadApp_SystemVariableChanged.
            Application.SystemVariableChanged += new SystemVariableChangedEventHandler(this.acadApp_SystemVariableChanged);
            // Replaces the designer's button images with the theme-specific ones. The tree images
            // follow later, in the Load handler.
            this.loadButtonImage();
        }


        /// <summary>
        /// Copies palette theme colors, converted from media colors, onto the control, the tree and
        /// the flat borders of the three header buttons. The button borders get the tab background
        /// color, the same color used for the control's own background.
        /// </summary>
        public void updateColorTheme()
        {
            PaletteTheme theme = ThemeManager.PaletteSettings.CurrentTheme;
            this.BackColor = PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor);
            this.ForeColor = PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor);
            this.m_errorValidationTree.BackColor = PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor);
            this.m_errorValidationTree.ForeColor = PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor);
            this.m_valSettingButton.FlatAppearance.BorderColor = PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor);
            this.m_refreshButton.FlatAppearance.BorderColor = PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor);
            this.m_exportButton.FlatAppearance.BorderColor = PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor);
        }

        /// <summary>
        /// Called for every system-variable change; names other than ColorTheme, compared
        /// case-insensitively, are ignored. On a theme switch the colors, button images and tree
        /// ImageList are reloaded. The tree is then rebuilt from the error collection, which also
        /// resets the selection to the root node.
        /// </summary>
        private void acadApp_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            //If the variable that changing isn't ColorTheme return
            if (String.Compare(e.Name, "ColorTheme", StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }

            updateColorTheme();
            this.loadButtonImage();
            this.loadTreeViewImage();
            this.RefreshTreeView();
        }

        //load dpi aware HiPPI image for buttons
        public void loadButtonImage()
        {
            // Picks the dark or light resource set from the current palette theme. Both branches
            // load the same three buttons, so they must stay in step whenever a button is added.
            if (ThemeManager.PaletteSettings.CurrentTheme.IsDark)
            {
                this.m_valSettingButton.Image = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAL_SETTING");
                this.m_refreshButton.Image = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_REFRESHBTN_16");
                this.m_exportButton.Image = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_EXPORT_16");
            }
            else
            {
                this.m_valSettingButton.Image = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_VAL_SETTING");
                this.m_refreshButton.Image = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_REFRESHBTN_16");
                this.m_exportButton.Image = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_EXPORT_16");
            }

        }
        //load dpi aware HiPPI image for TreeView
        public void loadTreeViewImage()
        {
            // Builds a fresh 32-bit ImageList on each call and hands it to the tree. The keys are
            // the ImageKey strings the tag classes assign: Root, Error, IgnoredError, Dwg,
            // DwgReadonly and Type, plus Folder. Root and Error share one bitmap, and so do Type
            // and Folder.
            var theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
            var iList = new ImageList();
            iList.ColorDepth = ColorDepth.Depth32Bit;
            if (theme.IsDark)
            {
                iList.Images.Add("Root", Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ERRORLOGO"));
                iList.Images.Add("Error", Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ERRORLOGO"));
                iList.Images.Add("IgnoredError", Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_IGNOREDERROR"));
                iList.Images.Add("Dwg", Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_DWG_FILE16"));
                iList.Images.Add("DwgReadonly", Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_DWG_LOCKED_16"));
                iList.Images.Add("Type", Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ERRORTYPE"));
                iList.Images.Add("Folder", Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ERRORTYPE"));
            }
            else
            {
                iList.Images.Add("Root", Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ERRORLOGO"));
                iList.Images.Add("Error", Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ERRORLOGO"));
                iList.Images.Add("IgnoredError", Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_IGNOREDERROR"));
                iList.Images.Add("Dwg", Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DWG_FILE16"));
                iList.Images.Add("DwgReadonly", Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DWG_LOCKED_16"));
                iList.Images.Add("Type", Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ERRORTYPE"));
                iList.Images.Add("Folder", Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ERRORTYPE"));
            }
            // The list's ImageSize is scaled by the monitor DPI factors. With the default 16 by 16
            // size and a scale of 1.5 it becomes 24 by 24; at 1.25 it becomes 20 by 20.
            double xScale = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            double yScale = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);
            iList.ImageSize = new Size(Convert.ToInt32(iList.ImageSize.Width * xScale), Convert.ToInt32(iList.ImageSize.Height * yScale));
            this.m_errorValidationTree.ImageList = iList;
        }

        private void ErrorDetailsGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Example: with a container 600 pixels high and a grid 200 pixels high, the splitter
            // goes to 600 - (200 + 5) = 395.
            m_splitContainer.SplitterDistance = m_splitContainer.Height - (m_errorDetailsGrid.Height + PANEL2MARGIN);
        }

        // Refreshes the project name
        public void RefreshProjectName(string projNameStr)
        {
            // The label shows a resource prefix followed directly by the project name; no
            // separator is added here.
            m_projectName = projNameStr;
            m_errorValidationLabel.Text = LocalResources.IDS_LABLE_ERRORVALIDATION_ESW + projNameStr;
        }

        /// <summary>
        /// To display or hide ignore errors
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // The check box means hide ignored, so ShowIgnored is its negation. Showing walks the
            // whole error collection and re-adds each ignored BaseValidationError through
            // RootAddError, which files it under the drawing's Ignored node and creates the
            // drawing node if needed. Hiding removes the Ignored nodes with plain TreeNode.Remove
            // instead of the tree view's DeleteNodes.
            RSNodeManager nmgr = this.NodeManager;

            // Collected before either branch runs, although only the hide branch uses it.
            ICollection<TreeNode> ignoredNodes = nmgr.RootGetIgnoredNodes();

            bool displayIgnored = this.ShowIgnored;
            if (displayIgnored)
            {
                // add them all back in 
                AcPpValidationErrorCollection errors = nmgr.ValidationManager.Errors;
                foreach (IAcPpValidationError error in errors)
                {
                    BaseValidationError baseError = error as BaseValidationError;
                    if (baseError != null && baseError.IsIgnored)
                    {
                        nmgr.RootAddError(baseError, displayIgnored);
                    }
                }
            }
            else
            {
                // delete the ignored subtrees
                nmgr.DeleteNodesNoPruning(ignoredNodes);
            }
            // Makes the tree repaint now instead of waiting for the next idle paint.
            nmgr.TreeViewUpdate();
        }

        /// <summary>
        /// PictureBox onclick event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Stretches the title label up to the settings button, minus the label's right margin, and
        /// clamps the width at zero. Example: a button Left of 300, a label Left of 10 and a margin
        /// of 3 give a width of 287. If the button sits left of the label, the width becomes 0.
        /// </summary>
        private void ReportSummaryESW_Resize(object sender, EventArgs e)
        {
            m_errorValidationLabel.Width = m_valSettingButton.Left - m_errorValidationLabel.Left - m_errorValidationLabel.Margin.Right > 0 ? m_valSettingButton.Left - m_errorValidationLabel.Left - m_errorValidationLabel.Margin.Right : 0;
        }

        /// <summary>
        /// response to expand state change;
        ///   collapse the details panel when collapsed
        /// </summary>
        private void m_detailsCollapsibleButton_ExpandStateChanged(object sender, EventArgs args)
        {
            // The SplitContainer doesn't expand the non-fill panel when the
            // splitter is moved down. This is essentially what we want when
            // the button is collapsed (move the splitter down) so we can get
            // this remarkable behavior by simply collapsing (empty) panel 2 in 
            // the case that the button gets collapsed.
            if (m_detailsCollapsibleButton.Expanded)
                m_splitContainer.Panel2Collapsed = false;
            else
                m_splitContainer.Panel2Collapsed = true;
        }

        /// <summary>
        /// Tree images are loaded here, while button images are loaded in the constructor.
        /// </summary>
        private void ReportSummaryESW_Load(object sender, EventArgs e)
        {
            this.loadTreeViewImage();
        }

        /// <summary>
        /// Rebuilds the whole tree from the error collection and honors the hide-ignored box. Any
        /// exception is discarded, which leaves whatever nodes were added before it was thrown.
        /// </summary>
        public void RefreshTreeView()
        {
            try
            {
                this.NodeManager.RebuildRoot(ShowIgnored);
            }
            catch (System.Exception)
            {
            }
        }

        // Returns the number of error nodes in the tree
        private int GetErrorCount()
        {
            // Counts the error nodes currently in the tree, including those under Ignored nodes.
            // Errors hidden by the check box or dropped by the enabled-rule filter are therefore
            // not counted. Requires a tree built by RebuildRoot, because GetAllErrorNodes reads
            // the root tag.
            int errorCount = 0;

            RSNodeManager nmgr = this.NodeManager;
            List<TreeNode> nodes = nmgr.GetAllErrorNodes();

            if (nodes != null)
            {
                nodes.ForEach(node =>
                {
                    if (nmgr.IsErrorNode(node))
                        errorCount++;
                });
            }
            return errorCount;
        }

        /// <summary>
        /// Builds the Details table from the error nodes and wraps it as a sheet source of the same
        /// name. It then creates a workbook target with that one sheet name and runs the export
        /// manager. Every exception is swallowed, so a failed export shows no message.
        /// </summary>
        private void ExportToExcel(string fileName)
        {
            try
            {
                PnPExportSource oExportSource = null;
                System.Collections.Specialized.StringCollection oExportTargetNames = new System.Collections.Specialized.StringCollection();

                // Add a data table source
                List<string> colNames = new List<string> { "Files", "Objects", "Error Type", "Error Action", "Error Description" };
                string tableName = "Details";
                // The column names double as the row keys FillData writes. Renaming one in the
                // list makes the row indexer there throw, and the catch below hides that.
                System.Data.DataTable dt = this.FillData(tableName, colNames);


                oExportSource = new PnPExcelSheetExportSource(tableName, colNames, dt);
                oExportSource.DataTable = dt;
                oExportTargetNames.Add(tableName);
                PnPExportTarget oExportTarget = ExcelManager.CreateExportTargets(fileName, oExportTargetNames);

                //export result
                PnPExportManager oExportManager = new PnPExportManager(null, oExportTarget, oExportSource);
                oExportManager.Export(false, null, false);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Returns null when the table name is empty or there are no columns. One row is added per
        /// error node, in tree order: the drawing name, the node text, the Error Type detail's
        /// value, the action display name and the detail's helper string. A missing drawing or
        /// detail gives empty strings. cols must contain the five names used as row keys below.
        /// </summary>
        private System.Data.DataTable FillData(string name, List<string> cols)
        {
            if (string.IsNullOrEmpty(name) || cols == null || cols.Count == 0)
                return null;

            System.Data.DataTable dt = new System.Data.DataTable(name);
            cols.ForEach(c =>
                {
                    dt.Columns.Add(c);
                }
                );

            RSNodeManager nmgr = this.NodeManager;
            List<TreeNode> nodes = nmgr.GetAllErrorNodes();

            if (nodes != null)
            {
                nodes.ForEach(node =>
                {
                    if (nmgr.IsErrorNode(node))
                    {
                        DataRow dr = dt.NewRow();
                        PnPProjectDrawing ppdwg = nmgr.NodeGetProjectDrawing(node);
                        dr["Files"] = ppdwg != null ? ppdwg.Name : "";
                        dr["Objects"] = node.Text;
                        ValidationDetail desp = nmgr.GetErrorNodeDetails(node);
                        dr["Error Type"] = desp != null ? desp.Value : "";
                        dr["Error Action"] = nmgr.GetErrorActionDisplayName(node);
                        dr["Error Description"] = desp != null ? desp.HelperString : "";
                        dt.Rows.Add(dr);
                    }
                }
                );
            }
            return dt;
        }

        /// <summary>
        /// Returns without writing when the name is empty. The StreamWriter creates or overwrites
        /// the file, and the CsvWriter closes it because it is built with leaveOpen false. The
        /// writer uses invariant culture, and the CSVItemMap class map decides how CSVItem
        /// properties become columns. Exceptions are swallowed, as in ExportToExcel.
        /// </summary>
        private void ExportToCSV(string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                    return;
                var csvItems = this.FillCSVData();
                using (var writer = new StreamWriter(fileName))
                {
                    using (var csv = new CsvWriter(writer, System.Globalization.CultureInfo.InvariantCulture, false))
                    {
                        csv.Context.RegisterClassMap<CSVItemMap>();
                        csv.WriteRecords(csvItems);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Uses the same selection and fallbacks as FillData but fills CSVItem objects. An empty
        /// list comes back when the tree has no drawing nodes.
        /// </summary>
        private List<CSVItem> FillCSVData()
        {
            RSNodeManager nmgr = this.NodeManager;
            List<TreeNode> nodes = nmgr.GetAllErrorNodes();
            List<CSVItem> rows = new List<CSVItem>();
            if (nodes == null)
                return rows;
            
            nodes.ForEach(node =>
            {
                if (nmgr.IsErrorNode(node))
                {
                    PnPProjectDrawing ppdwg = nmgr.NodeGetProjectDrawing(node);
                    ValidationDetail desp = nmgr.GetErrorNodeDetails(node);
                    var row = new CSVItem
                    {
                        FilesName = ppdwg != null ? ppdwg.Name : "",
                        ObjectsName = node.Text,
                        ErrType = desp != null ? desp.Value : "",
                        ErrAction = nmgr.GetErrorActionDisplayName(node),
                        ErrDespName = desp != null ? desp.HelperString : ""
                    }; 
                    rows.Add(row);
                }

            });
            return rows;
        }

        /// <summary>
        /// With nothing selected, or with the root selected, the whole project is validated through
        /// ValidateCommand. Otherwise only nodes whose tag allows refresh are revalidated: drawing
        /// nodes, and rule nodes outside an Ignored node. Error and Ignored nodes do nothing here.
        /// </summary>
        private void m_refreshButton_Click(object sender, EventArgs e)
        {

            if (!CanExecuteCommand())
            {
                return;
            }

            RSNodeManager nmgr = this.NodeManager;
            TreeNode selectedNode = nmgr.SelectedNode;
            // SelectedNodeCount is tested first, so IsRootNode, which dereferences the node's Tag,
            // is not reached with an empty selection.
            if (nmgr.SelectedNodeCount == 0 || nmgr.IsRootNode(selectedNode))
            {
                ValidateCommands.ValidateCommand();
            }
            else if (nmgr.NodeIsRefreshAllowed(selectedNode))
            {
                RefreshOnSelectedNodes();
            }


        }

        /// <summary>
        /// Shows a warning and returns false when the application is busy. With no active drawing
        /// the command is allowed. If the active editor is still inside a command, two Ctrl+C
        /// characters are queued to cancel it. SendStringToExecute runs them later, so true is
        /// returned before the cancel takes effect.
        /// </summary>
        private bool CanExecuteCommand()
        {
            if (IsAcadBusy(true, this))
                return false;
            //clear command line error "Command cancelled"
            var activeDocument = Application.DocumentManager.MdiActiveDocument;
            if (activeDocument == null)
                return true;
            var editor = activeDocument.Editor;
            if (editor == null)
                return false;
            if (!editor.IsQuiescent)
            {
                activeDocument.SendStringToExecute("\x3" + "\x3", true, false, false);
            }
            return true;
        }

        #region ValSettingCommands

        /// <summary>
        /// Does nothing; the command handlers are removed earlier, in DocumentToBeDestroyed.
        /// </summary>
        private void DocumentManager_DocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
        {
            return;
        }

        /// <summary>
        /// Retore validation settings if start a new drawing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            // Reopens the palette only when all of these hold: a minimal project is loaded, the
            // palette is hidden with m_hideOnZeroDoc set, the new drawing belongs to the current
            // project, and the error history matches that project. The early return when no
            // minimal project is loaded also skips the command-handler wiring at the end. Such
            // drawings get no command handlers from this method.
            if (Application.DocumentManager.Count > 0)
            {
                Document doc = e.Document;
                if (!ValidationUtils.GetIsMinimalProjectLoaded())
                    return;
                if ((this.m_ps != null) && (!this.m_ps.Visible) && (this.m_hideOnZeroDoc == true) &&
                     (ValidationUtils.GetIsCurrentProjectDwgFile(doc.Name)) && (ValidationSingleton.ErrorHistory.IsMatchingCurrentProject == true))
                {
                    this.m_ps.Visible = true;
                    this.m_hideOnZeroDoc = false;
                }
            }

            // Each new drawing that reaches this point gets the same three command handlers as the
            // drawings wired in the constructor.
            e.Document.CommandWillStart += new CommandEventHandler(this.Document_CommandWillStart);
            e.Document.CommandEnded += new CommandEventHandler(this.Document_CommandInputEnd);
            e.Document.CommandCancelled += new CommandEventHandler(this.Document_CommandCancelled);
        }

        /// <summary>
        /// The new delegates compare equal to the ones added earlier because they share target and
        /// method, so these lines detach those handlers.
        /// </summary>
        private void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            e.Document.CommandWillStart -= new CommandEventHandler(this.Document_CommandWillStart);
            e.Document.CommandEnded -= new CommandEventHandler(this.Document_CommandInputEnd);
            e.Document.CommandCancelled -= new CommandEventHandler(this.Document_CommandCancelled);
        }

        /// <summary>
        /// Entering the block editor, by BEDIT or -BEDIT in any letter case, disables the whole
        /// palette control while it is visible. The control is enabled again when BCLOSE ends
        /// outside the block editor or when BEDIT is cancelled.
        /// </summary>
        private void Document_CommandWillStart(object sender, CommandEventArgs e)
        {
            // Can't run validation commands in block editor, to be consistency with Plant UI
            if ((String.Compare(e.GlobalCommandName, "BEDIT", StringComparison.OrdinalIgnoreCase) == 0) || (String.Compare(e.GlobalCommandName, "-BEDIT", StringComparison.OrdinalIgnoreCase) == 0))
            {
                if ((this.m_ps != null) && (this.m_ps.Visible))
                {
                    this.Enabled = false;
                }
            }

        }

        /// <summary>
        /// Acts on one command per call through an else-if chain. CLEANSCREENON hides the
        /// ShowReport palette and CLEANSCREENOFF shows it. BCLOSE re-enables the control, and the
        /// end of ZOOM flushes deferred highlights. Global command names are matched
        /// case-insensitively.
        /// </summary>
        private void Document_CommandInputEnd(object sender, CommandEventArgs e)
        {
            // Read for every command before the name tests. BLOCKEDITOR is 1 while a block is
            // being edited, and only the BCLOSE branch uses the value.
            bool isInBlockEditor = (short)Application.GetSystemVariable("BLOCKEDITOR") == 1;
            if (String.Compare(e.GlobalCommandName, "CLEANSCREENON", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if ((ShowReport.ps != null) && (ShowReport.ps.Visible))
                {
                    ShowReport.ps.Visible = false;
                    return;
                }
            }
            else if (String.Compare(e.GlobalCommandName, "CLEANSCREENOFF", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if ((ShowReport.ps != null) && (!ShowReport.ps.Visible))
                {
                    ShowReport.ps.Visible = true;
                    return;
                }
            }

            else if (String.Compare(e.GlobalCommandName, "BCLOSE", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if ((this.m_ps != null) && (!isInBlockEditor))
                {
                    this.Enabled = true;
                }
            }

            //highlight pending ids when zoom command is finished. workaround color issue for regen command
            else if (m_deferHighlightIds.Count > 0 && String.Compare(e.GlobalCommandName, "ZOOM", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Highlights are applied after the zoom, with the document write-locked and inside
                // one transaction. Any failure is ignored, and the pending list is emptied either
                // way, so the same ids are not retried on a later ZOOM.
                try
                {
                    Document doc = (Document)sender;
                    Database db = doc.Database;
                    using (doc.LockDocument(DocumentLockMode.Write, "VALIDATE_HIGHLIGHT", "VALIDATE_HIGHLIGHT", true))
                    {

                        Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
                        using (Transaction t = tm.StartTransaction())
                        {
                            foreach (ObjectId id in m_deferHighlightIds)
                            {
                                Entity ent = (Entity)t.GetObject(id, OpenMode.ForRead);
                                ent.Highlight();
                            }
                            t.Commit();
                        }
                    }
                }
                catch { }
                m_deferHighlightIds.Clear();
                return;
            }
        }

        /// <summary>
        /// Matches BEDIT and -BEDIT with exact, case-sensitive equality, unlike CommandWillStart.
        /// The control is re-enabled only if BLOCKEDITOR reads 0 after the cancel.
        /// </summary>
        private void Document_CommandCancelled(object sender, CommandEventArgs e)
        {
            if((e.GlobalCommandName == "BEDIT") || (e.GlobalCommandName == "-BEDIT"))
            {
                short isInBlockEditor = (short)Application.GetSystemVariable("BLOCKEDITOR");
                this.Enabled = (isInBlockEditor == 0);
            }
        }
        #endregion

        /// <summary>
        /// Shows the description of the grid item just selected in the grid's own description area.
        /// </summary>
        private void m_errorDetailsGrid_DetailItemSelectionChangedEvent(object sender, ErrorDetailsGrid.DetailItemSelectionChangedArgs args)
        {
            m_errorDetailsGrid.Description = args.description;
        }

        /// <summary>
        /// Opens or activates the drawing, zooms to the error's entity and highlights it. The
        /// primary id is the error's ObjectId, or the first issue id when that is null; the
        /// project's DataLinksManager maps it to an AcDb ObjectId. erased is set when the primary
        /// entity, or an issue entity being highlighted, is found erased, and RefreshDetails then
        /// removes the error. Failures other than InvalidExtents during sizing end in a message
        /// box.
        /// </summary>
        private void zoomAndHighlightObject(DrawingError drawingError, PnPProjectDrawing pDwg, out bool erased)
        {
            erased = false;
            // A busy application shows a warning and leaves erased false, so the caller keeps the
            // error.
            if (IsAcadBusy(true, this))
                return;

            DrawingError de = drawingError;
            if (de == null)
                return;

            // Get the ppobject off screen
            PpObjectId ppObjId = new PpObjectId();

            // Example: an error with no ObjectId but issue ids A and B zooms to A. An error with
            // neither returns here without zooming.
            if (!de.ObjectId.IsNull)
                ppObjId = de.ObjectId;
            else if (de.IssueObjectIds.Count > 0)
                ppObjId = de.IssueObjectIds.First.Value;

            if (ppObjId.IsNull)
                return;

            Project oProject = pDwg.OwnerProject;
            if (oProject == null)
                return;

            // select the drawing
            Document doc = CommonUIUtils.acppOpenOrActivateDrawing(pDwg.Guid, oProject);
            if (doc == null)
                return;

            // zoom to the object
            // get the extents of the object and zoom to it
            DataLinksManager oDatalinksMgr = oProject.DataLinksManager;
            if (oDatalinksMgr == null)
                return;

            ObjectId ppID = oDatalinksMgr.MakeAcDbObjectId(ppObjId);
            if (ppID.IsNull || ppID.Database == null)
                return;

            // Before zoom to the selected error, remove the highlight for the previous selected error.
            ValidationUtils.UnHighlightAllInActiveDoc();

            // Started outside the try so the finally block can always commit and dispose it. That
            // includes the early return for an erased entity and the path through the catch.
            Transaction trans = ppID.Database.TransactionManager.StartTransaction();
            try
            {
                // Opened with openErased true, so an erased entity can be detected and reported
                // instead of making GetObject throw.
                Entity ppObj = (Entity)trans.GetObject(ppID, OpenMode.ForRead, true);
                if (ppObj.IsErased)
                {
                    MessageBox.Show(this, LocalResources.IDS_ENTITY_ERASED_PROMPT, LocalResources.IDS_ERROR_PROMPT_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ppObj.Dispose();
                    erased = true;
                    return;
                }

                // Zoom to the object
                // use a small factor to add a border to the zoom
                double FACTOR = 2.0 * (1.0 - Project.InteractiveZoomFactor);
                Point3d maxPt = new Point3d();
                Point3d minPt = new Point3d();

                try
                {
                    Point3d zoomPoint = new Point3d();
                    // When the error carries a point, the view is centered there instead of on the
                    // entity's extents.
                    bool usePoint = de.UsePoint;
                    if (usePoint)
                        zoomPoint = de.Point;
                    else
                    {
                        Extents3d oExt = ppObj.GeometricExtents;
                        // For size mismatch, spec mismatch and flow direction conflict errors, the
                        // issue entities are not merged into the box. For other errors, the
                        // extents of every resolvable issue entity widen it.
                        bool checkIssuePtrEqualZero = true;
                        if ((drawingError is DrawingErrorSizeMismatch) || (drawingError is DrawingErrorSpecMismatch) || (drawingError is DrawingErrorFlowDirectionConflict))
                        {
                            checkIssuePtrEqualZero = false;
                        }
                        if (checkIssuePtrEqualZero && de.IssueObjectIds.Count > 0)
                        {
                            ObjectId issueObjID = ObjectId.Null;
                            Entity issueEntity = null;

                            foreach (PpObjectId issueObjId in de.IssueObjectIds)
                            {
                                issueObjID = oDatalinksMgr.MakeAcDbObjectId(issueObjId);

                                if (!issueObjID.IsNull && issueObjID.IsValid)
                                   issueEntity = (Entity)trans.GetObject(issueObjID, OpenMode.ForRead, false);

                                if (issueEntity != null)
                                    oExt.AddExtents(issueEntity.GeometricExtents);
                            }
                        }
                        // Extend the zoom view area to show a bigger space around the error.
                        // Note that the FACTOR is modified based on the scale of drawings.
                        maxPt = oExt.MaxPoint.Add((oExt.MaxPoint - oExt.MinPoint) * FACTOR);
                        minPt = oExt.MinPoint.Add((oExt.MinPoint - oExt.MaxPoint) * FACTOR);

                        // A box whose corners coincide within tolerance, such as one from a
                        // zero-size entity, switches to point mode around maxPt.
                        if (minPt.DistanceTo(maxPt) < Tolerance.Global.EqualPoint)
                        {
                            usePoint = true;
                            zoomPoint = maxPt;
                        }
                    }
                    // Zoom to specific point, if it's not specified in DE, then use the max point from bounding box.
                    // It is too zoom in when maxpoint is the same as minpoint, so set a 4mm distance between our max and min point
                    if (usePoint)
                    {
                        // Point mode gives other entities a box of plus and minus the converted
                        // scale in X and Y. For example, scale 2 around (10,10) gives (8,8) to
                        // (12,12). The test is on the exact runtime type, so only a plain
                        // BlockReference uses its own extents with the FACTOR border instead.
                        if (ppObj.GetType() != typeof(BlockReference))
                        {
                            double convertedScale = ValidationUtils.getConvertedScale();
                            Vector3d scale2 = new Vector3d(convertedScale, convertedScale, 0);
                            maxPt = zoomPoint.Add(scale2);
                            minPt = zoomPoint.Add(scale2.Negate());
                        }
                        else
                        {
                            Extents3d oExt = ppObj.GeometricExtents;
                            maxPt = oExt.MaxPoint.Add((oExt.MaxPoint - oExt.MinPoint) * FACTOR);
                            minPt = oExt.MinPoint.Add((oExt.MinPoint - oExt.MaxPoint) * FACTOR);
                        }
                    }

                    // Also an exact-type test. Ordinate dimensions replace the box with one built
                    // from their defining point, leader end point and text position.
                    if (ppObj.GetType() == typeof(OrdinateDimension))
                    {
                        OrdinateDimension ordDimEnt = (ppObj as OrdinateDimension);
                        adjustDimensionZoomExtents(ordDimEnt, ref maxPt, ref minPt);
                    }
                }
                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    // Entities without geometric extents fall back to a box around the error's
                    // point, sized as in point mode. Other AutoCAD errors are rethrown to the
                    // outer catch.
                    if (ex.ErrorStatus == ErrorStatus.InvalidExtents)
                    {
                        // PAS Does not have extents defined like pipeins, they can be 
                        // at a particular point defined by the PnPObject
                        double convertedScale = ValidationUtils.getConvertedScale();
                        Vector3d scale2 = new Vector3d(convertedScale, convertedScale, 0);
                        maxPt = de.Point.Add(scale2);
                        minPt = de.Point.Add(scale2.Negate());
                    }
                    else
                    {
                        throw;
                    }
                }

                // The zoom is issued before any highlighting. In the default branch below, the
                // highlight itself waits until this ZOOM ends.
                CommonUIUtils.sendToZoom(minPt, maxPt, doc);
                bool applyRegen = false;
                // Unterminated-line errors highlight only the line's sline part. Orphaned
                // annotation errors highlight the annotation now, plus the first issue entity if
                // it is an Asset. Every other error marks the entity's graphics modified and
                // defers its highlight to the end of ZOOM.
                if (de is DrawingErrorLineNotTerminated)
                {
                    LineSegment oLine = ppObj as LineSegment;

                    if (oLine != null)
                        oLine.HighlightOnlySline();
                }
                else if ( de is DrawingErrorOrphanedAnnotation)
                {
                    ppObj.Highlight();
                    if (de.IssueObjectIds.Count > 0)
                    {
                        ObjectId issueObjID = ObjectId.Null;
                        Entity issueEntity = null;
                        issueObjID = oDatalinksMgr.MakeAcDbObjectId(de.IssueObjectIds.First.Value);
                        if (!issueObjID.IsNull && issueObjID.IsValid)
                            issueEntity = (Entity)trans.GetObject(issueObjID, OpenMode.ForRead, false);
                        if (issueEntity != null)
                        {
                            Asset asset = issueEntity as Asset;
                            if (asset != null)
                                asset.HighlightOnlyAsset();
                        }
                    }
                    
                }
                else
                {
                    // Upgrading to write needs the document lock. The entity is put back to read
                    // before the lock is released.
                    using (doc.LockDocument(DocumentLockMode.Write, "VALIDATE_ZOOM", "VALIDATE_ZOOM", true))
                    {
                        ppObj.UpgradeOpen();
                        ppObj.RecordGraphicsModified(true);
                        ppObj.DowngradeOpen();
                    }
                    // Only the current selection's ids stay pending; leftovers from an earlier
                    // zoom are dropped.
                    m_deferHighlightIds.Clear();
                    m_deferHighlightIds.Add(ppObj.ObjectId);
                    // For flow direction conflict errors, applyRegen stays false, which keeps
                    // their issue ids out of the deferred list below.
                    if (!(de is DrawingErrorFlowDirectionConflict) )
                        applyRegen = true;
                }

                ppObj.Dispose();

                // only highlight issue Ids for specific errors since there would be too many lines or components highlighted
                bool checkIssuePtrNotEqualZero = drawingError is DrawingErrorSizeMismatch || drawingError is DrawingErrorSpecMismatch;

                // Issue entities are highlighted right away when the error has no primary ObjectId
                // or is a size or spec mismatch. Mismatch errors highlight only the sline of line
                // segments. Each erased issue entity shows its own message and sets erased.
                // Otherwise, when the default branch ran, the issue ids join the deferred list.
                if ((de.ObjectId.IsNull || checkIssuePtrNotEqualZero) && de.IssueObjectIds.Count > 0)
                {
                    foreach (PpObjectId issueObjId in de.IssueObjectIds)
                    {
                        ppID = oDatalinksMgr.MakeAcDbObjectId(issueObjId);
                        if (!ppID.IsNull && ppID.Database != null)
                        {
                            ppObj = (Entity)trans.GetObject(ppID, OpenMode.ForRead, true);
                            
                            if (ppObj.IsErased)
                            {
                                MessageBox.Show(this, LocalResources.IDS_ENTITY_ERASED_PROMPT, LocalResources.IDS_ERROR_PROMPT_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                erased = true;
                                ppObj.Dispose();
                            }
                            else
                            {

                                if (checkIssuePtrNotEqualZero && ppObj is LineSegment)
                                {
                                    LineSegment oLine = ppObj as LineSegment;

                                    if (oLine != null)
                                        oLine.HighlightOnlySline();
                                }
                                else
                                    ppObj.Highlight();

                                ppObj.Dispose();
                            }
                        }
                    }
                }
                else if (applyRegen && de.IssueObjectIds.Count > 0)
                {
                    foreach (PpObjectId issueObjId in de.IssueObjectIds)
                    {
                        ObjectId ppObjId1 = oDatalinksMgr.MakeAcDbObjectId(issueObjId);
                        m_deferHighlightIds.Add(ppObjId1);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Shows the full exception text. The finally block still updates the screen and
                // commits.
                MessageBox.Show(ex.ToString());
                return;
            }
            finally
            {
                // Runs on every path past the transaction start. The screen is refreshed and the
                // transaction committed even when the entity was erased or an exception was shown.
                doc.Editor.UpdateScreen();
                trans.Commit();
                trans.Dispose();
            }
        }

        /// <summary>
        /// apply a workaround for Ordinate Dimension
        /// </summary>
        /// <param name="ordDimEnt"></param>
        /// <param name="maxPt"></param>
        /// <param name="minPt"></param>
        private void adjustDimensionZoomExtents(OrdinateDimension ordDimEnt, ref Point3d maxPt, ref Point3d minPt)
        {
            // Ordinate dimensions get a box spanning their defining point, leader end point and
            // text position, flattened to Z 0 and widened by the same FACTOR. Example: points
            // (0,0), (10,5) and (12,8) with FACTOR 0.2 give min (-2.4,-1.6) and max (14.4,9.6). A
            // null entity leaves both points unchanged.
            if (ordDimEnt == null)
                return;

            double FACTOR = 2.0 * (1.0 - Project.InteractiveZoomFactor);
            Point3d defPt = ordDimEnt.DefiningPoint, lrPt = ordDimEnt.LeaderEndPoint, txPt = ordDimEnt.TextPosition;
            // The nested conditionals pick the largest and smallest X and Y among the three
            // points.
            double x1 = (defPt.X > lrPt.X) ? ((defPt.X > txPt.X) ? defPt.X : txPt.X) : ((lrPt.X > txPt.X) ? lrPt.X : txPt.X);
            double y1 = (defPt.Y > lrPt.Y) ? ((defPt.Y > txPt.Y) ? defPt.Y : txPt.Y) : ((lrPt.Y > txPt.Y) ? lrPt.Y : txPt.Y);
            double x2 = (defPt.X < lrPt.X) ? ((defPt.X < txPt.X) ? defPt.X : txPt.X) : ((lrPt.X < txPt.X) ? lrPt.X : txPt.X);
            double y2 = (defPt.Y < lrPt.Y) ? ((defPt.Y < txPt.Y) ? defPt.Y : txPt.Y) : ((lrPt.Y < txPt.Y) ? lrPt.Y : txPt.Y);

            Point3d ptMax = new Point3d(x1, y1, 0);
            Point3d ptMin = new Point3d(x2, y2, 0);

            maxPt = ptMax.Add((ptMax - ptMin) * FACTOR);
            minPt = ptMin.Add((ptMin - ptMax) * FACTOR);
        }

        /// <summary>
        /// For each selected node, unhighlights every error beneath it: all errors of a drawing
        /// node, those under an Ignored or rule node, or the error itself. A selected root yields
        /// no errors because the root tag returns an empty list. Errors whose drawing cannot be
        /// resolved are skipped.
        /// </summary>
        public void Unhighlight()
        {
            RSNodeManager nmgr = this.NodeManager;
            ICollection<TreeNode> selectedNodes = nmgr.GetSelectedNodeCollection();
            
            foreach (TreeNode selectedNode in selectedNodes)
            {
                ICollection<TreeNode> selectedNodeChildNodes = nmgr.NodeGetErrorNodes(selectedNode);
                foreach (TreeNode node in selectedNodeChildNodes)
                {
                    DrawingError drawingError = nmgr.NodeGetDrawingError(node);
                    if (drawingError != null)
                    {
                        PnPProjectDrawing pDwg = nmgr.NodeGetProjectDrawing(node);
                        if (pDwg != null)
                        {
                            UnhighlightObject(drawingError, pDwg);
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Unhighlight the object
        /// </summary>
        /// <param name="de">The drawing error contains an object to unhighlight</param>
        /// <param name="file">The PnPProjectFile file</param>
        public void UnhighlightObject(DrawingError de, PnPProjectDrawing file)
        {
            // Prefers the first issue id and falls back to the error's ObjectId, the reverse of
            // zoomAndHighlightObject, and unhighlights only that one entity. It returns quietly
            // when the drawing is not open. It also returns when the id's database is not the
            // working one and that drawing is not active while activation is enabled.
            PpObjectId ppObjId = de.ObjectId;
            LinkedList<PpObjectId> issueObjectIds = de.IssueObjectIds;
            PpObjectId objectId = new PpObjectId();
            if (issueObjectIds != null && issueObjectIds.Count > 0) 
                objectId = issueObjectIds.First.Value;
            else if (!ppObjId.IsNull)
                objectId = ppObjId;
            if (objectId.IsNull)
                return;

            Document doc = ValidationUtils.GetProjectDrawingDocument(file);
            if (doc == null)
                return;
            DataLinksManager oDatalinksMgr = file.OwnerProject.DataLinksManager;
            if (oDatalinksMgr == null)
                return;

            ObjectId ppID = oDatalinksMgr.MakeAcDbObjectId(objectId);
            if (ppID.IsNull || ppID.Database == null)
                return;

            if (HostApplicationServices.WorkingDatabase != ppID.Database)
            {
                if (Application.DocumentManager.DocumentActivationEnabled && !doc.IsActive)
                    return;
            }

            Document activeDocument = Application.DocumentManager.MdiActiveDocument;
            // The transaction runs on the entity's database, but the lock below is taken on the
            // active document. An exception skips the commit, and disposing the transaction in
            // finally then aborts it.
            Transaction trans = ppID.Database.TransactionManager.StartTransaction();
            DocumentLock docLock = null;

            try
            {
                Entity ppObj = (Entity)trans.GetObject(ppID, OpenMode.ForRead, true);
                if ((!ppObj.IsErased) && (activeDocument != null))
                {
                    // locking here because Unhighlight causes a procedural iteration of DBObject.SetModified
                    docLock = activeDocument.LockDocument();

                    ppObj.Unhighlight();
                    ppObj.Dispose();
                }

                trans.Commit();
            }

            catch (System.Exception)
            {
            }
            finally
            {
                if (docLock != null)
                    docLock.Dispose();

                // just incase we dismissed the validation diaglog earlier
                if (activeDocument != null)
                    activeDocument.Editor.UpdateScreen();

                trans.Dispose();
            }
        }

        /// <summary>
        /// The Conditional attribute removes every call to this method from builds compiled without
        /// the DEBUG symbol.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void AssertObjects(ObjectId[] objectIds)
        {
            for (int iObj = objectIds.GetLength(0), i = 0; i < iObj; i++)
            {
            }
        }

        /// <summary>
        /// tool tip
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_errorValidationTree_MouseClick(object sender, MouseEventArgs e)
        {
            // Only right clicks open the menu. The node under the cursor becomes the selection and
            // every menu item is hidden. Items are then shown by node kind, tested in the order
            // root, drawing, Ignored, rule, error. Error nodes show the actions their error
            // allows.
            if (e.Button != MouseButtons.Right)
            {
                return;
            }

            TreeNode tn = m_errorValidationTree.GetNodeAt(e.X, e.Y);
            if (tn == null)
            {
                return;
            }

            // Checked after the hit test, so a right click on empty space never raises the busy
            // warning.
            if (IsAcadBusy(true, this))
                return;


            RSNodeManager nmgr = this.NodeManager;
            nmgr.SelectedNode = tn;
            this.SetAllContextMenuItemVisible(false);
            if (nmgr.IsRootNode(tn))
            {
                m_expandAllMenuItem.Enabled = !this.CheckAllNodeExpanded(tn);
                m_collapseAllMenuItem.Enabled = !this.CheckAllNodeCollapse(tn);
                m_expandAllMenuItem.Visible = true;
                m_collapseAllMenuItem.Visible = true;
                m_collapseSeparator.Visible = true;
                m_refreshAllMenuItem.Visible = true;
            }
            else if (nmgr.IsDrawingNode(tn))
            {
                m_expandAllMenuItem.Enabled = !this.CheckAllNodeExpanded(tn);
                m_collapseAllMenuItem.Enabled = !this.CheckAllNodeCollapse(tn);
                this.SetNodeCollapseExpandItemStatus(tn);
                m_expandAllMenuItem.Visible = true;
                m_collapseAllMenuItem.Visible = true;
                m_expandMenuItem.Visible = true;
                m_collapseMenuItem.Visible = true;
                m_refreshSeparator.Visible = true;
                m_refreshMenuItem.Visible = true;
                //only show openforediting on readonly drawings
                if (tn.ImageKey == "DwgReadonly")
                {
                    // RefreshStatus sets the DwgReadonly image key on drawings that are open
                    // read-only, so Open for Editing appears only for those.
                    this.m_openForEditingSeparator.Visible = true;
                    this.m_openForEditingMenuItem.Visible = true;
                }

            }
            else if (nmgr.IsIgnoredNode(tn))
            {
                this.SetNodeCollapseExpandItemStatus(tn);
                m_expandAllMenuItem.Visible = true;
                m_collapseAllMenuItem.Visible = true;
                m_expandAllMenuItem.Enabled = !this.CheckAllNodeExpanded(tn);
                m_collapseAllMenuItem.Enabled = !this.CheckAllNodeCollapse(tn);
                m_expandMenuItem.Visible = true;
                m_collapseMenuItem.Visible = true;
            }
            else if (nmgr.IsRuleNode(tn))
            {
                this.SetNodeCollapseExpandItemStatus(tn);
                // Refresh is offered for rule nodes in the normal list but not for those grouped
                // under an Ignored node, matching RSRuleTag.IsRefreshAllowed.
                if (!nmgr.IsIgnoredNode(tn.Parent))
                {
                    m_refreshSeparator.Visible = true; // Load refresh menu only when not being Ignorded
                    m_refreshMenuItem.Visible = true;
                }
                m_expandMenuItem.Visible = true;
                m_collapseMenuItem.Visible = true;

            }
            else if (nmgr.IsErrorNode(tn))
            {
                // isAvailable stays true when the node's drawing cannot be resolved, which leaves
                // Erase enabled.
                DrawingError de = nmgr.NodeGetDrawingError(tn);
                bool isAvailable = true;
                PnPProjectDrawing pDwg = nmgr.NodeGetProjectDrawing(tn);
                if (pDwg != null)
                {
                    DataLinksManager dataLinksManager = pDwg.OwnerProject.DataLinksManager;
                    isAvailable = this.IsEntityAvailable(dataLinksManager, de.ObjectId);
                }
                SetErrorActionMenuItems(isAvailable, de.GetValidationError());
            }
            // Shown at the click point relative to the tree, after all visibility and enabled
            // states have been set.
            m_validationTreeContextMenuStrip.Show(m_errorValidationTree, new System.Drawing.Point(e.X, e.Y));
        }

        //dynamically set node's expand/Collapse menu status
        private void SetNodeCollapseExpandItemStatus(TreeNode node)
        {
            // A leaf node disables both items. An expanded node enables only Collapse, and a
            // collapsed one enables only Expand.
            if (node == null)
            {
                return;
            }
            if (node.GetNodeCount(false) == 0)
            {
                m_expandMenuItem.Enabled = false;
                m_collapseMenuItem.Enabled = false;
                return;
            }

            if (node.IsExpanded)
            {
                m_expandMenuItem.Enabled = false;
                m_collapseMenuItem.Enabled = true;
            }
            else
            {
                m_expandMenuItem.Enabled = true;
                m_collapseMenuItem.Enabled = false;
            }

        }

        // hide all context menu items
        private void SetAllContextMenuItemVisible(bool bStatus)
        {

            ToolStripItemCollection tic = this.m_validationTreeContextMenuStrip.Items;
            foreach (ToolStripItem tsi in tic)
            {
                tsi.Visible = bStatus;
            }
        }

        /// <summary>
        ///  Check if all children is expanded in a treeview node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool CheckAllNodeExpanded(TreeNode node)
        {
            // Recursive. A leaf counts as fully expanded; a node with children must be expanded,
            // and so must every descendant that has children. Example: an expanded root with one
            // collapsed drawing node that has rule children returns false.
            if (node.GetNodeCount(false) == 0)
            {
                return true;
            }
            if (!node.IsExpanded)
            {
                return false;
            }

            foreach (TreeNode subNode in node.Nodes)
            {
                if (subNode.GetNodeCount(false) != 0)
                {
                    if (!subNode.IsExpanded)
                    {
                        return false;
                    }
                    else
                    {
                        if (!this.CheckAllNodeExpanded(subNode))
                            return false;

                    }
                }
            }//iterate for subnodes

            return true;
        }

        /// <summary>
        /// Check if all children is collapsed in a treeview node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool CheckAllNodeCollapse(TreeNode node)
        {
            // Looks only at the node itself, not at its descendants. It returns true for a leaf or
            // a collapsed node and false for an expanded node with children.
            if (node.GetNodeCount(false) == 0)
            {
                return true;
            }

            if (node.IsExpanded)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps the error's ActionFlags bits onto the five action items by position. The loop
        /// visits bits 1, 2, 4, 8 and 16 and pairs them with None, Ignore, Erase, Classify and Fix;
        /// each set bit is cast to an action code to get its display name. Classify and Fix stay
        /// hidden even when their bit is set. Example: flags 0x07 show None, Ignore and Erase and
        /// hide Classify and Fix.
        /// </summary>
        private void SetErrorActionMenuItems(bool isEntityAvailable, ValidationError oError)
        {
            ToolStripMenuItem[] amis = new ToolStripMenuItem[5];

            amis[0] = this.m_noneMenuItem;
            amis[1] = this.m_ignoreMenuItem;
            amis[2] = this.m_eraseMenuItem;
            amis[3] = this.m_classifyMenuItem;
            amis[4] = this.m_fixMenuItem;

            int iFlags = oError.ActionFlags;

            int ami = 0;

            for (int i = 1, mask = 0x0001; i <= 0x0010; i *= 2, mask = i)
            {
                if (ami < 0 || ami > amis.Length - 1)
                    return;

                if ((iFlags & mask) == mask)
                {
                    ValidationAction oAction = new ValidationAction((ValidationAction.ActionCode)i, oError.FixedActionDisplayString);


                    if (oAction.Code == ValidationAction.ActionCode.kClassify || oAction.Code == ValidationAction.ActionCode.kFix)
                    {
                        amis[ami].Visible = false;
                        ami++;
                        continue;
                    }

                    amis[ami].Visible = true;
                    amis[ami].Text = oAction.DisplayName;
                }
                else
                {
                    amis[ami].Visible = false;
                }

                ami++;
            }

            // An unassigned error can only be ignored, and an ignored one can only be reset to
            // None. Other statuses leave these two Enabled states as the previous menu left them.
            if (oError.Status == ValidationError.ErrorStatus.kUnassigned)
            {
                amis[0].Enabled = false;
                amis[1].Enabled = true;
            }

            else if (oError.Status == ValidationError.ErrorStatus.kIgnored)
            {
                amis[0].Enabled = true;
                amis[1].Enabled = false;
            }

            // Erase follows entity availability whatever the status.
            amis[2].Enabled = isEntityAvailable;

        }

        /// <summary>
        /// True when the hide-ignored box is ticked; ShowIgnored is the negation used internally.
        /// </summary>
        public bool HideIgnored
        {
            get { return this.m_chkHideIgnored.Checked; }
        }

        /// <summary>
        /// check whether the entity exists and is not on a locked layer
        /// </summary>
        private bool IsEntityAvailable(DataLinksManager oDataLinksManager, PpObjectId PpObjId)
        {
            // Looks the entity up in its own drawing database and reports false when its layer is
            // locked. False also comes back for AutoCAD errors reporting an erased entity or a
            // locked layer, for any DLException, and for any other non-AutoCAD exception. AutoCAD
            // errors with other statuses leave the catch and return the current bAvailable.
            bool bAvailable = true;

            // check if entity has been erased
            try
            {
                Database oObjDB = oDataLinksManager.GetDrawing(PpObjId);
                ObjectId acObjId = oDataLinksManager.MakeAcDbObjectId(PpObjId);

                using (Transaction docTransaction = oObjDB.TransactionManager.StartTransaction())
                {
                    Entity oEnt = (Entity)docTransaction.GetObject(acObjId, OpenMode.ForRead);

                    ObjectId oLayerId = oEnt.LayerId;
                    LayerTableRecord oLayer = (LayerTableRecord)docTransaction.GetObject(oLayerId, OpenMode.ForRead);
                    if (oLayer != null)
                    {
                        bAvailable = oLayer.IsLocked ? false : true;
                    }
                    oEnt.Dispose();
                    oLayer.Dispose();
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                if ((ex.ErrorStatus == ErrorStatus.EntityErased) || (ex.ErrorStatus == ErrorStatus.OnLockedLayer))
                {
                    return false;
                }
            }
            catch (DLException)
            {
                // Can't resolved the object (plus/minus). !!!Please be noted, if the drawing showed by error properties is not in the proj, a DLException will be triggered!!! 
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }

            return bAvailable;
        }

        /// <summary>
        /// Expands every selected node together with all of its descendants.
        /// </summary>
        private void m_expandAllMenuItem_Click(object sender, EventArgs e)
        {
            foreach (TreeNode node in this.NodeManager.GetSelectedNodeCollection())
            {
                node.ExpandAll();
            }
        }

        /// <summary>
        /// Collapses each selected node that is expanded. The Collapse menu item runs this same
        /// handler.
        /// </summary>
        private void m_collapseAllMenuItem_Click(object sender, EventArgs e)
        {
            foreach (TreeNode node in this.NodeManager.GetSelectedNodeCollection())
            {
                if (node.IsExpanded)
                {
                    node.Collapse();
                }
            }
        }

        /// <summary>
        /// Expands only the selected nodes themselves, one level deep.
        /// </summary>
        private void m_expandMenuItem_Click(object sender, EventArgs e)
        {
            foreach (TreeNode node in this.NodeManager.GetSelectedNodeCollection())
            {
                if (!node.IsExpanded)
                {
                    node.Expand();
                }
            }
        }

        private void m_collapseMenuItem_Click(object sender, EventArgs e)
        {
            this.m_collapseAllMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Always revalidates the whole project, whatever is selected.
        /// </summary>
        private void m_refreshAllMenuItem_Click(object sender, EventArgs e)
        {
            if (!CanExecuteCommand())
            {
                return;
            }
            ValidateCommands.ValidateCommand();
        }

        /// <summary>
        /// The grid receives the menu text, which SetErrorActionMenuItems set to the action's
        /// display name, so the grid identifies the action by that text.
        /// </summary>
        private void m_noneMenuItem_Click(object sender, EventArgs e)
        {
            m_errorDetailsGrid.PerformAction(this.m_noneMenuItem.Text);
        }

        private void m_ignoreMenuItem_Click(object sender, EventArgs e)
        {
            // Checks the selected error's entity before ignoring. isSelectEntityErased also
            // reports true when the drawing, project or data links cannot be resolved. In that
            // case the error is dropped from both the tree and the collection instead of being
            // ignored.
            RSNodeManager nmgr = this.NodeManager;
            TreeNode sTreeNode = nmgr.SelectedNode;
            DrawingError de = nmgr.NodeGetDrawingError(sTreeNode);

            PnPProjectDrawing pDwg = nmgr.NodeGetProjectDrawing(sTreeNode);
            if (this.isSelectEntityErased(de, pDwg))  // check if selected Entity is erased.
            {
                MessageBox.Show(this, LocalResources.IDS_ENTITY_ERASED_PROMPT, LocalResources.IDS_ERROR_PROMPT_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                string guid = de.Guid;
                nmgr.DeleteErrorNode(guid);
                //remove existing validation error              
                this.m_validationMgr.Errors.RemoveGuid(guid);
                return;
            }

            this.m_errorDetailsGrid.PerformAction(this.m_ignoreMenuItem.Text);
        }

        private void m_eraseMenuItem_Click(object sender, EventArgs e)
        {
            this.m_errorDetailsGrid.PerformAction(this.m_eraseMenuItem.Text);
        }

        private void m_classifyMenuItem_Click(object sender, EventArgs e)
        {
            this.m_errorDetailsGrid.PerformAction(this.m_classifyMenuItem.Text);
        }

        private void m_fixMenuItem_Click(object sender, EventArgs e)
        {
            this.m_errorDetailsGrid.PerformAction(this.m_fixMenuItem.Text);
        }


        /// <summary>
        /// Reopens a read-only drawing for editing. If the drawing is open, it is activated; when
        /// it is active and DBMOD shows changes beyond the 32 bit, an alert appears before the
        /// document is upgraded to write. Otherwise the file is opened read-write, retried
        /// read-only on failure. A writable result restores the node's normal name, font and icon
        /// and drops the path from the read-only map; a read-only result reports the lock owner.
        /// </summary>
        private void m_openForEditingMenuItem_Click(object sender, EventArgs e)
        {
            RSNodeManager nmgr = this.NodeManager;
            TreeNode sTreeNode = nmgr.SelectedNode;
            PnPProjectDrawing pDwg = nmgr.NodeGetProjectDrawing(sTreeNode);
            string drawingPath = pDwg.ResolvedFilePath;
            if (!File.Exists(drawingPath))
                return;
            // close the drawing if is opened
            Document doc = null;
            DocumentCollection dm = Application.DocumentManager;
            try
            {
                foreach (Document document in dm)
                {
                    if (String.Compare(document.Name, drawingPath, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (dm.DocumentActivationEnabled && !document.IsActive)
                            dm.MdiActiveDocument = document;

                        // Active the document, then upgrade open and rename the caption (could happen when switch from ReadOnly to SaveAs)
                        if (document.IsActive)
                        {
                            try
                            {
                                int DATAREADFLAG = 32;
                                int dbmod = 0;
                                Int32.TryParse(Application.GetSystemVariable("dbmod").ToString(), out dbmod);
                                // Example: DBMOD 33 gives 33 | 32 = 33, which differs from 32, so
                                // the file counts as changed. DBMOD 0 or 32 gives 32, and no alert
                                // is shown.
                                bool isFile_Changed = (dbmod | DATAREADFLAG) != DATAREADFLAG;

                                if (isFile_Changed)
                                {
                                    // mimic AcApDocumentManager.RunCloseWarningDlg
                                    Application.ShowAlertDialog(drawingPath + " " + LocalResources.IDS_ALERT_HASCHANGES);
                                }

                                CommonUIUtils.UpgradeDocOpenAndTitle(document);
                            }
                            catch { }
                        }

                        doc = document;
                    }
                }

                // open file, cannot use acppOpenDrawing; open by ReadOnly, then close and reopen in Read Write mode
                if (doc == null)
                {
                    try
                    {
                        // Opened with forReadOnly false; if that throws, the catch retries with
                        // forReadOnly true.
                        doc = dm.Open(drawingPath, false); // workaround: this will keep the file opened in readonly mode
                    }

                    catch
                    {
                        doc = dm.Open(drawingPath, true); // close and reopen
                    }
                }

                if (doc == null)
                    return;

                if (!doc.IsReadOnly)
                {
                    // update validation tree node 
                    sTreeNode.Text = Path.GetFileNameWithoutExtension(drawingPath);
                    sTreeNode.NodeFont = this.m_errorValidationTree.Font;
                    sTreeNode.ImageKey = sTreeNode.SelectedImageKey = "Dwg";

                    // remove the item from readonly list after the file is opened by ReadWrite
                    if (ValidationUtils.OpenReadOnlyFileMap.Contains(drawingPath))
                    {
                        ValidationUtils.OpenReadOnlyFileMap.Remove(drawingPath);
                    }
                }
                 
                else
                {
                    // Reads the user name recorded in the drawing's .dwl lock file; it is empty
                    // when none is found.
                    string lockedFileUserName = getLockedFileUserName(doc);
                    string message = String.Format(LocalResources.IDS_SELECTED_DOCUMENT_UNAVAILABLE_PROMPT, lockedFileUserName);
                    MessageBox.Show(this, message, LocalResources.IDS_WARNING_PROMPT_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    if (dm.DocumentActivationEnabled && !doc.IsActive)
                        dm.MdiActiveDocument = doc;
                }

            }
            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// Every selection change in the multi-select tree refreshes the details grid and may zoom
        /// to the selected error.
        /// </summary>
        private void m_errorValidationTree_MultipleSelectionAfterSelect(object sender, TreeViewEventArgs e)
        {
            this.RefreshDetails();
        }

        /// <summary>
        /// Only the first selected node drives the zoom, the refresh button and the grid. For an
        /// error node whose drawing is known, the entity is zoomed and highlighted; if it turns out
        /// erased, its node and error are deleted and the selection is read again. Example: picking
        /// an error whose entity was erased shows the erased message and removes the node. With
        /// nothing left selected, the grid is then cleared and refresh is disabled.
        /// </summary>
        private void RefreshDetails()
        {
            RSNodeManager nmgr = this.NodeManager;

            IList<TreeNode> nodes = nmgr.GetSelectedNodeCollection();
            if (nodes.Count > 0)
            {
                TreeNode selectedNode = nodes[0];
                m_refreshButton.Enabled = nmgr.NodeIsRefreshAllowed(selectedNode);

                DrawingError de = nmgr.NodeGetDrawingError(selectedNode);

                if (de != null)
                {
                    bool erased = false;

                    PnPProjectDrawing pDwg = nmgr.NodeGetProjectDrawing(selectedNode);
                    if (pDwg != null)
                    {
                        this.zoomAndHighlightObject(de, pDwg, out erased);

                        if (erased)
                        {
                            // remove the object from the tree
                            string guidToRemove = de.Guid;
                            nmgr.DeleteErrorNode(guidToRemove);
                            m_validationMgr.Errors.RemoveGuid(guidToRemove);
                            nodes = nmgr.GetSelectedNodeCollection();
                        }
                    }
                }
            }

            if (nodes.Count == 0)
            {
                m_refreshButton.Enabled = false;
                m_errorDetailsGrid.DisplayErrorDetails(new StringCollection());
            }
            else
            {
                TreeNode selectedNode = nodes[0];
                m_refreshButton.Enabled = nmgr.NodeIsRefreshAllowed(selectedNode);
                nmgr.NodeDisplayDetails(selectedNode, m_errorDetailsGrid, nodes);
            }
        }

        /// <summary>
        /// Remove selected errors;
        ///   remove from validation manager, if erase performed;
        ///   it is not necessary to worry about errors that do not exist in the tree
        ///   since the nodemanager needs only reference existing errors.
        ///   this is a little cleaner than testing against the tree, which is troublesome for
        ///   the Ignored case.
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="args"></param>
        private void m_errorDetailsGrid_ErrorsRemovedEvent(object Sender, ErrorDetailsGrid.ErrorsRemovedArgs args)
        {
            // Called by the grid after it has removed errors. The tree nodes that match the guids
            // are deleted in every case, but only an Erase also removes the errors from the
            // collection here. Guids with no node in the tree are skipped.
            StringCollection guids = args.ErrorGuids;
            if (guids.Count == 0)
            {
                return;
            }
            bool wasErased = args.removeOperation == ErrorDetailsGrid.ErrorsRemovedArgs.ErrorRemoveOperation.Erase;

            RSNodeManager nmgr = this.NodeManager;
            // from RootGetMatchingNodes are nodes that correspond to args.errors; we treat them as being errors, but only those that are
            // actually error tree nodes may be deleted.
            ICollection<TreeNode> nodes = nmgr.RootGetMatchingErrorNodes(guids);

            AcPpValidationErrorCollection errors = nmgr.ValidationManager.Errors;

            foreach (TreeNode node in nodes)
            {
                string guid = nmgr.NodeGetGuid(node);

                // if object erased, remove from error collection (nodes also removed in Node.DwgPrune()
                if (wasErased)
                {
                    errors.RemoveGuid(guid);
                }
            }

            nmgr.DeleteNodes(nodes);

            this.RefreshDetails();
        }

        /// <summary>
        /// Add node to Ignored folder and update error collection with IsIgnored = true
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="args"></param>
        private void m_errorDetailsGrid_ErrorsIgnoredEvent(object Sender, ErrorDetailsGrid.ErrorsIgnoredArgs args)
        {
            // Moves the given errors under their drawings' Ignored nodes: their current nodes are
            // deleted and each error is re-added through RootAddError, which routes it by its
            // current IsIgnored flag. With ignored errors hidden, RootAddError returns null, so
            // the errors just disappear from the tree. A guid missing from the collection is
            // skipped the same way.
            StringCollection errorGuids = args.ErrorGuids;

            if (errorGuids.Count == 0)
            {
                return;
            }

            RSNodeManager nmgr = this.NodeManager;

            // remove the error nodes from the tree
            ICollection<TreeNode> nodes = nmgr.RootGetMatchingErrorNodes(errorGuids);
            nmgr.DeleteNodes(nodes);

            // put nodes under Ignored heading
            AcPpValidationErrorCollection errors = nmgr.ValidationManager.Errors;
            foreach (string guid in errorGuids)
            {
                IAcPpValidationError ppError = errors[guid];

                TreeNode errorNode = nmgr.RootAddError(ppError, this.ShowIgnored);
                if (errorNode != null)
                {
                    // The new node's parent is its rule node. The loop expands from that rule
                    // node's parent upward, covering the Ignored node, the drawing and the root,
                    // and leaves the rule node itself collapsed.
                    TreeNode ignoredDwgNode = errorNode.Parent;
                    for (TreeNode pNode = ignoredDwgNode.Parent; pNode != null; pNode = pNode.Parent)
                    {
                        pNode.Expand();
                    }
                }
            }
            this.RefreshDetails();
        }

        /// <summary>
        /// This is the undo of the ignore function. Nodes are removed from the Ignored folder and if there are no other ignored errors
        /// the ignore folder is removed.
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="args"></param>
        private void m_errorDetailsGrid_RefreshIgnoredEvent(object Sender, EventArgs args)
        {
            // Undoes ignoring for errors whose flag was cleared. Error nodes under Ignored nodes
            // whose error is no longer ignored are deleted and re-added, and they land under their
            // normal rule nodes. The guid is read from the deleted nodes, whose Name survives
            // removal from the tree.
            RSNodeManager nmgr = this.NodeManager;

            // find error nodes
            List<TreeNode> nodesToDelete = new List<TreeNode>();
            foreach (TreeNode ignoredDwgNode in nmgr.RootGetIgnoredNodes())
            {
                foreach (TreeNode errorNode in nmgr.NodeGetErrorNodes(ignoredDwgNode))
                {
                    if (!nmgr.NodeErrorIsIgnored(errorNode))
                    {
                        nodesToDelete.Add(errorNode);
                    }
                }
            }
            nmgr.DeleteNodes(nodesToDelete);

            // add errors to tree
            AcPpValidationErrorCollection errors = nmgr.ValidationManager.Errors;

            foreach (TreeNode errorNode in nodesToDelete)
            {
                string guid = nmgr.NodeGetGuid(errorNode);
                IAcPpValidationError error = errors[guid];
                nmgr.RootAddError(error, this.ShowIgnored);
            }

            this.RefreshDetails();
        }

        /// <summary>
        /// The tooltip text is attached on the first hover and set again on every later hover.
        /// </summary>
        private void m_refreshButton_MouseHover(object sender, EventArgs e)
        {
            m_refreshToolTip.SetToolTip(m_refreshButton, LocalResources.IDS_TOOLTIP_REFRESH);
        }

        private void m_exportButton_MouseHover(object sender, EventArgs e)
        {
            m_exportToolTip.SetToolTip(m_exportButton, LocalResources.IDS_TOOLTIP_EXPORT);
        }

        private void m_exportButton_Click(object sender, EventArgs e)
        {
            // Counts nodes in the tree, not entries in the collection. With ignored errors hidden,
            // a project whose only errors are ignored therefore exports nothing.
            int errorRowCount = GetErrorCount();
            if (errorRowCount <= 0) // already included the null case
            {
                MessageBox.Show(this, LocalResources.IDS_ERROR_PROMPT_NO_ERROR, LocalResources.IDS_ERROR_PROMPT_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The report goes to a CSV file, or to an Excel workbook when the name ends in .xlsx.
            Autodesk.AutoCAD.Windows.SaveFileDialog dlg = new Autodesk.AutoCAD.Windows.SaveFileDialog(LocalResources.IDS_TOOLTIP_EXPORT,
                String.Empty, "csv;xlsx", "ValidationReportExport", Autodesk.AutoCAD.Windows.SaveFileDialog.SaveFileDialogFlags.NoUrls);
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            // Only an .xlsx extension, in any letter case, selects the workbook export. Every
            // other name, including one without an extension, is written as CSV.
            if (String.Equals(Path.GetExtension(dlg.Filename), ".xlsx", StringComparison.OrdinalIgnoreCase))
                ExportToExcel(dlg.Filename);
            else
                ExportToCSV(dlg.Filename);
        }


        private void m_refreshMenuItem_Click(object sender, EventArgs e)
        {
            this.RefreshOnSelectedNodes();
        }

        /// <summary>
        /// Revalidates only what the selected nodes cover. It rebuilds the shared DrawingRuleSet
        /// from the selection, splits the existing errors into those being rechecked and those to
        /// keep, temporarily narrows the enabled project rules and runs doValidate. It then
        /// restores the kept errors and rules, rebuilds or deletes the affected tree nodes and
        /// refreshes the details. Without a loaded project it only reports the project file from
        /// the error history.
        /// </summary>
        private void RefreshOnSelectedNodes()
        {
            if (Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject == null)
            {
                String strProjectFile = ValidationSingleton.ErrorHistory.ProjectFileName;
                MessageBox.Show(this, String.Format(LocalResources.IDS_FAILED_LOAD_PROJECT_PROMPT, strProjectFile), LocalResources.IDS_ERROR_PROMPT_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            // Re-read validation settings to avoid inconsistance with MgdValExample
            // read current settings
            ValidationUtils.ReadSettings(this.m_validationMgr);

            // The removals and re-additions below act on this collection as returned by
            // Settings.EnabledRuleGuids.
            StringCollection currentEnabledRuleGuids = this.m_validationMgr.Settings.EnabledRuleGuids;

            // track the projectRule enables since we'll be removing them from the lower-level
            // rule sets to match the PAS behavior
            StringCollection enabledProjectRules = new StringCollection();

            // Collects the enabled rules that are project-wide, meaning they implement
            // IAcPpProjectValidationRule.
            foreach (string ruleGuid in currentEnabledRuleGuids)
            {
                if (ValidationSingleton.Manager.Rules[ruleGuid] is IAcPpProjectValidationRule)
                {
                    enabledProjectRules.Add(ruleGuid);
                }
            }

            // get current RuleSet
            DrawingRuleSet ruleSet = ValidationSingleton.RuleSet;

            // Clear ValidationRuleSet
            ruleSet.Clear();

            // fill a valid collection with all the valid selected drawings
            StringCollection oDwgGuids = new StringCollection();
            RSNodeManager nmgr = NodeManager;
            IList<TreeNode> allSelectedNodes = nmgr.GetSelectedNodeCollection();
            bool isEntireRuleSetSelected = false;
            StringCollection oDwgNames = new StringCollection();
            StringCollection inspectedRuleGuids = new StringCollection();

            // Handles each selected node that has a drawing; the root has none and is skipped.
            // Drawings missing from their project go to oDwgNames, which holds drawing guids
            // despite its name, and are skipped. A drawing node adds every enabled rule for its
            // drawing and sets isEntireRuleSetSelected; a rule or error node adds only its rule.
            // Example: selecting rule R on drawing D adds only the pair (D, R).
            foreach (TreeNode sel_node in allSelectedNodes)
            {
                PnPProjectDrawing pDwg = nmgr.NodeGetProjectDrawing(sel_node);
                if (pDwg == null)
                {
                    continue;
                }

                string pDwgID = pDwg.Guid;
                if (!oDwgGuids.Contains(pDwgID))
                {
                    //check if the given pDwg is a child node of Project
                    if (pDwg.OwnerProject.FindProjectItem(pDwgID) == null)
                    {
                        oDwgNames.Add(pDwgID);
                        continue;
                    }
                    oDwgGuids.Add(pDwgID);
                }

                if (nmgr.IsDrawingNode(sel_node))
                {
                    // then add all drawing-specific rules
                    StringCollection oDwgIDs = new StringCollection();
                    oDwgIDs.Add(pDwgID);

                    ruleSet.AddDrawingRulePairs(oDwgIDs, currentEnabledRuleGuids);

                    isEntireRuleSetSelected = true;
                }
                else
                {
                    // An Ignored node yields an empty rule guid, so it contributes only its
                    // drawing to oDwgGuids. An error node yields its RuleGuid, and a rule node
                    // yields its group rule guid.
                    string ruleGuid = nmgr.NodeGetRuleGuid(sel_node);
                    if (ruleGuid.Length != 0)
                    {
                        IAcPpValidationRule oGroupRule = ValidationSingleton.Manager.Rules[ruleGuid];
                        if (oGroupRule is IAcPpProjectValidationRule)
                        {
                            inspectedRuleGuids.Add(ruleGuid);
                        }

                        if (!ruleSet.Contains(pDwgID, ruleGuid))
                        {
                            ruleSet.Add(pDwgID, ruleGuid);
                        }
                    }
                }
            }

            // copy the errors with the project rule
            AcPpValidationErrorCollection oValidSourceErrs = new AcPpValidationErrorCollection();
            AcPpValidationErrorCollection oRemovedErrs = new AcPpValidationErrorCollection();
            AcPpValidationErrorCollection oAllErrorCollection = m_validationMgr.Errors;

            // Errors in the rule set, matched by group rule or rule guid, are rechecked unless
            // they are ignored; when a drawing node is selected, ignored ones are rechecked too.
            // Everything else, including non-drawing errors, goes to oRemovedErrs and is added
            // back after validation. Example: with only rule R on D selected, an ignored error of
            // R on D is kept rather than rechecked.
            foreach (IAcPpValidationError error in oAllErrorCollection)
            {
                DrawingError drawError = error as DrawingError;

                if (drawError != null)
                {
                    if (ruleSet.Contains(drawError.DrawingGuid, error.GroupRuleGuid) || ruleSet.Contains(drawError.DrawingGuid, error.RuleGuid))
                    {
                        if (drawError.IsIgnored == false || isEntireRuleSetSelected == true)
                        {
                            oValidSourceErrs.Add(error);
                            continue;
                        }
                    }
                }

                oRemovedErrs.Add(error);
            }

            // remove newly invalidated enables
            StringCollection disabledRules = new StringCollection();
            bool isProjRuleSelected = false;
            {
                // True when at least one project rule was picked through a rule or error node.
                bool isRulesetChecked = inspectedRuleGuids.Count > 0; // return true if ProjRule is checked

                // find out whether project rule is re-validated
                foreach (string ruleGuid in ruleSet.RuleGuids)
                {
                    bool isProjRuleChecked = enabledProjectRules.Contains(ruleGuid);
                    bool isSelectedRule = inspectedRuleGuids.Contains(ruleGuid);
                    // Becomes true once any rule in the set is an enabled project rule or one
                    // picked by hand, and then stays true.
                    if (isProjRuleSelected == false)
                    {
                        isProjRuleSelected = isProjRuleChecked || isSelectedRule;
                    }
                }

                // Phase enable: remove disabled project rules from enables list
                if (isRulesetChecked)
                {
                    // When project rules were picked explicitly, every other enabled project rule
                    // is dropped from the enabled list for this run. Each one is recorded in
                    // disabledRules and put back after the tree update.
                    foreach (string guid in enabledProjectRules)
                    {
                        // remove any currently enabled project-rules that are no longer in the rule set.
                        if (inspectedRuleGuids.Contains(guid) == false)
                        {
                            currentEnabledRuleGuids.Remove(guid);
                            disabledRules.Add(guid);
                        }
                    }
                }

                // validate
                bool isValidated = ValidationUtils.doValidate(m_validationMgr, oDwgGuids, ruleSet, isProjRuleSelected);
                // The dialogs below appear only after a successful validation that was started
                // with a drawing node as the current node.
                TreeNode nmgrSelectedNode = nmgr.SelectedNode;
                bool bnmgrSelectedNodeisDrawingNode = nmgr.IsDrawingNode(nmgrSelectedNode);

                if (isValidated && bnmgrSelectedNodeisDrawingNode)
                {
                    // Checked on the whole collection before the kept errors are added back.
                    if (m_validationMgr.Errors.Count == 0)
                    {
                        // no validation errors were returned
                        ValidationUtils.ShowNoValidationErrorsDialog(oDwgGuids.Count);
                    }

                    bool no_new_err = true;
                    // The no-new-errors dialog appears when every selected drawing's errors match
                    // those in oValidSourceErrs; the first mismatch ends the loop.
                    foreach (TreeNode iSelNode in allSelectedNodes)
                    {
                        no_new_err = ValidationErrorHistory.GetTargetRuleGuidsHasSameErrors(nmgr.NodeGetProjectDrawing(iSelNode).Guid, oValidSourceErrs, oAllErrorCollection);
                        if (no_new_err == false)
                            break;
                    }

                    if (no_new_err == true)
                    {
                        ValidationUtils.ShowNoNewValidationErrorDialog();
                    }
                }

                // copy the validation error
                foreach (IAcPpValidationError error in oRemovedErrs)
                {
                    // Kept errors return to the error collection, except those that belong to
                    // drawings not in the project.
                    DrawingError drawError = error as DrawingError;
                    if (drawError == null || (!oDwgNames.Contains(drawError.DrawingGuid)))
                    {
                        oAllErrorCollection.Add(error);
                    }
                }
            }


            // update UI
            TreeNode expandNode = null; // a place holder for the last expanded node release
            int iNoneExstingFiles = 0;

            List<TreeNode> nodesToDelete = new List<TreeNode>();
            TreeNode currentSelectedNode = nmgr.SelectedNode;
            // Each selected node with a drawing loses its children first. It is then deleted when
            // its file is gone, its drawing is not in the project or no errors remain for the
            // drawing. Otherwise a drawing or rule node is rebuilt and deleted if the rebuild left
            // it empty. An error or Ignored node is cleared but not rebuilt, because RebuildNode
            // returns false for it.
            foreach (TreeNode sel_node in allSelectedNodes)
            {
                PnPProjectDrawing pDwg = nmgr.NodeGetProjectDrawing(sel_node);
                if (pDwg != null)
                {
                    sel_node.Nodes.Clear();

                    if (File.Exists(pDwg.ResolvedFilePath) == false)
                    {
                        iNoneExstingFiles++;
                        nodesToDelete.Add(sel_node);
                    }
                    else if (oDwgNames.Contains(pDwg.Guid))
                    {
                        nodesToDelete.Add(sel_node);
                    }
                    else if (oAllErrorCollection.DrawingGuids.Contains(pDwg.Guid) == false)
                    {
                        nodesToDelete.Add(sel_node);
                    }
                    else
                    {
                        bool success = nmgr.RebuildNode(sel_node, this.ShowIgnored);
                        if (success)
                        {
                            if (sel_node.Nodes.Count == 0)
                            {
                                nodesToDelete.Add(sel_node);
                            }
                            else
                            {
                                // Remembered so its rule nodes can be expanded after
                                // ExpandFisrtSelectNode has collapsed its siblings.
                                if (currentSelectedNode == sel_node && nmgr.IsDrawingNode(sel_node))
                                    expandNode = sel_node;
                            }
                        }
                    }
                }
            }


            // Also marks any other drawing node whose drawing left the project, even if it was not
            // selected.
            foreach (TreeNode drawingNode in nmgr.NodeGetDrawingNodes())
            {
                string guid = nmgr.NodeGetGuid(drawingNode);
                if (oDwgNames.Contains(guid) && !nodesToDelete.Contains(drawingNode))
                {
                    nodesToDelete.Add(drawingNode);
                }
            }


            ExpandFisrtSelectNode();
            if (expandNode != null)
            {
                foreach (TreeNode node in expandNode.Nodes)
                {
                    node.Expand();
                }
            }

            // publish any project rules we disabled.
            foreach (string ruleGuid in disabledRules)
            {
                // Restores the project rules disabled for this run, so the enabled list ends with
                // the same members it started with.
                currentEnabledRuleGuids.Add(ruleGuid);
            }

            if (nodesToDelete.Count > 0)
            {
                // The root is selected before the deletion so the selection does not point at
                // removed nodes. Nodes[0] must still be the root node.
                TreeNode nodeRoot = m_errorValidationTree.Nodes[0];
                List<TreeNode> l = new List<TreeNode>() { nodeRoot };
                nmgr.SelectNodes(l);
                nmgr.DeleteNodes(nodesToDelete);
            }
            // Reads the selection again and fills the grid for whatever is selected now.
            RefreshDetails();
        }

        /// <summary>
        /// Among the siblings of the current node, expands the first selected one and collapses
        /// every other one, selected or not. When the root is current it has no parent, and nothing
        /// changes.
        /// </summary>
        private void ExpandFisrtSelectNode()
        {
            TreeNode pNode = this.NodeManager.SelectedNode.Parent;
            if (pNode != null)
            {
                bool first = false;
                foreach (TreeNode tn in pNode.Nodes)
                {
                    if (!first && tn.IsSelected)
                    {
                        tn.Expand();
                        first = true;
                    }
                    else
                    {
                        tn.Collapse();
                    }
                }
            }
        }

        private void launchHelp()
        {
            // Help topic key passed to the help hookup. F1 on the tree or on the check box opens
            // it.
            HelpHookup.InvokeHelpTopic("ValidationSummaryDialog");
        }

        private void m_errorValidationTree_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
                launchHelp();
        }

        private void m_chkHideIgnored_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
                launchHelp();
        }

        /// <summary>
        /// Reports true for an erased entity, and also when the drawing, project or data links
        /// manager is missing or no database-backed id can be made. For a flow direction conflict
        /// with no usable primary id, the issue ids are tried in order and the first that resolves
        /// is used. The entity is opened with openErased so its erasure can be tested, and the
        /// transaction is disposed without a commit.
        /// </summary>
        private bool isSelectEntityErased(DrawingError de, PnPProjectDrawing ppdwg)
        {
            if (ppdwg == null)
            {
                return true;
            }

            Project oProject = ppdwg.OwnerProject;
            if (oProject == null)
            {
                return true;
            }
            DataLinksManager oDatalinksMgr = oProject.DataLinksManager;
            if (oDatalinksMgr == null)
            {
                return true;
            }
            ObjectId ppID = oDatalinksMgr.MakeAcDbObjectId(de.ObjectId);
            if (ppID.IsNull || ppID.Database == null)
            {
                if (de is DrawingErrorFlowDirectionConflict)
                {
                    foreach (PpObjectId issueObjId in de.IssueObjectIds)
                    {
                        ppID = oDatalinksMgr.MakeAcDbObjectId(issueObjId);
                        if (!ppID.IsNull && ppID.IsValid && ppID.Database != null)
                        {
                            break;
                        }
                    }
                }
            }
            if (ppID.IsNull || ppID.Database == null)
            {
                return true;
            }

            bool isErased = false;
            using (Transaction docTransaction = ppID.Database.TransactionManager.StartTransaction())
            {
                Entity ppObj = (Entity)docTransaction.GetObject(ppID, OpenMode.ForRead, true);
                if (ppObj.IsErased)
                {
                    isErased = true;
                }
            }
            return isErased;
        }

        /// <summary>
        /// Shortens the check box caption with "..." when it no longer fits. Example: a
        /// 40-character caption measuring 200 pixels in a 150-pixel box averages 5 pixels per
        /// character. That cuts 50 / 5 + 1 = 11 characters and keeps 40 - (11 + 5) = 24 before the
        /// ellipsis. If the kept count is not positive, the caption stays as it was; when the text
        /// fits, the full caption is restored.
        /// </summary>
        private void ReportSummaryESW_SizeChanged(object sender, EventArgs e)
        {
            // make sure the high DPI label shows entireties 
            string text = LocalResources.IDS_CHECKHIDDEN;
            SizeF textSize = m_chkHideIgnored.CreateGraphics().MeasureString(text, m_chkHideIgnored.Font);
            if (textSize.Width > m_chkHideIgnored.Width)
            {
                if (text.Length > 0)
                {
                    float aveCharWidth = textSize.Width / text.Length;
                    int numCharsToCut = (int)((textSize.Width - m_chkHideIgnored.Width) / aveCharWidth + 1);
                    int addLength = text.Length - (numCharsToCut + 5);

                    if (addLength > 0)
                    {
                        m_chkHideIgnored.Text = text.Substring(0, addLength) + "...";
                    }
                }
            }
            else
            {
                m_chkHideIgnored.Text = text;
            }
        }

        private void m_chkHideIgnored_MouseHover(object sender, EventArgs e)
        {
            string text = LocalResources.IDS_CHECKHIDDEN;
            // A leading & marks the caption's mnemonic and is removed so the tooltip shows plain
            // text.
            if (text.StartsWith("&", StringComparison.Ordinal))
            {
                text = text.Substring(1);
            }
            m_checkBoxTip.SetToolTip(m_chkHideIgnored, text);
        }

        /// <summary>
        /// Opens the validation settings after the same busy check and cancel handling as the
        /// refresh command. Exceptions are discarded.
        /// </summary>
        private void m_valSettingButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CanExecuteCommand())
                {
                    return;
                }
                ValidateCommands.ValSettingsCommand();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Returns an empty string for a writable document or when the .dwl lock file beside the
        /// drawing is missing. Otherwise it reads up to 2048 bytes as ASCII, sharing the file for
        /// read and write with other handles, and returns the first line trimmed. Example: content
        /// that starts with "user1\r\n" yields user1.
        /// </summary>
        private string getLockedFileUserName(Document lockDoc)
        {
            string strUser = String.Empty;

            if (lockDoc.IsReadOnly == false)
                return strUser;

            // Get the lock file name
            string dwl = Path.ChangeExtension(lockDoc.Name, ".dwl");

            if (!File.Exists(dwl))
                return strUser;

            // Read the user from the lock file.
            System.Text.Encoding iso = System.Text.Encoding.ASCII;

            using (FileStream dwlStream = System.IO.File.Open(dwl, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                byte[] buffer = new byte[2048];
                // ReadAtLeast keeps reading until the buffer is full or the stream ends, and it
                // does not throw at the end of the stream.
                int count = dwlStream.ReadAtLeast(buffer, buffer.Length, false);
                string content = iso.GetString(buffer, 0, count);
                int iNameEnd = content.IndexOf("\n", 0, StringComparison.Ordinal);
                strUser = (iNameEnd >= 0 ? content.Substring(0, iNameEnd) : content).Trim();
            }
            return strUser;
        }

        /// <summary>
        /// Reports not busy when no drawing is open or the application is quiescent. Otherwise it
        /// can show a warning owned by wnd, and it reports busy.
        /// </summary>
        public static bool IsAcadBusy(bool bShowWarning, IWin32Window wnd)
        {
            if (Application.DocumentManager.Count == 0)
                return false;

            if (Application.IsQuiescent)
                return false;

            if (bShowWarning)
            {
                MessageBox.Show(wnd, LocalResources.IDS_WARNING_ACAD_BUSY, LocalResources.IDS_WARNING_PROMPT_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return true;
        }

        /// <summary>
        /// Null-safe test for an Ignored folder node that works without a node manager instance.
        /// </summary>
        public static bool IsIgnoredErrorFolderNode(TreeNode node)
        {
            return RSNodeManager.IsIgnoredNodeStatic(node);
        }

        private void m_valSettingButton_MouseHover(object sender, EventArgs e)
        {
            m_valSettingTip.SetToolTip(m_valSettingButton, LocalResources.IDS_TOOLTIP_VALSETTINGS);
        }

        /// <summary>
        /// The label truncates with an ellipsis, so hovering shows its full text through the check
        /// box tooltip, both as tooltip text and at once.
        /// </summary>
        private void m_errorValidationLabel_MouseHover(object sender, EventArgs e)
        {
            m_checkBoxTip.SetToolTip(m_errorValidationLabel, m_errorValidationLabel.Text);
            m_checkBoxTip.Show(m_errorValidationLabel.Text, m_errorValidationLabel);
        }

        #region Designer Code

        /// <summary>
        /// Creates the node manager on first use, from the designer-built tree view and the
        /// validation manager passed to the constructor.
        /// </summary>
        private RSNodeManager NodeManager
        {
            get
            {
                if (m_nodeMgr == null)
                {
                    m_nodeMgr = new RSNodeManager(m_errorValidationTree, m_validationMgr);
                }
                return m_nodeMgr;
            }
        }

        /// <summary>
        /// Negation of the hide-ignored box; it is passed to every rebuild and add.
        /// </summary>
        private bool ShowIgnored
        {
            get
            {
                return !this.m_chkHideIgnored.Checked;
            }
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container, which holds the tooltips and the
            // context menu.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        ///// <summary>
        ///// Required method for Designer support - do not modify
        ///// the contents of this method with the code editor.
        ///// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportSummaryESW));
            this.m_errorValidationLabel = new System.Windows.Forms.Label();
            this.m_validationTreeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_openForEditingMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_openForEditingSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.m_expandAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_collapseAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_expandMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_collapseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_collapseSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.m_refreshAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_refreshAllSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.m_noneMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ignoreMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_eraseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_classifyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_fixMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_refreshSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.m_refreshMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_refreshToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_splitContainer = new System.Windows.Forms.SplitContainer();
            this.m_chkHideIgnored = new System.Windows.Forms.CheckBox();
            this.m_detailsCollapsibleButton = new Autodesk.ProcessPower.PnIDDwgValidation.CollapsibleButton();
            this.m_errorValidationTree = new Autodesk.ProcessPower.PnIDDwgValidation.MultiSelectTreeView();
            this.m_errorDetailsGrid = new Autodesk.ProcessPower.PnIDDwgValidation.ErrorDetailsGrid();
            this.m_refreshButton = new System.Windows.Forms.Button();
            this.m_exportButton = new System.Windows.Forms.Button();
            this.m_exportToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_checkBoxTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_valSettingButton = new System.Windows.Forms.Button();
            this.m_valSettingTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_validationTreeContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_splitContainer)).BeginInit();
            this.m_splitContainer.Panel1.SuspendLayout();
            this.m_splitContainer.Panel2.SuspendLayout();
            this.m_splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_errorValidationLabel
            // 
            this.m_errorValidationLabel.AutoEllipsis = true;
            resources.ApplyResources(this.m_errorValidationLabel, "m_errorValidationLabel");
            this.m_errorValidationLabel.Name = "m_errorValidationLabel";
            // 
            // m_validationTreeContextMenuStrip
            // 
            this.m_validationTreeContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_openForEditingMenuItem,
            this.m_openForEditingSeparator,
            this.m_expandAllMenuItem,
            this.m_collapseAllMenuItem,
            this.m_expandMenuItem,
            this.m_collapseMenuItem,
            this.m_collapseSeparator,
            this.m_refreshAllMenuItem,
            this.m_refreshAllSeparator,
            this.m_noneMenuItem,
            this.m_ignoreMenuItem,
            this.m_eraseMenuItem,
            this.m_classifyMenuItem,
            this.m_fixMenuItem,
            this.m_refreshSeparator,
            this.m_refreshMenuItem});
            this.m_validationTreeContextMenuStrip.Name = "m_validationTreeContextMenuStrip";
            resources.ApplyResources(this.m_validationTreeContextMenuStrip, "m_validationTreeContextMenuStrip");
            // 
            // m_openForEditingMenuItem
            // 
            this.m_openForEditingMenuItem.Name = "m_openForEditingMenuItem";
            resources.ApplyResources(this.m_openForEditingMenuItem, "m_openForEditingMenuItem");
            this.m_openForEditingMenuItem.Click += new System.EventHandler(this.m_openForEditingMenuItem_Click);
            // 
            // m_openForEditingSeparator
            // 
            this.m_openForEditingSeparator.Name = "m_openForEditingSeparator";
            resources.ApplyResources(this.m_openForEditingSeparator, "m_openForEditingSeparator");
            // 
            // m_expandAllMenuItem
            // 
            this.m_expandAllMenuItem.Name = "m_expandAllMenuItem";
            resources.ApplyResources(this.m_expandAllMenuItem, "m_expandAllMenuItem");
            this.m_expandAllMenuItem.Click += new System.EventHandler(this.m_expandAllMenuItem_Click);
            // 
            // m_collapseAllMenuItem
            // 
            this.m_collapseAllMenuItem.Name = "m_collapseAllMenuItem";
            resources.ApplyResources(this.m_collapseAllMenuItem, "m_collapseAllMenuItem");
            this.m_collapseAllMenuItem.Click += new System.EventHandler(this.m_collapseAllMenuItem_Click);
            // 
            // m_expandMenuItem
            // 
            this.m_expandMenuItem.Name = "m_expandMenuItem";
            resources.ApplyResources(this.m_expandMenuItem, "m_expandMenuItem");
            this.m_expandMenuItem.Click += new System.EventHandler(this.m_expandMenuItem_Click);
            // 
            // m_collapseMenuItem
            // 
            this.m_collapseMenuItem.Name = "m_collapseMenuItem";
            resources.ApplyResources(this.m_collapseMenuItem, "m_collapseMenuItem");
            this.m_collapseMenuItem.Click += new System.EventHandler(this.m_collapseMenuItem_Click);
            // 
            // m_collapseSeparator
            // 
            this.m_collapseSeparator.Name = "m_collapseSeparator";
            resources.ApplyResources(this.m_collapseSeparator, "m_collapseSeparator");
            // 
            // m_refreshAllMenuItem
            // 
            this.m_refreshAllMenuItem.Name = "m_refreshAllMenuItem";
            resources.ApplyResources(this.m_refreshAllMenuItem, "m_refreshAllMenuItem");
            this.m_refreshAllMenuItem.Click += new System.EventHandler(this.m_refreshAllMenuItem_Click);
            // 
            // m_refreshAllSeparator
            // 
            this.m_refreshAllSeparator.Name = "m_refreshAllSeparator";
            resources.ApplyResources(this.m_refreshAllSeparator, "m_refreshAllSeparator");
            // 
            // m_noneMenuItem
            // 
            this.m_noneMenuItem.Name = "m_noneMenuItem";
            resources.ApplyResources(this.m_noneMenuItem, "m_noneMenuItem");
            this.m_noneMenuItem.Click += new System.EventHandler(this.m_noneMenuItem_Click);
            // 
            // m_ignoreMenuItem
            // 
            this.m_ignoreMenuItem.Name = "m_ignoreMenuItem";
            resources.ApplyResources(this.m_ignoreMenuItem, "m_ignoreMenuItem");
            this.m_ignoreMenuItem.Click += new System.EventHandler(this.m_ignoreMenuItem_Click);
            // 
            // m_eraseMenuItem
            // 
            this.m_eraseMenuItem.Name = "m_eraseMenuItem";
            resources.ApplyResources(this.m_eraseMenuItem, "m_eraseMenuItem");
            this.m_eraseMenuItem.Click += new System.EventHandler(this.m_eraseMenuItem_Click);
            // 
            // m_classifyMenuItem
            // 
            this.m_classifyMenuItem.Name = "m_classifyMenuItem";
            resources.ApplyResources(this.m_classifyMenuItem, "m_classifyMenuItem");
            this.m_classifyMenuItem.Click += new System.EventHandler(this.m_classifyMenuItem_Click);
            // 
            // m_fixMenuItem
            // 
            this.m_fixMenuItem.Name = "m_fixMenuItem";
            resources.ApplyResources(this.m_fixMenuItem, "m_fixMenuItem");
            this.m_fixMenuItem.Click += new System.EventHandler(this.m_fixMenuItem_Click);
            // 
            // m_refreshSeparator
            // 
            this.m_refreshSeparator.Name = "m_refreshSeparator";
            resources.ApplyResources(this.m_refreshSeparator, "m_refreshSeparator");
            // 
            // m_refreshMenuItem
            // 
            this.m_refreshMenuItem.Name = "m_refreshMenuItem";
            resources.ApplyResources(this.m_refreshMenuItem, "m_refreshMenuItem");
            this.m_refreshMenuItem.Click += new System.EventHandler(this.m_refreshMenuItem_Click);
            // 
            // m_refreshToolTip
            // 
            this.m_refreshToolTip.AutoPopDelay = 5000;
            this.m_refreshToolTip.InitialDelay = 300;
            this.m_refreshToolTip.ReshowDelay = 300;
            this.m_refreshToolTip.ShowAlways = true;
            // 
            // m_splitContainer
            // 
            resources.ApplyResources(this.m_splitContainer, "m_splitContainer");
            this.m_splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.m_splitContainer.Name = "m_splitContainer";
            // 
            // m_splitContainer.Panel1
            // 
            this.m_splitContainer.Panel1.Controls.Add(this.m_chkHideIgnored);
            this.m_splitContainer.Panel1.Controls.Add(this.m_detailsCollapsibleButton);
            this.m_splitContainer.Panel1.Controls.Add(this.m_errorValidationTree);
            // 
            // m_splitContainer.Panel2
            // 
            this.m_splitContainer.Panel2.BackColor = System.Drawing.Color.Transparent;
            this.m_splitContainer.Panel2.Controls.Add(this.m_errorDetailsGrid);
            // 
            // m_chkHideIgnored
            // 
            resources.ApplyResources(this.m_chkHideIgnored, "m_chkHideIgnored");
            this.m_chkHideIgnored.Name = "m_chkHideIgnored";
            this.m_chkHideIgnored.UseVisualStyleBackColor = true;
            this.m_chkHideIgnored.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            this.m_chkHideIgnored.MouseHover += new System.EventHandler(this.m_chkHideIgnored_MouseHover);
            this.m_chkHideIgnored.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_chkHideIgnored_KeyDown);
            // 
            // m_detailsCollapsibleButton
            // 
            resources.ApplyResources(this.m_detailsCollapsibleButton, "m_detailsCollapsibleButton");
            this.m_detailsCollapsibleButton.Expanded = true;
            this.m_detailsCollapsibleButton.MinimumHeight = 0;
            this.m_detailsCollapsibleButton.Name = "m_detailsCollapsibleButton";
            this.m_detailsCollapsibleButton.Title = null;
            this.m_detailsCollapsibleButton.ToolTipStrings = null;
            this.m_detailsCollapsibleButton.ExpandStateChanged += new Autodesk.ProcessPower.PnIDDwgValidation.CollapsibleButton.ExpandedEventHandler(this.m_detailsCollapsibleButton_ExpandStateChanged);
            // 
            // m_errorValidationTree
            // 
            this.m_errorValidationTree.AllowDrag = false;
            resources.ApplyResources(this.m_errorValidationTree, "m_errorValidationTree");
            this.m_errorValidationTree.HideSelection = false;
            this.m_errorValidationTree.Name = "m_errorValidationTree";
            this.m_errorValidationTree.OverrideContextMenu = false;
            this.m_errorValidationTree.ShowNodeToolTips = true;
            this.m_errorValidationTree.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_errorValidationTree_MouseClick);
            this.m_errorValidationTree.MultipleSelectionAfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_errorValidationTree_MultipleSelectionAfterSelect);
            this.m_errorValidationTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_errorValidationTree_KeyDown);
            // 
            // m_errorDetailsGrid
            // 
            resources.ApplyResources(this.m_errorDetailsGrid, "m_errorDetailsGrid");
            this.m_errorDetailsGrid.BackColor = System.Drawing.Color.Transparent;
            this.m_errorDetailsGrid.Description = "";
            this.m_errorDetailsGrid.Name = "m_errorDetailsGrid";
            this.m_errorDetailsGrid.ParentControl = null;
            this.m_errorDetailsGrid.ErrorsRemovedEvent += new Autodesk.ProcessPower.PnIDDwgValidation.ErrorDetailsGrid.ErrorsRemovedHandler(this.m_errorDetailsGrid_ErrorsRemovedEvent);
            this.m_errorDetailsGrid.DetailItemSelectionChangedEvent += new Autodesk.ProcessPower.PnIDDwgValidation.ErrorDetailsGrid.DetailItemSelectionChangedHandler(this.m_errorDetailsGrid_DetailItemSelectionChangedEvent);
            this.m_errorDetailsGrid.RefreshIgnoredEvent += new Autodesk.ProcessPower.PnIDDwgValidation.ErrorDetailsGrid.RefreshIgnoredHandler(this.m_errorDetailsGrid_RefreshIgnoredEvent);
            this.m_errorDetailsGrid.ErrorsIgnoredEvent += new Autodesk.ProcessPower.PnIDDwgValidation.ErrorDetailsGrid.ErrorsIgnoredHandler(this.m_errorDetailsGrid_ErrorsIgnoredEvent);
            // 
            // m_refreshButton
            // 
            resources.ApplyResources(this.m_refreshButton, "m_refreshButton");
            this.m_refreshButton.Image = global::Autodesk.ProcessPower.PnIDDwgValidation.LocalResources.refreshBtn;
            this.m_refreshButton.Name = "m_refreshButton";
            this.m_refreshButton.Tag = "";
            this.m_refreshButton.UseVisualStyleBackColor = true;
            this.m_refreshButton.Click += new System.EventHandler(this.m_refreshButton_Click);
            this.m_refreshButton.MouseHover += new System.EventHandler(this.m_refreshButton_MouseHover);
            this.m_refreshButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            // 
            // m_exportButton
            // 
            resources.ApplyResources(this.m_exportButton, "m_exportButton");
            this.m_exportButton.Name = "m_exportButton";
            this.m_exportButton.Tag = "";
            this.m_exportButton.UseVisualStyleBackColor = true;
            this.m_exportButton.Click += new System.EventHandler(this.m_exportButton_Click);
            this.m_exportButton.MouseHover += new System.EventHandler(this.m_exportButton_MouseHover);
            this.m_exportButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            // 
            // m_exportToolTip
            // 
            this.m_exportToolTip.AutoPopDelay = 5000;
            this.m_exportToolTip.InitialDelay = 300;
            this.m_exportToolTip.ReshowDelay = 300;
            this.m_exportToolTip.ShowAlways = true;
            // 
            // m_valSettingButton
            // 
            resources.ApplyResources(this.m_valSettingButton, "m_valSettingButton");
            this.m_valSettingButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_valSettingButton.Image = global::Autodesk.ProcessPower.PnIDDwgValidation.LocalResources.valSettingBtn;
            this.m_valSettingButton.Name = "m_valSettingButton";
            this.m_valSettingButton.UseVisualStyleBackColor = true;
            this.m_valSettingButton.Click += new System.EventHandler(this.m_valSettingButton_Click);
            this.m_valSettingButton.MouseHover += new System.EventHandler(this.m_valSettingButton_MouseHover);
            this.m_valSettingButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            // 
            // m_valSettingTip
            // 
            this.m_valSettingTip.AutoPopDelay = 5000;
            this.m_valSettingTip.InitialDelay = 300;
            this.m_valSettingTip.ReshowDelay = 300;
            this.m_valSettingTip.ShowAlways = true;
            // 
            // ReportSummaryESW
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_splitContainer);
            this.Controls.Add(this.m_refreshButton);
            this.Controls.Add(this.m_exportButton);
            this.Controls.Add(this.m_valSettingButton);
            this.Controls.Add(this.m_errorValidationLabel);
            this.Name = "ReportSummaryESW";
            this.Load += new System.EventHandler(this.ReportSummaryESW_Load);
            this.Resize += new System.EventHandler(this.ReportSummaryESW_Resize);
            this.SizeChanged += new System.EventHandler(this.ReportSummaryESW_SizeChanged);
            this.m_validationTreeContextMenuStrip.ResumeLayout(false);
            this.m_splitContainer.Panel1.ResumeLayout(false);
            this.m_splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_splitContainer)).EndInit();
            this.m_splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Its TreeNodes carry RSNodeTag objects in Tag and their guids in Name.
        /// </summary>
        private MultiSelectTreeView m_errorValidationTree;
        private Label m_errorValidationLabel;
        private CollapsibleButton m_detailsCollapsibleButton;
        /// <summary>
        /// Raises the removed, ignored, refresh-ignored and selection-changed events handled above.
        /// </summary>
        private ErrorDetailsGrid m_errorDetailsGrid;
        private ContextMenuStrip m_validationTreeContextMenuStrip;
        private ToolStripMenuItem m_expandAllMenuItem;
        private ToolStripMenuItem m_collapseAllMenuItem;
        private ToolStripSeparator m_collapseSeparator;
        private ToolStripMenuItem m_expandMenuItem;
        private ToolStripMenuItem m_collapseMenuItem;
        private ToolStripMenuItem m_refreshAllMenuItem;
        private ToolStripSeparator m_refreshAllSeparator;
        private ToolStripMenuItem m_noneMenuItem;
        private ToolStripMenuItem m_fixMenuItem;
        private ToolStripMenuItem m_eraseMenuItem;
        private ToolStripMenuItem m_ignoreMenuItem;
        private ToolStripSeparator m_openForEditingSeparator;
        private ToolStripMenuItem m_openForEditingMenuItem;
        private ToolStripMenuItem m_classifyMenuItem;
        private ToolTip m_refreshToolTip;
        private SplitContainer m_splitContainer;
        private Button m_refreshButton;
        private Button m_exportButton;
        private ToolStripSeparator m_refreshSeparator;
        private ToolStripMenuItem m_refreshMenuItem;
        private ToolTip m_checkBoxTip;
        private Button m_valSettingButton;
        private CheckBox m_chkHideIgnored;
        private ToolTip m_valSettingTip;
        private ToolTip m_exportToolTip;

        #endregion

        /// <summary>
        /// Keeps the tree structure. One root has drawing nodes beneath it, and each drawing has
        /// rule nodes followed by at most one Ignored node, which holds its own rule nodes; error
        /// nodes are leaves under rule nodes. Every node's Tag is an RSNodeTag whose Guid is stored
        /// in TreeNode.Name, so Nodes.Find by guid locates nodes. Tags look errors up in the
        /// validation manager on demand and do not hold them.
        /// </summary>
        private class RSNodeManager
        {
            #region Construct and init
            public RSNodeManager(MultiSelectTreeView treeView, AcPpValidationManager validationMgr)
            {
                this.treeView = treeView;
                this.validationMgr = validationMgr;
            }
            #endregion

            #region Public methods
            public TreeNode SelectedNode
            {
                get
                {
                    MultiSelectTreeView tv = this.TreeView;
                    // Returns the tree's primary selected node; the setter assigns it directly.
                    TreeNode selectedNode = tv.SelectedNode;
                    if (selectedNode != null)
                    {
                        ArrayList selectedNodes = tv.SelectedNodes;
                    }
                    return selectedNode;
                }
                set
                {
                    this.TreeView.SelectedNode = value;
                }
            }

            public int SelectedNodeCount
            {
                get
                {
                    return this.TreeView.SelectedNodes.Count;
                }
            }

            /// <summary>
            /// generic node DwgPrune
            /// </summary>
            /// <param name="errorGuid"></param>
            public void DeleteErrorNode(String errorGuid)
            {
                // Searches the whole tree for nodes named with the guid and deletes every match.
                // Root and Ignored node names carry a prefix, so error guids never match them.
                TreeNode[] errorNodes = this.TreeView.Nodes.Find(errorGuid, true);
                if (errorNodes.Length > 0)
                {
                    this.DeleteNodes(errorNodes);
                }
            }

            public void DeleteNodes(ICollection<TreeNode> nodes)
            {
                // The input must also implement the non-generic ICollection, as lists and arrays
                // do. Otherwise the cast yields null and the ArrayList constructor throws.
                ArrayList d_nodes = new ArrayList(nodes as ICollection);
                this.TreeView.DeleteNodes(d_nodes);
            }

            /// <summary>
            /// Removes nodes one by one with TreeNode.Remove, bypassing the tree view's
            /// DeleteNodes; used to drop Ignored subtrees.
            /// </summary>
            public void DeleteNodesNoPruning(ICollection<TreeNode> nodes)
            {
                foreach (TreeNode t_node in nodes)
                {
                    t_node.Remove();
                }
            }

            /// <summary>
            /// Copies the tree's untyped selection list into a typed list and keeps its order.
            /// </summary>
            public IList<TreeNode> GetSelectedNodeCollection()
            {
                MultiSelectTreeView tv = TreeView;

                ArrayList selectedNodes = tv.SelectedNodes;

                List<TreeNode> nodes = new List<TreeNode>();
                foreach (object obj in selectedNodes)
                {
                    nodes.Add(obj as TreeNode);
                }
                return nodes;
            }

            /// <summary>
            /// Walks the drawing tags and collects each one's error nodes, normal ones first and
            /// then those under its Ignored node. Requires RootTag to be set.
            /// </summary>
            public List<TreeNode> GetAllErrorNodes()
            {
                List<TreeNode> allErrorNodes = new List<TreeNode>();
                IList<RSDrawingTag> dTags = this.RootTag.GetDrawingTags();

                foreach (RSDrawingTag dt in dTags)
                {
                    foreach (RSErrorTag et in dt.GetErrorTags())
                    {
                        allErrorNodes.Add(et.Node);
                    }
                }

                return allErrorNodes;
            }




            /// <summary>
            /// Node kinds are told apart only by the type of their Tag. These tests throw on a null
            /// node, except IsIgnoredNodeStatic.
            /// </summary>
            public bool IsDrawingNode(TreeNode node)
            {
                return node.Tag is RSDrawingTag;
            }

            public bool IsErrorNode(TreeNode node)
            {
                return node.Tag is RSErrorTag;
            }

            public bool IsIgnoredNode(TreeNode node)
            {
                return IsIgnoredNodeStatic(node);
            }

            public static bool IsIgnoredNodeStatic(TreeNode node)
            {
                return node != null && node.Tag is RSIgnoredTag;
            }

            public bool IsRootNode(TreeNode tnode)
            {
                return tnode.Tag is RSRootTag;
            }

            public bool IsRuleNode(TreeNode node)
            {
                return node.Tag is RSRuleTag;
            }

            /// <summary>
            /// Each tag kind picks its own grid view: global details for the root, drawing, rule or
            /// ignored summaries, or the details of all selected errors.
            /// </summary>
            public void NodeDisplayDetails(TreeNode tn, ErrorDetailsGrid edg, ICollection<TreeNode> selected)
            {
                RSNodeTag tag = tn.Tag as RSNodeTag;
                tag.DisplayDetails(edg, selected);
            }

            /// <summary>
            /// get the current error type and description to show in a tooltip
            /// </summary>
            /// <param name="tn"></param>
            /// <returns></returns>
            public ValidationDetail GetErrorNodeDetails(TreeNode tn)
            {
                // Returns the first detail whose Field equals the error-type label, compared
                // case-insensitively. Any failure, a non-error node or a missing detail gives
                // null.
                if (IsErrorNode(tn))
                {
                    try
                    {
                        BaseValidationError bvError = ((tn.Tag as RSErrorTag).GetValidationError() as BaseValidationError);
                        LinkedList<ValidationDetail> oDetailList = new LinkedList<ValidationDetail>();

                        try
                        {
                            bvError.TryGetDetails(oDetailList);
                        }
                        catch
                        { }

                        foreach (ValidationDetail details in oDetailList)
                        {
                            if (String.Compare(details.Field, LocalResources.IDS_ERROR_TYPE, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                return details;
                            }
                        }
                    }
                    catch { }
                }
                return null;
            }

            /// <summary>
            /// get the current error action for the node
            /// </summary>           
            /// <param name="tn"></param>
            /// <returns></returns>
            public string GetErrorActionDisplayName(TreeNode tn)
            {
                // Derives the action from the error's current status and its fixed-action text,
                // and returns that action's display name. Non-error nodes and errors missing from
                // the collection give an empty string.
                if (IsErrorNode(tn))
                {
                    BaseValidationError bvError = ((tn.Tag as RSErrorTag).GetValidationError() as BaseValidationError);
                    if (bvError != null)
                    {
                        ValidationAction vAction = new ValidationAction(ValidationErrorManager.GetCorrespondingActionCode(bvError.Status), bvError.GetValidationError().FixedActionDisplayString);
                        return vAction.DisplayName;
                    }
                }
                return String.Empty;
            }

            /// <summary>
            /// Reads the live flag from the error collection rather than the node's icon; the error
            /// must still be in the collection.
            /// </summary>
            public bool NodeErrorIsIgnored(TreeNode tn)
            {
                return (tn.Tag as RSErrorTag).GetIsIgnored();
            }

            /// <summary>
            /// Null unless the node is an error node owned by a drawing tag. Every error tag built
            /// in this class gets a drawing tag as owner.
            /// </summary>
            public DrawingError NodeGetDrawingError(TreeNode tn)
            {
                RSErrorTag et = tn.Tag as RSErrorTag;
                if (et == null)
                    return null;

                RSNodeTag ownerTag = et.OwnerTag;
                if (ownerTag == null)
                    return null;

                if (!(ownerTag is RSDrawingTag))
                    return null;

                return et.GetDrawingError();
            }

            /// <summary>
            /// Returns the drawing nodes in tree order.
            /// </summary>
            public ICollection<TreeNode> NodeGetDrawingNodes()
            {
                List<TreeNode> drawingNodes = new List<TreeNode>();
                IList<RSDrawingTag> tags = this.RootTag.GetDrawingTags();

                foreach (RSDrawingTag tag in tags)
                {
                    drawingNodes.Add(tag.Node);
                }

                return drawingNodes;
            }

            /// <summary>
            /// Delegates to the tag. The root gives none, a drawing gives all its errors including
            /// ignored ones, an Ignored or rule node gives those beneath it, and an error node
            /// gives itself.
            /// </summary>
            public ICollection<TreeNode> NodeGetErrorNodes(TreeNode tn)
            {
                List<TreeNode> errorNodes = new List<TreeNode>();
                ICollection<RSErrorTag> tags = (tn.Tag as RSNodeTag).GetErrorTags();

                foreach (RSErrorTag tag in tags)
                {
                    errorNodes.Add(tag.Node);
                }

                return errorNodes;
            }

            public string NodeGetGuid(TreeNode tn)
            {
                return (tn.Tag as RSNodeTag).Guid;
            }

            /// <summary>
            /// Returns the logical owner's node, which for errors and rule nodes is the drawing
            /// node rather than the tree parent.
            /// </summary>
            public TreeNode NodeGetOwner(TreeNode node)
            {
                RSNodeTag ownerTag = (node.Tag as RSNodeTag).OwnerTag;
                return ownerTag != null ? ownerTag.Node : null;
            }

            /// <summary>
            /// Return ProjectFile if node is a DrawingNode, 
            /// or its child which como from DrawingNode
            /// </summary>
            /// <param name="node"></param>
            /// <returns></returns>
            public PnPProjectDrawing NodeGetProjectDrawing(TreeNode node)
            {
                // A drawing node answers with its own drawing. Other nodes answer through their
                // owner tag, which is a drawing for rule, error and Ignored nodes. The root has no
                // owner and yields null.
                RSDrawingTag drawingTag = node.Tag as RSDrawingTag;
                if (drawingTag == null)
                {
                    RSNodeTag ownerTag = (node.Tag as RSNodeTag).OwnerTag;
                    if (ownerTag != null)
                        drawingTag = ownerTag as RSDrawingTag;
                }
                if (drawingTag == null)
                    return null;

                return drawingTag.GetProjectDrawing();

            }

            /// <summary>
            /// Error nodes return the error's RuleGuid, while rule nodes return the group rule guid
            /// they are keyed by. Other nodes return an empty string.
            /// </summary>
            public string NodeGetRuleGuid(TreeNode node)
            {
                string ruleGuid = string.Empty;
                DrawingError de = NodeGetDrawingError(node);
                if (de != null)
                {
                    ruleGuid = de.RuleGuid;
                }
                else if (IsRuleNode(node))
                {
                    ruleGuid = NodeGetGuid(node);
                }
                return ruleGuid;
            }

            /// <summary>
            /// Root and drawing nodes allow refresh, error and Ignored nodes do not, and rule nodes
            /// do unless they sit under an Ignored node.
            /// </summary>
            public bool NodeIsRefreshAllowed(TreeNode tn)
            {
                RSNodeTag tag = tn.Tag as RSNodeTag;
                return tag.IsRefreshAllowed;
            }

            /// <summary>
            /// Only drawing and rule nodes can be rebuilt; the result tells the caller whether
            /// anything was rebuilt.
            /// </summary>
            public bool RebuildNode(TreeNode node, bool isShowingIgnored)
            {
                RSDrawingTag drawingTag = node.Tag as RSDrawingTag;
                if (drawingTag != null)
                {
                    drawingTag.Rebuild(isShowingIgnored);
                    return true;
                }

                RSRuleTag ruleTag = node.Tag as RSRuleTag;
                if (ruleTag != null)
                {
                    ruleTag.Rebuild(isShowingIgnored);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Clears the nodes and the selection, makes a new root tag, adds its node and fills it
            /// from the error collection. The root is expanded and selected, and the rule nodes
            /// under every drawing are expanded. Only the first drawing node itself is expanded, so
            /// the other drawings show collapsed.
            /// </summary>
            public void RebuildRoot(bool isShowingIgnored)
            {
                MultiSelectTreeView t = this.TreeView;
                t.Nodes.Clear();

                t.SelectedNode = null;
                t.SelectedNodes.Clear();

                // RootTag must be assigned before RootNode is read, because that property goes
                // through it.
                RSRootTag rt = new RSRootTag(this);
                this.RootTag = rt;
                TreeNode node = this.RootNode;
                t.Nodes.Add(node);
                rt.Rebuild(isShowingIgnored);
                node.Expand();

                this.SelectNode(node);

                TreeNodeCollection nc0 = node.Nodes;
                if (nc0.Count == 0)
                    return;

                foreach (TreeNode n in nc0)
                {
                    foreach (TreeNode nID in n.Nodes)
                    {
                        if (nID.Tag is RSIgnoredTag)
                        {
                            continue;
                        }
                        else
                        {
                            nID.Expand();
                        }
                    }
                }

                nc0[0].Expand();
            }

            /// <summary>
            /// Returns the new error node, or null when the error is not shown.
            /// </summary>
            public TreeNode RootAddError(IAcPpValidationError error, bool isShowingIgnored)
            {
                return this.RootTag.AddError(error, isShowingIgnored);
            }

            /// <summary>
            /// Guids without a node are skipped. Each guid scans all error nodes, so the cost grows
            /// with the number of guids times the number of errors.
            /// </summary>
            public ICollection<TreeNode> RootGetMatchingErrorNodes(StringCollection errorGuids)
            {
                List<TreeNode> nodes = new List<TreeNode>();

                foreach (string guid in errorGuids)
                {
                    TreeNode node = this.RootGetMatchingErrorNode(guid);
                    if (node != null)
                    {
                        nodes.Add(node);
                    }
                }
                return nodes;
            }

            public TreeNode RootGetMatchingErrorNode(string errorGuid)
            {
                IList<RSDrawingTag> tags = this.RootTag.GetDrawingTags();
                foreach (RSDrawingTag tag in tags)
                {
                    ICollection<RSErrorTag> errorTags = tag.GetErrorTags();
                    foreach (RSErrorTag errorTag in errorTags)
                    {
                        if (errorGuid.Equals(errorTag.Guid))
                        {
                            return errorTag.Node;
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Relies on the Ignored node always being the last child of its drawing node.
            /// </summary>
            public ICollection<TreeNode> RootGetIgnoredNodes()
            {
                List<TreeNode> nodes = new List<TreeNode>();
                IList<RSDrawingTag> tags = this.RootTag.GetDrawingTags();

                foreach (RSDrawingTag tag in tags)
                {
                    RSIgnoredTag ignoredTag = tag.GetIgnoredTag();
                    if (ignoredTag != null)
                    {
                        nodes.Add(ignoredTag.Node);
                    }
                }

                return nodes;
            }

            /// <summary>
            /// Replaces the tree's selection with exactly these nodes.
            /// </summary>
            public void SelectNodes(ICollection<TreeNode> nodes)
            {
                ArrayList nodesToSelect = new ArrayList();
                TreeNode[] a = new TreeNode[nodes.Count];
                nodes.CopyTo(a, 0);
                nodesToSelect.AddRange(a);
                this.TreeView.SelectNodes(nodesToSelect);
            }

            public void SelectNode(TreeNode node)
            {
                ArrayList nodesToSelect = new ArrayList();
                nodesToSelect.Add(node);

                this.TreeView.SelectNodes(nodesToSelect);
            }


            /// <summary>
            /// Control.Update repaints invalidated areas immediately.
            /// </summary>
            public void TreeViewUpdate()
            {
                this.TreeView.Update();
            }

            #endregion

            #region Nested classes

            /// <summary>
            /// Nested class RSNodeTag
            /// </summary>
            private abstract class RSNodeTag : IAcPpValidationGuidItem
            {
                /// <summary>
                /// Each tag creates its own TreeNode and points that node's Tag back at itself, so
                /// tags and nodes pair one to one.
                /// </summary>
                public RSNodeTag(RSNodeManager nmgr)
                {
                    this.NodeManager = nmgr;

                    TreeNode node = new TreeNode();
                    this.Node = node;
                    node.Tag = this;
                }

                /// <summary>
                /// Guid string
                /// </summary>
                public string Guid
                {
                    // Stored as the node's Name, which is the key TreeNodeCollection.Find matches.
                    get
                    {
                        return this.Node.Name;
                    }
                    set
                    {
                        this.Node.Name = value;
                    }
                }

                public abstract void DisplayDetails(ErrorDetailsGrid edg, ICollection<TreeNode> selected);

                public abstract ICollection<RSErrorTag> GetErrorTags();

                /// <summary>
                /// Is refresh allowed
                /// </summary>
                public virtual bool IsRefreshAllowed
                {
                    // Error and Ignored tags override this to false, and rule tags override it
                    // depending on their parent.
                    get
                    {
                        return true;
                    }
                }

                /// <summary>
                /// Node
                /// </summary>
                public TreeNode Node
                {
                    get;
                    set;
                }

                /// <summary>
                /// Node Manager
                /// </summary>
                public RSNodeManager NodeManager
                {
                    get;
                    set;
                }

                /// <summary>
                ///  Parent tag
                /// </summary>
                public RSNodeTag OwnerTag
                {
                    // Logical owner, set to the drawing tag for rule, error and Ignored tags. It
                    // differs from the tree parent: an error's parent is its rule node.
                    get;
                    set;
                }

                public RSNodeTag ParentTag
                {
                    get
                    {
                        // Throws for the root, whose node has no parent.
                        return this.Node.Parent.Tag as RSNodeTag;
                    }
                }

                /// <summary>
                /// Searches direct children only, by node name. The same rule can therefore have
                /// one node in the normal list and another under the Ignored node.
                /// </summary>
                protected RSRuleTag GetRuleTag(string guid)
                {
                    TreeNode[] nodes = this.Node.Nodes.Find(guid, false);
                    return nodes.Length != 0 ? nodes[0].Tag as RSRuleTag : null;
                }
            }
            /// <summary>
            /// Drawing Tag
            /// </summary>
            private class RSDrawingTag : RSNodeTag
            {
                /// <summary>
                /// Refreshed from the owning project by GetProjectDrawing; null when the lookup
                /// found no drawing.
                /// </summary>
                private PnPProjectDrawing m_ppdwg;

                /// <summary>
                /// Constructs a Drawing Tag
                /// </summary>
                /// <param name="nmgr"></param>
                /// <param name="drawingGuid"></param>
                public RSDrawingTag(RSNodeManager nmgr, String drawingGuid) : base(nmgr)
                {
                    // When no drawing is found, the node shows DrawingGuid(guid), and
                    // RefreshStatus leaves that text alone.
                    PnPProjectDrawing ppDwg = ValidationUtils.GetProjectDrawingFromDrawingGuid(drawingGuid);
                    if (ppDwg != null)
                    {
                        Project project = ppDwg.OwnerProject;
                        // Prevent refreshing the errors from an old project object.
                        ppDwg = project.GetDwgFile(ppDwg.Guid);
                    }
                    m_ppdwg = ppDwg;
                    this.Guid = drawingGuid;
                    if (m_ppdwg == null)
                    {
                        this.Node.Text = "DrawingGuid(" + this.Guid + ")";
                    }
                    else
                        this.Node.Text = ValidationUtils.GetDrawingNameForDisplay(ppDwg);
                    this.RefreshStatus();
                }

                /// <summary>
                /// Shows a summary of every error recorded for this drawing, with no filter.
                /// </summary>
                public override void DisplayDetails(ErrorDetailsGrid edg, ICollection<TreeNode> selected)
                {
                    AcPpValidationErrorCollection drawingErrors = this.NodeManager.ValidationManager.Errors.GetDrawingErrors(this.Guid);

                    ValidationSummary summary = new ValidationSummary(drawingErrors, null);

                    edg.DisplayDwgDetails(summary);
                }

                /// <summary>
                /// Collects errors from the rule children and from the Ignored node and skips other
                /// child kinds.
                /// </summary>
                public override ICollection<RSErrorTag> GetErrorTags()
                {
                    List<RSErrorTag> errorTags = new List<RSErrorTag>();

                    foreach (TreeNode node in this.Node.Nodes)
                    {
                        RSIgnoredTag ignoredTag = node.Tag as RSIgnoredTag;
                        if (ignoredTag != null)
                        {
                            errorTags.AddRange(ignoredTag.GetErrorTags());
                        }
                        else
                        {
                            RSRuleTag ruleTag = node.Tag as RSRuleTag;
                            if (ruleTag != null)
                            {
                                errorTags.AddRange(ruleTag.GetErrorTags());
                            }
                        }
                    }

                    return errorTags;
                }

                /// <summary>
                /// Only the last child is checked.
                /// </summary>
                public RSIgnoredTag GetIgnoredTag()
                {
                    int nodes = this.Node.Nodes.Count;
                    if (nodes == 0)
                    {
                        return null;
                    }

                    TreeNode lastNode = this.Node.Nodes[nodes - 1];
                    return lastNode.Tag as RSIgnoredTag;
                }

                /// <summary>
                /// Get the Project Drawing with refreshing
                /// </summary>
                /// <returns></returns>
                public PnPProjectDrawing GetProjectDrawing()
                {
                    // Fetches the drawing again by guid while its project is loaded, and keeps the
                    // old object if that lookup fails.
                    if (m_ppdwg != null)
                    {
                        PnPProjectDrawing ppDwg = m_ppdwg;
                        Project project = ppDwg.OwnerProject;
                        if (project.Isloaded())
                        {
                            ppDwg = project.GetDwgFile(ppDwg.Guid);
                            if (ppDwg != null)
                            {
                                m_ppdwg = ppDwg;
                            }
                        }
                    }
                    return m_ppdwg;
                }

                /// <summary>
                /// Rebuilds from scratch. An error is shown when ignored errors are shown or the
                /// error is not ignored, and only when its group rule is enabled. With ignored
                /// errors hidden, every error must be a BaseValidationError for the IsIgnored test
                /// to work.
                /// </summary>
                public void Rebuild(bool isShowingIgnored)
                {
                    this.Node.Nodes.Clear();
                    RSNodeManager nmgr = this.NodeManager;
                    AcPpValidationManager vMgr = nmgr.ValidationManager;
                    AcPpValidationErrorCollection drawingErrors = vMgr.Errors.GetDrawingErrors(this.Guid);
                    StringCollection oEnableRuleGuids = vMgr.Settings.EnabledRuleGuids;

                    foreach (IAcPpValidationError error in drawingErrors)
                    {
                        if (isShowingIgnored || !((error as BaseValidationError).IsIgnored))
                        {
                            if (oEnableRuleGuids.Contains(error.GroupRuleGuid))
                            {
                                RSErrorTag errorTag = new RSErrorTag(nmgr, error, this);
                                this.AddErrorTag(errorTag);
                            }
                        }
                    }
                    this.RefreshStatus();
                }

                /// <summary>
                /// A read-only drawing gets an italic font, a read-only suffix on its name and the
                /// DwgReadonly icon. Other drawings get the regular font, the plain name and the
                /// Dwg icon. Nothing changes when the drawing cannot be resolved.
                /// </summary>
                public void RefreshStatus()
                {
                    PnPProjectDrawing file = this.GetProjectDrawing();
                    if (file == null)
                        return;

                    TreeNode node = this.Node;
                    MultiSelectTreeView tv = this.NodeManager.TreeView;
                    string name = ValidationUtils.GetDrawingNameForDisplay(file);
                    Font font = null;
                    // IsPnPDwgReadOnly can upgrade an open document to read-write as part of this
                    // test.
                    if (this.IsPnPDwgReadOnly(file))
                    {
                        font = new Font(node.NodeFont == null ? tv.Font : node.NodeFont, FontStyle.Italic);
                        node.Text = name + LocalResources.IDS_READONLY;
                        node.ImageKey = "DwgReadonly";
                    }
                    else
                    {
                        font = new Font(tv.Font, FontStyle.Regular);
                        node.Text = name;
                        node.ImageKey = "Dwg";
                    }

                    node.NodeFont = font;
                    node.SelectedImageKey = node.ImageKey;
                }

                /// <summary>
                /// Ignored errors go to the single Ignored node, which is created and appended on
                /// first use. Other errors go to the rule node for their group rule, created when
                /// missing. A new rule node is appended, or, when an Ignored node exists, inserted
                /// at one less than the Ignored node's index. Example: children [R1, Ignored] get
                /// the new node at 0, giving [New, R1, Ignored].
                /// </summary>
                public void AddErrorTag(RSErrorTag et)
                {
                    RSNodeManager nmgr = this.NodeManager;
                    TreeNodeCollection node_collect = this.Node.Nodes;

                    if (et.GetIsIgnored())
                    {
                        // some or all of the child nodes are ignored; all grouped in one big ole "Ignored" tree.
                        RSIgnoredTag ignoredTag = this.GetIgnoredTag();
                        if (ignoredTag == null)
                        {
                            ignoredTag = new RSIgnoredTag(nmgr, this);
                            node_collect.Add(ignoredTag.Node);
                        }

                        ignoredTag.AddErrorTag(et);
                        return;
                    }

                    IAcPpValidationError error = et.GetValidationError();

                    RSRuleTag ruleTag = this.GetRuleTag(error.GroupRuleGuid);
                    if (ruleTag == null)
                    {
                        ruleTag = new RSRuleTag(nmgr, error.GroupRuleGuid, error.Name, this);

                        // get the node and put it in the tree.
                        TreeNode ruleNode = ruleTag.Node;
                        RSIgnoredTag it = this.GetIgnoredTag();
                        if (it == null)
                        {
                            node_collect.Add(ruleNode);
                        }
                        else
                        {
                            node_collect.Insert(it.Node.Index - 1, ruleNode);
                        }
                    }

                    // whether we added it or not, we add this error node to the rule node
                    ruleTag.Node.Nodes.Add(et.Node);
                }

                /// <summary>
                /// Finds an open document for the drawing's path; a writable document means not
                /// read-only, and a document listed in the read-only file map means read-only.
                /// Otherwise the file is opened for read-write: failure means read-only, and
                /// success leads to UpgradeDocOpenAndTitle, whose failure also means read-only. A
                /// drawing not open in any document is not read-only.
                /// </summary>
                private bool IsPnPDwgReadOnly(PnPProjectDrawing file)
                {
                    DocumentCollection dm = Application.DocumentManager;
                    foreach (Document document in dm)
                    {
                        if (String.Compare(document.Name, file.ResolvedFilePath, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            //if the document is not readonly, we can return false directly
                            if (!document.IsReadOnly)
                            {
                                return false;
                            }
                            //some readonly drawings are opened in window for readonly
                            if (ValidationUtils.OpenReadOnlyFileMap.Contains(file.ResolvedFilePath))
                            {
                                return true;
                            }
                            //some readonly drawings are opened in window for read/write
                            //We need to test the file open in read/write, if is readonly, it will throw an exception
                            bool isSomeOneOpenning = false;
                            try
                            {
                                FileStream opened = new FileStream(file.ResolvedFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                                opened.Close();
                                isSomeOneOpenning = false;
                            }
                            catch
                            {
                                isSomeOneOpenning = true;
                                return true;
                            }
                            //if the file is not opened
                            //We need to make sure it not locked by others
                            if (!isSomeOneOpenning)
                            {
                                try
                                {
                                    CommonUIUtils.UpgradeDocOpenAndTitle(document);
                                }
                                catch
                                {
                                    return true;
                                }
                                return false;
                            }
                        }
                    }
                    return false;
                }
            }
            /// <summary>
            /// Error Tag
            /// </summary>
            private class RSErrorTag : RSNodeTag
            {
                /// <summary>
                /// The node text is the error's display name. The icon is fixed at creation to
                /// IgnoredError or Error, and both image keys are set alike.
                /// </summary>
                public RSErrorTag(RSNodeManager nmgr, IAcPpValidationError error, RSNodeTag ownerTag) : base(nmgr)
                {
                    this.Guid = error.Guid;
                    this.OwnerTag = ownerTag;

                    TreeNode node = this.Node;
                    node.Text = (error as BaseValidationError).DisplayName;
                    node.ImageKey = node.SelectedImageKey = "Error";

                    if ((error as BaseValidationError).IsIgnored)
                    {
                        node.SelectedImageKey = "IgnoredError";
                    }
                    node.ImageKey = node.SelectedImageKey;

                }

                public override bool IsRefreshAllowed
                {
                    get
                    {
                        return false;
                    }
                }

                /// <summary>
                /// Shows details for the guids of all selected nodes, so in a mixed selection
                /// drawing or rule guids are passed along too.
                /// </summary>
                public override void DisplayDetails(ErrorDetailsGrid edg, ICollection<TreeNode> selected)
                {
                    StringCollection errorGuids = new StringCollection();

                    foreach (TreeNode node in selected)
                    {
                        errorGuids.Add((node.Tag as RSNodeTag).Guid);
                    }

                    edg.DisplayErrorDetails(errorGuids);
                }

                public DrawingError GetDrawingError()
                {
                    return this.GetValidationError() as DrawingError;
                }

                public override ICollection<RSErrorTag> GetErrorTags()
                {
                    return new List<RSErrorTag> { this };
                }

                /// <summary>
                /// Requires the error to still be in the collection.
                /// </summary>
                public bool GetIsIgnored()
                {
                    return (this.GetValidationError() as BaseValidationError).IsIgnored;
                }

                /// <summary>
                /// Looks the error up by guid on every call; a node whose guid has left the
                /// collection yields null.
                /// </summary>
                public IAcPpValidationError GetValidationError()
                {
                    IAcPpValidationError error;
                    return this.NodeManager.ValidationManager.Errors.TryGetGuid(this.Guid, out error) ? error : null;
                }
            }
            /// <summary>
            /// Ignore Tag, concrete ignored errors
            /// </summary>
            private class RSIgnoredTag : RSNodeTag
            {
                /// <summary>
                /// A fresh guid with a prefix keeps the name unique and different from any error,
                /// rule or drawing guid.
                /// </summary>
                public RSIgnoredTag(RSNodeManager nmgr, RSNodeTag ownerTag) : base(nmgr)
                {
                    this.Guid = "Ignored." + System.Guid.NewGuid().ToString();
                    this.OwnerTag = ownerTag;
                    TreeNode y = this.Node;
                    y.ImageKey = y.SelectedImageKey = "Type";
                    y.Text = LocalResources.IDS_ERROR_MARKED_AS_IGNORED;
                }

                public override bool IsRefreshAllowed
                {
                    get
                    {
                        return false;
                    }
                }

                /// <summary>
                /// Groups ignored errors by group rule inside the Ignored node. The owner of a new
                /// rule tag is the drawing, not this Ignored tag.
                /// </summary>
                public void AddErrorTag(RSErrorTag et)
                {
                    RSNodeManager nmgr = this.NodeManager;
                    IAcPpValidationError oError = et.GetValidationError() as IAcPpValidationError;

                    // get the rule that explains this error; all ignored rules are grouped together to save space
                    RSRuleTag ruleTag = this.GetRuleTag(oError.GroupRuleGuid);
                    if (ruleTag == null)
                    {
                        ruleTag = new RSRuleTag(nmgr, oError.GroupRuleGuid, oError.Name, this.OwnerTag);
                        this.Node.Nodes.Add(ruleTag.Node);
                    }

                    ruleTag.Node.Nodes.Add(et.Node);
                }

                /// <summary>
                /// Passes all of the drawing's errors; selecting the ignored ones is left to
                /// DisplayIgnoredDetails.
                /// </summary>
                public override void DisplayDetails(ErrorDetailsGrid edg, ICollection<TreeNode> selected)
                {
                    String drawingGuid = this.OwnerTag.Guid; // should be DrawingTag!

                    AcPpValidationManager vManager = this.NodeManager.ValidationManager;
                    AcPpValidationErrorCollection drawingErrors = vManager.Errors.GetDrawingErrors(drawingGuid);
                    ValidationSummary summary = new ValidationSummary(drawingErrors, null);
                    edg.DisplayIgnoredDetails(summary);
                }

                /// <summary>
                /// Collects errors from its rule children.
                /// </summary>
                public override ICollection<RSErrorTag> GetErrorTags()
                {
                    List<RSErrorTag> errorTags = new List<RSErrorTag>();

                    foreach (object o2 in this.Node.Nodes)
                    {
                        RSRuleTag ruleTag = (o2 as TreeNode).Tag as RSRuleTag;
                        if (ruleTag != null)
                        {
                            errorTags.AddRange(ruleTag.GetErrorTags());
                        }
                    }

                    return errorTags;
                }
            }
            /// <summary>
            /// Root Tag
            /// </summary>
            private class RSRootTag : RSNodeTag
            {
                /// <summary>
                /// The prefixed fresh guid keeps the root's name from matching any error or drawing
                /// guid.
                /// </summary>
                public RSRootTag(RSNodeManager nmgr) : base(nmgr)
                {
                    this.Guid = "Root." + System.Guid.NewGuid().ToString();

                    TreeNode y = this.Node;
                    y.ImageKey = y.SelectedImageKey = "Root";
                    y.Text = LocalResources.IDS_VALIDATION_TREE_ROOT;
                }

                /// <summary>
                /// Returns null for an error that is not a BaseValidationError or a DrawingError,
                /// or that is ignored while ignored errors are hidden. Finds the drawing node with
                /// EqualStrings on the guid, creates and appends one when missing, and then files
                /// the error. Unlike RSDrawingTag.Rebuild, it does not check the rule against the
                /// enabled list.
                /// </summary>
                public TreeNode AddError(IAcPpValidationError error, bool isShowingIgnored)
                {
                    BaseValidationError bError = (error as BaseValidationError);
                    if (bError == null)
                        return null;

                    if (!isShowingIgnored && bError.IsIgnored)
                    {
                        return null;
                    }

                    DrawingError de = (error as DrawingError);
                    if (de == null)
                        return null;
                    String errorDrawingGuid = de.DrawingGuid;

                    RSDrawingTag drawingTag = null;
                    TreeNodeCollection drawingTagNodeCollection = this.Node.Nodes;
                    foreach (object o1 in drawingTagNodeCollection)
                    {
                        drawingTag = (o1 as TreeNode).Tag as RSDrawingTag;
                        if (drawingTag != null && AcPpValidationGuid.EqualStrings(drawingTag.Guid, errorDrawingGuid))
                        {
                            break;
                        }

                        drawingTag = null;
                    }

                    RSNodeManager nmgr = this.NodeManager;

                    if (drawingTag == null)
                    {
                        drawingTag = new RSDrawingTag(nmgr, errorDrawingGuid);
                        drawingTagNodeCollection.Add(drawingTag.Node);
                    }
                    RSErrorTag et = new RSErrorTag(nmgr, error, drawingTag);

                    drawingTag.AddErrorTag(et);
                    return et.Node;
                }

                /// <summary>
                /// The root shows global details for the entire collection.
                /// </summary>
                public override void DisplayDetails(ErrorDetailsGrid edg, ICollection<TreeNode> selected)
                {
                    edg.DisplayGlobalDetails(this.NodeManager.ValidationManager.Errors);
                }

                /// <summary>
                /// Children without a drawing tag are skipped.
                /// </summary>
                public IList<RSDrawingTag> GetDrawingTags()
                {
                    List<RSDrawingTag> drawingTags = new List<RSDrawingTag>();

                    foreach (object o in this.Node.Nodes)
                    {
                        RSDrawingTag drawingTag = (o as TreeNode).Tag as RSDrawingTag;
                        if (drawingTag != null)
                        {
                            drawingTags.Add(drawingTag);
                        }
                    }

                    return drawingTags;
                }

                /// <summary>
                /// The root contributes no error nodes of its own.
                /// </summary>
                public override ICollection<RSErrorTag> GetErrorTags()
                {
                    return new List<RSErrorTag>();
                }

                /// <summary>
                /// For each drawing guid in the collection, skips drawings with no errors, drawings
                /// whose first error is not a drawing error, and drawings the project lookup cannot
                /// find. The tag is keyed by the first error's DrawingGuid. A drawing whose errors
                /// all fail the rebuild filter still gets a node, with no children.
                /// </summary>
                public void Rebuild(bool isShowingIgnored)
                {
                    this.Node.Nodes.Clear();
                    this.Node.Nodes.Clear();

                    RSNodeManager nmgr = this.NodeManager;
                    AcPpValidationManager errMgr = nmgr.ValidationManager;
                    AcPpValidationErrorCollection allErrors = errMgr.Errors;

                    if (allErrors.Count == 0)
                    {
                        return;
                    }

                    TreeNodeCollection node_collect = this.Node.Nodes;
                    foreach (string drawingGuid in allErrors.DrawingGuids)
                    {
                        AcPpValidationErrorCollection drawingErrors = allErrors.GetDrawingErrors(drawingGuid);
                        if (drawingErrors.Count == 0)
                        {
                            continue;
                        }

                        IAcPpDrawingValidationError nextError = drawingErrors[0] as IAcPpDrawingValidationError;
                        if (nextError == null)
                        {
                            continue;
                        }

                        String guidToFindInProject = nextError.DrawingGuid;
                        PnPProjectDrawing ppDwg = ValidationUtils.GetProjectDrawingFromDrawingGuid(guidToFindInProject);
                        if (ppDwg == null)
                        {
                            continue;
                        }

                        RSDrawingTag drawingTag = new RSDrawingTag(nmgr, guidToFindInProject);
                        node_collect.Add(drawingTag.Node);
                        drawingTag.Rebuild(isShowingIgnored);
                    }
                }
            }
            /// <summary>
            /// Rule Tag
            /// </summary>
            private class RSRuleTag : RSNodeTag
            {
                /// <summary>
                /// Keyed by the group rule guid, with the drawing tag as owner.
                /// </summary>
                public RSRuleTag(RSNodeManager nmgr, String groupRuleGuid, String name, RSNodeTag ownerTag) : base(nmgr)
                {
                    this.Guid = groupRuleGuid;
                    this.OwnerTag = ownerTag;

                    TreeNode y = this.Node;
                    y.ImageKey = y.SelectedImageKey = "Type";
                    y.Text = name;
                }

                /// <summary>
                /// Rule nodes under an Ignored node cannot be refreshed.
                /// </summary>
                public override bool IsRefreshAllowed
                {
                    get
                    {
                        return !(this.ParentTag is RSIgnoredTag);
                    }
                }

                /// <summary>
                /// The summary is filtered to this group rule with ordinal string equality. Under
                /// an Ignored node the ignored-type view is used.
                /// </summary>
                public override void DisplayDetails(ErrorDetailsGrid edg, ICollection<TreeNode> selected)
                {
                    string drawingGuid = this.OwnerTag.Guid; // drawingTag
                    AcPpValidationManager vManager = this.NodeManager.ValidationManager;
                    AcPpValidationErrorCollection drawingErrors = vManager.Errors.GetDrawingErrors(drawingGuid);

                    ValidationSummary summary = new ValidationSummary(drawingErrors,
                        delegate (IAcPpValidationError error)
                        {
                            return error.GroupRuleGuid == this.Guid;
                        });

                    if (this.ParentTag is RSIgnoredTag)
                    {
                        edg.DisplayIgnoreTypeDetails(summary);
                    }
                    else
                    {
                        edg.DisplayTypeDetails(summary);
                    }
                }

                public override ICollection<RSErrorTag> GetErrorTags()
                {
                    List<RSErrorTag> errorTags = new List<RSErrorTag>();

                    foreach (object o2 in this.Node.Nodes)
                    {
                        RSErrorTag errorTag = (o2 as TreeNode).Tag as RSErrorTag;
                        if (errorTag != null)
                        {
                            errorTags.Add(errorTag);
                        }
                    }

                    return errorTags;
                }

                /// <summary>
                /// Adds the drawing's non-ignored errors whose group rule matches by EqualStrings
                /// and is enabled, placing them directly under this node. Their owner stays the
                /// drawing tag.
                /// </summary>
                public void Rebuild(bool isShowingIgnored)
                {
                    this.Node.Nodes.Clear();
                    this.Node.Nodes.Clear();
                    String drawingGuid = OwnerTag.Guid;

                    AcPpValidationManager errMgr = NodeManager.ValidationManager;
                    AcPpValidationErrorCollection allErrors = errMgr.Errors;

                    AcPpValidationErrorCollection drawingErrors = allErrors.GetDrawingErrors(drawingGuid);

                    StringCollection oEnableRuleGuids = errMgr.Settings.EnabledRuleGuids;

                    // Check for groupRuleGuids of the error is what we are looking for
                    TreeNodeCollection node_collect = this.Node.Nodes;
                    foreach (IAcPpValidationError error in drawingErrors)
                    {
                        String ruleID = error.GroupRuleGuid;
                        if (AcPpValidationGuid.EqualStrings(this.Guid, ruleID) && !((error as BaseValidationError).IsIgnored) &&
                            oEnableRuleGuids.Contains(ruleID))
                        {
                            RSErrorTag errorTag = new RSErrorTag(this.NodeManager, error, this.OwnerTag);
                            node_collect.Add(errorTag.Node);
                        }
                    }
                }
            }
            #endregion

            #region Private Data
            /// <summary>
            /// MultiSelectTreeview
            /// </summary>
            private MultiSelectTreeView treeView;
            /// <summary>
            /// AcPpValidationManager
            /// </summary>
            private AcPpValidationManager validationMgr;
            #endregion

            #region Private properties
            /// <summary>
            /// RootNode
            /// </summary>
            private TreeNode RootNode
            {
                // Valid only after RebuildRoot has set RootTag.
                get { return this.RootTag.Node; }
                set { this.RootTag.Node = value; }
            }
            /// <summary>
            /// RootTag
            /// </summary>
            private RSRootTag RootTag
            {
                // Null until the first RebuildRoot, so every root query before then throws.
                get; set;
            }
            /// <summary>
            /// TreeView
            /// </summary>
            private MultiSelectTreeView TreeView
            {
                get { return this.treeView; }
            }
            /// <summary>
            /// Validation mgr
            /// </summary>
            public AcPpValidationManager ValidationManager
            {
                get { return this.validationMgr; }
            }

            #endregion
        }
    }
}
