// Stands in for the document-vault server itself: the vault kept in a local folder. The latest version of each file
// lies under its folder's path below the root ("$/A/b.dwg" -> <root>/A/b.dwg); every version's bytes under
// <root>/.versions/<version id>. Folders, versions, check-outs, associations and property values are kept in memory.
// The vaults made in this process are the server's; a vault not made here is opened from the folder the setting
// PLANT_VAULT_SERVER names (<folder>/<vault>, its user and password the words of <folder>/<vault>.user).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Autodesk.Connectivity.WebServices
{
    public sealed class VaultStore
    {
        internal readonly object Lock = new object();
        internal readonly Dictionary<long, Folder> Folders = new Dictionary<long, Folder>();
        internal readonly List<File> Versions = new List<File>();
        internal readonly Dictionary<long, List<FileAssoc>> Associations = new Dictionary<long, List<FileAssoc>>();
        internal readonly Dictionary<long, PropDefInfo> PropDefs = new Dictionary<long, PropDefInfo>();
        internal readonly Dictionary<(long Entity, long PropDef), object> Values = new Dictionary<(long, long), object>();
        internal readonly Dictionary<string, byte[]> Tickets = new Dictionary<string, byte[]>();
        internal readonly Dictionary<long, (string EntityClassId, Cat Cat)> Categories = new Dictionary<long, (string, Cat)>();
        internal readonly List<long> Permissions = new List<long>();
        private static readonly List<VaultStore> Served = new List<VaultStore>();
        private readonly string _password;
        private long _nextId = 1;

        // The vault named vaultName in the folder root (made when missing), its user userName signing in with password.
        public VaultStore(string root, string vaultName, string userName, string password)
        {
            _password = password;
            lock (Served) Served.Add(this);
            Root = Path.GetFullPath(root);
            Name = vaultName;
            User = new User { Id = NextId(), Name = userName };
            Directory.CreateDirectory(Path.Combine(Root, ".versions"));
            var top = new Folder { Id = NextId(), ParId = -1, Name = "$", FullName = "$", CreateDate = DateTime.Now, CreateUserName = userName };
            Folders[top.Id] = top;
            var checkoutUser = new PropDef { Id = NextId(), SysName = CheckoutUserName, DispName = "Checked Out By", Typ = DataType.String, DfltVal = string.Empty };
            PropDefs[checkoutUser.Id] = new PropDefInfo { PropDef = checkoutUser, EntClassIds = new[] { "FILE" } };
        }

        // The vault of that name whose user signs in with that password; 303 (invalid login) for any other.
        internal static VaultStore SignIn(string vaultName, string userName, string password)
        {
            VaultStore store;
            lock (Served) store = Served.LastOrDefault(x => string.Equals(x.Name, vaultName, StringComparison.OrdinalIgnoreCase)) ?? Open(vaultName);
            if (store == null || !string.Equals(store.User.Name, userName, StringComparison.OrdinalIgnoreCase) || store._password != password) throw Error(303);
            return store;
        }

        private static VaultStore Open(string vaultName)
        {
            var folder = Environment.GetEnvironmentVariable("PLANT_VAULT_SERVER");
            var users = string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(vaultName) ? null : Path.Combine(folder, vaultName + ".user");
            if (users == null || !System.IO.File.Exists(users)) return null;
            var words = System.IO.File.ReadAllText(users).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            return words.Length == 2 ? new VaultStore(Path.Combine(folder, vaultName), vaultName, words[0], words[1]) : null;
        }

        // The system property naming who holds a file checked out (empty when nobody does).
        internal const string CheckoutUserName = "CheckoutUserName";

        // A property's value on a file version: the one set, else the definition's default.
        internal object Value(File file, long propDefId)
        {
            if (!PropDefs.TryGetValue(propDefId, out var info)) return null;
            if (info.PropDef.SysName == CheckoutUserName) return file.CheckedOut ? User.Name : string.Empty;
            return Values.TryGetValue((file.Id, propDefId), out var value) ? value : info.PropDef.DfltVal;
        }

        public string Root { get; }

        public string Name { get; }

        public User User { get; }

        // The administrator grants the user permissions by their ids.
        public void Grant(params long[] permissionIds)
        {
            lock (Lock) Permissions.AddRange(permissionIds);
        }

        internal Folder Top => Folders.Values.First(x => x.ParId == -1);

        internal long NextId() => _nextId++;

        internal static string Normalize(string vaultPath) => (vaultPath ?? string.Empty).Replace('\\', '/').TrimEnd('/');

        internal Folder FolderByPath(string vaultPath) =>
            Folders.Values.FirstOrDefault(x => string.Equals(x.FullName, Normalize(vaultPath), StringComparison.OrdinalIgnoreCase));

        internal Folder FolderById(long id) => Folders.TryGetValue(id, out var folder) ? folder : throw Error(1024);

        internal string LocalPath(Folder folder) =>
            Path.Combine(new[] { Root }.Concat(folder.FullName.Split('/').Skip(1)).ToArray());

        internal List<File> Master(long masterId)
        {
            var versions = Versions.Where(x => x.MasterId == masterId).OrderBy(x => x.VerNum).ToList();
            return versions.Count > 0 ? versions : throw Error(1011);
        }

        internal File Latest(long masterId) => Master(masterId).Last();

        internal File Version(long id) => Versions.FirstOrDefault(x => x.Id == id) ?? throw Error(1011);

        internal byte[] Bytes(File version) => System.IO.File.ReadAllBytes(Path.Combine(Root, ".versions", version.Id.ToString()));

        // A new version of a file (the first when previous is null) holding bytes.
        internal File Store(File previous, long folderId, string name, string comment, DateTime lastWrite, byte[] bytes,
            FileClassification classification, bool hidden, FileAssocParam[] associations)
        {
            var folder = FolderById(folderId);
            var now = DateTime.Now;
            var file = new File
            {
                Id = NextId(), MasterId = previous?.MasterId ?? 0, Name = name, VerNum = (previous?.VerNum ?? 0) + 1, FolderId = folderId,
                Comm = comment, CreateDate = previous?.CreateDate ?? now, ModDate = lastWrite, CkInDate = now, CreateUserName = User.Name, CreateUserId = User.Id,
                Cksum = Checksum(bytes), FileSize = bytes.LongLength, Hidden = hidden, FileClass = classification, Cat = previous?.Cat,
                CheckedOut = false,
            };
            if (file.MasterId == 0) file.MasterId = file.Id;
            file.VerName = file.VerNum.ToString();
            if (previous?.FileRev != null) file.FileRev = new FileRev { RevId = previous.FileRev.RevId, Label = previous.FileRev.Label, RevDefId = previous.FileRev.RevDefId, MaxFileId = file.Id };
            System.IO.File.WriteAllBytes(Path.Combine(Root, ".versions", file.Id.ToString()), bytes);
            Versions.Add(file);
            foreach (var version in Master(file.MasterId)) version.MaxCkInVerNum = file.VerNum;

            var local = LocalPath(folder);
            Directory.CreateDirectory(local);
            if (previous != null && previous.Name != name) System.IO.File.Delete(Path.Combine(LocalPath(FolderById(previous.FolderId)), previous.Name));
            System.IO.File.WriteAllBytes(Path.Combine(local, name), bytes);

            Associations[file.Id] = (associations ?? new FileAssocParam[0]).Select(a => new FileAssoc
            {
                ParFile = file, CldFile = Version(a.CldFileId), RefId = a.RefId, Source = a.Source, Typ = a.Typ, ExpectedVaultPath = a.ExpectedVaultPath,
            }).ToList();
            if (previous != null)
            {
                foreach (var value in Values.Where(x => x.Key.Entity == previous.Id).ToList()) Values[(file.Id, value.Key.PropDef)] = value.Value;
            }

            return file;
        }

        internal string Ticket(byte[] bytes)
        {
            var ticket = Guid.NewGuid().ToString("N");
            Tickets[ticket] = bytes;
            return ticket;
        }

        internal static int Checksum(byte[] bytes)
        {
            using (var md5 = MD5.Create()) return BitConverter.ToInt32(md5.ComputeHash(bytes), 0);
        }

        internal static VaultServiceErrorException Error(long code) => new VaultServiceErrorException(code);
    }

    // A refusal of the server: its code (303 invalid login, 1000 access denied, 1008 exists, 1011 not found,
    // 1013 checked out, 1024 folder not found, 1028 not checked in, 1078 folder exists).
    public class VaultServiceErrorException : Exception
    {
        public VaultServiceErrorException(long errorCode) : base("Vault server error " + errorCode)
        {
            ErrorCode = errorCode;
        }

        public long ErrorCode { get; }

        public Restriction[] Restrictions { get; set; }

        public class Restriction
        {
            public int Code { get; set; }
        }
    }
}
