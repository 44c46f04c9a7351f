using Autodesk.ProcessPower.ProjectManager;
using Autodesk.Connectivity.WebServices;

namespace Autodesk.ProcessPower.VaultService
{
    /// <summary>
    /// Describes a type of file revision supported by this document server
    /// </summary>
    internal class VaultDocRevDef : DocRevDef
    {
        RevDef m_revdef;
        bool m_isDefault;

        /// <summary>
        /// Constructs a VaultDocRevDef object
        /// </summary>
        /// <param name="rdef">A vault RevisionDefinition</param>
        internal VaultDocRevDef(RevDef rdef)
        {
            m_revdef = rdef;
        }

        /// <summary>
        /// A small description for the revsion type
        /// </summary>
        /// <value>A small description</value>
        public string Description
        {
            get
            {
                return m_revdef.Descr;
            }
        }

        /// <summary>
        /// This is the name of the revision type
        /// </summary>
        /// <value>This value can be that same as the Id, or different</value>
        public string Name
        {
            get
            {
                return m_revdef.DispName;
            }
        }

        /// <summary>
        /// Indicates if this revision type is the default choice for the user
        /// </summary>
        /// <value>Returns true is this is the default revsion schema for the user</value>
        public bool IsDefault
        {
            get
            {
                return m_isDefault;
            }
            // False until a caller sets it; it is never read from the RevDef itself.
            set
            {
                m_isDefault = value;
            }
        }

        /// <summary>
        /// The underlying Vault Revision Definition
        /// </summary>
        internal RevDef RevDef
        {
            get
            {
                return m_revdef;
            }
        }
    }
}
