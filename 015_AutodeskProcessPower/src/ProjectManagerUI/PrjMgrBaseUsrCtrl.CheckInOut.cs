/*
 * Checks project files out of and in to the document server for a WinForms project-manager
 * control, and builds the table of status icons shown beside files. UpdateStateImages maps each
 * VaultFileStatus name, plus a "default" key, to a bitmap and swaps the result into m_stateImages.
 * checkOutFile runs a chain of guard checks, then downloads the file's associated drawings with
 * the file, checks it out and, if the drawing is open read-only, upgrades it to writable.
 * checkInFile runs its own guards and lets the user pick files in frmVaultCheckin. It clears three
 * document-event flags during the check-in and restores them in a finally block. Both methods
 * refresh the panels, show any merge conflicts and always end by refreshing the ribbon file
 * buttons.
 */
#nullable enable
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Specialized;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Resources;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.UserInterface.Project;
using Autodesk.AutoCAD.Windows.ToolPalette;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.InternalUtils;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public abstract partial class PrjMgrBaseUsrCtrl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Builds a fresh dictionary keyed by the enum's ToString() names and assigns it at the
        /// end, so m_stateImages only ever holds a fully built table. Each branch adds every key
        /// exactly once, because Dictionary.Add throws on a repeated key.
        /// </summary>
        internal static void UpdateStateImages()
        {
            bool isDarkTheme = IsDarkTheme();

            var stateImages = new Dictionary<string, Bitmap>();

            // The dark icon set is used only when the theme is dark and m_bGetCheckOutDialog is
            // false. In every other case, including a dark theme with that flag set, the light set
            // below is used.
            if (!m_bGetCheckOutDialog && isDarkTheme)
            {
                stateImages.Add(VaultFileStatus.NotCheckoutSameVersion.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_NOTCHKOUTSAMEVER_16"));
                // Some statuses share a bitmap resource; for example, OutOfSync, DeletedByServer
                // and NotCheckoutNotSameVersion all load the same dark image.
                stateImages.Add(VaultFileStatus.OutOfSync.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_DELETEDBYSERVER_16"));
                stateImages.Add(VaultFileStatus.OutOfSyncOffline.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_BDARK_VAULT_DELETEDBYSERVEROFFLINE_16"));
                stateImages.Add(VaultFileStatus.CheckoutByUserOffline.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_USRCHKOUTOFFLINE_16"));
                stateImages.Add(VaultFileStatus.CheckoutByUserSameVersion.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_USRCHKOUT_16"));
                stateImages.Add(VaultFileStatus.CheckoutByUserNotSameVersion.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_USRCHKOUTNOTSAMEVER_16"));
                stateImages.Add(VaultFileStatus.DeletedByServer.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_DELETEDBYSERVER_16"));
                stateImages.Add(VaultFileStatus.NotCheckoutNotSameVersion.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_DELETEDBYSERVER_16"));
                stateImages.Add(VaultFileStatus.NoDocControl.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_NODOCCONTROL_16"));
                stateImages.Add(VaultFileStatus.CheckoutByOtherSameVersion.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_OTHERCHKOUTSAMEVER_16"));
                stateImages.Add(VaultFileStatus.CheckoutByOtherNotSameVersion.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_OTHERCHKOUT_16"));
                stateImages.Add(VaultFileStatus.Offline.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_OFFLINE_16"));
                stateImages.Add(VaultFileStatus.NoDocControlOffline.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_NODOCCONTROLOFFLINE_16"));
                stateImages.Add(VaultFileStatus.DeletedByServerOffline.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_BDARK_VAULT_DELETEDBYSERVEROFFLINE_16"));
                stateImages.Add(VaultFileStatus.NotCheckoutNewerVersion.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_NOTCHKOUTNEWERVERSION_16"));
                // "default" is not a status name but lives in the same key space, so no
                // VaultFileStatus member may ever be named "default", or Add would throw.
                stateImages.Add("default", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_DEFAULT_16"));
                stateImages.Add(VaultFileStatus.LifeCycleLocked.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_OTHERCHKOUTSAMEVER_16"));
                stateImages.Add(VaultFileStatus.Locked.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_OTHERCHKOUTSAMEVER_16"));
                stateImages.Add(VaultFileStatus.NotCheckout.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_NOLOCALFILE_16"));
                stateImages.Add(VaultFileStatus.CheckoutByOther.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_OTHERCHKOUTSAMEVER_16"));
                stateImages.Add(VaultFileStatus.FileStorageRemoved.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_DEL_16"));
            }
            else
            {
                // The light set covers the same statuses as the dark set, but a few of them map to
                // different images, so the two branches must be edited together when a status is
                // added.
                stateImages.Add(VaultFileStatus.NotCheckoutSameVersion.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_NOTCHKOUTSAMEVER_16"));
                stateImages.Add(VaultFileStatus.OutOfSync.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_OUTOFSYNC_16"));
                stateImages.Add(VaultFileStatus.OutOfSyncOffline.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_DELETEDBYSERVEROFFLINE_16"));
                stateImages.Add(VaultFileStatus.CheckoutByUserOffline.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_USRCHKOUTOFFLINE_16"));
                stateImages.Add(VaultFileStatus.CheckoutByUserSameVersion.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_USRCHKOUT_16"));
                stateImages.Add(VaultFileStatus.CheckoutByUserNotSameVersion.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_USRCHKOUTNOTSAMEVER_16"));
                stateImages.Add(VaultFileStatus.DeletedByServer.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_DELETEDBYSERVER_16"));
                stateImages.Add(VaultFileStatus.NotCheckoutNotSameVersion.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_DELETEDBYSERVER_16"));
                stateImages.Add(VaultFileStatus.NoDocControl.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_NODOCCONTROL_16"));
                stateImages.Add(VaultFileStatus.CheckoutByOtherSameVersion.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_OTHERCHKOUTSAMEVER_16"));
                stateImages.Add(VaultFileStatus.CheckoutByOtherNotSameVersion.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_USRCHKOUTNOTSAMEVER_16"));
                stateImages.Add(VaultFileStatus.Offline.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_OFFLINE_16"));
                stateImages.Add(VaultFileStatus.NoDocControlOffline.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_NODOCCONTROLOFFLINE_16"));
                stateImages.Add(VaultFileStatus.DeletedByServerOffline.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_DELETEDBYSERVEROFFLINE_16"));
                stateImages.Add(VaultFileStatus.NotCheckoutNewerVersion.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_NOTCHKOUTNEWERVERSION_16"));
                stateImages.Add("default", HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_DEFAULT_16"));
                stateImages.Add(VaultFileStatus.LifeCycleLocked.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_NOLIFECYCLEPERMISSION_16"));
                stateImages.Add(VaultFileStatus.Locked.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_NOLIFECYCLEPERMISSION_16"));
                stateImages.Add(VaultFileStatus.NotCheckout.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_NOLOCALFILE_16"));
                stateImages.Add(VaultFileStatus.CheckoutByOther.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_OTHERCHKOUTSAMEVER_16"));
                stateImages.Add(VaultFileStatus.FileStorageRemoved.ToString(), HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_DEL_16"));
            }

            // A single assignment replaces the whole table, so an earlier table is never mixed
            // with the new one.
            m_stateImages = stateImages;
        }


        /// <summary>
        /// Does nothing but refresh the ribbon when pitem is null. With bHandleError true, any
        /// exception goes to Utils.AssertOnException and is swallowed. With it false, the exception
        /// is rethrown to the caller. Either way the finally block still updates the ribbon
        /// buttons.
        /// </summary>
        internal void checkOutFile(PnPProjectFile pitem, bool bHandleError = true)
        {
            try
            {
                if (null != pitem)
                {
                    Project item_owner_project = pitem.OwnerProject;

                    string partname = item_owner_project.PartName;

                    // Each guard below shows a message and returns instead of throwing, so the
                    // outer finally still runs after it.
                    if (!item_owner_project.OwnerPlantProject.DocumentService.SignedIn)
                    {
                        MessageBox.Show(LocalResources.IDS_WRN_VAULT_NOT_SIGNIN, LocalResources.IDS_VAULT_CHECKOUT_TITLE);
                        return;
                    }

                    // Checking the current user's own checkout comes first, so the CheckedOut test
                    // further down can only mean someone else holds the file.
                    if (item_owner_project.OwnerPlantProject.DocumentService.CheckedOutByMe(pitem))
                    {
                        MessageBox.Show(LocalResources.IDS_WRN_FILE_ALREADY_CHECKEDOUT, LocalResources.IDS_VAULT_CHECKOUT_TITLE);
                        return;
                    }

                    // The P360 flag only picks which wording the messages below use; the checks
                    // are the same for both kinds of server.
                    bool isP360Project = DocumentServerUtils.IsP360Project(item_owner_project.OwnerPlantProject);

                    // A null DocFile means the server has no record of this file, so it cannot be
                    // checked out.
                    DocFile pd = item_owner_project.OwnerPlantProject.DocumentService.GetDocFile(pitem);
                    if (null == pd)
                    {
                        if (isP360Project)
                        {
                            MessageBox.Show(LocalResources.IDS_WRN_FILE_NOTIN_P360, LocalResources.IDS_VAULT_CHECKOUT_TITLE);
                        }
                        else
                        {
                            MessageBox.Show(LocalResources.IDS_WRN_FILE_NOTIN_DOCSERVER, LocalResources.IDS_VAULT_CHECKOUT_TITLE);
                        }
                        return;
                    }

                    // At this point a checkout belongs to another user. The P360 message shows
                    // only that user, while the other message also names the machine.
                    if ((pd != null) && pd.CheckedOut)
                    {
                        if (isP360Project)
                        {
                            MessageBox.Show(string.Format(LocalResources.IDS_WRN_VAULT_CHECKED_OUT, pd.CheckedOutBy), LocalResources.IDS_VAULT_CHECKOUT_TITLE);
                        }
                        else
                        {
                            MessageBox.Show(string.Format(LocalResources.IDS_WRN_CHECKOUTBY_OTHER, pd.CheckedOutBy, pd.CheckOutMachine), LocalResources.IDS_VAULT_CHECKOUT_TITLE);
                        }
                        return;
                    }

                    // If the resolved local path is null or empty, the whole download and checkout
                    // block is skipped, and only the ribbon refresh in finally happens.
                    string strPnpFile = item_owner_project.GetLocalResolvedFilePath(pitem);
                    string checkoutfilename = pitem.Name;
                    string notes = string.Empty;
                    // Start value only; it is overwritten below depending on whether the drawing
                    // is open.
                    bool downloadhead = true;

         
                    Document? doc = null;

                    Autodesk.ProcessPower.ProjectManager.DocumentServer docserver = item_owner_project.OwnerPlantProject.DocumentService;

                    if (!string.IsNullOrEmpty(strPnpFile))
                    {
                        // Set when the drawing is already open in AutoCAD; doc keeps that Document
                        // so it can be upgraded from read-only after the checkout.
                        bool fileOpened = false;


						//check file is opened or not
						foreach (Document docFile in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
                        {
                            // Matches the document's full name against the local path with an
                            // ordinal, case-insensitive compare and keeps the first match.
                            if (0 == string.Compare(docFile.Name, strPnpFile, StringComparison.OrdinalIgnoreCase))
                            {
                                fileOpened = true;
                                doc = docFile;
                                break;
                            }
                        }

                        // Associations whose AssocType is "XREF" in any letter case go to the xref
                        // list; every other type falls into the foundation list.
                        List<ProjectFileAssociation> lstAllAssociatedFiles = DocumentManagementUtils.CollectFilesForCheckOut(pitem);
                        List<ProjectFileAssociation> lstXrefAssociatedFiles = new List<ProjectFileAssociation>();
                        List<ProjectFileAssociation> lstFoundationAssociatedFiles = new List<ProjectFileAssociation>();

                        foreach (ProjectFileAssociation assocfile in lstAllAssociatedFiles)
                        {
                            if (0 == string.Compare(assocfile.AssocType, "XREF", StringComparison.OrdinalIgnoreCase))
                            {
                                lstXrefAssociatedFiles.Add(assocfile);
                            }
                            else
                            {
                                lstFoundationAssociatedFiles.Add(assocfile);
                            }
                        }

						//download associated files of foundation drawings
						System.Collections.Specialized.StringCollection lstAssocFoundationFilesNeedDownload = new System.Collections.Specialized.StringCollection();

						List<RelatedCheckOutFile> lstFoundationAssociatedFilesForDownload;
                        // Besides returning the related files, this call fills the
                        // StringCollection with the GUID strings that still need to be downloaded.
                        // Those strings are what the download loop below reads.
                        lstFoundationAssociatedFilesForDownload = DocumentManagementUtils.CollectRelatedFilesNeedDownload(pitem, lstFoundationAssociatedFiles, lstAssocFoundationFilesNeedDownload, true, false);


						//download associated files of xref drawings
						System.Collections.Specialized.StringCollection lstAssocXrefFilesNeedDownload = new System.Collections.Specialized.StringCollection();
						
						List<RelatedCheckOutFile> lstXrefAssociatedFilesForDownload = DocumentManagementUtils.CollectRelatedFilesNeedDownload(pitem, lstXrefAssociatedFiles, lstAssocXrefFilesNeedDownload, true, false);

						bool bDownloadCurrentHead = false;

                        // An open drawing gets neither a head download on checkout nor its
                        // foundation-related downloads. A closed drawing gets both.
                        if (fileOpened)
                        {
                            downloadhead = false;
                            bDownloadCurrentHead = false;
                        }
                        else
                        {
                            downloadhead = true;
                            bDownloadCurrentHead = true;
                        }

                        Utils.WaitTillZeroSecs();

                        bool bUseCheckoutConflicts = true;
                        PnPSyncConflicts? syncconflicts = null;

                        // Sets the progress total. Example: a closed drawing with 3 foundation
                        // files and 1 xref file to download gives (3 + 1 + 1) * 2 = 10 steps. An
                        // open drawing always gives 2.
                        frmProgressDialog dlgDownloadCheckoutProgress = new frmProgressDialog(docserver, LocalResources.IDS_VAULT_PROGRESS_CHECK_OUT_TITLE, LocalResources.IDS_VAULT_PROGRESS_CHECK_OUT_MSG, (!bDownloadCurrentHead ? 2 : ((lstFoundationAssociatedFilesForDownload.Count + lstXrefAssociatedFilesForDownload.Count + 1) * 2)));
                        try
                        {
                            dlgDownloadCheckoutProgress.ShowAsModeless(IntPtr.Zero);
                            System.Collections.Specialized.StringCollection lstRealFilesForDownload = new System.Collections.Specialized.StringCollection();
                            // Foundation GUIDs join the batch only when the head is downloaded,
                            // while xref GUIDs are always added.
                            if (bDownloadCurrentHead)
                            {
                                foreach (string sFoundationGuid in lstAssocFoundationFilesNeedDownload)
                                {
									lstRealFilesForDownload.Add(sFoundationGuid);
                                }
                            }
                            foreach (string sXrefGuid in lstAssocXrefFilesNeedDownload)
                            {
								lstRealFilesForDownload.Add(sXrefGuid);
                            }
                            // The item's own GUID is appended only when at least one related file
                            // needs downloading. Then everything comes down in one head-revision
                            // download. The conflicts from that download replace the ones the
                            // checkout reports, and the tree is refreshed afterwards.
                            if (lstRealFilesForDownload.Count > 0)
                            {
                                lstRealFilesForDownload.Add(pitem.Guid);
                                DocumentServerUtils.DownloadHeadRevisionWithCIP(docserver, item_owner_project, lstRealFilesForDownload, true, CheckOutFileHandler, out syncconflicts);
                                bUseCheckoutConflicts = false;
                            }

                            dlgDownloadCheckoutProgress.UpdateProgress(string.Format(LocalResources.IDS_PROGRESS_DOWNLOAD_FORMAT_STRING, pitem.RelativeFileName));

                            PnPSyncConflicts? thissyncconflict = null;
                            // Checks the item out, downloading its head only when the drawing is
                            // closed. The conflicts reported here are kept only if no batch
                            // download ran above.
                            DocumentServerUtils.CheckOutWithCIP(item_owner_project.OwnerPlantProject.DocumentService, pitem, notes, downloadhead, CheckOutFileHandler, out thissyncconflict);

                            if (bUseCheckoutConflicts)
                            {
                                syncconflicts = thissyncconflict;
                            }
                        }
                        finally
                        {
                            // Runs on both success and exception, so the modeless progress dialog
                            // is always closed.
                            if (dlgDownloadCheckoutProgress != null)
                            {
                                dlgDownloadCheckoutProgress.Dispose();
                            }
                        }

                        // The active document is saved first because upgrading requires making the
                        // open drawing active and locking it. The original document is then made
                        // active again, which also happens when no switch took place.
                        Document mdiact_checkout = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        if (null != doc && doc.IsReadOnly)
                        {
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = doc;
                            using (doc.LockDocument())
                            {
                                doc.UpgradeDocOpen();
                            }
                        }
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = mdiact_checkout;

                        // The conflict dialog takes a map from item to conflicts; here it holds
                        // the single checked-out file.
                        if (null != syncconflicts)
                        {
                            Dictionary<object, PnPSyncConflicts> conflictList = new Dictionary<object, PnPSyncConflicts>();
                            conflictList.Add(pitem, syncconflicts);
                            frmVaultDataMerged.ShowDrawingsMergeConflicts(conflictList);
                        }
                        UpdateBottomPanel(m_iActivePanelIndex);

                        // Only the batch-download path refreshes the tree, so its local and server
                        // status icons match the files just downloaded.
                        if (!bUseCheckoutConflicts)
                        {
                            //this is only to get back the local file status and server file status
                            RefreshTreeView(true);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (bHandleError)
                {
                    Utils.AssertOnException(ex);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                VaultRibbonUtils.UpdateFileButtonStatus();
            }
        } //checkOutFile

        /// <summary>
        /// Every exception is routed to Utils.AssertOnException and never rethrown, and the ribbon
        /// buttons are refreshed in finally on every path.
        /// </summary>
        internal void checkInFile(PnPProjectFile pitem)
        {
            try
            {
                if (pitem == null)
                    return;

                Project item_owner_project = pitem.OwnerProject;

                string partname = item_owner_project.PartName;

                Autodesk.ProcessPower.ProjectManager.DocumentServer docserver = item_owner_project.OwnerPlantProject.DocumentService;
                // A missing document service is treated the same as not being signed in.
                if (docserver == null || !docserver.SignedIn)
                {
                    MessageBox.Show(LocalResources.IDS_WRN_VAULT_NOT_SIGNIN, LocalResources.IDS_VAULT_CHECKIN_TITLE);
                    return;
                }

                DocFile pd = docserver.GetDocFile(pitem);
                // A file with no server record is allowed through, so it can be added as new,
                // unless the server flags it as a new duplicate. In that case the P360 wording is
                // chosen from the application's current project rather than the item's owner
                // project.
                if (pd == null)
                {
                    if (docserver.IsNewDuplicate(pitem))
                    {
                        bool isP360Project = DocumentServerUtils.IsP360Project(Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject);
                        string msg = string.Empty;
                        if (isP360Project)
                        {
                            msg = LocalResources.IDS_WRN_DUPLICATE_FILE_IN_MASTER_PROJECT;
                        }
                        else
                        {
                            msg = LocalResources.IDS_VAULT_WRN_DUPLICATE_FILE_IN_MASTER_PROJECT;
                        }

                        MessageBox.Show(string.Format(msg, pitem.RelativeFileName),
                            LocalResources.IDS_WRN_DUPLICATE_FILE_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                else
                {
                    // When the server knows the file, check-in requires that the file is checked
                    // out and that the checkout belongs to the current user.
                    if (!pd.CheckedOut)
                    {
                        MessageBox.Show(LocalResources.IDS_WRN_FILE_NOTCHECKEDOUT, LocalResources.IDS_VAULT_CHECKIN_TITLE);
                        return;
                    }

                    if (!docserver.CheckedOutByMe(pitem))
                    {
                        if (Autodesk.ProcessPower.ProjectManagerUI.DocumentServerUtils.IsP360Project(item_owner_project.OwnerPlantProject))
                        {
                            MessageBox.Show(String.Format(LocalResources.IDS_WRN_VAULT_CHECKED_OUT, pd.CheckedOutBy), LocalResources.IDS_VAULT_CHECKIN_TITLE);
                        }
                        else
                        {
                            MessageBox.Show(String.Format(LocalResources.IDS_WRN_CHECKOUTBY_OTHER, pd.CheckedOutBy, pd.CheckOutMachine), LocalResources.IDS_VAULT_CHECKIN_TITLE);
                        }
                        return;
                    }
                }
                bool bKeepCheckedOut = false;
                bool bDeleteWorkingCopies = false;
                // Default notes stamped with the current local time; on OK they are replaced by
                // whatever the dialog returns.
                string strNotes = string.Format(LocalResources.IDS_WRN_DEFAUTLT_CHECKIN_COMMENTS_MSG, System.DateTime.Now);
                Dictionary<Autodesk.ProcessPower.ProjectManager.PnPProjectFile, DSDIncludeOverride?>? visualizationOptions = null;

                // The selected item's local file must exist before the dialog opens, even though
                // the dialog may offer further files.
                if (!File.Exists(docserver.LocalResolvedFilePath(pitem)))
                {
                    System.Windows.Forms.MessageBox.Show(Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_ERR_VAULT_LOCAL_FILE_NOT_EXISTS, LocalResources.IDS_VAULT_CHECKIN_TITLE);
                    return;
                }

                List<Autodesk.ProcessPower.ProjectManager.PnPProjectFile> checkinItemList = new List<Autodesk.ProcessPower.ProjectManager.PnPProjectFile>();

                DocumentServer server = item_owner_project.OwnerPlantProject.DocumentService;
                PnPSyncConflicts? conflicts = null;
                // These are only the candidate files offered by the dialog; the user's final
                // choice comes back as dlg.CheckinItemList.
                List<PnPProjectFile> listFiles = DocumentManagementUtils.CollectFilesForCheckIn(pitem);

                var dlg = new frmVaultCheckin(pitem, listFiles, partname, server);

                var icon = Visuals.ApplicationIcon;
                if (icon != null)
                {
                    dlg.Icon = icon;
                    // The item's name is appended to the dialog title only when an application
                    // icon is available.
                    dlg.Text = string.Format("{0} - {1}", dlg.Text, pitem.Name);
                }

                // Shown modally through AutoCAD with this control as owner; any result other than
                // OK ends the check-in with nothing changed.
                DialogResult dr = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this, dlg);

                if (dr != DialogResult.OK)
                {
                    return;
                }
                else
                {
                    strNotes = dlg.Notes;
                    bKeepCheckedOut = dlg.KeepCheckedOut;
                    bDeleteWorkingCopies = dlg.DeleteWorkingCopies;
                    visualizationOptions = dlg.VisualizationOptions;
                    checkinItemList = dlg.CheckinItemList;

                    // Returning here still runs the outer finally, so the ribbon is refreshed even
                    // when nothing was chosen.
                    if (checkinItemList.Count == 0)
                    {
                        //nothing need to check in
                        return;
                    }

                    // Whether the project is a cloud project is read from the first item's plant
                    // project only, so all selected items are assumed to belong to that one
                    // project.
                    if (checkinItemList[0].OwnerProject.OwnerPlantProject.IsCloudProject())
                    {
                        //For Cloud we do not need the original ones (File guid saved in the SqlDataBase is for Actual File)
                        Autodesk.ProcessPower.PnPUtilMgd.CheckDwgInProject.UpdateDuplicateGuidFilesForCloudProject(checkinItemList);

                    }

					Utils.WaitTillZeroSecs();

                    try
                    {
                        // These three member flags stay false for the whole check-in. The finally
                        // block sets them back to true, including on the early return when
                        // collecting open documents fails.
                        m_DocSaveCheckinEnabled = false;
                        m_DocDestroyedCheckinEnabled = false;
                        m_DocBecameCurrentHandlerEnabled = false;

                        // True only when the single file checked in is the one the command was
                        // started on. Its negation is passed to CollectOpenedDocsToBeSubmitted.
                        bool isSelected = (checkinItemList.Count == 1 && checkinItemList[0] == pitem);

                        List<Autodesk.AutoCAD.ApplicationServices.Document> docsToCheckin = new List<Autodesk.AutoCAD.ApplicationServices.Document>();
                        if (!CollectOpenedDocsToBeSubmitted(checkinItemList, !isSelected, docsToCheckin))
                        {
                            return;
                        }

                        // Open drawings are closed only when the files will not stay checked out;
                        // when they are kept, the documents stay open.
                        if (!bKeepCheckedOut)
                        {
                            CloseAllOpenDocs(docsToCheckin);
                        }

                        // Three progress steps are allotted per file, so 4 selected files give 12
                        // steps. The message switches to the plural text when more than one file
                        // is checked in.
                        using (frmProgressDialog dlgCheckInProgress = new frmProgressDialog(server, LocalResources.IDS_VAULT_CHECKIN_TITLE,
                            checkinItemList.Count > 1 ? LocalResources.IDS_VAULT_CHECKIN_IN_PROGRESS_MULTIPLE : LocalResources.IDS_VAULT_CHECKIN_IN_PROGRESS,
                            checkinItemList.Count + checkinItemList.Count + checkinItemList.Count))
                        {
                            dlgCheckInProgress.ShowAsModeless(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);

                            // The label shows the first file's path before check-in and the last
                            // file's path before associations are written.
                            dlgCheckInProgress.UpdateProgress(
                                string.Format(LocalResources.IDS_PROGRESS_ADD_FORMAT_STRING, docserver.LocalResolvedFilePath(checkinItemList[0])));

                            // Associations are gathered before check-in, and only for the files
                            // FindUpdatedOrNewFiles reports. They are written back to the server
                            // by SetAssociations after the check-in.
                            Dictionary<PnPProjectFile, List<ProjectFileAssociation>> assoicatedFilesList =
                                DocumentServerUtils.GetAssociations(DocumentServerUtils.FindUpdatedOrNewFiles(server, checkinItemList), dlgCheckInProgress);

                            // Conflicts from this call are kept in conflicts and shown after the
                            // progress dialog closes.
                            DocumentServerUtils.CheckInWithCIP(server, checkinItemList.ToArray(), strNotes, bKeepCheckedOut, CheckInFileHandler, assoicatedFilesList, out conflicts);

                            dlgCheckInProgress.UpdateProgress(
                                string.Format(LocalResources.IDS_PROGRESS_ADD_FORMAT_STRING, docserver.LocalResolvedFilePath(checkinItemList[checkinItemList.Count - 1])));
                            DocumentServerUtils.SetAssociations(docserver, assoicatedFilesList, strNotes, dlgCheckInProgress, true);

                            AttachVizualization(visualizationOptions, checkinItemList, dlgCheckInProgress);

							// Working copies are deleted only when the files are released and the
							// user also asked to delete them in the dialog.
							if (!bKeepCheckedOut)
                            {
								if (bDeleteWorkingCopies)
								{
									DeleteWorkingCopies(checkinItemList, server);
								}
								
							}


						}
					}
                    finally
                    {
                        m_DocSaveCheckinEnabled = true;
                        m_DocDestroyedCheckinEnabled = true;
                        m_DocBecameCurrentHandlerEnabled = true;
                    }

                    // The same conflict set is listed once for every file in the check-in.
                    if (conflicts != null)
                    {
                        Dictionary<object, PnPSyncConflicts> conflictList = new Dictionary<object, PnPSyncConflicts>();
                        foreach (Autodesk.ProcessPower.ProjectManager.PnPProjectFile item in checkinItemList)
                        {
                            conflictList.Add(item, conflicts);
                        }
                        frmVaultDataMerged.ShowDrawingsMergeConflicts(conflictList);
                    }

                    UpdateBottomPanel(m_iActivePanelIndex);

                    // Only a multi-file check-in refreshes the whole tree to reload local and
                    // server status; a single file relies on UpdateBottomPanel alone.
                    if (checkinItemList.Count > 1)
                    {
                        //this is only to get back the local file status and server file status
                        RefreshTreeView(true);
                    }

                    return;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the dialog or the server calls, ends here
                // without being rethrown.
                Autodesk.ProcessPower.ProjectManagerUI.Utils.AssertOnException(ex);
            }
            finally
            {
                // Runs on every exit, including the early returns, so the ribbon's file buttons
                // always reflect the latest state.
                VaultRibbonUtils.UpdateFileButtonStatus();
            }
        }//checkInFile
    } //class
} //namespace
