/*
 * Synchronizes project metadata between each local project part database and its master copy, in
 * both directions, and then moves changed setting files to or from the vault. Download and submit
 * follow the same shape. Each part's tables are synchronized and its conflicts and changed files
 * are gathered. An optional handler can review them or cancel, then resolved files are
 * transferred, database changes are accepted and the metadata anchor is refreshed. On any
 * exception, pending changes are rejected on the parts already processed. Also maintains vault
 * columns in the drawings table, offers a vault file picker, and re-checks the master database
 * connection.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.DbEngine;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectManager;
using File = Autodesk.Connectivity.WebServices.File;

namespace Autodesk.ProcessPower.VaultService {
	public partial class VaultDocumentServer : DocumentServer, IDisposable {

		#region IDocmentServer Metadata Syncronization

		/// <summary>
		/// Throws if bCheckOnSite is set and the metadata anchor is not on site, and returns at
		/// once when the local project already matches. Otherwise every part is synchronized before
		/// any file is downloaded, so the handler sees all conflicts together.
		/// </summary>
		internal void DownloadProjectMetadata(PlantProject prj, MetadataSyncHandler handler, bool bCheckOnSite) {
			// Holds only parts whose synchronization finished; a part that throws midway is never
			// added, so the rollback below touches just completed parts.
			ArrayList width = new ArrayList();

			ExpireFileCache();
			if (bCheckOnSite) {
				VaultDocFile anchor = GetDocFile(MetadataAnchor) as VaultDocFile;
				if (!IsMetadataOnSite(prj, anchor)) {
					throw new DocumentServiceException(ErrorCode.ProjectMetadataNotOnSite);
				}
			}

			if (IsLocalProjectTheSame(prj, false)) {
				return; // local project is up to date
			}

			using (ExpireCache excache = new ExpireCache(this)) {
				// Set before any part is synchronized, from the folder that contains the project
				// file.
				LocalPath = Path.GetDirectoryName(prj.FileName);

				try {
					VaultSyncMetadataConflictResolution metadataConflictsData = new VaultSyncMetadataConflictResolution();

					// Conflicts are stored under each part's name, and changed setting files are
					// collected with the Vault setting, so the set describes server-side files to
					// pull.
					foreach (Project project in prj.ProjectParts) {
						PnPSyncConflicts conflicts = null;

						DownloadProjectPartMetadata(project, out conflicts);
						width.Add(project);

						metadataConflictsData.SetConflicts(project.PartName, conflicts);
						// changed objects
						project.CollectChangedSettingFiles(metadataConflictsData.ChangedFiles, CollectChangedSettingFilesSetting.Vault);
					}
					prj.CollectStringTables(metadataConflictsData.ChangedFiles);
					prj.CollectXDBFile(metadataConflictsData.ChangedFiles);

					// The handler may set Resolve on individual files or set Cancel; cancelling
					// throws so the catch block rolls back every synchronized part.
					if (handler != null) {
						handler(SyncType.DownloadingMetadata, metadataConflictsData);
						if (metadataConflictsData.Cancel) {
							throw new DocumentServiceException(ErrorCode.MetadataConflictCancel);
						}
					}

					// Despite the loop variable's name, these are updated files: each one marked
					// Resolve overwrites its local copy at ProjectFolderPath plus LocalPath with
					// the file's current server version.
					foreach (ChangedFile removedFile in metadataConflictsData.ChangedFiles.UpdatedFiles) {
						if (removedFile.Resolve) {
							string path = Path.Combine(prj.ProjectFolderPath, removedFile.LocalPath);
							DownloadDocVersion(removedFile.File, removedFile.File.Version, path);
							NotifyDocOperationProgessUpdated(path);
						}
					}

					// Files missing locally are placed under LocalDir using the server file name,
					// e.g. LocalDir "Sub" and name "a.xml" give ProjectFolderPath\Sub\a.xml.
					foreach (ChangedFile createdFile in metadataConflictsData.ChangedFiles.NoLocalFiles) {
						if (createdFile.Resolve) {
							string path = Path.Combine(prj.ProjectFolderPath, createdFile.LocalDir, createdFile.File.Name);
							DownloadDocVersion(createdFile.File, createdFile.File.Version, path);
							NotifyDocOperationProgessDownloaded(path);
						}
					}

					// Changes are accepted only after every file download succeeded; a failed
					// download still reaches the catch while changes can be rejected.
					foreach (object prjpart in width) {
						(prjpart as Project).DataLinksManager.GetPnPDatabase().AcceptChanges();
					}
					// The anchor is fetched last, after databases and files are settled, and the
					// project is then reloaded from disk.
					string path2 = Path.Combine(prj.ProjectFolderPath, MetadataAnchor);
					DownloadLatestDocVersion(MetadataAnchor, path2);

					NotifyDocOperationProgessDownloaded(path2);
					prj.ReloadProject();
				} catch (Exception ex) {
					// Each part's rollback swallows its own errors so one failing database does
					// not stop the others or skip HandleError.
					foreach (Project prjPart in width) {
						try {
							PnPDatabase ppDb = prjPart.DataLinksManager.GetPnPDatabase();
							ppDb.RejectChanges();
							ppDb.RejectMetadataChanges();
						} catch {
						}
					}
					HandleError(ex);
				}
			}
		}

		/// <summary>
		/// Both databases are invalidated before synchronizing. The local part database goes in the
		/// provider named server, with the metadata translator, and the master goes in the one
		/// named client. SubmitProjectPartMetadata swaps these two placements while keeping the
		/// same agent settings.
		/// </summary>
		internal void DownloadProjectPartMetadata(Project prj, out PnPSyncConflicts conflicts) {
			PnPDatabase masterPrj = GetMasterProjectPart(prj.PartName, true, true).DataLinksManager.GetPnPDatabase();
			InvalidateProjectDb(masterPrj);

			PnPDatabase clientPrj = prj.DataLinksManager.GetPnPDatabase();
			InvalidateProjectDb(clientPrj);

			// Create server provider
			PnPSyncProviderTable serverProvider = new PnPSyncProviderTable(clientPrj, new MetadataXLateProvider());

			// Create client provider
			PnPSyncProviderTable clientProvider = new PnPSyncProviderTable(masterPrj, null);

			// Create sync configuration
			PnPSyncConfigurationTable syncConfig = new PnPSyncConfigurationTable();
			// Only tables present in both databases are configured; a table missing on either side
			// is skipped silently.
			string[] syncTables = MetadataTables(prj);
			foreach (string table in syncTables) {
				if (clientPrj.Tables.Contains(table) && masterPrj.Tables.Contains(table)) {
					AddTableToSyncConfig(syncConfig, table);
				}
			}

			// Create sync agent
			var syncAgent = new PnPSyncAgentTable(PnPSyncDirection.DownloadOnly, PnPSyncConflictResolution.ServerWins);
			syncAgent.ClientProvider = clientProvider;
			syncAgent.ServerProvider = serverProvider;
			syncAgent.Configuration = syncConfig;

			syncAgent.SynchronizeMetadata = true;

			// Metadata conflict resolver
			syncAgent.ConflictResolver = new MetadataConflictResolver(PnPSyncDirection.DownloadOnly, PnPSyncConflictResolution.ServerWins);

			// Download user changes
			syncAgent.Synchronize();

			// Handed back so the caller can record it under the part name for the handler.
			conflicts = syncAgent.Conflicts;
		}


		/// <summary>
		/// Needs permission to edit project settings. It keeps the project checked out afterwards
		/// by passing true to the private overload.
		/// </summary>
		public void SubmitProjectMetadata(PlantProject prj, string comments, MetadataSyncHandler handler) {
			ThrowIfNoPermissions(PermissionsToEditProjectSettings);

			ExpireFileCache();
			using (ExpireCache excache = new ExpireCache(this)) {
				SubmitProjectMetadata(prj, comments, handler, true);
			}
		}

		/// <summary>
		/// Requires the project to be checked out by the current user. The whole operation runs
		/// under one project-wide transaction lock, plus a lock for each part.
		/// </summary>
		void SubmitProjectMetadata(PlantProject prj, string comments, MetadataSyncHandler handler, bool bKeepCheckedOut) {
			if (!ProjectCheckedOutByMe(prj)) {
				throw new DocumentServiceException(ErrorCode.ProjectNotCheckedOut);
			}

			ArrayList parts = new ArrayList();
			try {
				VaultSyncMetadataConflictResolution metadataConflictsData = new VaultSyncMetadataConflictResolution();

				using (TransactionLock traLock = new TransactionLock(prj, this, "SubmitProjectMetadata")) {

					foreach (Project part in prj.ProjectParts) {
						// The part whose name matches ContolingPartPart, ignoring case, asks its
						// sub-lock to skip locking; every other part is locked separately.
						bool bSkipLock = (string.Compare(part.PartName, TransactionLock.ContolingPartPart, StringComparison.OrdinalIgnoreCase) == 0);
						using (TransactionLock subTraLock = new TransactionLock(null, this, part.PartName, "SubmitProjectPartMetadata", bSkipLock)) {
							PnPSyncConflicts conflicts = null;
							SubmitProjectPartMetadata(part, out conflicts);
							parts.Add(part);
							metadataConflictsData.SetConflicts(part.PartName, conflicts);
							// changed objects
							part.CollectChangedSettingFiles(metadataConflictsData.ChangedFiles, CollectChangedSettingFilesSetting.ProcessPower);
						}
					}
					prj.CollectStringTables(metadataConflictsData.ChangedFiles);
					prj.CollectXDBFile(metadataConflictsData.ChangedFiles);

					if (handler != null) {
						handler(SyncType.UploadingMetadata, metadataConflictsData);
						if (metadataConflictsData.Cancel) {
							throw new DocumentServiceException(ErrorCode.MetadataConflictCancel);
						}
					}
					// Files missing on the server are added to their recorded folder. Without one,
					// a folder mirroring the relative directory is created under the project
					// folder, e.g. LocalPath "Sub\a.xml" goes to folder "Sub". If the full path
					// does not start with ProjectFolderPath (ordinal, case-sensitive), folder
					// stays null and the file is not added.
					foreach (ChangedFile createdFile in metadataConflictsData.ChangedFiles.NoServerFiles) {
						if (createdFile.Resolve) {
							string filename = Path.GetFileName(createdFile.LocalPath);
							string localPath = Path.Combine(prj.ProjectFolderPath, createdFile.LocalPath);
							DocFolder folder = createdFile.Folder;
							if (folder == null) {
								if (Path.GetFullPath(localPath).StartsWith(prj.ProjectFolderPath, StringComparison.Ordinal)) {
									string subFolderDir = Path.GetDirectoryName(createdFile.LocalPath);
									DocFolder projDocFolder = GetProjectFolder();
									folder = CreateFolderWithCheck(projDocFolder, subFolderDir);
								}
							}
							if (folder != null) {
								AddFile(folder, filename, localPath, comments);
							}
						}
					}

					// Resolved updated files are uploaded with classification None and both
					// trailing flags false.
					foreach (ChangedFile updatedFile in metadataConflictsData.ChangedFiles.UpdatedFiles) {
						if (updatedFile.Resolve) {
							string path = Path.Combine(prj.ProjectFolderPath, updatedFile.LocalPath);
							UpdateFile(updatedFile.Folder, updatedFile.File, path, comments
														, FileClassification.None
														, false
														, false);
						}
					}

					// Files that no longer exist locally are removed from the vault when resolved.
					foreach (ChangedFile removedFile in metadataConflictsData.ChangedFiles.NoLocalFiles) {
						if (removedFile.Resolve) {
							RemoveFile(removedFile.Folder, removedFile.File);
						}
					}

					// Acceptance happens on the master databases, not the local ones, and only
					// after every file operation succeeded.
					foreach (Project part in parts) {
						GetMasterProjectPart(part.PartName, false).DataLinksManager.GetPnPDatabase().AcceptChanges();
					}

					// Runs inside the project lock as the final step, with bKeepCheckedOut
					// deciding whether the checkout stays.
					CheckInProjectAnchor(prj, bKeepCheckedOut, comments);
				}
			} catch (Exception ex) {
				// Rolls back the master databases of completed parts, ignoring individual
				// failures, before passing the error on.
				foreach (Project part in parts) {
					try {
						PnPDatabase ppDb = GetMasterProjectPart(part.PartName, false).DataLinksManager.GetPnPDatabase();
						ppDb.RejectChanges();
						ppDb.RejectMetadataChanges();
					} catch {
					}
				}
				HandleError(ex);
			}
		}

		/// <summary>
		/// Unlike the download path, neither database is invalidated here, and the master part is
		/// fetched with the single false flag.
		/// </summary>
		internal void SubmitProjectPartMetadata(Project prj, out PnPSyncConflicts conflicts) {
			conflicts = null;

			PnPDatabase masterPrj = GetMasterProjectPart(prj.PartName, false).DataLinksManager.GetPnPDatabase();
			PnPDatabase clientPrj = prj.DataLinksManager.GetPnPDatabase();

			// Create server provider
			PnPSyncProviderTable serverProvider = new PnPSyncProviderTable(masterPrj, new MetadataXLateProvider());

			// Create client provider
			PnPSyncProviderTable clientProvider = new PnPSyncProviderTable(clientPrj, null);

			// Create sync configuration
			PnPSyncConfigurationTable syncConfig = new PnPSyncConfigurationTable();
			string[] syncTables = MetadataTables(prj);
			foreach (string table in syncTables) {
				if (clientPrj.Tables.Contains(table) && masterPrj.Tables.Contains(table)) {
					AddTableToSyncConfig(syncConfig, table);
				}
			}

			// Create sync agent
			var syncAgent = new PnPSyncAgentTable(PnPSyncDirection.DownloadOnly, PnPSyncConflictResolution.ServerWins);
			syncAgent.ClientProvider = clientProvider;
			syncAgent.ServerProvider = serverProvider;
			syncAgent.Configuration = syncConfig;

			syncAgent.SynchronizeMetadata = true;

			// Metadata conflict resolver
			syncAgent.ConflictResolver = new MetadataConflictResolver(PnPSyncDirection.DownloadOnly, PnPSyncConflictResolution.ServerWins);

			// Download user changes
			syncAgent.Synchronize();
			conflicts = syncAgent.Conflicts;
		}

		/// <summary>
		/// Registers a table by name only; no column or filter settings are added.
		/// </summary>
		private void AddTableToSyncConfig(PnPSyncConfigurationTable config, string tabname) {
			PnPSyncTable masterTab = new PnPSyncTable(tabname);
			config.Tables.Add(masterTab);
		}

		/// <summary>
		/// Labels are not supported by this server; both label methods throw NotSupported.
		/// </summary>
		public DocLabel CreateLabel(PlantProject prj, string name) {
			throw new DocumentServiceException(ErrorCode.NotSupported);
		}

		public void GetLabel(PlantProject prj, DocLabel label) {
			throw new DocumentServiceException(ErrorCode.NotSupported);
		}

		/// <summary>
		/// Clears the vault ids of a newly added file's row and sets its checked-out value to -1.
		/// Only that row is accepted, so other pending changes in the database stay pending.
		/// Nothing happens when the file has no owner project or no row; errors go to HandleError.
		/// </summary>
		public void ProjectFileAdded(PnPProjectFile file) {
			try {
				Project prj = file.OwnerProject;
				if (prj != null) {
					PnPDatabase db = prj.DataLinksManager.GetPnPDatabase();
					PnPRow row = db.GetRow(file.Id);
					if (row != null) {
						row[VaultFileId] = DBNull.Value;
						row[VaultFileMasterId] = DBNull.Value;
						row[VaultCheckedOut] = -1;
						PnPRowIdArray rows = new PnPRowIdArray();
						rows.AddLast(file.Id);
						db.AcceptChanges(rows);
					}
				}
			} catch (Exception ex) {
				HandleError(ex);
			}
		}

		/// <summary>
		/// Requires a signed-in login and edit-settings permission. Uploads each resolved updated
		/// file under the same lock name as metadata submit, then deletes the PLOCK file in the
		/// project folder. Errors are reported with ListCommandInvalidOperation.
		/// </summary>
		public void UpdateProjectFiles(PlantProject prj, ChangedFiles files, string comments, MetadataSyncHandler handler) {
			if (m_login == null) {
				throw new DocumentServiceException(ErrorCode.UnableToSignIn);
			}
			ThrowIfNoPermissions(PermissionsToEditProjectSettings);

			try {
				using (TransactionLock traLock = new TransactionLock(prj, this, "SubmitProjectMetadata")) {
					foreach (ChangedFile updatedFile in files.UpdatedFiles) {
						if (updatedFile.Resolve) {
							string path = Path.Combine(prj.ProjectFolderPath, updatedFile.LocalPath);

							UpdateFile(updatedFile.Folder, updatedFile.File, path, comments
								, FileClassification.None
								, false
								, false);
						}
					}
					DeleteFileForced(Path.Combine(prj.ProjectFolderPath, PLOCK));

				}
			} catch (Exception ex) {
				HandleError(ex, ErrorCode.ListCommandInvalidOperation);
			}
		}

		#endregion

		#region IDocumentServer
		/// <summary>
		/// Reuses the document login's connection when present, otherwise builds one with Windows
		/// or standard authentication. Shows a single-selection dialog limited to files and returns
		/// the first selected entity as a doc file. Returns null when nothing is selected, and
		/// after HandleError if that returns.
		/// </summary>
		public DocFile SelectDocFile(string caption, List<Tuple<string, string>> flts) {
			try {
				Connection conn = null;

				if (m_doclogin != null) {
					conn = m_doclogin.Connection;
				} else {
					conn = new Connection(ServiceManager,
					m_vault,
					m_userSystemId,
					m_server,
					m_bIsWindowsAuthneticaton ? AuthenticationFlags.WindowsAuthentication : AuthenticationFlags.Standard);
				}

				Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.SelectEntitySettings settings12 = new Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.SelectEntitySettings();
				settings12.DialogCaption = caption;
				settings12.ActionableEntityClassIds.Add(Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClassIds.Files);
				settings12.MultipleSelect = false;
				
				var flt_cl = new List<Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.SelectEntitySettings.EntityFilter>();
				Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.SelectEntitySettings.EntityRegularExpressionFilter flt = null;

				foreach (var item in flts) {
					var f = new Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.SelectEntitySettings.EntityRegularExpressionFilter
						(item.Item1, item.Item2, Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClassIds.Files);
					flt_cl.Add(f);
					// The first filter in the list becomes the dialog's initial filter; with an
					// empty list it stays null.
					if (flt_cl.Count == 1) flt = f;
				}	

				settings12.ConfigureFilters(null, flt_cl, flt);
				Autodesk.DataManagement.Client.Framework.Vault.Forms.Results.SelectEntityResults x = Autodesk.DataManagement.Client.Framework.Vault.Forms.Library.SelectEntity(conn, settings12);
				if ((x != null) && (x.SelectedEntities != null) && x.SelectedEntities.Any()) {
					var fl = x.SelectedEntities.First().EntityIterationId;
					File file = GetFileById(fl);
					return MakeVaultDocFile(file);
				}
			} catch (Exception ex) {
				HandleError(ex);
			}

			return null;
		}

		/// <summary>
		/// No thumbnail, folder URL or recycle bin is offered; these members return null or an
		/// empty string.
		/// </summary>
		public override Stream GetThumbnail(PnPProjectDrawing dwg) {
			return null;
		}
		public string GetProjectFolderUrl(DocFolder dfolder, PlantProject plantPrj) {
			return string.Empty;
		}

		public DocFolder GetDocRecycleBin() { return null; }
		public string GetDocRecycleBinUri() { return null; }

		public Tuple<int, int> GetAutogenValue(string partName, string propertyName, string drawingGuid) {
			throw new DocumentServiceException(ErrorCode.NotSupported);
		}
		public Tuple<int, int, long> GetAutogenNextValue(string partName, string propertyName, string drawingGuid, int currentValue) {
			throw new DocumentServiceException(ErrorCode.NotSupported);
		}

		public override bool IsTagUnique(string partName, string tag) {
			throw new DocumentServiceException(ErrorCode.NotSupported);
		}
		public override bool ReserveTag(string partName, string tag) {
			throw new DocumentServiceException(ErrorCode.NotSupported);
		}
		public bool UpdateReservedTag(string partName, string tag, string oldTag) {
			throw new DocumentServiceException(ErrorCode.NotSupported);
		}
		public void DeleteReservedTag(string partName, string tag) {
			throw new DocumentServiceException(ErrorCode.NotSupported);
		}

		#endregion

		#region Vault local data storage handling

		/// <summary>
		/// Adds the master id, file id and sync id columns to the drawings table when absent, and
		/// the check-out state columns on request. Every column is checked first, so repeated calls
		/// add nothing twice.
		/// </summary>
		internal void AddVaultColumns(PnPDatabase db, bool bAddLocalCheckOutState) {
			PnPTable drawings = db.Tables[PnPDrawings];
			if (!drawings.Columns.Contains(VaultFileMasterId)) {
				PnPColumn VaultMasterId = new PnPColumn(VaultFileMasterId, typeof(long), -1);
				drawings.Columns.Add(VaultMasterId);
			}
			if (!drawings.Columns.Contains(VaultFileId)) {
				PnPColumn VaultFileIdColumn = new PnPColumn(VaultFileId, typeof(long), -1);
				drawings.Columns.Add(VaultFileIdColumn);
			}
			if (!drawings.Columns.Contains(VaultSyncId)) {
				PnPColumn VaultSyncIdColumn = new PnPColumn(VaultSyncId, typeof(string), 64);
				drawings.Columns.Add(VaultSyncIdColumn);
			}

			if (bAddLocalCheckOutState) {
				AddCheckOutStateColumn(db);
			}
		}
		/// <summary>
		/// Adds the checked-out and cloaked columns to the drawings table, each only if missing.
		/// </summary>
		internal void AddCheckOutStateColumn(PnPDatabase db) {
			PnPTable drawings = db.Tables[PnPDrawings];
			if (!drawings.Columns.Contains(VaultCheckedOut)) {
				PnPColumn checkedOut = new PnPColumn(VaultCheckedOut, typeof(long),-1);
				drawings.Columns.Add(checkedOut);
			}
			if (!drawings.Columns.Contains(VaultCloaked)) {
				PnPColumn cloaked = new PnPColumn(VaultCloaked, typeof(bool), -1);
				drawings.Columns.Add(cloaked);
			}
		}
		/// <summary>
		/// Removes all five vault columns that exist, including the check-out state ones, and
		/// leaves absent ones alone.
		/// </summary>
		internal void RemoveVaultColumns(PnPDatabase db) {
			PnPTable drawings = db.Tables[PnPDrawings];
			if (drawings.Columns.Contains(VaultFileMasterId)) {
				drawings.Columns.Remove(VaultFileMasterId);
			}
			if (drawings.Columns.Contains(VaultFileId)) {
				drawings.Columns.Remove(VaultFileId);
			}
			if (drawings.Columns.Contains(VaultSyncId)) {
				drawings.Columns.Remove(VaultSyncId);
			}
			if (drawings.Columns.Contains(VaultCheckedOut)) {
				drawings.Columns.Remove(VaultCheckedOut);
			}
			if (drawings.Columns.Contains(VaultCloaked)) {
				drawings.Columns.Remove(VaultCloaked);
			}
		}

		/// <summary>
		/// Does nothing without a project name. Otherwise it loops until the PnId master link
		/// connects in embedded mode, connecting and disconnecting only as a test.
		/// </summary>
		internal void VerifyMasterDb() {
			if (string.IsNullOrEmpty(ProjectName))
				return;
			PnPDatabaseLink ppLink = GetMasterDatabaseLink("PnId");
			bool bConnected = false, bChanged = false;
			while (!bConnected) {
				try { 
				string engine = ppLink.DatabaseEngine;
				PnPDbEngine dbEngine = PnPDbEngine.Create(PnPDatabase.ResolveEngineType(engine), engine);
				dbEngine.Connect(ppLink.ToDictionary(), PnPConnectionMode.Embedded);
				dbEngine.Disconnect();
				bConnected = true;
			   } catch (Exception ex) {
					// Rebuilds a connection string from every link parameter except the engine, so
					// the prompt shows plain connection settings.
					var builder1 = new DbConnectionStringBuilder();
					foreach (var item in ppLink) {
						if (string.Compare(item.Name, PnPDatabaseLink.DatabaseEngineParam, StringComparison.OrdinalIgnoreCase) != 0) {
							builder1[item.Name] = item.Value;
						}
					}

					string cs = builder1.ConnectionString;

					// A false answer ends the loop by throwing UnableToConnectToSourceDb. A true
					// answer builds a new link from the original engine plus every key of the
					// edited string, then retries.
					if (!FireUnableToSignIn(2, ref cs, ex))
						throw new DocumentServiceException(ErrorCode.UnableToConnectToSourceDb, ex);
					else {
						var newLink = new PnPDatabaseLink();
						newLink.Add(PnPDatabaseLink.DatabaseEngineParam, ppLink[PnPDatabaseLink.DatabaseEngineParam].Value);

						builder1.ConnectionString = cs;

						foreach (string key in builder1.Keys) {
							var val = builder1[key];
							newLink.Add(key, val);
					    }

						ppLink = newLink;
						bChanged = true;
					}
			   }
			};
		  // After a changed connection, each master link file is rewritten with the new
		  // parameters, keeping the InitialCatalog the file already held. It is then uploaded to
		  // the project folder with checkout flags set.
		  if (bChanged) {
			// Found connection change parameters
			var lks = GetMasterDatabaseLinkFileNames();
			foreach (string masterPath in lks) {
			  // Errors for a single link file are swallowed so the remaining files are still
			  // rewritten and uploaded.
			  try {
				PnPDatabaseLink masterLink = PnPDatabaseLink.FromXmlFile(masterPath);
				string masterDB = null;
				if (masterLink.Contains(InitialCatalog)) {
					masterDB = masterLink[InitialCatalog].Value as string;
					if (ppLink.Contains(InitialCatalog)) {
						ppLink[InitialCatalog].Value = masterDB;
					} else {
						ppLink.Add(InitialCatalog, masterDB);
					}
				}
                ppLink.ToXmlFile(masterPath);

				VaultDocFolder vFolr = GetProjectFolder() as VaultDocFolder;
				VaultDocFile vfile = GetDocFile(Path.GetFileName(masterPath)) as VaultDocFile;
	
				// upload db
				UpdateFile(vFolr, vfile, masterPath, "Fixing connection parameters", FileClassification.None, true, true);
			
			  } catch {
			// File not present or connection to server is not working
			}
		   }

		  // Expired only when files were uploaded, so later lookups read the new versions.
		  ExpireFileCache();
		  }
		}

		#endregion
	}
}
