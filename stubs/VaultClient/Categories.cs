// Stands in for the document-vault server's categories, revision schemes, life cycle and administration services
// (Autodesk.Connectivity.WebServices CategoryService, DocumentServiceExtensions, RevisionService, LifeCycleService,
// AdminService) over a VaultStore: categories kept per entity class, one revision scheme, no life cycles, one user
// holding the permissions the store was granted.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Connectivity.WebServices
{
    public enum BehaviorAssignmentType { None, Default, Optional, Mandatory }

    public enum AllowNoBehavior { True, False }

    [Serializable]
    public class Cat
    {
        public long Id { get; set; }
        public string SysName { get; set; }
        public string Name { get; set; }
        public int Color { get; set; }
        public string Descr { get; set; }
        // The behaviors assigned to it by behavior class ("RevisionScheme"): their ids and assignment types.
        public Dictionary<string, long[]> Behaviors { get; } = new Dictionary<string, long[]>();
        public Dictionary<string, BehaviorAssignmentType[]> AssignTypes { get; } = new Dictionary<string, BehaviorAssignmentType[]>();
    }

    public class Bhv
    {
        public long Id { get; set; }
        public BehaviorAssignmentType AssignTyp { get; set; }
    }

    public class BhvCfg
    {
        public string Name { get; set; }
        public Bhv[] BhvArray { get; set; }
    }

    // A category's behaviors of the classes asked for.
    public class CatCfg
    {
        public Cat Cat { get; set; }
        public BhvCfg[] BhvCfgArray { get; set; }
    }

    [Serializable]
    public class RevDef
    {
        public long Id { get; set; }
        public string SysName { get; set; }
        public string DispName { get; set; }
        public string Descr { get; set; }
    }

    public class RevDefInfo
    {
        public RevDef[] RevDefArray { get; set; }
    }

    public class CategoryService
    {
        private readonly VaultStore _store;

        internal CategoryService(VaultStore store)
        {
            _store = store;
        }

        /// <summary>
        /// The activeOnly argument is ignored in this stub, so every category of the class comes
        /// back; the vault's own service returns only active categories when it is true.
        /// </summary>
        public Cat[] GetCategoriesByEntityClassId(string entityClassId, bool activeOnly)
        {
            using (_store.Use()) return _store.Categories.Values.Where(x => string.Equals(x.EntityClassId, entityClassId, StringComparison.OrdinalIgnoreCase)).Select(x => x.Cat).ToArray();
        }

        // Refused (1008) when the class has a category of that system name.
        public Cat AddCategory(string entityClassId, string systemName, string name, int color, string description, BehaviorAssignmentType assignmentType)
        {
            using (_store.Use())
            {
                if (GetCategoriesByEntityClassId(entityClassId, false).Any(x => x.SysName == systemName)) throw VaultStore.Error(1008);
                var cat = new Cat { Id = _store.NextId(), SysName = systemName, Name = name, Color = color, Descr = description };
                _store.Categories[cat.Id] = (entityClassId, cat);
                return cat;
            }
        }

        public Cat GetCategoryById(long categoryId)
        {
            using (_store.Use()) return _store.Categories.TryGetValue(categoryId, out var cat) ? cat.Cat : throw VaultStore.Error(1021);
        }

        public void UpdateCategoryBehaviorAssignmentTypes(long categoryId, string behaviorClassName, AllowNoBehavior allowNoBehavior, long[] behaviorIds,
            BehaviorAssignmentType[] assignmentTypes, bool updateEntities)
        {
            using (_store.Use())
            {
                var cat = GetCategoryById(categoryId);
                cat.Behaviors[behaviorClassName] = behaviorIds;
                cat.AssignTypes[behaviorClassName] = assignmentTypes;
            }
        }

        public CatCfg GetCategoryConfigurationById(long categoryId, string[] behaviorClassNames)
        {
            using (_store.Use())
            {
                var cat = GetCategoryById(categoryId);
                return new CatCfg
                {
                    Cat = cat,
                    BhvCfgArray = behaviorClassNames.Where(cat.Behaviors.ContainsKey).Select(name => new BhvCfg
                    {
                        Name = name,
                        BhvArray = cat.Behaviors[name].Select((id, i) => new Bhv
                        {
                            Id = id,
                            AssignTyp = cat.AssignTypes.TryGetValue(name, out var types) && types != null && i < types.Length ? types[i] : BehaviorAssignmentType.Optional,
                        }).ToArray(),
                    }).ToArray(),
                };
            }
        }
    }

    public class DocumentServiceExtensions
    {
        private readonly VaultStore _store;
        private readonly DocumentService _documents;

        internal DocumentServiceExtensions(VaultStore store, DocumentService documents)
        {
            _store = store;
            _documents = documents;
        }

        public Folder AddFolderWithCategory(string name, long parentFolderId, bool isLibraryFolder, long categoryId)
        {
            using (_store.Use())
            {
                var cat = new CategoryService(_store).GetCategoryById(categoryId);
                var folder = _documents.AddFolder(name, parentFolderId, isLibraryFolder);
                folder.Cat = new FolderCat { CatId = cat.Id, CatName = cat.Name };
                return folder;
            }
        }

        // Each file gets the category as a new version of the same bytes.
        public File[] UpdateFileCategories(long[] masterIds, long[] categoryIds, string comment)
        {
            using (_store.Use())
            {
                return masterIds.Select((id, i) =>
                {
                    var cat = new CategoryService(_store).GetCategoryById(categoryIds[i]);
                    var latest = _store.Latest(id);
                    if (latest.CheckedOut) throw VaultStore.Error(1028);
                    var file = _store.Store(latest, latest.FolderId, latest.Name, comment, latest.ModDate, _store.Bytes(latest), latest.FileClass, latest.Hidden, null);
                    file.Cat = new FileCat { CatId = cat.Id, CatName = cat.Name };
                    return file;
                }).ToArray();
            }
        }

        // Each file version (by id) gets a scheme and a label, as a new version of its latest bytes; refused (1013)
        // while the file is checked out.
        public File[] UpdateRevisionDefinitionAndNumbers(long[] fileIds, long[] revisionDefinitionIds, string[] revisionNumbers, string comment)
        {
            using (_store.Use())
            {
                return fileIds.Select((id, i) =>
                {
                    var latest = _store.Latest(_store.Version(id).MasterId);
                    if (latest.CheckedOut) throw VaultStore.Error(1013);
                    var file = _store.Store(latest, latest.FolderId, latest.Name, comment, latest.ModDate, _store.Bytes(latest), latest.FileClass, latest.Hidden, null);
                    file.FileRev = new FileRev { RevId = _store.NextId(), Label = revisionNumbers[i], RevDefId = revisionDefinitionIds[i], MaxFileId = file.Id };
                    return file;
                }).ToArray();
            }
        }
    }

    public class RevisionService
    {
        private readonly VaultStore _store;
        private readonly RevDef _standard;

        internal RevisionService(VaultStore store)
        {
            _store = store;
            _standard = store.Standard;
        }

        public RevDefInfo GetAllRevisionDefinitionInfo() => new RevDefInfo { RevDefArray = new[] { _standard } };

        // Only the one scheme is known (1011 for another id).
        public RevDefInfo GetRevisionDefinitionInfoByIds(long[] revisionDefinitionIds) =>
            new RevDefInfo { RevDefArray = revisionDefinitionIds.Select(id => id == _standard.Id ? _standard : throw VaultStore.Error(1011)).ToArray() };

        // The label each file takes next under the scheme: "A" for a file without one, else the following letters.
        public RevNumInfo[] GetNextRevisionNumbersByMasterIds(long[] masterIds, long[] revisionDefinitionIds)
        {
            using (_store.Use())
            {
                GetRevisionDefinitionInfoByIds(revisionDefinitionIds);
                return masterIds.Select(id => new RevNumInfo { MasterId = id, Items = new[] { Next(_store.Latest(id).FileRev?.Label) } }).ToArray();
            }
        }

        internal static string Next(string label)
        {
            if (string.IsNullOrEmpty(label)) return "A";
            var chars = label.ToCharArray();
            for (int i = chars.Length - 1; i >= 0; i--)
            {
                if (chars[i] < 'Z') { chars[i]++; return new string(chars); }
                chars[i] = 'A';
            }
            return "A" + new string(chars);
        }
    }

    public class LifeCycleService
    {
        // No life cycle states are kept, so none has an access list (1011).
        public ACL GetStateACLByLifeCycleStateId(long lifeCycleStateId) => throw VaultStore.Error(1011);
    }

    // The vault's one user and no groups.
    public class AdminService
    {
        private readonly VaultStore _store;

        internal AdminService(VaultStore store)
        {
            _store = store;
        }

        public Permis[] GetPermissionsByUserId(long userId)
        {
            using (_store.Use()) return userId == _store.User.Id ? _store.Permissions.Distinct().Select(id => new Permis { Id = id }).ToArray() : throw VaultStore.Error(1011);
        }

        public User GetUserByUserId(long userId) => userId == _store.User.Id ? _store.User : throw VaultStore.Error(1011);

        public User GetUserInfoByUserId(long userId) => GetUserByUserId(userId);

        public Group GetGroupById(long groupId) => throw VaultStore.Error(1011);

        public GroupInfo GetGroupInfoByGroupId(long groupId) => throw VaultStore.Error(1011);
    }
}
