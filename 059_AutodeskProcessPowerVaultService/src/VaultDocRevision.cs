using System;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.VaultService
{
    /// <summary>
    /// Information about a specific file revision
    /// </summary>
    internal class VaultDocRevision : DocRevision
    {
        VaultDocVersion m_ver;

        /// <summary>
        /// Constructs a file revision from a VaultDocVersion
        /// </summary>
        internal VaultDocRevision(VaultDocVersion ver)
        {
            m_ver = ver;
        }

        /// <summary>
        /// The version of the file, which is a combination of a name (A), label (B), and number
        /// </summary>
        /// <value>The version</value>
        public string Name
        {
            // Throws if the version's file has no revision record; VaultDocFile.RevisionName
            // guards this case and this does not.
            get { return m_ver.File.FileRev.Label; }
        }

        /// <summary>
        /// Version/revision and check in information
        /// </summary>
        /// <value>Returns the version and check in information for this revision</value>
        public DocVersion Version
        {
            get
            {
                return m_ver;
            }
        }
    }
}
