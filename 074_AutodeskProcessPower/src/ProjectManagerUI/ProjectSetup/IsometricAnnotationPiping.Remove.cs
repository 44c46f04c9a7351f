using System.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsometricAnnotationPiping
    {
        /// <summary>Removes the selected annotation scheme from the style and from the list.</summary>
        private void RemoveAnnotationBtn_Click(object sender, RoutedEventArgs e)
        {
            if (annotationListView.SelectedItem is PipingAnnotationItem item)
                DeleteAnnotation(item.Name);
        }
    }
}
