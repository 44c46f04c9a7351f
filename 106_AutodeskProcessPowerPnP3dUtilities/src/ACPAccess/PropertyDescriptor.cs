namespace Autodesk.ProcessPower.PnP3dUtilities.ACPAccess
{
    /// <summary>
    /// Describes one property shown in a property grid: its name, value and whether it may be
    /// edited, with the label (DisplayName, the name unless set), description and value type.
    /// </summary>
    public class PropertyDescriptor
    {
        private string m_name;
        private object m_value;
        private bool m_isReadOnly;
        private string m_displayName;
        private string m_description = string.Empty;
        private Type m_propertyType;

        public PropertyDescriptor(string name, object value, bool isReadOnly)
        {
            m_name = name;
            m_value = value;
            m_isReadOnly = isReadOnly;
            m_propertyType = value == null ? typeof(string) : value.GetType();
        }

        public string Name
        {
            get { return m_name; }
        }

        public object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public bool IsReadOnly
        {
            get { return m_isReadOnly; }
        }

        public string DisplayName
        {
            get { return string.IsNullOrEmpty(m_displayName) ? m_name : m_displayName; }
            set { m_displayName = value; }
        }

        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        public Type PropertyType
        {
            get { return m_propertyType; }
            set { m_propertyType = value; }
        }
    }
}
