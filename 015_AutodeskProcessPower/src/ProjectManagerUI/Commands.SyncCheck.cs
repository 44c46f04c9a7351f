/*
 * Checks whether the open Plant project and the current drawing's references are behind the vault,
 * and reports the result through status-bar tray items and their bubbles. CheckProjectSync and
 * CheckDrawingXrefSync are throttled by their own stopwatches unless forced, and each restarts its
 * stopwatch when it finishes. Their results are cached in m_diffs and m_xrefs, which the tray,
 * bubble and click handlers read back to build text, match differences to xrefs or send
 * PLANTREFRESH / PLANTREFRESHXREFS to the active document. The same partial class also wraps Plant
 * system variables as typed properties, shows progress dialogs for vault transfers and runs the
 * acquire-property command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Text;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Error_Log_Handling;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.InternalUtils;
using Autodesk.ProcessPower.PartsRepository;
using System.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;


namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public partial class Commands : IExtensionApplication
    {
        #region Main

        /// <summary>
        /// Session command that runs the project check at once, ignoring the stopwatch interval;
        /// the xref check is not run here.
        /// </summary>
        [CommandMethod("PnPProjectManagerUI", "PlantOutOfSyncCheck", "POSC", CommandFlags.NoTileMode | CommandFlags.Session)]
        public static void CheckSyncWithCip()
        {
            // The command is static, so it looks up the instance registered under this key to
            // reach the instance state the check uses.
            var cmdInst = Commands.CmdInstances["PnPProjectManagerUI"] as Commands;
            cmdInst.CheckProjectSync(true);
        }

        /// <summary>
        /// Checks whether the local project is out of sync with the vault and
        /// either refreshes it or shows the out of sync tray.
        /// </summary>
        private void CheckProjectSync(bool bForce)
        {
            // Cleared on every pass; only the notify-always branch below sets it again, which arms
            // AddSyncMergeConflictsTray for the refresh this pass starts.
            m_displayMergeErrorTray = false;
            DocumentServer documentServer = PlantApplication.CurrentProject.DocumentService;

            //if this sub was forced take no account of the timer, otherwise 
            //ignore the sub call if the timer is in effect
            if (!bForce)
            {
                // An interval of 0 turns off the timed check completely, while a forced call still
                // runs. For example, with an interval of 300000 and 120000 ms elapsed, a timed
                // call returns at once.
                if (m_sw.ElapsedMilliseconds < ProjectSyncCheckInterval || ProjectSyncCheckInterval == 0)
                {
                    return;
                }
            }

            //coming back from a command may be within the timer range, but
            //we don't want to do processing if a command is going on.
            if (m_bIsProjectSetupCommandInProgress)
            {
                return;
            }
      
            try
            {
                // Keeps the flag from the previous pass so it can be compared with the value this
                // pass computes when the tray is added.
                bool theSetting = m_bSettingChanged;
				bool bOutOfSync = false;
                
				// Check to see if the log-in setting has changed externally and prompt the user to sync
                m_bSettingChanged = false;
                // A local project that no longer matches the current project counts as out of sync
                // by itself, without looking at file differences.
                if (!documentServer.IsLocalProjectTheSame(PlantApplication.CurrentProject, false))
                {
                    m_bSettingChanged = true;
                    bOutOfSync = true;
                }
                else
                {
                    bOutOfSync = IsOutOfSync();
                }

                if (bOutOfSync == false)
		        {
					// Removing is a no-op when the tray is not shown, so calling it on every
					// in-sync pass costs little.
					RemoveVaultOutOfSyncTray();
				}
		        else
		        {
					// NotificationMode is tested as a bit mask: when the notify-always bit is set
					// the refresh starts without asking, otherwise the user only gets the tray.
					if ((NotifyAlways & NotificationMode) != 0)
					{
						m_displayMergeErrorTray = true;
						SendRefreshFromVaultCommand();
					}
					else
					{
						// Passes true only when the settings flag changed on this pass, e.g. false
						// on the previous pass and true now.
						AddVaultOutOfSyncTray((theSetting == m_bSettingChanged) ? false : true);
					}
				}
            }
            catch(System.Exception)
            {

            }
            finally
            {
				// Restart the timer exactly once
                m_sw.Reset();
                // Runs in finally so that a failed or thrown check still waits a full interval
                // before the next timed attempt.
                m_sw.Start();
            }
        }
 
        /// <summary>
        /// check the dwg for xref problems
        /// </summary>
        private void CheckDrawingXrefSync(bool bForce)
        {
            DocumentServer documentServer = PlantApplication.CurrentProject.DocumentService;

            //if this sub was forced take no account of the timer, otherwise 
            //ignore the sub call if the timer is in effect.  If the xref sync
            //interval is set to 0, don't check xrefs.
            if (!bForce)
            {
                // Same throttling as the project check, but with its own stopwatch and interval,
                // so the two checks run on independent schedules.
                if (m_xRefsw.ElapsedMilliseconds < XRefSyncCheckInterval || XRefSyncCheckInterval == 0)
                {
                    return;
                }
            }

            //coming back from a command may be within the timer range, but
            //we don't want to do processing if a command is going on.
            if (m_bIsProjectSetupCommandInProgress)
            {
                return;
            }

            // Only forced checks drop the document server cache, so timed checks use cached
            // attribute info and stay cheap.
            if (bForce)
            {
                // invalidate document server cache to force reloading
                // attribute info from vault
                documentServer.InvalidateCache(true);
            }

            try
            {

		        // Refreshes m_xrefs as a side effect; the tray bubble text later reads that array.
		        if (CollectXRefsOutOfSync())
		        {
					AddVaultXrefOutOfSyncTray();
		        }
		        else
		        {
					RemoveVaultXrefOutOfSyncTray();
		        }
            }
            catch(System.Exception)
            {

            }
            finally
            {
				// Restart the timer exactly once
                m_xRefsw.Reset();
                m_xRefsw.Start();
            }
        }

        /// <summary>
        /// Stores the stale references in m_xrefs so the tray text and MatchProjectDiffsToXref can
        /// use them, and reports whether there is at least one.
        /// </summary>
        private bool CollectXRefsOutOfSync()
        {
			m_xrefs = GetXRefsOutOfSync();
			bool bReturn = (m_xrefs.Length > 0) ? true : false;

	        return bReturn;
        }

		/// <summary>
		/// Lists files related to the active drawing that have no local head revision and are not
		/// checked out by the current user, i.e. references that a refresh would change.
		/// </summary>
		static private PnPProjectFile[] GetXRefsOutOfSync()
		{
            DocumentServer documentServer = PlantApplication.CurrentProject.DocumentService;
			List<PnPProjectFile> projectReferences = new List<PnPProjectFile>();
			// Returned as-is for each early exit: no active document, no project part for it, or
			// the drawing not found in that part.
			PnPProjectFile[] arrayReturn = new PnPProjectFile[0];

			try
			{
				// determine what xrefs need updating
				var doc = Application.DocumentManager.MdiActiveDocument;
				if (doc == null)
					return arrayReturn;

                var dwgPart = PnPProjectUtils.GetProjectPartForCurrentDocument();

                if (dwgPart == null)
                    return arrayReturn;

                string fingerprintGuid = doc.Database.FingerprintGuid;
                // The drawing is found in the project part by the fingerprint GUID of its
                // database, not by its file name.
                PnPProjectFile dwgInCollProjectFiles = dwgPart.GetDwgFile(fingerprintGuid);
                if (dwgInCollProjectFiles == null)
                    return arrayReturn;

                foreach (var refi in dwgPart.SelectRelatedProjectFiles(dwgInCollProjectFiles))
                {
                    // Files checked out by the current user are skipped even when they are behind,
                    // since they are being edited locally.
                    if (documentServer.HaveHeadRevision(refi.Item1) == false && documentServer.CheckedOutByMe(refi.Item1) == false)
                    {
                        projectReferences.Add(refi.Item1);
                    }
                }

			}
			catch
			{
			}

			// When an exception is caught part way, the references collected before it are still
			// returned.
			return projectReferences.ToArray();
		}

		/// <summary>
		/// Rebuilds m_diffs from scratch, keeping only project parts whose local-to-vault diff has
		/// unsynchronized data; returns false when there is no current project.
		/// </summary>
		private bool CollectProjectDifferences()
		{
			m_diffs.Clear();
            
			if (PlantApplication.CurrentProject == null)
			{
				return false;
			}

			// back to the ol' brute force routine
			bool bDifferences = false;
			foreach (Project project in PlantApplication.CurrentProject.ProjectParts)
			{
				var diff = DocumentServerUtils.GetToLocalDiffs(project);
				if (DocumentServerUtils.HasUnSynchedProjectData(diff))
				{
					bDifferences = true;
					// Keyed by part name, so a later part with the same name replaces the earlier
					// entry.
					m_diffs[project.PartName] = diff;
				}
			}

            return bDifferences;
		}

		/// <summary>
		/// Cached differences decide first; only when m_diffs is empty does it ask the document
		/// server to compare the local project with the vault.
		/// </summary>
		internal bool IsOutOfSync()
		{
            if (m_diffs != null)
            {
                if (m_diffs.Count > 0)
                {
                    return true;
                }
            }

            if (PlantApplication.CurrentProject == null || PlantApplication.CurrentProject.DocumentService == null)
            {
                return false;
            }

			return DocumentServerUtils.IsLocalPlantProjectOutOfSyncWithCIP(PlantApplication.CurrentProject.DocumentService, PlantApplication.CurrentProject);
		}

	    /// <summary>
	    /// True when every conflict whose data is a project file refers to a GUID in the xref set;
	    /// conflicts carrying other data are ignored, and an empty list gives true.
	    /// </summary>
	    private bool MatchDiffsToXref(List<PnPSyncConflict> diffs, HashSet<string> xrefs)
	    {
		    foreach (PnPSyncConflict cf in diffs)
		    {
			    PnPProjectFile pdf = cf.Data as PnPProjectFile;
			    if (pdf != null && xrefs.Contains(pdf.Guid) == false)
			    {
					// difference is extraneous to the current xref list
					return false;
			    }
		    }

			return true;
	    }

	    /// <summary>
	    /// Decides whether all pending project differences are only the drawing's stale xrefs, so
	    /// the xref tray alone can cover them.
	    /// </summary>
	    private bool MatchProjectDiffsToXref()
		{
			bool bReturn = true;

			// Without any stale xrefs nothing can be matched, so the project tray must be shown.
			if (m_xrefs.Length == 0)
			{
				// no relevant xrefs, so can't match diff set
				return false;
			}

			HashSet<string> xrefMatches = new HashSet<string>();
			foreach (PnPProjectFile xref in m_xrefs)
			{
				xrefMatches.Add(xref.Guid);
			}

			// For example, one part whose only change is an updated file whose GUID is in m_xrefs
			// leaves bReturn true; one added file with any other GUID makes it false and ends the
			// loop.
			foreach (var pdiff in m_diffs)
			{
				var diff = pdiff.Value;
				if (diff.AddedFolders.Count > 0 || diff.RemovedFolders.Count > 0)
				{
					// any folder change means that we return, conservatively
					return false;
				}

				// Each list is checked only while the earlier ones matched, so the first mismatch
				// stops the remaining checks.
				if (bReturn)
				{
					bReturn = MatchDiffsToXref(diff.RemovedFiles, xrefMatches);
				}

				if (bReturn)
				{
					bReturn = MatchDiffsToXref(diff.AddedFiles, xrefMatches);
				}

				if (bReturn)
				{
					bReturn = MatchDiffsToXref(diff.UpdatedFiles, xrefMatches);
				}

				if (!bReturn)
				{
					break;
				}
			}
			
	        return bReturn;
		}

        /// <summary>
        /// Shows the project out-of-sync tray and refreshes the project node icons, unless the
        /// differences are only the stale xrefs and the settings did not change.
        /// </summary>
        private void AddVaultOutOfSyncTray(bool bUpdateProjectNode)
        {
			// If we have the right set of data, we can match the data to CAD xrefs
			// and finesse the xref(s), since we look at the vault from the CAD docs
			// and "dangling" CAD docs will be updated in due course given project
			// sync and file locking.
			if (!m_bSettingChanged && MatchProjectDiffsToXref())
			{
				RemoveVaultOutOfSyncTray();
				return;
			}
 
            bool bIsNew = false;

            // bIsNew reports whether the tray item was just created, which gates the one-time
            // setup below.
            PnPCommonUIMgdCs.TrayItemManager.SetTrayItemData(VaultOutOfSyncTray, IDS_SYNC_BUBBLE_TOOLTIP, PnPCommonUIMgdCs.TrayItemManager.VaultOutOfSyncIcon, true, ref bIsNew);
            PnPCommonUIMgdCs.TrayItemManager.ShowTrayItem(VaultOutOfSyncTray);

            Autodesk.AutoCAD.Windows.TrayItem trayItem = PnPCommonUIMgdCs.TrayItemManager.GetTrayItem(VaultOutOfSyncTray);
			if (trayItem != null && bIsNew)
			{
				// Attaching the handler only when the item is new keeps repeated checks from
				// subscribing the same MouseDown handler more than once.
				trayItem.MouseDown += new Autodesk.AutoCAD.Windows.StatusBarMouseDownEventHandler(vaultOutIfSync_MouseDown);
				ShowOutOfSyncBubbleText(true);
			}

			// update the project node icons
			UpdateProjectNodeSyncStateIcons(PlantApplication.CurrentProject, m_bSettingChanged);
        }

        /// <summary>
        /// Records why the bubble is shown so that BubbleEventHandler opens the right result when
        /// the body is clicked.
        /// </summary>
        private void ShowOutOfSyncBubbleText(bool bCallBack)
        {
			m_bubbleReason = BubbleReason.OutOfSync;

			// Header, link and close handler are set only on the first showing; clicks on the tray
			// only reset the text and icon before showing the bubble again.
			if (bCallBack)
			{
				PnPCommonUIMgdCs.TrayItemManager.SetTrayItemBubbleWindowData(VaultOutOfSyncBubble, IDS_SYNC_BUBBLE_HEADER, IDS_SYNC_BUBBLE_LINK, new PnPCommonUIMgdCs.TrayItemManager.BubbleWindowClosedEventHandler(BubbleEventHandler), true);
			}
			PnPCommonUIMgdCs.TrayItemManager.SetTrayItemBubbleWindowData(VaultOutOfSyncBubble, IDS_SYNC_BUBBLE_TEXT, Autodesk.AutoCAD.Windows.IconType.Information, true);
			PnPCommonUIMgdCs.TrayItemManager.ShowTrayItemBubbleWindow(VaultOutOfSyncTray, VaultOutOfSyncBubble);
        }

        /// <summary>
        /// Shows the merge-conflicts tray once per armed refresh: returns false unless
        /// CheckProjectSync set m_displayMergeErrorTray, and clears it so that later calls do
        /// nothing until the next arming.
        /// </summary>
        internal bool AddSyncMergeConflictsTray(string logfile)
        {
			if (m_displayMergeErrorTray == false)
			{
				return false;
			}

			m_displayMergeErrorTray = false;
			// Kept so that a click on the bubble body can open this log in
			// ShowMergeConflictResults.
			m_logfile = logfile;

            bool bIsNew = false;

            // Uses the same tray and bubble ids as the out-of-sync tray, so only one of the two
            // can be shown at a time and m_bubbleReason tells them apart.
            PnPCommonUIMgdCs.TrayItemManager.SetTrayItemData(VaultOutOfSyncTray, IDS_SYNC_CONFLICTS_BUBBLE_TOOLTIP, PnPCommonUIMgdCs.TrayItemManager.VaultOutOfSyncIcon, true, ref bIsNew);
            PnPCommonUIMgdCs.TrayItemManager.ShowTrayItem(VaultOutOfSyncTray);

            Autodesk.AutoCAD.Windows.TrayItem trayItem = PnPCommonUIMgdCs.TrayItemManager.GetTrayItem(VaultOutOfSyncTray);
			if (trayItem != null && bIsNew)
			{
				trayItem.MouseDown += new Autodesk.AutoCAD.Windows.StatusBarMouseDownEventHandler(vaultMergeConflicts_MouseDown);
				ShowMergeErrorsBubbleText(true);
			}

			// update the project node icons
			UpdateProjectNodeSyncStateIcons(PlantApplication.CurrentProject, m_bSettingChanged);
            return true;
        }

        /// <summary>
        /// Merge-conflict counterpart of ShowOutOfSyncBubbleText; it sets the reason that routes a
        /// body click to the log file.
        /// </summary>
        private void ShowMergeErrorsBubbleText(bool bCallBack)
        {
			m_bubbleReason = BubbleReason.ProjectMergeConflicts;

			if (bCallBack)
			{
				PnPCommonUIMgdCs.TrayItemManager.SetTrayItemBubbleWindowData(VaultOutOfSyncBubble, IDS_SYNC_CONFLICTS_HEADER, IDS_SYNC_CONFLICTS_BUBBLE_LINK, new PnPCommonUIMgdCs.TrayItemManager.BubbleWindowClosedEventHandler(BubbleEventHandler), true);
			}
			PnPCommonUIMgdCs.TrayItemManager.SetTrayItemBubbleWindowData(VaultOutOfSyncBubble, IDS_SYNC_CONFLICTS_BUBBLE_TEXT, Autodesk.AutoCAD.Windows.IconType.Information, true);
			PnPCommonUIMgdCs.TrayItemManager.ShowTrayItemBubbleWindow(VaultOutOfSyncTray, VaultOutOfSyncBubble);
        }

        internal void RemoveVaultOutOfSyncTray()
        {
            // The node icons are reset only when a tray was actually removed, so in-sync passes
            // with no tray do not redraw the project tree.
            if (PnPCommonUIMgdCs.TrayItemManager.GetTrayItem(VaultOutOfSyncTray) != null)
            {
                PnPCommonUIMgdCs.TrayItemManager.RemoveTrayItem(VaultOutOfSyncTray, VaultOutOfSyncBubble, new PnPCommonUIMgdCs.TrayItemManager.BubbleWindowClosedEventHandler(BubbleEventHandler));
			 	UpdateProjectNodeIcons(PlantApplication.CurrentProject);
            }
        }

        /// <summary>
        /// Clicking the tray shows the bubble again without registering the close handler a second
        /// time.
        /// </summary>
        void vaultOutIfSync_MouseDown(object sender, Autodesk.AutoCAD.Windows.StatusBarMouseDownEventArgs e)
        {
			ShowOutOfSyncBubbleText(false);
        }

        void vaultMergeConflicts_MouseDown(object sender, Autodesk.AutoCAD.Windows.StatusBarMouseDownEventArgs e)
        {
			ShowMergeErrorsBubbleText(false);
        }

        /// <summary>
        /// Closing the bubble by other means does nothing; only a body click opens the out-of-sync
        /// results or the conflicts log.
        /// </summary>
        private void BubbleEventHandler(object sender, Autodesk.AutoCAD.Windows.TrayItemBubbleWindowClosedEventArgs e)
        {
            if (e.CloseReason == Autodesk.AutoCAD.Windows.TrayItemBubbleWindowCloseReason.BodyClick)
            {
				if (m_bubbleReason == BubbleReason.OutOfSync)
				{
					ShowOutOfSyncResults();
				}
				else
				{
					ShowMergeConflictResults();
				}
            }
		}

		private void ShowOutOfSyncResults()
		{
			bool bRefreshProject = true;
            // When this flag is set the user sees the differences dialog first and can cancel;
            // otherwise the refresh starts straight away.
            var frmProjectNodeTray = PrjMgrBaseUsrCtrl.ProjecNodeContextMenuSwitch;
			if (frmProjectNodeTray)
			{
				bRefreshProject = (frmVaultOutOfSyncResults.ShowDialog(m_diffs) == DialogResult.OK);
			}

			// don't synchronize if the use canceled the dialog.
			if (bRefreshProject)
			{
				SendRefreshFromVaultCommand();
			}
		}

		private void ShowMergeConflictResults()
		{
			if (m_logfile != null)
			{
				// Opens the log recorded by AddSyncMergeConflictsTray in Notepad; if none was
				// recorded, nothing happens.
				System.Diagnostics.Process.Start("notepad.exe", m_logfile);
			}
		}

        /// <summary>
        /// Queues the PLANTREFRESH command on the active document instead of refreshing directly,
        /// so the refresh runs through the command loop.
        /// </summary>
        private void SendRefreshFromVaultCommand()
        {
			// Tie the refreshing of the project to the delivery of project diffs.
			// Strictly speaking, one can refresh using the project manager, plus all the other PC3D CIP self-network
			// indication mechanisms, but this forcing approach seems to work for now.
			DocumentCollection acDocMgr = Application.DocumentManager;
            Document acDoc = acDocMgr.MdiActiveDocument;
			if (acDoc == null)
			{
				return;
			}

            // While a command is active the editor is not quiescent, so cancel characters are
            // queued first to return to the command prompt before the refresh.
            if (!acDoc.Editor.IsQuiescent)
            {
				acDoc.SendStringToExecute("\x003\x003", true, false, false);
            }

			// The underscore and dot prefix selects the global built-in command name, whatever the
			// language or any redefinition of the command.
			acDoc.SendStringToExecute("_.PLANTREFRESH\n", true, false, true);
        }

		/// <summary>
		/// Shows the xref tray; as with the project tray, the click handler and first bubble are
		/// set up only when the item is newly created.
		/// </summary>
		private void AddVaultXrefOutOfSyncTray()
		{
            bool bIsNew = false;

            PnPCommonUIMgdCs.TrayItemManager.SetTrayItemData(VaultXrefOutOfSyncTray, LocalResources.IDS_VAULT_XREF_BUBBLE_TOOLTIP, PnPCommonUIMgdCs.TrayItemManager.VaultOutOfSyncIcon, true, ref bIsNew);
            PnPCommonUIMgdCs.TrayItemManager.ShowTrayItem(VaultXrefOutOfSyncTray);

            Autodesk.AutoCAD.Windows.TrayItem trayItem = PnPCommonUIMgdCs.TrayItemManager.GetTrayItem(VaultXrefOutOfSyncTray);
			if (trayItem != null && bIsNew)
			{
				trayItem.MouseDown += new Autodesk.AutoCAD.Windows.StatusBarMouseDownEventHandler(vaultXrefOutIfSync_MouseDown);
				ShowXRefTrayBubbleText(true);
			}
		}

        private void RemoveVaultXrefOutOfSyncTray()
        {
            if (PnPCommonUIMgdCs.TrayItemManager.GetTrayItem(VaultXrefOutOfSyncTray) != null)
            {
				PnPCommonUIMgdCs.TrayItemManager.RemoveTrayItem(VaultXrefOutOfSyncTray, VaultXrefOutOfSyncBubble, new PnPCommonUIMgdCs.TrayItemManager.BubbleWindowClosedEventHandler(BubbleXrefEventHandler));
            }
		}

        /// <summary>
        /// The wording depends on the count in m_xrefs: one reference names that file, while zero
        /// or several use the plural texts.
        /// </summary>
        private void ShowXRefTrayBubbleText(bool bSetCallback)
        {
			StringBuilder sb = new StringBuilder();
			if (m_xrefs.Length == 1)
			{
				PnPProjectFile xref = m_xrefs[0];
				sb.Append(String.Format(LocalResources.IDS_VAULT_XREF_BUBBLE_LINE_SINGULAR, xref.Name));
			}
			else
			{
				sb.Append(LocalResources.IDS_VAULT_XREF_BUBBLE_LINE_PLURAL);
			}

			if (bSetCallback)
			{
				// Header, link and close handler are registered only on the first showing; later
				// calls from the click handler reuse them.
				PnPCommonUIMgdCs.TrayItemManager.SetTrayItemBubbleWindowData(VaultXrefOutOfSyncBubble, (m_xrefs.Length == 1) ? LocalResources.IDS_VAULT_XREF_BUBBLE_HEADER_SINGULAR : LocalResources.IDS_VAULT_XREF_BUBBLE_HEADER_PLURAL, sb.ToString(), new PnPCommonUIMgdCs.TrayItemManager.BubbleWindowClosedEventHandler(BubbleXrefEventHandler), true);
			}

			PnPCommonUIMgdCs.TrayItemManager.SetTrayItemBubbleWindowData(VaultXrefOutOfSyncBubble, (m_xrefs.Length == 1) ? LocalResources.IDS_VAULT_XREF_BUBBLE_TEXT_SINGULAR : LocalResources.IDS_VAULT_XREF_BUBBLE_TEXT_PLURAL, Autodesk.AutoCAD.Windows.IconType.Information, true);

			PnPCommonUIMgdCs.TrayItemManager.ShowTrayItemBubbleWindow(VaultXrefOutOfSyncTray, VaultXrefOutOfSyncBubble);
        }

        private void vaultXrefOutIfSync_MouseDown(object sender, Autodesk.AutoCAD.Windows.StatusBarMouseDownEventArgs e)
	    {
			// Collects the list again on click, so the bubble shows the current stale references
			// and not those from the last timed check.
			m_xrefs = GetXRefsOutOfSync();
			ShowXRefTrayBubbleText(false);
	    }

        /// <summary>
        /// A body click queues PLANTREFRESHXREFS on the active document, cancelling any running
        /// command first, like SendRefreshFromVaultCommand.
        /// </summary>
        private void BubbleXrefEventHandler(object sender, Autodesk.AutoCAD.Windows.TrayItemBubbleWindowClosedEventArgs e)
        {
            if (e.CloseReason == Autodesk.AutoCAD.Windows.TrayItemBubbleWindowCloseReason.BodyClick)
            {
                DocumentCollection docManager = Application.DocumentManager;
                Document doc = docManager.MdiActiveDocument;
                if (doc == null)
                {
                    return;
                }
            
                if (!doc.Editor.IsQuiescent)
                {
                    doc.SendStringToExecute("\x003\x003", true, false, false);
                }

                doc.SendStringToExecute("_.PLANTREFRESHXREFS\n", true, false, true);
            }
		}
        #endregion

        #region Properties
		// so we can detect if Init ever occurred.
        public bool ForcePrologue
        {
            // A counter rather than a flag: each true set adds one and each false set takes one
            // away but never below zero, so two true sets followed by one false set still read
            // true.
            get { return m_bForcePrologue > 0; }
            set
            {
                if (value)
                {
                    ++m_bForcePrologue;
                }
                else if (m_bForcePrologue > 0)
                {
                    --m_bForcePrologue; 
                }
            }
        }
        #endregion

        #region download callback
        void CurrentProject_DocFileDownloading(object sender, DocFileDownloadingEventArgs args)
        {
            // Records only that a file download happened; the flag is read elsewhere in the class.
            m_bRefreshRequired = true;
        }

        void CurrentProject_ShowDownloadProgress(object sender, DownloadProgressEventArgs args)
        {
            PlantProject theCurrentProject = sender as PlantProject;

            if (theCurrentProject != null)
            {
                string title;
                string status;

                // Picks the dialog title and status text from the type of the progress event; any
                // other event type gets the download texts.
                if (args is CheckoutProgressEventArgs)
                {
                    title = LocalResources.IDS_VAULT_CHECKOUT_TITLE;
                    status = LocalResources.IDS_VAULT_PROGRESS_CHECK_OUT_MSG;                
                }
                else if (args is UndoCheckoutProgressEventArgs)
                {
                    title = LocalResources.IDS_UNDO_CHECKOUT_TITLE;
                    status = LocalResources.IDS_PROGRESS_UNDO_CHECKOUT_MSG;
                }
                else if (args is CheckinProgressEventArgs)
                {
                    title = LocalResources.IDS_VAULT_CHECKIN_TITLE;
                    status = LocalResources.IDS_VAULT_CHECKIN_IN_PROGRESS;
                }
                else
                {
                    title = LocalResources.IDS_VAULTGETDOWNLOADREQUIREDTITLE;
                    status = LocalResources.IDS_VAULT_PROGRESS_DOWNLOAD_MSG;
                }

                frmProgressDialog progress = new frmProgressDialog(theCurrentProject.DocumentService, title, status, 1);
                // The dialog is modeless so work continues while it is shown; its handle is
                // returned through args so the hide callback can find the same window.
                Application.ShowModelessDialog(Application.MainWindow.Handle, progress, false);

                args.Handle = progress.Handle;
            }           
        }

        void CurrentProject_HideDownloadProgress(object sender, DownloadProgressEventArgs args)
        {
            // A zero handle means no dialog was created for this transfer, so there is nothing to
            // close.
            if (args.Handle != IntPtr.Zero)
            {
                // FromHandle gives null when the handle does not belong to a managed control, and
                // then nothing is disposed.
                Control progress = Control.FromHandle(args.Handle);
                if (progress != null)
                {
                    progress.Dispose();
                }
            }
        }
		#endregion

        #region VaultSettings
        /// <summary>
        /// True only when the system variable reads 1. A null value keeps the default of 2 and
        /// gives false, while an exception while reading sets 1 and gives true.
        /// </summary>
        public static bool PlantDatabaseGrant
        {
            get
            {
                int mode = 2;

                try
                {
                    object oMode = Application.GetSystemVariable(PLANTDATABASEGRANT);
                    if (oMode != null)
                    {
                        mode = Convert.ToInt32(oMode);
                    }
                }
                catch (System.Exception)
                {
                    mode = 1;
                }

                return (mode == 1);
            }
        }


        /// <summary>
        /// Falls back to the notify setting when the variable is null or cannot be read; the setter
        /// ignores values outside the error to prompt-always range.
        /// </summary>
        public static int VaultNotificationMode
        {
            get
            {
                int mode = Commands.PNP_VAULT_SETTING_NOTIFY;
                try
                {
                    object oMode = Application.GetSystemVariable(PLANTVAULTSYNCNOTIFICATIONS);
                    if (oMode != null)
                    {
                        mode = Convert.ToInt32(oMode);
                    }
                }
                catch (System.Exception)
                {
                }
                return mode;
            }

            set
            {
                if (value < PNP_VAULT_SETTING_ERROR || value > PNP_VAULT_SETTING_PROMPT_ALWAYS)
                {
                    return;
                }

                try
                {
                    Application.SetSystemVariable(PLANTVAULTSYNCNOTIFICATIONS, value);
                }
                catch (System.Exception)
                {
                }
            }

        }

        /// <summary>
        /// The system variable holds seconds and the getter returns milliseconds, e.g. 30 becomes
        /// 30000; a null or unreadable value gives 30000.
        /// </summary>
        public static long VaultXRefSyncCheckInterval
        {
            get
            {
                long mode = 30000;
                try
                {
                    object oMode = Application.GetSystemVariable(PLANTVAULTSYNCXREFINTERVAL);
                    if (oMode != null)
                    {
                        mode = Convert.ToInt64(oMode);
                        mode *= 1000;
                    }
                }
                catch (System.Exception)
                {
                }
                return mode;
            }

            set
            {
                Int32 secs = 0;
                // Milliseconds are turned back into whole seconds with the remainder dropped, e.g.
                // 45500 becomes 45; a nonzero value below the minimum is raised to 30, while 0 is
                // written as is.
                secs = (Int32)(value / 1000);
                if (secs < Commands.MinXrefSyncInterval && secs != 0)
                {
                    secs = 30;
                }
                try
                {
                    Application.SetSystemVariable(PLANTVAULTSYNCXREFINTERVAL, secs);
                }
                catch (System.Exception)
                {
                }
                return;
            }

        }

        /// <summary>
        /// Same seconds-to-milliseconds conversion as the xref interval, with a default of 300000
        /// ms when the variable is null or unreadable.
        /// </summary>
        public static long VaultProjectSyncCheckInterval
        {
            get
            {
                long mode = 300000;
                try
                {
                    object oMode = Application.GetSystemVariable(PLANTVAULTSYNCPROJECTINTERVAL);
                    if (oMode != null)
                    {
                        mode = Convert.ToInt64(oMode);
                        mode *= 1000;
                    }
                }
                catch (System.Exception)
                {
                }
                return mode;
            }

            set
            {
                Int32 secs = 0;

                secs = (Int32)(value / 1000);
                // For example, 15000 ms gives 15 seconds, which is below 30 and is replaced by
                // DefaultProjectSyncInterval; 0 passes through unchanged.
                if (secs < 30 && secs != 0)
                {
                    secs = DefaultProjectSyncInterval;
                }
                try
                {
                    Application.SetSystemVariable(PLANTVAULTSYNCPROJECTINTERVAL, secs);
                }
                catch (System.Exception)
                {
                }
                return;
            }
        }

        public static bool VaultVizCreate
        {
            get
            {
                bool mode = false;
                try
                {
                    object oMode = Application.GetSystemVariable(PLANTVAULTVIZCREATE);
                    if (oMode != null)
                    {
                        // Any nonzero numeric value of the variable reads as true.
                        mode = Convert.ToBoolean(oMode);
                    }
                }
                catch (System.Exception)
                {
                }

                return  mode;
            }
            set
            {
                try
                {
                     // The boolean is stored as 0 or 1, because the system variable holds a
                     // number.
                     Application.SetSystemVariable(PLANTVAULTVIZCREATE, Convert.ToInt32(value));
                }
                catch (System.Exception)
                {
                }
            }
        }

        public static bool VaultVizApplyAll
        {
            get
            {
                bool mode = false;
                try
                {
                    object oMode = Application.GetSystemVariable(PLANTVAULTVIZAPPLYTOALL);
                    if (oMode != null)
                    {
                        mode = Convert.ToBoolean(oMode);
                    }
                }
                catch (System.Exception)
                {
                }

                return  mode;
            }
            set
            {
                try
                {
                     // Stored as 0 or 1, as for VaultVizCreate.
                     Application.SetSystemVariable(PLANTVAULTVIZAPPLYTOALL, Convert.ToInt32(value));
                }
                catch (System.Exception)
                {
                }
            }
        }

        public static int VaultVizContent 
        {
            get
            {
                int mode = 0;

                try
                {
                    object oMode = Application.GetSystemVariable(PLANTVAULTVIZCONTENT);
                    if (oMode != null)
                    {
                        mode = Convert.ToInt32(oMode);
                    }
                }
                catch (System.Exception)
                {
                }

                return mode;
            }
            set
            {
                // Values outside the empty to full-insert range are ignored and the variable keeps
                // its current value.
                if (value < PNP_VAULT_VIZ_EMPTY || value > PNP_VAULT_VIZ_FULL_INSERT)
                {
                    return;
                }

                try
                {
                    Application.SetSystemVariable(PLANTVAULTVIZCONTENT, value);
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Null means no override: either visualization creation is off, or the content variable
        /// holds a value that none of the cases below handles.
        /// </summary>
        public static Autodesk.ProcessPower.InternalUtils.DSDIncludeOverride? VisualizationAttachment
        {
            get 
            {
                if (VaultVizCreate == false)
                {
                    return null;
                }

                switch (VaultVizContent)
                {
                    case PNP_VAULT_VIZ_EMPTY:
                        return Autodesk.ProcessPower.InternalUtils.DSDIncludeOverride.ForceFalse;
                    case PNP_VAULT_VIZ_REFERENCE_LAYOUT_ONLY:
                        return Autodesk.ProcessPower.InternalUtils.DSDIncludeOverride.ForceTrue;
                    case PNP_VAULT_VIZ_ONLY:
                        return Autodesk.ProcessPower.InternalUtils.DSDIncludeOverride.ForceVisualizationOnly;
                    case PNP_VAULT_VIZ_FULL_INSERT:
                        return Autodesk.ProcessPower.InternalUtils.DSDIncludeOverride.ForceFullInsert;
                    default:
                        return null;
                }
            }
        }
        #endregion

        #region Acquire Property

        /// <summary>
        /// Session command that checks for an active document, editor and project before running;
        /// any exception inside is sent to the error reporter instead of propagating.
        /// </summary>
        [CommandMethod("PnPProjectManagerUI", "PlantRefreshAcqProperty", "PlantRefreshAcqProperty", CommandFlags.Session)]
        public static void acquireProperty()
        {
            Document dwgDoc = Application.DocumentManager.MdiActiveDocument;

            if (dwgDoc == null)
            {
                return;
            }
            var dwgEditor = dwgDoc.Editor;
            if (dwgEditor == null)
            {
                return;
            }

            if (PlantApplication.CurrentProject == null)
            {
                // Writes a newline first so that the message starts on its own line in the command
                // window.
                dwgEditor.WriteMessage(Environment.NewLine);
                dwgEditor.WriteMessage(LocalResources.IDS_RAQ_CMD_NO_PROJECT);
                return;
            }

            try
            {
                acquirePropertyImp(dwgEditor);
            }
            catch (System.Exception ex)
            {
                Autodesk.ProcessPower.ErrorReporter.Utils.AssertOnException(ex);
                return;
            }
        }

        /// <summary>
        /// Prompts for a scope and updates either the current drawing or the project part; any
        /// other answer, such as an empty or cancelled prompt, updates nothing.
        /// </summary>
        private static void acquirePropertyImp(Editor editor)
        {
            PlantProject theProject = PlantApplication.CurrentProject;

            string scope = PromptScope(editor);
            bool anyUpdated = false;

            // Keywords are compared case-insensitively, so a lower-case answer still selects the
            // scope.
            if (string.Compare(scope, DWGKWRD, StringComparison.OrdinalIgnoreCase) == 0)
            {
                anyUpdated = UpdateCurrentDrawing(editor);
            }
            else if (string.Compare(scope, PRJKWRD, StringComparison.OrdinalIgnoreCase) == 0)
            {
                anyUpdated = UpdateProjectPart(editor);
            }

            // The done message is written only when something was actually updated.
            if (anyUpdated)
            {
                editor.WriteMessage(LocalResources.IDS_RAQ_CMD_DONE);
                editor.WriteMessage(Environment.NewLine);
            }
        }
        #endregion
    }
}
