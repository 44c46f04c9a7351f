/*
 * Pairs a display name with an ItemType so extension names and the two kinds of header can sit in
 * one item list. ToString returns the name, so a control that draws items through ToString shows
 * it directly.
 */
using System;

namespace XDbReferenceUI
{
    public class ExtensionSelectionItem
    {
        #region enums
        public enum ItemType
        {
            ExtensionName,
            VirtualExtensionHeader,
            SourceExtensionHeader,
        }
        #endregion

        #region constructors

        public ExtensionSelectionItem(string name, ItemType itype)
        {
            m_name = name;
            m_type = itype;
        }
        /// <summary>
        /// Header items are built here with an empty name, so ToString gives an empty string for
        /// them.
        /// </summary>
        internal ExtensionSelectionItem(ItemType itype)
        {
            m_name = string.Empty;
            m_type = itype;
        }

        #endregion

        #region private data
        private string m_name;
        private ItemType m_type;
        #endregion

        #region properties

        public string Name
        {
            get { return m_name; }
        }
        public ItemType Type
        {
            get { return m_type; }
        }

        #endregion

        #region public methods

        override public string ToString()
        {
            return m_name;
        }
        #endregion
    }
}
