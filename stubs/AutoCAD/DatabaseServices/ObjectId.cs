// Stand-in for the CAD host's object id (Autodesk.AutoCAD.DatabaseServices.ObjectId): here it points straight at the
// in-memory object, which lives as long as its database.
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct ObjectId : IEquatable<ObjectId>, IComparable<ObjectId>
    {
        private readonly DBObject m_object;

        internal ObjectId(DBObject obj) { m_object = obj; }

        /// <summary>From a native id; here only the null id (zero) can be made this way.</summary>
        public ObjectId(IntPtr oldId) { m_object = null; }

        internal DBObject Object => m_object;

        public static ObjectId Null => default;

        public bool IsNull => m_object == null;
        public bool IsValid => m_object != null && m_object.Database != null;
        public bool IsErased => m_object != null && m_object.IsErased;
        public bool IsEffectivelyErased => m_object != null && (m_object.IsErased || (!m_object.OwnerId.IsNull && m_object.OwnerId.IsEffectivelyErased));
        public bool IsResident => m_object != null;
        public bool IsWellBehaved => IsValid && !IsErased;
        public Database Database => m_object?.Database;
        /// <summary>
        /// This is always the object's current database here, while the host's can be the database
        /// an xref-bound object came from.
        /// </summary>
        public Database OriginalDatabase => Database;
        public Handle Handle => m_object?.Handle ?? new Handle(0);
        public RXClass ObjectClass => m_object?.GetRXClass();
        /// <summary>
        /// This is the handle value here, where the host gives the address of the native object id.
        /// </summary>
        public IntPtr OldIdPtr => new IntPtr(Handle.Value);
        public long OldId => Handle.Value;

        /// <summary>Opens the object in the top transaction of its database, as the host does.</summary>
        public DBObject GetObject(OpenMode mode) => GetObject(mode, false, false);

        public DBObject GetObject(OpenMode mode, bool openErased) => GetObject(mode, openErased, false);

        public DBObject GetObject(OpenMode mode, bool openErased, bool forceOpenOnLockedLayers)
        {
            if (m_object == null)
                throw new Runtime.Exception(ErrorStatus.NullObjectId);
            Transaction top = Database?.TransactionManager.TopTransaction;
            if (top == null)
                throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
            return top.GetObject(this, mode, openErased, forceOpenOnLockedLayers);
        }

        public bool Equals(ObjectId other) => ReferenceEquals(m_object, other.m_object);
        public override bool Equals(object obj) => obj is ObjectId id && Equals(id);
        public override int GetHashCode() => m_object == null ? 0 : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(m_object);
        public int CompareTo(ObjectId other) => Handle.Value.CompareTo(other.Handle.Value);
        public override string ToString() => "(" + Handle.Value + ")";

        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public static bool operator <(ObjectId a, ObjectId b) => a.CompareTo(b) < 0;
        public static bool operator >(ObjectId a, ObjectId b) => a.CompareTo(b) > 0;
    }

    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
        ForNotify = 2,
    }
}
