using System;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.VaultService
{
    /// <summary>
    /// Provides access to Pn&amp;P project files stored in Vault.
    /// </summary>
    public class VaultDocProject : VaultDocFile, DocProject
    {
        VaultDocFolder m_folder;
        string m_desc = string.Empty;

        /// <summary>
        /// Constructs a Pn&amp;P project file for the document service
        /// </summary>
        /// <param name="file">The project file</param>
        /// <param name="chkname">The name specified when the file was checked in</param>
        /// <param name="folder">The project folder</param>
        internal VaultDocProject(Autodesk.Connectivity.WebServices.File file, string chkname, VaultDocFolder folder)
            : base(file, null, chkname, string.Empty, default(Nullable<DateTime>))
        {
            m_folder = folder;
        }

        /// <summary>
        /// The name of the project. 
        /// </summary>
        /// <value>This is the same as the project file name without its extension</value>
        public string Name
        {
            // The project name comes from the folder name, not from the file name.
            get { return m_folder.Name; }
        }

        /// <summary>
        /// The document folder where this project is housed
        /// </summary>
        /// <value>The folder where this project is stored</value>
        public DocFolder ProjectFolder
        {
            get { return m_folder; }
        }

        /// <summary>
        /// The path to the folder containing the project folder
        /// </summary>
        /// <value>The path to the project folder, without the project name</value>
        public string ProjectFolderPath
        {
            // Always null for Vault projects.
            get { return null; }
        }

        /// <summary>
        /// The custom description value for this project
        /// </summary>
        public string Description
        {
            get
            {
                return m_desc;
            }
            internal set
            {
                m_desc = value;
            }
        }

        /// <summary>
        /// The ids and URN are A360 concepts and are always empty for Vault.
        /// </summary>
        public string ProjectId {
            get
            {
                return String.Empty;
            }
        }



        public string Id
        {
            get { return String.Empty; }
        }

        public string ProjectFolderUrn
        {
            get { return String.Empty; }
        }
    }
}
