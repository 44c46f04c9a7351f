/*
 * Wraps the reporting library so callers can preview, print or export one report template against
 * one or more data tables, and can open the report designer. The constructor decrypts the stored
 * layout and adds project parameters. For per-drawing or per-object output it also keeps an XML
 * copy of the layout in memory, which later clones reload. Preview and Print bind each data table
 * in turn: in all-in-one mode the pages of cloned reports are appended to the main report,
 * otherwise each table gives its own printout or file. Export paths come from
 * PrepareExportFilePath and ExportData, which fall back to a save dialog; text, CSV and
 * single-file XLS output from several tables is merged into the first file afterwards. A nested
 * command handler takes over the designer's save, exit and new-report commands so the layout is
 * written back, encrypted, into the configuration.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Drawing;
using DevExpress.Spreadsheet;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner;
using Autodesk.ProcessPower.ReportCreator.Resources;
using Autodesk.ProcessPower.ReportCreatorUtils;
using Autodesk.ProcessPower.ReportCreatorUtils.Database;

namespace Autodesk.ProcessPower.ReportCreator
{
    // Inside this namespace "ReportCreator" names the namespace; the code means the resources.
    using ReportCreator = Autodesk.ProcessPower.ReportCreator.Resources.ReportCreator;

    #region ReportingFacade

    /// <summary>
    /// This class is used as a wrapper to hide third party implementation of the Report generator. 
    /// </summary>
    internal class ReportingFacade : IDisposable
    {
        #region Private members

        /// <summary>
        /// Data sets to report on, one report run per entry; the constructor rejects null and empty
        /// collections, so index 0 always exists.
        /// </summary>
        private readonly Collection<ReportData> m_repDataCol           = null;
        private readonly ReportConfiguration    m_repConfig            = null;
        /// <summary>
        /// Main report; in all-in-one runs it collects the pages of every clone and is the instance
        /// that is exported or printed.
        /// </summary>
        private readonly XtraReportTemplate     m_report               = null;
        /// <summary>
        /// XML copy of the layout, taken after parameters were defined; created only for
        /// per-drawing and per-object output, otherwise null, and closed by Dispose.
        /// </summary>
        private readonly MemoryStream           m_reportLayoutStream   = null;

        #endregion

        #region Constructor \ Destructor

        internal ReportingFacade(Collection<ReportData> repDataCol, ReportConfiguration repConfig)
        {
            #region Check Arguments

            // An empty collection is rejected as well as null, because Preview and Print read the
            // first entry without checking.
            if (repDataCol == null)
                throw new ArgumentNullException("repDataCol");
            else if (repDataCol.Count == 0)
                throw new ArgumentException(ReportCreator.Msg_InvalidArgument, "repDataCol");
            if (repConfig == null)
                throw new ArgumentNullException("repConfig");

            #endregion

            m_repDataCol = repDataCol;
            m_repConfig = repConfig;

            // The layout is loaded first and the project parameters added after it, so the XML
            // copy saved below contains both.
            m_report = new XtraReportTemplate();
            // Keeps the report from asking the user for parameter values when a document is built.
            m_report.RequestParameters = false;
            m_report.FromEncryptedString(repConfig.ReportLayout);
            DefineParameters(m_report);

            // Page numbers run across documents only when all data sets go into one output.
            m_report.PrintingSystem.ContinuousPageNumbering = m_repConfig.AllInOne;
            if (m_repConfig.OutputType == OutputType.OneReportPerDrawing || m_repConfig.OutputType == OutputType.OneReportPerObject)
            {
                // Clone report memory object once
                m_reportLayoutStream = new MemoryStream();
                // CreateCloneReport rewinds and reloads this stream, which avoids decrypting the
                // layout and redefining parameters for each clone.
                m_report.SaveLayoutToXml(m_reportLayoutStream);
            }
        }

        public void Dispose()
        {
            // Releases the layout stream through Dispose(bool).
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Opens the modal report designer, either on the stored layout or, when the configuration
        /// has none yet, with the wizard. Saving inside the designer writes the layout back into
        /// repConfig through DesignerCommandHandler.
        /// </summary>
        internal static void StartDesigner(DataTable dt, ReportConfiguration repConfig)
        {
            // Get report layout
            XtraReportTemplate report = new XtraReportTemplate();
            report.RequestParameters = false;

            // A null or empty stored layout means there is nothing to load, so the wizard starts
            // after the empty template is opened.
            bool bUseWizard = string.IsNullOrEmpty(repConfig.ReportLayout);
            if (!bUseWizard)
            {
                report.FromEncryptedString(repConfig.ReportLayout);
            }

            // Set datasource
            if (dt != null)
            {
                // Create a wrapper for data table to have the Database Dictionary in XRDesignFormEx ver.19.1.6+.
                var dtDictionary = new DataTableDictionary(dt);
                // The wrapper gives the designer's field list a table name and the column
                // captions; a null table leaves the report without a data source.
                report.DataSource = dtDictionary;
            }
            // Adds the project parameters and the script reference to the tools assembly, which
            // Save strips again before encrypting.
            DefineParameters(report);

            // Create Designer
            #pragma warning disable 0612 // XRDesignFormEx and XRDesignMdiController are obsolete.
            XRDesignFormExBase designer = new XRDesignRibbonFormEx();
            // Hide Open and Save As tool bar items.
            designer.DesignDockManager.Load += new EventHandler(DesignDockManager_Load);
            // With Open and Save As hidden, Save is the visible way to keep changes, and it is
            // routed into repConfig by the handler; Save As is still handled like Save if it
            // arrives.
            designer.DesignPanel.SetCommandVisibility(ReportCommand.OpenFile, CommandVisibility.None);
            designer.DesignPanel.SetCommandVisibility(ReportCommand.SaveFileAs, CommandVisibility.None);
            #pragma warning restore 0612
            // This handler takes over the save, exit and new-report commands for this panel.
            designer.DesignPanel.AddCommandHandler(new DesignerCommandHandler(designer.DesignPanel, repConfig));
            designer.OpenReport(report);
            // The wizard runs on the already opened empty template, with the custom wizard service
            // registered by OpenReportWizard.
            if (bUseWizard)
                OpenReportWizard(designer.DesignPanel);
            // Blocks until the designer closes; repConfig holds a new layout only if the user
            // saved.
            designer.ShowDialog();
        }

        /// <summary>
        /// Prevents the merging of panels in tabbed panel groups.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void DesignDockManager_Load(object sender, EventArgs e)
        {
            // The sender is the designer's dock manager, which is indexed by panel type.
            DevExpress.XtraReports.UserDesigner.XRDesignDockManager m_DesignerDockMgr = (DevExpress.XtraReports.UserDesigner.XRDesignDockManager)sender;
            // Every panel type is checked; the null checks skip types that have no panel or no
            // options.
            foreach (DesignDockPanelType val in Enum.GetValues(typeof(DesignDockPanelType)))
            {
                var panel = m_DesignerDockMgr[val];
                if (panel is not null && panel.Options is not null && panel.Options.AllowDockAsTabbedDocument)
                {
                    panel.Options.AllowDockAsTabbedDocument = false;
                    // Refresh applies the changed option to a panel that already exists.
                    panel.Refresh();
                }
            }
        }

        /// <summary>
        /// Used on first start without a layout and for the New Report Wizard command. The
        /// customization service is registered before the wizard verb runs, because the verb starts
        /// the wizard at once.
        /// </summary>
        static void OpenReportWizard(XRDesignPanel panel)
        {
            panel.AddService(typeof(DevExpress.XtraReports.Wizards.IWizardCustomizationService), new CustomWizardExample.Wizard.WizardCustomizationService());
            panel.ExecCommand(ReportCommand.VerbReportWizard);
        }

        /// <summary>
        /// Builds an empty template that keeps the current report's data source, so a new report in
        /// the designer still sees the same fields; project parameters are added and then hidden.
        /// </summary>
        internal static XtraReport CreateNewReport(XtraReport report)
        {
            XtraReportTemplate newReport = new XtraReportTemplate();
            newReport.RequestParameters = false;
            newReport.DataSource = report.DataSource;
            DefineParameters(newReport);
            // Each project parameter is marked not visible.
            foreach (Parameter p in newReport.Parameters)
                p.Visible = false;

            return newReport;
        }

        /// <summary>
        /// Maps an output type to a file extension with a leading dot; imageFormat is read only for
        /// Image. Printer, and an image format not listed, give an empty string. For example, Image
        /// with Png gives .png and Xls gives .xls.
        /// </summary>
        internal static string GetTargetExtension(TargetType target, DXImageFormat imageFormat)
        {
            string result = string.Empty;

            switch (target)
            {
                case TargetType.Pdf:
                    {
                        result = ".pdf";
                        break;
                    }
                case TargetType.Html:
                    {
                        result = ".html";
                        break;
                    }
                case TargetType.Mht:
                    {
                        result = ".mht";
                        break;
                    }
                case TargetType.Text:
                    {
                        result = ".txt";
                        break;
                    }
                case TargetType.Csv:
                    {
                        result = ".csv";
                        break;
                    }
                case TargetType.Xls:
                    {
                        result = ".xls";
                        break;
                    }
                case TargetType.Rtf:
                    {
                        result = ".rtf";
                        break;
                    }
                case TargetType.Image:
                    {
                        // Image formats are compared one by one; Jpeg maps to .jpg and Tiff to
                        // .tiff.
                        if (imageFormat == DXImageFormat.Bmp)
                            result = ".bmp";
                        else if (imageFormat == DXImageFormat.Gif)
                            result = ".gif";
                        else if (imageFormat == DXImageFormat.Jpeg)
                            result = ".jpg";
                        else if (imageFormat == DXImageFormat.Png)
                            result = ".png";
                        else if (imageFormat == DXImageFormat.Tiff)
                            result = ".tiff";
                        else if (imageFormat == DXImageFormat.Emf)
                            result = ".emf";
                        else if (imageFormat == DXImageFormat.Wmf)
                            result = ".wmf";

                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// Shows every data set in one preview window. A single table is rendered directly; with
        /// several, each further table is rendered into a clone whose pages are appended to the
        /// main report.
        /// </summary>
        internal void Preview()
        {
            // Bind the data and create the report preview
            m_report.DataSource = m_repDataCol[0].DataTable;
            ReportPrintTool printTool = new ReportPrintTool(m_report);
            printTool.AutoShowParametersPanel = false;			

            if (m_repDataCol.Count == 1)
            {
                m_report.CreateDocument(true);
                m_report.ShowPreviewDialog();
            }
            else if (m_repDataCol.Count > 1)
            {
                ProgressForm progressForm = null;
                try
                {
                    // Arguments 1 and Count fill the ExportStatus text for the first step.
                    string progressStatusMsg = string.Format(ReportCreator.ExportStatus, 1, m_repDataCol.Count);
                    progressForm = new ProgressForm(m_repDataCol.Count, progressStatusMsg);
                    progressForm.Show();

                    m_report.DataSource = m_repDataCol[0].DataTable;

                    m_report.CreateDocument();

                    progressStatusMsg = string.Format(ReportCreator.ExportStatus, progressForm.CurrentValue, progressForm.MaximumValue);
                    progressForm.Step(progressStatusMsg);

                    // DoEvents lets the progress form repaint and receive a cancel click while
                    // this loop runs on the UI thread.
                    Application.DoEvents();

                    for (int index = 1; index < m_repDataCol.Count; index++)
                    {
                        // Cancelling returns before the preview opens; the finally block still
                        // closes the progress form.
                        if (progressForm.IsCanceled) return;

                        // A fresh clone is built for each further data set, and only its pages are
                        // kept, added after the pages already in the main report.
                        XtraReportTemplate oneReport = CreateCloneReport();
                        oneReport.DataSource = m_repDataCol[index].DataTable;

                        oneReport.CreateDocument();

                        // Adding the first report's pages to the end of the second report
                        m_report.Pages.AddRange(oneReport.Pages);

                        progressStatusMsg = string.Format(ReportCreator.ExportStatus, progressForm.CurrentValue, progressForm.MaximumValue);
                        progressForm.Step(progressStatusMsg);
                        Application.DoEvents();
                    }
                }
                finally
                {
                    if (progressForm != null)progressForm.Close();
                }

                m_report.ShowPreviewDialog();
            }
        }

        /// <summary>
        /// Prints or exports all data sets. It returns the written paths joined with ';', or an
        /// empty string after printing in all-in-one mode. It returns null when the options dialog
        /// is cancelled, when progress is cancelled in all-in-one mode, or when the single
        /// all-in-one save dialog is cancelled.
        /// </summary>
        internal string Print()
        {
            // Show options dialog for defining export options
            if (m_repConfig.ShowPrintOptions && m_repConfig.TargetType != TargetType.Printer)
            {
                // The dialog edits m_report.ExportOptions, which CreateCloneReport copies to every
                // clone.
                var showResult = ShowExportOptionsDialog();
                if (showResult == DialogResult.Cancel)
                    return null;
            }

            // Unlike Preview, the progress form is shown even for a single data set; the finally
            // block closes it on every exit path.
            string progressStatusMsg = string.Format(ReportCreator.ExportStatus, 1, m_repDataCol.Count);
            ProgressForm progressForm = new ProgressForm(m_repDataCol.Count, progressStatusMsg);
            progressForm.Show();

            try
            {
                // Bind the data and create the document
                if (m_repConfig.AllInOne)
                {
                    // All-in-one: the first data set goes into the main report, then clones add
                    // their pages behind it.
                    m_report.DataSource = m_repDataCol[0].DataTable;

                    m_report.CreateDocument();

                    progressStatusMsg = string.Format(ReportCreator.ExportStatus, progressForm.CurrentValue, progressForm.MaximumValue);
                    progressForm.Step(progressStatusMsg);
                    Application.DoEvents();

                    if (m_repDataCol.Count > 1)
                    {
                        for (int index = 1; index < m_repDataCol.Count; index++)
                        {
                            if (progressForm.IsCanceled) return null;

                            XtraReportTemplate oneReport = CreateCloneReport();
                            oneReport.DataSource = m_repDataCol[index].DataTable;

                            oneReport.CreateDocument();

                            // Adding the first report's pages to the end of the second report
                            m_report.Pages.AddRange(oneReport.Pages);

                            progressStatusMsg = string.Format(ReportCreator.ExportStatus, progressForm.CurrentValue, progressForm.MaximumValue);
                            progressForm.Step(progressStatusMsg);
                            Application.DoEvents();
                        }
                        // Page numbering is made continuous once clone pages have been appended.
                        m_report.PrintingSystem.ContinuousPageNumbering = true;
                    }

                    if (m_repConfig.TargetType == TargetType.Printer) 
                    {
                        // The merged document is printed once; the options flag chooses between
                        // the print dialog and direct printing.
                        PrintData(m_repConfig.ShowPrintOptions);
                        return string.Empty;
                    }

                    // Text, CSV and single-file XLS are rebuilt and exported once per data set by
                    // ExportMultiPagesIntoOne and then merged into the first file, so these
                    // formats do not write the merged pages built above.
                    if (TargetType.Csv == m_repConfig.TargetType)
                    {
                        // Prepare export file path to avoid asking for file name for each owner data 
                        // but since multi pages are there in one page then there will be more than one returnValue
                        // so we need to merge the result into one file
                        string returnVal = string.Empty;
                        ExportMultiPagesIntoOne(ref returnVal);
                        // When several files were written, MergeTextReports gives back the first
                        // path; otherwise it returns its input unchanged.
                        return MergeTextReports(returnVal);
                    }
                    if (TargetType.Text == m_repConfig.TargetType)
                    {
                        string returnVal = string.Empty; 
                        ExportMultiPagesIntoOne(ref returnVal);
                        return MergeTextReports(returnVal);
                    }
                    if (TargetType.Xls == m_repConfig.TargetType)
                    {
                        // Only SingleFile mode is merged sheet by sheet; other XLS modes fall
                        // through to the single export of the merged document below.
                        if(m_report.ExportOptions.Xls.ExportMode == XlsExportMode.SingleFile)
                        {
                            string returnVal = string.Empty;
                            ExportMultiPagesIntoOne(ref returnVal);
                            return MergeXlsReports(returnVal);
                        }
                    }

                    // The first data set's variables name the file for the merged output.
                    string saveFilePath = PrepareExportFilePath(m_repDataCol[0].Variables);
                    try
                    {
                        // ExportData may replace the path through a save dialog, so the final path
                        // is what is returned.
                        ExportData(ref saveFilePath);
                        return saveFilePath;
                    }
                    catch (OperationCanceledException ex)
                    {
                        // A cancelled save dialog returns null, telling the caller nothing was
                        // written.
                        return null;
                    }
                }
                else
                {
                    // One output per data set: the main report is rebuilt for each table and
                    // exported or printed before the next table is bound.
                    string returnVal  = string.Empty;
                    for (int index = 0; index < m_repDataCol.Count; index++)
                    {
                        // On cancel, the paths written so far are returned.
                        if (progressForm.IsCanceled) return returnVal;

                        m_report.DataSource = m_repDataCol[index].DataTable;
                        m_report.CreateDocument();

                        if (m_repConfig.TargetType == TargetType.Printer) 
                        {
                            // The print dialog, if wanted, is shown only for the first data set;
                            // later ones print directly.
                            PrintData(m_repConfig.ShowPrintOptions && index == 0);
                        }
                        else
                        {
                            try
                            {
                                string saveFilePath = PrepareExportFilePath(m_repDataCol[index].Variables);
                                ExportData(ref saveFilePath);

                                // Example: two exported files give "a.pdf;b.pdf"; a ';' goes in
                                // front of every path but the first.
                                if (!String.IsNullOrEmpty(returnVal))
                                    returnVal += ";";
                                returnVal += saveFilePath;
                            }
                            catch (OperationCanceledException ex)
                            {
                                // A cancelled save dialog stops the loop but keeps the paths
                                // already collected.
                                break;
                            }
                        }

                        progressStatusMsg = string.Format(ReportCreator.ExportStatus, progressForm.CurrentValue, progressForm.MaximumValue);
                        progressForm.Step(progressStatusMsg);
                        Application.DoEvents();
                    }

                    return returnVal;
                }
            }
            finally
            {
                progressForm.Close();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a fresh report for one more data set. It uses the saved XML copy when present;
        /// otherwise it decrypts the stored layout and adds the parameters again. With neither, an
        /// empty template results.
        /// </summary>
        private XtraReportTemplate CreateCloneReport()
        {
            XtraReportTemplate cloneReport = new XtraReportTemplate();
            cloneReport.RequestParameters = false;

            if (m_reportLayoutStream != null)
            {
                m_reportLayoutStream.Position = 0;
                cloneReport.LoadLayout(m_reportLayoutStream);
            }
            else if (!string.IsNullOrEmpty(m_repConfig.ReportLayout))
            {
                cloneReport.FromEncryptedString(m_repConfig.ReportLayout);
                DefineParameters(cloneReport);
            }

            // Parameters loaded from the layout copy are hidden too, as in CreateNewReport.
            foreach (Parameter p in cloneReport.Parameters)
                p.Visible = false;

            // Export options and the numbering mode are taken from the main report, so every part
            // exports the same way the user configured.
            cloneReport.ExportOptions.Assign(m_report.ExportOptions);
            cloneReport.PrintingSystem.ContinuousPageNumbering = m_report.PrintingSystem.ContinuousPageNumbering;

            return cloneReport;
        }

        /// <summary>
        /// Shows the options dialog for the target's export options on the main report. Types
        /// without a case return None, which Print does not treat as a cancel.
        /// </summary>
        private DialogResult ShowExportOptionsDialog()
        {
            switch (m_repConfig.TargetType)
            {
                case TargetType.Pdf:
                    PdfExportOptionsControllerEx pdfCtrl = new PdfExportOptionsControllerEx();
                    return pdfCtrl.ShowOptionsDialog(m_report.ExportOptions.Pdf);
                case TargetType.Html:
                    HtmlExportOptionsControllerEx htmlCtrl = new HtmlExportOptionsControllerEx();
                    return htmlCtrl.ShowOptionsDialog(m_report.ExportOptions.Html);
                case TargetType.Mht:
                    MhtExportOptionsControllerEx mhtCtrl = new MhtExportOptionsControllerEx();
                    return mhtCtrl.ShowOptionsDialog(m_report.ExportOptions.Mht);
                case TargetType.Text:
                    TextExportOptionsControllerEx textCtrl = new TextExportOptionsControllerEx();
                    return textCtrl.ShowOptionsDialog(m_report.ExportOptions.Text);
                case TargetType.Csv:
                    CsvExportOptionsControllerEx csvCtrl = new CsvExportOptionsControllerEx();
                    return csvCtrl.ShowOptionsDialog(m_report.ExportOptions.Csv);
                case TargetType.Xls:
                    XlsExportOptionsControllerEx xlsCtrl = new XlsExportOptionsControllerEx();
                    return xlsCtrl.ShowOptionsDialog(m_report.ExportOptions.Xls);
                case TargetType.Rtf:
                    RtfExportOptionsControllerEx rtfCtrl = new RtfExportOptionsControllerEx();
                    return rtfCtrl.ShowOptionsDialog(m_report.ExportOptions.Rtf);
                case TargetType.Image:
                    ImageExportOptionsControllerEx imageCtrl = new ImageExportOptionsControllerEx();
                    return imageCtrl.ShowOptionsDialog(m_report.ExportOptions.Image);
                default:
                    break;
            }

            return DialogResult.None;
        }

        /// <summary>
        /// Writes the main report's current document to exportFilePath in the configured format.
        /// Without a path, a save dialog asks for one. If the file exists and overwriting is off,
        /// the user is asked, and answering No opens the dialog. Any cancel clears the path and
        /// throws OperationCanceledException, which each caller catches.
        /// </summary>
        private void ExportData(ref string exportFilePath)
        {
            if (m_repConfig.TargetType == TargetType.Printer)
                return;

            if (string.IsNullOrEmpty(exportFilePath))
            {
                if (ShowSaveFileDialog(ref exportFilePath) == DialogResult.Cancel)
                {
                    exportFilePath = string.Empty;
                    throw new OperationCanceledException();
                }
            }
            else if (!m_repConfig.ExportFileOverwrite && File.Exists(exportFilePath))
            {
                // Answering Yes keeps the path and overwrites the file.
                if (MessageHelper.ShowYNQuestion(
                    string.Format(ReportCreator.FileExistsWantToOverwrite, exportFilePath)) == DialogResult.No)
                {
                    if (ShowSaveFileDialog(ref exportFilePath) == DialogResult.Cancel)
                    {
                        exportFilePath = string.Empty;
                        throw new OperationCanceledException();
                    }
                }
            }

            // Any export failure is wrapped with the export error message, keeping the original as
            // the inner exception.
            try
            {
                switch (m_repConfig.TargetType)
                {
                    case TargetType.Pdf:
                        m_report.ExportToPdf(exportFilePath);
                        break;
                    case TargetType.Html:
                        m_report.ExportToHtml(exportFilePath);
                        break;
                    case TargetType.Mht:
                        m_report.ExportToMht(exportFilePath);
                        break;
                    case TargetType.Text:
                        m_report.ExportToText(exportFilePath);
                        break;
                    case TargetType.Csv:
                        m_report.ExportToCsv(exportFilePath);
                        break;
                    case TargetType.Xls:
                        m_report.ExportToXls(exportFilePath);
                        break;
                    case TargetType.Rtf:
                        m_report.ExportToRtf(exportFilePath);
                        break;
                    case TargetType.Image:
                        m_report.ExportToImage(exportFilePath);
                        break;
                }
            }
            catch (Exception ex)
            {
                throw new ReportCreatorException(ReportCreator.Msg_ExportError, ex);
            }
        }

        /// <summary>
        /// Does nothing unless the target is Printer; print failures are wrapped with the print
        /// error message.
        /// </summary>
        private void PrintData(bool showPrintOptions)
        {
            if (m_repConfig.TargetType != TargetType.Printer)
                return;

            try
            {
                if (showPrintOptions)
                    m_report.PrintDialog();
                else
                    m_report.Print("");
            }
            catch (Exception ex)
            {
                throw new ReportCreatorException(ReportCreator.Msg_PrintError, ex);
            }

        }

        /// <summary>
        /// Resolves the configured export path pattern with the data set's variables into a
        /// directory and a file name, adds the target extension and makes sure the directory
        /// exists. An empty result, for Printer or when no export path is configured, makes
        /// ExportData ask with a save dialog.
        /// </summary>
        private string PrepareExportFilePath(PathVariables vars)
        {
            if (m_repConfig.TargetType == TargetType.Printer)
                return string.Empty;

            if (string.IsNullOrEmpty(m_repConfig.ExportFilePath))
                return string.Empty;
            
            // For images, the extension follows the image format currently selected in the export
            // options.
            string ext = GetTargetExtension(m_repConfig.TargetType,m_report.ExportOptions.Image.Format);
            // Index 0 of the result is used as the directory and index 1 as the file name, to
            // which the extension is appended here.
            string[] pathAndFileName = vars.ResolvePath(m_repConfig.ExportFilePath, ext);
            string path = pathAndFileName[0];
            string fileName = pathAndFileName[1];

            fileName += ext;

            if (!Directory.Exists(path))
            {
                try
                {
                    // Each creation failure becomes a ReportCreatorException with a message for
                    // its cause; IOException is caught last because DirectoryNotFoundException and
                    // PathTooLongException derive from it.
                    Directory.CreateDirectory(path);
                }
                catch (ArgumentException ex)
                {
                    throw new ReportCreatorException(string.Format(ReportCreator.Msg_InvalidDirectory, path), ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new ReportCreatorException(ReportCreator.Msg_SavePermissionRequired, ex);
                }
                catch (PathTooLongException ex)
                {
                    throw new ReportCreatorException(ReportCreator.Msg_PathTooLong, ex);
                }
                catch (DirectoryNotFoundException ex)
                {
                    throw new ReportCreatorException(string.Format(ReportCreator.Msg_PathNotFound, path), ex);
                }
                catch (IOException ex)
                {
                    throw new ReportCreatorException(ReportCreator.Msg_ErrorDuringFileSaving, ex);
                }
            }

            return Path.Combine(path, fileName);
        }

        /// <summary>
        /// Rebuilds the main report once per data set and exports each one to its own file,
        /// collecting the paths into returnVal separated by ';'. A cancelled save dialog stops the
        /// loop and keeps the paths gathered so far.
        /// </summary>
        private void ExportMultiPagesIntoOne(ref string returnVal)
        {
            for (int index = 0; index < m_repDataCol.Count; index++)
            {
                m_report.DataSource = m_repDataCol[index].DataTable;
                m_report.CreateDocument(false);

                if (m_repConfig.TargetType == TargetType.Printer)
                {
                    PrintData(m_repConfig.ShowPrintOptions && index == 0);
                }
                else
                {
                    // Prepare export file path
                    try
                    {
                        string saveFilePath = PrepareExportFilePath(m_repDataCol[index].Variables);
                        // If exportFilePath already exist, add _C0, _C1 ... to exportFilePath
                        if (File.Exists(saveFilePath))
                        {
                            // Example: with index 2 and an existing out/r.csv, the path becomes
                            // out/r_C2.csv, because the suffix is inserted just before the
                            // extension.
                            int nInd = saveFilePath.Length - Path.GetExtension(saveFilePath).Length;
                            saveFilePath = saveFilePath.Insert(nInd, "_C" + index.ToString());
                        }

                        ExportData(ref saveFilePath);
                        if (!String.IsNullOrEmpty(returnVal))
                            returnVal += ";";
                        returnVal += saveFilePath;
                    }
                    catch (OperationCanceledException ex)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Joins exported text or CSV files into the first one and deletes the others. A "Page 1 of
        /// 1" in each file's last line is renumbered by position: with three files, the first ends
        /// in "Page 1 of 3" and the second's lines follow, ending in "Page 2 of 3". Fewer than two
        /// paths, or a missing first file, return the input unchanged.
        /// </summary>
        private string MergeTextReports(string filePaths)
        {
            string[] files = filePaths.Split(';');

            if (files.Length < 2)
                return filePaths;

            string mergedFilePath = files.GetValue(0).ToString();

            if (!File.Exists(mergedFilePath))
                return filePaths;

            // Rewrites the first file in place with its page line renumbered before anything is
            // appended to it.
            ChangePageNumber(1, files.Length, mergedFilePath, null);

            for (int index = 1; index < files.Length; index++)
            {
                string aFilePath = files.GetValue(index).ToString();
                if (File.Exists(aFilePath))
                {
                    // Later files that do not exist are skipped, but the page total still counts
                    // them, since it is files.Length.
                    ChangePageNumber(index+1, files.Length, mergedFilePath, aFilePath);
                    File.Delete(aFilePath);
                }
                     
            }

            return files.GetValue(0).ToString();
        }

        /// <summary>
        /// Copies the first worksheet of each further existing XLS file into a new sheet of the
        /// first workbook, named by the file's position ("1", "2", ...). It then deletes the copied
        /// files and saves over the first file. Fewer than two paths, or a missing first file,
        /// return the input unchanged.
        /// </summary>
        private string MergeXlsReports(string filePaths)
        {
            string[] files = filePaths.Split(';');

            if (files.Length < 2)
                return filePaths;

            string mergedFilePath = files.GetValue(0).ToString();

            if (!File.Exists(mergedFilePath))
                return filePaths;

            Workbook book = new Workbook();

            book.LoadDocument(mergedFilePath, DocumentFormat.Xls);

            for (int index = 1; index < files.Length; index++)
            {
                string aFilePath = files.GetValue(index).ToString();
                if (File.Exists(aFilePath))
                {
                    Workbook wkBook = new Workbook();
                    wkBook.LoadDocument(aFilePath, DocumentFormat.Xls);
                    book.Worksheets.Add(index.ToString()).CopyFrom(wkBook.Worksheets[0]);
                    File.Delete(aFilePath);
                }

            }

            book.SaveDocument(mergedFilePath, DocumentFormat.Xls);

            return mergedFilePath;
        }

        /// <summary>
        /// With file2 null, rewrites file from its own lines; otherwise appends file2's lines to
        /// file. In both cases "Page 1 of 1" in the last line becomes "Page index of pageCount",
        /// and that line is written after the others. The source must hold at least one line,
        /// because its last line is read by position.
        /// </summary>
        private void ChangePageNumber(int index, int pageCount, string file, string file2)
        {
            bool addData = true;

            string[] lines = null;
            if (string.IsNullOrEmpty(file2))
            {
                addData = false;
                lines = File.ReadAllLines(file);
            }
            else
                lines = File.ReadAllLines(file2);


            string pageInfo = string.Format("Page {0} of {1}", index, pageCount);

            // Assume that page data is last line in text (no empty line after it)
            string lastLine = lines.GetValue(lines.Length - 1).ToString();
            lastLine = lastLine.Replace("Page 1 of 1", pageInfo);
            string[] newLines = { lastLine };
            // Drops the original last line so it is written only once, in its renumbered form.
            Array.Resize(ref lines, lines.Length - 1);

            if (addData)
                File.AppendAllLines(file, lines);
            else
                File.WriteAllLines(file, lines);

            File.AppendAllLines(file, newLines);
        }

        /// <summary>
        /// Shows a save dialog for the target type, prefilled with the given path or the report
        /// name. For images it offers seven formats and preselects the current one. On OK it stores
        /// the chosen format in the export options, so the export writes the type picked.
        /// exportFilePath changes only on OK.
        /// </summary>
        private DialogResult ShowSaveFileDialog(ref string exportFilePath)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = !string.IsNullOrEmpty(exportFilePath) ? exportFilePath : m_report.Name;

            string filter = string.Empty;
            int filterIndex = 1;
            switch (m_repConfig.TargetType)
            {
                case TargetType.Pdf:
                case TargetType.Html:
                case TargetType.Mht:
                case TargetType.Text:
                case TargetType.Csv:
                case TargetType.Xls:
                case TargetType.Rtf:
                    {
                        string fileExt = GetTargetExtension(m_repConfig.TargetType, null);
                        // The TargetType type converter gives the display text of the configured
                        // target; each filter entry has the form "label (*.ext)|*.ext".
                        string formatStr = TypeDescriptor.GetConverter(TargetType.Pdf).ConvertToString(m_repConfig.TargetType);

                        filter = string.Format("{0} (*{1})|*{2}", formatStr, fileExt, fileExt);
                        break;
                    }
                case TargetType.Image:
                    {
                        filter = string.Format("{0} (*{1})|*{2}|",ReportCreator.ImageFormat_Bmp, ".bmp", ".bmp");
                        filter += string.Format("{0} (*{1})|*{2}|", ReportCreator.ImageFormat_Gif, ".gif", ".gif");
                        filter += string.Format("{0} (*{1})|*{2}|", ReportCreator.ImageFormat_Jpg, ".jpg", ".jpg");
                        filter += string.Format("{0} (*{1})|*{2}|", ReportCreator.ImageFormat_Png, ".png", ".png");
                        filter += string.Format("{0} (*{1})|*{2}|", ReportCreator.ImageFormat_Tiff, ".tiff", ".tiff");
                        filter += string.Format("{0} (*{1})|*{2}|", ReportCreator.ImageFormat_Emf, ".emf", ".emf");
                        filter += string.Format("{0} (*{1})|*{2}", ReportCreator.ImageFormat_Wmf, ".wmf", ".wmf");

                        // FilterIndex is 1-based, so the order of these checks must match the
                        // order of the filter entries above.
                        if (m_report.ExportOptions.Image.Format == DXImageFormat.Bmp)
                            filterIndex = 1;
                        else if (m_report.ExportOptions.Image.Format == DXImageFormat.Gif)
                            filterIndex = 2;
                        else if (m_report.ExportOptions.Image.Format == DXImageFormat.Jpeg)
                            filterIndex = 3;
                        else if (m_report.ExportOptions.Image.Format == DXImageFormat.Png)
                            filterIndex = 4;
                        else if (m_report.ExportOptions.Image.Format == DXImageFormat.Tiff)
                            filterIndex = 5;
                        else if (m_report.ExportOptions.Image.Format == DXImageFormat.Emf)
                            filterIndex = 6;
                        else if (m_report.ExportOptions.Image.Format == DXImageFormat.Wmf)
                            filterIndex = 7;
                    } break;
                default:
                    break;
            }

            dialog.Filter = filter;
            dialog.FilterIndex = filterIndex;
            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                if (m_repConfig.TargetType == TargetType.Image)
                {
                    // Maps the chosen 1-based filter position back to an image format, converting
                    // from the System.Drawing image formats.
                    switch (dialog.FilterIndex)
                    {
                        case 1:
                            m_report.ExportOptions.Image.Format = (DXImageFormat)ImageFormat.Bmp;
                            break;
                        case 2:
                            m_report.ExportOptions.Image.Format = (DXImageFormat)ImageFormat.Gif;
                            break;
                        case 3:
                            m_report.ExportOptions.Image.Format = (DXImageFormat)ImageFormat.Jpeg;
                            break;
                        case 4:
                            m_report.ExportOptions.Image.Format = (DXImageFormat)ImageFormat.Png;
                            break;
                        case 5:
                            m_report.ExportOptions.Image.Format = (DXImageFormat)ImageFormat.Tiff;
                            break;
                        case 6:
                            m_report.ExportOptions.Image.Format = (DXImageFormat)ImageFormat.Emf;
                            break;
                        case 7:
                            m_report.ExportOptions.Image.Format = (DXImageFormat)ImageFormat.Wmf;
                            break;
                        default:
                            break;
                    }
                }

                exportFilePath = dialog.FileName;
            }

            return result;
        }

        /// <summary>
        /// Adds one report parameter per project property, named Category_Name, or just Name when
        /// there is no category; for example, category General and name Number give General_Number.
        /// Also stores the tools assembly location as the script reference, which Save strips
        /// before the layout is encrypted.
        /// </summary>
        private static void DefineParameters(XtraReportTemplate report)
        {
            ProjectProperties projectProperties = Manager.Instance.ProjectProperties;

            foreach (EntityProperty p in projectProperties.GetProperties())
            {
                string paramName = string.Empty;
                if (!string.IsNullOrEmpty(p.Category))
                    paramName = paramName + p.Category + "_";
                paramName = paramName + p.Name;

                report.AddProjectParameter(paramName, projectProperties.GetPropertyValue(p), p.Description);
            }

            // This parameter is used only in design mode to give ReportTemplateTools 
            // assembly location. We use it to call utility functions from scripts.
            string reportTemplateToolsAssemblyLocation = typeof(ReportTemplateTools).Assembly.Location;
            report.ScriptReferencesString = reportTemplateToolsAssemblyLocation;
        }

        private void Dispose(bool disposing)
        {
            // Only managed cleanup is done; the stream exists only for per-drawing and per-object
            // output.
            if (disposing && m_reportLayoutStream != null)
                m_reportLayoutStream.Close();
        }

        #endregion

        #region DesignerCommandHandler

        /// <summary>
        /// This class customizes Report Designer's commands.
        /// </summary>
        private class DesignerCommandHandler : ICommandHandler
        {

            #region Private Members

            /// <summary>
            /// Panel whose report is saved or replaced, and the configuration that receives the
            /// encrypted layout.
            /// </summary>
            private readonly XRDesignPanel m_panel         = null;
            private readonly ReportConfiguration m_repConfig    = null;

            #endregion

            #region Constructor

            public DesignerCommandHandler(XRDesignPanel panel, ReportConfiguration repConfig)
            {
                m_panel = panel;
                m_repConfig = repConfig;
            }

            #endregion

            #region ICommandHandler Members

            /// <summary>
            /// Takes over exit, save, save-as and the two new-report commands; any other command is
            /// left unhandled here.
            /// </summary>
            public void HandleCommand(ReportCommand command, object[] args, ref bool handled)
            {
                switch (command)
                {
                    // Exit asks to save only when the panel reports changes; answering No leaves
                    // repConfig unchanged.
                    case ReportCommand.Exit:
                        {
                            // Custom quit dialog
                            if (m_panel.ReportState == ReportState.Changed && 
                                MessageHelper.ShowYNQuestion(ReportCreator.Msg_SaveReportLayout) == DialogResult.Yes)
                            {
                                Save();
                            }
                            
                            handled = true;
                            break;
                        }
                    case ReportCommand.SaveFile:
                    case ReportCommand.SaveFileAs:
                        {
                            Save();  
                            handled = true;
                            break;
                        }
                    case ReportCommand.NewReport:
                        {
                            // New report without wizard
                            XtraReport report = CreateNewReport(m_panel.Report);
                            // The new report replaces the one on the panel and is marked changed,
                            // so Exit later asks to save it.
                            m_panel.OpenReport(report);
                            m_panel.ReportState = ReportState.Changed;
                            handled = true;
                            break;
                        }
                    case ReportCommand.NewReportWizard:
                        {
                            // New report with wizard
                            XtraReport report = CreateNewReport(m_panel.Report);
                            m_panel.OpenReport(report);
                            // The wizard opens on the new empty template, just as on first start
                            // without a layout.
                            OpenReportWizard(m_panel);
                            m_panel.ReportState = ReportState.Changed;
                            handled = true;
                            break;
                        }
                    default:
                        break;
                }
            }

            /// <summary>
            /// Overload without the handled flag; the flag's value is discarded.
            /// </summary>
            public void HandleCommand(ReportCommand command, object[] args)
            {
                bool handled = false;
                HandleCommand(command, args, ref handled);
            }

            /// <summary>
            /// Claims the five commands handled above by setting useNextHandler to false for them;
            /// every other command goes on to the next handler.
            /// </summary>
            public bool CanHandleCommand(ReportCommand command, ref bool useNextHandler)
            {
                useNextHandler = (command != ReportCommand.NewReportWizard &&
                                 command != ReportCommand.NewReport &&
                                 command != ReportCommand.SaveFile &&
                                 command != ReportCommand.SaveFileAs &&
                                 command != ReportCommand.Exit);
                
                return (!useNextHandler);
            }

            /// <summary>
            /// Stores the panel's layout in the configuration in encrypted form. The script
            /// reference path is cleared during serialization and restored in finally, so the
            /// stored layout does not contain the local assembly location. A panel report that is
            /// not a template is ignored.
            /// </summary>
            void Save()
            {
                var report = m_panel.Report as XtraReportTemplate;
                if (report == null) return;
                var val = report.ScriptReferencesString;
                try
                {
                    report.ScriptReferencesString = string.Empty;
                    m_repConfig.ReportLayout = report.ToEncryptedString();
                }
                finally
                {
                    report.ScriptReferencesString = val;
                }
                // Marking the state as saved keeps Exit from asking again.
                m_panel.ReportState = ReportState.Saved;
            }
            
            #endregion
        }

        /// <summary>
        /// Copy of a data table that also supplies names for itself and its columns to the
        /// designer's field list.
        /// </summary>
        private class DataTableDictionary : DataTable, IDisplayNameProvider
        {
            public DataTableDictionary(DataTable dt)
            {
                // Merge copies schema and rows into this table; the name is then set to Data, and
                // any primary key taken over is removed.
                Merge(dt, false);
                this.TableName = "Data";
                this.PrimaryKey = null;
            }

            string IDisplayNameProvider.GetDataSourceDisplayName()
            {
                return TableName;
            }

            string IDisplayNameProvider.GetFieldDisplayName(string[] fieldAccessors)
            {
                // Only the last part of the accessor path is used. A known column shows its
                // caption, an unknown name is shown as it is, and an empty one gives an empty
                // string.
                var fieldAccessor = fieldAccessors[fieldAccessors.Length - 1];
                if (string.IsNullOrEmpty(fieldAccessor)) return string.Empty;
                if (Columns.Contains(fieldAccessor))
                    return Columns[fieldAccessor].Caption;
                return fieldAccessor;
            }

        }

        #endregion
    }

    #endregion
}
