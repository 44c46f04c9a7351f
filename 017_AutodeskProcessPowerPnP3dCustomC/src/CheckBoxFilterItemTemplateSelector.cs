/*
 * Chooses how each entry of a checkbox filter list is drawn: the entry whose Name equals the
 * IDS_ALL resource gets the plain-text template and every other entry gets the checkbox template.
 * If the preferred template is unset, the other one is used instead.
 */
using Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class CheckBoxFilterItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PlainTextTemplate { get; set; }
        public DataTemplate CheckboxTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Name is read by reflection, so any item type with a public string Name property
            // works. Items without one, or whose Name is not a string, fall through to the
            // checkbox template.
            var nameProp = item?.GetType().GetProperty("Name")?.GetValue(item) as string;
            if (!string.IsNullOrEmpty(nameProp))
            {
                if (string.Equals(nameProp, Resources.IDS_ALL, StringComparison.OrdinalIgnoreCase))
                {
                    return PlainTextTemplate ?? CheckboxTemplate;
                }
            }

            return CheckboxTemplate ?? PlainTextTemplate;
        }
    }
}
