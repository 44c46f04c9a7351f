namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// Holds an existing file open so that no one else can take it (Exclusive) or write it
    /// (Shared) until disposed. Locked tells whether the lock was had; a file that is missing or
    /// already held elsewhere is not locked.
    /// </summary>
    public class FileLock : IDisposable
    {
        private FileStream m_stream;
        private LockType m_lockType;

        public FileLock(string filePath, LockType lockType)
            : this(filePath, lockType, FileMode.Open)
        {
        }

        /// <summary>A lock file (made when missing), held shared or exclusively.</summary>
        public FileLock(string filePath, bool bShared)
            : this(filePath, bShared ? LockType.Shared : LockType.Exclusive, FileMode.OpenOrCreate)
        {
        }

        private FileLock(string filePath, LockType lockType, FileMode mode)
        {
            m_lockType = lockType;
            try
            {
                m_stream = new FileStream(filePath, mode, FileAccess.Read, lockType == LockType.Exclusive ? FileShare.None : FileShare.Read);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                m_stream = null;
            }
        }

        public bool Locked
        {
            get { return m_stream != null; }
        }

        public LockType LockType
        {
            get { return m_lockType; }
        }

        public void Dispose()
        {
            if (m_stream != null)
            {
                m_stream.Dispose();
                m_stream = null;
            }
        }
    }
}
