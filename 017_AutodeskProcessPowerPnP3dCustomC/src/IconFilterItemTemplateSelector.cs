/*
 * Chooses how each entry of an icon filter list is drawn. Entries whose Name matches IDS_ALL or
 * IDS_EMPTY, ignoring case, get plain text, and all other entries get the icon template. Name is
 * read by reflection from any item type.
 */
using Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class IconFilterItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PlainTextTemplate { get; set; }
        public DataTemplate IconTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var nameProp = item?.GetType().GetProperty("Name")?.GetValue(item) as string;
            if (!string.IsNullOrEmpty(nameProp))
            {
                if (string.Equals(nameProp, Resources.IDS_ALL, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(nameProp, Resources.IDS_EMPTY, StringComparison.OrdinalIgnoreCase))
                {
                    // If the preferred template is unset, the other one is used, so setting a
                    // single template still draws every entry.
                    return PlainTextTemplate ?? IconTemplate;
                }
            }

            return IconTemplate ?? PlainTextTemplate;
        }
    }
}
