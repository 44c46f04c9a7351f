/*
 * WPF dialog that lets the user tick components and creates a grouped annotation scheme for them.
 * The constructor points the component tree at an AddComponentData, fills it from the global group
 * dictionary when it is empty, and clears earlier checks. Check changes and the GroupName setter
 * then enable the Add button only when at least one component is checked and, outside
 * component-only mode, the group name is not empty. Add_Click turns the checked components into an
 * IsoGroupAnnoScheme and appends it to the current iso settings. It then exposes the scheme as
 * GroupScheme and Components and closes with DialogResult true.
 */
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnP3dIsoUI;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsometricAddGroupedAnnotation : System.Windows.Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected internal void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public List<ComponentItem> Components
        {
            get;
            set;
        }

        /// <summary>
        /// Set by Add_Click to the scheme it created; it stays null if the dialog is cancelled.
        /// </summary>
        public IsoGroupAnnoScheme GroupScheme
        {
            get;
            set;
        }
        /// <summary>
        /// Scheme passed in by the caller; only its MultipleBlocks flag is read, and when it is
        /// null the config default is used instead.
        /// </summary>
        private IsoGroupAnnoScheme m_scheme;
        
        /// <summary>
        /// Set by the constructor when the group name row is hidden; it lets checks alone enable
        /// Add.
        /// </summary>
        private bool m_bComponentOnly;
        private string m_groupName = string.Empty;
        public string GroupName {
            get { return m_groupName; }
            // Add is null until InitializeComponent has run, so an early set only stores the
            // value.
            set
            {
                m_groupName = value;
                if (m_bComponentOnly) //component only, leave
                    return;
                if (this.Add == null)
                    return;
                if (string.IsNullOrEmpty(m_groupName))
                {
                    this.Add.IsEnabled = false;
                    return;
                }
                IEnumerable<ComponentItem> components = this.tree.AddDataInfo?.Components?.Where(c => c.IsChecked);
                if (components == null || components.Count() <= 0)
                {
                    this.Add.IsEnabled = false;
                    return;
                }
                this.Add.IsEnabled = true;
            }
        }

        /// <summary>
        /// annotationType is carried into the data object; bComponentOnly collapses the first grid
        /// row and relabels the title and the button.
        /// </summary>
        public IsometricAddGroupedAnnotation(IsoGroupAnnoScheme scheme, IEnumerable<string> names, AnnotationSchemeType annotationType = AnnotationSchemeType.PipingComponnet,  bool bComponentOnly = false)
        {
            InitializeComponent();
            this.m_scheme = scheme;
            this.tree.AddDataInfo = new AddComponentData(names) { DialogType = DialogType.Annotation, AnnotationSchemeType = annotationType, IsGroupScheme = true };
            // The tree's data object may come back with components already loaded. Only an empty
            // list is filled here, and entries with an empty key get no checkbox.
            if (this.tree.AddDataInfo?.Components.Count == 0)
            {
                // because component here is loaded adn cached, add component set should use gloabl constant data
                foreach (var n in StaticResource.GroupDictionary)
                {
                    ComponentItem item = new ComponentItem(n.Key, n.Value, false, true);
                    if (string.IsNullOrEmpty(n.Key))
                    {
                        item.ShowCheckbox = false;
                    }
                    this.tree.AddDataInfo?.Components.Add(item);
                }
            }
            // reset component check status to be false
            this.tree.AddDataInfo?.Components?.Where(c => c.IsChecked)?.ToList()?.ForEach(c => c.IsChecked = false);
            // Add starts disabled and is enabled only once a component is checked.
            this.tree.ItemCheckStatusChanged += Tree_ItemCheckStatusChanged;
            this.Add.IsEnabled = false;
            if (bComponentOnly)
            {
                m_bComponentOnly = true;
                this.MainGrid.RowDefinitions[0].MaxHeight = 0;
                this.Title = Local_Resources.Isometric_Annotation_Add_Component_Name;
                this.Add.Content = Local_Resources.Isometric_Annotation_Add_Component_Name;
            }
        }

        private void Tree_ItemCheckStatusChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            IEnumerable<ComponentItem> components = this.tree.AddDataInfo.Components?.Where(c => c.IsChecked);
            if (components == null || components.Count() <= 0)
            {
                this.GroupNameTextBox.Text = string.Empty;
                this.Add.IsEnabled = false;
                return;
            }
            // Proposes a group name by joining the checked component names in list order with no
            // separator, so Valve and Flange give ValveFlange; clearing every check empties the
            // name and disables Add.
            this.GroupNameTextBox.Text = components.Select(c => c.Name).Aggregate((a, b) => a + b);
            if (m_bComponentOnly || !string.IsNullOrEmpty(this.GroupNameTextBox.Text))
            {
                this.Add.IsEnabled = true;
            }
        }

        public AddDialogItem AddItem { get; set; }

        private void Add_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // components is a deferred query, so later uses, including the loop below, re-read the
            // current check states.
            var components = this.tree.AddDataInfo.Components.Where(c => c.IsChecked);
            Components = components?.ToList();
            var groupName = this.GroupNameTextBox.Text;
            if (string.IsNullOrEmpty(groupName))
            {
                // An empty name text falls back to the joined display names of the checked
                // components.
                groupName = components.Select(c => c.DisplayName).Aggregate((a, b) => a + b);
            }
            // The mate component is the first checked one that is neither Bolt nor Gasket,
            // compared ignoring case; it is null when only those are checked.
            var meteComponent = Components.FirstOrDefault(c => string.Compare(c.Name, "Bolt", StringComparison.OrdinalIgnoreCase) != 0 && string.Compare(c.Name, "Gasket", StringComparison.OrdinalIgnoreCase) != 0);
            DefaultNewAnnotationStyleSetting defaultSetting = DefaultNewAnnotationStyleSetting.GetOrCreateCachedDefaultSetting(PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName);

            var isoAnnotationConfig = PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations;
            // The annotation style is the one whose block name matches the cached default
            // enclosure style for the current iso style.
            var AnnoStyle = isoAnnotationConfig.AnnotationStyles.FirstOrDefault(c => c.BlockName == defaultSetting.EnclosureStyle.ToString());

            bool bUseMultipleBlockStyle;
            if (null != m_scheme)
                bUseMultipleBlockStyle = m_scheme.MultipleBlocks;
            else
                bUseMultipleBlockStyle = isoAnnotationConfig.DefaultGroupMultiBlocks;
            var schemeTobeAdd = new IsoGroupAnnoScheme
            {
                Name = groupName,
                Field = "PartNumber",
                AnnotationStyle = AnnoStyle?.Name ?? string.Empty,
                LeaderStyle = "new_created",
                Alignment = defaultSetting.Placement,
                AlignmentSpecified = true,
                Enabled = true,
                EnabledSpecified = true,
                IncludeMate = true,
                MateTag = "XX",
                Tag = "XX",
                MateAnnoStyle = "Rectangle",
                MateComponent = meteComponent?.Name,
                MultipleBlocks = bUseMultipleBlockStyle,
            };

            // Assume all components are in one group but with 'PartNumber' attribute only
            var count = 1;
            // Each checked component gets a "{0}" format and a group format whose Count is its
            // 1-based position. With single-block style, the group format lists every placeholder
            // so far, so the third component gets Count 3 and "{0} {1} {2} ". With multiple
            // blocks, each uses "{0}".
            for (int index = 0; index < components.Count(); index++)
            {
                var comp = components.ElementAt(index);
                schemeTobeAdd.Components.Add(comp.Name);
                schemeTobeAdd.Formats.Add(new IsoAnnoFormat { Component = comp.Name, Format = "{0}" });
                if (bUseMultipleBlockStyle)
                {
                    schemeTobeAdd.GroupFormats.Add(new IsoGroupFormat() { Count = count++, Format = "{0}", AnnotationStyle = "" });
                }
                else
                {
                    schemeTobeAdd.GroupFormats.Add(new IsoGroupFormat() { Count = count++, Format = AnnotationUtils.GetGroupFormat(index) });
                }
            }
            GroupScheme = schemeTobeAdd;

            // Because of the null-conditional steps, the scheme is not stored if any settings
            // level is missing, though GroupScheme still holds it.
            PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoConfigSettings?.DefaultTheme?.Annotations?.AnnotationSchemes?.Add(schemeTobeAdd);
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "GROUPSCHEME").AddIsoAttribute(IsoWayPointOperation.ADD, true).LogIsoCIP();
            DialogResult = true;
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
