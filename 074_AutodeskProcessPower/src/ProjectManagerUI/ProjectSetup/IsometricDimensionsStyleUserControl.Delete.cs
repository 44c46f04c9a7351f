using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsometricDimensionsStyleUserCtrl
    {
        private void DeleteAnchor_Click(object sender, RoutedEventArgs e)
        {
            DeleteAnchor(anchorListView, IsometricDimensionsDataContent?.Anchors);
        }

        private void DeleteAnchor_Exclusion_Click(object sender, RoutedEventArgs e)
        {
            DeleteAnchor(exclusionListView, IsometricDimensionsDataContent?.Exclusions);
        }

        /// <summary>
        /// Takes the selected anchor (or exclusion) out of the page's list and keeps it in RemovedAnchors, from which
        /// saving the page removes it from the dimension's anchor points or exclusions; the style is marked modified.
        /// </summary>
        private void DeleteAnchor(ListView listView, ObservableCollection<IsometricDimensionsAnchor> anchors)
        {
            if (!(listView.SelectedItem is IsometricDimensionsAnchor anchor) || anchors == null)
                return;
            int index = listView.SelectedIndex;
            anchors.Remove(anchor);
            IsometricDimensionsDataContent.RemovedAnchors.Add(anchor);
            if (IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;
            listView.SelectedIndex = anchors.Count == 0 ? -1 : System.Math.Min(index, anchors.Count - 1);
        }
    }
}
