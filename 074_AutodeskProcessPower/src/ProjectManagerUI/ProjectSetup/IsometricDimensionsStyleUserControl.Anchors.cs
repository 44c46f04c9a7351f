/*
 * Drives the anchor and exclusion lists of the isometric dimension style control. Adding opens a
 * modal dialog and builds an initialized anchor that is appended and selected. When the dialog
 * reports a filter that does not exist yet, that filter is first registered with the style's iso
 * settings. Selecting or focusing either list sets CurrentAnchor, shows the matching detail panel
 * and rebuilds its flow document from the anchor's parsed component details, using localized
 * property names. Checkbox clicks and mouse-picked end type images are logged as waypoints, and a
 * converter hides the end type images that do not apply to certain end types.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dIsoUI;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Data;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Returns the same ImageItem array on every call after resetting all IsHide flags, so each
    /// conversion undoes the hiding done for the previous value.
    /// </summary>
    public class EndTypeImageSourceConvert : IValueConverter
    {
        public ImageItem[] ImageImageItems { get; set; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageImageItems.ToList().ForEach(c =>
            {
                c.IsHide = false;
            });
            var v = value.ToString();
            // These four end types hide the first two images, and MPVBODY hides only the first, so
            // the array needs at least two items. Any other value shows all images.
            if (string.Compare(v, "FieldWeld", StringComparison.Ordinal) == 0 ||
               string.Compare(v, "Support", StringComparison.Ordinal) == 0 ||
               string.Compare(v, "IsoMessage", StringComparison.Ordinal) == 0 ||
               string.Compare(v, "ContinuedTapWeld", StringComparison.Ordinal) == 0)
            {
                ImageImageItems.ElementAt(0).IsHide = true;
                ImageImageItems.ElementAt(1).IsHide = true;
            }
            else if (string.Compare(v, "MPVBODY", StringComparison.Ordinal) == 0)
            {
                ImageImageItems.ElementAt(0).IsHide = true;
            }

            return ImageImageItems;
        }

        /// <summary>
        /// Converting back is not supported, so bindings using this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public partial class IsometricDimensionsStyleUserCtrl : UserControl
    {
        /// <summary>
        /// Settings of the style being edited. When this is null, AddAnchor neither registers new
        /// filters nor flags the style as modified.
        /// </summary>
        public PnPIsoTypeSettings IsoTypeSettings { get; set; }

        public static readonly DependencyProperty IsometricDimensionsDataContentProperty =
            DependencyProperty.Register(
                "IsometricDimensionsDataContent",
                typeof(IsometricDimensionsDataContent),
                typeof(IsometricDimensionsStyleUserCtrl));

        public static readonly DependencyProperty CurrentAnchorProperty =
            DependencyProperty.Register(
                "CurrentAnchor",
                typeof(IsometricDimensionsAnchor),
                typeof(IsometricDimensionsStyleUserCtrl));

        public IsometricDimensionsStyleUserCtrl()
        {
            InitializeComponent();
        }

        public string DisplayName { get; set; }

        public IsometricDimensionsDataContent IsometricDimensionsDataContent
        {
            get { return (IsometricDimensionsDataContent)GetValue(IsometricDimensionsDataContentProperty); }
            set { SetValue(IsometricDimensionsDataContentProperty, value); }
        }

        public IsometricDimensionsAnchor CurrentAnchor
        {
            get { return (IsometricDimensionsAnchor)GetValue(CurrentAnchorProperty); }
            set { SetValue(CurrentAnchorProperty, value); }
        }

        private void AddNewAnchor_Click(object sender, RoutedEventArgs e)
        {
            var newAnchor = AddAnchor(IsometricDimensionsDataContent.Anchors);
            if (newAnchor != null)
            {
                anchorListView.SelectedItem = newAnchor;
                // Drops any entry in RemovedAnchors with the same name, compared ignoring case, so
                // that list no longer holds a name that is present again.
                IsometricDimensionsDataContent.RemovedAnchors.RemoveAll(a => string.Compare(newAnchor.Name, a.Name, StringComparison.OrdinalIgnoreCase) == 0);
            }
        }

        private void AddNewAnchor_Exclusion_Click(object sender, RoutedEventArgs e)
        {
            var newAnchor = AddAnchor(IsometricDimensionsDataContent.Exclusions, true);
            if (newAnchor != null)
            {
                exclusionListView.SelectedItem = newAnchor;
                IsometricDimensionsDataContent.RemovedAnchors.RemoveAll(a => string.Compare(newAnchor.Name, a.Name, StringComparison.OrdinalIgnoreCase) == 0);
            }
        }

        /// <summary>
        /// Returns null when the dialog closes without a true result, yields no anchor, or yields
        /// an empty filter. Otherwise the new anchor is appended to the given collection. The names
        /// already in the collection are handed to the dialog.
        /// </summary>
        private IsometricDimensionsAnchor AddAnchor(ObservableCollection<IsometricDimensionsAnchor> anchors, bool bIsExclusion = false)
        {
            if (anchors == null)
            {
                anchors = new ObservableCollection<IsometricDimensionsAnchor>();
            }

            var wnd = new IsometricAddDimensionAnchorsWindow(anchors.Select(a => a.Name).ToList(), bIsExclusion);

            var dr = AcAp.ShowModalWindow(AcAp.MainWindow.Handle, wnd);
            if (!dr.HasValue || !dr.Value)
            {
                return null;
            }

            var anchorInfo = wnd.Anchor;
            if (anchorInfo == null || string.IsNullOrEmpty(anchorInfo.Filter))
            {
                return null;
            }

            // A filter is added only when the dialog reports it as not existing, after loading the
            // settings for this style name.
            if (!anchorInfo.Existing && IsoTypeSettings != null)
            {
                // Add the filter to the iso style object so that Isometric Settings can pick it up.
                PnPIsoSettingsAccess.Load(IsoTypeSettings.IsoStyleName);
                PnPIsoSettingsAccess.IsoSettingsInteractor.AddNewFilter(anchorInfo.FilterName, anchorInfo.Filter);
            }

            var compDetails = PnP3dUtils.ParseComponentDetails(anchorInfo.FilterName);
            // Initialized is assigned last, so the setters run by this initializer do not flag the
            // style through ChangeModifiedStatus; the style is flagged explicitly below instead.
            // EndType is set before DimensionType and OriginDimensionType. The Enabled change it
            // triggers therefore restores the default origin type, and DimensionType is then
            // overwritten with the content's Type.
            var newAnchor = new IsometricDimensionsAnchor()
            {
                Name = anchorInfo.AnchorName,
                DisplayName = anchorInfo.AnchorName,
                Filter = anchorInfo.FilterName,
                IsExclusion = bIsExclusion,
                EndType = bIsExclusion ? IsometricEndTypes.Off : IsometricEndTypes.None,
                ComponentDetails = compDetails,
                DimensionType = IsometricDimensionsDataContent.Type,
                OriginDimensionType = IsometricDimensionsDataContent.Type,
                IsModified = true,
                PnPIsoTypeSettings = IsoTypeSettings,
                Initialized = true
            };

            anchors.Add(newAnchor);

            if (IsoTypeSettings != null)
            {
                IsoTypeSettings.IsoStyleModified = true;
            }
            return newAnchor;
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var list = (sender as ListView);
            if (list == null)
            {
                return;
            }

            // With no selection and a non-empty list, selecting index 0 raises SelectionChanged
            // again, and that second call does the work. Returning here avoids doing it twice.
            if (list.SelectedIndex == -1 && list.Items.Count > 0)
            {
                list.SelectedIndex = 0;
                return;
            }

            // Cleared first so that a selection change that only removed items leaves no current
            // anchor.
            this.CurrentAnchor = null;

            if (e.AddedItems.Count > 0)
            {
                this.CurrentAnchor = e.AddedItems[0] as IsometricDimensionsAnchor;
            }
            (sender as ListView).ScrollIntoView(this.CurrentAnchor);

            // Shows the anchor detail panel, hides the exclusion panel and redraws the anchor
            // document. The exclusion handler below does the mirror image.
            DetailPanel.Visibility = Visibility.Visible;

            ExcludeDetailPanel.Visibility = Visibility.Collapsed;
            UpdateFilterAttributes(PipingDetails);
        }

        private void ExclusionListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var list = (sender as ListView);
            if (list == null)
            {
                return;
            }

            if (list.SelectedIndex == -1 && list.Items.Count > 0)
            {
                list.SelectedIndex = 0;
                return;
            }

            this.CurrentAnchor = null;

            if (e.AddedItems.Count > 0)
            {
                this.CurrentAnchor = e.AddedItems[0] as IsometricDimensionsAnchor;
            }
            (sender as ListView).ScrollIntoView(this.CurrentAnchor);

            DetailPanel.Visibility = Visibility.Collapsed;
            ExcludeDetailPanel.Visibility = Visibility.Visible;
            UpdateFilterAttributes(ExcludePipingDetails);
        }

        /// <summary>
        /// Empties the document before any early return, so a null anchor, or one without component
        /// details, shows a blank panel.
        /// </summary>
        private void UpdateFilterAttributes(FlowDocument doc)
        {
            if (doc == null)
            {
                return;
            }

            doc.PageHeight = 0;
            doc.Blocks.Clear();

            if (this.CurrentAnchor == null)
            {
                return;
            }

            var componentDetails = this.CurrentAnchor.ComponentDetails;
            if (componentDetails == null || componentDetails.Count == 0)
            {
                return;
            }

            // Builds one paragraph per component: its name in bold, then a "name : value" line for
            // each property with the value in bold. A bold Or line goes between inner property
            // lists but not after the last one. For example, [[Size=2],[Size=4]] prints Size : 2,
            // Or, Size : 4.
            foreach (var detail in componentDetails)
            {
                var paragraph = new Paragraph();
                paragraph.Inlines.Add(new Bold(PnP3dUtils.CreateRunBlock(detail.Component)));
                paragraph.Inlines.Add(new LineBreak());

                foreach (var item in detail.Properties)
                {
                    foreach (var value in item)
                    {
                        //LocalizeProperty name
                        var pName = string.Empty;
                        // The display name is looked up first under the PipeRunComponent class,
                        // then without a class. If both lookups give nothing, it falls back to the
                        // raw property name.
                        PlantApplication.ProjectPart("Piping").OwnerPlantProject.GetStringTableReader().FindLocalizedString
                            (AppStringTableReader.StringTableType.PlantPropertyDisplayStrings, "PipeRunComponent", value.Name, ref pName);

                        if (string.IsNullOrEmpty(pName))
                        {
                            PlantApplication.ProjectPart("Piping").OwnerPlantProject.GetStringTableReader().FindLocalizedString
                                (AppStringTableReader.StringTableType.PlantPropertyDisplayStrings, value.Name, ref pName);
                        }

                        if (string.IsNullOrEmpty(pName))
                        {
                            pName = value.Name;
                        }

                        paragraph.Inlines.Add(PnP3dUtils.CreateRunBlock("    " + pName + " : "));
                        paragraph.Inlines.Add(new Bold(PnP3dUtils.CreateRunBlock(value.Value)));
                        paragraph.Inlines.Add(new LineBreak());

                    }
                    if (detail.Properties.IndexOf(item) != detail.Properties.Count - 1)
                    {
                        paragraph.Inlines.Add(new Bold(PnP3dUtils.CreateRunBlock("    " + Local_Resources.Isometric_Filter_Or)));
                        paragraph.Inlines.Add(new LineBreak());
                    }

                }
                doc.Blocks.Add(paragraph);
            }
        }

        /// <summary>
        /// Focusing a list re-reads its current selection, so moving between the two lists switches
        /// the panel and document even when neither selection changed.
        /// </summary>
        private void ListView_GotFocus(object sender, RoutedEventArgs e)
        {
            var list = sender as ListView;
            if (list != null)
            {
                CurrentAnchor = (IsometricDimensionsAnchor)list.SelectedItem;
                if (list == exclusionListView)
                {
                    DetailPanel.Visibility = Visibility.Collapsed;
                    ExcludeDetailPanel.Visibility = Visibility.Visible;

                    UpdateFilterAttributes(ExcludePipingDetails);
                }
                else
                {
                    DetailPanel.Visibility = Visibility.Visible;
                    ExcludeDetailPanel.Visibility = Visibility.Collapsed;

                    UpdateFilterAttributes(PipingDetails);
                }
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Logs the content's enabled state and type as the tab name. The null-conditional
            // calls log null when no data content is set.
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Dimension, "ENABLE")
            .AddIsoAttribute(IsoWayPointOperation.CHANGE, IsometricDimensionsDataContent?.Enabled)
            .AddIsoAttribute("TABNAME", IsometricDimensionsDataContent?.Type)
            .LogIsoCIP();
        }

        /// <summary>
        /// Set by a left mouse press on the image combobox and cleared after every selection
        /// change. Only a selection that follows a mouse press is logged; keyboard and code changes
        /// are not.
        /// </summary>
        bool mouseClicked = false;

        /// <summary>
        /// selection changed event of combobox for dimension end type
        /// logs a waypoint for the end type image selected by mouse
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void image_combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (mouseClicked)
            {
                var img = this.image_combobox.SelectedValue as ImageItem;
                if (!string.IsNullOrEmpty(img?.ImageDescription))
                {
                    IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Dimension, "ENDPOINT")
                    .AddIsoAttribute(IsoWayPointOperation.SELECT, img?.ImageDescription)
                    .LogIsoCIP();
                }
            }
            mouseClicked = false;
        }

        private void image_combobox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseClicked = true;
        }

        /// <summary>
        /// Selects the first enabled anchor, or the first item when none is enabled. For example,
        /// with anchors disabled, enabled, enabled, the index is 1.
        /// </summary>
        private void IsometricDimensionsStyleUserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            var anchors= this.anchorListView.ItemsSource;
            int index = 0;
            var enabledAnchor = anchors.Cast<IsometricDimensionsAnchor>().Where(x => x.Enabled).FirstOrDefault();
            if (enabledAnchor != null)
            {
                index = anchors.Cast<IsometricDimensionsAnchor>().ToList().IndexOf(enabledAnchor);
            }

            this.anchorListView.SelectedIndex = index;
        }
    }
}
