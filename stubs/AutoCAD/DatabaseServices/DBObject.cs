// Stand-in for the CAD host's database object (Autodesk.AutoCAD.DatabaseServices.DBObject): id, handle, owner, erase
// state, xdata and extension dictionary. Its state fields are snapshotted when a transaction opens it for write, so
// an aborted transaction puts them back.
using System.Reflection;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Marks a DBObject field that is identity or open state, not undone by an aborted transaction.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NotUndoneAttribute : Attribute { }

    public abstract partial class DBObject : GraphicsInterface.Drawable, IComparable<DBObject>
    {
        [NotUndone] private Database m_database;
        [NotUndone] private Handle m_handle;
        [NotUndone] internal OpenMode? m_openMode;

        private ObjectId m_ownerId;
        private bool m_erased;
        private TypedValue[] m_xData;
        private ObjectId m_extensionDictionary;

        protected DBObject() { }

        protected internal DBObject(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) { }

        public Database Database => m_database;
        public ObjectId ObjectId => m_database == null ? ObjectId.Null : new ObjectId(this);
        public override ObjectId Id => ObjectId;
        public Handle Handle => m_handle;
        public ObjectId OwnerId
        {
            get => m_ownerId;
            set { AssertWriteEnabled(); m_ownerId = value; }
        }

        public bool IsErased => m_erased;
        public bool IsNewObject => m_database == null;
        public bool IsWriteEnabled => m_database == null || m_openMode == OpenMode.ForWrite;
        public bool IsReadEnabled => m_database == null || m_openMode.HasValue;
        public bool IsModified { get; internal set; }

        public event EventHandler Modified;
        public event ObjectErasedEventHandler Erased;

        public void Erase() => Erase(true);

        public void Erase(bool erasing) =>
            OverruleChain.Start<ObjectOverrule, bool>(this, o => { o.Erase(this, erasing); return true; }, () => { EraseOwn(erasing); return true; });

        internal void EraseOwn(bool erasing)
        {
            AssertWriteEnabled();
            if (m_erased == erasing)
                return;
            m_erased = erasing;
            Erased?.Invoke(this, new ObjectErasedEventArgs(this, erasing));
            m_database?.OnObjectErased(this, erasing);
        }

        public void UpgradeOpen()
        {
            if (m_database == null || m_openMode == OpenMode.ForWrite)
                return;
            Transaction top = m_database.TransactionManager.TopTransaction;
            if (top == null)
                throw new Runtime.Exception(ErrorStatus.NotOpenForRead);
            top.OpenForWrite(this);
        }

        public void DowngradeOpen()
        {
            if (m_database != null && m_openMode == OpenMode.ForWrite)
                m_openMode = OpenMode.ForRead;
        }

        /// <summary>
        /// Does nothing in this stub; in AutoCAD, Close ends the open state of an object opened
        /// with Open and commits its changes.
        /// </summary>
        public void Close() { }

        public void Cancel()
        {
            m_database?.TransactionManager.TopTransaction?.Restore(this);
        }

        /// <summary>Throws eNotOpenForWrite for a database-resident object not opened for write.</summary>
        public void AssertWriteEnabled()
        {
            if (!IsWriteEnabled)
                throw new Runtime.Exception(ErrorStatus.NotOpenForWrite);
            IsModified = true;
            if (m_database != null)
            {
                // Raised on every AssertWriteEnabled call; AutoCAD sends the Modified notification
                // when an object modified for write is closed.
                Modified?.Invoke(this, EventArgs.Empty);
                m_database.OnObjectModified(this);
            }
        }

        public void AssertReadEnabled()
        {
            if (!IsReadEnabled)
                throw new Runtime.Exception(ErrorStatus.NotOpenForRead);
        }

        public ObjectId ExtensionDictionary => m_extensionDictionary;

        public void CreateExtensionDictionary()
        {
            if (!m_extensionDictionary.IsNull)
                return;
            AssertWriteEnabled();
            if (m_database == null)
                throw new Runtime.Exception(ErrorStatus.NotInDatabase);
            var dictionary = new DBDictionary();
            m_database.AddDBObject(dictionary, ObjectId);
            m_extensionDictionary = dictionary.ObjectId;
            m_database.TransactionManager.TopTransaction?.AddNewlyCreatedDBObject(dictionary, true);
        }

        internal bool HasExtensionDictionaryEntry(string key) =>
            !m_extensionDictionary.IsNull && m_extensionDictionary.Object is DBDictionary d && d.Contains(key);

        public ResultBuffer XData
        {
            get => m_xData == null ? null : new ResultBuffer(m_xData);
            set
            {
                AssertWriteEnabled();
                m_xData = MergeXData(m_xData, value?.AsArray());
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            TypedValue[] group = XDataGroups(m_xData).FirstOrDefault(g => string.Equals((string)g[0].Value, applicationName, StringComparison.OrdinalIgnoreCase));
            return group == null ? null : new ResultBuffer(group);
        }

        /// <summary>Setting xdata replaces the groups of the applications named in the new value and keeps the others.</summary>
        private static TypedValue[] MergeXData(TypedValue[] current, TypedValue[] added)
        {
            if (added == null)
                return current;
            var groups = XDataGroups(current).ToList();
            foreach (TypedValue[] group in XDataGroups(added))
            {
                groups.RemoveAll(g => string.Equals((string)g[0].Value, (string)group[0].Value, StringComparison.OrdinalIgnoreCase));
                if (group.Length > 1)
                    groups.Add(group);
            }
            return groups.Count == 0 ? null : groups.SelectMany(g => g).ToArray();
        }

        private static IEnumerable<TypedValue[]> XDataGroups(TypedValue[] values)
        {
            if (values == null)
                yield break;
            var group = new List<TypedValue>();
            foreach (TypedValue value in values)
            {
                if (value.TypeCode == (short)DxfCode.ExtendedDataRegAppName && group.Count > 0)
                {
                    yield return group.ToArray();
                    group.Clear();
                }
                group.Add(value);
            }
            if (group.Count > 0 && group[0].TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                yield return group.ToArray();
        }

        public int CompareTo(DBObject other) => other == null ? 1 : Handle.Value.CompareTo(other.Handle.Value);

        /// <summary>A database-resident object lives on after its wrapper is disposed, as the host's does.</summary>
        protected override void Dispose(bool disposing)
        {
            if (m_database != null)
                return;
            base.Dispose(disposing);
        }

        /// <summary>Hook for the stand-in's drawing file: the fields written to and read from a text line.</summary>
        internal virtual void WriteFields(DrawingFileWriter writer) { }

        internal virtual void ReadFields(DrawingFileReader reader) { }

        internal void Attach(Database database, Handle handle, ObjectId ownerId)
        {
            m_database = database;
            m_handle = handle;
            m_ownerId = ownerId;
        }

        /// <summary>A copy outside any database, with its own state (a table record copied to add under a new name).</summary>
        public override object Clone()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.RestoreState(CaptureState());
            copy.Detach();
            copy.Attach(null, new Handle(0), ObjectId.Null);
            return copy;
        }

        internal void Detach()
        {
            m_database = null;
            m_openMode = null;
        }

        internal void SetExtensionDictionary(ObjectId id) => m_extensionDictionary = id;
        internal void SetErased(bool erased) => m_erased = erased;
        internal TypedValue[] RawXData { get => m_xData; set => m_xData = value; }

        private static readonly Dictionary<Type, FieldInfo[]> s_stateFields = new Dictionary<Type, FieldInfo[]>();

        private static FieldInfo[] StateFields(Type type)
        {
            lock (s_stateFields)
            {
                if (!s_stateFields.TryGetValue(type, out FieldInfo[] fields))
                {
                    var list = new List<FieldInfo>();
                    for (Type t = type; t != null && typeof(DBObject).IsAssignableFrom(t); t = t.BaseType)
                        list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .Where(f => f.GetCustomAttribute<NotUndoneAttribute>() == null && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
                    fields = list.ToArray();
                    s_stateFields[type] = fields;
                }
                return fields;
            }
        }

        /// <summary>The state fields, then (for a wrapper of a native class) the native object's fields as filed.</summary>
        internal object[] CaptureState() => StateFields(GetType()).Select(f => CopyValue(f.GetValue(this))).Append(DrawingFile.CaptureNative(this)).ToArray();

        internal void RestoreState(object[] state)
        {
            FieldInfo[] fields = StateFields(GetType());
            for (int i = 0; i < fields.Length; i++)
                fields[i].SetValue(this, CopyValue(state[i]));
            DrawingFile.RestoreNative(this, (string)state[fields.Length]);
        }

        /// <summary>Collections are copied so a snapshot does not change with the live object.</summary>
        private static object CopyValue(object value)
        {
            switch (value)
            {
                case null: return null;
                case Array array: return array.Clone();
                case System.Collections.ICollection collection when value.GetType().IsGenericType:
                    return Activator.CreateInstance(value.GetType(), collection);
                default: return value;
            }
        }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject dbObject) { DBObject = dbObject; }
        public DBObject DBObject { get; }
    }

    public class ObjectErasedEventArgs : ObjectEventArgs
    {
        public ObjectErasedEventArgs(DBObject dbObject, bool erased) : base(dbObject) { Erased = erased; }
        public bool Erased { get; }
    }
}
