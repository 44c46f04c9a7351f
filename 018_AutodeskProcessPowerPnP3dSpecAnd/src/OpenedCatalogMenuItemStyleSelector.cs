/*
 * Chooses each menu entry's style from two styles supplied through properties, so some entries in
 * the same menu can be rendered differently.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class OpenedCatalogMenuItemStyleSelector : StyleSelector
    {
        public Style NormalMenuItemStyle { get; set; }
        public Style SeperatorMenuItemStyle { get; set; }
        public override Style SelectStyle(object item, DependencyObject container)
        {
            MenuItemModel menuItemModel = item as MenuItemModel;
            // A null Command marks the entry as a separator rather than a clickable item.
            if (menuItemModel.Command == null)
            {
                return SeperatorMenuItemStyle;
            }
            
            return NormalMenuItemStyle;
        }
    }
}
