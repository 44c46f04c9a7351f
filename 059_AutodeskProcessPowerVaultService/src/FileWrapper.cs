using System;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Services;
using WebSvcs = Autodesk.Connectivity.WebServices;

namespace Autodesk.ProcessPower.VaultService
{
	/// <summary>
	/// FileWrapper.
	/// </summary>
    /// 
    internal class FileWrapper
    {
        /// <summary>
        /// A null check-in time or an empty creator makes the properties below fall back to the
        /// vault file's own values.
        /// </summary>
        internal FileWrapper(WebSvcs.File file, WebSvcs.ACL stateACL, string chkname, string creator, DateTime? checkInTime)
        {
            m_file = file;
            m_stateACL = stateACL;
            m_chkname = chkname;
            m_creator = creator;
            m_checkInTime = checkInTime;
        }

        public string Name { get { return m_file.Name; } }
        public bool IsCloaked { get { return m_file.Cloaked; } }
        public bool IsLocked { get { return m_file.Locked; } }
        public bool CheckedOut { get { return m_file.CheckedOut; } }
        /// <summary>
        /// Comes straight from the vault file record, not from the checked-out-by name passed in.
        /// </summary>
        public string CheckOutMachine { get { return m_file.CkOutMach; } }    // Gets the name of the client machine that checked out the file. Returns Character data comprising the name of the client machine that checked out the file.
        public string CheckOutLocalSpec { get { return m_file.CkOutSpec; } }  // Gets the client working directory of the local working copy that was checked out

        /// <summary>
        /// An explicit check-in time, when given, overrides the file's CkInDate.
        /// </summary>
        public DateTime CheckedInTime
        {
            get
            {
                if(m_checkInTime == null)
                {
                    return m_file.CkInDate;
                }
                else
                {
                    return m_checkInTime.Value;
                }
            }
        }

        /// <summary>
        /// An empty string counts as missing, just like null, and falls back to the file's creator
        /// name.
        /// </summary>
        public string CheckedInBy
        {
            get
            {
                if(string.IsNullOrEmpty(m_creator))
                {
                    return m_file.CreateUserName;
                }
                else
                {
                    return m_creator;
                }
            }
        }


        // Name of user that checked out this document
        public string CheckedOutBy
        {
                get
                {
                    return m_chkname;
                }    		
        }
        public string Comments { get { return m_file.Comm; } }


        internal WebSvcs.File File { get { return m_file; } }
        internal WebSvcs.ACL ACL { get { return m_stateACL; } }
        public DateTime ModDate { get { return m_file.ModDate; } }

        #region members

        private WebSvcs.File m_file;
        private string m_chkname;
        private string m_creator;
        private DateTime? m_checkInTime;
        private WebSvcs.ACL m_stateACL;
        #endregion
    }
}
