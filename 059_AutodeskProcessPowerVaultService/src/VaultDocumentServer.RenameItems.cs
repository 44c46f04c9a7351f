/*
 * Moves, renames and retires project items so that the master project part and the Vault stay in
 * step, and runs the check-out and check-in workflows. Each public entry point first checks the
 * login and the permission set, then works inside an ExpireCache scope. Every entry point except
 * CheckOut also holds a TransactionLock on the item's project part, and each one hands off to an
 * internal helper chosen by the item's runtime type. Most helpers find the master copy of the item
 * by Guid and resolve its Vault ids with GetVaultFileIds. They change the master project before
 * the Vault, and when a later step fails they try to put the master change back. Failures end in
 * HandleError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Connectivity.WebServices;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.VaultService
{
	public partial class VaultDocumentServer : DocumentServer, IDisposable
	{
		#region File services

		/// <summary>
		/// Retires a Vault file without deleting it: the file is checked out unless bCheckedOut
		/// says it already is, then checked in again under its master id as a new version named
		/// "&lt;name&gt;.del", with the comment "Deleted".
		/// </summary>
		internal void DeleteByRename(Folder folder, Autodesk.Connectivity.WebServices.File mfile, string localpath, bool bCheckedOut)
		{
			Exception lastException = null;
			ByteArray data = null;
			long folderid = folder.Id;
			// checkout
			try
			{
				if (!bCheckedOut)
				{
					// The returned bytes in data are never read; the checkout only reserves the
					// file so that the later check-in can go through.
					CheckoutFile(mfile.Id, CheckoutFileOptions.Master, Environment.MachineName, localpath, "Plant Project", false, out data, localpath);
					bCheckedOut = true;
				}
			}
			catch (Exception ex)
			{
				lastException = ex;
			}
			if (!bCheckedOut)
			{
				// most likely the file has a pending update in Vault not downloaded to the client - the file template can't be found
				throw new DocumentServiceException(ErrorCode.FileCheckoutError, lastException);
			}
			// see if there IS a file with same name in this folder
			Autodesk.Connectivity.WebServices.File[] srcfiles = m_serviceManager.DocumentService.GetLatestFilesByFolderId(folderid, true);
			// Keys compare without case, so "A.dwg.del" and "a.dwg.del" count as the same name.
			// Only the key set matters; the stored 0 is never read.
			Dictionary<string, int> existent = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			foreach (Autodesk.Connectivity.WebServices.File df in srcfiles)
			{
				existent[df.Name] = 0;
			}
			// put a redline on the latest (check out, delete, check in) 
			ByteArray barray = new ByteArray();
			// The local copy is preferred as the content of the new version; the file is
			// downloaded from the Vault only when no local copy exists at localpath.
			if (System.IO.File.Exists(localpath))
			{
				barray.Bytes = ReadAllBytes(localpath);
			}
			else
			{
				DownloadFile(mfile, out barray, null);
			}
			// For example, "P-101.dwg" becomes "P-101.dwg.del", and EnsureUnique changes it if
			// that name is already among the folder's latest file names.
			string name = string.Format("{0}.del", mfile.Name);
			// ensure a unique name
			name = EnsureUnique(name, existent);

			// Because MasterId is passed, this adds a version to the same master instead of
			// creating a new file, so the history stays under the renamed entry.
			CheckinFile(mfile.MasterId, "Deleted", false, DateTime.Now, null, null, false, name, FileClassification.None, true, barray, null);
		}

		#endregion

		#region Folder services

		/// <summary>
		/// Looks up the master copy of a local folder and removes it only when
		/// GetChildrenCount(true, false) reports no children. A missing master part or a missing
		/// folder throws before anything is touched.
		/// </summary>
		internal void RemoveProjectFolder(PnPProjectFolder folder)
		{
			Project prj = folder.OwnerProject;
			string partname = GetProjectItemPartName(folder);
			Project mprj = GetMasterProjectPart(partname, true);
			if (mprj == null)
			{
				throw new DocumentServiceException(ErrorCode.MasterReferenceNotFound);
			}
			PnPProjectFolder mfolder = mprj.GetProjectItem(folder.Guid) as PnPProjectFolder;
			if (mfolder == null)
			{
				throw new DocumentServiceException(ErrorCode.ProjectItemNotFound);
			}
			// remove master folder only if no references
			if (mfolder.GetChildrenCount(true, false) > 0)
			{
				throw new DocumentServiceException(ErrorCode.FolderNotEmpty);
			}
			// The relative drawing directory comes from the local project, not from the master
			// part.
			RemoveMasterProjectFolder(mfolder, prj.ProjectDwgDirectoryRelative);
		}

		/// <summary>
		/// Deletes the folder's Vault hierarchy first and then removes the folder from the project,
		/// so a failed Vault delete leaves the project item in place.
		/// </summary>
		internal void RemoveMasterProjectFolder(PnPProjectFolder folder, string dwgrelfolder)
		{
			Project prj = folder.OwnerProject;
			long vfolderid = -1;
			long vfileid = -1;

			try
			{
				if (GetVaultFileIds(prj, folder.Id, out vfolderid, out vfileid) == false)
				{
					throw new DocumentServiceException(ErrorCode.ProjectItemNotFound);
				}
				// we must have a folder both in VAULT and in PnP at this point
				Folder foundfolder = GetFolderById(vfileid);
				// The vfileid value from GetVaultFileIds is used here as the Vault folder id. When
				// no Vault folder is found, only the project item is removed.
				if (foundfolder != null)
				{
					// remove folder and its children
					m_serviceManager.DocumentService.DeleteFolderHierarchy(foundfolder.Id);
				}
				// the project file can be deleted safely
				prj.RemoveProjectItem(folder.Guid);
			}
			catch (DocumentServiceException)
			{
				// Service exceptions pass through unchanged; any other exception goes through
				// HandleError and is then rethrown as well.
				throw;
			}
			catch (Exception ex)
			{
				HandleError(ex);
				throw;
			}
		}

		#endregion

		#region Project Items management public API
		/// <summary>
		/// Moves a file or folder under newparent. The item must not be null, and any type other
		/// than file or folder throws UnknownError.
		/// </summary>
		public void UpdateProjectItemParent(PnPProjectItem projectItem, PnPProjectFolder newparent, bool bMoveFolderOnDisk)
		{
			if (m_login == null)
			{
				throw new DocumentServiceException(ErrorCode.NotLoggedIn);
			}
			if (projectItem == null)
			{
				throw new System.NullReferenceException("project item must be not null");
			}
			ThrowIfNoPermissions(PermissionsToManageProjectStructure);
			PlantProject pp = null;
			if( projectItem.OwnerProject != null )
				pp = projectItem.OwnerProject.OwnerPlantProject;
			// The cache is expired and the part's transaction lock is held for the whole move, so
			// both helpers run under the same lock.
			using (new VaultService.ExpireCache(this))
			{
				using (new TransactionLock(pp, this, projectItem.OwnerProject.PartName, "UpdateProjectItemParent"))
				{
					if (projectItem is PnPProjectFile)
					{
						UpdateProjectFileParent(projectItem as PnPProjectFile, newparent);
					}
					else if (projectItem is PnPProjectFolder)
					{
						UpdateProjectFolderParent(projectItem as PnPProjectFolder, newparent, bMoveFolderOnDisk);
					}
					else
					{
						throw new DocumentServiceException(ErrorCode.UnknownError);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Moves a project file in the master part and then moves its Vault file. On success the
		/// master row is committed, and on any failure it is rolled back.
		/// </summary>
		internal void UpdateProjectFileParent(PnPProjectFile pfile, PnPProjectFolder newparent)
		{
			int itemid = -1;

			Project prj = null;

			try
			{
				string partname = GetProjectItemPartName(pfile);
				Project lprj = pfile.OwnerProject;
				prj = GetMasterProjectPart(partname, true);
				if (prj == null)
				{
					throw new DocumentServiceException(ErrorCode.MasterReferenceNotFound);
				}
				PnPProjectFile mpfile = prj.GetProjectItem(pfile.Guid) as PnPProjectFile;
				if (mpfile == null)
				{
					throw new DocumentServiceException(ErrorCode.ProjectItemNotFound);
				}
				int newparentid = -1;
				PnPProjectFolder newparentfolder = null;
				// A null newparent leaves newparentid at -1, and that value is passed on to
				// MoveProjectFile unchanged.
				if (newparent != null)
				{
					newparentfolder = prj.GetProjectItem(newparent.Guid) as PnPProjectFolder;
					if (newparentfolder == null)
					{
						throw new DocumentServiceException(ErrorCode.ProjectItemNotFound);
					}
				}
				if (newparentfolder != null)
				{
					newparentid = newparentfolder.Id;
				}

				long vfolderid = -1;
				long vfileid = -1;
				if (GetVaultFileIds(prj, mpfile.Id, out vfolderid, out vfileid) == false)
				{
					throw new DocumentServiceException(ErrorCode.ProjectItemNotFound);
				}

				long newvfolderid = -1;

				// This is computed from the local pfile before the master moves, so newvfolderid
				// is the Vault folder the file is in now. vnewparent2 below gives the destination
				// folder.
				VaultDocFolder vnewparent = GetProjectItemDocFolder(pfile) as VaultDocFolder;
				if (vnewparent != null)
				{
					newvfolderid = vnewparent.Folder.Id;
				}

				// itemid is set before the move so that the catch rolls back the master row even
				// when MoveProjectFile itself fails.
				itemid = mpfile.Id;

				// move the master project file
				if (prj.MoveProjectFile(mpfile.Id, newparentid, lprj.ProjectDwgDirectoryRelative, false, false) == false)
				{
					throw new DocumentServiceException(ErrorCode.CannotMoveProjectItem);
				}
                // The file is read again after the move so that GetProjectItemDocFolder resolves
                // the folder at its new location.
                mpfile = prj.GetProjectItem(mpfile.Id) as PnPProjectFile;

				// move the vault file
				long newvfolderid2 = -1;
				VaultDocFolder vnewparent2 = GetProjectItemDocFolder(mpfile) as VaultDocFolder;
				if (vnewparent2 != null)
				{
					newvfolderid2 = vnewparent2.Folder.Id;
				}

                Autodesk.Connectivity.WebServices.File vfile = null;
                // For drawings, the latest relations file is fetched before the move and then
                // moved between the same two Vault folders.
                if (pfile is PnPProjectDrawing)
                {
                    vfile = GetLatestRelationsFile(vfolderid);
                }

				m_serviceManager.DocumentService.MoveFile(vfolderid, newvfolderid, newvfolderid2);

                if (vfile != null)
                {
                    m_serviceManager.DocumentService.MoveFile(vfile.MasterId, newvfolderid, newvfolderid2);
                }

				// commit
				CommitRow(prj.DataLinksManager.GetPnPDatabase(), itemid);
			}
			catch (Exception ex)
			{
				// Rollback runs only when the master part was found and itemid was reached; a
				// failure in the rollback itself is ignored so that the original exception still
				// reaches HandleError.
				if (prj != null && itemid > 0)
				{
					try
					{
						RollbackRow(prj.DataLinksManager.GetPnPDatabase(), itemid);
					}
					catch
					{
					}
				}
				HandleError(ex);
			}
		}

		/// <summary>
		/// Moves a folder in the master part, optionally moving it on disk too, and then rebuilds
		/// its Vault location through UpdateFolderPath. If a step fails after the master move, it
		/// tries to move the folder back under its old parent.
		/// </summary>
		internal void UpdateProjectFolderParent(PnPProjectFolder folder, PnPProjectFolder newparent, bool bMoveFolderOnDisk)
		{
			int itemid = -1;
			string rollbackpath = string.Empty;

			Project prj = null;

			try
			{
				string partname = GetProjectItemPartName(folder);
				Project lprj = folder.OwnerProject;
				prj = GetMasterProjectPart(partname, true);
				if (prj == null)
				{
					throw new DocumentServiceException(ErrorCode.MasterReferenceNotFound);
				}
				PnPProjectFolder mfolder = prj.GetProjectItem(folder.Guid) as PnPProjectFolder;
				if (mfolder == null)
				{
					throw new DocumentServiceException(ErrorCode.ProjectItemNotFound);
				}
				int newparentid = -1;
				PnPProjectFolder newparentfolder = null;
				if (newparent != null)
				{
					newparentfolder = prj.GetProjectItem(newparent.Guid) as PnPProjectFolder;
					if (newparentfolder == null)
					{
						throw new DocumentServiceException(ErrorCode.ProjectItemNotFound);
					}
				}
				if (newparentfolder != null)
				{
					newparentid = newparentfolder.Id;
				}

				// check new parent for an existing folder by the same name
				if (prj.GetChildFolder(newparentid, folder.Name) != null)
				{
					// The name clash is checked with the local folder's name against the target
					// parent in the master part.
					throw new DocumentServiceException(ErrorCode.FolderAlreadyExists);
				}

				// The folder's path from before the move is saved so that the old parent can be
				// found again during rollback.
				rollbackpath = mfolder.Folder;

				// move the master project folder
				if (prj.MoveProjectFolder(mfolder.Id, newparentid, lprj.ProjectDwgDirectoryRelative, true, bMoveFolderOnDisk, false) == false)
				{
					throw new DocumentServiceException(ErrorCode.CannotMoveProjectItem);
				}

				// Unlike the file case, itemid is set only after a successful master move, so the
				// catch undoes only a move that actually happened.
				itemid = mfolder.Id;
				// The folder is read again so that UpdateFolderPath builds the Vault path from the
				// new parent. Passing false makes an existing folder at that path an error instead
				// of a silent success.
				mfolder = prj.GetProjectItem(mfolder.Id) as PnPProjectFolder;
				// move the vault folder, containing only the folder
				UpdateFolderPath(mfolder, lprj.ProjectDwgDirectoryRelative, false);
			}
			catch (Exception ex)
			{
				if (prj != null && itemid > 0)
				{
					try
					{
						int rollbackfolderid = -1;
						// If the old path cannot be resolved, rollbackfolderid stays -1 and that
						// value is passed to MoveProjectFolder as the parent.
						if (!String.IsNullOrEmpty(rollbackpath))
						{
							PnPProjectItem rollbackfolder = prj.FindProjectItem(rollbackpath);
							if (rollbackfolder != null)
							{
								rollbackfolderid = rollbackfolder.Id;
							}
						}

						prj.MoveProjectFolder(itemid, rollbackfolderid, prj.ProjectDwgDirectoryRelative, true, bMoveFolderOnDisk, false);
					}
					catch
					{
					}
				}
				HandleError(ex);
			}
		}		

		#region Project Items management public API
		/// <summary>
		/// Renames an item under the part's transaction lock. Drawings and misc items share the
		/// file rename path, spec items are ignored without error, folders use the folder path, and
		/// any other type throws UnknownError.
		/// </summary>
		public void RenameProjectItem(PnPProjectItem projectItem, string name, bool bRenameFolderOnDisk)
		{
			if (m_login == null)
			{
				throw new DocumentServiceException(ErrorCode.NotLoggedIn);
			}
			if (projectItem == null)
			{
				throw new System.NullReferenceException("project item must be not null");
			}
			ThrowIfNoPermissions(PermissionsToManageProjectStructure);
			PlantProject pp = null;
			if (projectItem.OwnerProject != null)
				pp = projectItem.OwnerProject.OwnerPlantProject;

			using (new VaultService.ExpireCache(this))
			{
				using (new TransactionLock(pp, this, projectItem.OwnerProject.PartName, "RenameProjectItem"))
				{
					if (projectItem is PnPProjectDrawing)
					{
						RenameProjectFile(projectItem as PnPProjectFile, name);
					}
					else if (projectItem is PnPProjectMiscItem)
					{
						RenameProjectFile(projectItem as PnPProjectFile, name);
					}
					else if (projectItem is PnPProjectSpecItem)
					{
						// specifications cannot be renamed
					}
					else if (projectItem is PnPProjectFolder)
					{
						RenameProjectFolder(projectItem as PnPProjectFolder, name, bRenameFolderOnDisk);
					}
					else
					{
						throw new DocumentServiceException(ErrorCode.UnknownError);
					}
				}
			}
		}
		#endregion
		#region Project Item Update service

		/// <summary>
		/// Renames a file through RenameMasterProjectFile, passing the master item, the Vault ids,
		/// the local resolved path and the local project's drawing directory.
		/// </summary>
		internal void RenameProjectFile(PnPProjectFile dwg, string newname)
		{
			try
			{
				string partname = GetProjectItemPartName(dwg);
				Project prj = dwg.OwnerProject;
				Project mprj = GetMasterProjectPart(partname, true);
				if (mprj == null)
				{
					throw new DocumentServiceException(ErrorCode.MasterReferenceNotFound);
				}
				PnPProjectFile mpfile = mprj.GetProjectItem(dwg.Guid) as PnPProjectFile;
				if (mpfile == null)
				{
					throw new DocumentServiceException(ErrorCode.ProjectItemNotFound);
				}

				long vfolderid=-1;
				long vfileid=-1;
				// The Vault ids are resolved from the local project and the local item id. If none
				// are found, the method returns without renaming anything.
				if (GetVaultFileIds(prj, dwg.Id, out vfolderid, out vfileid))
				{
					RenameMasterProjectFile(mpfile, vfolderid, vfileid, LocalResolvedFilePath(dwg), prj.ProjectDwgDirectory, newname, false, true, dwg);
				}
			}
			catch (Exception ex)
			{
				HandleError(ex);
			}
		}

		/// <summary>
		/// Renames a folder in the master part first and then renames its Vault folder. If the
		/// Vault rename fails, the master rename is undone.
		/// </summary>
		internal void RenameProjectFolder(PnPProjectFolder folder, string name, bool bRenameFolderOnDisk)
		{
			try
			{
				string partname = GetProjectItemPartName(folder);
				Project prj = folder.OwnerProject;
				Project mprj = GetMasterProjectPart(partname, true);
				if (mprj == null)
				{
					throw new DocumentServiceException(ErrorCode.MasterReferenceNotFound);
				}
				PnPProjectFolder mpfolder = mprj.GetProjectItem(folder.Guid) as PnPProjectFolder;
				if (mpfolder == null)
				{
					throw new DocumentServiceException(ErrorCode.ProjectItemNotFound);
				}

				long vfolderid=-1;
				long vfileid=-1;
				if (GetVaultFileIds(prj, folder.Id, out vfolderid, out vfileid))
				{
					string oldname = mpfolder.Name;
					// The master rename comes first; a false result throws before the Vault is
					// touched.
					if (mprj.RenameFolder(mpfolder.Id, name, true, bRenameFolderOnDisk, false) == false)
					{
						throw new DocumentServiceException(ErrorCode.CannotRenameProjectFolder);
					}
					try
					{
						// As in RemoveMasterProjectFolder, vfileid holds the Vault folder id here.
						m_serviceManager.DocumentService.UpdateFolderName(vfileid, name);
					}
					catch
					{
						// try to rollback 
						if (oldname != null)
						{
							mprj.RenameFolder(mpfolder.Id, oldname, true, bRenameFolderOnDisk, false);
						}
						// rethrow exception
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				HandleError(ex);
			}
		}

		/// <summary>
		/// Copies the local folder's data onto the master folder with the same Guid; CheckIn uses
		/// it for folders.
		/// </summary>
		internal void UpdateProjectFolder(PnPProjectFolder folder)
		{
			try
			{
				string partname = GetProjectItemPartName(folder);
				Project mprj = GetMasterProjectPart(partname, true);
				if (mprj == null)
				{
					throw new DocumentServiceException(ErrorCode.MasterReferenceNotFound);
				}
				mprj.UpdateFolder(folder.Guid, folder);
			}
			catch (Exception ex)
			{
				HandleError(ex);
			}
		}

		/// <summary>
		/// Places the folder's Vault counterpart at the path MakeFolderPath builds, creating any
		/// missing intermediate Vault folders along the way. The folder is then moved under the
		/// last one.
		/// </summary>
		internal void UpdateFolderPath(PnPProjectFolder folder, string itemsroot, bool bUseExistent)
		{
			Project prj = folder.OwnerProject;

			long vfolderid=-1;
			long vfileid=-1;
			Folder fld = null;
			Folder foundfolder = null;
			try
			{
				if (GetVaultFileIds(prj, folder.Id, out vfolderid, out vfileid))
				{
					string fldpath = MakeFolderPath(folder, itemsroot);
					foundfolder = FindFolderByPath(fldpath);
					// Only an exact match, ignoring case, counts as the folder already being
					// there; bUseExistent decides whether that is accepted or is an error.
					if (foundfolder != null && string.Compare(foundfolder.FullName, fldpath, StringComparison.OrdinalIgnoreCase)==0)
					{
						if (bUseExistent)
						{
							return;
						}
						throw new DocumentServiceException(ErrorCode.FolderAlreadyExists);
					}
					// ok, create it that way - this will create all intermediate folders
					string[] names = fldpath.Split(new char[] { '/' });
					Folder parentfldloop = null;
					string folderpath = string.Empty;
					// The last segment is skipped, so the loop resolves only the parent chain. For
					// "Root/Proj/Area1/Pumps" it looks up "Root", "Root/Proj" and
					// "Root/Proj/Area1" in turn, creates any missing one under the previous, and
					// leaves fld at Area1.
					for (int i = 0; i < (names.Length - 1); i++)
					{
						string fldname = names[i];
						folderpath += fldname;
						fld = FindFolderByPath(folderpath);
						if (fld == null)
						{
							// the root should exist already
							if (parentfldloop == null)
							{
								// A missing first segment cannot be created because there is no
								// parent to add it under.
								throw new DocumentServiceException(ErrorCode.MissingFolder);
							}
							fld = m_serviceManager.DocumentService.AddFolder(fldname, parentfldloop.Id, false);
						}
						folderpath += "/";
						parentfldloop = fld;
					}
					if (string.Compare(folder.Name, fld.Name, StringComparison.Ordinal) != 0)
					{
						m_serviceManager.DocumentService.UpdateFolderName(vfileid, folder.Name);
					}
					// vfileid is the Vault folder being placed, and fld is the parent that the
					// loop resolved.
					m_serviceManager.DocumentService.MoveFolder(vfileid, fld.Id);
				}
			}
			catch( Exception ex )
			{
				HandleError(ex);
			}
		}
		#endregion


		#region Workflows
		//! explicit check out to the vault service
		public override void CheckOut(PnPProjectFile projectFile, string comments, bool bDownloadFile, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
		{
			// Checks out a project file and syncs it locally. If the sync fails, only a checkout
			// made by this call is undone.
			conflicts = null;
			if (m_login == null)
			{
				throw new DocumentServiceException(ErrorCode.NotLoggedIn);
			}
			ThrowIfNoPermissions(PermissionsToCheckOutCheckInFile);
			using (new VaultService.ExpireCache(this))
			{
				long vmasterid = -1;
				Autodesk.Connectivity.WebServices.File vdoc = null;
				try
				{
					if (GetFileVaultFolder(projectFile) == null)
					{
						throw new DocumentServiceException(ErrorCode.MissingDrawingFolder);
					}

					ByteArray barray = null;

					// get the vault master id
					vmasterid = GetLongProjectItemProperty(projectFile, this.GetProjectItemPartName(projectFile), false, VaultFileMasterId, -1);
					// A negative master id means the item was never linked to a Vault file.
					if (vmasterid < 0)
					{
						throw new DocumentServiceException(ErrorCode.InvalidFileReference);
					}

					// get the LOCAL path for the file
					string oldvaultpath = LocalResolvedFilePath(projectFile);
					string newvaultpath = Path.GetDirectoryName(oldvaultpath);

					// it may be we can't syncronize, we should abort the operation then and inform the user.
					// get the latest version of the file and check for match
					Autodesk.Connectivity.WebServices.File latestfile = m_serviceManager.DocumentService.GetLatestFileByMasterId(vmasterid);

					// check if the file id matches the local - if not most likely
					// the file has been renamed/moved
					if (GetLongProjectItemProperty(projectFile, this.GetProjectItemPartName(projectFile), true, VaultFileId, -1) != latestfile.Id)
					{
						// check if we have the checked out status set
						string syncid = GetProjectItemProperty(projectFile, GetProjectItemPartName(projectFile), true, VaultSyncId) as string;
						// A stored file id that differs from the latest version means the file
						// changed in the Vault. If the sync id suggests the project data is not on
						// this site, the checkout stops with ProjectMovedWarning.
						if (IsFileProjectDataPossiblyNotOnSite(latestfile, syncid))
						{
							throw new DocumentServiceException(ErrorCode.ProjectMovedWarning);
						}
						// The stored ids are brought up to date only while nobody holds the latest
						// version.
						if (latestfile.CheckedOut == false)
						{
							// ok, update the data
							SetFileIdsForProjectItem(projectFile, GetProjectItemPartName(projectFile), vmasterid, latestfile.Id, syncid, CheckOutState.Undefined, latestfile.Cloaked, null, true, true);
						}
					}

					if (System.IO.File.Exists(oldvaultpath))
					{
						// A local file whose last write time equals the Vault version's ModDate is
						// taken as current, so no download is requested.
						if (System.IO.File.GetLastWriteTime(oldvaultpath).CompareTo(latestfile.ModDate) == 0)
						{
							bDownloadFile = false;
						}
					}
					// vdoc is set only once the checkout succeeds, so an exception before this
					// line reaches the outer catch with vdoc null and nothing is undone.
					vdoc = CheckoutFile(latestfile.Id, CheckoutFileOptions.Master, Environment.MachineName, oldvaultpath, comments, bDownloadFile, out barray, LocalResolvedFilePath(projectFile));
					if (bDownloadFile == false)
					{
						barray = null;	// response from server includes file contents if we specified True to DownloadFile parameter of the method
					}
					try
					{
						// For drawings, the file-related data is synced from the master part into
						// the local project after the drawing sync; CheckIn syncs in the opposite
						// direction.
						if (projectFile is PnPProjectDrawing)
						{
							DownloadAndSyncDrawing(projectFile as PnPProjectDrawing, barray, vdoc, syncHandler, out conflicts, CheckOutState.CheckedOut, true, false, true, true);
							Project prj = projectFile.OwnerProject;
							string partname = GetProjectItemPartName(projectFile);
							Project prjmaster = GetMasterProjectPart(partname, false);
							SyncFileRelatedData(prjmaster, prj);
						}
						else if (projectFile is PnPProjectMiscItem)
						{
							DownloadFile(projectFile as PnPProjectMiscItem, barray, vdoc, CheckOutState.CheckedOut, true);
						}
						else if (projectFile is PnPProjectSpecItem)
						{
							DownloadSpecFile(projectFile as PnPProjectSpecItem, barray, vdoc, CheckOutState.CheckedOut, true);
						}
					}
					catch
					{
						// A checkout held before this call, read from the state before this checkout,
						// is kept; the outer handler undoes only a checkout made here through vdoc.
						if (latestfile.CheckedOut == true)
						{
							vdoc = null;
						}
						throw;
					}
				}
				catch (Exception ex)
				{
					// The checkout is undone through the master id of the checked-out version, and
					// the local resolved path is passed along.
					if (vdoc != null)
					{
						ByteArray barray = null;
						UndoCheckoutFile(vdoc.MasterId, false, out barray, LocalResolvedFilePath(projectFile));
					}
					HandleError(ex);
				}
			}
		}

		/// <summary>
		/// Checks in an item under the part's transaction lock. Drawings also push their
		/// file-related data to the master part, folders only update the master folder, and other
		/// item types do nothing.
		/// </summary>
		public override void CheckIn(PnPProjectItem projectItem, string comments, bool bKeepCheckedOut, SyncHandler syncHandler, List<ProjectFileAssociation> assoc, out PnPSyncConflicts conflicts)
		{
			conflicts = null;
			if (m_login == null)
			{
				throw new DocumentServiceException(ErrorCode.NotLoggedIn);
			}
			ThrowIfNoPermissions(PermissionsToCheckOutCheckInFile);
			PlantProject pp = projectItem.OwnerProject!=null?projectItem.OwnerProject.OwnerPlantProject:null;
			using (new VaultService.ExpireCache(this))
			{
				// check for duplicate
				if (projectItem is PnPProjectFile && IsNewDuplicate(projectItem as PnPProjectFile))
				{
					// A new file that duplicates an existing one is rejected before the
					// transaction lock is taken.
					throw new DocumentServiceException(ErrorCode.ProjectItemAlreadyExists);
				}
				using (new TransactionLock(pp, this, projectItem.OwnerProject.PartName, "CheckIn"))
				{
					if (projectItem is PnPProjectDrawing)
					{
						CheckInDrawing(projectItem as PnPProjectDrawing, comments, bKeepCheckedOut, true, true, syncHandler, out conflicts);
                       
						string partname = GetProjectItemPartName( projectItem );
                        Project prjmaster = GetMasterProjectPart(partname, false);
                        // The local project is the source here, and the master part is the
                        // destination.
                        SyncFileRelatedData(projectItem.OwnerProject, prjmaster);
					}
					else if (projectItem is PnPProjectMiscItem)
					{
						CheckInMiscItem(projectItem as PnPProjectMiscItem, comments, bKeepCheckedOut);
					}
					else if (projectItem is PnPProjectSpecItem)
					{
						CheckInSpecItem(projectItem as PnPProjectSpecItem, comments, bKeepCheckedOut);
					}
					else if (projectItem is PnPProjectFolder)
					{
						UpdateProjectFolder(projectItem as PnPProjectFolder);
					}
				}
			}
		}
		#endregion
	}
}
