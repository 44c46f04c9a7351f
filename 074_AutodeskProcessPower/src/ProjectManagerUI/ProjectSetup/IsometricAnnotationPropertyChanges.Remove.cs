using System.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsometricAnnotationPropertyChanges
    {
        /// <summary>Removes the selected property change annotation scheme from the style and from the list.</summary>
        private void RemoveAnnotationSchemeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (PropertyChangesItemsListView.SelectedItem is PipingAnnotationItem item)
                DeleteAnnotation(item.Name);
        }
    }
}
