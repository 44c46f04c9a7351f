using System;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
	/// <summary>
	/// This class is a custom list box item that has a display name visible to the end user
	/// Display names can be the same for different projects, but the internal names are unique
	/// </summary>
	public class listboxItem
	{
		//These need to be public to get at the variable from where the constructor was called
		//It could be wrapped in a property for get, but it doesn't need to be for our purposes, we won't modify the value anyway
        public string m_displayName = null;
        public string m_internalName = null;

		public listboxItem(string sDisplay, string sInternalName)
		{
			m_displayName = sDisplay;
			m_internalName = sInternalName;
		}

		/// <summary>
		/// The string representation of the class is the display name
		/// </summary>
		/// <returns>string</returns>
		public override string ToString()
		{
			return m_displayName;
		}



        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            listboxItem sdItem = obj as listboxItem;
            if (sdItem == null)
            {
                return false;
            }

            // Equality uses only the display name, compared ordinally and case-sensitively, so two
            // items with different internal names but the same display name count as equal.
            if (string.Compare(m_displayName, sdItem.m_displayName, StringComparison.Ordinal) == 0)
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // A null and an empty display name share one hash. This stays consistent with Equals,
            // which treats only equal display names as equal.
            if (string.IsNullOrEmpty(m_displayName))
            {
                return string.Empty.GetHashCode();
            }
            return m_displayName.GetHashCode();
        }
    }
}
