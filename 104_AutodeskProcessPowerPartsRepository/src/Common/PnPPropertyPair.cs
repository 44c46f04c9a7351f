namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// Maps a class property (Name) to a property of the other side (ExternalPropertyName). Used
    /// tells whether the pair takes part in the mapping.
    /// </summary>
    [Serializable]
    public class PnPPropertyPair : PnPCollectionItem
    {
        private string m_externalPropertyName = string.Empty;
        private bool m_used = true;

        public string ExternalPropertyName
        {
            get { return m_externalPropertyName; }
            set { m_externalPropertyName = value; }
        }

        public bool Used
        {
            get { return m_used; }
            set { m_used = value; }
        }
    }

    [Serializable]
    public class PnPPropertyPairCollection : PnPGenericNamedCollection<PnPPropertyPair>
    {
    }
}
