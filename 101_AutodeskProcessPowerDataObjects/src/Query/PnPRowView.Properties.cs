using System.ComponentModel;

namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPRowView
    {
        /// <summary>The row's result columns as properties (for binding a grid column to a column name).</summary>
        public PropertyDescriptorCollection GetProperties()
        {
            return ((ICustomTypeDescriptor)m_rowView).GetProperties();
        }
    }
}
