/*
 * Chooses the template for the name column of the same property grid. An
 * OverridePropertyDisplaySetting row gets the override name template, and any other
 * PropertyDisplaySetting row gets the standard one. Any other row item gets null, so unlike the
 * value-column selector it never defers to the base selector.
 */
using Autodesk.ProcessPower.PnPHIGControls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class PropertyDisplayNameTemplateSelector : DynamicDataTemplateSelector
    {
        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            ContentPresenter presenter = container as ContentPresenter;
            DataGridCell cell = presenter.Parent as DataGridCell;
            PropertyDisplaySetting pds = cell.DataContext as PropertyDisplaySetting;

            if (pds != null)
            {
                FrameworkElement element = container as FrameworkElement;
                
                if(pds is OverridePropertyDisplaySetting)
                {
                    return element.FindResource("OverridePropertyDisplayNameCellTemplate") as DataTemplate;
                }
                return element.FindResource("PropertyDisplayNameCellTemplate") as DataTemplate;
            }

            return null;
        }
    }
}
