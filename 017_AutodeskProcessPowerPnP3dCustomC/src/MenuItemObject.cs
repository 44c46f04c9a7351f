/*
 * Pairs a WPF menu item with a separate checked flag; the two are not linked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class MenuItemObject
    {
        public MenuItem MItem { get; set; }
        public bool IsChecked { get; set; }
    }
}
