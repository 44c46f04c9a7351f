/*
 * Walks upward through VisualTreeHelper parents and returns the nearest ancestor of type T, or
 * null once the root is passed; the starting element itself is never tested.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public static class Extensions
    {
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
                return null;

            T parent = parentObject as T;

            // A parent of another type is skipped by recursing from it.
            if (parent == null)
                return parentObject.FindParent<T>();
            return parent;
        }
    }
}
