// Stands in for the document-vault server's other services the vault document server (059) calls
// (Autodesk.Connectivity.WebServices FilestoreService, PropertyService, CategoryService, RevisionService,
// SecurityService, ReplicationService, AdminService) over a VaultStore.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Connectivity.WebServices
{
    // Bytes go up and down in parts; FileTransferHeaderValue says, per part, whether it was the last.
    public class FilestoreService
    {
        private const long PartSize = 4 * 1024 * 1024;
        private readonly VaultStore _store;
        private readonly Dictionary<Guid, MemoryStream> _uploads = new Dictionary<Guid, MemoryStream>();

        internal FilestoreService(VaultStore store)
        {
            _store = store;
        }

        public FileTransferHeader FileTransferHeaderValue { get; set; }

        public long GetMaximumPartSize() => PartSize;

        // Bytes from..to (inclusive) of the ticket's file.
        public Stream DownloadFilePart(byte[] downloadTicket, long firstByte, long lastByte, bool allowNoCompression)
        {
            using (_store.Use())
            {
                if (!_store.Tickets.TryGetValue(Encoding.UTF8.GetString(downloadTicket ?? new byte[0]), out var bytes)) throw VaultStore.Error(1011);
                var last = Math.Min(lastByte, bytes.LongLength - 1);
                var count = (int)Math.Max(0, last - firstByte + 1);
                FileTransferHeaderValue = new FileTransferHeader { Compression = Compression.None, UncompressedSize = count, IsComplete = last >= bytes.LongLength - 1 };
                return new MemoryStream(bytes, (int)firstByte, count, false);
            }
        }

        // One part of the upload named by FileTransferHeaderValue.Identity; the ticket of the last part (IsComplete) names the file's bytes.
        public byte[] UploadFilePart(Stream part)
        {
            var header = FileTransferHeaderValue ?? throw new InvalidOperationException("No transfer header");
            using (_store.Use())
            {
                if (!_uploads.TryGetValue(header.Identity, out var upload)) _uploads[header.Identity] = upload = new MemoryStream();
                part.CopyTo(upload);
                if (!header.IsComplete) return header.Identity.ToByteArray();
                _uploads.Remove(header.Identity);
                return Encoding.UTF8.GetBytes(_store.Ticket(upload.ToArray()));
            }
        }
    }

    public class PropertyService
    {
        private readonly VaultStore _store;

        internal PropertyService(VaultStore store)
        {
            _store = store;
        }

        // A new user property for the entity classes named; refused (1008) when the system name is taken.
        public PropDefInfo AddPropertyDefinition(string systemName, string displayName, DataType dataType, bool active, bool basicSearch,
            object initialValue, string[] entityClassIds, object[] listValues, object mappings, object constraints)
        {
            using (_store.Use())
            {
                if (_store.PropDefs.Values.Any(x => x.PropDef.SysName == systemName)) throw VaultStore.Error(1008);
                var info = new PropDefInfo
                {
                    PropDef = new PropDef { Id = _store.NextId(), SysName = systemName, DispName = displayName, Typ = dataType, DfltVal = initialValue },
                    EntClassIds = entityClassIds,
                };
                _store.PropDefs[info.PropDef.Id] = info;
                return info;
            }
        }

        public PropDef[] FindPropertyDefinitionsBySystemNames(string entityClassId, string[] systemNames)
        {
            using (_store.Use())
            {
                return systemNames.Select(name => _store.PropDefs.Values.FirstOrDefault(x => x.PropDef.SysName == name && x.EntClassIds.Contains(entityClassId))?.PropDef
                    ?? new PropDef { Id = -1, SysName = name }).ToArray();
            }
        }

        public PropDefInfo[] GetPropertyDefinitionInfosByEntityClassId(string entityClassId, long[] propertyDefinitionIds)
        {
            using (_store.Use())
            {
                return _store.PropDefs.Values.Where(x => x.EntClassIds.Contains(entityClassId) && (propertyDefinitionIds == null || propertyDefinitionIds.Contains(x.PropDef.Id))).ToArray();
            }
        }

        // The values of the given properties of each entity (the default where none was set).
        public PropInst[] GetProperties(string entityClassId, long[] entityIds, long[] propertyDefinitionIds)
        {
            using (_store.Use())
            {
                return (from entity in entityIds
                        from id in propertyDefinitionIds
                        where _store.PropDefs.ContainsKey(id)
                        select new PropInst { EntityId = entity, PropDefId = id, Val = _store.Value(_store.Version(entity), id) }).ToArray();
            }
        }
    }

    public class SecurityService
    {
        internal SecurityService(VaultStore store)
        {
            Session = new Session { User = store.User };
        }

        public Session Session { get; }
    }

    // The vault has one workgroup, named after it.
    public class ReplicationService
    {
        private readonly Wkgrp _workgroup;

        internal ReplicationService(VaultStore store)
        {
            _workgroup = new Wkgrp { Id = 1, Name = store.Name };
        }

        public Wkgrp GetLocalWorkgroup() => _workgroup;

        public Wkgrp[] GetAllWorkgroups() => new[] { _workgroup };
    }
}
