using System.ComponentModel;

namespace Autodesk.ProcessPower.PnP3dUtilities.ACPAccess
{
    /// <summary>
    /// A property shown in a property grid, over its descriptor: setting Value writes the
    /// descriptor's value and tells the grid. Once disposed it lets go of its descriptor and of
    /// those listening to it.
    /// </summary>
    public class Property : INotifyPropertyChanged, IDisposable
    {
        private PropertyDescriptor m_descriptor;

        public event PropertyChangedEventHandler PropertyChanged;

        public Property(PropertyDescriptor descriptor)
        {
            m_descriptor = descriptor;
        }

        public PropertyDescriptor Descriptor
        {
            get { return m_descriptor; }
        }

        public string DisplayName
        {
            get { return m_descriptor == null ? string.Empty : m_descriptor.DisplayName; }
        }

        public object Value
        {
            get { return m_descriptor == null ? null : m_descriptor.Value; }
            set
            {
                if (m_descriptor == null || m_descriptor.IsReadOnly)
                    return;
                m_descriptor.Value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }

        public void Dispose()
        {
            PropertyChanged = null;
            m_descriptor = null;
        }

        public override string ToString()
        {
            return DisplayName + ": " + Value;
        }
    }
}
