using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.PnP3dIsoUI;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Class for the isometric add dialog template.
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    /// <seealso cref="System.Windows.Markup.IComponentConnector" />
    public partial class IsometricAddDialogTemplate : UserControl
    {
        /// <summary>
        /// The add data information property
        /// </summary>
        public static readonly DependencyProperty AddDataInfoProperty =
            DependencyProperty.Register(nameof(AddDataInfo),
                typeof(AddDialogData),
                typeof(IsometricAddDialogTemplate),
                new PropertyMetadata(null));

        /// <summary>
        /// The standard tab property
        /// </summary>
        public static readonly DependencyProperty StandardTabProperty =
            DependencyProperty.Register(nameof(StandardTab),
                typeof(UserControl),
                typeof(IsometricAddDialogTemplate),
                new PropertyMetadata(null));

        /// <summary>
        /// The advanced tab property
        /// </summary>
        public static readonly DependencyProperty AdvancedTabProperty =
            DependencyProperty.Register(nameof(AdvancedTab),
                typeof(UserControl),
                typeof(IsometricAddDialogTemplate),
                new PropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="IsometricAddDialogTemplate"/> class.
        /// </summary>
        public IsometricAddDialogTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the add data information.
        /// </summary>
        /// <value>
        /// The add data information.
        /// </value>
        public AddDialogData AddDataInfo
        {
            get { return (AddDialogData)GetValue(AddDataInfoProperty); }
            set { SetValue(AddDataInfoProperty, value); }
        }

        /// <summary>
        /// Gets or sets the standard tab.
        /// </summary>
        /// <value>
        /// The standard tab.
        /// </value>
        public UserControl StandardTab
        {
            get { return (UserControl)GetValue(StandardTabProperty); }
            set { SetValue(StandardTabProperty, value); }
        }

        /// <summary>
        /// Gets or sets the advanced tab.
        /// </summary>
        /// <value>
        /// The advanced tab.
        /// </value>
        public UserControl AdvancedTab
        {
            get { return (UserControl)GetValue(AdvancedTabProperty); }
            set { SetValue(AdvancedTabProperty, value); }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the AddAnchorTabControl control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void AddAnchorTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabControl = sender as TabControl;
            if (tabControl != null && AddDataInfo != null)
            {
                // The name is made unique against ExistingNames before the switch, so the name
                // carried into the other view cannot collide.
                AddDataInfo.Name = NameCheck.GenerateUniqueName(AnchorNameTextBox.Text, AddDataInfo.ExistingNames);
                // Index 0 is the Standard tab, which is declared first in the XAML. Any other
                // index means Advanced.
                var targetTab = tabControl.SelectedIndex == 0 ? TabStyle.StandardTab : TabStyle.AdvancedTab;
                IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "TAB").
                    AddIsoAttribute(IsoWayPointOperation.SELECT, targetTab).
                    LogIsoCIP();

                // SelectionChanged also bubbles up from selectors inside the tab content.
                // Comparing with the current tab keeps those events from triggering a refresh.
                if (AddDataInfo.DialogCurrentTab != targetTab)
                {
                    AddDataInfo.DialogCurrentTab = targetTab;
                    AddDataInfo.Refresh(true);
                }
            }
        }

        /// <summary>
        /// Handles the Checked event of the RadioButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var radio = sender as RadioButton;
            // Only AddAnnotationData carries a scheme type, so other data is ignored.
            var data = AddDataInfo as AddAnnotationData;
            if (radio == null || data == null)
            {
                return;
            }

            if (radio.Name == "PipingComponentRB")
            {
                data.AnnotationSchemeType = radio.IsChecked.Value ? AnnotationSchemeType.IsoFilter : AnnotationSchemeType.IsoToken;
            }
        }

        /// <summary>
        /// Makes the anchor name unique among the current filters. Handles LostFocus event of the AnchorNameTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void AnchorNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var anchorNameTextBox = sender as TextBox;
            if (anchorNameTextBox != null)
            {
                // The flag is true only while Name is assigned below and is reset right
                // afterwards.
                AddDataInfo.IsCustomerStandardFilterName = true;

                // Uniqueness here is checked against the filters of the current iso type settings,
                // not against ExistingNames as on a tab switch.
                var filterNames = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Filters.Select((c) => { return c.Name; });
                AddDataInfo.Name = NameCheck.GenerateUniqueName(anchorNameTextBox.Text, filterNames);

                AddDataInfo.IsCustomerStandardFilterName = false;
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the AnchorNameTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.TextChangedEventArgs"/> instance containing the event data.</param>
        private void AnchorNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var anchorNameTextBox = sender as TextBox;
            if (anchorNameTextBox != null)
            {
                // Add stays disabled only for empty text. A name made of spaces still enables it.
                AddDataInfo.IsEnableAdd = !string.IsNullOrEmpty(anchorNameTextBox.Text);
            }
        }
    }
}
