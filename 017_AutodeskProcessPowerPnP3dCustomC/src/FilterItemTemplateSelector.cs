/*
 * Picks each filter item's template: an item whose Name matches the localized all-string, ignoring
 * case, gets the all-text template, and any other item gets the checkbox template.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class FilterItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AllTextTemplate { get; set; }
        public DataTemplate CheckboxTemplate { get; set; }

        public override DataTemplate SelectTemplate(object? item, DependencyObject container)
        {
            // Reading Name by reflection accepts any item type; a null item, a missing property or
            // a non-string value goes to the checkbox branch.
            string? name = item?.GetType().GetProperty("Name")?.GetValue(item) as string;

            if (!string.IsNullOrEmpty(name) &&
                name.Equals(Resources.IDS_ALL, System.StringComparison.OrdinalIgnoreCase))
            {
                // Each branch falls back to the other template when its own is unset.
                return AllTextTemplate ?? CheckboxTemplate;
            }

            return CheckboxTemplate ?? AllTextTemplate;
        }
    }
}
