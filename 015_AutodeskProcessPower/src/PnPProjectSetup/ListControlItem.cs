/*
 * Pairs a string value with an optional display name for list controls, where DISPLAYMEMBER and
 * VALUEMEMBER name the two properties to bind. DisplayName falls back to Value when empty.
 * ToString, Equals and GetHashCode all go by Value.
 */
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class ListControlItem
	{
		public const string DISPLAYMEMBER = "DisplayName";
		public const string VALUEMEMBER = "Value";
		private string m_Value;
		private string m_DisplayName;
  
		public string Value 
		{ 
			get 
			{
				return m_Value;
			} 
		}

		public string DisplayName 
		{ 
			get 
			{ 
				if (!string.IsNullOrEmpty(m_DisplayName))
					return m_DisplayName;
				return m_Value;
			} 
		}

		public ListControlItem()
		{
			m_Value = string.Empty;
			m_DisplayName = string.Empty;
		}

		public ListControlItem(string name, string displayName)
		{
			m_Value = name;
			m_DisplayName = displayName;
           
		}
                
        public override string ToString()
        {
			return this.Value;
        }

        public override bool Equals(object obj)
        {
            // Equality uses the other object's ToString, so a plain string equal to Value compares
            // equal.
            if(obj == null)
                return m_Value == null;
            else
                return obj.ToString() == m_Value;
        }

		public override int GetHashCode()
		{
			if(m_Value == null)
				return (string.Empty.GetHashCode ());
			return m_Value.GetHashCode ();
		}
	}
}
