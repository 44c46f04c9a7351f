namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// The end conditions a project knows, as kept in its EndCodesConfig.xml.
    /// </summary>
    [Serializable]
    public class P3dEndConditionsConfiguration
    {
        private P3dEndConditionCollection m_endConditions = new P3dEndConditionCollection();

        public P3dEndConditionCollection EndConditions
        {
            get { return m_endConditions; }
            set { m_endConditions = value; }
        }
    }
}
