/*
 * Adapts a CloudDocumentService to the synchronous DocumentServer API, forwarding most members to
 * the wrapped _cds, and the constructor registers this wrapper as that service's current document
 * server. Asynchronous service calls start on the thread pool through Task.Run and are then waited
 * on in one of two ways. NonBlockingWait polls the task while pumping Windows messages, whereas
 * the plain .Result and .Wait calls block the caller outright. Calls that accept cancellation pass
 * the shared _cts token, which Cancel swaps for a fresh one, unless the caller supplies a
 * non-default token of its own. Audit does the most local work, turning the service's audit errors
 * into PnPProjectAuditionEventArgs for a caller-supplied handler.
 */
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.Plant.Projects.Client;
using Autodesk.Plant.Projects.Client.Api;
using Autodesk.Plant.Projects.Client.Model;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using Autodesk.Plant.Projects.Client.Common;
using Autodesk.ProcessPower.SyncExtension.ChangeScripts;
using Autodesk.Forge.Core.Client;
using PersonalInfo = Autodesk.Plant.Projects.Client.Model.PersonalInfo;
using System.Threading;
using System.Windows.Forms;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.Plant.Cache;
using Autodesk.Forge;

namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>
    /// Holds almost no state of its own: the wrapped service, the shared token source and
    /// DisplayRegion are the only fields, so the behaviour of nearly every member is decided by
    /// _cds.
    /// </summary>
    internal class DocumentServerWrap : DocumentServer, IDisposable
    {
		/// <summary>
		/// Assigned only in the constructor; every forwarded member reads it, so the wrapper cannot
		/// be used before construction completes or after the service is disposed.
		/// </summary>
		CloudDocumentService _cds;
        /// <summary>
        /// One token source is shared by every call made through this wrapper. Cancel replaces
        /// the source with a fresh one, so calls started after Cancel are not cancelled.
        /// </summary>
        CancellationTokenSource _cts = new();
        /// <summary>
        /// Interlocked.Exchange installs the new source before the old one is cancelled, so a call
        /// reading _cts.Token at the same moment gets either the old token, which is about to be
        /// cancelled, or the fresh one, never a half-written reference.
        /// </summary>
        public void Cancel() { Interlocked.Exchange(ref _cts, new CancellationTokenSource()).Cancel(); }
        public DocumentServerWrap(CloudDocumentService cds)
        {
            _cds = cds;
            // Sets the back-reference before any call can be made, so the service already knows
            // its wrapper on the first request. A later wrapper built over the same service
            // assigns itself here in turn.
            _cds.CurrentDocumentServer = this;
        }

        #region docsvr.obj---> DocServer implementation

        // events
        public override event NotifyDocumentActivityProgressEventHandler DocProgressEventHandler
        {
            // Handlers are kept on the service's own event, not on this object, so subscribing
            // through the wrapper and unsubscribing through _cds, or the reverse, act on the same
            // handler list.
            add { _cds.DocProgressEventHandler += value; }
            remove { _cds.DocProgressEventHandler -= value; }
        }

        public event UnableToSignInEventHandler UnableToSignIn
        {
            add { _cds.UnableToSignIn += value; }
            remove { _cds.UnableToSignIn -= value; }
        }

        public event FileTransferEventHandler FileTransferHandler
        {
            add { _cds.FileTransferHandler += value; }
            remove { _cds.FileTransferHandler -= value; }
        }

        // misc
        public override string Name => _cds.Name;
        /// <summary>
        /// These getters read the service on every access, so each read reflects the service's
        /// current state rather than a value captured when the wrapper was built.
        /// </summary>
        public StringCollection ConnectionParameters => _cds.ConnectionParameters;
        public override bool IsWorkingFolderEnforced => _cds.IsWorkingFolderEnforced;
        public override string RequiredWorkingFolder => _cds.RequiredWorkingFolder;
        public override bool ReadyForUse => _cds.ReadyForUse;
        public override bool SignedIn => _cds.SignedIn;
        public override string SignInUrl => _cds.SignInUrl;
        public override string RootFolderName => _cds.RootFolderName;
        public string ProjectName => _cds.ProjectName;

        public string Region
        {
            get => _cds.Region;
            // Setting Region and the properties below writes straight through to the service, so
            // the next service call already uses the new value.
            set => _cds.Region = value;
        }
        public string A360BimProjectType
        {
            get => _cds.A360BimProjectType;
            set => _cds.A360BimProjectType= value;
        }
        public string ProjectId
        {
            get => _cds.ProjectId;
            set => _cds.ProjectId = value;
        }
        public string SessionId
        {
            get => _cds.SessionId;
            set => _cds.SessionId = value;
        }
        /// <summary>
        /// Unlike Region, this value is stored on the wrapper itself; the service never sees it,
        /// and it is lost together with this object.
        /// </summary>
        public string DisplayRegion { get; set; }

        public bool CheckFolderPermissions(DocFolder folder, FolderPermissions requiredPermissions)
        {
            // This pattern recurs throughout the class: Task.Run starts the service call on the
            // thread pool, and NonBlockingWait keeps the calling thread pumping messages until it
            // ends. The boolean comes from the task's Result, so a fault or cancellation throws an
            // AggregateException instead of returning false.
            return NonBlockingWait(Task.Run(async () =>
            {
                // _cts.Token is read when the lambda runs on the pool, not when this method is
                // entered, so a Cancel made between the two leaves this call with the fresh,
                // uncancelled token.
                return await _cds.CheckFolderPermissions(folder, requiredPermissions, _cts.Token);
            }));
        }

        public bool CheckFolderPermissions(DocFile file, FolderPermissions requiredPermissions)
        {
            return NonBlockingWait(Task.Run(async () =>
            {
                return await _cds.CheckFolderPermissions(file, requiredPermissions, _cts.Token);
            }));
        }

        // add
        public override DocFile AddFile(DocFolder folder, string docname, string docpath, string comments)
        {
            // The returned DocFile is whatever the service produced for the upload; if the upload
            // faults or is cancelled, Result throws and no DocFile reaches the caller.
            return NonBlockingWait(Task.Run(async () =>
            {
                return await _cds.AddFile(folder, docname, docpath, comments, _cts.Token);
            }));
        }

        public override void AddNonProjectFile(DocFolder folder, string filename, string comments)
        {
            // This call goes through the void NonBlockingWait, so a cancelled upload returns
            // normally and the caller cannot tell it from success; only a faulted task throws.
            NonBlockingWait(Task.Run(async () =>
            {
                await _cds.AddNonProjectFile(folder, filename, comments,  _cts.Token);
            }));
        }

        public override DocItem AddProjectFileToFolder(PnPProjectDrawing dwg, string comments, DocFolder folder, bool bSyncMasterDb, SyncHandler syncHandler, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts)
        {
            // Forwarded on the caller's thread with no Task.Run and no wait loop; the service
            // fills conflicts directly through its own out parameter.
            return _cds.AddProjectFileToFolder(dwg,comments,folder, bSyncMasterDb, syncHandler, out conflicts);
        }

        public override DocItem AddProjectItem(PnPProjectItem projectItem, string comments, bool bKeepCheckedOut, SyncHandler syncHandler, List<ProjectFileAssociation> assoc, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts)
        {
            // The service returns the new item and the sync conflicts as a pair. Item1 is the
            // DocItem and Item2 the conflicts copied to the out parameter once the wait has
            // finished.
            var res = NonBlockingWait(Task.Run(async () =>
            {
                return await _cds.AddProjectItem(projectItem, comments, bKeepCheckedOut, syncHandler, assoc);
            }));
            conflicts = res.Item2;
            return res.Item1;
        }
        public override DocItem AddProjectItem(PnPProjectItem projectItem, string comments, bool bKeepCheckedOut, bool bSyncMasterDb, SyncHandler syncHandler, List<ProjectFileAssociation> assoc, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts)
        {
            var res = NonBlockingWait(Task.Run(async () =>
            {
                // Same unpacking as the overload above; this one also forwards bSyncMasterDb and
                // the shared cancellation token.
                return await _cds.AddProjectItem(projectItem, comments, bKeepCheckedOut, bSyncMasterDb, syncHandler, assoc,_cts.Token);
            }));
            conflicts = res.Item2;
            return res.Item1;

        }
        
        public void AddSiteMasterDatabaseLink(DocProject project, string projectpart, string Server, string sitemasterdb)
        {
            // Direct synchronous forwards like this one run entirely on the caller's thread, with
            // no message pumping while they run.
            _cds.AddSiteMasterDatabaseLink(project, projectpart, Server, sitemasterdb);
        }

        public override void AttachVisualization(PnPProjectFile pfile, string visualizationFile)
        {
            _cds.AttachVisualization(pfile, visualizationFile);
        }

        // audit
        public Project.CompressAuditError Audit(Project prj, PnPProjectAuditionEventHandler handler)
        {
            // Blocks on Result without pumping messages, so a failed audit throws an
            // AggregateException before the handler is called for any error.
            var res = Task.Run(async () =>
            {
                return await _cds.Audit(prj, true, _cts.Token).ConfigureAwait(false);
            }).Result;

            // With a null handler the errors are never examined, and the audit's findings are
            // dropped.
            if (handler != null)
            {
                foreach (var auditError in res.Errors)
                {
                    // Every entry starts as a file-level event with State None and the class name
                    // as its Name. The branches below override only the fields that differ.
                    PnPProjectAuditionEventArgs args = new PnPProjectAuditionEventArgs
                    {
                        State = PnPAuditState.None,
                        ObjectType = PnPAuditObjectType.File,
                        Name = auditError.ClassName
                    };

                    // Fail is tested first, so a failed Tag or P3dLineGroup entry is reported as a
                    // failed file with the IDS_AUDIT_FAILED text, not through the tag-registry or
                    // line-group branches.
                    if (auditError.Action == AuditError.ErrorAction.Fail)
                    {
                        args.State = PnPAuditState.Failed;
                        args.CustomObjectValue = string.Format(LocalResources.IDS_AUDIT_FAILED, auditError.ClassName, auditError.PartName);
                    }
                    else
                        if (string.Compare(auditError.ClassName, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Tag entries are moved from files to the tag registry. Name becomes the
                        // fixed TagRegistry string, and the tag itself travels in
                        // DataLinkManagerArgs rather than CustomObjectValue.
                        args.ObjectType = PnPAuditObjectType.TagRegistry;
                        args.Name = "TagRegistry";
                        // For example, an Added error for part P-101 becomes AddedToP3d with Tag
                        // P-101. Any Type other than Added maps to RemovedFromP3d.
                        args.DataLinkManagerArgs = new DataLinks.AuditionEventArgs
                        {
                            Type = auditError.Type == AuditError.ErrorType.Added ? DataLinks.AuditionEventType.AddedToP3d : DataLinks.AuditionEventType.RemovedFromP3d,
                            Tag = auditError.PartName
                        };

                    }
                    else
                            if (string.Compare(auditError.ClassName, "P3dLineGroup", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Line-group entries keep State None and carry only the raw part name; the
                        // error's Type is not copied into these args.
                        args.Name = "P3dLineGroups";
                        args.CustomObjectValue = auditError.PartName;
                    }
                    else
                    {
                        // Every other class gets a localized sentence built from ClassName and
                        // PartName. The added text is chosen only when Type is Added, and the
                        // removed text for any other Type.
                        args.CustomObjectValue = string.Format(auditError.Type == AuditError.ErrorType.Added ? LocalResources.IDS_AUDIT_ADDED : LocalResources.IDS_AUDIT_REMOVED, auditError.ClassName, auditError.PartName); ;
                    }


                    // The handler runs on the calling thread once for each error, in the order the
                    // service listed them, with this wrapper as the sender.
                    handler(this, args);
                }
            }
            // AuditOK is returned on every path that reaches here, so callers learn of audit
            // findings only through the handler.
            return Project.CompressAuditError.AuditOK;
        }

        // checked out
        public override bool CheckedOutByMe(PnPProjectFile pfile)
        {
            return _cds.CheckedOutByMe(pfile);
        }

        public override bool CheckedOutByMe(DocFile docfile)
        {
            return _cds.CheckedOutByMe(docfile);

        }

        // checkin/out
        public override void CheckIn(PnPProjectItem projectItem, string comments, bool bKeepCheckedOut, SyncHandler syncHandler, List<ProjectFileAssociation> assoc, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts)
        {
            // conflicts is assigned only after the wait returns a value. A fault or cancellation
            // throws from Result, and the method exits through the exception.
            conflicts = NonBlockingWait(Task.Run(async () =>
                {
                    return await _cds.CheckIn(projectItem, comments, bKeepCheckedOut, syncHandler, assoc, _cts.Token);
                }));
        }

        public void CheckIn(PnPProjectFile[] projectItems, string comments, bool bKeepCheckedOut, SyncHandler syncHandler, Dictionary<PnPProjectFile, List<ProjectFileAssociation>> assoc, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts)
        {
            // All the files go to the service in one call that carries one shared token, so a
            // single Cancel reaches the whole batch.
            conflicts = NonBlockingWait(Task.Run(async () =>
            {
                return await _cds.CheckIn(projectItems, comments, bKeepCheckedOut, syncHandler, assoc, _cts.Token);
            }));
        }

        public void CheckInProject(PlantProject prj, string comments, MetadataSyncHandler handler)
        {
            // The void wait is used here, so a cancelled project check-in returns silently; the
            // caller learns of it only if the service reports it through the handler.
            NonBlockingWait(Task.Run(async () =>
            {
                await _cds.CheckInProject(prj, comments, handler, _cts.Token);
            }));
        }

        public override void CheckOut(PnPProjectFile projectFile, string comments, bool downloadFile, SyncHandler syncHandler, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts)
        {
            // The download flag and sync handler pass through unchanged; the conflicts value is
            // the task's Result, with the same throw-on-fault rule as CheckIn.
            conflicts =  NonBlockingWait(Task.Run(async () =>
            {
                return await _cds.CheckOut(projectFile, comments, downloadFile, syncHandler, _cts.Token);
            }));
        }

        public DocProject CheckOutProject(PlantProject prj)
        {
            // The checked-out DocProject is the task's Result; a cancellation throws rather than
            // returning null.
            return NonBlockingWait(Task.Run(async () =>
            {
                return await _cds.CheckOutProject(prj, _cts.Token);
            }));
        }

        // checked out
        public void ClearLocalCheckOutStatus(PnPProjectFile file)
        {
            // Clears the status on the caller's thread with no server round trip through this
            // wrapper.
            _cds.ClearLocalCheckOutStatus(file);
        }

        // folders file
        public override DocFolder CreateFolder(DocFolder parent, string name)
        {
            // The created folder is the service's result, and a failure throws from Result after
            // the wait loop ends.
            return NonBlockingWait(Task.Run(async () =>
            {
                return await _cds.CreateFolder(parent, name, _cts.Token);
            }));
        }

        public DocLabel CreateLabel(PlantProject prj, string name)
        {
            return _cds.CreateLabel(prj, name);
        }

        public DocFolder CreateProjectFolder(string projectName)
        {
            return _cds.CreateProjectFolder(projectName);
        }

        public void DisableProject(PlantProject prj)
        {
            // A synchronous call that still receives the shared token. It gets the token current
            // when the call starts, so only a Cancel issued while it runs, from code pumped on
            // this thread or another thread, affects it.
            _cds.DisableProject(prj, _cts.Token);
        }

        // dispose
        public override void Dispose()
        {
            // Disposing the wrapper disposes the wrapped service too, so the wrapper owns the
            // service's lifetime and the service must not be used through other references
            // afterwards.
            _cds.Dispose();
            _cts.Dispose();
        }

        public void DownloadDocFile(DocFile docfile, out byte[] bytes)
        {
            // The downloaded bytes arrive as the task's Result and are assigned to the out
            // parameter only once the download has finished.
            bytes = NonBlockingWait(Task.Run(async () =>
            {
                return await _cds.DownloadDocFile(docfile, _cts.Token);
            }));
        }

        public void DownloadDocVersion(PnPProjectFile file, DocVersion ver, SyncHandler syncHandler, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts, bool bSync, bool bResetTimeStamp)
        {
            // bSync and bResetTimeStamp are reordered to the service's parameter order; the sync
            // conflicts come back as the task's Result.
            conflicts =  NonBlockingWait(Task.Run(async () =>
            {
                return await _cds.DownloadDocVersion(file,ver, syncHandler, bSync, bResetTimeStamp, _cts.Token);
            }));

        }

        public override void DownloadDocVersion(DocFile docfile, DocVersion ver, string localpath)
        {
            NonBlockingWait(Task.Run(async () =>
            {
                // The local file is written by the service; this wrapper only waits, and a
                // cancelled download returns normally through the void wait.
                await _cds.DownloadDocVersion(docfile, ver, localpath, _cts.Token);
            }));
        }

        public override void DownloadHeadRevision(Project prj, bool bFoldersOnly, bool bCreateFiles, SyncHandler syncHandler, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts, CancellationToken ct)
        {
            conflicts = NonBlockingWait(Task.Run(async () =>
            {
                // CancellationToken.None equals default, so passing None does not make the
                // download uncancellable; it falls back to the shared token that Cancel trips. Any
                // other token replaces the shared one for this call only.
                return await _cds.DownloadHeadRevision(prj, bFoldersOnly, bCreateFiles, syncHandler, ct.Equals(default) ? _cts.Token : ct);
            }));
        }

        public void DownloadHeadRevision(Project[] prjs, bool bFoldersOnly, bool bCreateFiles, SyncHandler syncHandler, out Dictionary<Project, DataObjects.Synchronization.PnPSyncConflicts> conflicts, CancellationToken ct)
        {
            conflicts = NonBlockingWait(Task.Run(async () =>
            {
                // Same token rule as the single-project overload; the dictionary of conflicts for
                // each project is returned exactly as the service built it.
                return await _cds.DownloadHeadRevision(prjs, bFoldersOnly, bCreateFiles, syncHandler, ct.Equals(default) ? _cts.Token : ct);
            }));
        }

        public override void DownloadHeadRevision(Project prj, StringCollection guids, bool bCreateFiles, SyncHandler syncHandler, ref Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts)
        {
            // The incoming ref value is never read. It is overwritten with the service's result
            // when the download ends, and left unchanged if the wait throws.
            conflicts = NonBlockingWait(Task.Run(async () =>
            {
                return await _cds.DownloadHeadRevision(prj, guids, bCreateFiles, syncHandler, _cts.Token);
            }));
        }

        public void DownloadHeadRevision(PnPProjectFolder folder, bool bCreateFiles, SyncHandler syncHandler, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts)
        {
            conflicts = NonBlockingWait(Task.Run(async () =>
            {
                // The folder-scoped download waits with message pumping like the project-wide
                // overloads, but always uses the shared token.
                return await _cds.DownloadHeadRevision(folder, bCreateFiles, syncHandler, _cts.Token);
            }));
        }

        public void DownloadHeadRevision(Project prj, string guid, bool bCreateFiles, SyncHandler syncHandler, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts)
        {
            conflicts = NonBlockingWait(Task.Run(async () =>
            {
                // The single guid overload follows the same pattern and the same throw-on-fault
                // rule as the StringCollection overload.
                return await _cds.DownloadHeadRevision(prj, guid, bCreateFiles, syncHandler, _cts.Token);
            }));
        }

        public string DownloadIsoStyles(DocProject docprj, string localpath)
        {
            return _cds.DownloadIsoStyles(docprj, localpath);
        }

        public string DownloadNonProjectFile(DocFile dfile, PlantProject plantproj)
        {
            return _cds.DownloadNonProjectFile(dfile, plantproj);
        }

        public PlantProject DownloadProject(DocProject docprj, string localpath, bool bShallow, CancellationToken ct)
        {
            return NonBlockingWait(Task.Run(async () =>
            {
                // bShallow is passed through, and a caller token, if given, is used instead of the
                // shared one, so this download can be stopped without cancelling other calls.
                return await _cds.DownloadProject(docprj, localpath, bShallow, ct.Equals(default) ? _cts.Token : ct);
            }));
        }

        public override PlantProject DownloadProject(DocProject docprj, string localpath, CancellationToken ct)
        {
            return NonBlockingWait(Task.Run(async () =>
            {
                return await _cds.DownloadProject(docprj, localpath, ct.Equals(default) ? _cts.Token : ct);
            }));
        }

        public void DownloadProjectMetadata(PlantProject prj, MetadataSyncHandler handler)
        {
            NonBlockingWait(Task.Run(async () =>
            {
                // Metadata progress is reported through the handler; the void wait hides a
                // cancellation from the caller.
                await _cds.DownloadProjectMetadata(prj, handler, _cts.Token);
            }));
        }

        public override DocFolder EnableProject(PlantProject project, string mdburl, string docFolder, object data, Dictionary<PnPProjectFile, List<ProjectFileAssociation>> assoc, CancellationToken ct)
        {
            return NonBlockingWait(Task.Run(async () =>
            {
                // EnableProject follows the same token rule as the downloads: a non-default caller
                // token cancels only this call, while a default one ties it to the wrapper's
                // Cancel.
                return await _cds.EnableProject(project, mdburl, docFolder, data, assoc, ct.Equals(default) ? _cts.Token : ct);
            }));
        }

        // labels
        public DocLabel[] FetchLabels()
        {
            // Forwarded synchronously; the labels array is returned exactly as the service built
            // it.
            return _cds.FetchLabels();
        }

        // folders
        public DocFolder[] FindFolders(DocFolder parent, string name, bool shallow)
        {
            return _cds.FindFolders(parent, name, shallow, default);
        }

        // get
        public override ProjectFileAssociation[] GetAssociations(PnPProjectFile item, DocVersion ver)
        {
            // Blocks the calling thread with no message pumping until the service answers. Running
            // the async call inside Task.Run keeps its continuations off the caller's
            // synchronization context, so blocking on Result here cannot deadlock on a UI thread's
            // context.
            return Task.Run(async () =>
            {
                return await _cds.GetAssociations(item, ver,_cts.Token).ConfigureAwait(false);
            }).Result;
        }

        public ProjectFileAssociation[] GetAssociations(DocFile docfile, string partname, string guid, DocVersion ver)
        {
            return Task.Run(async () =>
            {
                return await _cds.GetAssociations(docfile, partname, guid, ver, _cts.Token).ConfigureAwait(false);
            }).Result;
        }

        public DocFile[] GetCheckedOutFiles(PnPProjectFolder folder)
        {
            return Task.Run(async () =>
            {
                // The same blocking Result pattern; the UI does not repaint while the checked-out
                // file list is fetched.
                return await _cds.GetCheckedOutFiles(folder, _cts.Token).ConfigureAwait(false);
            }).Result;
        }

        public StringCollection GetChildFolders(string vaultDir)
        {
            return _cds.GetChildFolders(vaultDir);
        }

        // docfile
        public override DocFile GetDocFile(PnPProjectFile projectItem)
        {
            return _cds.GetDocFile(projectItem, default);
        }

        public DocFile GetDocFile(PnPProjectFile projectItem, DocVersion ver)
        {
            return _cds.GetDocFile(projectItem, ver, default);
        }

        public DocFile GetDocFile(DocFile dfile, DocVersion ver)
        {
            return _cds.GetDocFile(dfile, ver);
        }

        public DocFile GetDocFile(string relpath)
        {
            return _cds.GetDocFile(relpath, default);
        }

        public DocFile GetDocFile(DocFolder folder, string relath)
        {
            return _cds.GetDocFile(folder, relath);
        }

        public DocFile GetDocFileByServerPath(string abspath)
        {
            return _cds.GetDocFileByServerPath(abspath);
        }

        public DocFile[] GetDocFiles(PnPProjectFile[] pitems)
        {
            return _cds.GetDocFiles(pitems,default);
        }

        public override DocFolder GetDocFolder(PnPProjectFolder folder)
        {
            return _cds.GetDocFolder(folder,default);
        }

        public override DocFolder GetDocFolder(string folderpath)
        {
            return _cds.GetDocFolder(folderpath,default);
        }

        public override DocFolder[] GetDocFolders(DocFolder parent)
        {
            return _cds.GetDocFolders(parent,default);
        }

        public override DocItem[] GetDocItems(DocFolder parent)
        {
            return _cds.GetDocItems(parent,default);
        }

        public DocProject GetDocProject(PlantProject prj)
        {
            return _cds.GetDocProject(prj,default);
        }

        public DocProject GetDocProject(string path)
        {
            return _cds.GetDocProject(path,default);
        }

        public override DocProject[] GetDocProjects()
        {
            // Listing projects blocks the caller outright, unlike the NonBlockingWait calls, and a
            // fault arrives wrapped in an AggregateException.
            return Task.Run(async () =>
            {
                return await _cds.GetDocProjects(_cts.Token).ConfigureAwait(false);
            }).Result;
        }

        public override DocFolder GetFileDocFolder(DocFile file)
        {
            return _cds.GetFileDocFolder(file,default);
        }

        // path
        public string GetFilePath(PnPProjectFile pitem)
        {
            return _cds.GetFilePath(pitem);
        }

        public void GetLabel(PlantProject prj, DocLabel label)
        {
            _cds.GetLabel(prj, label);
        }

        public DocVersion GetLatestDocumentVersion(PnPProjectFile item)
        {
            return _cds.GetLatestDocumentVersion(item,default);
        }

        public override DocVersion GetLatestDocumentVersion(DocItem docitem)
        {
            return _cds.GetLatestDocumentVersion(docitem);
        }

        public override string[] GetNextFileRevisionNumber(PnPProjectFile pfile, DocRevDef revdef)
        {
            return _cds.GetNextFileRevisionNumber(pfile, revdef);
        }

        public string[] GetNextFileRevisionNumber(DocFile docfile, DocRevDef revdef)
        {
            return _cds.GetNextFileRevisionNumber(docfile, revdef);
        }

        public object GetParameter(string parname)
        {
            // The parameter value is returned as the service's object without conversion, so
            // callers cast it to the type they expect for parname.
            return Task.Run(async () =>
            {
                return await _cds.GetParameter(parname,_cts.Token).ConfigureAwait(false);
            }).Result;
        }

        public override DocFolder GetParentDocFolder(DocFolder folder)
        {
            return _cds.GetParentDocFolder(folder);
        }

        public override DocFolder GetProjectFolder()
        {
            return _cds.GetProjectFolder();
        }

        public string GetProjectFolderUrl(DocFolder dfolder, PlantProject plantPrj)
        {
            return _cds.GetProjectFolderUrl(dfolder, plantPrj,default);
        }

        public long GetProjectSize(DocProject prj)
        {
            // Blocks until the size is known; a faulted size query throws rather than returning
            // zero.
            return Task.Run(async () =>
            {
                return await _cds.GetProjectSize(prj, _cts.Token).ConfigureAwait(false);
            }).Result;
        }

        public string GetProjectStyleFolderURN(string style)
        {
            return _cds.GetProjectStyleFolderURN(style,default);
        }

        public override Tuple<string, string> GetProjectVersion(PlantProject plantProj)
        {
            return _cds.GetProjectVersion(plantProj,default);
        }

        public override DocRevDef[] GetRevisionDefinitions()
        {
            return _cds.GetRevisionDefinitions();
        }

        public override Stream GetThumbnail(PnPProjectDrawing dwg)
        {
            // The wrapper keeps no reference to the returned Stream, so once returned it belongs
            // to the caller, including its disposal.
            return Task.Run(async () =>
            {
                return await _cds.GetThumbnail(dwg,_cts.Token).ConfigureAwait(false);
            }).Result;
        }

        public override ProjectDifferences GetToLocalDiffs(Project prj)
        {
            // The differences are computed by the service off the calling thread while the caller
            // blocks on Result.
            return Task.Run(async () =>
            {
                return await _cds.GetToLocalDiffs(prj, _cts.Token).ConfigureAwait(false);
            }).Result;
        }
        public override bool HasLifeCycleStatePermissionTo(DocItem item, LifeCycleAccessPermission perm)
        {
            return _cds.HasLifeCycleStatePermissionTo(item, perm);
        }

        public override bool HasPermissionTo(AccessPermission perm)
        {
            return _cds.HasPermissionTo(perm);
        }

        // head revision
        public override bool HaveHeadRevision(PnPProjectFile pfile)
        {
            return _cds.HaveHeadRevision(pfile,default);
        }

        public bool HaveHeadRevision(string fpath)
        {
            return _cds.HaveHeadRevision(fpath,default);
        }

        public bool HaveHeadRevision(DocFile file, string fpath)
        {
            return _cds.HaveHeadRevision(file, fpath);
        }

        public override bool HaveHeadRevisionData(PnPProjectFile pfile)
        {
            return _cds.HaveHeadRevisionData(pfile,default);
        }

        public override void InvalidateCache(bool bDeep)
        {
            // bDeep is forwarded unchanged; nothing in the wrapper itself is cached, so nothing
            // here is cleared.
            _cds.InvalidateCache(bDeep);
        }
        public bool IsCloaked(PnPProjectItem pitem)
        {
            return _cds.IsCloaked(pitem);
        }

        public override bool IsHeadRevisionDeleted(PnPProjectFile pfile)
        {
            return _cds.IsHeadRevisionDeleted(pfile,default);
        }

        public bool IsHeadRevisionDeleted(DocFile docfile)
        {
            return _cds.IsHeadRevisionDeleted(docfile);
        }

        public bool IsHeadRevisionDeleted(string pfath)
        {
            return _cds.IsHeadRevisionDeleted(pfath,default);
        }

        public override bool IsLocalFileTheSame(PnPProjectFile pfile)
        {
            return _cds.IsLocalFileTheSame(pfile,default);
        }

        public bool IsLocalFileTheSame(PlantProject prj, string fpath)
        {
            return _cds.IsLocalFileTheSame(prj, fpath,default);
        }

        public bool IsLocalFileTheSame(DocFile file, string fpath)
        {
            return _cds.IsLocalFileTheSame(file, fpath);
        }

        public bool IsLocalFileTheSameVersion(DocVersion ver, string fpath)
        {
            return _cds.IsLocalFileTheSameVersion(ver, fpath);
        }

        public bool IsLocalPlantProjectOutOfSync(PlantProject prj)
        {
            // Blocking check; the result is exactly the service's answer, and a fault surfaces as
            // an AggregateException rather than as false.
            return Task.Run(async () =>
            {
                return await _cds.IsLocalPlantProjectOutOfSync(prj, _cts.Token).ConfigureAwait(false);
            }).Result;
        }

        // project
        public bool IsLocalProjectOutOfSync(Project prj)
        {
            // Same blocking pattern for a Project rather than a PlantProject.
            return Task.Run(async () =>
            {
                return await _cds.IsLocalProjectOutOfSync(prj, _cts.Token).ConfigureAwait(false);
            }).Result;
        }

        public override bool IsLocalProjectTheSame(PlantProject prj, bool bRefresh = false)
        {
            return _cds.IsLocalProjectTheSame(prj, bRefresh,default);
        }

        public bool IsLoggedIn()
        {
            return _cds.IsLoggedIn();
        }

        public override bool IsNewDuplicate(PnPProjectFile pfile)
        {
            return _cds.IsNewDuplicate(pfile,default);
        }

        public bool IsOnSite(PnPProjectFile pfile)
        {
            return _cds.IsOnSite(pfile);
        }

        public override bool IsUnderDocumentControl(PnPProjectFile pfile)
        {
            return _cds.IsUnderDocumentControl(pfile);
        }
        public bool IsValidDocFolderForPlantProjects(string vaultDir)
        {
            return _cds.IsValidDocFolderForPlantProjects(vaultDir);
        }
        public void LocalProjectModified(PlantProject prj)
        {
            _cds.LocalProjectModified(prj,default);
        }

        public override string LocalResolvedFilePath(PnPProjectFile pfile)
        {
            return _cds.LocalResolvedFilePath(pfile);
        }

        public string LocalResolvedFolderPath(PnPProjectFolder pfile)
        {
            return _cds.LocalResolvedFolderPath(pfile);
        }

        // login
        public override DocLogIn LogIn()
        {
            // The login object is created by the service and returned on the caller's thread.
            return _cds.LogIn();
        }

        public void ManageProject(PlantProject plantProj)
        {
            _cds.ManageProject(plantProj);
        }

        // projects
        public bool ProjectCheckedOutByMe(PlantProject prj)
        {
            return _cds.ProjectCheckedOutByMe(prj,default);
        }

        public CheckOutByStatus ProjectCheckedOutByType(PlantProject prj)
        {
            return _cds.ProjectCheckedOutByType(prj,default);

        }

        public void ProjectFileAdded(PnPProjectFile file)
        {
            _cds.ProjectFileAdded(file);
        }

        // reconcile
        public void Reconcile(PnPProjectFile projectFile, DocFile docfile)
        {
            _cds.Reconcile(projectFile, docfile);
        }

        public void ReconcileProjectDatabase(PlantProject prj)
        {
            // Reconciliation waits with message pumping; a cancellation returns silently through
            // the void wait.
            NonBlockingWait(Task.Run(async () =>
            {
                await _cds.ReconcileProjectDatabase(prj, _cts.Token);
            }));
        }

        // removing
        public override void RemoveFile(DocFolder folder, DocFile file)
        {
            // The folder and file are passed through unchanged. Only a faulted removal throws; a
            // cancelled one returns normally.
            NonBlockingWait(Task.Run(async () =>
            {
                await _cds.RemoveFile(folder, file, _cts.Token);
            }));
        }

        public override void RemoveProjectItem(PnPProjectItem projectItem)
        {
            NonBlockingWait(Task.Run(async () =>
            {
                await _cds.RemoveProjectItem(projectItem, _cts.Token);
            }));
        }
        public override void RemoveProjectItem(PnPProjectItem projectItem, bool isRecycle)
        {
            NonBlockingWait(Task.Run(async () =>
            {
                // isRecycle is forwarded to the service; the wrapper adds no logic of its own
                // around the recycle choice.
                await _cds.RemoveProjectItem(projectItem, isRecycle, _cts.Token);
            }));
        }

        public override void RemoveProjectItems(PnPProjectItem[] projectItems, bool isRecycle)
        {
            NonBlockingWait(Task.Run(async () =>
            {
                // The whole array goes to the service in one call, so the items share one token
                // and one wait.
                await _cds.RemoveProjectItems(projectItems, isRecycle, _cts.Token);
            }));
        }
        public void RemoveSiteMasterDatabaseLink(DocProject project, string projectpart, string Server)
        {
            _cds.RemoveSiteMasterDatabaseLink(project, projectpart, Server);
        }

        public void RenameProjectItem(PnPProjectItem projectItem, string name, bool bRenameFolderOnDisk)
        {
            // bRenameFolderOnDisk is forwarded as given; this method waits with pumping until the
            // service finishes.
            NonBlockingWait(Task.Run(async () =>
            {
                await _cds.RenameProjectItem(projectItem, name, bRenameFolderOnDisk, _cts.Token);
            }));
        }

        public override void ReviseDocFiles(PnPProjectFile[] pfiles, DocRevDef[] revdefs, string[] revnumbers, string comments)
        {
            // Revision arrays are passed straight through on the caller's thread; any pairing
            // between pfiles, revdefs and revnumbers is left to the service.
            _cds.ReviseDocFiles(pfiles, revdefs, revnumbers, comments);
        }

        public void ReviseDocFiles(DocFile[] docfile, DocRevDef[] revdefs, string[] revnumbers, string comments)
        {
            _cds.ReviseDocFiles(docfile, revdefs, revnumbers, comments);
        }

        public DocFile SelectDocFile(string caption, List<Tuple<string, string>> flts)
        {
            return _cds.SelectDocFile(caption, flts);
        }

        public override DocRevision[] SelectDocumentRevisions(PnPProjectFile item, bool bReleased)
        {
            return _cds.SelectDocumentRevisions(item, bReleased,default);
        }

        public DocRevision[] SelectDocumentRevisions(DocFile docitem, bool bReleased)
        {
            return _cds.SelectDocumentRevisions(docitem, bReleased);
        }

        public DocVersion[] SelectDocumentVersions(PnPProjectFile item)
        {
            return _cds.SelectDocumentVersions(item,default);
        }

        public DocVersion[] SelectDocumentVersions(DocFile docitem)
        {
            return _cds.SelectDocumentVersions(docitem);
        }

        public override void Serialize(string fname)
        {
            _cds.Serialize(fname);
        }

        public override void SetAssociations(PnPProjectFile item, ProjectFileAssociation[] assocs, string comments)
        {
            NonBlockingWait(Task.Run(async () =>
            {
                // Associations are replaced through the service and waited on without returning
                // anything to the caller.
                await _cds.SetAssociations(item, assocs, comments, _cts.Token);
            }));
        }

        // connect/disconnect
        public void SignIn(string url)
        {
            // Sign-in is forwarded synchronously, and any interaction it needs happens inside the
            // service.
            _cds.SignIn(url);
        }

        public override void SignIn(DocLogIn login, string url)
        {
            _cds.SignIn(login, url);
        }

        public override void SignOut()
        {
            _cds.SignOut();
        }

        public void Submit(Project prj, string notes, SyncHandler syncHandler, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts)
        {
            // Forwarded without Task.Run or a wait loop; the service assigns conflicts itself.
            _cds.Submit(prj, notes, syncHandler, out conflicts); 
        }

        // misc
        public void SubmitProjectItems(Project prj, string comments, SyncHandler syncHandler, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts)
        {
            _cds.SubmitProjectItems(prj, comments, syncHandler, out conflicts);
        }

        public void SubmitProjectItems(Project prj, StringCollection guids, string comments, SyncHandler syncHandler, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts)
        {
            _cds.SubmitProjectItems(prj, guids, comments, syncHandler, out conflicts);
        }

        public void SubmitProjectMetadata(PlantProject prj, string comment, MetadataSyncHandler handler)
        {
            NonBlockingWait(Task.Run(async () =>
            {
                // Only the comment and handler are passed on; the call is waited on with the void
                // NonBlockingWait like the other metadata operations.
                await _cds.SubmitProjectMetadata(prj, comment, handler);
            }));
        }

        public override bool SupportCapability(Capabilities capability)
        {
            return _cds.SupportCapability(capability);
        }

        public override void UndoCheckOut(PnPProjectFile projectItem, SyncHandler syncHandler, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts, bool bForce)
        {
            conflicts = NonBlockingWait(Task.Run(async () =>
            {
                // bForce is moved to the service's parameter order, and the conflicts are the
                // task's Result.
                return await _cds.UndoCheckOut(projectItem, syncHandler, bForce, _cts.Token);
            }));
        }

        public void UndoCheckOutProject(PlantProject prj, MetadataSyncHandler handler, bool bAdmin = false)
        {
            NonBlockingWait(Task.Run(async () =>
            {
                // bAdmin defaults to false, so callers that omit it undo the checkout with the
                // service's non-admin behaviour.
                await _cds.UndoCheckOutProject(prj, handler, bAdmin, _cts.Token);
            }));
        }

        public void UpdateProjectFiles(PlantProject prj, ChangedFiles files, string comments, MetadataSyncHandler handler)
        {
            // Runs on the caller's thread without Task.Run, so the UI is not pumped while the
            // files update.
            _cds.UpdateProjectFiles(prj, files, comments, handler);
        }

        // update
        public void UpdateProjectItemParent(PnPProjectItem projectItem, PnPProjectFolder newparent, bool bMoveFolderOnDisk)
        {
            NonBlockingWait(Task.Run(async () =>
            {
                // bMoveFolderOnDisk is forwarded as given; the move is waited on with message
                // pumping.
                await _cds.UpdateProjectItemParent(projectItem, newparent, bMoveFolderOnDisk, _cts.Token);
            }));
        }

        public void Upgrade(PlantProject plantPrj)
        {
            NonBlockingWait(Task.Run(async () =>
            {
                // The project upgrade runs on the pool, and a cancellation returns silently
                // through the void wait.
                await _cds.Upgrade(plantPrj, _cts.Token);
            }));
        }

        public bool ValidateLocalWorkspace(bool bCheckPermissions)
        {
            return Task.Run(async () =>
            {
                // bCheckPermissions is forwarded; the caller blocks without message pumping until
                // validation ends.
                return await _cds.ValidateLocalWorkspace(bCheckPermissions, _cts.Token).ConfigureAwait(false);
            }).Result;
        }
        public override bool WasAddedToServer(PnPProjectItem pitem)
        {
            return _cds.WasAddedToServer(pitem);
        }

        public DocFolder GetDocRecycleBin()
        {
            return Task.Run(async () =>
            {
                // Fetches the recycle-bin folder with the same blocking Result pattern as the
                // other queries.
                return await _cds.GetDocRecycleBin(_cts.Token).ConfigureAwait(false);
            }).Result;
        }
        public string GetDocRecycleBinUri()
        {
            return Task.Run(async () =>
            {
                // Same blocking pattern, returning the recycle bin's URI string as the service
                // produced it.
                return await _cds.GetDocRecycleBinUri(_cts.Token).ConfigureAwait(false);
            }).Result;
        }

        public override bool IsProductVersionOk(string productName, string productVersion)
        {
            // Checked synchronously by the service; no server wait is involved at this level.
            return _cds.IsProductVersionOk(productName, productVersion);
        }

        public void SubscribePubnub(string newPlantProjectId = null)
        {
            // Wait blocks without pumping messages and rethrows a failure wrapped in an
            // AggregateException. A null newPlantProjectId, the default, is passed on as is.
            Task.Run(async () =>
            {
                 await _cds.SubscribePubnub(newPlantProjectId).ConfigureAwait(false);
            }).Wait();
        }

        public void ReleaseClient(string region, string sessionId)
        {
            // Region and sessionId are passed explicitly rather than read from the Region and
            // SessionId properties.
            _cds.ReleaseClient(region, sessionId);
        }

        public Tuple<int, int> GetAutogenValue(string partName, string propertyName, string drawingGuid)
        {
            return NonBlockingWait(Task.Run(async () =>
            {
                // The pair is returned exactly as the service built it; the wrapper only waits for
                // it.
                return await _cds.GetAutogenValue(partName, propertyName, drawingGuid, _cts.Token);
            }));
        }

        public Tuple<int, int, long> GetAutogenNextValue(string partName, string propertyName, string drawingGuid, int currentValue)
        {
            return NonBlockingWait(Task.Run(async () =>
            {
                // currentValue is passed through, and the three-part result is returned unchanged.
                return await _cds.GetAutogenNextValue(partName, propertyName, drawingGuid, currentValue, _cts.Token);
            }));
        }

        public override bool IsTagUnique(string partName, string tag)
        {
            return NonBlockingWait(Task.Run(async () =>
            {
                // The round trip to check uniqueness keeps the UI pumping. A cancelled or faulted
                // check throws from Result instead of returning false.
                return await _cds.IsTagUnique(partName, tag, _cts.Token);
            }));
        }

        public override bool ReserveTag(string partName, string tag)
        {
            return NonBlockingWait(Task.Run(async () =>
            {
                // The reservation result comes straight from the service; as with IsTagUnique, a
                // fault or cancellation throws instead of returning false.
                return await _cds.ReserveTag(partName, tag, _cts.Token);
            }));
        }

        public bool UpdateReservedTag(string partName, string tag, string oldTag)
        {
            return NonBlockingWait(Task.Run(async () =>
            {
                // Both the new tag and oldTag go to the service in one call, so the wrapper never
                // leaves a state where only one of them has been sent.
                return await _cds.UpdateReservedTag(partName, tag,oldTag, _cts.Token);
            }));
        }

        public void DeleteReservedTag(string partName, string tag)
        {
            NonBlockingWait(Task.Run(async () =>
            {
                // This call goes through the void wait, so a cancelled deletion returns normally
                // and only a faulted one throws.
                await _cds.DeleteReservedTag(partName, tag, _cts.Token);
            }));
        }

        /// <summary>
        /// Polls the task instead of blocking on it, so the calling thread keeps processing window
        /// messages while the service works.
        /// </summary>
        void NonBlockingWait(Task task)
        {
            // The loop has no timeout; a task that never completes holds the caller here
            // indefinitely, though the UI stays responsive.
            while (!task.IsCompleted)
            {
                // The check comes before the sleep, so a task already done returns at once, while
                // one finishing 50 ms after the call is noticed only after the first 200 ms sleep.
                // Each wait can overshoot completion by up to about 200 ms.
                System.Threading.Thread.Sleep(200);
                // DoEvents runs queued UI messages on this thread, so clicks, timers and paints
                // can run other code, including further calls into this wrapper, while the first
                // call is still pending.
                Application.DoEvents();
            }
            // A cancelled task carries no Exception, so a cancelled void operation returns here as
            // if it had succeeded; only a faulted task reaches the throw.
            if (task.Status != TaskStatus.RanToCompletion && task.Exception != null)
            {
                // Throws the AggregateException itself, not its inner exception, so callers that
                // want the service's own error must look in InnerExceptions.
                throw task.Exception;
            }
        }

        /// <summary>
        /// Value-returning counterpart with the same polling loop; errors come from Result rather
        /// than from an explicit status check.
        /// </summary>
        T NonBlockingWait<T>(Task<T> task)
        {
            while (!task.IsCompleted)
            {
                System.Threading.Thread.Sleep(200);
                Application.DoEvents();
            }
            // Result rethrows a fault or cancellation wrapped in an AggregateException, so unlike
            // the void overload, cancelling a value-returning call reaches the caller as an
            // exception.
            return task.Result;
        }
        #endregion

        public void RestForPubnubChannel()
        {
            // Delegates to the service's SetChannelName; nothing is returned or kept on the
            // wrapper.
            _cds.SetChannelName();
        }
        public void CleanLoginCache()
        {
            // Clears the service's cached login state; the wrapper's token source and
            // DisplayRegion are left as they are.
            _cds.CleanLoginCache();
        }
    }
}
