// Stand-in for the CAD host's base of wrapped native objects (Autodesk.AutoCAD.Runtime.DisposableWrapper).
// Here the "native object" is whatever the subclass keeps; UnmanagedObject is a pointer only where a caller hands one in.
using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.Runtime
{
    public abstract class DisposableWrapper : IDisposable
    {
        private IntPtr m_unmanagedObject;
        private bool m_autoDelete;

        protected DisposableWrapper() { }

        protected DisposableWrapper(IntPtr unmanagedPointer, bool autoDelete)
        {
            m_unmanagedObject = unmanagedPointer;
            m_autoDelete = autoDelete;
        }

        public IntPtr UnmanagedObject => m_unmanagedObject;
        public bool AutoDelete { get => m_autoDelete; protected set => m_autoDelete = value; }
        public bool IsDisposed { get; private set; }

        protected internal void Attach(IntPtr unmanagedPointer, bool autoDelete)
        {
            m_unmanagedObject = unmanagedPointer;
            m_autoDelete = autoDelete;
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Marks the wrapper disposed and frees what it owns; a database-resident object keeps living (see DBObject).</summary>
        protected virtual void Dispose(bool disposing)
        {
            IsDisposed = true;
            DeleteUnmanagedObject();
        }

        /// <summary>Frees memory a caller handed in with autoDelete set (allocated with Marshal.AllocHGlobal).</summary>
        protected virtual void DeleteUnmanagedObject()
        {
            if (m_autoDelete && m_unmanagedObject != IntPtr.Zero)
                Marshal.FreeHGlobal(m_unmanagedObject);
            m_unmanagedObject = IntPtr.Zero;
        }
    }
}
