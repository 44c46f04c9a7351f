/*
 * Hosts one of three isometric configuration pages (themes, annotations or dimensions), chosen by
 * the constructor argument, over the iso style currently loaded into the shared
 * PnPIsoSettingsAccess state. Construction loads the last used iso style, builds the theme combo
 * list and the child tab controls for that page, then selects the style in IsoStylesCombobox.
 * Later changes to the style combo, the theme combo or a tab control all end in Refresh, which
 * sends the work to the update method for the page kind. Before another style or theme is loaded,
 * pending edits are merged into the in-memory settings with SaveIsoSettings(false); only a call
 * with true writes them out through the settings manager. The last visited tab of each page is
 * stored in ProjectManagerSettings so the page reopens at the same place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.PnPProjectSetup;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for IsometricTabUserCtrl.xaml
    /// </summary>
    public partial class IsometricTabUserCtrl : UserControl
    {
        /// <summary>
        /// Page kind fixed by the constructor; InitializeDataContent, Refresh and SaveIsoSettings
        /// all branch on it.
        /// </summary>
        private IsometricTabTypes m_tabType;
        /// <summary>
        /// Name of the entry last picked in themeCombobox, copied into
        /// PnPIsoSettingsAccess.LastOpenedDimensionTheme so the next construction can reselect it.
        /// </summary>
        private string currentThemeName;
        /// <summary>
        /// Selected index of whichever TabControl last raised a top-level selection change; it is
        /// only written here.
        /// </summary>
        private int m_currentTabIndex;
        /// <summary>
        /// Backing property for the page content (title, iso style list, theme list and child
        /// tabs); it stays null until InitializeDataContent assigns it.
        /// </summary>
        public static readonly DependencyProperty IsometricTabUserDataContentProperty = DependencyProperty.Register(nameof(IsometricTabUserDataContent), typeof(IsometricTabUserDataContent), typeof(IsometricTabUserCtrl), new PropertyMetadata(null));
        /// <summary>
        /// The three page flags default to Collapsed, and each page sets only its own flag to
        /// Visible in InitializeDataContent.
        /// </summary>
        public static readonly DependencyProperty ShowDimensionTabProperty = DependencyProperty.Register(nameof(ShowDimensionTab), typeof(Visibility), typeof(IsometricTabUserCtrl), new PropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty ShowThemeTabProperty = DependencyProperty.Register(nameof(ShowThemeTab), typeof(Visibility), typeof(IsometricTabUserCtrl), new PropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty ShowAnnotationTabProperty = DependencyProperty.Register(nameof(ShowAnnotationTab), typeof(Visibility), typeof(IsometricTabUserCtrl), new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// Header area visibility: Visible only for the dimensions page, set at construction and
        /// again by UpdateThemePanelVisibility on each tab change.
        /// </summary>
        public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.Register(nameof(HeaderVisibility), typeof(Visibility), typeof(IsometricTabUserCtrl), new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// Starting tab indices for each page, copied from ProjectManagerSettings at construction;
        /// all default to 0.
        /// </summary>
        public static readonly DependencyProperty LastThemeTabIndexProperty = DependencyProperty.Register(nameof(LastThemeTabIndex), typeof(int), typeof(IsometricTabUserCtrl), new PropertyMetadata(0));
        public static readonly DependencyProperty LastAnnotationIndexProperty = DependencyProperty.Register(nameof(LastAnnotationIndex), typeof(int), typeof(IsometricTabUserCtrl), new PropertyMetadata(0));
        public static readonly DependencyProperty LastDimensionIndexProperty = DependencyProperty.Register(nameof(LastDimensionIndex), typeof(int), typeof(IsometricTabUserCtrl), new PropertyMetadata(0));

        /// <summary>
        /// Class handlers registered here apply to every TextBox instance in the process, not only
        /// to those inside this control, and the static constructor runs once before the first
        /// instance is created.
        /// </summary>
        static IsometricTabUserCtrl()
        {
            EventManager.RegisterClassHandler(typeof(TextBox),
               UIElement.PreviewMouseLeftButtonDownEvent,
               new MouseButtonEventHandler((sender, e) =>
               {
                   // OriginalSource is usually an inner element of the TextBox template, so the
                   // loop climbs the visual tree until it reaches the TextBox itself; a source
                   // that is not a UIElement gives null and the handler does nothing.
                   DependencyObject current = e.OriginalSource as UIElement;
                   while (current != null && !(current is TextBox))
                   {
                       current = VisualTreeHelper.GetParent(current);
                   }

                   // Only an unfocused box is handled: focusing it triggers the select-all handler
                   // below, and marking the click handled stops the default mouse handling from
                   // placing the caret and dropping that selection. Clicks in a box that already
                   // has focus behave normally.
                   if (current is TextBox textBox && !textBox.IsKeyboardFocusWithin)
                   {
                       textBox.Focus();
                       e.Handled = true;
                   }
               }));


            // Selects the whole text whenever a TextBox receives keyboard focus, by mouse or by
            // keyboard navigation.
            EventManager.RegisterClassHandler(
              typeof(TextBox),
              UIElement.GotKeyboardFocusEvent,
              new RoutedEventHandler((sender, e) =>
              {
                  (sender as TextBox)?.SelectAll();
              }));

            // Also selects the whole text on a left button press that reaches the TextBox class
            // handler.
            EventManager.RegisterClassHandler(
             typeof(TextBox),
             UIElement.MouseLeftButtonDownEvent,
             new RoutedEventHandler((sender, e) =>
             {
                 (sender as TextBox)?.SelectAll();
             }));
        }

        /// <summary>
        /// m_tabType is set before InitializeComponent so any handler fired while the XAML loads
        /// already knows the page kind. InitializeDataContent must run before InitIsoTypeComboBox,
        /// because the latter writes into IsometricTabUserDataContent.
        /// </summary>
        public IsometricTabUserCtrl(IsometricTabTypes type)
        {
            m_tabType = type;
            InitializeComponent();

            InitializeDataContent();
            InitIsoTypeComboBox();
        }

        private void InitializeDataContent()
        {
            // FetchIsoStyleItems returns the available styles and the index of the current one;
            // loading that style makes it the active style in the shared state that
            // PrepareThemeComboboxSource reads next.
            var availableIsoTypes = IsometricPaths.FetchIsoStyleItems(out var isoStyleIndex);

            // Load dynamically
            PnPIsoSettingsAccess.Load(availableIsoTypes[isoStyleIndex].IsoStyleName);

            // Only the combo list is used here; the separate override and branch lists are
            // consumed by UpdateThemeUI.
            var (themes, overrideThemes, branchThemes) = PrepareThemeComboboxSource();
            // Matches the stored theme by name; the Name null check skips separator entries, which
            // have no name.
            var lastOpenedDimensionTheme = themes.FirstOrDefault(t => t.Name != null && t.Name == PnPIsoSettingsAccess.LastOpenedDimensionTheme);

            // If no last opened theme found, select the first one
            if (lastOpenedDimensionTheme == null && themes != null && themes.Count > 0)
            {
                // Index 0 is always the default theme, because PrepareThemeComboboxSource adds it
                // first.
                lastOpenedDimensionTheme = themes[0];
            }

            themeCombobox.SelectedItem = lastOpenedDimensionTheme;

            // All three pages share the style list and theme list and differ in their title and
            // child tabs.
            switch (m_tabType)
            {
                case IsometricTabTypes.Themes:
                    {
                        // The saved tab index is applied through LastThemeTabIndex once the
                        // content exists.
                        var index = ProjectManagerSettings.Default.LastThemeTabIndex;
                        HeaderVisibility = Visibility.Collapsed;
                        // The tab order Default, Override, Branch must stay as it is:
                        // UpdateThemeUI casts the selected index directly to ThemeUIType.
                        IsometricTabUserDataContent = new IsometricTabUserDataContent()
                        {
                            Name = Local_Resources.Isometric_Theme_Name,
                            AvailableIsoTypes = new System.Collections.ObjectModel.ObservableCollection<AvailableIsoType>(availableIsoTypes),
                            SelectedAvailableIsoType = isoStyleIndex,
                            DimensionThemes = themes,
                            Tabs = new List<UserControl>()
                        {
                            new ProjectSetup.IsometricThemesUserCtrl() { DisplayName = Local_Resources.Isometric_Dimension_Tab_Default_Piping},
                            new ProjectSetup.IsometricThemesUserCtrl() { DisplayName = Local_Resources.Isometric_Dimension_Tab_Override},
                            new ProjectSetup.IsometricThemesUserCtrl() { DisplayName = Local_Resources.Isometric_Dimension_Tab_Branch_Piping}
                        }
                        };
                        LastThemeTabIndex = index;
                        ShowThemeTab = Visibility.Visible;
                        ShowDimensionTab = Visibility.Collapsed;
                        break;
                    }

                case IsometricTabTypes.Annotations:
                    {
                        // UpdateAnnotationUI refreshes whichever of these tabs implements
                        // IRefresh, and SaveIsoSettings saves only the settings tab.
                        var index = ProjectManagerSettings.Default.LastAnnotationTabIndex;
                        HeaderVisibility = Visibility.Collapsed;
                        IsometricTabUserDataContent = new IsometricTabUserDataContent()
                        {
                            Name = Local_Resources.Isometric_Annotation_Name,
                            AvailableIsoTypes = new System.Collections.ObjectModel.ObservableCollection<AvailableIsoType>(availableIsoTypes),
                            SelectedAvailableIsoType = isoStyleIndex,
                            DimensionThemes = themes,
                            Tabs = new List<UserControl>()
                        {
                            new ProjectSetup.IsometricAnnotationsSettingsUserControl() { DisplayName = Local_Resources.Isometric_Annotation_Tab_Settings },
                            new ProjectSetup.IsometricAnnotationTableID() { DisplayName = Local_Resources.Isometric_Annotation_Tab_TableID},
                            new ProjectSetup.IsometricAnnotationConnections() { DisplayName = Local_Resources.Isometric_Annotation_Tab_Connections},
                            new ProjectSetup.IsometricAnnotationPiping() { DisplayName = Local_Resources.Isometric_Annotation_Tab_Piping},
                            new ProjectSetup.IsometricAnnotationPropertyChanges() { DisplayName = Local_Resources.Isometric_Annotation_Tab_PropertyChanges}
                        }
                        };
                        LastAnnotationIndex = index;
                        ShowAnnotationTab = Visibility.Visible;
                        ShowDimensionTab = Visibility.Collapsed;
                        ShowThemeTab = Visibility.Collapsed;
                        break;
                    }

                case IsometricTabTypes.Dimensions:
                    {
                        // Dimension tabs: index 0 is the settings control and indices 1 to 3 are
                        // style controls. UpdateDimensionStyleUI casts the selected index to
                        // DimensionUIType, and the enum name is used as the dimension type name in
                        // settings lookups, so the order must match that enum.
                        var index = ProjectManagerSettings.Default.LastDimensionTabIndex;
                        ShowThemeTab = Visibility.Collapsed;
                        this.IsometricTabUserDataContent = new IsometricTabUserDataContent()
                        {
                            Name = Local_Resources.Isometric_Dimension_Name,
                            AvailableIsoTypes = new System.Collections.ObjectModel.ObservableCollection<AvailableIsoType>(availableIsoTypes),
                            SelectedAvailableIsoType = isoStyleIndex,
                            DimensionThemes = themes,
                            Tabs = new List<UserControl>()
                            {
                                new ProjectSetup.IsometricDimensionSettingUserCtrl(lastOpenedDimensionTheme.Name) { DisplayName = Local_Resources.Isometric_Dimension_Tab_Settings},
                                new ProjectSetup.IsometricDimensionsStyleUserCtrl() { DisplayName = Local_Resources.Isometric_Dimension_Tab_Overall},
                                new ProjectSetup.IsometricDimensionsStyleUserCtrl() { DisplayName = Local_Resources.Isometric_Dimension_Tab_String},
                                new ProjectSetup.IsometricDimensionsStyleUserCtrl() { DisplayName = Local_Resources.Isometric_Dimension_Tab_Locating}
                            }
                        };
                        LastDimensionIndex = index;
                        ShowDimensionTab = Visibility.Visible;
                        // The dimensions page is the only page that shows the header at
                        // construction.
                        HeaderVisibility = Visibility.Visible;
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds the flat combo list: default theme, separator, disabled override header, override
        /// themes sorted by name, separator, disabled branch header, branch themes sorted by name.
        /// Example: themes [Default, Z, A, V] with V a vent-and-drain config give Default,
        /// separator, override header, A, Z, separator, branch header, V. The sorted override and
        /// branch lists are returned as well.
        /// </summary>
        private (List<DimensionTheme> ComboboxSource, List<IsoConfig> overrideThemes, List<IsoConfig> branchThemes) PrepareThemeComboboxSource()
        {
            List<DimensionTheme> comboboxSource = new List<DimensionTheme>();
            List<IsoConfig> overrideThemes = new List<IsoConfig>();
            List<IsoConfig> branchThemes = new List<IsoConfig>();

            foreach (var theme in PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Themes)
            {
                // The vent-and-drain test comes first, so any such config goes to the branch list
                // before it is compared with the default theme.
                if (theme is IIsoVentAndDrainConfig)
                {
                    branchThemes.Add(theme);
                }
                else if (theme != PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme)
                {
                    overrideThemes.Add(theme);
                }
            }

            // OrderBy is stable, so themes with equal names keep their original relative order.
            branchThemes = branchThemes.OrderBy(c => c.Name).ToList();
            overrideThemes = overrideThemes.OrderBy(c => c.Name).ToList();

            // The default theme always comes first, which is why other code falls back to index 0.
            comboboxSource.Add(new DimensionTheme()
            {
                Name = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Name,
                Theme = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme
            });
            // Separator and header entries carry no Theme, and IsEnable false keeps them from
            // being picked in the combo.
            comboboxSource.Add(new DimensionTheme() { IsSeperator = true, IsEnable = false });
            comboboxSource.Add(new DimensionTheme() { Name = Local_Resources.Isometric_Dimension_Themes_Override_Themes, IsEnable = false });
            comboboxSource.AddRange(overrideThemes.Select(c => new DimensionTheme() { Name = c.Name, Theme = c }));
            comboboxSource.Add(new DimensionTheme() { IsSeperator = true, IsEnable = false });
            comboboxSource.Add(new DimensionTheme() { Name = Local_Resources.Isometric_Dimension_Themes_Branch_Piping_Themes, IsEnable = false });
            comboboxSource.AddRange(branchThemes.Select(c => new DimensionTheme() { Name = c.Name, Theme = c }));

            return new(comboboxSource, overrideThemes, branchThemes);
        }

        /// <summary>
        /// Saves the selected theme tab index, then fills the selected themes control from the
        /// current style.
        /// </summary>
        private void UpdateThemeUI()
        {
            var tab = IsometricThemeTabCtrl;
            // Returns early when no themes control is selected, for example while the tab control
            // has no selection yet.
            if (tab.SelectedItem is not ProjectSetup.IsometricThemesUserCtrl uc)
            {
                return;
            }

            // Saved on every refresh, so the next construction reopens this tab through
            // LastThemeTabIndex.
            ProjectManagerSettings.Default.LastThemeTabIndex = tab.SelectedIndex;
            ProjectManagerSettings.Default.Save();
            var themeSources = PrepareThemeComboboxSource();
            // Index 0, 1 and 2 map to Default, Override and Branch because of the tab order built
            // in InitializeDataContent.
            var type = (ProjectSetup.ThemeUIType)tab.SelectedIndex;

            /// Same ISO type, if the <see cref="IsometricThemesUserCtrl.IsometricThemesDataContent"/> is empty, we have to create/init the new data
            /// since the Type is undefined.
            /// Keep the data if we haven't changed any iso type, we should keep all information which has been registed in this page.
            if (uc.IsometricThemesDataContent == null || uc.CurrentThemeData.IsoConfigName != PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName)
            {
                //UI update.
                uc.IsometricThemesDataContent = CreateIsometricThemeContent(type);
                // The IsoClientSetting reference may be invalid.
                uc.ClientIsoSettings = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoClientSettings;
            }

            // Each case gives the control its list of themes, the current style settings and the
            // visibility of its panels; the bool passed to InitialData is false only for the
            // default piping list.
            switch (type)
            {
                case ProjectSetup.ThemeUIType.Default:
                    uc.InitialData(new List<IsoConfig>() { PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme }, false);
                    uc.IsoTypeSettings = PnPIsoSettingsAccess.CurrentIsoTypeSettings;
                    uc.ShowDefaultPiping = Visibility.Visible;
                    uc.ShowOverrideAndBranchPiping = Visibility.Collapsed;
                    uc.ShowUpRightButtonTextBlocK = Visibility.Hidden;
                    // The default list holds a single theme, so it is always index 0.
                    uc.listView.SelectedIndex = 0;
                    break;

                case ProjectSetup.ThemeUIType.Override:
                    uc.InitialData(themeSources.overrideThemes, true);
                    uc.IsoTypeSettings = PnPIsoSettingsAccess.CurrentIsoTypeSettings;
                    uc.ShowDefaultPiping = Visibility.Collapsed;
                    uc.ShowOverrideAndBranchPiping = Visibility.Visible;
                    uc.ShowUpRightButtonTextBlocK = Visibility.Visible;
                    // Override and branch lists restore the row last selected in each of them from
                    // ProjectManagerSettings.
                    uc.listView.SelectedIndex = ProjectManagerSettings.Default.LastDimensionOverrideSelectedIndex;
                    break;

                case ProjectSetup.ThemeUIType.Branch:
                    uc.InitialData(themeSources.branchThemes, true);
                    uc.IsoTypeSettings = PnPIsoSettingsAccess.CurrentIsoTypeSettings;
                    uc.ShowDefaultPiping = Visibility.Collapsed;
                    uc.ShowOverrideAndBranchPiping = Visibility.Visible;
                    uc.ShowUpRightButtonTextBlocK = Visibility.Visible;
                    uc.listView.SelectedIndex = ProjectManagerSettings.Default.LastDimensionBranchSelectedIndex;
                    break;

                default:
                    break;
            }

            // Set after the switch because the content may have been created or replaced just
            // above.
            uc.IsometricThemesDataContent.Type = type;
        }

        /// <summary>
        /// Maps a theme tab type to its tooltip and title text; Default, and any value that is not
        /// Branch or Override, gets the default piping text.
        /// </summary>
        private ProjectSetup.IsometricThemesDataContent CreateIsometricThemeContent(ProjectSetup.ThemeUIType type)
        {
            if (type == ProjectSetup.ThemeUIType.Branch)
            {
                return new ProjectSetup.IsometricThemesDataContent()
                {
                    ThemeTooltipInforamtion = Local_Resources.Isometric_Theme_Information_Branch,
                    ThemeTitle = Local_Resources.Isometric_Theme_BranchPiping_Title
                };
            }
            else if (type == ProjectSetup.ThemeUIType.Override)
            {
                return new ProjectSetup.IsometricThemesDataContent()
                {
                    ThemeTooltipInforamtion = Local_Resources.Isometric_Theme_Information_Override,
                    ThemeTitle = Local_Resources.Isometric_Theme_Override_Title
                };
            }
            else
            {
                return new ProjectSetup.IsometricThemesDataContent()
                {
                    ThemeTooltipInforamtion = Local_Resources.Isometric_Theme_Information_DefaultPiping,
                    ThemeTitle = Local_Resources.Isometric_Theme_DefaultPiping_Title
                };
            }


        }

        /// <summary>
        /// Builds new content for one dimension type from the selected theme. Enabled comes from
        /// the theme's dimension definition and is true when none is found. All anchors are kept
        /// but only enabled exclusions, and a null sequence becomes an empty collection. The
        /// collection constructors enumerate the lazy sequences from GetAnchors here.
        /// </summary>
        private ProjectSetup.IsometricDimensionsDataContent CreateIsometricDimensionsContent(ProjectSetup.DimensionUIType type)
        {
            var selectedTheme = themeCombobox.SelectedItem as DimensionTheme;
            var dimension = PnPIsoSettingsAccess.IsoSettingsInteractor.GetDimensionTypeFromName(selectedTheme.Theme, type.ToString());
            var (anchors, exclusionAnchors) = GetAnchors(type);
            var enabledExclusions = exclusionAnchors?.Where(c => c.Enabled);
            return new ProjectSetup.IsometricDimensionsDataContent()
            {
                Type = type,
                SelectedTheme = selectedTheme.Name,
                Enabled = dimension?.Enabled ?? true,
                Anchors = anchors == null ? new System.Collections.ObjectModel.ObservableCollection<ProjectSetup.IsometricDimensionsAnchor>() : new System.Collections.ObjectModel.ObservableCollection<ProjectSetup.IsometricDimensionsAnchor>(anchors),
                Exclusions = enabledExclusions == null ? new System.Collections.ObjectModel.ObservableCollection<ProjectSetup.IsometricDimensionsAnchor>() : new System.Collections.ObjectModel.ObservableCollection<ProjectSetup.IsometricDimensionsAnchor>(enabledExclusions)
            };
        }

        /// <summary>
        /// Saves the dimension tab index, then refreshes the selected tab against the current theme
        /// and style.
        /// </summary>
        private void UpdateDimensionStyleUI()
        {
            var tab = IsometricDimensionTabCtrl;
            ProjectManagerSettings.Default.LastDimensionTabIndex = tab.SelectedIndex;
            ProjectManagerSettings.Default.Save();
            var selectedTheme = themeCombobox.SelectedItem as DimensionTheme;
            if (tab.SelectedItem is ProjectSetup.IsometricDimensionsStyleUserCtrl uc)
            {
                // Only style tabs reach this point, so the index is 1 to 3; the settings tab at
                // index 0 goes to the branch below.
                var type = (ProjectSetup.DimensionUIType)tab.SelectedIndex;
                // Content is rebuilt when it is missing, was built for another theme, or was built
                // for another iso style; otherwise it is kept so edits survive switching tabs.
                // IsoTypeSettings is read only when content exists, and it was set below on an
                // earlier pass.
                if (uc.IsometricDimensionsDataContent == null || uc.IsometricDimensionsDataContent.SelectedTheme != selectedTheme.Name || uc.IsoTypeSettings.IsoStyleName != PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName)
                {
                    uc.IsometricDimensionsDataContent = CreateIsometricDimensionsContent(type);
                }
                uc.IsoTypeSettings = PnPIsoSettingsAccess.CurrentIsoTypeSettings;
                uc.IsometricDimensionsDataContent.SelectedTheme = selectedTheme.Name;

                // The Enabled flag is read again on every refresh, even when the content is kept.
                var dimension = PnPIsoSettingsAccess.IsoSettingsInteractor.GetDimensionTypeFromName(selectedTheme.Theme, type.ToString());
                uc.IsometricDimensionsDataContent.Enabled = dimension?.Enabled ?? true;

                // Selects the first anchor when any exist, so the detail view is not empty.
                if (uc.IsometricDimensionsDataContent.Anchors != null && uc.IsometricDimensionsDataContent.Anchors.Count > 0)
                    uc.CurrentAnchor = uc.IsometricDimensionsDataContent.Anchors?[0];
            }
            else if (tab.SelectedItem is ProjectSetup.IsometricDimensionSettingUserCtrl settingUC)
            {
                // The settings tab reloads itself for the selected theme by name.
                settingUC.Refresh(selectedTheme.Name);
            }
        }

        /// <summary>
        /// Turns the selected theme's anchor and exclusion infos for one dimension type into view
        /// models. Both results are lazy Select sequences, so their lambdas run, and read the
        /// current style settings, only when the caller enumerates them. A null info list stays
        /// null.
        /// </summary>
        private (IEnumerable<ProjectSetup.IsometricDimensionsAnchor> anchors, IEnumerable<ProjectSetup.IsometricDimensionsAnchor> exclusionAnchors) GetAnchors(ProjectSetup.DimensionUIType type)
        {
            var selectedTheme = themeCombobox.SelectedItem as DimensionTheme;
            if (selectedTheme == null)
            {
                // Thrown when the theme combo has no DimensionTheme selected.
                throw new ArgumentNullException();
            }

            var anchorInfos = PnPIsoSettingsAccess.IsoSettingsInteractor.GetDimensionAnchorInfos2(selectedTheme.Name, type.ToString());
            IEnumerable<ProjectSetup.IsometricDimensionsAnchor> anchors = anchorInfos?.Select(c =>
            {
                var details = ProjectSetup.PnP3dUtils.ParseComponentDetails(c.Filter);
                // An anchor counts as enabled only when it is flagged enabled and its end option
                // is not Off; a disabled anchor always gets EndType Off.
                var enabled = UpdateAnchorsEnable(c);
                var endType = ToIsometricEndTypes(c.EndPointType, enabled);

                return new ProjectSetup.IsometricDimensionsAnchor()
                {
                    Name = c.Name,
                    DisplayName = c.Name,
                    Filter = c.Filter,
                    OriginDimensionType = type,
                    DimensionType = type,
                    ComponentDetails = details,
                    Enabled = enabled,
                    EndType = endType,
                    PnPIsoTypeSettings = PnPIsoSettingsAccess.CurrentIsoTypeSettings,
                    Initialized = true
                };
            });

            // Exclusions always have EndType Off and take their Enabled flag straight from the
            // info.
            var exclusionInfos = PnPIsoSettingsAccess.IsoSettingsInteractor.GetExclusions(selectedTheme.Name, type.ToString());
            IEnumerable<ProjectSetup.IsometricDimensionsAnchor> exclusionAnchors = exclusionInfos?.Select(c =>
            {
                var details = ProjectSetup.PnP3dUtils.ParseComponentDetails(c.Filter);
                return new ProjectSetup.IsometricDimensionsAnchor()
                {
                    Name = c.Name,
                    DisplayName = c.Name,
                    Filter = c.Filter,
                    IsExclusion = true,
                    OriginDimensionType = type,
                    DimensionType = type,
                    ComponentDetails = details,
                    EndType = ProjectSetup.IsometricEndTypes.Off,
                    Enabled = c.Enabled,
                    // Exclusion used the same GlobalSetting.
                    PnPIsoTypeSettings = PnPIsoSettingsAccess.CurrentIsoTypeSettings,
                    Initialized = true
                };
            });

            return new(anchors, exclusionAnchors);
        }

        /// <summary>
        /// Example: Enabled true with option OneEnd gives true, Enabled true with option Off gives
        /// false, and Enabled false gives false for any option.
        /// </summary>
        private bool UpdateAnchorsEnable(DimensionAnchorInfo info)
        {
            return info.Enabled && (info.EndPointType != IsoSettingsInteractor.DimensionOptionsUI.Off);
        }

        /// <summary>
        /// Builds a settings anchor point from a view model, with Enabled always true and endpoints
        /// from CreateEndPoints. Null input gives null. SaveDimensionIsoSettings uses it for new
        /// anchors and for new exclusions, whose EndType Off yields an empty endpoint list.
        /// </summary>
        private DimensionAnchorPoint CreateAnchorPoint(ProjectSetup.IsometricDimensionsAnchor anchor)
        {
            if (anchor == null)
            {
                return null;
            }

            var res = new DimensionAnchorPoint()
            {
                Name = anchor.Name,
                Filter = anchor.Filter,
                Enabled = true,
                EndPointsSpecified = true,
                EndPoints = CreateEndPoints(anchor)
            };

            return res;
        }

        /// <summary>
        /// OneEndOnly gives [outer], Both gives [inner, outer], Center gives [center], and Off,
        /// None or any other value gives an empty list.
        /// </summary>
        private List<EndPoint> CreateEndPoints(ProjectSetup.IsometricDimensionsAnchor anchor)
        {
            List<EndPoint> res = new List<EndPoint>();
            switch (anchor.EndType)
            {
                case ProjectSetup.IsometricEndTypes.OneEndOnly:
                    res.Add(new EndPoint(Iso.Config.EndPointType.outer));
                    break;
                case ProjectSetup.IsometricEndTypes.Both:
                    res.Add(new EndPoint(Iso.Config.EndPointType.inner));
                    res.Add(new EndPoint(Iso.Config.EndPointType.outer));
                    break;
                case ProjectSetup.IsometricEndTypes.Center:
                    res.Add(new EndPoint(Iso.Config.EndPointType.center));
                    break;
                case ProjectSetup.IsometricEndTypes.Off:
                case ProjectSetup.IsometricEndTypes.None:
                default:
                    // Nothing
                    break;
            }

            return res;
        }

        // Save datacontent into npd and iso.
        // This method will be invoked only if the iso NPD is modified.
        public void SaveIsoSettings(bool realSave = true)
        {
            // Save dimension
            if (m_tabType == IsometricTabTypes.Dimensions)
            {
                // Save overall, string and locating
                foreach (var item in IsometricDimensionTabCtrl.Items)
                {
                    // Only the three style tabs hold dimension content; the settings tab at index
                    // 0 does not match and is skipped.
                    if (item is ProjectSetup.IsometricDimensionsStyleUserCtrl uc)
                    {
                        var data = uc.IsometricDimensionsDataContent;
                        SaveDimensionIsoSettings(data);
                    }
                }
            }
            else if (m_tabType == IsometricTabTypes.Themes)
            {
                foreach (var item in IsometricThemeTabCtrl.Items)
                {
                    if (item is ProjectSetup.IsometricThemesUserCtrl uc)
                    {
                        // Each themes control saves its own data.
                        uc.Save();
                    }
                }
            }
            else if (m_tabType == IsometricTabTypes.Annotations)
            {
                foreach (var item in IsometricAnnotationTabCtrl.Items)
                {
                    // Of the five annotation tabs, only the settings control is saved here.
                    if (item is ProjectSetup.IsometricAnnotationsSettingsUserControl uc)
                    {
                        uc.Save();
                    }
                }
            }

            // Updated all settings.
            if (realSave)
            {
                // With realSave false the merged changes stay in memory; the selection handlers
                // use this before they load another style or theme.
                PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings();
            }
        }

        /// <summary>
        /// Merges one dimension type's edits into the theme the data was built for: modified
        /// anchors and exclusions are updated or added, and queued removals are applied. Null data,
        /// from a style tab that was never opened, is skipped.
        /// </summary>
        private void SaveDimensionIsoSettings(ProjectSetup.IsometricDimensionsDataContent data)
        {
            if (data == null)
            {
                return;
            }

            // The enum name is the dimension type name and is compared without regard to case.
            var dimensionType = Enum.GetName(typeof(ProjectSetup.DimensionUIType), data.Type);
            // The style is flagged modified before the lookup, so the flag is set even when no
            // matching dimension type is found.
            PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleModified = true;
            // Looks the theme up by the theme the data was built for.
            var dimension = PnPIsoSettingsAccess.IsoSettingsInteractor.FetchTheme(data.SelectedTheme, false).Dimensions.DimensionTypes.FirstOrDefault(c => string.Compare(c.Name, dimensionType, StringComparison.OrdinalIgnoreCase) == 0);
            if (dimension == null)
            {
                return;
            }

            foreach (var anchor in data.Anchors.Where(c => c.IsModified))
            {
                // Updates match names exactly with ==, while the removals below ignore case.
                var target = dimension.AnchorPoints.FirstOrDefault(c => c.Name == anchor.Name);
                if (target == null)
                {
                    dimension.AnchorPoints.Add(CreateAnchorPoint(anchor));
                }
                else
                {
                    target.Filter = anchor.Filter;
                    target.Enabled = anchor.Enabled;
                    // Endpoints are cleared first and rebuilt only for an enabled anchor, so a
                    // disabled anchor ends with an empty endpoint list.
                    target.EndPoints.Clear();
                    if (target.Enabled)
                    {
                        target.EndPoints = CreateEndPoints(anchor);
                        target.EndPointsSpecified = true;
                    }
                }
                // Clearing the flag stops the next save from applying the same change again.
                anchor.IsModified = false;
            }

            foreach (var exclusion in data.Exclusions.Where(c => c.IsModified))
            {
                var target = dimension.Exclusions.FirstOrDefault(c => c.Name == exclusion.Name);
                if (target == null)
                {
                    dimension.Exclusions.Add(CreateAnchorPoint(exclusion));
                }
                else
                {
                    target.Filter = exclusion.Filter;
                    target.Enabled = exclusion.Enabled;
                }
                exclusion.IsModified = false;
            }

            // Remove
            foreach (var removed in data.RemovedAnchors)
            {
                // Each removed entry goes to the list it came from, chosen by IsExclusion.
                if (removed.IsExclusion)
                {
                    dimension.Exclusions.RemoveAll(c => string.Compare(c.Name, removed.Name, StringComparison.OrdinalIgnoreCase) == 0);
                }
                else
                {
                    dimension.AnchorPoints.RemoveAll(c => string.Compare(c.Name, removed.Name, StringComparison.OrdinalIgnoreCase) == 0);
                }
            }
            // Cleared so each removal is applied only once.
            data.RemovedAnchors.Clear();
        }

        /// <summary>
        /// Saves the annotation tab index, then refreshes the selected tab if it implements
        /// IRefresh.
        /// </summary>
        private void UpdateAnnotationUI()
        {
            var tab = IsometricAnnotationTabCtrl;
            ProjectManagerSettings.Default.LastAnnotationTabIndex = tab.SelectedIndex;
            ProjectManagerSettings.Default.Save();
            if (tab.SelectedItem is ProjectSetup.IRefresh refresh)
            {
                refresh.Refresh();
            }
        }

        /// <summary>
        /// Saves pending edits, records the newly selected theme and refreshes the page.
        /// </summary>
        private void ThemeCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ComboBox combox))
            {
                return;
            }

            // Separator and header entries are DimensionTheme objects too, so they pass this
            // check.
            if (themeCombobox.SelectedItem is not DimensionTheme dimensionTheme)
            {
                return;
            }

            // An empty RemovedItems means there was no previous selection, so there is nothing to
            // save. Saving after the switch still targets the old theme, because
            // SaveDimensionIsoSettings looks up the theme stored in each data content.
            if (e.RemovedItems.Count != 0)
            {
                // Try to save the current settings before doing any currnet io settings. 
                SaveIsoSettings(false);
            }

            currentThemeName = dimensionTheme.Name;
            // Stored in the shared settings state so the next construction reselects this theme.
            PnPIsoSettingsAccess.LastOpenedDimensionTheme = currentThemeName;
            Refresh();
        }

        /// <summary>
        /// Converts a settings end option to the view enum; when enable is false the result is Off
        /// whatever the option.
        /// </summary>
        private ProjectSetup.IsometricEndTypes ToIsometricEndTypes(IsoSettingsInteractor.DimensionOptionsUI endtype, bool enable)
        {
            if (!enable)
            {
                return ProjectSetup.IsometricEndTypes.Off;
            }

            switch (endtype)
            {
                case IsoSettingsInteractor.DimensionOptionsUI.OneEnd:
                    return ProjectSetup.IsometricEndTypes.OneEndOnly;
                case IsoSettingsInteractor.DimensionOptionsUI.Center:
                    return ProjectSetup.IsometricEndTypes.Center;
                case IsoSettingsInteractor.DimensionOptionsUI.BothEnds:
                    return ProjectSetup.IsometricEndTypes.Both;
                case IsoSettingsInteractor.DimensionOptionsUI.Off:
                default:
                    return ProjectSetup.IsometricEndTypes.Off;
            }
        }

        /// <summary>
        /// After the save-changes dialog returns OK, asks for a new iso style in a modal dialog
        /// owned by the process main window. It then loads that style and rebuilds the style list
        /// and selected index in the page content.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectSetup.PnP3dUtils.TaskDialogResult.OK == ProjectSetup.PnP3dUtils.SaveChangesToIsoStyleTaskDlg())
            {
                var createNewIsoTypeForm = new CreateNewIsoType();
                var result = Application.ShowModalDialog(Process.GetCurrentProcess().MainWindowHandle, createNewIsoTypeForm);

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    PnPIsoSettingsAccess.Load(createNewIsoTypeForm.GetNewIsoType());

                    var availableIsoTypes = IsometricPaths.FetchIsoStyleItems(out var isoStyleIndex);
                    this.IsometricTabUserDataContent.AvailableIsoTypes = new System.Collections.ObjectModel.ObservableCollection<AvailableIsoType>(availableIsoTypes);
                    this.IsometricTabUserDataContent.SelectedAvailableIsoType = isoStyleIndex;
                }
            }
        }

        /// <summary>
        /// Rebinds the style list and selects the current style in IsoStylesCombobox; the bounds
        /// check covers an index outside the items the binding has produced.
        /// </summary>
        public void InitIsoTypeComboBox()
        {
            var availableIsoTypes = IsometricPaths.FetchIsoStyleItems(out var isoStyleIndex);
            this.IsometricTabUserDataContent.AvailableIsoTypes = new System.Collections.ObjectModel.ObservableCollection<AvailableIsoType>(availableIsoTypes);

            if (availableIsoTypes == null)
            {
                return;
            }

            // The IsoStylesCombobox has been bound.
            if (IsoStylesCombobox.Items.Count > isoStyleIndex && isoStyleIndex >= 0)
            {
                IsoStylesCombobox.SelectedIndex = isoStyleIndex;
            }
        }

        /// <summary>
        /// Selects the first theme if none is chosen, records the tab index, sets the header
        /// visibility and refreshes the page.
        /// </summary>
        private void IsometricConfiguratorTabCtrl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            /// Unbelivedable bug...
            /// https://stackoverflow.com/questions/3072945/wpf-selection-changed-event-happens-twice-there-is-a-fix-but-couldnt-understand
            if (!(sender is TabControl) || sender != e.OriginalSource)
            {
                return;
            }

            // If combobox not selected, if no theme, force selceted the first one.
            if (themeCombobox.SelectedItem == null)
            {
                // Index 0 is the default theme.
                themeCombobox.SelectedIndex = 0;
            }

            var tab = sender as TabControl;
            m_currentTabIndex = tab.SelectedIndex;

            UpdateThemePanelVisibility(tab);

            Refresh();
        }

        /// <summary>
        /// The header is hidden for the annotation and theme tab controls and shown for the
        /// dimension tab control or any other name.
        /// </summary>
        private void UpdateThemePanelVisibility(TabControl tab)
        {
            switch (tab.Name)
            {
                case nameof(IsometricAnnotationTabCtrl):
                case nameof(IsometricThemeTabCtrl):
                    HeaderVisibility = Visibility.Collapsed;
                    break;
                case nameof(IsometricDimensionTabCtrl):
                default:
                    HeaderVisibility = Visibility.Visible;
                    break;
            }
        }

        public IsometricTabUserDataContent IsometricTabUserDataContent
        {
            get { return (IsometricTabUserDataContent)GetValue(IsometricTabUserDataContentProperty); }
            set { SetValue(IsometricTabUserDataContentProperty, value); }
        }

        public Visibility ShowDimensionTab
        {
            get { return (Visibility)GetValue(ShowDimensionTabProperty); }
            set { SetValue(ShowDimensionTabProperty, value); }
        }

        public Visibility ShowThemeTab
        {
            get { return (Visibility)GetValue(ShowThemeTabProperty); }
            set { SetValue(ShowThemeTabProperty, value); }
        }

        public Visibility ShowAnnotationTab
        {
            get { return (Visibility)GetValue(ShowAnnotationTabProperty); }
            set { SetValue(ShowAnnotationTabProperty, value); }
        }

        public Visibility HeaderVisibility
        {
            get { return (Visibility)GetValue(HeaderVisibilityProperty); }
            set { SetValue(HeaderVisibilityProperty, value); }
        }

        public int LastThemeTabIndex
        {
            get { return (int)GetValue(LastThemeTabIndexProperty); }
            set { SetValue(LastThemeTabIndexProperty, value); }
        }

        public int LastDimensionIndex
        {
            get { return (int)GetValue(LastDimensionIndexProperty); }
            set { SetValue(LastDimensionIndexProperty, value); }
        }

        public int LastAnnotationIndex
        {
            get { return (int)GetValue(LastAnnotationIndexProperty); }
            set { SetValue(LastAnnotationIndexProperty, value); }
        }

        /// <summary>
        /// Saves pending edits, loads the chosen style, resets the theme to the style's default,
        /// updates the connections tab and refreshes the page.
        /// </summary>
        private void IsoStylesCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var availableType = IsoStylesCombobox.SelectedItem as AvailableIsoType;
            if (availableType == null)
            {
                return;
            }

            if (e.RemovedItems.Count != 0)
            {
                // Try to save the current settings before doing any currnet io settings. 
                SaveIsoSettings(false);
            }

            // Loading replaces the shared current style settings that every later step reads.
            PnPIsoSettingsAccess.Load(availableType.IsoStyleName);

            var (themes, overrideThemes, branchThemes) = PrepareThemeComboboxSource();
            if (themes != null && themes.Count > 0)
            {
                this.IsometricTabUserDataContent.DimensionThemes = themes;
                // Selecting index 0 picks the default theme of the newly loaded style.
                themeCombobox.SelectedItem = themes[0];
            }

            // Gray out Annotation Connections tab for spool drawing styles
            if (this.IsometricTabUserDataContent.Tabs.FirstOrDefault(c => c is ProjectSetup.IsometricAnnotationConnections) is ProjectSetup.IsometricAnnotationConnections connectionTab)
            {
                // The connections tab, and its data source flag, are disabled when the chosen
                // style is a spool drawing style and enabled again otherwise.
                connectionTab.IsEnabled = !availableType.IsSpoolDwg;
                if (connectionTab.DataContext is ProjectSetup.AnnotationConnectionsDataSource connectionsDatasource)
                {
                    connectionsDatasource.IsAnnotationEnabled = connectionTab.IsEnabled;
                }
            }

            // Refresh runs last so the page reflects the new style and theme.
            Refresh();
        }

        /// <summary>
        /// Sends the update to the page kind fixed in the constructor.
        /// </summary>
        public void Refresh()
        {
            if (m_tabType == IsometricTabTypes.Dimensions)
            {
                UpdateDimensionStyleUI();
            }
            else if (m_tabType == IsometricTabTypes.Themes)
            {
                UpdateThemeUI();
            }
            else if (m_tabType == IsometricTabTypes.Annotations)
            {
                UpdateAnnotationUI();
            }
        }

        /// <summary>
        /// Like AddButton_Click, but the modal dialog has no explicit owner handle, and the style
        /// combo is refreshed through InitIsoTypeComboBox. Afterwards the default annotation
        /// setting for the new style is fetched or created from the style it was based on.
        /// </summary>
        private void addStyle_button_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectSetup.PnP3dUtils.TaskDialogResult.OK == ProjectSetup.PnP3dUtils.SaveChangesToIsoStyleTaskDlg())
            {
                var createNewIsoTypeForm = new CreateNewIsoType();
                var result = Application.ShowModalDialog(createNewIsoTypeForm);

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    var name = createNewIsoTypeForm.GetNewIsoType();
                    PnPIsoSettingsAccess.Load(name);

                    InitIsoTypeComboBox();
                    ProjectSetup.DefaultNewAnnotationStyleSetting.GetOrCreateCachedDefaultSetting(name, createNewIsoTypeForm.Basedtype);
                }
            }
        }
    }
}
