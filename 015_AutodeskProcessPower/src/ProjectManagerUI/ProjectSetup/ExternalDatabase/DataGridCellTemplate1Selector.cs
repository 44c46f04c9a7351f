using System.Windows.Controls;
using System.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    //This class is needed to support multiple templates, need to add a new one for every added template
    public class DataGridCellTemplate1Selector : DataTemplateSelector
    {
        /// <summary>
        /// Picks the column 1 template from the row's Cell1TemplateType. FindResource throws if no
        /// resource with the key is reachable from the cell.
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

            //Load column 1 of dataGrid, based on column template
            switch (dataGridRowSourceItem.Cell1TemplateType)
            {
                case CellTemplateType.Text1:
                    return (DataTemplate)ele.FindResource("dg_TextBox1Template");
                case CellTemplateType.ComboBox1:
                    return (DataTemplate)ele.FindResource("dg_combobox1Template");
                case CellTemplateType.Button:
                    return (DataTemplate)ele.FindResource("dg_ButtonTemplate");
                // Column 2 types such as Text2 land here and get no template.
                default:
                    return null;
            }
        }
    }
}
