namespace XDbReferenceUI
{
    /// <summary>
    /// property changes applied event args
    /// </summary>
    public partial class DataSourceChangesAppliedEventArgs
    {
        /// <summary>
        /// set datasource name, virtual property changes
        /// </summary>
        public void SetDsName(string ds)
        {
            // Each setter also sets its own change flag. Nothing clears a flag, so it stays true
            // even if the setter gets null or an unchanged value.
            m_bDsNameChanged = true;
            m_sDsName = ds;
        }

        /// <summary>
        /// set virtual property changes
        /// </summary>
        public void SetVInfo(VirtualPropInfo vInfo)
        {
            m_bVPropChanged = true;
            m_vInfo = vInfo;
        }

        /// <summary>
        /// changed virtual property info
        /// </summary>
        public VirtualPropInfo VProp
        { get { return m_vInfo; } }

        /// <summary>
        /// changed datasource name
        /// </summary>
        public string DsName
        { get { return m_sDsName; } }

        /// <summary>
        /// test if datasource name is changed
        /// </summary>
        public bool NameChange
        { get { return m_bDsNameChanged; } }

        /// <summary>
        /// test if virtual property is changed
        /// </summary>
        public bool VPropChange
        { get { return m_bVPropChanged; } }

        /// <summary>
        /// VProp and DsName should only be read when VPropChange or NameChange is true. Until their
        /// setter is called they stay null.
        /// </summary>
        private VirtualPropInfo m_vInfo;

        /// <summary>
        /// flag to indicate if ds name is changed
        /// </summary>
        private bool m_bDsNameChanged = false;

        /// <summary>
        /// flag to indicate if the virtual property is changed
        /// </summary>
        private bool m_bVPropChanged = false;

        private string m_sDsName;
	}
}
