/*
 * WPF control for viewing and editing isometric theme settings. InitialData turns each IsoConfig
 * into a ThemeData entry keyed by config name and stores the set through Themedata, which also
 * fills the list's EnableThemes collection. Selecting a theme in listView builds a fresh set of
 * DisplaySetting rows in Settings_dataGrid whose UpdateActions write edits into that shared
 * ThemeData, and for some themes straight into PnPIsoSettingsAccess.IsoSettingsInteractor. The
 * selection then becomes CurrentThemeData and its filter is rendered into PipingDetails. Save
 * later copies the ThemeData values back onto configs fetched from the interactor.
 * IsometricThemesDataContent, IsoTypeSettings and ClientIsoSettings have to be set, and
 * InitialData called, before the handlers run, because they index m_themeData by name and search
 * m_isoconfigs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dIsoDbx;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.PnPIsoCore;
using Autodesk.ProcessPower.PnPUtilMgd;
using Autodesk.ProcessPower.ProjectManager;
using Local_Resources = Autodesk.ProcessPower.Representation.Properties.Resources;
using System.Windows.Controls.Primitives;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.P3dObjects;
using Autodesk.ProcessPower.PnPCommonUIMgd;
using Autodesk.ProcessPower.PnPDataObjects;
using Autodesk.ProcessPower.PnPHIGControls;
using Autodesk.ProcessPower.Representation.Iso.Config;
using Thickness = System.Windows.Thickness;
using Dispatcher = System.Windows.Threading.Dispatcher;
using PropertyMetadata = System.Windows.PropertyMetadata;
using Exception = System.Exception;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsometricThemesUserCtrl : UserControl, INotifyPropertyChanged
    {

        #region xaml dependencyproperties
        /// <summary>
        /// Dependency properties let the XAML bind to these values. The visibility flags start
        /// Collapsed, except ShowUpRightButtonTextBlocK, which starts Visible.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register("DisplayName", typeof(string), typeof(IsometricThemesUserCtrl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsometricThemesDataContentProperty = DependencyProperty.Register("IsometricThemesDataContent", typeof(IsometricThemesDataContent), typeof(IsometricThemesUserCtrl), new PropertyMetadata(null));

        public static readonly DependencyProperty EnableTreeViewRootProperty = DependencyProperty.Register("EnableTreeViewRoot", typeof(List<EnableTreeViewRoot>), typeof(IsometricThemesUserCtrl), new PropertyMetadata(null));

        public static readonly DependencyProperty OverrideThemesProperty = DependencyProperty.Register("OverrideThemes", typeof(HashSet<string> ), typeof(IsometricThemesUserCtrl), new PropertyMetadata(null));

        public static readonly DependencyProperty CurrentThemeDataProperty = DependencyProperty.Register("CurrentThemeData", typeof(ThemeData), typeof(IsometricThemesUserCtrl), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowPipingDetailsProperty = DependencyProperty.Register("ShowPipingDetails", typeof(Visibility), typeof(IsometricThemesUserCtrl), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// The registered name "ShowDefaultPiping" differs from the field name, so bindings use the
        /// CLR wrapper's name, ShowDefaultPiping.
        /// </summary>
        public static readonly DependencyProperty ShowDefaultPipingUIProperty = DependencyProperty.Register("ShowDefaultPiping", typeof(Visibility), typeof(IsometricThemesUserCtrl), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Registered as "ShowOverrideAndBranchPiping" to match its CLR wrapper, not the field
        /// name.
        /// </summary>
        public static readonly DependencyProperty ShowOverrideAndBranchProperty = DependencyProperty.Register("ShowOverrideAndBranchPiping", typeof(Visibility), typeof(IsometricThemesUserCtrl), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty ShowUpRightButtonTextBlocKProperty = DependencyProperty.Register("ShowUpRightButtonTextBlocK", typeof(Visibility), typeof(IsometricThemesUserCtrl), new PropertyMetadata(Visibility.Visible));
        #endregion

        /// <summary>
        /// Theme edits keyed by IsoConfig name and shared by the selection handler, Save and
        /// DefaultPiping_IsVisibleChanged. Lookups use the dictionary's default, case-sensitive
        /// comparer, while the name checks elsewhere ignore case.
        /// </summary>
        private Dictionary<string, ThemeData> m_themeData = new ();
        /// <summary>
        /// The configs passed to InitialData, stored as given and enumerated again on every name
        /// search. They stay null until InitialData runs.
        /// </summary>
        private IEnumerable<IsoConfig> m_isoconfigs;

        /// <summary>
        /// InitializeComponent has to come first so the XAML resources exist when SetLocalFont
        /// looks them up and replaces one.
        /// </summary>
        public IsometricThemesUserCtrl()
        {
            InitializeComponent();
            SetLocalFont();
        }

        /// <summary>
        /// Only when the product UI language is zh-CN (any case) is the FontFamilyToLocalize
        /// resource replaced, and only if a ChineseFontFamily resource can be found. Otherwise the
        /// XAML default stays.
        /// </summary>
        public void SetLocalFont()
        {
            if (RegUtils.ProductUILanguage.Equals("zh-CN", System.StringComparison.InvariantCultureIgnoreCase))
            {

                FontFamily chineseFontFamily = this.TryFindResource("ChineseFontFamily") as FontFamily;

                if (chineseFontFamily != null)
                {
                    Resources["FontFamilyToLocalize"] = chineseFontFamily;
                }
            }
        }

        /// <summary>
        /// Builds one ThemeData per config and replaces the whole Themedata dictionary.
        /// isNotDefault is copied unchanged into every entry.
        /// </summary>
        public void InitialData(IEnumerable<IsoConfig> isoConfigs, bool isNotDefault = true)
        {
            m_isoconfigs = isoConfigs;

            var data = isoConfigs.Select(c =>
            {
                // The as-casts yield null for any other config type, so the type-specific fields
                // below fall back to null, 0 or false.
                var fitting = c as IsoFittingToFittingConfig;
                var ventDrain = c as IsoVentAndDrainConfig;

                // SymbolScale falls back to the current default theme's scale when the config has
                // no Symbols or its Scale is 0. For example, Scale 0 gives the default theme's
                // scale, while 1.5 is kept. StartsWith and EndsWith come from the fitting config
                // first, then the vent/drain config. Contains, NotContains and the max counts
                // exist only for vent/drain, ContainsOnly only for fitting, and IsFitting2Fittion
                // is true only for a fitting config.
                ThemeData themedata = new ThemeData
                {
                    PnPIsoTypeSettings = IsoTypeSettings,
                    IsoConfigName = c.Name,
                    IsNotDefault = isNotDefault,
                    Enabled = c.Enabled,            
                    Filter = c.Filter,
                    SymbolScale = (c.Symbols != null && c.Symbols.Scale != 0) ? c.Symbols.Scale : PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Symbols.Scale,
                    AnnotationEnabled = c.Annotations?.Enabled ?? false,
                    DimensionEnabled = c.Dimensions?.Enabled ?? false,
                    ReportEnabled = c?.Reporting ?? false,
                    StartsWith = fitting?.StartsWith.Filter ?? ventDrain?.StartsWith.Filter,
                    EndsWith = fitting?.EndsWith.Filter ?? ventDrain?.EndsWith.Filter,
                    Contains = ventDrain?.Contains.Filter,
                    ContainsOnly = fitting?.ContainsOnly.Filter,
                    NotContains = ventDrain?.DoesNotContain.Filter,
                    MaxNumberComponents = ventDrain?.MaxComponentCount ?? 0,
                    MaxNumberPipes = ventDrain?.MaxPipeCount ?? 0,
                    IsFitting2Fittion=fitting != null,
                    Initialized = true,
                };

                return themedata;
            });

            // ToDictionary runs the deferred Select once. A duplicate config name throws
            // ArgumentException. Assigning through the property setter also refreshes the list and
            // raises PropertyChanged.
            Themedata = data.ToDictionary(c => c.IsoConfigName, c => c);

        }

        /// <summary>
        /// ThemeData is a reference type, so EnableThemes and this dictionary hold the same
        /// objects, and an edit made through either is seen by both.
        /// </summary>
        public Dictionary<string, ThemeData> Themedata
        {
            get => m_themeData;
            set
            {
                // If IsometricThemesDataContent is still null here, EnableThemes is not refreshed.
                // The content therefore has to be assigned before InitialData is called.
                m_themeData = value;
                // The theme list shows these entries (its ItemsSource is the content's EnableThemes).
                if (IsometricThemesDataContent != null)
                    IsometricThemesDataContent.EnableThemes = new System.Collections.ObjectModel.ObservableCollection<ThemeData>(value.Values);
                // CallerMemberName makes the reported property name "Themedata".
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Each IsoType will have a unique IsoTypeSettings
        /// </summary>
        public PnPIsoTypeSettings IsoTypeSettings { get; set; }

        /// <summary>
        /// Store the iso settings between starting to the end
        /// </summary>
        public PnPClientIsoSettings ClientIsoSettings { get; set; }

        public string DisplayName
        {
            get => (string)GetValue(DisplayNameProperty);
            set => SetValue(DisplayNameProperty, value);
        }

        /// <summary>
        /// Its Type decides which saved list index the selection handler persists, and the
        /// Themedata setter fills its EnableThemes.
        /// </summary>
        public IsometricThemesDataContent IsometricThemesDataContent
        {
            get => (IsometricThemesDataContent)GetValue(IsometricThemesDataContentProperty);
            set => SetValue(IsometricThemesDataContentProperty, value);
        }

        public List<EnableTreeViewRoot> EnableTreeViewRoot
        {
            get => (List<EnableTreeViewRoot>)GetValue(EnableTreeViewRootProperty);
            set => SetValue(EnableTreeViewRootProperty, value);
        }

        public HashSet<string> OverrideThemes
        {
            get => (HashSet<string>)GetValue(OverrideThemesProperty);
            set => SetValue(OverrideThemesProperty, value);
        }

        /// <summary>
        /// Set by the selection handler after the rows are built, then read by
        /// UpdateFilterAttributes and the dimension checkbox handler.
        /// </summary>
        public ThemeData CurrentThemeData
        {
            get => (ThemeData)GetValue(CurrentThemeDataProperty);
            set => SetValue(CurrentThemeDataProperty, value);
        }

        /// <summary>
        /// The selection handler first sets this to Visible. UpdateFilterAttributes then collapses
        /// it when no filter text was produced.
        /// </summary>
        public Visibility ShowPipingDetails
        {
            get => (Visibility)GetValue(ShowPipingDetailsProperty);
            set => SetValue(ShowPipingDetailsProperty, value);
        }

        public Visibility ShowDefaultPiping
        {
            get => (Visibility)GetValue(ShowDefaultPipingUIProperty);
            set => SetValue(ShowDefaultPipingUIProperty, value);
        }

        public Visibility ShowOverrideAndBranchPiping
        {
            get => (Visibility)GetValue(ShowOverrideAndBranchProperty);
            set => SetValue(ShowOverrideAndBranchProperty, value);
        }

        public Visibility ShowUpRightButtonTextBlocK
        {
            get => (Visibility)GetValue(ShowUpRightButtonTextBlocKProperty);
            set => SetValue(ShowUpRightButtonTextBlocKProperty, value);
        }

        /// <summary>
        /// Returns the display strings of picklist sizes in the range (0, limit], where the limit
        /// depends on the Piping project's units. strCurrent receives the display string of the
        /// size exactly equal to valueCurrent, or stays empty if none matches. The HashSet drops
        /// duplicate display strings.
        /// </summary>
        HashSet<string> GetAvailableSizeForSmallBorePipeing(double valueCurrent, out string strCurrent)
        {
            HashSet<string> datas = new();
            strCurrent = string.Empty;
            // With no Piping project or no NominalDiameters picklist, the result is an empty set
            // and strCurrent stays empty.
            var sizes = GetPickListValuesForColumn("NominalDiameters");
            if (sizes == null)
            {
                return datas;
            }
            // For any other unit type the limit stays 0, and no size can satisfy both > 0 and <=
            // 0, so the result is empty.
            double sizelimit = 0;
            string sizeType = NominalDiameter.Imperial;
            // The as-cast gives null when the Piping part is not a PipingProject, and the unit
            // checks below are then skipped.
            PipingProject projectPart = PlantApplication.ProjectPart("Piping") as PipingProject;
            if (projectPart != null)
            {
                if (projectPart.ProjectUnitsType == ProjectUnitsType.IMPERIAL)
                {
                    sizeType = NominalDiameter.Imperial;
                    sizelimit = 2;
                }
                else if (projectPart.ProjectUnitsType == ProjectUnitsType.METRIC)
                {
                    sizeType = NominalDiameter.Metric;
                    sizelimit = 50;
                }
                else if (projectPart.ProjectUnitsType == ProjectUnitsType.METRIC_INCHES)
                {
                    sizeType = NominalDiameter.Metric;
                    sizelimit = 2;
                }
            }

            foreach (var item in sizes)
            {
                // Each picklist value gets the unit suffix appended so it can be parsed as a
                // nominal-diameter display string.
                string content = item + sizeType;
                NominalDiameter noD = NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, content);
                if (projectPart.ProjectUnitsType == ProjectUnitsType.METRIC_INCHES)
                {
                    // For metric-inches projects the value is parsed as metric, then swapped for
                    // its alternative nominal diameter, and the limit of 2 is applied to that
                    // alternative value.
                    noD = noD.GetAlternativeND(NominalDiameterMap.DefaultMap);
                }
                // Example for an imperial project: an entry that parses to 2 is kept, one that
                // parses to 3 is dropped, and one that parses to 0 is dropped by the > 0 test.
                if (noD.Value <= sizelimit && noD.Value > 0)
                {
                    datas.Add(noD.ToDisplayString(NominalDiameterMap.DefaultMap));
                    if (noD.Value.Equals(valueCurrent))
                    {
                        strCurrent = noD.ToDisplayString(NominalDiameterMap.DefaultMap);
                    }
                };
            }
            return datas;
        }

        /// <summary>
        /// Returns null when there is no Piping project or no picklist of that name. Otherwise it
        /// returns a lazy sequence of the item values, which callers enumerate themselves.
        /// </summary>
        IEnumerable<string> GetPickListValuesForColumn(string pickListName)
        {
            Autodesk.ProcessPower.ProjectManager.Project project = PlantApplication.ProjectPart("Piping");
            if (project == null)
            {
                return null;
            }
            var picklists= project.Picklists;
            if (!picklists.Contains(pickListName))
            {
                return null;
            }
            return picklists[pickListName].Select(c => c.Value);
        }

        /// <summary>
        /// Reacts only to the first newly added item, and ignores anything that isn't a ThemeData.
        /// </summary>
        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            ThemeData newSelectItem = e.AddedItems[0] as ThemeData;

            if (newSelectItem == null)
            {
                return;
            }

            //save selection
            if (this.IsometricThemesDataContent.Type == ThemeUIType.Branch)
            {
                // The selected index is stored and saved right away, under a separate setting for
                // Branch and for Override lists. Other list types store nothing.
                ProjectManagerSettings.Default.LastDimensionBranchSelectedIndex = listView.SelectedIndex; ;
                ProjectManagerSettings.Default.Save();
            }
            else if (this.IsometricThemesDataContent.Type == ThemeUIType.Override)
            {
                ProjectManagerSettings.Default.LastDimensionOverrideSelectedIndex = listView.SelectedIndex;
                ProjectManagerSettings.Default.Save();
            }  

            ShowPipingDetails = Visibility.Visible;
            string selectedName = newSelectItem.IsoConfigName;
            // Shared symbol-scale editor used by every theme below. A value that fails to parse
            // stays 0, so "abc", "0" and "-1" all show the invalid-entry dialog and throw instead
            // of storing a value. "0.5" stores 0.5. selectedName is captured, so each edit writes
            // to the theme selected when the rows were built.
            Action<object> action = new((newValue) =>
            {
                double scale=0;
                try
                {
                    scale = Convert.ToDouble(newValue.ToString());
                }
                catch { }

                if(scale <= 0)
                {
                    TaskDialogs.ShowInvalidEntry(null);
                    throw new Exception();
                }

                this.m_themeData[selectedName].SymbolScale = scale;
            });
            // For Small Bore Piping
            if (string.Compare(selectedName, "Small Bore Piping", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The interactor's current small-bore size picks the initial choice, unless this
                // theme already has a ConnectionSize from an earlier edit, which takes precedence.
                ThemeData themeData = this.m_themeData[selectedName];
                HashSet<string> sizes=GetAvailableSizeForSmallBorePipeing(PnPIsoSettingsAccess.IsoSettingsInteractor.GetSmallBoreSize(), out string strSize);
                strSize = string.IsNullOrEmpty(themeData.ConnectionSize) ? strSize : themeData.ConnectionSize;
                themeData.ConnectionSize = strSize;
                   
                // Each selection replaces the grid's Content with a new list of rows, so old rows
                // and their actions are dropped.
                Settings_dataGrid.Content = new List<DisplaySetting>()
                {
                new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_SymbolScale, Value = themeData.SymbolScale, UpdateAction = action },
                new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_Smallbore_Sizes, Value =strSize, Source= sizes,UpdateAction = (newValue) =>
                {
                        string sizeText= newValue.ToString();

                        NominalDiameter noD=NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, sizeText);
                        // The chosen size is sent to the interactor immediately as a number
                        // string, not during Save. The filter details are then redrawn, because
                        // they show ConnectionSize.
                        PnPIsoSettingsAccess.IsoSettingsInteractor.SetSmallBoreSize(noD.Value.ToString("G29"));
                        themeData.ConnectionSize = sizeText;
                        UpdateFilterAttributes();
                    }
                } 
                    };
            }
            // For Existing Piping
            else if (string.Compare(selectedName, "Existing Piping", StringComparison.OrdinalIgnoreCase) == 0)
            {
                ThemeData themeData = this.m_themeData[selectedName];

                Autodesk.ProcessPower.ProjectManager.Project project = PlantApplication.ProjectPart("Piping");
                // Pairs of (picklist value, display text), using the value when the description is
                // empty. The query is deferred and rereads the picklist each time it is
                // enumerated.
                var status = project.Picklists["Status"].Select(c => new Tuple<string, string>(c.Value, string.IsNullOrEmpty(c.Description) ? c.Value : c.Description));
                string currentStatus = ClientIsoSettings.CustomExistingStatus;

                //find display name 'Existing'
                string locValue = string.Empty;
                // Looks up the localized display text for the Existing status, and falls back to
                // "Existing" when no localized string is found.
                if (!project.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.PHID_AppBrandedProductNames, "Status", "Existing", ref locValue))
                {
                    locValue = "Existing";
                }
                string existValue = "Existing";
                // The status whose display text matches that localized name supplies the stored
                // value used as the default. If none matches, the default stays "Existing".
                var t=status.FirstOrDefault(c => string.Compare(locValue, c.Item2, StringComparison.OrdinalIgnoreCase) == 0);
                if (t != null)
                {
                    existValue = t.Item1;
                }
                // The choices shown to the user are every display text, with the Existing one
                // replaced by an empty string, sorted. Choosing the empty entry means "use the
                // default Existing status".
                var ss = status.Select(c =>
                {
                    return string.Compare(c.Item2, locValue, StringComparison.OrdinalIgnoreCase) == 0 ? string.Empty : c.Item2;
                })?.OrderBy(c => c);

                // The saved custom status, stored as a picklist value, is mapped back to its
                // display text. An unknown or empty value shows as an empty selection.
                t = status.FirstOrDefault(c => string.Compare(currentStatus, c.Item1, StringComparison.OrdinalIgnoreCase) == 0);

                if (t == null)
                {
                    themeData.ExistingStatus = string.Empty;
                }
                else
                {
                    themeData.ExistingStatus = t.Item2;
                }

                Settings_dataGrid.Content = new List<DisplaySetting>()
                {
                new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_SymbolScale, Value = themeData.SymbolScale, UpdateAction = action },
                new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_Existing_Piping, Value = themeData.ExistingStatus, Source=ss, UpdateAction = (newValue) =>
                    {
                        var newDisplay= newValue.ToString();
                        // Example: with statuses (New, "New") and (Ex, "Existing"), choosing "New"
                        // sends "New" to the interactor and stores "New" as the custom status.
                        // Choosing the empty entry sends "Ex" and stores an empty custom status.
                        string newStatus = string.IsNullOrEmpty(newDisplay)? string.Empty : status.FirstOrDefault(c => string.Compare(newDisplay, c.Item2, StringComparison.OrdinalIgnoreCase) == 0).Item1;
                        PnPIsoSettingsAccess.IsoSettingsInteractor.ExistingForAnotherStatus = string.IsNullOrEmpty(newStatus)? existValue: newStatus;
                        themeData.ExistingStatus = newDisplay;
                        ClientIsoSettings.CustomExistingStatus= newStatus;
                        this.UpdateFilterAttributes();
                    }  }
                };
            }
            // For Fitting to Fitting Piping
            else if (string.Compare(selectedName, "FittingToFitting", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The original config is searched by name ignoring case. If it is missing or not a
                // fitting config, the handler returns early, leaving the previous grid rows and
                // CurrentThemeData in place.
                IsoFittingToFittingConfig origFittingToFittingConfig = m_isoconfigs.FirstOrDefault(c => string.Compare(c.Name, selectedName, StringComparison.OrdinalIgnoreCase) == 0)
                    as IsoFittingToFittingConfig;
                if (origFittingToFittingConfig == null)
                {
                    return;
                }

                ThemeData themeData = this.m_themeData[selectedName];
                // The flag is reloaded from the original config every time this theme is selected.
                // The row's UpdateAction then unboxes the new value, so it must be a bool.
                themeData.ElbowTeeMakeupDimensionEnabled = origFittingToFittingConfig.ElbowTeeMakeupDimensionEnabled;
                Settings_dataGrid.Content = new List<DisplaySetting>()
                {
                    new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_SymbolScale, Value = themeData.SymbolScale, UpdateAction = action },
                    new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_Dimension_ElbowAndTee_MakeUp, Value = themeData.ElbowTeeMakeupDimensionEnabled,
                    UpdateAction = newValue => themeData.ElbowTeeMakeupDimensionEnabled = (bool)newValue }
                };
            }
            // For Vent/Drain Piping 
            else if (string.Compare(selectedName, "Vent/Drain Piping", StringComparison.OrdinalIgnoreCase) == 0)
            {
                IsoVentAndDrainConfig isoVentAndDrainConfig = m_isoconfigs.FirstOrDefault(c => string.Compare(c.Name, selectedName, StringComparison.OrdinalIgnoreCase) == 0)
                    as IsoVentAndDrainConfig;
                if (isoVentAndDrainConfig == null)
                {
                    return;
                }

                ThemeData themeData = this.m_themeData[selectedName];
                // The max counts are reloaded from the config on each selection. Their rows are
                // shown disabled, and their actions unbox to int.
                themeData.MaxNumberComponents = isoVentAndDrainConfig.MaxComponentCount;
                themeData.MaxNumberPipes = isoVentAndDrainConfig.MaxPipeCount;
                Settings_dataGrid.Content = new List<DisplaySetting>()
                {
                    new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_SymbolScale, Value = themeData.SymbolScale, UpdateAction = action },
                    new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_Max_Number_Components, Value = themeData.MaxNumberComponents,IsEnabled=false,
                    UpdateAction = newValue => themeData.MaxNumberComponents = (int)newValue },
                    new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_Max_Number_Pipes, Value = themeData.MaxNumberPipes,IsEnabled=false,
                    UpdateAction = newValue => themeData.MaxNumberPipes = (int)newValue }
                };
            }
            // For Offline Instrument Connection 
            else if (string.Compare(selectedName, "Offline Instrument Connection", StringComparison.OrdinalIgnoreCase) == 0)
            {
                IsoVentAndDrainConfig isoVentAndDrainConfig = m_isoconfigs.FirstOrDefault(c => string.Compare(c.Name, selectedName, StringComparison.OrdinalIgnoreCase) == 0)
                    as IsoVentAndDrainConfig;
                if (isoVentAndDrainConfig == null)
                {
                    return;
                }

                ThemeData themeData = this.m_themeData[selectedName];
                // Same handling as Vent/Drain Piping: counts copied from the vent/drain config and
                // shown as disabled rows.
                themeData.MaxNumberComponents = isoVentAndDrainConfig.MaxComponentCount;
                themeData.MaxNumberPipes = isoVentAndDrainConfig.MaxPipeCount;
                Settings_dataGrid.Content = new List<DisplaySetting>()
                {
                    new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_SymbolScale, Value = themeData.SymbolScale, UpdateAction = action },
                    new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_Max_Number_Components, Value = themeData.MaxNumberComponents,IsEnabled=false,
                    UpdateAction = newValue => themeData.MaxNumberComponents = (int)newValue },
                    new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_Max_Number_Pipes, Value = themeData.MaxNumberPipes,IsEnabled =false,
                    UpdateAction = newValue => themeData.MaxNumberPipes = (int)newValue }
                };
            }

            // For Continuation/Connection Piping
            else if (string.Compare(selectedName, "Continuation/Connection Piping", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Continuation/Connection Piping and every unnamed theme below get only the
                // symbol-scale row.
                ThemeData themeData = this.m_themeData[selectedName];

                Settings_dataGrid.Content = new List<DisplaySetting>()
                {
                    new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_SymbolScale, Value = themeData.SymbolScale, UpdateAction = action }
                };
            }
            else
            {
                ThemeData themeData = this.m_themeData[selectedName];

                Settings_dataGrid.Content = new List<DisplaySetting>()
                {
                    new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_SymbolScale, Value = themeData.SymbolScale, UpdateAction = action }
                };
            }

            // Set after the rows are built so that UpdateFilterAttributes renders this theme's
            // filter.
            CurrentThemeData = this.m_themeData[selectedName];

            UpdateFilterAttributes();
        }

        /// <summary>
        /// Rebuilds PipingDetails from CurrentThemeData.Filter: a bold component heading, then one
        /// paragraph per comma-separated value of each property. Isometric_Filter_Or text goes
        /// between properties and Isometric_Filter_And text between values of one property. Nothing
        /// is rendered when the parsed component is empty.
        /// </summary>
        private void UpdateFilterAttributes()
        {
            //clear all TextBlock Content
            PipingDetails.Blocks.Clear();

            // With no current theme the details stay cleared, and the visibility is left as it
            // was.
            if (CurrentThemeData == null)
            {
                return;
            }

            var results = PnP3dUtils.ParseCompsAndProps(CurrentThemeData.Filter);
            string comp = results.Item1;
            var keyValues = results.Item2;


            if (!string.IsNullOrEmpty(comp))
            {
                Paragraph parafirst = new Paragraph();
                // The heading is indented 10 while NewParagraph rows are indented 20, so the
                // values appear nested under the component.
                parafirst.Margin = new Thickness(10, 0, 0, 2);

                parafirst.Inlines.Add(new System.Windows.Documents.Bold(new Run(comp) { FontSize = 12, FontFamily = new FontFamily("/Fonts/#Artifakt Element Bold") }));
                this.PipingDetails.Blocks.Add(parafirst);

                for (int i = 0; i < keyValues.Count; i++)
                {
                    if (i != 0)
                    {
                        this.PipingDetails.Blocks.Add(NewParagraph(Local_Resources.Isometric_Filter_Or));
                    }

                    var ele = keyValues.ElementAt(i);
                    var vues = ele.Value.Split(',');

                    PnPPicklist theList = null;
                    // When a property is also a picklist name, its items are used below to show
                    // descriptions instead of raw values.
                    Autodesk.ProcessPower.ProjectManager.Project project = PlantApplication.ProjectPart("Piping");
                    if (project.Picklists.Contains(ele.Key))
                    {
                        theList = project.Picklists[ele.Key];
                    }

                    for (int j = 0; j < vues.Length; j++)
                    {
                        if (j != 0)
                        {
                            this.PipingDetails.Blocks.Add(NewParagraph(Local_Resources.Isometric_Filter_And));
                        }

                        Paragraph paratext = NewParagraph();
                        paratext.Inlines.Add(new Run(ele.Key + ": ") { FontSize = 12, FontFamily = new FontFamily("/Fonts/#Artifakt Element Bold") });

                        string attrName = vues[j];

                        if (string.Compare(ele.Key, "ConnectionSize", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Expects at least two space-separated tokens, with the size in the
                            // second. For example, "<= 2" becomes ["<=", "2"], the "2" is turned
                            // into its display size, and the tokens are joined again with single
                            // spaces.
                            string[] strings = attrName.Trim().Split(' ');
                            string strTemp = PnP3dUtils.ToDisplayNominalSize(strings[1]);
                            // The theme's chosen ConnectionSize replaces the converted size,
                            // unless the conversion produced "Undefined Size".
                            if(!string.IsNullOrEmpty( CurrentThemeData.ConnectionSize)&& string.Compare(strTemp, "Undefined Size", StringComparison.Ordinal) != 0)
                            {
                                strTemp = CurrentThemeData.ConnectionSize;
                            }

                            if (!string.IsNullOrEmpty(strTemp) && string.Compare(strTemp, "Undefined Size", StringComparison.Ordinal) != 0)
                            {
                                strings[1] = strTemp;
                            }
                            attrName = strings.Aggregate((a, b) => a+" "+ b);

                        }
                        else if (theList != null && theList.Contains(attrName.Trim()))
                        {
                            // A picklist value with a non-empty description is shown as that
                            // description, with a leading space. Otherwise the raw value stays.
                            var listItem = theList[attrName.Trim()];

                            if (!string.IsNullOrEmpty(listItem.Description))
                            {
                                attrName = " " + listItem.Description;
                            }
                        }

                        paratext.Inlines.Add(new System.Windows.Documents.Bold(new Run(attrName) { FontSize = 12, FontFamily = new FontFamily("/Fonts/#Artifakt Element Bold") }));
                        this.PipingDetails.Blocks.Add(paratext);
                    }

                }
            }

            // If there is nothing in Piping Criteria then hide "Piping Details" box
            ShowPipingDetails = PipingDetails.Blocks.Count() == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// With no text it returns an empty indented paragraph for the caller to fill with runs.
        /// Otherwise it returns a paragraph holding the text.
        /// </summary>
        private Paragraph NewParagraph(string text = "")
        {
            if (!string.IsNullOrEmpty(text))
            {
                return new Paragraph(new Run(text))
                {
                    Margin = new Thickness(20, 0, 0, 2)
                };
            }
            else
            {
                return new Paragraph()
                {
                    Margin = new Thickness(20, 0, 0, 2)
                };
            }
        }

        /// <summary>
        /// Marks the iso style as modified on every call, even when nothing changed. It then writes
        /// each entry in m_themeData onto the config the interactor fetches by that name, and skips
        /// names it cannot fetch.
        /// </summary>
        public void Save()
        {
            PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleModified = true;

            foreach (var item in this.m_themeData)
            {
                var name = item.Key;
                var data = item.Value;

                IsoConfig origConfig = PnPIsoSettingsAccess.IsoSettingsInteractor.FetchTheme(name, false);
                if (origConfig != null)
                {
                    origConfig.Enabled = data.Enabled;
                    // A missing Symbols section is created by cloning the default theme's Symbols
                    // before the scale is set. ScaleSpecified is set as well.
                    if (data.SymbolScale != null)
                    {
                        if (origConfig.Symbols == null)
                        {
                            origConfig.Symbols = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Symbols.Clone();
                        }
                        origConfig.Symbols.Scale = data.SymbolScale.Value;
                        origConfig.Symbols.ScaleSpecified = true;
                    }
                    // Annotations are touched only when the enabled state differs from the config.
                    // A section is created only when it is needed to turn them on.
                    bool notfEnable = origConfig.Annotations?.Enabled ?? false;
                    if (notfEnable != data.AnnotationEnabled)
                    {
                        if (origConfig.Annotations == null)
                        {
                            origConfig.Annotations = new IsoAnnotationConfig();
                        }
                        origConfig.Annotations.Enabled = data.AnnotationEnabled;
                    }

                    // Reporting and ReportingSpecified are written for every fetched theme.
                    origConfig.Reporting = data.ReportEnabled;
                    origConfig.ReportingSpecified = true;


                    // Small Bore and Existing Piping need nothing here, because their edits were
                    // sent to the interactor at edit time. DimensionEnabled is not written here
                    // either; the checkbox handler sets it directly on the configs in
                    // m_isoconfigs.
                    if (string.Compare(name, "Small Bore Piping", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                    }
                    else if (string.Compare(name, "Existing Piping", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                    }
                    else if (string.Compare(name, "FittingToFitting", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        PnPIsoSettingsAccess.IsoSettingsInteractor.SetElbowTeeMakeupEnabled(name, data.ElbowTeeMakeupDimensionEnabled);
                    }
                    else if (string.Compare(name, "Vent/Drain Piping", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // A direct cast, so a config of another type under this name throws
                        // InvalidCastException.
                        IsoVentAndDrainConfig newConfig = (IsoVentAndDrainConfig)origConfig;
                        newConfig.MaxComponentCount = data.MaxNumberComponents;
                        newConfig.MaxPipeCount = data.MaxNumberPipes;
                    }
                    else if (string.Compare(name, "Offline Instrument Connection", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        IsoVentAndDrainConfig newConfig = (IsoVentAndDrainConfig)origConfig;
                        newConfig.MaxComponentCount = data.MaxNumberComponents;
                        newConfig.MaxPipeCount = data.MaxNumberPipes;
                    }
                }
            }
        }

        #region interface

        /// <summary>
        /// Runs only when the default-piping panel becomes visible. It shows a single symbol-scale
        /// row for the current default theme.
        /// </summary>
        private void DefaultPiping_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                IsoConfig defaultTheme = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme;
                // The default theme is added straight to m_themeData, bypassing the Themedata
                // setter, so it does not appear in EnableThemes. Save still writes it if the
                // interactor can fetch that name.
                if (!m_themeData.ContainsKey(defaultTheme.Name))
                {
                    m_themeData[defaultTheme.Name] = new ThemeData { SymbolScale = defaultTheme.Symbols.Scale };
                }

                var data = m_themeData[defaultTheme.Name];

                // Same validation as the selection handler's scale action: a value that doesn't
                // parse or is <= 0 shows the dialog and throws. A valid value goes into the
                // captured default-theme entry.
                Action<object> action = new((newValue) =>
                {
                    double scale = 0;
                    try
                    {
                        scale = Convert.ToDouble(newValue.ToString());
                    }
                    catch { }

                    if (scale <= 0)
                    {
                        TaskDialogs.ShowInvalidEntry(null);
                        throw new Exception();
                    }

                    data.SymbolScale = scale;
                });

                Settings_dataGrid.Content = new List<DisplaySetting>()
                {
                    new DisplaySetting() { DisplayName = Local_Resources.Isometric_Theme_SymbolScale, Value = data.SymbolScale, UpdateAction = action }
                };
            }
        }

        #region INotifyPropertyChanged impl

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed.
        /// </summary>
        public virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        /// <summary>
        /// Copies the current theme's DimensionEnabled onto the matching original config in
        /// m_isoconfigs, found by name ignoring case. The value is applied to the config's overall
        /// Dimensions flag and to every dimension type in it.
        /// </summary>
        private void ThemeEnablesDimensionCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentThemeData == null)
            {
                return;
            }

            // Click events routed from other sources are ignored, so only this checkbox's own
            // clicks apply the change.
            if (sender != ThemeEnablesDimensionCheckBox)
            {
                return;
            }

            bool enableDim = CurrentThemeData.DimensionEnabled;

            IsoConfig origConfig = m_isoconfigs.FirstOrDefault(c => string.Compare(c.Name, CurrentThemeData.IsoConfigName, StringComparison.OrdinalIgnoreCase) == 0);
            // A config without a Dimensions section is left untouched.
            if (origConfig != null && origConfig.Dimensions != null)
            {
                origConfig.Dimensions.Enabled = enableDim;
                foreach (var dimType in origConfig.Dimensions.DimensionTypes)
                {
                    dimType.Enabled = enableDim;
                } 
            }
        }
        #endregion
    }
}
