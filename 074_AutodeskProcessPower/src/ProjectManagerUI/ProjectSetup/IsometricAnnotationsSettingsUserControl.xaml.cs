/*
 * Lets the user edit isometric annotation settings: a text height scale factor, an MText width
 * limit, six coordinate direction labels, and per-iso-style defaults for new annotations
 * (enclosure, leader style, placement plane, leader options, positioning and grouping). Text and
 * label values are read from and written straight back through
 * PnPIsoSettingsAccess.IsoSettingsInteractor, each edit arriving through a DisplaySetting
 * UpdateAction. Annotation defaults live in a dictionary keyed by iso type, loaded from and saved
 * as JSON in ProjectManagerSettings. Combo box handlers and grid actions change the current
 * style's entry and then call Save. The m_initializing flag stops text and label saves while the
 * constructor or Refresh rebuilds the grids.
 */
using Autodesk.ProcessPower.PnPHIGControls;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.PnPProjectManagerUI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.Iso.Data;
using System.ComponentModel;
using LeaderLineStyleEnum = Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.LeaderLineStyleEnum;
using AnnotationStyleEnum = Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.AnnotationStyleEnum;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Interaction logic for IsometricAnnotationsSettingsUserControl.xaml
    /// </summary>
    public partial class IsometricAnnotationsSettingsUserControl : UserControl, IRefresh
    {
        #region Properties

        public string DisplayName { get; set; }
        /// <summary>
        /// Choices for the leader style combo box; each item's Data carries the LeaderLineStyleEnum
        /// value that the selection handler writes into the current style's defaults.
        /// </summary>
        public IEnumerable<ImageItem> LeaderLineStyleImages { get; set; }
        /// <summary>
        /// Choices for the enclosure combo box; Data holds the AnnotationStyleEnum value stored as
        /// EnclosureStyle.
        /// </summary>
        public IEnumerable<ImageItem> EnclosureImages { get; set; }
        /// <summary>
        /// Choices for the placement plane combo box; Data holds the Alignment value stored as
        /// Placement.
        /// </summary>
        public IEnumerable<ImageItem> PlaneImages { get; set; }

        #endregion

        /// <summary>
        /// While true, SaveTextHeightAndEnclosure, SaveMTextWidthLimit and SaveCoordinateLabel
        /// return at once without saving. It is raised during grid rebuilds and around the text
        /// height write-back. The combo box handlers do not check it.
        /// </summary>
        bool m_initializing = false;

        /// <summary>
        /// Backing list for the text options grid; index 0 is the text height row, which
        /// SaveTextHeightAndEnclosure writes back into.
        /// </summary>
        BindingList<DisplaySetting> m_textOptionsDataContext;
        /// <summary>
        /// Backing list for the coordinate labels grid; SaveCoordinateLabel reads rows by fixed
        /// index 0 to 5, so the row order set in InitializeCoordinateLabelsDataGrid must not
        /// change.
        /// </summary>
        BindingList<DisplaySetting> m_coordinateLabelsDataContext;
        /// <summary>
        /// Annotation defaults per iso type name. Handlers change the entry for the current style
        /// in place, and Save serializes the whole dictionary, including entries for other styles.
        /// </summary>
        private Dictionary<string, DefaultNewAnnotationStyleSetting> m_defaultSettings;

        #region Constructors

        public IsometricAnnotationsSettingsUserControl()
        {
            this.Name = "IsometricAnnotationsSettingsUserControl";

            // The image lists are filled before InitializeComponent, so they already exist while
            // the XAML is loaded.
            LeaderLineStyleImages = new List<ImageItem>()
            {
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Leader_Always,Data = LeaderLineStyleEnum.AlwaysNonArrowed, ImagePath = "../../Resources/isometric-annotation-leader-no-arrow.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Leader_Only_Needed,Data = LeaderLineStyleEnum.AlwaysNonArrowedOnlyNeed, ImagePath = "../../Resources/isometric-annotation-leader-no-arrow.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Leader_Always,SubImageDescription = Local_Resources.Isometric_Annotation_Leader_Sub_Title, Data = LeaderLineStyleEnum.Always, ImagePath = "../../Resources/isometric-annotation-leader-always.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Leader_Only_Needed,SubImageDescription = Local_Resources.Isometric_Annotation_Leader_Sub_Title, Data = LeaderLineStyleEnum.AlwaysOnlyNeed, ImagePath = "../../Resources/isometric-annotation-leader-always.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Leader_No,Data = LeaderLineStyleEnum.NoLeader, ImagePath = "../../Resources/isometric-annotation-leader-no.png"}
            };
            EnclosureImages = new List<ImageItem>()
            {
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_TextOnly,Data = AnnotationStyleEnum.Standard, ImagePath = "../../Resources/isometric-annotation-enclosure-textonly.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_Circle,Data = AnnotationStyleEnum.AnnoCircle, ImagePath = "../../Resources/isometric-annotation-enclosure-circle.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_Rectangle, Data = AnnotationStyleEnum.AnnoRect, ImagePath = "../../Resources/isometric-annotation-enclosure-rectangle.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_Diamond, Data = AnnotationStyleEnum.AnnoDiamond, ImagePath = "../../Resources/isometric-annotation-enclosure-diamond.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_Hexagon,Data = AnnotationStyleEnum.AnnoHexa, ImagePath = "../../Resources/isometric-annotation-enclosure-hexagon.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Enclosure_Oval,Data = AnnotationStyleEnum.AnnoEllipse, ImagePath = "../../Resources/isometric-annotation-enclosure-oval.png"}
            };
            PlaneImages = new List<ImageItem>()
            {
                new ImageItem(){ImageDescription = Local_Resources. Isometric_Annotation_Alignment_FlatHorizontal,Data = Autodesk.ProcessPower.Iso.Data.Alignment.FlatHorizontal,ImagePath = "../../Resources/isometric-annotation-alignment-flathorizontal.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Alignment_FlatAligned,Data = Autodesk.ProcessPower.Iso.Data.Alignment.FlatAligned, ImagePath = "../../Resources/isometric-annotation-alignment-flataligned.png"},
                new ImageItem(){ImageDescription = Local_Resources.Isometric_Annotation_Alignment_IsoPlane, Data = Autodesk.ProcessPower.Iso.Data.Alignment.IsoPlane, ImagePath = "../../Resources/isometric-annotation-alignment-isoplane.png"}
            };

            // The flag covers every grid build, so rows created here do not write values back to
            // the settings store.
            m_initializing = true;
            InitializeComponent();
            InitializeTextOptionsDataGrid();
            InitializeCoordinateLabelsDataGrid();
            InitializeDefaultAnnotationSetting();
            m_initializing = false;
        }

        /// <summary>
        /// Rebuilds everything from the current stored settings, for example after the current iso
        /// style changes; here the defaults are loaded before the grids, unlike in the constructor.
        /// </summary>
        public void Refresh()
        {
            m_initializing = true;
            InitializeDefaultAnnotationSetting();
            InitializeTextOptionsDataGrid();
            InitializeCoordinateLabelsDataGrid();
            m_initializing = false;
        }

        #endregion Constructors

        #region Text Options

        private void InitializeTextOptionsDataGrid()
        {
            // Builds a new list each time rather than updating the old one, so the grid is rebound
            // to fresh values read from the settings store.
            m_textOptionsDataContext = new BindingList<DisplaySetting>
            {
                new DisplaySetting()
                {
                    // The scale factor is shown as a raw number, while the width limit below is
                    // formatted in the project unit; each row's UpdateAction parses its value the
                    // matching way.
                    DisplayName = Local_Resources.Isometric_Annotation_Text_Height_Enclosure,
                    Value = PnPIsoSettingsAccess.IsoSettingsInteractor.GetAnnotationScaleFactor(),
                    UpdateAction = (newValue) => SaveTextHeightAndEnclosure(newValue)
                },
                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Annotation_MText_Width_Limit,
                    Value = IsometricPaths.FormatSize(PnPIsoSettingsAccess.IsoSettingsInteractor.GetAnnotationMTextWidthLimit(),PnPIsoSettingsAccess.ProjectUnit),
                    UpdateAction = (newValue) => SaveMTextWidthLimit(newValue)
                }
            };

            TextOptions_dataGrid.Content = m_textOptionsDataContext;
        }

        /// <summary>
        /// Saves an edited text height scale factor. Input may be a decimal or a fraction, for
        /// example "1 1/2" gives 1.5. Input that fails to parse, or is not above zero, shows the
        /// invalid entry dialog and throws, so the exception leaves through UpdateAction and
        /// nothing is saved.
        /// </summary>
        private bool SaveTextHeightAndEnclosure(object newValue)
        {
            // The waypoint is logged before the m_initializing check, so it is also logged for
            // changes that are then ignored.
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "DEFAULTTEXTHEIGHT")
                .AddIsoAttribute(IsoWayPointOperation.CHANGE, newValue).LogIsoCIP();

            if (m_initializing)
                return true;

            double value = 0.0;
            if (TryParseDoubleAndFraction((string)newValue, out value) && value > 0)
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.SetAnnotationScaleFactor(value);

                // Raising the flag around the write-back makes any re-entry into this method
                // return early instead of saving again.
                m_initializing = true;

                // Replaces the text the user typed with the parsed number, so "3/4" shows as 0.75
                // afterwards.
                m_textOptionsDataContext[0].Value = value;

                m_initializing = false;
            }
            else
            {
                TaskDialogs.ShowInvalidEntry(null, false);
                throw new Exception();
            }

            return true;
        }

        /// <summary>
        /// Saves the MText width limit. IsometricPaths.ValidateSize parses the text in the project
        /// unit, and a value that fails or is not above zero is rejected with the dialog and an
        /// exception. There is no write-back to the grid row here.
        /// </summary>
        private bool SaveMTextWidthLimit(object newValue)
        {
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "DEFAULTMTEXTWIDTH")
                .AddIsoAttribute(IsoWayPointOperation.CHANGE, newValue).LogIsoCIP();

            if (m_initializing)
                return true;

            double value = 0.0;
            if (!IsometricPaths.ValidateSize((String)newValue, ref value, PnPIsoSettingsAccess.ProjectUnit, false)
              || value <= 0)
            {
                TaskDialogs.ShowInvalidEntry(null, false);
                throw new Exception();
            }

            PnPIsoSettingsAccess.IsoSettingsInteractor.SetAnnotationMTextWidthLimit(value);

            return true;
        }

        /// <summary>
        /// Parses a plain positive number or a fraction with an optional whole part. "2.5" returns
        /// at the first TryParse. "1 1/2" splits at the first space into "1" and "1/2", giving 1 +
        /// 1/2 = 1.5. "3/4" gives 0.75. "-1" and "abc" return false because they contain no single
        /// '/'.
        /// </summary>
        private bool TryParseDoubleAndFraction(string strValue, out double value)
        {
            value = 0.0;

            try
            {
                if (string.IsNullOrEmpty(strValue))
                    return false;

                // Negative or zero plain numbers fall through here and then fail the fraction
                // path, because they contain no '/'.
                if (Double.TryParse(strValue, out value) && value > 0)
                    return true;

                // Investigate to see if input is a mixed fraction
                string leftOfDecimal = string.Empty;
                string rightOfDecimal = strValue;

                // Only the first space separates the whole part; any further spaces stay in the
                // fraction text and then fail its parse.
                if (rightOfDecimal.Contains(" "))
                {
                    int pos = rightOfDecimal.IndexOf(' ');
                    leftOfDecimal = rightOfDecimal.Substring(0, pos);
                    rightOfDecimal = rightOfDecimal.Substring(pos + 1, rightOfDecimal.Length - pos - 1);
                }

                string[] stringarray = rightOfDecimal.Split(new string[] { "/" }, StringSplitOptions.None);
                double leftValue = 0;
                // A negative whole part is rejected, so "-1 1/2" returns false.
                if (!string.IsNullOrEmpty(leftOfDecimal))
                {
                    if (!Double.TryParse(leftOfDecimal, out leftValue) || leftValue < 0)
                        return false;
                }

                //after being split by '/' we should either have one value or two values
                if (stringarray.GetLength(0) == 2)
                {
                    if (!Double.TryParse(stringarray[0], out double numerator) || !Double.TryParse(stringarray[1], out double denominator))
                        return false;
                    // Numerator and denominator are not checked for sign, so the result can still
                    // be zero or negative; the caller's value > 0 test filters those cases.
                    value = leftValue + (double)(numerator / denominator);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                value = 0.0;
                return false;
            }
        }

        #endregion Text Options

        #region Coordinate Labels

        /// <summary>
        /// Loads the six direction labels from the settings store and shows one row per label in
        /// the fixed order North, South, East, West, elevation positive, elevation negative.
        /// </summary>
        private void InitializeCoordinateLabelsDataGrid()
        {
            string strEast = string.Empty;
            string strWest = string.Empty;
            string strNorth = string.Empty;
            string strSouth = string.Empty;
            string strElevationPos = string.Empty;
            string strElevationNeg = string.Empty;

            // GetXYZAnnotationLabels takes its arguments in East, West, North, South order, while
            // SetXYZAnnotationLabels takes North, South, East, West, so the two calls differ in
            // argument order.
            PnPIsoSettingsAccess.IsoSettingsInteractor.GetXYZAnnotationLabels(ref strEast, ref strWest, ref strNorth, ref strSouth,
            ref strElevationPos, ref strElevationNeg);

            m_coordinateLabelsDataContext = new BindingList<DisplaySetting>
            {
                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Annotation_North,
                    Value = strNorth,
                    UpdateAction = (newValue) => SaveCoordinateLabel(newValue)
                },
                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Annotation_South,
                    Value = strSouth,
                    UpdateAction = (newValue) => SaveCoordinateLabel(newValue)
                },
                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Annotation_East,
                    Value = strEast,
                    UpdateAction = (newValue) => SaveCoordinateLabel(newValue)
                },
                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Annotation_West,
                    Value = strWest,
                    UpdateAction = (newValue) => SaveCoordinateLabel(newValue)
                },
                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Annotation_ElevationPos,
                    Value = strElevationPos,
                    UpdateAction = (newValue) => SaveCoordinateLabel(newValue)
                },
                new DisplaySetting()
                {
                    DisplayName = Local_Resources.Isometric_Annotation_ElevationNeg,
                    Value = strElevationNeg,
                    UpdateAction = (newValue) => SaveCoordinateLabel(newValue)
                }
            };

            // Every row shares one save action, which reads all six rows by index, so this row
            // order is what SaveCoordinateLabel depends on.
            CoordinateLabels_dataGrid.Content = m_coordinateLabelsDataContext;
        }

        /// <summary>
        /// Ignores its argument and saves all six labels together, taking each from the row's
        /// current Value. If any label is null or empty it throws without showing a dialog, and
        /// nothing is saved.
        /// </summary>
        private bool SaveCoordinateLabel(object whatever)
        {
            if (m_initializing)
                return true;

            // Indexes 0 to 5 follow the row order built in InitializeCoordinateLabelsDataGrid; the
            // casts expect every Value to be a string.
            string strNorth = (string)m_coordinateLabelsDataContext[0].Value;
            string strSouth = (string)m_coordinateLabelsDataContext[1].Value;
            string strEast = (string)m_coordinateLabelsDataContext[2].Value;
            string strWest = (string)m_coordinateLabelsDataContext[3].Value;
            string strElevationPos = (string)m_coordinateLabelsDataContext[4].Value;
            string strElevationNeg = (string)m_coordinateLabelsDataContext[5].Value;

            if (string.IsNullOrEmpty(strEast) || string.IsNullOrEmpty(strWest) ||
                string.IsNullOrEmpty(strNorth) || string.IsNullOrEmpty(strSouth) ||
                string.IsNullOrEmpty(strElevationPos) || string.IsNullOrEmpty(strElevationNeg))
            {
                throw new Exception();
            }

            PnPIsoSettingsAccess.IsoSettingsInteractor.SetXYZAnnotationLabels(strNorth, strSouth, strEast, strWest,
                strElevationPos, strElevationNeg);

            return true;
        }

        #endregion Coordinate Labels

        #region Annotation Defaults

        /// <summary>
        /// Loads the per-style defaults from the stored JSON. Bad JSON or a null result gives an
        /// empty dictionary, and a fresh default entry is added for each iso type that has no entry
        /// yet. The current style's entry then drives the three combo boxes and the options grids.
        /// </summary>
        private void InitializeDefaultAnnotationSetting()
        {
            try
            {
                m_defaultSettings = JsonConvert.DeserializeObject<Dictionary<string, DefaultNewAnnotationStyleSetting>>(
                    ProjectManagerSettings.Default.DefaultAnnotationSetting);
            }
            catch
            {
                m_defaultSettings = null;
            }

            if (m_defaultSettings == null)
            {
                m_defaultSettings = new Dictionary<string, DefaultNewAnnotationStyleSetting>();
            }

            foreach (var isotype in PnPIsoFilePathsManager.GetIsoTypes())
            {
                // Existing entries are kept, so stored choices survive while newly added iso types
                // still get defaults.
                if (!m_defaultSettings.ContainsKey(isotype))
                {
                    m_defaultSettings[isotype] = new DefaultNewAnnotationStyleSetting();
                }
            }

            string isoStyleName = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName;
            // The current style name must be a key by now, which holds when it is among
            // GetIsoTypes or was in the stored JSON; otherwise the indexer throws.
            var setting = m_defaultSettings[isoStyleName];

            // The enum values are cast straight to positions, so each combo box's items must be in
            // the same order as the numeric values of its enum. Setting SelectedIndex raises
            // SelectionChanged when the index changes, so the handlers below may run and call Save
            // here.
            EnclosureCBX.SelectedIndex = (int)setting.EnclosureStyle;
            LeaderStyleCBX.SelectedIndex = (int)setting.LeaderLineStyle;
            PanelCBX.SelectedIndex = (int)setting.Placement;

            // The option grids are bound to this entry object, so their actions change the same
            // instance that Save serializes.
            CreateAnnotationOptionGrid(setting);
        }

        /// <summary>
        /// Stores the chosen leader style for the current iso style, hides the options grid when
        /// the style is NoLeader and shows it otherwise, then saves.
        /// </summary>
        private void LeaderComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This is null only before InitializeDefaultAnnotationSetting has run, for example
            // while InitializeComponent is still loading.
            if (m_defaultSettings == null)
                return;

            if (!(e.AddedItems[0] is ImageItem curSelectSetting))
                return;
            var setting = m_defaultSettings[PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName];
            setting.LeaderLineStyle = (LeaderLineStyleEnum)curSelectSetting.Data;
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "DEFAULTLEADERSTYLE")
                .AddIsoAttribute(IsoWayPointOperation.SELECT, setting.LeaderLineStyle).LogIsoCIP();

            annotationOptionsDataGrid.Visibility = Visibility.Visible;
            if (setting.LeaderLineStyle == LeaderLineStyleEnum.NoLeader)
            {
                annotationOptionsDataGrid.Visibility = Visibility.Collapsed;
            }

            Save();
        }

        /// <summary>
        /// Stores the chosen enclosure style for the current iso style and saves; the item's Data
        /// must be an AnnotationStyleEnum value.
        /// </summary>
        private void BlockComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_defaultSettings == null)
                return;

            if (!(e.AddedItems[0] is ImageItem curSelectSetting))
                return;

            var setting = m_defaultSettings[PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName];
            setting.EnclosureStyle = (AnnotationStyleEnum)curSelectSetting.Data;
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "DEFAULTENCLOSURE")
                .AddIsoAttribute(IsoWayPointOperation.SELECT, setting.EnclosureStyle).LogIsoCIP();

            Save();
        }

        /// <summary>
        /// Stores the chosen placement plane (an Alignment value) for the current iso style and
        /// saves.
        /// </summary>
        private void PlacementComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_defaultSettings == null)
                return;

            if (!(e.AddedItems[0] is ImageItem curSelectSetting))
                return;

            var setting = m_defaultSettings[PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName];
            setting.Placement = (Autodesk.ProcessPower.Iso.Data.Alignment)curSelectSetting.Data;

            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "DEFAULTPLACEMENT")
                 .AddIsoAttribute(IsoWayPointOperation.SELECT, setting.Placement).LogIsoCIP();

            Save();
        }

        /// <summary>
        /// Builds the leader options grid and the placement grid for one style's defaults. Each
        /// row's UpdateAction captures defaultSetting, changes it in place and calls Save. A
        /// rebuild through Refresh binds the new rows to the newly loaded object.
        /// </summary>
        private void CreateAnnotationOptionGrid(DefaultNewAnnotationStyleSetting defaultSetting)
        {
            annotationOptionsDataGrid.Content = new BindingList<DisplaySetting>
            {
                new DisplaySetting()
                {
                    // The value is shown as display text, and the choices are the description
                    // strings of every enum member; the chosen text is converted back with ToEnum.
                    DisplayName =Local_Resources.Isometric_Annotation_Options_LeaderConnectionPoint,
                    Value = defaultSetting.LeaderConnectionPoint.ToDisplayString(),
                    Source = Enum.GetValues(typeof(LeaderConnectionPointEnum)).Cast<LeaderConnectionPointEnum>().Select(c=>c.ToDescriptionString()),
                    UpdateAction=(newval)=> {
                        IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "DEFAULTLEADERCONNECTION")
                        .AddIsoAttribute(IsoWayPointOperation.SELECT, newval).LogIsoCIP();

                        defaultSetting.LeaderConnectionPoint =newval.ToString().ToEnum<LeaderConnectionPointEnum,LeaderConnectionPointEnum>();
                        Save();
                    }
                },
                new DisplaySetting()
                {
                    DisplayName =Local_Resources.Isometric_Annotation_Options_ConnectToComponent,
                    Value = defaultSetting.LeaderConnectionToComponent.ToDisplayString(),
                    Source = Enum.GetValues(typeof(LeaderConnectToComponentEnum)).Cast<LeaderConnectToComponentEnum>().Select(c=>c.ToDescriptionString()),
                    UpdateAction=(newval)=> {
                        IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "DEFAULTLEADERCONNECTCOMPONENT")
                        .AddIsoAttribute(IsoWayPointOperation.SELECT, newval).LogIsoCIP();

                        defaultSetting.LeaderConnectionToComponent =newval.ToString().ToEnum<LeaderConnectToComponentEnum,LeaderConnectToComponentEnum>();
                        Save();
                    }
                },
                new DisplaySetting()
                {
                    DisplayName =Local_Resources.Isometric_Annotation_Options_MLeader,
                    Value = defaultSetting.MLeader,
                    Source = new List<String>()
                    {
                        "AdskIso"
                    },
                    UpdateAction=(newval)=> {
                        IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "DEFAULTLEADERMLEADER")
                        .AddIsoAttribute(IsoWayPointOperation.SELECT, newval).LogIsoCIP();

                        // The chosen text is stored as given, since this row offers only one fixed
                        // entry.
                        defaultSetting.MLeader =newval.ToString();
                        Save();
                    }
                },
                new DisplaySetting()
                {
                    DisplayName =Local_Resources.Isometric_Annotation_Options_LeaderLanding,
                    Value =defaultSetting.UseLeaderLanding,
                    UpdateAction=(newval)=> {
                        IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "DEFAULTLEADERLANDING")
                        .AddIsoAttribute(IsoWayPointOperation.CHANGE, newval).LogIsoCIP();

                        // These boolean rows expect the grid to pass back a bool; any other type
                        // makes the cast throw.
                        defaultSetting.UseLeaderLanding = (bool)newval;
                        Save();
                    }
                }
            };

            BindingList<DisplaySetting> defaultPlacement = new BindingList<DisplaySetting>();

            // Created before the other placement rows but added to the grid last. Its IsEnabled is
            // taken from Grouping only when the grid is built, so toggling grouping does not
            // change it until the grid is rebuilt.
            DisplaySetting coordinatePlacmentSetting = new DisplaySetting()
            {
                DisplayName = Local_Resources.Isometric_Annotation_Options_GroupingOrder,
                IsEnabled = defaultSetting.Grouping,
                Value = defaultSetting.GroupingPriority,
                UpdateAction = (newval) =>
                 {
                     IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "DEFAULTGROUPINGORDER")
                        .AddIsoAttribute(IsoWayPointOperation.CHANGE, newval).LogIsoCIP();

                     defaultSetting.GroupingPriority = (bool)newval;
                     Save();
                 }
            };

            // Maps Positioning enum names to localized text so the list shows translated choices
            // and an edit can be mapped back. For example, Positioning.Below shows the localized
            // Below text, and choosing that text stores Below.
            var sourceDict = new Dictionary<string, string> {
                {"Anywhere",Local_Resources.Isometric_Annotation_Placement_Position_Anywhere},
                {"Above",Local_Resources.Isometric_Annotation_Placement_Position_Above},
                {"Below",Local_Resources.Isometric_Annotation_Placement_Position_Below}
            };
            defaultPlacement.Add(new DisplaySetting()
            {
                DisplayName = Local_Resources.Isometric_Annotation_Options_Placement_Position,
                Source = new List<String>() {
                    Local_Resources.Isometric_Annotation_Placement_Position_Anywhere,
                    Local_Resources.Isometric_Annotation_Placement_Position_Above,
                    Local_Resources.Isometric_Annotation_Placement_Position_Below
                },
                Value = sourceDict.ContainsKey(defaultSetting.Positioning.ToString()) ? sourceDict[defaultSetting.Positioning.ToString()] : string.Empty,
                UpdateAction = (newval) =>
                {
                    IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "DEFAULTPLACEMENTPOSITION")
                        .AddIsoAttribute(IsoWayPointOperation.SELECT, newval).LogIsoCIP();

                    // Reverse lookup by display text; if no entry matches, Key is null,
                    // Positioning is left as it was, and Save still runs.
                    var newkey = sourceDict.FirstOrDefault(c => c.Value == newval.ToString());
                    if (newkey.Key != null)
                    {
                        defaultSetting.Positioning = (Autodesk.ProcessPower.Iso.Data.Positioning)Enum.Parse(typeof(Autodesk.ProcessPower.Iso.Data.Positioning), newkey.Key);
                    }

                    Save();
                }
            });

            defaultPlacement.Add(new DisplaySetting()
            {
                DisplayName = Local_Resources.Isometric_Annotation_Options_Grouping_Placement,
                Value = defaultSetting.Grouping,
                UpdateAction = (newval) =>
                {
                    IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "DEFAULTENABLEGROUPING")
                    .AddIsoAttribute(IsoWayPointOperation.CHANGE, newval).LogIsoCIP();

                    defaultSetting.Grouping = (bool)newval;
                    Save();
                }
            });
            defaultPlacement.Add(coordinatePlacmentSetting);

            // Row order in the placement grid is position, grouping, then grouping order.
            annotationPlacementDataGrid.Content = defaultPlacement;
        }

        /// <summary>
        /// Save the default settings in Key value pair format
        /// </summary>
        public void Save()
        {
            // Every iso style's entry is written on each call, so a change to one style also
            // persists the in-memory state of all the others.
            ProjectManagerSettings.Default.DefaultAnnotationSetting = JsonConvert.SerializeObject(m_defaultSettings);
            ProjectManagerSettings.Default.Save();
        }

        #endregion Annotation Defaults
    }
}
