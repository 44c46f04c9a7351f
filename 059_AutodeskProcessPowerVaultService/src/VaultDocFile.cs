using System;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.VaultService
{
    /// <summary>
    /// Provides access to a Vault file
    /// </summary>
    public class VaultDocFile : DocFile, DocItem, LifeCycleItem
    {
        FileWrapper m_wrap;

        /// <summary>
        /// Constructs a file object for the document service
        /// </summary>
        /// <param name="file">The file</param>
        /// <param name="stateACL">If non-null it holds the ACL for the state</param>
        /// <param name="chkname">The name specified when the file was checked in</param>
        /// <param name="creator">The username of the person that created the file</param>
        /// <param name="createTime">The time the file was created</param>
        internal VaultDocFile(Autodesk.Connectivity.WebServices.File file,
            Autodesk.Connectivity.WebServices.ACL stateACL,
            string chkname, string creator, DateTime? createTime)
        {
            m_wrap = new FileWrapper(file, stateACL, chkname, creator, createTime);
        }

        internal VaultDocFile(FileWrapper wrap)
        {
            m_wrap = wrap;
        }

        /// <summary>
        /// The name of the document file
        /// </summary>
        /// <value>The name of the document file</value>
        public string Name
        {
            get { return m_wrap.Name; }
        }

        /// <summary>
        /// Whether or not the file is cloaked
        /// </summary>
        /// <value>Returns true if the document is cloaked</value>
        public bool IsCloaked
        {
            get { return m_wrap.IsCloaked; }
        }

        /// <summary>
        /// Whether or not the file is locked in some way.
        /// </summary>
        /// <value>Returns true if the file is locked</value>
        public bool IsLocked
        {
            get { return m_wrap.IsLocked; }
        }

        /// <summary>
        /// Whether or not the file is checked out to someone.
        /// </summary>
        /// <value>Returns true if the document is checked out</value>
        public bool CheckedOut
        {
            get { return m_wrap.CheckedOut; }
        }

        /// <summary>
        /// The machine that checked out the file
        /// </summary>
        /// <value>The machine that checked out the file</value>
        public string CheckOutMachine
        {
            get
            {
                return m_wrap.CheckOutMachine;
            }
        }

        /// <summary>
        /// The absoluute path where the file was checked out
        /// </summary>
        /// <value>The absolute path</value>
        public string CheckOutLocalSpec
        {
            get
            {
               return m_wrap.CheckOutLocalSpec;
            }
        }


        /// <summary>
        /// The check out time if the file is checked out to someone
        /// </summary>
        /// <value>The utc check out time or NULL if file not checked out</value>
        public DateTime? CheckedOutTime
        {
            // Checked-out time is taken from the modification date, and only while the file is
            // checked out; otherwise it is null.
            get
            {
                if (!CheckedOut)
                    return default(DateTime?);
                return m_wrap.ModDate;
            }
        }

        /// <summary>
        /// The check in time of the last version
        /// </summary>
        /// <value>The utc time when the last version was checked in</value>
        public DateTime CheckedInTime
        {
            get { return m_wrap.CheckedInTime; }
        }

        /// <summary>
        /// The name of the person that checked in the last revision / version
        /// </summary>
        /// <value>The name of the person that checked in the file</value>
        public string CheckedInBy
        {
            get { return m_wrap.CheckedInBy; }
        }

        /// <summary>
        /// Name of the person that has checked out the file
        /// </summary>
        /// <value>The name of the person that checked out the file</value>
        public string CheckedOutBy
        {
            get { return m_wrap.CheckedOutBy; }
        }

        /// <summary>
        /// The version policy of the current file
        /// </summary>
        /// <value>The version policy</value>
        public DocVersion Version
        {
            get { return new VaultDocVersion(m_wrap); }
        }

        /// <summary>
        /// The comment the file was checked in with
        /// </summary>
        /// <value>The comment the file was checked in with</value>
        public string Comments
        {
            get { return m_wrap.Comments; }
        }

        internal Autodesk.Connectivity.WebServices.File File
        {
            get { return m_wrap.File; }
        }

        public Autodesk.Connectivity.WebServices.ACL ACL
        {
            get { return m_wrap.ACL; }
        }

        public DateTime ModDate
        {
            get { return m_wrap.ModDate; }
        }

        /// <summary>
        /// File Revision label. i.e A, B, 10,20
        /// </summary>
        /// <value>The revision label</value>
        public string RevisionName
        {
            get
            {
                // A file with no revision record gives an empty label rather than null.
                if (m_wrap.File.FileRev != null)
                    return m_wrap.File.FileRev.Label;
                return string.Empty;
            }
        }

        /// <summary>
        /// File size in bytes
        /// </summary>
        /// <value>The file size for one revision in bytes</value>
        public Int64 Size
        {
            get
            {
                // Size is read from the underlying web-service file and so is the size of this one
                // revision.
                return File.FileSize;
            }
        }

        /// <summary>
        /// Indicates if the file has an underlying Id, meaning that it is in DMS
        /// </summary>
        public bool StorageDeleted
        {
            // Despite the summary, this is true only when the file Id is negative, meaning the
            // file has no storage entry in the vault.
            get
            {
                return m_wrap.File.Id < 0;
            }
        }
    }
}
