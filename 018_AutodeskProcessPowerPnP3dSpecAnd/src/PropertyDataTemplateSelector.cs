/*
 * Picks the DataTemplate for a value cell in a DataGrid whose row item is a
 * PropertyDisplaySetting, looking up named templates through the resources reachable from the
 * cell's container. The checks run in a fixed priority order: override settings, then text with a
 * button, then editable combobox, then bool, then double, then required string. Anything that
 * matches none of these goes to the base DynamicDataTemplateSelector.
 */
using Autodesk.ProcessPower.PnPHIGControls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    //
    // Summary:
    //     Template selector for PropertyDisplaySetting class
    public class PropertyDataTemplateSelector : DynamicDataTemplateSelector
    {
        //
        // Summary:
        //     Selects the template.
        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            // The row's data is read from the enclosing DataGridCell's DataContext, not from item,
            // so this relies on the container being a ContentPresenter placed directly in a
            // DataGridCell.
            ContentPresenter presenter = container as ContentPresenter;
            DataGridCell cell = presenter.Parent as DataGridCell;
            PropertyDisplaySetting displaysetting = cell.DataContext as PropertyDisplaySetting;

            if (displaysetting != null)
            {
                FrameworkElement element = container as FrameworkElement;
                // This is tested first, so an OverridePropertyDisplaySetting gets the override
                // template whatever its other flags are.
                if (displaysetting is OverridePropertyDisplaySetting)
                {
                    return element.FindResource("dg_OverrideProp_double_TextBoxTemplate") as DataTemplate;
                }
                if (displaysetting.IsTextWithBtn)
                {
                    return element.FindResource("dg_TextBoxWithBtn_Template") as DataTemplate; // TextBox with an embedded button
                }
                else if (displaysetting.Source != null && displaysetting.IsComboboxEditable && displaysetting.IsEnabled)
                {
                    // Only a setting with a Source that is both editable and enabled gets the
                    // editable combobox. A read-only or non-editable setting with a Source falls
                    // through to the later checks.
                    return element.FindResource("dg_Editable_comboboxTemplate") as DataTemplate;
                }
                else if (displaysetting.ValueType == typeof(bool) &&
                         displaysetting.Value == null)
                {
                    // This check must come before the plain bool check, which would otherwise
                    // catch a null bool and give a two-state checkbox.
                    return element.FindResource("dg_CheckBox_ThreeStatus_Template") as DataTemplate;
                }
                else if (displaysetting.ValueType == typeof(bool))
                {
                    return element.FindResource("dg_CheckBoxTemplate") as DataTemplate;
                }
                else if (displaysetting.ValueType == typeof(double))
                {
                    // Every double gets this template, whether or not IsRequiredField is set.
                    return element.FindResource("dg_Required_double_TextBoxTemplate") as DataTemplate;
                }
                else if (displaysetting.IsRequiredField && (displaysetting.Value is string || displaysetting.Value is DBNull || displaysetting.Value == null))
                {
                    // A required string with a Source is left to the base selector, and only
                    // free-text required strings get the required text box.
                    if (displaysetting.Source == null)
                    {
                        return element.FindResource("dg_Required_string_TextBoxTemplate") as DataTemplate;
                    }
                    return base.SelectTemplate(item, container);
                }
                else
                {
                    return base.SelectTemplate(item, container);
                }
            }

            return base.SelectTemplate(item, container);
        }

    }
}
