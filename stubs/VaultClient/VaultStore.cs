// Stands in for the document-vault server itself: the vault kept in a local folder. The latest version of each file
// lies under its folder's path below the root ("$/A/b.dwg" -> <root>/A/b.dwg); every version's bytes under
// <root>/.versions/<version id>; folders, versions, check-outs, associations, categories and property values in
// <root>/.vault (serialized), read again when another store (another run or process) changed it, with <root>/.vault.lock
// held while one store works on it. Its user's rights stay with the user and password: given by the one who makes the
// store (Grant), or read with them from <folder>/<vault>.user. The vaults made in this process are the server's; a
// vault not made here is opened from the folder the setting PLANT_VAULT_SERVER names (<folder>/<vault>; the words of
// <folder>/<vault>.user are its user, password and the ids of the user's rights), anew for each sign-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Threading;

namespace Autodesk.Connectivity.WebServices
{
    public sealed class VaultStore
    {
        internal Dictionary<long, Folder> Folders = new Dictionary<long, Folder>();
        internal List<File> Versions = new List<File>();
        internal Dictionary<long, List<FileAssoc>> Associations = new Dictionary<long, List<FileAssoc>>();
        internal Dictionary<long, PropDefInfo> PropDefs = new Dictionary<long, PropDefInfo>();
        internal Dictionary<(long Entity, long PropDef), object> Values = new Dictionary<(long, long), object>();
        internal Dictionary<long, (string EntityClassId, Cat Cat)> Categories = new Dictionary<long, (string, Cat)>();
        internal readonly List<long> Permissions = new List<long>();
        private static readonly List<VaultStore> Served = new List<VaultStore>();
        // Transfer tickets live as long as the process that asked for them.
        private static readonly Dictionary<string, byte[]> AllTickets = new Dictionary<string, byte[]>();
        // One store at a time works on a vault in this process; the lock file keeps other processes out meanwhile.
        private static readonly object InProcess = new object();
        private readonly string _password;
        private long _nextId = 1;
        private int _depth;
        private FileStream _held;
        private byte[] _seen;

        // The vault named vaultName in the folder root (made when the folder holds none), its user userName signing in with
        // password.
        public VaultStore(string root, string vaultName, string userName, string password)
            : this(root, vaultName, userName, password, new long[0])
        {
            lock (Served) Served.Add(this);
        }

        private VaultStore(string root, string vaultName, string userName, string password, IEnumerable<long> rights)
        {
            _password = password;
            Permissions.AddRange(rights);
            Root = Path.GetFullPath(root);
            Name = vaultName;
            Directory.CreateDirectory(Path.Combine(Root, ".versions"));
            using (Use())
            {
                if (User != null) return;
                User = new User { Id = NextId(), Name = userName };
                var top = new Folder { Id = NextId(), ParId = -1, Name = "$", FullName = "$", CreateDate = DateTime.Now, CreateUserName = userName };
                Folders[top.Id] = top;
                var checkoutUser = new PropDef { Id = NextId(), SysName = CheckoutUserName, DispName = "Checked Out By", Typ = DataType.String, DfltVal = string.Empty };
                PropDefs[checkoutUser.Id] = new PropDefInfo { PropDef = checkoutUser, EntClassIds = new[] { "FILE" } };
                Standard = new RevDef { Id = NextId(), SysName = "Standard Alphabetic Format", DispName = "Standard Alphabetic Format", Descr = "A, B, ... Z, AA, AB ..." };
            }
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
            return words.Length >= 2 ? new VaultStore(Path.Combine(folder, vaultName), vaultName, words[0], words[1], words.Skip(2).Select(long.Parse)) : null;
        }

        // Works on the vault: the first (outermost) use holds the lock file and reads the vault again when another
        // store wrote it since; its end writes what changed.
        internal IDisposable Use()
        {
            Monitor.Enter(InProcess);
            try
            {
                if (_depth == 0)
                {
                    _held = Hold(Path.Combine(Root, ".vault.lock"));
                    Load();
                }
            }
            catch
            {
                _held?.Dispose();
                Monitor.Exit(InProcess);
                throw;
            }

            _depth++;
            return new Using(this);
        }

        private sealed class Using : IDisposable
        {
            private VaultStore _store;

            public Using(VaultStore store)
            {
                _store = store;
            }

            public void Dispose()
            {
                _store?.Leave();
                _store = null;
            }
        }

        private void Leave()
        {
            try
            {
                if (--_depth == 0)
                {
                    try { Save(); }
                    finally { _held.Dispose(); }
                }
            }
            finally
            {
                Monitor.Exit(InProcess);
            }
        }

        private static FileStream Hold(string path)
        {
            while (true)
            {
                var stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                try
                {
                    stream.Lock(0, 1);
                    return stream;
                }
                catch (IOException)
                {
                    stream.Dispose();
                    Thread.Sleep(10);
                }
            }
        }

        private string StateFile => Path.Combine(Root, ".vault");

        private void Load()
        {
            if (!System.IO.File.Exists(StateFile)) return;
            var bytes = System.IO.File.ReadAllBytes(StateFile);
            if (_seen != null && bytes.SequenceEqual(_seen)) return;
            var state = (object[])new BinaryFormatter().Deserialize(new MemoryStream(bytes));
            _nextId = (long)state[0];
            User = (User)state[1];
            Folders = (Dictionary<long, Folder>)state[2];
            Versions = (List<File>)state[3];
            Associations = (Dictionary<long, List<FileAssoc>>)state[4];
            PropDefs = (Dictionary<long, PropDefInfo>)state[5];
            Values = (Dictionary<(long, long), object>)state[6];
            Categories = (Dictionary<long, (string, Cat)>)state[7];
            Standard = (RevDef)state[8];
            _seen = bytes;
        }

        private void Save()
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, new object[] { _nextId, User, Folders, Versions, Associations, PropDefs, Values, Categories, Standard });
            var bytes = stream.ToArray();
            if (_seen != null && bytes.SequenceEqual(_seen)) return;
            System.IO.File.WriteAllBytes(StateFile, bytes);
            _seen = bytes;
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

        public User User { get; private set; }

        // The vault's one revision scheme.
        internal RevDef Standard { get; private set; }

        // The administrator grants the user permissions by their ids.
        public void Grant(params long[] permissionIds)
        {
            lock (Permissions) Permissions.AddRange(permissionIds);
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
            file.FileRev = new FileRev { RevId = previous?.FileRev?.RevId ?? 0, Label = previous?.FileRev?.Label ?? string.Empty, RevDefId = previous?.FileRev?.RevDefId ?? 0, MaxFileId = file.Id };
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

        internal Dictionary<string, byte[]> Tickets => AllTickets;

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
