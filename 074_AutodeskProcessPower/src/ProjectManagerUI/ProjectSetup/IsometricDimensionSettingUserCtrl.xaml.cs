/*
 * Lets the user edit isometric dimension settings for a theme in a WPF panel. The themed
 * constructor and Refresh build three BindingLists of DisplaySetting rows and bind them to data
 * grids. They also fill the gasket combo box and the offset and stacking text boxes from
 * PnPIsoSettingsAccess.IsoSettingsInteractor. Each row's UpdateAction routes an edit to a Save
 * method, which writes the value back through the interactor and logs an IsoWayPoint. Most values
 * are read from the default theme and written to it and to every fitting-to-fitting theme.
 * Dimension types use the theme passed in, and continuations and reference dimensions go to every
 * theme.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.PnPHIGControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Interaction logic for IsometricDimensionSettingUserCtrl.xaml
    /// </summary>
    public partial class IsometricDimensionSettingUserCtrl : UserControl
    {
        public string DisplayName { get; set; }
        /// <summary>
        /// Theme whose dimension types are read and written, through FetchCurrentTheme; set by the
        /// themed constructor and by Refresh.
        /// </summary>
        string m_themeName;
        /// <summary>
        /// Evaluated once, when the instance is created; Refresh does not reassign it, so every
        /// default-theme read and write keeps using this name.
        /// </summary>
        string m_defaultThemeName = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Name;
        /// <summary>
        /// Set while the constructor or Refresh populates the controls, so the Save methods and the
        /// combo-box handler return early instead of writing the loaded values back; SaveTextHeight
        /// does not consult it.
        /// </summary>
        bool m_initializing;
        /// <summary>
        /// Text-height record for the current iso style: CheckText parses with its LUNITS and
        /// SaveTextHeight changes its Height.
        /// </summary>
        TextHeightInfo m_info;

        /// <summary>
        /// Row order is fixed: text height, continuations, hide last string, show reference; on
        /// imperial projects the inch cutoff row sits at index 1.
        /// </summary>
        BindingList<DisplaySetting> m_displayDataContext;
        /// <summary>
        /// Rows are Overall, String, Locating in that order; SaveDimensions and
        /// UpdateDimensionsImage read them by index 0, 1 and 2.
        /// </summary>
        BindingList<DisplaySetting> m_dimensionsDataContext;
        /// <summary>
        /// Index 0 is the show-indicator flag, index 1 the offset distance (enabled only while the
        /// indicator is on), index 2 the read-only block name.
        /// </summary>
        BindingList<DisplaySetting> m_gasketDimensioningDataContext;
        /// <summary>
        /// Text-height records cached by IsoStyleName; it outlives Refresh, so a style's height is
        /// read at most once per control unless the read fails.
        /// </summary>
        Dictionary<string, TextHeightInfo> m_textHeightInfoMap = new Dictionary<string, TextHeightInfo>();
        /// <summary>
        /// The two item sets differ only in the first entry's image; UpdateGasketDimensioningCombox
        /// picks one by the show-indicator flag.
        /// </summary>
        ObservableCollection<ImageItem> m_GasketDimensioningImagesWithIndicator;
        ObservableCollection<ImageItem> m_GasketDimensioningImagesWithoutIndicator;

        /// <summary>
        /// Only loads the XAML; every data context stays null, so methods that index them, such as
        /// UpdateDimensionsImage, need the themed constructor or Refresh to run first.
        /// </summary>
        public IsometricDimensionSettingUserCtrl()
        {
            InitializeComponent();
        }

        public IsometricDimensionSettingUserCtrl(string themeName)
        {
            // Raised before InitializeComponent and kept up until every control is filled, because
            // setting values and the combo selection below raises change events that would
            // otherwise save.
            m_initializing = true;
            m_themeName = themeName;
            InitializeComponent();
            themeName_textBlock.Text = m_themeName + Local_Resources.Colon;
            // Must precede UpdateDimensionsImage, which reads the three checkbox rows built here.
            InitializeDimensionsDataGrid();
            UpdateDimensionsImage();
            InitializeDisplayDataGrid();
            // The gasket grid is built before the combo box so UpdateGasketDimensioningDataGrid
            // has a list to show once the selection is known.
            InitializeGasketDimensioningDataGrid();
            InitializemGasketDimensioningComboBox();
            InitializeDimensionOffsetDistances();
            // Runs last because it decides the grid's visibility from the SelectedIndex that the
            // combo-box setup just assigned.
            UpdateGasketDimensioningDataGrid();
            m_initializing = false;
        }

        /// <summary>
        /// Repeats the constructor's steps for a new theme, replacing every binding list with new
        /// DisplaySetting objects; the text-height cache and m_defaultThemeName carry over.
        /// </summary>
        public void Refresh(string themeName)
        {
            m_initializing = true;
            m_themeName = themeName;
            themeName_textBlock.Text = m_themeName + Local_Resources.Colon;
            InitializeDimensionsDataGrid();
            UpdateDimensionsImage();
            InitializeDisplayDataGrid();
            InitializeGasketDimensioningDataGrid();
            InitializemGasketDimensioningComboBox();
            InitializeDimensionOffsetDistances();
            UpdateGasketDimensioningDataGrid();
            m_initializing = false;
        }

        /// <summary>
        /// Takes the text height from the cache when the current style has an entry, otherwise
        /// reads it. Only a successful read is cached, so after a failed read the default
        /// TextHeightInfo is shown and the next call tries again.
        /// </summary>
        private void InitializeDisplayDataGrid()
        {
            string distance = string.Empty;
            string styleName = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName;
            TextHeightInfo textHeightInfo; 
            if(m_textHeightInfoMap.TryGetValue(styleName, out textHeightInfo))
            {
                // Formats the height with the record's own unit format and precision, not the
                // project unit.
                distance = Converter.DistanceToString(textHeightInfo.Height, (DistanceUnitFormat)textHeightInfo.LUNITS, textHeightInfo.LUPREC);
                m_info = textHeightInfo;
            }
            else
            {
                TextHeightInfo info;
                if (ReadDimensionTextHeight(out info))
                {
                    m_textHeightInfoMap.Add(styleName, info);
                }
                else
                {
                    info = new TextHeightInfo();
                }
                m_info = info;
                distance = Converter.DistanceToString(info.Height, (DistanceUnitFormat)info.LUNITS,
                        info.LUPREC);
            }

            // Each UpdateAction hands the edited value to its Save method; most of those return
            // early while m_initializing is set.
            m_displayDataContext = new BindingList<DisplaySetting>()
            {
                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Dimension_Text_Height,
                    Value = distance,
                    UpdateAction = newValue =>
                    {
                        SaveTextHeight(newValue);
                    },
                },
                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Dimension_To_Continuations,
                    Value = PnPIsoSettingsAccess.IsoSettingsInteractor.GetDimensionToContinuation(m_defaultThemeName),
                    UpdateAction = newValue =>
                    {
                        SaveDimensionToContinuations(newValue);
                    }
                },
                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Dimension_Hide_Last_String_Dimension,
                    Value = PnPIsoSettingsAccess.IsoSettingsInteractor.GetDontOverconstrainStringDims(m_defaultThemeName),
                    UpdateAction = newValue =>
                    {
                        SaveHideLastStringDimension(newValue);
                    }
                },
                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Dimension_Show_Reference_Dimensions,
                    Value = PnPIsoSettingsAccess.IsoSettingsInteractor.GetShowReferenceDimensions(m_defaultThemeName),
                    UpdateAction = newValue =>
                    {
                        SaveShowReferenceDimensions(newValue);
                    }
                }
            };

            // Imperial projects get an extra dropdown row for the inch cutoff.
            if (PnP3dUtils.IsImperialProject())
            {
                // The stored cutoff is an integer; the inch mark is appended so it compares equal
                // to the list entries.
                string dimensionCutoff = PnPIsoSettingsAccess.IsoSettingsInteractor.GetImperialDimensionInchCutoff(m_defaultThemeName).ToString() + "\"";
                var sizes = new List<string> { "12\"", "24\"", "36\"", "48\"", "60\"", "72\"" };
                // Example: a stored cutoff of 30 gives "30\"", which is not in the list, so the
                // list becomes 30, 12, 24 and so on; a stored 24 leaves the list unchanged.
                if (!sizes.Contains(dimensionCutoff))
                {
                    sizes.Insert(0, dimensionCutoff);
                }
                // Index 1 places the cutoff right after the text-height row.
                m_displayDataContext.Insert(1, new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Dimension_Using_Inches_Up_To,
                    Value = dimensionCutoff,
                    Source = sizes,
                    UpdateAction = newValue =>
                    {
                        SaveImperialDimensionInchCutoff(newValue);
                    }
                });
            }
            Display_dataGrid.Content = m_displayDataContext;
        }

        /// <summary>
        /// Parses text into a distance using m_info's unit format. Null or empty text returns false
        /// with 0, and any parse exception also returns false. The sign is not checked here;
        /// callers reject values of 0 or less.
        /// </summary>
        bool CheckText(string strText, out double dValue)
        {
            dValue = 0.0;
            if (string.IsNullOrEmpty(strText))
                return false;

            bool isValid = true;
            try
            {
                // Created on demand so parsing always has a unit format, even if no text-height
                // record has been loaded yet.
                if (this.m_info == null)
                    this.m_info = new TextHeightInfo();
                dValue = Converter.StringToDistance(strText, (DistanceUnitFormat)this.m_info.LUNITS);
            }
            catch
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Accepts only text that parses to a positive height. Otherwise it shows the invalid-entry
        /// dialog and throws, so the failure propagates out of the row's UpdateAction instead of
        /// returning false.
        /// </summary>
        bool SaveTextHeight(object v)
        {
            if (CheckText((string)v, out double height) && height > 0)
            {
                // m_info may already be the cached object; the indexer assignment also covers a
                // record that was never cached because its read failed.
                m_info.Height = height;
                m_textHeightInfoMap[PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName] = m_info;

                IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Dimension, "TEXTHEIGHT")
                    .AddIsoAttribute(IsoWayPointOperation.CHANGE, height)
                    .LogIsoCIP();
                return true;
            }
            else
            {
                TaskDialogs.ShowInvalidEntry(null);
                throw new System.Exception();
            }
        }

        /// <summary>
        /// Validates the chosen cutoff in project units and writes it as whole inches to the
        /// default theme and every fitting-to-fitting theme. Invalid text shows the dialog and
        /// throws.
        /// </summary>
        bool SaveImperialDimensionInchCutoff(object v)
        {
            if (m_initializing)
                return true;
            double inches = 0;
            if (IsometricPaths.ValidateSize((string)v, ref inches, PnPIsoSettingsAccess.ProjectUnit, inches <= 0) == false)
            {
                TaskDialogs.ShowInvalidEntry(null);

                throw new System.Exception();
            }

            // The cast truncates: a validated 30.7 is stored as 30.
            PnPIsoSettingsAccess.IsoSettingsInteractor.SetImperialDimensionInchCutoff(m_defaultThemeName, (int)inches);
            var fittingToFittingThemes = GetFittingToFittingThemes();
            foreach (var fittingToFittingTheme in fittingToFittingThemes)
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.SetImperialDimensionInchCutoff(fittingToFittingTheme.Name, (int)inches);
            }

            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Dimension, "INCHESUPTO")
                .AddIsoAttribute(IsoWayPointOperation.SELECT, inches)
                .LogIsoCIP();
            return true;
        }

        /// <summary>
        /// Writes the flag to every theme, not only the default and fitting-to-fitting ones. Any
        /// exception, including a failed cast of v to bool, returns false without a dialog.
        /// </summary>
        bool SaveDimensionToContinuations(object v)
        {
            if (m_initializing)
                return true;
            try
            {
                IEnumerable<IsoConfig> isoThemes = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Themes;
                foreach (var isoTheme in isoThemes)
                {
                    PnPIsoSettingsAccess.IsoSettingsInteractor.SetDimensionToContinuation(isoTheme.Name, (bool)v);
                }

                IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Dimension, "CONTINUATIONS")
                       .AddIsoAttribute(IsoWayPointOperation.CHANGE, v)
                       .LogIsoCIP();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the flag to the default theme and each fitting-to-fitting theme, then logs; any
        /// exception returns false.
        /// </summary>
        bool SaveHideLastStringDimension(object v)
        {
            if (m_initializing)
                return true;
            try
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.SetDontOverconstrainStringDims(m_defaultThemeName, (bool)v);
                var fittingToFittingThemes = GetFittingToFittingThemes();
                foreach (var fittingToFittingTheme in fittingToFittingThemes)
                {
                    PnPIsoSettingsAccess.IsoSettingsInteractor.SetDontOverconstrainStringDims(fittingToFittingTheme.Name, (bool)v);
                }

                IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Dimension, "HIDELASTSTRING")
                       .AddIsoAttribute(IsoWayPointOperation.CHANGE, v)
                       .LogIsoCIP();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Like continuations, this applies to every theme.
        /// </summary>
        bool SaveShowReferenceDimensions(object v)
        {
            if (m_initializing)
                return true;
            try
            {
                IEnumerable<IsoConfig> isoThemes = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Themes;
                foreach (var isoTheme in isoThemes)
                {
                    PnPIsoSettingsAccess.IsoSettingsInteractor.SetShowReferenceDimensions(isoTheme.Name, (bool)v);
                }

                IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Dimension, "REFERENCE")
                       .AddIsoAttribute(IsoWayPointOperation.CHANGE, v)
                       .LogIsoCIP();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the dimension types enabled for m_themeName and turns them into three checkboxes.
        /// A null or empty list leaves all three unchecked, duplicates change nothing, and any
        /// other type is ignored.
        /// </summary>
        private void InitializeDimensionsDataGrid()
        {
            
            List<IsoSettingsInteractor.DimensionTypeUI> dimensionTypes = PnPIsoSettingsAccess.IsoSettingsInteractor.GetDimensionTypes(FetchCurrentTheme());

            bool string_set = false;
            bool locating = false;
            bool overall = false;
            if (dimensionTypes != null && dimensionTypes.Count > 0)
            {
                foreach (var type in dimensionTypes)
                {
                    switch (type)
                    {
                        case IsoSettingsInteractor.DimensionTypeUI.Overall:
                            overall = true;
                            break;
                        case IsoSettingsInteractor.DimensionTypeUI.Locating:
                            locating = true;
                            break;
                        case IsoSettingsInteractor.DimensionTypeUI.String:
                            string_set = true;
                            break;
                    }
                }
            }

            // Position matters: reordering these rows would mismatch the index-based reads in
            // SaveDimensions and UpdateDimensionsImage.
            m_dimensionsDataContext = new BindingList<DisplaySetting>()
            {
                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Dimension_Tab_Overall,
                    Value = overall,
                    UpdateAction = newValue =>
                    {
                       // newValue is ignored here; SaveDimensions rebuilds the whole selection
                       // from all three rows.
                       SaveDimensions(newValue);
                    }
                },
                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Dimension_Tab_String,
                    Value = string_set,
                    UpdateAction = newValue =>
                    {
                       SaveDimensions(newValue);
                    }
                },

                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Dimension_Tab_Locating,
                    Value = locating,
                    UpdateAction = newValue =>
                    {
                        SaveDimensions(newValue);
                    }
                },
            };
             
            Demensions_dataGrid.Content = m_dimensionsDataContext;
        }

        /// <summary>
        /// Rebuilds the type list from the three rows' current values, always in the order Overall,
        /// String, Locating. Example: Overall and Locating checked gives [Overall, Locating], and
        /// nothing checked gives an empty list. It writes that list to m_themeName, then refreshes
        /// the preview image; any exception returns false.
        /// </summary>
        bool SaveDimensions(object v)
        {
            if (m_initializing)
                return true;
            try
            {

                List<IsoSettingsInteractor.DimensionTypeUI> dimensionTypes = new List<IsoSettingsInteractor.DimensionTypeUI>();

                if ((bool)m_dimensionsDataContext[0].Value)
                    dimensionTypes.Add(IsoSettingsInteractor.DimensionTypeUI.Overall);
                if ((bool)m_dimensionsDataContext[1].Value)
                    dimensionTypes.Add(IsoSettingsInteractor.DimensionTypeUI.String);
                if ((bool)m_dimensionsDataContext[2].Value)
                    dimensionTypes.Add(IsoSettingsInteractor.DimensionTypeUI.Locating);

                PnPIsoSettingsAccess.IsoSettingsInteractor.SetDimensionTypes(dimensionTypes, FetchCurrentTheme());

                UpdateDimensionsImage();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Chooses one of eight preview images from the three checkbox values. Example: String and
        /// Locating checked, Overall not, selects the string-and-locating image; none checked shows
        /// the No_dimensions element and its image.
        /// </summary>
        void UpdateDimensionsImage()
        {
            string imagePath = string.Empty;

            bool overall = false;
            bool String = false;
            bool Locating = false;

            if ((bool)m_dimensionsDataContext[0].Value)
                overall = true;
            if ((bool)m_dimensionsDataContext[1].Value)
                String = true;
            if ((bool)m_dimensionsDataContext[2].Value)
                Locating = true;

            if (!overall && !String && !Locating)
            {
                No_dimensions.Visibility = Visibility.Visible;
                imagePath = "..\\..\\..\\Resources\\isometric-dimension-no-dimensions-settings.png";
            }
            else if (overall && !String && !Locating)
            {
                imagePath = "..\\..\\..\\Resources\\isometric-dimension-overall-only.png";
            }

            else if (!overall && String && !Locating)
            {
                imagePath = "..\\..\\..\\Resources\\isometric-dimension-string-only.png";
            }

            else if (!overall && !String && Locating)
            {
                imagePath = "..\\..\\..\\Resources\\isometric-dimension-locating-only.png";
            }

            else if (overall && String && !Locating)
            {
                imagePath = "..\\..\\..\\Resources\\isometric-dimension-string-and-overall.png";
            }

            else if (overall && !String && Locating)
            {
                imagePath = "..\\..\\..\\Resources\\isometric-dimension-locating-and-overall.png";
            }

            else if (!overall && String && Locating)
            {
                imagePath = "..\\..\\..\\Resources\\isometric-dimension-string-and-locating.png";
            }

            else if (overall && String && Locating)
            {
                imagePath = "..\\..\\..\\Resources\\isometric-dimension-all-dimensions.png";
            }

            // Collapses the no-dimensions element whenever anything is checked, since only the
            // all-false branch makes it visible.
            if (overall || String || Locating)
            {
                No_dimensions.Visibility = Visibility.Collapsed;
            }          

            try
            {
                // Relative URI resolved against the application; if building the image throws, an
                // empty BitmapImage is shown instead.
                Dimension_image.Source = new BitmapImage(new Uri(imagePath, UriKind.Relative));
            }
            catch
            {
                Dimension_image.Source = new BitmapImage();
            }
        }

        /// <summary>
        /// Gasket Dimensioning
        /// </summary>
        private void InitializeGasketDimensioningDataGrid()
        {
            // The block-name row has no UpdateAction and is disabled, so it only displays the
            // stored symbol.
            m_gasketDimensioningDataContext = new BindingList<DisplaySetting>()
            {
                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Dimension_Show_Gasket_Indicator,
                    Value = PnPIsoSettingsAccess.IsoSettingsInteractor.GetShowHacheMarks(m_defaultThemeName),
                     UpdateAction = newValue =>
                    {
                        SaveShowGasketIndicator(newValue);
                    }
                },
                 new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Dimension_Indicator_Offset_Distance,
                    Value = PnPIsoSettingsAccess.IsoSettingsInteractor.GetHacheMarkOffset(m_defaultThemeName).ToString(),
                     UpdateAction = newValue =>
                    {
                        SaveIndicatorOffsetDistance(newValue);
                    }
                },
               new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Dimension_Indicator_Block_Name,
                     IsEnabled = false,
                    Value = PnPIsoSettingsAccess.IsoSettingsInteractor.GetHacheMarkSymbol(m_defaultThemeName),
                }
             };
            // Disables the offset row when the indicator is off, matching what
            // SaveShowGasketIndicator does on later toggles.
            if (!(bool)m_gasketDimensioningDataContext[0].Value)
            {
                m_gasketDimensioningDataContext[1].IsEnabled = false;
            }
            Gasket_Dimensioning_dataGrid.Content = m_gasketDimensioningDataContext;
        }

        private void InitializemGasketDimensioningComboBox()
        {

            // Each item's position is the integer value of GasketHandlingUI:
            // UpdateGasketDimensioningCombox sets SelectedIndex from it and the selection handler
            // casts the index back.
            m_GasketDimensioningImagesWithIndicator = new ObservableCollection<ImageItem>
            {
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Dimension_Include_In_Component,ImagePath= "../../Resources/gasketDropdown-showIndicatorON.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Dimension_Dimension_Gaskets,ImagePath= "../../Resources/gasketDropdown-DOdimension.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Dimension_Do_Not_Dimension_Gaskets,ImagePath= "../../Resources/gasketDropdown-doNOTdimension.png" }
            };

            m_GasketDimensioningImagesWithoutIndicator = new ObservableCollection<ImageItem>
            {
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Dimension_Include_In_Component,ImagePath= "../../Resources/gasketDropdown-showIndicatorOFF.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Dimension_Dimension_Gaskets,ImagePath= "../../Resources/gasketDropdown-DOdimension.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Dimension_Do_Not_Dimension_Gaskets,ImagePath= "../../Resources/gasketDropdown-doNOTdimension.png" }
            };
            UpdateGasketDimensioningCombox();
        }

        /// <summary>
        /// Changing ItemsSource and SelectedIndex here can raise SelectionChanged, which the
        /// handler ignores only while m_initializing is set or the index is outside 0 to 2.
        /// </summary>
        void UpdateGasketDimensioningCombox()
        {
            if (PnPIsoSettingsAccess.IsoSettingsInteractor.GetShowHacheMarks(m_defaultThemeName))
            {
                GasketDimensioning_comboBox.ItemsSource = m_GasketDimensioningImagesWithIndicator;
            }
            else
            {
                GasketDimensioning_comboBox.ItemsSource = m_GasketDimensioningImagesWithoutIndicator;
            }

            IsoSettingsInteractor.GasketHandlingUI gasketHandlingUI = PnPIsoSettingsAccess.IsoSettingsInteractor.GetGasketHandling(m_defaultThemeName);
            GasketDimensioning_comboBox.SelectedIndex = (int)gasketHandlingUI;
        }

        /// <summary>
        /// Shows the gasket settings grid only for the first option, index 0; every other index,
        /// including -1, removes its content.
        /// </summary>
        void UpdateGasketDimensioningDataGrid()
        {
            switch (GasketDimensioning_comboBox.SelectedIndex)
            {
                case 0:
                    Gasket_Dimensioning_dataGrid.Content = m_gasketDimensioningDataContext;
                    break;
                default:
                    Gasket_Dimensioning_dataGrid.Content = null;
                    break;
            }
        }
        /// <summary>
        /// Saves the chosen handling and shows or hides the gasket grid. Changes during
        /// initialization are ignored, and so is an index outside 0 to 2, such as -1 when nothing
        /// is selected.
        /// </summary>
        private void GasketDimensioning_comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_initializing)
            {
                return;
            }
            int selectedIndex = GasketDimensioning_comboBox.SelectedIndex;
            if (selectedIndex < 0 || selectedIndex > 2)
            {
                return;
            }

            IsoSettingsInteractor.GasketHandlingUI gasketHandlingUI = (IsoSettingsInteractor.GasketHandlingUI)selectedIndex;
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Dimension, "GASKETDIMENSION")
                .AddIsoAttribute(IsoWayPointOperation.SELECT, gasketHandlingUI.ToString())
                .LogIsoCIP();
            // Unlike the other setters in this control, this call takes no theme name.
            PnPIsoSettingsAccess.IsoSettingsInteractor.SetGasketHandling(gasketHandlingUI);
            UpdateGasketDimensioningDataGrid();
        }

        /// <summary>
        /// Writes the flag to the default theme and each fitting-to-fitting theme, swaps the
        /// combo-box images and enables or disables the offset row. Any exception returns false.
        /// </summary>
        bool SaveShowGasketIndicator(object v)
        {
            if (m_initializing)
                return true;
            try
            {

                PnPIsoSettingsAccess.IsoSettingsInteractor.SetShowHacheMarks(m_defaultThemeName, (bool)v);

                var fittingToFittingThemes = GetFittingToFittingThemes();
                foreach (var fittingToFittingTheme in fittingToFittingThemes)
                {
                    PnPIsoSettingsAccess.IsoSettingsInteractor.SetShowHacheMarks(fittingToFittingTheme.Name, (bool)v);
                }
                // Must run after the write, because it reads the flag back from the default theme
                // to choose the item set.
                UpdateGasketDimensioningCombox();
                if ((bool)v)
                {
                    m_gasketDimensioningDataContext[1].IsEnabled = true;
                    // Clearing the content before reassigning the same list makes the content
                    // actually change, so the grid rebuilds its rows with the new IsEnabled state.
                    Gasket_Dimensioning_dataGrid.Content = null;
                    Gasket_Dimensioning_dataGrid.Content = m_gasketDimensioningDataContext;
                }
                else
                {
                    m_gasketDimensioningDataContext[1].IsEnabled = false;
                    Gasket_Dimensioning_dataGrid.Content = null;
                    Gasket_Dimensioning_dataGrid.Content = m_gasketDimensioningDataContext;
                }

                IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Dimension, "GASKETINDICATOR")
                       .AddIsoAttribute(IsoWayPointOperation.CHANGE, v)
                       .LogIsoCIP();
            }
            catch
            {
                return false;
            }
            return true;
        }

        bool SaveIndicatorOffsetDistance(object v)
        {
            if (m_initializing)
                return true;

            double distance = 0.0;
            try
            {
                distance = Convert.ToDouble(v);
            }
            catch
            {
            }
            if (distance <= 0)
            {
                TaskDialogs.ShowInvalidEntry(null);
                throw new System.Exception();
            }

            PnPIsoSettingsAccess.IsoSettingsInteractor.SetHacheMarkOffset(m_defaultThemeName, distance);

            var fittingToFittingThemes = GetFittingToFittingThemes();
            foreach (var fittingToFittingTheme in fittingToFittingThemes)
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.SetHacheMarkOffset(fittingToFittingTheme.Name, distance);
            }

            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Dimension, "INDICATOROFFSET")
                .AddIsoAttribute(IsoWayPointOperation.CHANGE, distance)
                .LogIsoCIP();
            return true;
        }

        /// <summary>
        /// Both boxes show default-theme values formatted in the project unit.
        /// </summary>
        private void InitializeDimensionOffsetDistances()
        {
            Offset_textBox.Text = IsometricPaths.FormatSize(
                PnPIsoSettingsAccess.IsoSettingsInteractor.GetOffsetDistance(m_defaultThemeName),
                PnPIsoSettingsAccess.ProjectUnit);
            Stacking_textBox.Text = IsometricPaths.FormatSize(
                PnPIsoSettingsAccess.IsoSettingsInteractor.GetStackingDistance(m_defaultThemeName),
                PnPIsoSettingsAccess.ProjectUnit);
        }

        /// <summary>
        /// Theme name for dimension-type reads and writes; all other settings use
        /// m_defaultThemeName.
        /// </summary>
        private string FetchCurrentTheme()
        {
            return m_themeName;
        }

        /// <summary>
        /// Lazily filters the configured themes to those implementing IIsoFittingToFittingConfig;
        /// each caller enumerates it afresh.
        /// </summary>
        IEnumerable<IIsoFittingToFittingConfig> GetFittingToFittingThemes()
        {
            return PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.Themes
                .OfType<IIsoFittingToFittingConfig>();
        }

        /// <summary>
        /// Hovering makes the box editable; it becomes read-only again only after a valid value is
        /// saved on LostFocus.
        /// </summary>
        private void Offset_textBox_MouseEnter(object sender, MouseEventArgs e)
        {

            Offset_textBox.IsReadOnly = false;
        }

        private void Stacking_textBox_MouseEnter(object sender, MouseEventArgs e)
        {

            Stacking_textBox.IsReadOnly = false;

        }

        /// <summary>
        /// Validates the text in project units and rejects anything not positive. On rejection it
        /// shows the dialog, restores the stored value and leaves the box editable. A valid size
        /// goes to the default theme and every fitting-to-fitting theme.
        /// </summary>
        private void Offset_textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = e.Source as TextBox;

            double size = 0.0;
            if (IsometricPaths.ValidateSize(textBox.Text, ref size, PnPIsoSettingsAccess.ProjectUnit, false) == false || size <= 0)
            {
                TaskDialogs.ShowInvalidEntry(null);
                Offset_textBox.Text = IsometricPaths.FormatSize(
                       PnPIsoSettingsAccess.IsoSettingsInteractor.GetOffsetDistance(m_defaultThemeName),
                       PnPIsoSettingsAccess.ProjectUnit);
                return;
            }

            PnPIsoSettingsAccess.IsoSettingsInteractor.SetOffsetDistance(m_defaultThemeName, size);
            var fittingToFittingThemes = GetFittingToFittingThemes();
            foreach (var fittingToFittingTheme in fittingToFittingThemes)
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.SetOffsetDistance(fittingToFittingTheme.Name, size);
            }

            // Reads the value back from the default theme, so the box shows the stored value in
            // its canonical format, and that text is what gets logged.
            Offset_textBox.Text = IsometricPaths.FormatSize(
                PnPIsoSettingsAccess.IsoSettingsInteractor.GetOffsetDistance(m_defaultThemeName),
                PnPIsoSettingsAccess.ProjectUnit);

            Offset_textBox.IsReadOnly = true;

            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Dimension, "OFFSET")
                .AddIsoAttribute(IsoWayPointOperation.CHANGE, Offset_textBox.Text)
                .LogIsoCIP();
        }

        /// <summary>
        /// Same flow as the offset box, applied to the stacking distance: validate, write to the
        /// default and fitting-to-fitting themes, reformat from storage, lock the box, then log.
        /// </summary>
        private void Stacking_textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = e.Source as TextBox;

            double size = 0.0;
            if (IsometricPaths.ValidateSize(textBox.Text, ref size, PnPIsoSettingsAccess.ProjectUnit, false) == false || size <= 0)
            {
                TaskDialogs.ShowInvalidEntry(null); 
                Stacking_textBox.Text = IsometricPaths.FormatSize(
                        PnPIsoSettingsAccess.IsoSettingsInteractor.GetStackingDistance(m_defaultThemeName),
                        PnPIsoSettingsAccess.ProjectUnit);
                return;
            }

            PnPIsoSettingsAccess.IsoSettingsInteractor.SetStackingDistance(m_defaultThemeName, size);
            var fittingToFittingThemes = GetFittingToFittingThemes();
            foreach (var fittingToFittingTheme in fittingToFittingThemes)
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.SetStackingDistance(fittingToFittingTheme.Name, size);
            }

            Stacking_textBox.Text = IsometricPaths.FormatSize(
                  PnPIsoSettingsAccess.IsoSettingsInteractor.GetStackingDistance(m_defaultThemeName),
                  PnPIsoSettingsAccess.ProjectUnit);

            Stacking_textBox.IsReadOnly = true;

            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Dimension, "STACKING")
                .AddIsoAttribute(IsoWayPointOperation.CHANGE, Stacking_textBox.Text)
                .LogIsoCIP();
        }


    }



}
