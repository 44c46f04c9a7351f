namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    /// <summary>
    /// Used with list control for values. Allows separation of value and display name
    /// </summary>
    public class ListControlItem
    {
        /// <summary>
        /// Value is the key stored and compared; DisplayName is only what the control shows.
        /// </summary>
        string m_Value;
        string m_DisplayName;

        // this is be used for binding data sources on controls
        public const string DISPLAYMEMBER = "DisplayName";
        // this is be used for binding data sources on controls
        public const string VALUEMEMBER = "Value";

        public string Value { get { return m_Value; } }

        /// <summary>
        /// Falls back to Value when no display name was given, so an item built as ("DN50", "")
        /// shows "DN50".
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(m_DisplayName))
                    return m_DisplayName;
                else
                    return m_Value;
            }
        }

        public ListControlItem()
        {
            this.m_Value = string.Empty;
            this.m_DisplayName = string.Empty;
        }

        /// <summary>
        /// Either argument may be null; Equals and GetHashCode treat a null Value specially.
        /// </summary>
        public ListControlItem(string name, string displayName)
        {
            this.m_Value = name;
            this.m_DisplayName = displayName;

        }

        /// <summary>
        /// Returns Value so that Equals can compare against another item or a plain string alike.
        /// </summary>
        public override string ToString()
        {
            return this.Value;
        }

        /// <summary>
        /// Matches any object whose ToString equals Value, so a raw string like "DN50" equals an
        /// item with that value; null equals only an item whose Value is null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return m_Value == null;

            return obj.ToString() == this.m_Value;
        }

        /// <summary>
        /// Hashes on Value to stay consistent with Equals; a null Value hashes like an empty
        /// string.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.m_Value == null)
                return string.Empty.GetHashCode();

            return this.m_Value.GetHashCode();
        }

    }
}
