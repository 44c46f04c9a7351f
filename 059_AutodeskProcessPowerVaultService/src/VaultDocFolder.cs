using System;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.Connectivity.WebServices;

namespace Autodesk.ProcessPower.VaultService
{
    /// <summary>
    /// Provides access to a Vault file folder
    /// </summary>
    class VaultDocFolder : DocFolder, DocItem, LifeCycleItem
    {
        Folder m_folder;
        ACL m_stateACL;

        /// <summary>
        /// Constructs a folder object for the document service
        /// </summary>
        /// <param name="folder">The folder</param>
        /// <param name="stateACL">If non-null it holds the ACL for the state</param>
        internal VaultDocFolder(Folder folder, ACL stateACL)
        {
            m_folder = folder;
            m_stateACL = stateACL;
        }

        /// <summary>
        /// The folder name
        /// </summary>
        /// <value>The folder name</value>
        public string Name
        {
            get { return m_folder.Name; }
        }

        /// <summary>
        /// Whether or not the folder is cloaked to the logged in user.
        /// </summary>
        /// <value>Returns true if this folder is cloaked / invisible</value>
        /// <remarks>This does not imply any status for users other then the current user!</remarks>
        public bool IsCloaked
        {
            get { return m_folder.Cloaked;}
        }

        /// <summary>
        /// Whether or not the folder is locked (for new users)
        /// </summary>
        /// <value>Returns true if the folder is locked</value>
        public bool IsLocked
        {
            get { return m_folder.Locked; }
        }

        /// <summary>
        /// The full path
        /// </summary>
        /// <value>The full path</value>
        /// <remarks>The full path starts with the PathSeparator, that is "$" in vault.</remarks>
        public string Path
        {
            get { return m_folder.FullName; }
        }

        /// <summary>
        /// The name of the person that created this folder
        /// </summary>
        /// <value>The name of the person that created this folder</value>
        public string CreateUserName
        {
            get { return m_folder.CreateUserName; }
        }

        /// <summary>
        /// The utc time this folder was created
        /// </summary>
        /// <value>The time this folder was created</value>
        public DateTime CreateDate
        {
            get { return m_folder.CreateDate; }
        }

        internal Folder Folder
        {
            get { return m_folder; }
        }

        public ACL ACL
        {
            get {
                return m_stateACL;
            }
        }

        public bool StorageDeleted
        {
            get
            {
                // A negative folder Id marks a folder with no storage entry in the vault.
                return m_folder.Id < 0;
            }
        }
    }
}
