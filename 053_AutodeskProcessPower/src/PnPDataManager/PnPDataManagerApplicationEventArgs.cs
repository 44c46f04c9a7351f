using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.PnPDataManager
{
    /// <summary>
    /// Provides PnPDataManager with a list of arguments.  
    /// </summary>
    /// 
    /// <remarks>
    /// This class is utilized in the application controled events defined in the PnPDataManager.
    /// </remarks>
    public class PnPDataManagerApplicationEventArgs
    {
        /// <summary>
        /// Remains the enum's default value when the internal constructor is used.
        /// </summary>
        private PnPDMOperationType m_DMOperatationType;
        private PnPDataManager m_dm;
        private IConfigurationSection m_confsection;

        public PnPDMOperationType OperationType
        {
            get { return m_DMOperatationType; }
        }

        /// <summary>
        /// Leaves both the operation type and the configuration section unset.
        /// </summary>
        internal PnPDataManagerApplicationEventArgs(PnPDataManager dm)
        {
            m_dm = dm;
            m_confsection = null;
        }

        /// <summary>
        /// Constructs the object with a given dm and operation type.
        /// </summary>
        /// <param name="dm">The data manager with executes this operation.</param>
        /// <param name="type">The operation type.</param>
        public PnPDataManagerApplicationEventArgs(PnPDataManager dm, PnPDMOperationType type)
        {
            m_dm = dm;
            m_DMOperatationType = type;
            // A null ConfigurationSection means the operation supplied no section.
            m_confsection = null;
        }

        /// <summary>
        /// Constructs the object with a given dm, operation type, and 
        ///        configuration section.
        /// </summary>
        /// <param name="dm">The data manager which executes this operation.</param>
        /// <param name="type">The operation type.</param>
        /// <param name="confsection">The configuration section for this operation.</param>
        public PnPDataManagerApplicationEventArgs(PnPDataManager dm, PnPDMOperationType type, IConfigurationSection confsection)
        {
            m_dm = dm;
            m_DMOperatationType = type;
            m_confsection = confsection;
        }

        public PnPDataManager DataManager
        {
            get { return m_dm; }
        }

        public IConfigurationSection ConfigurationSection
        {
            get { return m_confsection; }
        }

    }
}
