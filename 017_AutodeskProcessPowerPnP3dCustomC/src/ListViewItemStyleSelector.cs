/*
 * Gives a list view row the empty-placeholder style when the owning ItemsControl is missing or
 * empty, or when its only row is a CatalogPartRow marked eInvalidFilters. Every other row gets the
 * normal style. The static m_UC must be set before styles are selected, because both resources are
 * looked up on it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class ListViewItemStyleSelector : StyleSelector
    {
        public int i = 0;

        public static UserControl m_UC;


        public override Style SelectStyle(object item, DependencyObject container)
        {
            string resourceName = "ListViewItemEmptyStyle";
            ItemsControl ic = System.Windows.Controls.ItemsControl.ItemsControlFromItemContainer(container);
            if (null == ic || 0 == ic.Items.Count)
            {
                return (Style)m_UC.FindResource(resourceName);
            }
            CatalogPartRow catalogPartRow = item as CatalogPartRow;
            var o = ic.Items[0];
            if( 1 == ic.Items.Count && null!= catalogPartRow && catalogPartRow.SpecialRowType == SpecialRowType.eInvalidFilters)
            {
                return (Style)m_UC.FindResource(resourceName);

            }
            resourceName = "ListViewItemNormalStyle";
            return (Style)m_UC.FindResource(resourceName);
        }
    }
}
