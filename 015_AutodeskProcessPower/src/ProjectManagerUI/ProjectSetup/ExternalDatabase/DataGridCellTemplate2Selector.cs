using System.Windows.Controls;
using System.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    /// <summary>
    /// This class is needed to support multiple templates, need to add a new one for every added template
    /// </summary>
    public class DataGridCellTemplate2Selector : DataTemplateSelector
    {
        /// <summary>
        /// Picks the column 2 template from the row's Cell2TemplateType. The Button type shares
        /// dg_ButtonTemplate with column 1.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            //Get Current DataGridRowSourceItem , which represents whole row
            DataGridRowSourceItem dataGridRowSourceItem = ((container as ContentPresenter).Parent as DataGridCell).DataContext as DataGridRowSourceItem;
            if (dataGridRowSourceItem == null)
            {
                // A null template leaves the cell with WPF's default content presentation.
                return null;
            }
            FrameworkElement ele = container as FrameworkElement;

            //Load column 2 of dataGrid, based on column template
            switch (dataGridRowSourceItem.Cell2TemplateType)
            {
                case CellTemplateType.Text2:
                    return (DataTemplate)ele.FindResource("dg_TextBox2Template");
                case CellTemplateType.ComboBox2:
                    return (DataTemplate)ele.FindResource("dg_combobox2Template");
                case CellTemplateType.Button:
                    return (DataTemplate)ele.FindResource("dg_ButtonTemplate");
                // Column 1 types such as Text1 land here and get no template.
                default:
                    return null;
            }
        }
    }
}
