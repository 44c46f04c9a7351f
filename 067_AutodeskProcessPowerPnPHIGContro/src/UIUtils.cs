/*
 * Extension helpers that walk the visual tree: one climbs to the nearest ancestor of a type, the
 * other walks down depth first and yields every descendant of a type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    /// <summary>
    /// Helpers for walking the visual tree.
    /// </summary>
    public static class UIUtils
    {
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            // The search starts at the parent, so the child itself is never returned even when it
            // is a T; the result is null when no ancestor matches.
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            while (parentObject != null && !(parentObject is T))
            {
                parentObject = VisualTreeHelper.GetParent(parentObject);
            }
            return parentObject as T;
        }

        /// <summary>
        /// Every descendant of type T, parents before their children (the object itself is not included).
        /// </summary>
        public static IEnumerable<T> FindVisualChilds<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;
            // The walk is lazy: children are read only as the caller enumerates.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                    yield return found;
                // The walk goes on below a match, so a T nested inside another T is yielded too.
                foreach (T descendant in FindVisualChilds<T>(child))
                    yield return descendant;
            }
        }
    }
}
