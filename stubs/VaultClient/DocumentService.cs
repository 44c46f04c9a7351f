// Stands in for the document-vault server's document, file store and extension services
// (Autodesk.Connectivity.WebServices DocumentService, FilestoreService, DocumentServiceExtensions) over a VaultStore:
// folders, files and their versions, check-out / check-in, associations, file property values, byte transfer by
// tickets. Only the members the vault document server (059) calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Connectivity.WebServices
{
    public partial class DocumentService
    {
        private readonly VaultStore _store;

        internal DocumentService(VaultStore store)
        {
            _store = store;
        }

        public Folder GetFolderRoot()
        {
            using (_store.Use()) return _store.Top;
        }

        public Folder GetFolderById(long folderId)
        {
            using (_store.Use()) return _store.FolderById(folderId);
        }

        // Null when there is no folder at the path.
        public Folder GetFolderByPath(string path)
        {
            using (_store.Use()) return _store.FolderByPath(path);
        }

        // One entry per path, null where there is no folder.
        public Folder[] FindFoldersByPaths(string[] paths)
        {
            using (_store.Use()) return paths.Select(_store.FolderByPath).ToArray();
        }

        public Folder[] GetFoldersByParentId(long parentFolderId, bool recurse)
        {
            using (_store.Use())
            {
                _store.FolderById(parentFolderId);
                var children = _store.Folders.Values.Where(x => x.ParId == parentFolderId).OrderBy(x => x.Name).ToList();
                return (recurse ? children.SelectMany(x => new[] { x }.Concat(GetFoldersByParentId(x.Id, true))) : children).ToArray();
            }
        }

        public Folder AddFolder(string name, long parentFolderId, bool isLibraryFolder)
        {
            using (_store.Use())
            {
                var parent = _store.FolderById(parentFolderId);
                if (_store.Folders.Values.Any(x => x.ParId == parentFolderId && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase))) throw VaultStore.Error(1078);
                var folder = new Folder
                {
                    Id = _store.NextId(), ParId = parentFolderId, Name = name, FullName = parent.FullName + "/" + name, IsLib = isLibraryFolder,
                    CreateDate = DateTime.Now, CreateUserName = _store.User.Name,
                };
                _store.Folders[folder.Id] = folder;
                Directory.CreateDirectory(_store.LocalPath(folder));
                return folder;
            }
        }

        public void UpdateFolderName(long folderId, string newName)
        {
            using (_store.Use())
            {
                var folder = _store.FolderById(folderId);
                var parent = _store.FolderById(folder.ParId);
                if (_store.Folders.Values.Any(x => x.ParId == folder.ParId && x.Id != folderId && string.Equals(x.Name, newName, StringComparison.OrdinalIgnoreCase))) throw VaultStore.Error(1078);
                Relocate(folder, parent, newName);
            }
        }

        public void MoveFolder(long folderId, long toParentFolderId)
        {
            using (_store.Use())
            {
                var folder = _store.FolderById(folderId);
                var parent = _store.FolderById(toParentFolderId);
                if (_store.Folders.Values.Any(x => x.ParId == toParentFolderId && string.Equals(x.Name, folder.Name, StringComparison.OrdinalIgnoreCase))) throw VaultStore.Error(1078);
                Relocate(folder, parent, folder.Name);
            }
        }

        // Refused (1028) while a file below it is checked out.
        public void DeleteFolderHierarchy(long folderId)
        {
            using (_store.Use())
            {
                var ids = new[] { folderId }.Concat(GetFoldersByParentId(folderId, true).Select(x => x.Id)).ToList();
                if (_store.Versions.Any(x => ids.Contains(x.FolderId) && x.CheckedOut)) throw VaultStore.Error(1028);
                DeleteFolderHierarchyUnconditional(folderId);
            }
        }

        public void DeleteFolderHierarchyUnconditional(long folderId)
        {
            using (_store.Use())
            {
                var folder = _store.FolderById(folderId);
                var ids = new[] { folderId }.Concat(GetFoldersByParentId(folderId, true).Select(x => x.Id)).ToList();
                _store.Versions.RemoveAll(x => ids.Contains(x.FolderId));
                foreach (var id in ids) _store.Folders.Remove(id);
                var local = _store.LocalPath(folder);
                if (Directory.Exists(local)) Directory.Delete(local, true);
            }
        }

        public File[] GetLatestFilesByFolderId(long folderId, bool includeHidden)
        {
            using (_store.Use())
            {
                _store.FolderById(folderId);
                return _store.Versions.Where(x => x.FolderId == folderId).GroupBy(x => x.MasterId).Select(x => x.OrderBy(v => v.VerNum).Last())
                    .Where(x => includeHidden || !x.Hidden).OrderBy(x => x.Name).ToArray();
            }
        }

        // The latest files of each folder, in the order of the ids.
        public FileArray[] GetLatestFilesByFolderIds(long[] folderIds, bool includeHidden) =>
            folderIds.Select(id => new FileArray { Files = GetLatestFilesByFolderId(id, includeHidden) }).ToArray();

        // One entry per path; a path with no file gives a file of Id -1.
        public File[] FindLatestFilesByPaths(string[] filePaths)
        {
            using (_store.Use())
            {
                return filePaths.Select(path =>
                {
                    var at = VaultStore.Normalize(path).LastIndexOf('/');
                    var folder = at < 0 ? null : _store.FolderByPath(path.Substring(0, at));
                    var name = path.Substring(at + 1);
                    return folder == null ? null : GetLatestFilesByFolderId(folder.Id, true).FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                }).Select(x => x ?? new File { Id = -1, MasterId = -1 }).ToArray();
            }
        }

        public File[] FindLatestFilesByMasterIds(long[] masterIds)
        {
            using (_store.Use()) return masterIds.Select(_store.Latest).ToArray();
        }

        public File GetLatestFileByMasterId(long masterId)
        {
            using (_store.Use()) return _store.Latest(masterId);
        }

        public File GetFileByVersion(long masterId, int version)
        {
            using (_store.Use()) return _store.Master(masterId).FirstOrDefault(x => x.VerNum == version) ?? throw VaultStore.Error(1011);
        }

        public File[] GetFilesByMasterId(long masterId)
        {
            using (_store.Use()) return _store.Master(masterId).ToArray();
        }

        public File GetFileById(long fileId)
        {
            using (_store.Use()) return _store.Version(fileId);
        }

        public File[] GetFilesByIds(long[] fileIds)
        {
            using (_store.Use()) return fileIds.Select(_store.Version).ToArray();
        }

        // Files are worked on in any local folder here.
        public bool GetEnforceWorkingFolder() => false;

        /// <summary>
        /// A fixed empty string here; the real service returns the working folder location set for
        /// the vault.
        /// </summary>
        public string GetRequiredWorkingFolderLocation() => string.Empty;

        // A new file of one version from an upload ticket; refused (1008) when the folder holds one of that name.
        public File AddUploadedFile(long folderId, string fileName, string comment, DateTime lastWrite, FileAssocParam[] associations,
            BOM bom, FileClassification fileClassification, bool hidden, ByteArray uploadTicket)
        {
            using (_store.Use())
            {
                if (GetLatestFilesByFolderId(folderId, true).Any(x => string.Equals(x.Name, fileName, StringComparison.OrdinalIgnoreCase))) throw VaultStore.Error(1008);
                // The bom argument is dropped here, so no bill of materials is kept for the new
                // file; the real service stores the one sent with it.
                return _store.Store(null, folderId, fileName, comment, lastWrite, Uploaded(uploadTicket), fileClassification, hidden, associations);
            }
        }

        // Checks out the file's latest version to the user (refused, 1013, when someone holds it); the ticket downloads it.
        public File CheckoutFile(long fileId, CheckoutFileOptions option, string machine, string localPath, string comment, out ByteArray downloadTicket)
        {
            using (_store.Use())
            {
                var latest = _store.Latest(_store.Version(fileId).MasterId);
                if (latest.CheckedOut) throw VaultStore.Error(1013);
                latest.CheckedOut = true;
                latest.CkOutUserId = _store.User.Id;
                latest.CkOutMach = machine;
                latest.CkOutSpec = localPath;
                downloadTicket = new ByteArray { Bytes = Encoding.UTF8.GetBytes(_store.Ticket(_store.Bytes(latest))) };
                return latest;
            }
        }

        // A new version from the upload ticket (the last version's bytes when null), only by the user who checked it out
        // (1000 else; 1028 when it is not checked out).
        public File CheckinUploadedFile(long masterId, string comment, bool keepCheckedOut, DateTime lastWrite, FileAssocParam[] associations,
            BOM bom, bool copyBom, string newFileName, FileClassification fileClassification, bool hidden, ByteArray uploadTicket)
        {
            using (_store.Use())
            {
                var latest = _store.Latest(masterId);
                if (!latest.CheckedOut) throw VaultStore.Error(1028);
                if (latest.CkOutUserId != _store.User.Id) throw VaultStore.Error(1000);
                var bytes = uploadTicket == null ? _store.Bytes(latest) : Uploaded(uploadTicket);
                latest.CheckedOut = false;
                // The bom and copyBom arguments are dropped here, so check-in neither stores a
                // sent bill of materials nor copies the last version's; the real service does both
                // as asked.
                var file = _store.Store(latest, latest.FolderId, string.IsNullOrEmpty(newFileName) ? latest.Name : newFileName, comment, lastWrite, bytes,
                    fileClassification, hidden, associations);
                if (keepCheckedOut)
                {
                    file.CheckedOut = true;
                    file.CkOutUserId = latest.CkOutUserId;
                    file.CkOutMach = latest.CkOutMach;
                    file.CkOutSpec = latest.CkOutSpec;
                }

                return file;
            }
        }

        public File UndoCheckoutFile(long masterId, out ByteArray downloadTicket)
        {
            using (_store.Use())
            {
                var latest = _store.Latest(masterId);
                if (!latest.CheckedOut) throw VaultStore.Error(1028);
                if (latest.CkOutUserId != _store.User.Id) throw VaultStore.Error(1000);
                latest.CheckedOut = false;
                latest.CkOutUserId = 0;
                downloadTicket = new ByteArray { Bytes = Encoding.UTF8.GetBytes(_store.Ticket(_store.Bytes(latest))) };
                return latest;
            }
        }

        public ByteArray[] GetDownloadTicketsByFileIds(long[] fileIds)
        {
            using (_store.Use()) return fileIds.Select(id => new ByteArray { Bytes = Encoding.UTF8.GetBytes(_store.Ticket(_store.Bytes(_store.Version(id)))) }).ToArray();
        }

        public void MoveFile(long masterId, long fromFolderId, long toFolderId)
        {
            using (_store.Use())
            {
                var versions = _store.Master(masterId);
                var latest = versions.Last();
                if (latest.FolderId != fromFolderId) throw VaultStore.Error(1011);
                if (latest.CheckedOut) throw VaultStore.Error(1028);
                var to = _store.FolderById(toFolderId);
                if (GetLatestFilesByFolderId(toFolderId, true).Any(x => string.Equals(x.Name, latest.Name, StringComparison.OrdinalIgnoreCase))) throw VaultStore.Error(1008);
                System.IO.File.Move(Path.Combine(_store.LocalPath(_store.FolderById(fromFolderId)), latest.Name), Path.Combine(_store.LocalPath(to), latest.Name));
                foreach (var version in versions) version.FolderId = toFolderId;
            }
        }

        public void DeleteFileFromFolder(long masterId, long folderId)
        {
            using (_store.Use())
            {
                var latest = _store.Latest(masterId);
                if (latest.FolderId != folderId) throw VaultStore.Error(1011);
                if (latest.CheckedOut) throw VaultStore.Error(1028);
                _store.Versions.RemoveAll(x => x.MasterId == masterId);
                System.IO.File.Delete(Path.Combine(_store.LocalPath(_store.FolderById(folderId)), latest.Name));
            }
        }

        // The values of the file's latest version; the file must be checked out to the user.
        public void UpdateFileProperties(long[] masterIds, PropInstParamArray[] properties)
        {
            using (_store.Use())
            {
                for (var i = 0; i < masterIds.Length; i++)
                {
                    var latest = _store.Latest(masterIds[i]);
                    if (!latest.CheckedOut || latest.CkOutUserId != _store.User.Id) throw VaultStore.Error(1028);
                    foreach (var value in properties[i].Items ?? new PropInstParam[0])
                    {
                        if (!_store.PropDefs.ContainsKey(value.PropDefId)) throw VaultStore.Error(1011);
                        _store.Values[(latest.Id, value.PropDefId)] = value.Val;
                    }
                }
            }
        }

        // For each file: its parents (of parentType) and children (of childType), recursing where asked.
        public FileAssocArray[] GetFileAssociationsByIds(long[] fileIds, FileAssociationTypeEnum parentAssociationType, bool parentRecurse,
            FileAssociationTypeEnum childAssociationType, bool childRecurse, bool includeRelatedDocuments, bool includeHidden)
        {
            // includeRelatedDocuments is ignored here, so related documents come back only as the
            // association types and recursion pick them; the real service adds them when it is
            // true.
            using (_store.Use()) return fileIds.Select(id => new FileAssocArray { FileAssocs = Associations(_store.Version(id), parentAssociationType, parentRecurse, childAssociationType, childRecurse, includeHidden) }).ToArray();
        }

        // As GetFileAssociationsByIds for each file's latest version.
        public FileAssocArray[] GetLatestFileAssociationsByMasterIds(long[] masterIds, FileAssociationTypeEnum parentAssociationType, bool parentRecurse,
            FileAssociationTypeEnum childAssociationType, bool childRecurse, bool includeRelatedDocuments, bool includeHidden, bool releasedBiased)
        {
            // releasedBiased and includeRelatedDocuments are ignored here: the walk always starts
            // from the latest version, where the real service starts from the latest released
            // version when releasedBiased is true.
            using (_store.Use()) return masterIds.Select(id => new FileAssocArray { FileAssocs = Associations(_store.Latest(id), parentAssociationType, parentRecurse, childAssociationType, childRecurse, includeHidden) }).ToArray();
        }

        public void AddDesignVisualizationFileAttachment(long fileId, FileAssocParam attachment)
        {
            using (_store.Use())
            {
                var file = _store.Version(fileId);
                _store.Associations[fileId].Add(new FileAssoc
                {
                    ParFile = file, CldFile = _store.Version(attachment.CldFileId), RefId = attachment.RefId, Source = attachment.Source,
                    Typ = attachment.Typ, ExpectedVaultPath = attachment.ExpectedVaultPath,
                });
            }
        }

        private FileAssoc[] Associations(File file, FileAssociationTypeEnum parentType, bool parentRecurse, FileAssociationTypeEnum childType, bool childRecurse, bool includeHidden)
        {
            var found = new List<FileAssoc>();
            Walk(file, childType, childRecurse, a => a.ParFile, a => a.CldFile, found, new HashSet<long>());
            Walk(file, parentType, parentRecurse, a => a.CldFile, a => a.ParFile, found, new HashSet<long>());
            return found.Where(a => includeHidden || !(a.ParFile.Hidden || a.CldFile.Hidden)).ToArray();
        }

        // The associations whose near end is file, then (recursing) those of each far end.
        private void Walk(File file, FileAssociationTypeEnum type, bool recurse, Func<FileAssoc, File> near, Func<FileAssoc, File> far, List<FileAssoc> found, HashSet<long> seen)
        {
            if (type == FileAssociationTypeEnum.None || !seen.Add(file.Id)) return;
            var matching = _store.Associations.Values.SelectMany(x => x)
                .Where(a => near(a).Id == file.Id && (type == FileAssociationTypeEnum.All || a.Typ.ToString() == type.ToString())).ToList();
            foreach (var assoc in matching)
            {
                found.Add(assoc);
                if (recurse) Walk(far(assoc), type, true, near, far, found, seen);
            }
        }

        private byte[] Uploaded(ByteArray ticket)
        {
            var key = Encoding.UTF8.GetString(ticket?.Bytes ?? new byte[0]);
            if (!_store.Tickets.TryGetValue(key, out var bytes)) throw VaultStore.Error(1011);
            _store.Tickets.Remove(key);
            return bytes;
        }

        private void Relocate(Folder folder, Folder parent, string name)
        {
            var local = _store.LocalPath(folder);
            var oldName = folder.FullName;
            folder.Name = name;
            folder.ParId = parent.Id;
            folder.FullName = parent.FullName + "/" + name;
            foreach (var below in _store.Folders.Values.Where(x => x.FullName.StartsWith(oldName + "/", StringComparison.OrdinalIgnoreCase)))
                below.FullName = folder.FullName + below.FullName.Substring(oldName.Length);
            var to = _store.LocalPath(folder);
            if (Directory.Exists(local) && !string.Equals(local, to, StringComparison.Ordinal)) Directory.Move(local, to);
        }
    }
}
