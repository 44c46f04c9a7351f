/*
 * Moves project files between Vault and the local project folder. The download methods first copy
 * any existing local file to a ".dbk" backup. They then write the new bytes, set file times and
 * the read-only flag, and store the Vault master and version ids on the project item. Drawings can
 * also be opened in a side Database, synchronized against the master project part, and saved back.
 * Lower-level helpers fetch file contents in ranged parts through download tickets and upload
 * streams in 4 MB chunks under one transfer header. The check-in, add, checkout, undo-checkout and
 * ticket-download wrappers record checksum and dates through WriteVFile.
 */
using System;
using System.IO;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.Connectivity.WebServices;
using Autodesk.ProcessPower.VaultService;
using File = Autodesk.Connectivity.WebServices.File;

namespace Autodesk.ProcessPower.VaultService
{
	public partial class VaultDocumentServer : Autodesk.ProcessPower.ProjectManager.DocumentServer, IDisposable
	{
		/// <summary>
		/// Resolves the Vault folder for a project item by trying, in order, the item's explicit
		/// Folder, the directory part of a file item's relative name, and the project's relative
		/// drawing directory searched from the project root; the result is null when the chosen
		/// route finds nothing.
		/// </summary>
		internal DocFolder GetProjectItemDocFolder(PnPProjectItem pitem)
		{
			Project owner = pitem.OwnerProject;
			DocFolder res = null;
			String relPath = String.Empty;
			String fileName = String.Empty;

			// Only file items have a relative name; for others fileName and relPath stay empty.
			// "Area1/P-001.dwg" gives relPath "Area1", while a bare "P-001.dwg" gives an empty
			// relPath and drops to the default directory.
			PnPProjectFile fitem = pitem as PnPProjectFile;
			if (fitem != null)
				fileName = fitem.RelativeFileName;

			if (!String.IsNullOrEmpty(fileName))
				relPath = Path.GetDirectoryName(fileName);

			if (!String.IsNullOrEmpty(pitem.Folder))
			{
				// got Folder
				PnPProjectFolder folder = owner.GetFolder(pitem.Folder);
				// An unknown folder name leaves res null; the relPath and default routes are not
				// tried in that case.
				if (folder != null)
				{
					res = GetDocFolder(folder);
				}
			}
			else if (!String.IsNullOrEmpty(relPath))
			{
				//from drawing(blockiversion, aux, report) or from file
				res = GetDocFolder(relPath);
			}
			else
			{
				String defPath = owner.ProjectDwgDirectoryRelative;
				
				DocFolder root = GetProjectFolder();
				DocFolder[] folders = FindFolders(root, defPath, true);
				// Only a single unambiguous match is accepted; zero or several matches leave res
				// null.
				if ((folders != null) && (folders.Length == 1))
					res = folders[0];
			}

			return res;
		}
		/// <summary>
		/// Replaces the local drawing with downloaded bytes and, when bSync is set, reconciles its
		/// data with the master project part; conflicts is set only when a synchronization actually
		/// runs.
		/// </summary>
		internal void DownloadAndSyncDrawing(PnPProjectDrawing dwg, ByteArray bytes, Autodesk.Connectivity.WebServices.File file, SyncHandler syncHandler, out PnPSyncConflicts conflicts, CheckOutState checkOut, Boolean bSync, Boolean bForceSync, Boolean bForceUpdateWriteTime, Boolean bLatest)
		{
			conflicts = null;

			long fmasterId = file.MasterId;
			long fileId = file.Id;
			bool? cloaked = file.Cloaked;

			if (bytes == null)
			{
				// With no bytes nothing is written; only a checked-out drawing gets its stored ids
				// refreshed, and every other state returns untouched.
				if (checkOut == CheckOutState.CheckedOut)
				{
					String partname = dwg.OwnerProject.PartName;
					long curFileId = GetLongProjectItemProperty(dwg, partname, false, VaultDocumentServer.VaultFileId, -1);
					File latest = ServiceManager.DocumentService.GetFileByVersion(file.MasterId, file.MaxCkInVerNum);
					long? ts = null;
					// The local timestamp is carried over only when the recorded file id equals
					// the latest checked-in version's id; otherwise ts stays null.
					if (curFileId == latest.Id)
					{
						ts = GetProjectItemTimestamp(dwg, true);
					}
					SetFileIdsForProjectItem(dwg, partname, fmasterId, fileId, null, checkOut, cloaked, ts, false, true);
					// checkOut is CheckedOut in this branch, so the comparison passes false.
					SetFileReadOnly(LocalResolvedFilePath(dwg), checkOut == CheckOutState.CheckedIn);
				}
				return;
			}

			// dbname is the absolute local path of the drawing; fileName is its ".dbk" backup
			// beside it.
			String dbname = Path.Combine(Path.GetDirectoryName(dwg.OwnerProject.ProjectXmlFile), dwg.RelativeFileName);
			String fileName = String.Format("{0}.dbk", dbname);

			Database dwgdb = null;
			// phase records progress for the catch block: 0 before the backup, 1 while writing, 2
			// during sync, 3 after the save.
			int phase = 0;

			try
			{
				//отсоединяем файл перед записью: 
				if (System.IO.File.Exists(dbname))
					OverwriteFileForced(dbname, fileName);

				phase = 1;
				//пишем файл на диск
				WriteBytesToFile(dbname, bytes);
				//отображаем прогресс...
				NotifyDocOperationProgessDownloaded(dbname);


				if (bSync)
				{
					phase = 2;

					Project owner = dwg.OwnerProject;
					Boolean added = false;

					if (dwgdb == null)
					{
						// An empty database with no document attached, so the drawing can be read
						// and saved without opening it in the editor.
						dwgdb = new Database(false, true);
					}

					dwgdb.ReadDwgFile(LocalResolvedFilePath(dwg), FileShare.ReadWrite, false, null);
					owner.DataLinksManager.EnlistDrawing(dwgdb, true);

					// The sync runs only when forced or when the project reports the drawing as
					// out of sync.
					if (bForceSync || owner.IsDrawingOutOfSync(dbname, dwgdb))
					{
						String pname = GetProjectItemPartName(dwg);
						Project part = GetMasterProjectPart(pname, true);

						using (new SyncHandlerHelper((owner.DataLinksManager),
												(part.DataLinksManager),
												SyncType.Download,
												syncHandler))
						{
							conflicts = new PnPSyncConflicts();

							// added marks that the drawing must be saved. It is cleared after the
							// bLatest commit path and when the drawing's version requires
							// migration, in which case no update is made.
							added = true;
							if (bLatest)
							{
								PnPRowIdArray updownRowIds = new PnPRowIdArray();
								PnPRowIdArray updownPartRowIds = new PnPRowIdArray();

								updownRowIds.AddLast(dwg.Id);
								PnPProjectItem pitem = part.GetProjectItem(dwg.Guid);
								updownPartRowIds.AddLast(pitem.Id);
								PnPRowIdArray idsConflicted = owner.DataLinksManager.UpdateDrawings(updownRowIds,
																							part.DataLinksManager,
																							updownPartRowIds,
																							ref conflicts);
								// Accepts pending changes for the row ids that UpdateDrawings
								// returned as conflicted.
								owner.DataLinksManager.GetPnPDatabase().AcceptChanges(idsConflicted);
								added = false;
							}
							else
								if (!PnPProjectUtils.IsDwgVersionRequireMigration(PnPProjectUtils.GetDwgVersion(dwgdb)))
							{
								owner.UpdatePnPDrawing(dwgdb, dbname, ref conflicts);
							}
							else
								added = false;
						}
					}

					if (added)
					{
						//сохраняем dwg файл ... иначе свойство "вид в эксплорере" не затирается...
						DataLinksManager.DatabaseToForceSaveComplete = dwgdb;
						// The working database is swapped to dwgdb for the save and restored in
						// finally, so the host's working database returns even if SaveAs throws.
						Database curdb = HostApplicationServices.WorkingDatabase;
						try
						{
							// Bug # 180344
							// During this save, it writes out custom OPM always as "Pn_3D_object".
							// during the normal save, we try to and figure out if its a PPG_Document
							// since its also a "PnPDocument" and if so, we leave its extra informaiont intact,
							// otherwise we start fresh as a Pn_3D_Object.  Stripping out the thumbnail
							// is OK since we will be regenerating it with exactly the same bitmap follwing this save
							// as we did prior to this save.
							HostApplicationServices.WorkingDatabase = dwgdb;
							dwgdb.RetainOriginalThumbnailBitmap = true;

							// Saves over dbname, the file just written from the download, in
							// AC1032 format.
							dwgdb.SaveAs(dbname, true, DwgVersion.AC1032, null);
						}
						finally
						{
							DataLinksManager.DatabaseToForceSaveComplete = null;
							HostApplicationServices.WorkingDatabase = curdb;
						}

						// Saving the DWG should update the timestamp as well, no need to force update. 
						bForceUpdateWriteTime = false;
					}
					else
					{
						//если происходит commit (getLatest), то нет необходимости сохранять чертеж, 
						//но при этом дату файла т.е. timestamp необходимо проставить...
						//иначе покажет meged... когда делаешь getLatest.
						bForceUpdateWriteTime = true;
					}


					// From here a failure still restores the backup in the catch block rather than
					// rethrowing as a write failure.
					phase = 3;
					// Bug # 167066 - (read only bit is flipped twice)
					// Set the properties only after we saved the dwg
					String partName = dwg.OwnerProject.PartName;
					// This call passes no timestamp, unlike the metadata-only branch above.
					SetFileIdsForProjectItem(dwg, partName, fmasterId, fileId, null, checkOut, cloaked, false, true);
				}

				//врнм файла, который прнражд. серверу:
				if (bForceUpdateWriteTime)
					SetLastWriteTimeForced(dbname, file.ModDate);

				// Creation time always comes from the server. Last-write time is set only when
				// forced, because a save has just refreshed it.
				SetFileCreationTimeForced(dbname, file.CreateDate);

				// Only a checked-out drawing gets its read-only flag changed here, and the
				// comparison then passes false.
				if (checkOut == CheckOutState.CheckedOut)
				{
					SetFileReadOnly(dbname, checkOut == CheckOutState.CheckedIn);
				}
			}
			catch (Exception ex)
			{
				//если мы не успели записать файл на диск, то память 
				//эта будет утеряна т.к. к этому времени файл от сервера
				//уже будет потерян :( поэтому - необходимо восстановиться - "переписать" файл:

				//если вылетелииисключение при синхронизации (>=2) или 
				//после синхронизации (=3) - записать синхронизированный,загруженный, но не сохраненный, файл
				if (phase < 2)
					throw new DocumentServiceException(ErrorCode.FailedToWriteLocalFile, ex);

				// Failures before phase 2 are wrapped as a local write failure. Later failures
				// copy the ".dbk" backup back over dbname before HandleError runs.
				if (System.IO.File.Exists(fileName))
					OverwriteFileForced(fileName, dbname);

				HandleError(ex, ErrorCode.FailedToSyncDrawing);
			}
			finally
			{
				// Runs for success and failure alike: the side database is disposed and the backup
				// deleted.
				if (dwgdb != null)
					dwgdb.Dispose();

				//удаляем backup-копию:
				DeleteFileForced(fileName);
			}

		}
		/// <summary>
		/// Downloads a miscellaneous project file with the same backup, write and metadata steps as
		/// drawings, but without database synchronization.
		/// </summary>
		internal void DownloadFile(PnPProjectMiscItem misc, ByteArray bytes, File file, CheckOutState checkOut, Boolean bForceUpdateWriteTime)
		{
			long fmasterId = file.MasterId;
			long fileId = file.Id;
			bool cloaked = file.Cloaked;

			// The stored "PnPTimestamp" is read before anything is written, so it reflects the
			// item's state prior to this download; a null property converts to 0.
			long ts = (Int64)Convert.ToInt64(GetProjectItemProperty(misc, GetProjectItemPartName(misc), true, "PnPTimestamp"));

			if (bytes == null)
			{
				// With no bytes, ids are refreshed for CheckedOut or None; other states return
				// untouched.
				if (checkOut == CheckOutState.CheckedOut || checkOut == CheckOutState.None)
				{
					String partname = misc.OwnerProject.PartName;
					SetFileIdsForProjectItem(misc, partname, fmasterId, fileId, null, checkOut, cloaked, false, true);
					SetFileReadOnly(LocalResolvedFilePath(misc), checkOut == CheckOutState.CheckedIn);
				}
				return;
			}

			String fullPath = Path.Combine(Path.GetDirectoryName(misc.OwnerProject.ProjectXmlFile), misc.RelativeFileName);
			String backupPath = String.Format("{0}.dbk", fullPath);

			try
			{
				//отсоединяем файл перед записью: 
				if (System.IO.File.Exists(fullPath))
					OverwriteFileForced(fullPath, backupPath);

				//пишем файл на диск
				WriteBytesToFile(fullPath, bytes);
				//отображаем прогресс...
				NotifyDocOperationProgessDownloaded(fullPath);

				//врнм файла, который прнражд. серверу:
				if (bForceUpdateWriteTime)
					SetLastWriteTimeForced(fullPath, file.ModDate);

				SetFileCreationTimeForced(fullPath, file.CreateDate);

				// Unlike the drawing path, the read-only flag is set for every state: read-only
				// only when CheckedIn.
				SetFileReadOnly(fullPath, checkOut == CheckOutState.CheckedIn);

				String partName = misc.OwnerProject.PartName;
				SetFileIdsForProjectItem(misc, partName, fmasterId, fileId, null, checkOut, cloaked, ts, false, true);
			}
			catch (Exception ex)
			{
				// Any failure is wrapped as FailedToSaveTargetFile without copying the backup
				// back; finally still deletes it.
				throw new DocumentServiceException(ErrorCode.FailedToSaveTargetFile, ex);
			}
			finally
			{
				//удаляем backup-копию:
				DeleteFileForced(backupPath);
			}
		}

		/// <summary>
		/// Downloads a spec file the same way as a miscellaneous file, but first fetches its
		/// companion ".pspc" file beside it.
		/// </summary>
		internal void DownloadSpecFile(PnPProjectSpecItem spec, ByteArray bytes, File file, CheckOutState checkOut, Boolean bForceUpdateWriteTime)
		{
			long fmasterId = file.MasterId;
			long fileId = file.Id;
			bool cloaked = file.Cloaked;

			long ts = (Int64)Convert.ToInt64(GetProjectItemProperty(spec, GetProjectItemPartName(spec), true, "PnPTimestamp"));

			if (bytes == null)
			{
				if (checkOut == CheckOutState.CheckedOut || checkOut == CheckOutState.None)
				{
					String partname = spec.OwnerProject.PartName;
					SetFileIdsForProjectItem(spec, partname, fmasterId, fileId, null, checkOut, cloaked, false, true);
					SetFileReadOnly(LocalResolvedFilePath(spec), checkOut == CheckOutState.CheckedIn);
				}
				return;
			}

			string fullPath = Path.Combine(Path.GetDirectoryName(spec.OwnerProject.ProjectXmlFile), spec.RelativeFileName);
			string backupPath = String.Format("{0}.dbk", fullPath);

			// The companion shares the spec's path with a changed extension, e.g. "Specs/A.pspx"
			// becomes "Specs/A.pspc".
			File pspcfile = GetPspcFileByPspx(file, Path.ChangeExtension(spec.RelativeFileName, ".pspc"));
			string pspcpath = Path.ChangeExtension(fullPath, ".pspc");
			// The companion is downloaded outside the try block, so its failures propagate
			// unwrapped and no backup of an existing ".pspc" is taken.
			if (pspcfile != null)
			{
				ByteArray bytesPspcByteArray = new ByteArray();
				DownloadFile(pspcfile, out bytesPspcByteArray, pspcpath);
				WriteBytesToFile(pspcpath, bytesPspcByteArray);
			}
			try
			{
				//отсоединяем файл перед записью: 
				if (System.IO.File.Exists(fullPath))
					OverwriteFileForced(fullPath, backupPath);

				//пишем файл на диск
				WriteBytesToFile(fullPath, bytes);

				//отображаем прогресс...
				NotifyDocOperationProgessDownloaded(fullPath);

				//врнм файла, который прнражд. серверу:
				if (bForceUpdateWriteTime)
					SetLastWriteTimeForced(fullPath, file.ModDate);

				SetFileCreationTimeForced(fullPath, file.CreateDate);

				SetFileReadOnly(fullPath, checkOut == CheckOutState.CheckedIn);

				String partName = spec.OwnerProject.PartName;
				SetFileIdsForProjectItem(spec, partName, fmasterId, fileId, null, checkOut, cloaked, ts, false, true);
			}
			catch (Exception ex)
			{
				throw new DocumentServiceException(ErrorCode.FailedToSaveTargetFile, ex);
			}
			finally
			{
				//удаляем backup-копию:
				DeleteFileForced(backupPath);
			}
		}

		/// <summary>
		/// Finds the ".pspc" companion of a ".pspx" version. It takes the first dependency child
		/// association of that version. Without one, it looks the file up by relative path in the
		/// Vault document tree. Returns null if both fail.
		/// </summary>
		private File GetPspcFileByPspx(File pspxfile, string pspcrelpath)
		{
			FileAssocArray[] arr = ServiceManager.DocumentService.GetFileAssociationsByIds(new long[] { pspxfile.Id },
				FileAssociationTypeEnum.None, false, FileAssociationTypeEnum.Dependency, false, false, true);

			File pspcfile = null;
			if (arr != null && arr.Length > 0 && arr[0].FileAssocs != null && arr[0].FileAssocs.Length > 0)
			{
				// Only the first association is used, even if several are returned.
				pspcfile = arr[0].FileAssocs[0].CldFile;
			}
			else
			{
				// get the parent file
				VaultDocFile parentfile = GetDocFile(pspcrelpath) as VaultDocFile;
				if (parentfile != null)
				{
					pspcfile = parentfile.File;
				}
			}
			return pspcfile;
		}

		/// <summary>
		/// Downloads a document's current bytes with no local path, so the progress text and
		/// WriteVFile receive null.
		/// </summary>
		public void DownloadDocFile(DocFile docfile, out byte[] bytes)
		{
			VaultDocFile vDoc = docfile as VaultDocFile;
			this.DownloadFile(vDoc.File, out bytes, null);
		}

		/// <summary>
		/// Fetches the file and writes it to localpath, which also serves as the progress and
		/// WriteVFile path.
		/// </summary>
		internal void DownloadFile(Autodesk.Connectivity.WebServices.File file, String localpath)
		{
			ByteArray bytes;
			this.DownloadFile(file, out bytes, localpath);
			DownloadFile(localpath, bytes);
		}
		/// <summary>
		/// Wraps the raw bytes in a ByteArray and returns the same File it was given.
		/// </summary>
		internal Autodesk.Connectivity.WebServices.File DownloadFile(Autodesk.Connectivity.WebServices.File file, out ByteArray bytearr, string docpath = null)
		{
			byte[] bytes = null;
			this.DownloadFile(file, out bytes, docpath);  // sets bytes if successful
			bytearr = new ByteArray();
			bytearr.Bytes = bytes;
			return file;
		}
		/// <summary>
		/// Requests one download ticket for the file's id and uses the first entry, then records
		/// the server checksum, modification and creation dates for docpath.
		/// </summary>
		internal void DownloadFile(Autodesk.Connectivity.WebServices.File file, out byte[] bytes, string docpath = null)
		{
			NotifyDocOperationProgessCustom(string.Format(LocalResources.IDS_PROGRESS_DOWLOADING_FILE, docpath));
			ByteArray[] byteTickets = this.ServiceManager.DocumentService.GetDownloadTicketsByFileIds(new long[] {file.Id});
			this.DownloadFileUsingTicket(byteTickets[0].Bytes, file.FileSize, out bytes);
			WriteVFile(docpath, file.Cksum, file.ModDate, file.CreateDate, file.Cksum);
		}
		internal void DownloadFile(String localpath, ByteArray bytes)
		{
			//пишем файл на диск
			WriteBytesToFile(localpath, bytes);
			//отображаем прогресс...
			NotifyDocOperationProgessDownloaded(localpath);
		}
		/// <summary>
		/// Checks in a new version. Bytes are uploaded first only when supplied, otherwise a null
		/// ticket is passed. The upload name is newFileName or, if empty, the latest version's
		/// name, so its extension reaches the transfer header.
		/// </summary>
		private File CheckinFile(long masterId, string comments, bool bKeepCheckedOut, DateTime lastWrite, FileAssocParam[] associations, BOM bom, bool copyBom, string newFileName, FileClassification classification, bool hidden, ByteArray bytes, string docpath = null)
		{
			ByteArray resultBytes = null;
			if (bytes != null)
			{
				string actualFileName = newFileName;
				if (String.IsNullOrEmpty(actualFileName))
				{
					// If no latest file is found the upload name stays empty, giving an empty
					// extension.
					File[] files = this.ServiceManager.DocumentService.FindLatestFilesByMasterIds(new long[]{masterId});
					if (files != null && files.Length > 0)
					{
						actualFileName = files[0].Name;
					}
				}
				using (MemoryStream memoyStrem = new MemoryStream(bytes.Bytes))
				{
					resultBytes = this.UploadFileUsingTicket(memoyStrem, actualFileName);
				}
			}

			File file = this.ServiceManager.DocumentService.CheckinUploadedFile(masterId, comments, bKeepCheckedOut, lastWrite, associations, bom, copyBom, newFileName, classification, hidden, resultBytes);
			WriteVFile(docpath, file.Cksum, file.ModDate, file.CreateDate, file.Cksum);

			return file;
		}
		/// <summary>
		/// Uploads the bytes, then adds them as a new file in folderId; bytes must be non-null
		/// since its array feeds the stream directly.
		/// </summary>
		private File AddFile(long folderId, string filename, string comments, DateTime lastWrite, FileAssocParam[] assocs, BOM bom, FileClassification classification, bool hidden, ByteArray bytes, string docpath = null)
		{
			ByteArray resultBytes = null;
			using (MemoryStream memoyStrem = new MemoryStream(bytes.Bytes))
			{
				resultBytes = this.UploadFileUsingTicket(memoyStrem, filename);
			}
			File file = this.ServiceManager.DocumentService.AddUploadedFile(folderId, filename, comments, lastWrite, assocs, null, classification, hidden, resultBytes);

			WriteVFile(docpath, file.Cksum, file.ModDate, file.CreateDate, file.Cksum);

			return file;
		}
		/// <summary>
		/// Checks the file out and, only when bDownload is set, downloads its contents with the
		/// ticket the checkout returns; otherwise bytes stays null.
		/// </summary>
		private File CheckoutFile(long fileId, CheckoutFileOptions options, string machine, string localpath, string comments, bool bDownload, out ByteArray bytes, string docpath = null)
		{
			ByteArray ticket = new ByteArray();
			bytes = null;
			File file = this.ServiceManager.DocumentService.CheckoutFile(fileId, options, machine, localpath,
				comments, out ticket);

			if (bDownload)
			{
				byte[] resultBytes;
				DownloadFileUsingTicket(ticket.Bytes, file.FileSize, out resultBytes);
				bytes = new ByteArray();
				bytes.Bytes = resultBytes;
			}

			WriteVFile(docpath, file.Cksum, file.ModDate, file.CreateDate, file.Cksum);

			return file;
		}
		/// <summary>
		/// Undoes a checkout by master id and, as with checkout, downloads the returned version
		/// only when bDownload is set.
		/// </summary>
		private File UndoCheckoutFile(long masterId, bool bDownload, out ByteArray bytes, string docpath = null)
		{
			ByteArray ticket = new ByteArray();
			bytes = null;
			File file = this.ServiceManager.DocumentService.UndoCheckoutFile(masterId, out ticket);
			if (bDownload)
			{
				byte[] resultBytes;
				DownloadFileUsingTicket(ticket.Bytes, file.FileSize, out resultBytes);
				bytes = new ByteArray();
				bytes.Bytes = resultBytes;
			}

			WriteVFile(docpath, file.Cksum, file.ModDate, file.CreateDate, file.Cksum);

			return file;
		}

		/// <summary>
		/// Downloads in inclusive byte ranges of at most the filestore's maximum part size until
		/// the transfer header reports completion. For 10 MB with a 4 MB limit the ranges are
		/// 0–4194303, 4194304–8388607 and 8388608–10485759.
		/// </summary>
		internal void DownloadFileUsingTicket(byte[] ticket, long fsize, out byte[] bytes)
		{
			using (MemoryStream resultStream = new MemoryStream((int)fsize))
			{
				long offset = 0;
				long maxpartsize = this.ServiceManager.FilestoreService.GetMaximumPartSize();
				do
				{
					long sizeToDownload = Math.Min(maxpartsize, fsize - offset);
					long downloaded = resultStream.Length;
					using (System.IO.Stream filepart = this.ServiceManager.FilestoreService.DownloadFilePart(
							   ticket, offset, offset + sizeToDownload - 1,
							   true))
					{
						filepart.CopyTo(resultStream);
					}
					// A part that adds no bytes would otherwise repeat forever, so it aborts as an
					// empty transfer.
					if (resultStream.Length == downloaded)
					{
						// nothing has been downloaded
						throw new DocumentServiceException(ErrorCode.EmptyFileTransferred, null);
					}
					offset += sizeToDownload;
				}
				while (!this.ServiceManager.FilestoreService.FileTransferHeaderValue.IsComplete);
				resultStream.Position = 0;
				bytes = resultStream.ToArray();
			}
			NotifyFileDownloaded(bytes.Length);
		}
		/// <summary>
		/// Uploads a stream in 4 MB chunks under one new transfer header, which carries the
		/// extension and vault and is attached to the filestore. It returns the bytes from the
		/// final part call for use in check-in or add.
		/// </summary>
		internal ByteArray UploadFileUsingTicket(System.IO.Stream inputStream, string filename)
		{
			ByteArray byteArray = new ByteArray();
			FilestoreService filestore = this.ServiceManager.FilestoreService;
			FileTransferHeader header = new FileTransferHeader();
			filestore.FileTransferHeaderValue = header;
			header.Identity = Guid.NewGuid();
			header.Extension = Path.GetExtension(filename);
			header.Vault = this.m_vault;	// added for multivault support
			int chunkSize = 4096 * 1024;

			do
			{
				// Each chunk is the smaller of 4 MB and the bytes left. A 10 MB stream uploads 4,
				// 4 and 2 MB, and an empty stream uploads one empty part marked complete.
				int partSize = System.Math.Min(chunkSize, (int)(inputStream.Length - inputStream.Position));
				byte[] buffer = new byte[partSize];
				int bytesRead = 0;

				do
				{
					// Stream.Read may return fewer bytes than asked, so the buffer is filled in a
					// loop; a zero read before it is full aborts.
					int current = inputStream.Read(buffer, bytesRead, partSize - bytesRead);
					if (current == 0 && partSize - bytesRead != 0)
					{
						throw new Exception("Reached end of stream before reading requested number of bytes.");
					}
					bytesRead += current;
				}
				while (bytesRead < partSize);
				header.Compression = Autodesk.Connectivity.WebServices.Compression.None;
				header.UncompressedSize = partSize;
				// The header is shared by every part; IsComplete becomes true only once the stream
				// has been read to its end.
				header.IsComplete = inputStream.Length == inputStream.Position;

				using (System.IO.Stream stream = new System.IO.MemoryStream(buffer))
				{
					// Overwritten for each part, so only the last part's returned bytes are kept
					// and returned.
					byteArray.Bytes = filestore.UploadFilePart(stream);
				}
			}
			while (inputStream.Position < inputStream.Length);
			NotifyFileUploaded(inputStream.Length);

			return byteArray;
		}
	}
}
