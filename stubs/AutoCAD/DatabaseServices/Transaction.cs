// Stand-in for the CAD host's transactions (Autodesk.AutoCAD.DatabaseServices.Transaction / TransactionManager):
// nested transactions that open objects; Commit keeps changes, Abort (or Dispose without Commit) puts back every
// object opened for write and drops the objects added in it.
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Transaction : DisposableWrapper
    {
        private readonly Dictionary<DBObject, object[]> m_snapshots = new Dictionary<DBObject, object[]>();
        private readonly List<DBObject> m_opened = new List<DBObject>();
        private readonly List<DBObject> m_created = new List<DBObject>();
        private bool m_ended;

        internal Transaction(TransactionManager manager) { TransactionManager = manager; }

        public TransactionManager TransactionManager { get; }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);

        /// <summary>
        /// forceOpenOnLockedLayer is ignored here, and nothing checks locks. In AutoCAD, opening an
        /// entity on a locked layer for write throws eOnLockedLayer unless that flag is true.
        /// </summary>
        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            AssertActive();
            DBObject obj = id.Object;
            if (obj == null)
                throw new Runtime.Exception(ErrorStatus.NullObjectId);
            if (obj.Database == null)
                throw new Runtime.Exception(ErrorStatus.NotInDatabase);
            if (obj.IsErased && !openErased)
                throw new Runtime.Exception(ErrorStatus.WasErased);
            if (!m_opened.Contains(obj))
                m_opened.Add(obj);
            if (mode == OpenMode.ForWrite)
                OpenForWrite(obj);
            else if (!obj.m_openMode.HasValue)
                obj.m_openMode = OpenMode.ForRead;
            return obj;
        }

        public DBObjectCollection GetAllObjects() => new DBObjectCollection(m_opened);

        internal void OpenForWrite(DBObject obj)
        {
            if (!m_opened.Contains(obj))
                m_opened.Add(obj);
            if (!m_snapshots.ContainsKey(obj) && !m_created.Contains(obj))
                m_snapshots[obj] = obj.CaptureState();
            obj.m_openMode = OpenMode.ForWrite;
        }

        internal void Restore(DBObject obj)
        {
            if (m_snapshots.TryGetValue(obj, out object[] state))
                obj.RestoreState(state);
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            AssertActive();
            if (obj == null)
                throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            if (obj.Database == null)
                throw new Runtime.Exception(ErrorStatus.NotInDatabase);
            if (add)
            {
                if (!m_created.Contains(obj))
                    m_created.Add(obj);
                if (!m_opened.Contains(obj))
                    m_opened.Add(obj);
                obj.m_openMode = OpenMode.ForWrite;
            }
            else
            {
                m_created.Remove(obj);
            }
        }

        public virtual void Commit()
        {
            AssertActive();
            Transaction parent = TransactionManager.End(this);
            if (parent != null)
            {
                foreach (var pair in m_snapshots)
                    if (!parent.m_snapshots.ContainsKey(pair.Key) && !parent.m_created.Contains(pair.Key))
                        parent.m_snapshots[pair.Key] = pair.Value;
                parent.m_created.AddRange(m_created.Where(o => !parent.m_created.Contains(o)));
                parent.m_opened.AddRange(m_opened.Where(o => !parent.m_opened.Contains(o)));
            }
            else
            {
                CloseAll();
            }
            m_ended = true;
        }

        public virtual void Abort()
        {
            if (m_ended)
                return;
            Transaction parent = TransactionManager.End(this);
            foreach (var pair in m_snapshots)
                pair.Key.RestoreState(pair.Value);
            foreach (DBObject obj in m_created)
                obj.Database?.RemoveDBObject(obj);
            if (parent == null)
                CloseAll();
            m_ended = true;
        }

        private void CloseAll()
        {
            foreach (DBObject obj in m_opened)
                obj.m_openMode = null;
        }

        private void AssertActive()
        {
            if (m_ended)
                throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
        }

        protected override void Dispose(bool disposing)
        {
            if (!m_ended)
                Abort();
            base.Dispose(disposing);
        }
    }

    /// <summary>A transaction of its own for one-off opens; behaves like a transaction here.</summary>
    public class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(TransactionManager manager) : base(manager) { }

        /// <summary>Started on its own, outside any database's transaction manager.</summary>
        public OpenCloseTransaction() : base(new TransactionManager(null)) { TransactionManager.Push(this); }
    }

    public class TransactionManager : RXObject
    {
        private readonly List<Transaction> m_stack = new List<Transaction>();

        internal TransactionManager(Database database) { Database = database; }

        protected TransactionManager() { }

        public Database Database { get; }

        public virtual Transaction TopTransaction => m_stack.Count == 0 ? null : m_stack[m_stack.Count - 1];

        public virtual int NumberOfActiveTransactions => m_stack.Count;

        public virtual Transaction StartTransaction()
        {
            var transaction = new Transaction(this);
            m_stack.Add(transaction);
            return transaction;
        }

        /// <summary>
        /// Here the open-close transaction goes on the same stack as ordinary ones, so it becomes
        /// TopTransaction and must end before the transactions under it. In AutoCAD an open-close
        /// transaction stays outside the manager's transaction stack.
        /// </summary>
        public virtual OpenCloseTransaction StartOpenCloseTransaction()
        {
            var transaction = new OpenCloseTransaction(this);
            m_stack.Add(transaction);
            return transaction;
        }

        public virtual DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);

        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);

        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            Transaction top = TopTransaction ?? throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
            return top.GetObject(id, mode, openErased, forceOpenOnLockedLayer);
        }

        public virtual void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            Transaction top = TopTransaction ?? throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
            top.AddNewlyCreatedDBObject(obj, add);
        }

        /// <summary>
        /// Both flush methods do nothing in this stub. In AutoCAD they queue changed entities for
        /// redisplay and then update the screen.
        /// </summary>
        public virtual void QueueForGraphicsFlush() { }

        public virtual void FlushGraphics() { }

        internal void Push(Transaction transaction) => m_stack.Add(transaction);

        /// <summary>Ends a transaction, which must be the top one, and returns the one under it.</summary>
        internal Transaction End(Transaction transaction)
        {
            if (TopTransaction != transaction)
                throw new Runtime.Exception(ErrorStatus.NotTopTransaction);
            m_stack.RemoveAt(m_stack.Count - 1);
            return TopTransaction;
        }
    }
}
