using System.Collections;

namespace Autodesk.ProcessPower.PnP3dUtilities.ACPAccess
{
    /// <summary>
    /// A property whose value is picked from a list.
    /// </summary>
    public class ItemSourceProperty : Property
    {
        private IEnumerable m_itemsSource;

        public ItemSourceProperty(PropertyDescriptor descriptor, IEnumerable itemsSource)
            : base(descriptor)
        {
            m_itemsSource = itemsSource;
        }

        public IEnumerable ItemsSource
        {
            get { return m_itemsSource; }
        }
    }
}
