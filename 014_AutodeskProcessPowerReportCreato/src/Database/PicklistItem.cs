/*
 * Holds pick-list entries as value/description pairs, plus a collection-level flag telling whether
 * values outside the list are accepted.
 */
using System;
using Autodesk.ProcessPower.ReportCreatorUtils.Resources;
using System.Collections.ObjectModel;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    // Inside this namespace the plain name would find the utility class or the Resources namespace first.
    using ReportCreatorUtils = Autodesk.ProcessPower.ReportCreatorUtils.Resources.ReportCreatorUtils;

    public class PicklistItemCollection : Collection<PicklistItem>
    {
        /// <summary>
        /// Defaults to false. The flag is only stored here; nothing in this collection reads it.
        /// </summary>
        private bool m_acceptNewValues = false;
        public bool AcceptNewValues
        {
            get { return m_acceptNewValues; }
            set { m_acceptNewValues = value; }
        }

        public PicklistItemCollection()
            : base()
        {
        }
    }

    public class PicklistItem
    {
        private string m_value;
        private string m_description;

        public PicklistItem(string value, string description)
        {
            // A non-empty value is required only at construction; the Value setter accepts any
            // string.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(ReportCreatorUtils.NullOrEmptyParameter, "value");
            }
            
            m_value = value;
            m_description = description;
        }

        public override string ToString()
        {
            // Example: value "A1" with description "Steel" shows as "A1 - Steel", while an empty
            // description shows just "A1".
            if (string.IsNullOrEmpty(m_description))
            {
                return m_value;
            }

            return m_value + " - " + m_description;
        }

        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
    }
}
