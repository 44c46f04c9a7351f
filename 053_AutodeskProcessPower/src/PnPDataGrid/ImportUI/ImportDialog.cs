/*
 * Drives a multi-step WPF dialog that writes edited data-grid cells back into their project
 * drawings. The constructor shows a start page. Once the window is rendered, ContentRendered sorts
 * the drawings named in DwgCells into accessible and inaccessible sets plus a list that still
 * needs check-out from the document server, and hands the names to the start page. When the user
 * starts the import, OnUpdate checks out the queued drawings, then opens, locks, updates, saves
 * and optionally checks in each accessible drawing, logging every step. The Cancelled flag, set
 * from the progress page, is polled between steps, and a result page is shown at the end.
 */
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.DataGrid;
using Autodesk.ProcessPower.ProjectManager;
using PnPDataGrid.Properties;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PnPDataGrid.ImportUI
{
    /// <summary>
    /// Interaction logic for ImportDialog.xaml
    /// </summary>
    public partial class ImportDialog : Window
    {
        /// <summary>
        /// Win32 index of the window style word; the two constants below are the style bits for the
        /// title-bar maximize and minimize buttons.
        /// </summary>
        private const int GWL_STYLE = -16; //WPF's Message code for Window Style
        private const int WS_MAXIMIZEBOX = 0x10000; //Maximize button
        private const int WS_MINIMIZEBOX = 0x20000; //Minimize button

        /// <summary>
        /// Win32 calls used only by ImportDialog_SourceInitialized to clear the maximize and
        /// minimize bits on the native window.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);


        /// <summary>
        /// Grid view that owns the import; it supplies the project (through its own ParentControl),
        /// the log file, document opening and locking, cell acceptance and saving.
        /// </summary>
        private PnPDataGridViewControl ParentControl { get; set; }
        /// <summary>
        /// Cells to import, grouped by drawing name; the keys decide which drawings are examined,
        /// and a list's count is added to SkippedCells when its drawing cannot be opened.
        /// </summary>
        private Dictionary<string, List<MapCellKey>> DwgCells { get; set; }
        private bool HandleTags { get; set; }
        /// <summary>
        /// Passed unchanged, together with HandleTags, to AcceptDocCells for every drawing.
        /// </summary>
        private Dictionary<int, int> Index { get; set; }
        /// <summary>
        /// Filled by ContentRendered, keyed by the DwgCells drawing name with the drawing's display
        /// name as value; only the accessible set is processed by OnUpdate, and the values of both
        /// sets are listed on the start page.
        /// </summary>
        private Dictionary<string, string> AccesibleDrawings { get; set; } = [];
        private Dictionary<string, string> InaccesibleDrawings { get; set; } = [];
        /// <summary>
        /// Server-controlled drawings not yet checked out; they are also in AccesibleDrawings, and
        /// OnUpdate checks them all out before any drawing is updated.
        /// </summary>
        private List<PnPProjectDrawing> ToCheckout { get; set; } = [];

        /// <summary>
        /// Page currently shown in MainControl; CheckoutProgressEventHandler only reports while
        /// this is the progress page.
        /// </summary>
        private object CurrentControl { get; set; }
        /// <summary>
        /// Running position of the progress bar, shared by the check-out loop, the update loop and
        /// the check-out progress events.
        /// </summary>
        private int ProgressValue { get; set; }

        /// <summary>
        /// Set by OnCancel from the progress page, by a false result from AcceptDocCells or by any
        /// exception; OnUpdate polls it between drawings and steps, so a cancel takes effect at the
        /// next check, not mid-step.
        /// </summary>
        public bool Cancelled { get; set; }
        /// <summary>
        /// Accumulated across drawings: the whole cell list of a drawing that cannot be opened,
        /// plus whatever AcceptDocCells adds through its ref argument.
        /// </summary>
        public int SkippedCells { get; set; }
        public string LogFileName { get; set; } = string.Empty;
        /// <summary>
        /// Set in ContentRendered; true only when the project has a document service whose name is
        /// not "Default" (ignoring case) and that is signed in. It also makes the start page offer
        /// the auto check-in option.
        /// </summary>
        public bool IsServerProject { get; set;}
        /// <summary>
        /// Read from the PLANTP360AUTOCHECKIN system variable for a "Cloud" service and toggled by
        /// the start page option; OnUpdate uses it to decide whether drawings checked out during
        /// the run are checked back in after saving.
        /// </summary>
        public bool AutoCheckin { get; set;}

        /// <summary>
        /// Stores the inputs and shows the start page; the drawing classification is deferred to
        /// ContentRendered, which runs after the window is first drawn.
        /// </summary>
        public ImportDialog(PnPDataGridViewControl parent, Dictionary<string, List<MapCellKey>> dwgCells, bool bHandleTags, Dictionary<int, int> dgvindex)
        {
            ParentControl = parent;
            DwgCells = dwgCells;
            HandleTags = bHandleTags;
            Index = dgvindex;

            this.InitializeComponent();

            this.SourceInitialized += new EventHandler(this.ImportDialog_SourceInitialized);
            this.ContentRendered += new EventHandler(ImportDialog_ContentRendered);

            // Any part name other than "Piping" (compared ignoring case) gets the
            // IDS_PNID_DISPLAYNAME label.
            string partType = string.Compare(ParentControl.ParentControl.ProjectPart.PartName, "Piping", StringComparison.OrdinalIgnoreCase) == 0 ? PnPDataGrid.Properties.Resources.IDS_PIPING_DISPLAYNAME : PnPDataGrid.Properties.Resources.IDS_PNID_DISPLAYNAME;

            ImportStartControl importStartControl = new ImportStartControl(this, partType);
            CurrentControl = importStartControl;
            MainControl.Content = importStartControl;
        }

        /// <summary>
        /// Called after the window native resources are created jst remove max/min buttons
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportDialog_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                // The native handle exists only once SourceInitialized fires, so the style change
                // is made here rather than in the constructor; any failure is swallowed and leaves
                // the default buttons.
                var windowHwnd = new System.Windows.Interop.WindowInteropHelper((Window)sender).Handle;
                int windowStyle = GetWindowLong(windowHwnd, GWL_STYLE);
                // Clears both button bits and keeps every other style bit.
                SetWindowLong(windowHwnd, GWL_STYLE, windowStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
            }
            catch { }
        }

        /// <summary>
        /// Called after window is rendered, calculate what drawings are accegible otherwise we'll disable
        /// the update button and let user cancel operation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportDialog_ContentRendered(object sender, EventArgs e)
        {
            // Reached through two ParentControl levels: the grid view's own parent exposes the
            // project part.
            Project currentProject = ParentControl.ParentControl.ProjectPart;
            DocumentServer docService = currentProject.OwnerPlantProject.DocumentService;

            // determine if this is a doc server project
            IsServerProject = docService != null &&
                string.Compare(docService.Name, "Default", StringComparison.OrdinalIgnoreCase) != 0 &&
                docService.SignedIn;

            // Auto check-in is only read for a signed-in server named "Cloud"; if the system
            // variable cannot be read or cast, AutoCheckin keeps its current value.
            if (IsServerProject && string.Compare(docService.Name, "Cloud", StringComparison.OrdinalIgnoreCase) == 0)
            {
                try
                {
                    AutoCheckin = (short)AcadApp.GetSystemVariable("PLANTP360AUTOCHECKIN") != 0;
                }
                catch { }
            }

            // Each drawing lands in at most one of the two sets; a name for which GetDwgFile
            // returns null appears in neither, so its cells are neither imported nor counted as
            // skipped.
            foreach (string dwgName in DwgCells.Keys)
            {
                PnPProjectDrawing drawing = currentProject.GetDwgFile(dwgName);
                if (drawing != null)
                {
                    // Controlled drawings: one checked out by someone else is inaccessible, one
                    // checked out by the current user is accessible, and one not checked out (or
                    // with no DocFile) is queued in ToCheckout and also counted accessible.
                    if (IsServerProject && docService.IsUnderDocumentControl(drawing))
                    {
                        DocFile docFile = docService.GetDocFile(drawing);
                        if (docFile != null && docFile.CheckedOut)
                        {
                            // then we need to make sure that it is checked out to me
                            if (!docService.CheckedOutByMe(drawing))
                            {
                                InaccesibleDrawings[dwgName] = drawing.Name;
                                continue;
                            }
                        }
                        else
                        {
                            // needs to be checked out
                            ToCheckout.Add(drawing);
                        }
                    }
                    else
                    {
                        // Drawings on a non-server project or outside document control must have a
                        // resolved path to an existing file.
                        string drawingPath = drawing.ResolvedFilePath;
                        if (string.IsNullOrEmpty(drawingPath) || !File.Exists(drawingPath))
                        {
                            InaccesibleDrawings[dwgName] = drawing.Name;
                            continue;
                        }
                    }

                    AccesibleDrawings[dwgName] = drawing.Name;
                }
            }

            (CurrentControl as ImportStartControl).SetupDwgs(AccesibleDrawings.Values, InaccesibleDrawings.Values);
        }

        /// <summary>
        /// Closes the dialog; called by the start page's cancel button and the success page's close
        /// button.
        /// </summary>
        public void OnClose()
        {
            Close();
        }

        /// <summary>
        /// Does the bulk of the work, here's where we open each drawing and call the update method.
        /// </summary>
        public void OnUpdate()
        {
            PnPSyncConflicts conflicts = default, checkinConflicts = default;
            StreamWriter sw = null;
            // The writer may come back null; every log write below is guarded by a null check and
            // its own try/catch, so a logging failure does not stop the import.
            LogFileName = ParentControl.CreateLogFile(true, out sw);

            // stamp the file with the date/time
            if (sw != null)
            {
                try
                {
                    sw.Write("\n{0}\n", DateTime.Now.ToString());
                }
                catch { }
            }

            // first determine the progress values
            int dwgCount = AccesibleDrawings.Count;
            // One unit per check-out plus three per accessible drawing. For 2 drawings to check
            // out and 3 accessible drawings the maximum is 2 + 9 = 11; check-outs move the bar to
            // 2, then each drawing advances it by 3, ending at 11.
            int totalProgress = dwgCount * 3 + ToCheckout.Count;
            //
            // Progress bar will have drawings to be checked out, plus 3 progress segments per drawing to be updated:
            // 1. Opening the drawing (which includes acquire read lock)
            // 2. Updating the drawing
            // 3. Saving the drawing
            //
            ImportProgressControl progressControl = new ImportProgressControl(this, totalProgress);
            CurrentControl = progressControl;
            MainControl.Content = progressControl;
            // Reset here because the check-out loop also uses it to count finished check-outs when
            // showing how many remain.
            ProgressValue = 0;

            // define the cip and doc service object
            PnPCIPWayPoint cip = null;
            DocumentServer docService = null;
            // Records which drawings this run checked out; only those are candidates for automatic
            // check-in.
            HashSet<string> checkedoutList = new HashSet<string>();

            try
            {
                Project currentProject = ParentControl.ParentControl.ProjectPart;
                docService = currentProject.OwnerPlantProject.DocumentService;

                //
                // check out drawings if necessary
                //
                if (ToCheckout.Count > 0)
                {
                    // Subscribed only when there is something to check out, under the same
                    // condition as the removal in the finally block; server activity then reports
                    // through CheckoutProgressEventHandler.
                    docService.DocProgressEventHandler += new NotifyDocumentActivityProgressEventHandler(CheckoutProgressEventHandler);
                }

                // cip log
                cip = new PnPCIPWayPoint(PnPCIPWayPoint.s_DMImport, "NEW", true);
                cip.AddAttribute("PROJECT", "TYPE", currentProject.PartName);
                cip.AddAttribute("DRAWINGS", "COUNT", DwgCells.Count);
                int cellCount = 0;
                foreach (KeyValuePair<string, List<MapCellKey>> drawingKeyPair in DwgCells)
                {
                    cellCount += drawingKeyPair.Value.Count;
                }
                cip.AddAttribute("CELLS", "COUNT", cellCount);

                if (ToCheckout.Count > 0)
                {
                    foreach (PnPProjectDrawing drawing in ToCheckout)
                    {
                        // A cancel stops further check-outs, and the update loop below exits at
                        // its own first check.
                        if (Cancelled)
                            break;
                        ProgressValue += 1;

                        string mainMsg = string.Format(PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_CHECKOUT_DWG_MSG, drawing.Name);
                        // ProgressValue starts at 0 and rises by one per check-out, so Count minus
                        // ProgressValue is the number still to do: with 3 queued, the first
                        // message says 2 remain.
                        string dwgMsg = mainMsg + "\n" + string.Format(PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_REMAIN_DWG_MSG, ToCheckout.Count - ProgressValue);
                        progressControl.UpdateProgress(dwgMsg, null, ProgressValue);

                        // write it also to the log file
                        if (sw != null)
                        {
                            try
                            {
                                sw.WriteLine(mainMsg);
                            }
                            catch { }
                        }

                        // Checks out with an empty comment; an exception here reaches the outer
                        // catch, which cancels the whole import.
                        docService.CheckOut(drawing, string.Empty, false, null, out conflicts);
                        // Keyed by Guid. checkedoutList is later looked up with the drawing's Guid
                        // to decide on check-in.
                        checkedoutList.Add(drawing.Guid);

                        //
                        // call upgradedocopen if necessary
                        //
                        foreach (Document document in AcadApp.DocumentManager)
                        {
                            // If the just-checked-out drawing is already open, matched by full
                            // path ignoring case, a writable document needs nothing, while a
                            // read-only one is locked and upgraded with UpgradeDocOpen.
                            if (string.Compare(document.Name, drawing.ResolvedFilePath, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                if (!document.IsReadOnly)
                                {
                                    break;
                                }
                                using (DocumentLock documentLock = document.LockDocument())
                                {
                                    document.UpgradeDocOpen();
                                    break;
                                }
                            }
                        }
                    }
                }

                //
                // Loop through drawings and update them
                //
                int dwgIndex = 0;
                // Drawings are processed in dictionary order; dwgIndex counts them only for the
                // remaining-drawings message.
                foreach (KeyValuePair<string, string> kpair in AccesibleDrawings)
                {
                    if (Cancelled)
                        break;
                    string dwgName = kpair.Key;
                    string dwgDisplayName = kpair.Value;
                    List<MapCellKey> keylist = DwgCells[dwgName];
                    dwgIndex++;

                    //
                    // Step 1 - Open and acquire read lock
                    //                    
                    ProgressValue += 3;
                    string dwgMsg = string.Format(PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_UPDATE_DWG_MSG, dwgDisplayName);
                    // ProgressValue was already raised by 3, so the three steps show it minus 2,
                    // minus 1 and the full value. A drawing skipped or stopped part way still
                    // consumes its three units.
                    progressControl.UpdateProgress(dwgMsg + "\n" + string.Format(PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_REMAIN_DWG_MSG, dwgCount - dwgIndex), PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_OPENING_MSG, ProgressValue - 2);

                    //
                    // write it also to the log file
                    if (sw != null)
                    {
                        try
                        {
                            sw.WriteLine("");
                            sw.WriteLine(dwgMsg);
                            sw.WriteLine(PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_OPENING_MSG);
                        }
                        catch { }
                    }

                    bool isdocopen;
                    // isdocopen reports whether the drawing was already open; only drawings opened
                    // here are later saved and closed. A null lock means the drawing could not be
                    // opened, so all its cells count as skipped and the next drawing is tried.
                    DocumentLock acquireLock = ParentControl.OpenLockDoc(dwgName, out isdocopen);
                    if (acquireLock == null)
                    {
                        SkippedCells += keylist.Count;
                        continue;
                    }
                    // The lock is released before leaving on cancel, as on the other exit paths
                    // below.
                    if (Cancelled)
                    {
                        acquireLock.Dispose();
                        break;
                    }

                    //
                    // Step 2 - Update engineering data
                    //
                    progressControl.UpdateProgress(null, PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_UPDATING_MSG, ProgressValue - 1);
                    if (sw != null)
                    {
                        try { sw.WriteLine(PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_UPDATING_MSG); }
                        catch {}
                    }

                    // Seeded with the running total so AcceptDocCells can add to it through ref;
                    // it is copied back even when the result is false.
                    int totalSkipped = SkippedCells;

                    bool bOK;
                    try
                    {
                        bOK = ParentControl.AcceptDocCells(keylist, HandleTags, Index, sw, ref totalSkipped);
                    }
                    catch
                    {
                        // Releases the lock before the exception travels to the outer catch.
                        acquireLock.Dispose();
                        throw;
                    }

                    // A false result is treated as a cancel: the lock is released and the loop
                    // exits before this drawing is saved.
                    SkippedCells = totalSkipped;
                    if (!bOK)
                        Cancelled = true;

                    if (acquireLock != null)
                        acquireLock.Dispose();

                    if (Cancelled)
                        break;

                    //
                    // Step 3 - Save to drawing
                    //
                    if (!string.IsNullOrEmpty(dwgName) && !isdocopen)
                    {
                        // The active document is taken as the drawing just opened, and it is the
                        // one saved and closed.
                        Document doc = AcadApp.DocumentManager.MdiActiveDocument;
                        if (doc != null)
                        {
                            //
                            // Call checkin if necessary
                            //
                            PnPProjectDrawing drawing = null;
                            List<ProjectFileAssociation> fileToAssociations = null;

                            progressControl.UpdateProgress(null, PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_SAVING_MSG, ProgressValue);
                            // also write it to the log file
                            if (sw != null)
                            {
                                try
                                {
                                    sw.WriteLine(PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_SAVING_MSG);
                                }
                                catch { }
                            }


                            // Check-in applies only to drawings checked out during this run;
                            // others keep drawing null and skip the check-in below. The file
                            // associations are read from the document's database before
                            // CloseAndSaveDoc.
                            if (AutoCheckin)
                            {
                                drawing = currentProject.GetDwgFile(dwgName);
                                if (drawing != null && checkedoutList.Contains(drawing.Guid))
                                {
                                    fileToAssociations = drawing.OwnerProject.GetAssociations(drawing, doc.Database);
                                }
                                else
                                {
                                    drawing = null;
                                }
                            }

                            // Saving happens whether or not a check-in follows.
                            ParentControl.CloseAndSaveDoc(doc);

                            if (drawing != null)
                            {
                                dwgMsg = PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_CHECKIN_DWG_MSG;
                                progressControl.UpdateProgress(null, dwgMsg, ProgressValue);
                                // write it also to the log file
                                if (sw != null)
                                {
                                    try
                                    {
                                        sw.WriteLine(dwgMsg);
                                    }
                                    catch { }
                                }

                                try
                                {
                                    // A failed check-in is written to the log and does not stop
                                    // the import or mark it cancelled.
                                    docService.CheckIn(drawing, string.Empty, false, null, fileToAssociations, out checkinConflicts);
                                }
                                catch (Exception ex)
                                {
                                    if (sw != null)
                                    {
                                        try
                                        {
                                            sw.WriteLine("    " + string.Format(PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_FAILED_CHECKIN_MSG, dwgDisplayName));
                                            sw.WriteLine("    " + ex.Message);
                                        }
                                        catch { }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception marks the run cancelled; the log gets the message of each
                // exception down the inner-exception chain.
                Cancelled = true;
                if (sw != null)
                {
                    try
                    {
                        do
                        {
                            sw.WriteLine(ex.Message);
                            ex = ex.InnerException;
                        } while (ex != null);
                    }
                    catch { }
                }
            }
            finally
            {
                if (sw != null)
                {
                    // Runs on success, cancel and failure alike: adds the cancelled note when
                    // needed and closes the log writer.
                    if (Cancelled)
                    {
                        try
                        {
                            sw.WriteLine(PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_CANCELLED_MSG);
                        }
                        catch { }
                    }

                    ParentControl.CloseLogFile(sw);
                }

                if (docService != null && ToCheckout.Count > 0)
                {
                    // Removing a new delegate instance works because delegates built from the same
                    // target and method compare equal.
                    docService.DocProgressEventHandler -= new NotifyDocumentActivityProgressEventHandler(CheckoutProgressEventHandler);
                }
            }

            // Runs after the finally block, so it records the final Cancelled state, including
            // cancels caused by errors.
            if (cip != null)
                cip.LogCIP(Cancelled ? 0 : 1);

            // notify  status
            if (Cancelled)
            {
                // The progress page is replaced by the cancelled or success page; the success page
                // can open the log named in LogFileName.
                CurrentControl = new ImportCancelledControl(this);
            }
            else
            {
                CurrentControl = new ImportSuccessControl(this, ParentControl.ParentControl.ProjectPart.OwnerPlantProject.Name);
            }
            MainControl.Content = CurrentControl;

            Document activeDoc = AcadApp.DocumentManager.MdiActiveDocument;
            if (activeDoc != null)
            {
                // Queues a fixed string for the active document to execute once the result page
                // has been set.
                activeDoc.SendStringToExecute("\x3\x3", true, false, false);
            }
        }

        /// <summary>
        /// Shows each document server activity message at the current progress value without moving
        /// the bar. For uploads the name is split at the first '$' and the two parts are joined
        /// with a space, so "A$B$C" shows as "A B$C"; names without '$' are shown unchanged.
        /// </summary>
        public void CheckoutProgressEventHandler(Object sender, NotifyDocumentActivityProgressEventArgs args)
        {
            ImportProgressControl progressControl = CurrentControl as ImportProgressControl;
            if (progressControl != null)
            {
                string dwgName = args.DocumentName;
                if (args.ActivityType == DocumentActivityType.DocumentUpload)
                {
                    string[] splits = dwgName.Split('$', 2);
                    if (splits.Length == 2)
                    {
                        dwgName = splits[0] + " " + splits[1];
                    }
                }
                progressControl.UpdateProgress(null, dwgName, ProgressValue);
            }
        }

        /// <summary>
        /// Only raises the flag; OnUpdate notices it at its next check, which it can reach because
        /// UpdateProgress lets the dispatcher process the click.
        /// </summary>
        public void OnCancel()
        {
            Cancelled = true;
        }
    }
}
