using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    public class DynamicDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// If the value of item property is:
        /// 1. String: select one depends on the item type's IsImage property value( true : Image or false: Textbox)
        /// 2. Bool: checkbox
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The setting is read from the enclosing DataGridCell, not from item. The container
            // must be a ContentPresenter, or .Parent is read on null.
            DisplaySetting displaySetting = ((container as ContentPresenter).Parent as DataGridCell)?.DataContext as DisplaySetting;
            if (displaySetting != null)
            {
                var fe = container as FrameworkElement;
                // The order decides the editor. Any non-null Source gives a combo box, even for a
                // Boolean Value, then checkbox, then image, then text box. FindResource throws if
                // a key is not found up the tree.
                if (displaySetting.Source is IEnumerable<string> || displaySetting.Source != null)
                {
                    return fe.FindResource("dg_comboboxTemplate") as DataTemplate;
                }
                else if (displaySetting.Value is Boolean)
                {
                    return fe.FindResource("dg_CheckBoxTemplate") as DataTemplate;
                }
                else if (displaySetting.IsImage)
                {
                    return fe.FindResource("dg_ImageTemplate") as DataTemplate;
                }
                return fe.FindResource("dg_TextBoxTemplate") as DataTemplate;
            }
            // Null lets WPF fall back to its default presentation.
            return null;

        }
    }
}
