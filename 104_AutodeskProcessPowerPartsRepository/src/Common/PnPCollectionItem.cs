namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// An item of a named collection: the collection finds it by its Name.
    /// </summary>
    [Serializable]
    public class PnPCollectionItem
    {
        private string m_name;

        public PnPCollectionItem()
        {
            m_name = string.Empty;
        }

        public PnPCollectionItem(string name)
        {
            m_name = name;
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
    }
}
