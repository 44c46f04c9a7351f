/*
 * Holds XDb references in order with a case-insensitive name lookup, and keeps each held
 * reference's Manager equal to the collection's. Setting Manager rewrites it on all held
 * references, and inserting stamps the new item.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>The XDb references of a database, also by name (without case).</summary>
    [XmlRoot("XDbReferences")]
    public class PnPXDbReferenceCollection : Collection<PnPXDbReference>
    {
        private PnPXDbReferenceManager m_manager;

        /// <summary>The manager the references belong to; set on each reference held or added.</summary>
        internal PnPXDbReferenceManager Manager
        {
            get { return m_manager; }
            set
            {
                m_manager = value;
                foreach (PnPXDbReference reference in this)
                    reference.Manager = value;
            }
        }

        /// <summary>
        /// Runs for both Add and Insert, so an added reference takes the collection's manager,
        /// which is null until one is set.
        /// </summary>
        protected override void InsertItem(int index, PnPXDbReference item)
        {
            base.InsertItem(index, item);
            item.Manager = m_manager;
        }

        public PnPXDbReference this[string name]
        {
            get { return this.FirstOrDefault(reference => string.Equals(reference.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public bool Remove(string name)
        {
            // Removes only the first reference with that name; returns false when none matches.
            PnPXDbReference reference = this[name];
            return reference != null && Remove(reference);
        }
    }
}
