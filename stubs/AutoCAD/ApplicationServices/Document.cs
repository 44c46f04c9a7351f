// Stand-in for the CAD host's documents (Autodesk.AutoCAD.ApplicationServices.Document / DocumentCollection /
// DocumentLock): one drawing database and its editor each; commands queued with SendStringToExecute run after the
// current one (the host runner drains the queue).
using System.Collections;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public enum DocumentLockMode
    {
        NotLocked = 0,
        AutoWrite = 1,
        ProtectedAutoWrite = 2,
        Read = 4,
        ProtectedRead = 8,
        Write = 16,
        ExclusiveWrite = 32,
    }

    public sealed class DocumentLock : IDisposable
    {
        private readonly Document m_document;

        internal DocumentLock(Document document) { m_document = document; m_document.LockCount++; }

        public void Dispose()
        {
            if (m_document.LockCount > 0)
                m_document.LockCount--;
        }
    }

    public sealed partial class Document : IDisposable
    {
        internal Document(Database database, string name)
        {
            Database = database;
            Name = name;
            Editor = new Editor(this);
        }

        public Database Database { get; }
        public Editor Editor { get; }
        public string Name { get; internal set; }
        /// <summary>
        /// IsReadOnly is fixed at false in this stub, whereas the host reports true for a drawing
        /// opened read-only.
        /// </summary>
        public bool IsReadOnly => false;
        /// <summary>True once the document is closed.</summary>
        public bool IsDisposed { get; private set; }
        /// <summary>The host's native document: a block of native memory of its own per document.</summary>
        public IntPtr UnmanagedObject { get; } = System.Runtime.InteropServices.Marshal.AllocHGlobal(64);
        /// <summary>Opens a read-only document for writing; the stand-in's documents are always writable.</summary>
        public void UpgradeDocOpen() { }
        public bool IsActive => Application.DocumentManager.MdiActiveDocument == this;
        public Hashtable UserData { get; } = new Hashtable();
        public DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;
        public string CommandInProgress { get; internal set; } = string.Empty;
        internal int LockCount { get; set; }
        /// <summary>
        /// Any held lock is reported as Write in this stub, whatever mode was asked for; the host
        /// reports the mode actually held.
        /// </summary>
        public DocumentLockMode LockMode() => LockCount > 0 ? DocumentLockMode.Write : DocumentLockMode.NotLocked;

        /// <summary>Commands typed after the current command, in order (words of the string, a trailing newline or space ends each).</summary>
        internal Queue<string> PendingInput { get; } = new Queue<string>();

        public DocumentLock LockDocument() => new DocumentLock(this);

        /// <summary>
        /// The mode, both command names and the prompt flag are ignored here; the host locks the
        /// document in the requested mode.
        /// </summary>
        public DocumentLock LockDocument(DocumentLockMode lockMode, string globalCommandName, string localCommandName, bool promptIfFails) => new DocumentLock(this);

        /// <summary>
        /// The activate, wrap-up and echo flags are ignored in this stub, while the host acts on
        /// them.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // Ctrl+C (char 3) cancels a command in progress; queued input starts after the running command, so it has none.
            foreach (string word in command.Replace("\u0003", "").Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
                PendingInput.Enqueue(word);
        }

        public event DocumentBeginCloseEventHandler BeginDocumentClose;
        public event CommandEventHandler CommandWillStart;
        /// <summary>Raised when the view of the document changes (the stand-in has no views to change).</summary>
        public event EventHandler ViewChanged;
        public event CommandEventHandler CommandEnded;
        public event CommandEventHandler CommandCancelled;

        internal void OnCommandWillStart(string name) => CommandWillStart?.Invoke(this, new CommandEventArgs(name));
        internal void OnCommandEnded(string name)
        {
            CommandEnded?.Invoke(this, new CommandEventArgs(name));
            Core.Application.OnIdle();
        }
        internal void OnCommandCancelled(string name) => CommandCancelled?.Invoke(this, new CommandEventArgs(name));

        public void CloseAndDiscard()
        {
            BeginDocumentClose?.Invoke(this, new DocumentBeginCloseEventArgs());
            Application.DocumentManager.Remove(this);
            IsDisposed = true;
        }

        public void CloseAndSave(string fileName)
        {
            Database.SaveAs(fileName, DwgVersion.Current);
            CloseAndDiscard();
        }

        public void Dispose() { }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public delegate void ExecuteInApplicationContextCallback(object userData);

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class DocumentDestroyedEventArgs : EventArgs
    {
        public DocumentDestroyedEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    public delegate void DocumentDestroyedEventHandler(object sender, DocumentDestroyedEventArgs e);

    public sealed partial class DocumentCollection : IEnumerable<Document>
    {
        private readonly List<Document> m_documents = new List<Document>();
        private Document m_active;

        public int Count => m_documents.Count;
        /// <summary>
        /// IsApplicationContext is fixed at false here, whereas the host gives true while code runs
        /// in the application context.
        /// </summary>
        public bool IsApplicationContext => false;
        /// <summary>Whether documents may be switched (on unless a caller turns it off).</summary>
        public bool DocumentActivationEnabled { get; set; } = true;

        public Document MdiActiveDocument
        {
            get => m_active;
            set
            {
                if (m_active == value)
                    return;
                if (m_active != null)
                    DocumentToBeDeactivated?.Invoke(this, new DocumentCollectionEventArgs(m_active));
                m_active = value;
                if (value != null)
                {
                    HostApplicationServices.WorkingDatabase = value.Database;
                    DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(value));
                    DocumentBecameCurrent?.Invoke(this, new DocumentCollectionEventArgs(value));
                }
            }
        }

        public Document CurrentDocument => m_active;

        /// <summary>Runs the callback at once: the stand-in host has no application context apart from the command's.</summary>
        public void ExecuteInApplicationContext(ExecuteInApplicationContextCallback callback, object userData) => callback(userData);

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentBecameCurrent;
        public event DocumentCollectionEventHandler DocumentToBeDeactivated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public event DocumentDestroyedEventHandler DocumentDestroyed;

        /// <summary>Opens a drawing in the stand-in's text format (a missing file starts an empty drawing of that name) and makes it current.</summary>
        public Document Open(string fileName, bool forReadOnly = false)
        {
            DocumentCreateStarted?.Invoke(this, new DocumentCollectionEventArgs(null));
            // The forReadOnly flag is ignored in this stub; the host opens the drawing read-only
            // when it is set.
            var database = new Database(false, false);
            if (File.Exists(fileName))
                database.ReadDwgFile(fileName, FileOpenMode.OpenForReadAndAllShare, true, null);
            var document = new Document(database, Path.GetFullPath(fileName));
            m_documents.Add(document);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(document));
            MdiActiveDocument = document;
            return document;
        }

        /// <summary>
        /// The template name is ignored here, so the new drawing is empty; the host starts it from
        /// that template.
        /// </summary>
        public Document Add(string templateFileName)
        {
            DocumentCreateStarted?.Invoke(this, new DocumentCollectionEventArgs(null));
            var document = new Document(new Database(true, false), "Drawing" + (m_documents.Count + 1) + ".dwg");
            m_documents.Add(document);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(document));
            MdiActiveDocument = document;
            return document;
        }

        public Document GetDocument(Database database) => m_documents.FirstOrDefault(d => d.Database == database);

        internal void Remove(Document document)
        {
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(document));
            m_documents.Remove(document);
            if (m_active == document)
                m_active = m_documents.LastOrDefault();
            DocumentDestroyed?.Invoke(this, new DocumentDestroyedEventArgs(document.Name));
        }

        public IEnumerator<Document> GetEnumerator() => m_documents.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
