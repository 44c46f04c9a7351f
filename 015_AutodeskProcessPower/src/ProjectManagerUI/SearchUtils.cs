/*
 * Splits a display name into WPF Run inlines around the first case-insensitive match of a filter
 * text, with the matched part in bold.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Documents;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class SearchUtils
    {
        #region WPF Utility Functions
        /// <summary>
        ///  Returns the collection of Inline object that has the name to be displayed, with the filter match in bold.
        /// </summary>
        public static ObservableCollection<Inline> GetInlinesForName(string name, string filter)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            ObservableCollection<Inline> inlines = new ObservableCollection<Inline>();
            // With no filter, the whole name is one plain run.
            if (string.IsNullOrEmpty(filter))
            {
                inlines.Add(new Run(name));
                return inlines;
            }

            // Only the first match is bolded. For example, name "PumpBody" and filter "body" give
            // "Pump" plain and "Body" bold, because the bold text is cut from the name and keeps
            // the name's own casing.
            int indexOf = name.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase);
            if (indexOf >= 0)
            {
                string preString = name.Substring(0, indexOf);
                // Empty leading or trailing pieces are skipped, so a match at either end adds no
                // empty run.
                if (!string.IsNullOrEmpty(preString))
                {
                    inlines.Add(new Run(preString));
                }
                string filterString = name.Substring(indexOf, filter.Length);
                inlines.Add(new Run
                {
                    Text = filterString,
                    FontWeight = FontWeights.Bold
                });
                string endString = name.Substring(indexOf + filter.Length);
                if (!string.IsNullOrEmpty(endString))
                {
                    inlines.Add(new Run(endString));
                }
            }
            // If the filter is not found, the collection comes back empty rather than holding the
            // plain name.
            return inlines;
        }
        #endregion
    }
}
