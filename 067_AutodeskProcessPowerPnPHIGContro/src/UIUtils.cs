using System.Windows;
using System.Windows.Media;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    /// <summary>
    /// Helpers for walking the visual tree.
    /// </summary>
    public static class UIUtils
    {
        /// <summary>
        /// Starts from child's parent, so child itself is never returned; returns null when no
        /// ancestor is of type T.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            while (parentObject != null && !(parentObject is T))
            {
                parentObject = VisualTreeHelper.GetParent(parentObject);
            }
            return parentObject as T;
        }
    }
}
