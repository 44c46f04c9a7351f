/*
 * Code-behind for a control bound to an AddDialogData. When the user picks an existing iso filter
 * by name, it copies that filter's name and filter text into the bound data and logs the choice as
 * a waypoint. Toggling the advanced-enable button only logs the button's new checked state.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    // Interaction logic for IsometricAddDialogAdvanced.xaml
    public partial class IsometricAddDialogAdvanced : UserControl
    {
        public static readonly DependencyProperty AddDataInfoProperty =
            DependencyProperty.Register("AddDataInfo", typeof(AddDialogData), typeof(IsometricAddDialogAdvanced), new PropertyMetadata(null));

        public AddDialogData AddDataInfo
        {
            get { return (AddDialogData)GetValue(AddDataInfoProperty); }
            set { SetValue(AddDataInfoProperty, value); }
        }

        public IsometricAddDialogAdvanced()
        {
            InitializeComponent();
        }

        private void ExistingFitlersCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AddDataInfo == null)
                return;

            // Takes the added item, then the removed one, then an empty string. When a selection
            // is cleared with nothing added, the removed filter is applied again.
            string selectedItem = (e.AddedItems.Count > 0) ? e.AddedItems[0].ToString() :
                (e.RemovedItems.Count > 0) ? e.RemovedItems[0].ToString() : string.Empty;

            // When only a removal occurred, the removed item's name is written back as
            // SelectedValue.
            if (!string.IsNullOrEmpty(selectedItem))
                ExistingFitlersCombo.SelectedValue = selectedItem;

            // Looks the filter up by name, ignoring case. A null IsoFilters or no match ends the
            // handler with the data untouched.
            IsoFilter isoFilter = AddDataInfo.IsoFilters?.FirstOrDefault(f => string.Compare(f.Name, selectedItem, System.StringComparison.OrdinalIgnoreCase) == 0);
            if (isoFilter == null)
                return;

            string filterStr = isoFilter.Filter;
            // A field filter builds its text by formatting Template with Fields as arguments;
            // Template "{0} = {1}" with fields "SIZE" and "10" gives "SIZE = 10".
            if (isoFilter is IsoFieldFilter isoFieldFilter)
                filterStr = string.Format(isoFieldFilter.Template, isoFieldFilter.Fields.ToArray());

            // Name and AdvancedSelectedFilterName are overwritten only when Name is empty or
            // differs ignoring case; FilterName and AdvancedFilterValue are set every time.
            if (string.IsNullOrEmpty(AddDataInfo.Name) || string.Compare(AddDataInfo.Name, isoFilter.Name, System.StringComparison.OrdinalIgnoreCase) != 0)
            {
                AddDataInfo.AdvancedSelectedFilterName = isoFilter.Name;
                AddDataInfo.Name = isoFilter.Name;
            }
            AddDataInfo.FilterName = isoFilter.Name;
            AddDataInfo.AdvancedFilterValue = filterStr;

            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "ANNOTATIONADVANCEDFILTERS")
                        .AddIsoAttribute(IsoWayPointOperation.SELECT, isoFilter.Name)
                        .LogIsoCIP();
        }

        private void AdvanceFilterEnableButton_Click(object sender, RoutedEventArgs e)
        {
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "ANNOTATIONADVANCEDENABLE")
                        .AddIsoAttribute(IsoWayPointOperation.CHANGE, AdvanceFilterEnableButton.IsChecked)
                        .LogIsoCIP();
        }
    }
}
