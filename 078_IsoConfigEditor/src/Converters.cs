/*
 * Provides WPF value converters for the editor's tree view bindings. They map "true"/"false"
 * strings to booleans, pick bold weight for tree items whose XML or comments match the search
 * text, build header text, and look up tooltip strings. The search and tooltip converters read the
 * TagData that is attached to a TreeViewItem's Tag or passed in directly. Text matching uses the
 * case-insensitive Contains extension from StringExtensions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;
using IsoConfigEditor.Properties;

namespace IsoConfigEditor
{
    public class ConvertBoolToSmallCase : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The comparison ignores case, so "True" or "TRUE" gives true, while any other text,
            // such as "yes", gives false.
            return (value as string).Equals("true", StringComparison.InvariantCultureIgnoreCase) ? true : false;
        }

        // Convert back the bool value into small case
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This always writes lowercase, so a source value of "TRUE" comes back as "true" after
            // a round trip.
            return (bool)value == false ? "false" : "true";
        }
    }

    /// <summary>
    /// String highlighting for the search result--Convert the font style into bold.
    /// </summary>
    public class ConvertToBold : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            String searchWindowText = values[0].ToString();
            TreeViewItem node = values[1] as TreeViewItem; ;
            XNode xEle = null;
            String strTemp = string.Empty;

            #region Check in the node content and convert the font to "bold" format
            // Bolding happens only when the search text is neither empty nor the IDS_ISO_SEARCH
            // prompt string, and only when the node carries TagData with an XNode.
            if (node != null && !searchWindowText.Equals(Resources.IDS_ISO_SEARCH) && !String.IsNullOrEmpty(searchWindowText) && node.Tag != null && (node.Tag as TagData).xEle != null)
            {
                xEle = (node.Tag as TagData).xEle;
                if (!String.IsNullOrEmpty((node.Tag as TagData).comments))
                {
                    // Comments are checked first, so a match there bolds the item even when its
                    // XML does not contain the text.
                    if ((node.Tag as TagData).comments.Contains(searchWindowText, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return FontWeights.Bold;
                    }
                }

                // ToString serializes the whole node, including tag names, attributes and
                // descendants. Searching "Pipe" therefore bolds an item whose XML is <Pipe
                // Size="2"/>.
                if (xEle.ToString().Contains(searchWindowText, StringComparison.InvariantCultureIgnoreCase))
                {
                    return FontWeights.Bold;
                }
            }
            #endregion

            return FontWeights.Normal;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // This splits the text on single spaces only.
            return (value as String).Split(' ');
        }
    }


    /// <summary>
    /// Convertor class to get the concatenated string for display in the Header
    /// </summary>
    public class TreeHeaderConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string convertedValue = string.Empty;
            if (values[0] != null)
            {
                // The second value comes first and the first goes in parentheses: ("3", "Group")
                // gives "Group (3)". A null first value yields an empty header.
                convertedValue = String.Format("{0} ({1})", values[1].ToString(), values[0].ToString());
            }
            return convertedValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Generate the tooltip link in such a way that clicking on the comments will 
    /// help to navigate to the parent node --> the node which has the words in comments.
    /// </summary>
    public class GenerateToolTipLink : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string strTemp = string.Empty;
            if (values[0] != null && values[1] != null)
            {
                // The second value is expected to be TagData, and the first value's text is the
                // key. A missing key leaves the result as an empty string.
                Dictionary<string, string> tooltip = (values[1] as TagData).tooltipInfo;
                if (tooltip.ContainsKey(values[0].ToString()))
                {
                    tooltip.TryGetValue(values[0].ToString(), out strTemp);
                }
            }
            return strTemp;

        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
