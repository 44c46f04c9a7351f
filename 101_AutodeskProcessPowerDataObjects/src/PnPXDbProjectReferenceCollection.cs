using System.Collections.ObjectModel;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>The project references of a definition file, one per project part.</summary>
    public class PnPXDbProjectReferenceCollection : Collection<PnPXDbProjectReference>
    {
        private PnPXDbReferenceManager m_manager;

        /// <summary>The manager the project references belong to; set on the references of each one held or added.</summary>
        internal PnPXDbReferenceManager Manager
        {
            get { return m_manager; }
            set
            {
                m_manager = value;
                foreach (PnPXDbProjectReference projectReference in this)
                    projectReference.References.Manager = value;
            }
        }

        protected override void InsertItem(int index, PnPXDbProjectReference item)
        {
            base.InsertItem(index, item);
            item.References.Manager = m_manager;
        }
    }
}
