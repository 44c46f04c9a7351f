/*
 * Hosts the WinForms page that shows the isometric annotation settings for BOM, spool, cut piece,
 * weld, valve and end-connection labels. The constructor builds the designer controls and then
 * sizes the owner-drawn combo boxes and the end-connection list. InitializeForm fills the
 * iso-style list. RefreshForm reads each value from
 * PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor and pushes it into its control, holding
 * m_bInitializing true for the whole load. Paired switch helpers convert between stored enum
 * values and combo or list positions, so the item order in each control must match the case
 * numbers in those helpers.
 */
using Autodesk.ProcessPower.PnPIdentifiers;
using Autodesk.ProcessPower.PnPProjectManager.ProjectVersionUpdate;
using Autodesk.ProcessPower.PnPSchema;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.ProjectSetup;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
using System.Collections.Generic;
using static Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.ProjectManager.ProjectVersion;
using Autodesk.ProcessPower.PnP3dConnectionManager;
using Autodesk.ProcessPower.PnIDProjectParts;
using Autodesk.ProcessPower.PnP3dPartsDataModels.Class;
using Autodesk.ProcessPower.PnPCIP;
using Autodesk.ProcessPower.Data.Object;
using Autodesk.ProcessPower.PnP3dConnectionManagerUI;
using Autodesk.ProcessPower.PnP3dIsoDbx;
using Autodesk.ProcessPower.PnPIsoCore.PnPLeadersAndEnclosure;
using System.Drawing;
using System.Windows.Forms;
using PnPLeaderLines;
using Autodesk.ProcessPower.PnP3dObjects;

using Path = System.IO.Path;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    // ****** Code Enablement of User Control ******\\

    public partial class IsometricLabesUserControl : UserControl
    {
        /// <summary>
        /// True only while RefreshForm is copying stored settings into the controls; it is set at
        /// the start of that method and cleared at its last line.
        /// </summary>
        private bool m_bInitializing = false;
        private bool m_bCoordsInitializing = false;

        private ToolTip m_Tooltip = new System.Windows.Forms.ToolTip();
        private const string CONNECTED_PREFIX = "Connected_";

        private System.ComponentModel.IContainer components;
        private GroupBox groupBox_SpoolAnnotations;
        private GroupBox groupBox_CutPieceAnnotations;
        private GroupBox groupBox_ValveAnnotations;
        private ComboBox comboBox_ControlValvesStyle;
        private Panel panel_Annotations;
        private GroupBox groupBox_BOMAnnotations;
        private ComboBox comboBox_BOM_LeaderLineStyles;
        private Label label_BOM_EnclosureType;
        private ComboBox comboBox_BOM_Numbering;
        private ComboBox comboBox_BOM_EnclosureType;
        private Label label_BOM_Numbering;
        private Label label_Cut_Numbering;
        private ComboBox comboBox_Cut_Numbering;
        private ComboBox comboBox_Cut_EnclosureType;
        private ComboBox comboBox_Cut_LeaderLineStyles;
        private Label label_Cut_EnclosureType;
        private ComboBox comboBox_Spool_Numbering;
        private ComboBox comboBox_Spool_EnclosureType;
        private ComboBox comboBox_Spool_LeaderLineStyles;
        private Label label_Spool_EnclosureType;
        private ComboBox comboBox_NonControlValvesStyle;
        private GroupBox groupBox_EndConAnno;
        private ToolTip toolTip_Main;
        private ToolTip toolTip_XMLEditor;
        private Label label_BOM_LeaderLine;
        private CheckBox checkBox_BOM_ShowInIsoPlane;
        private TableLayoutPanel tableLayoutPanel1;
        private TextBox textBox_BOM_F;
        private TextBox textBox_BOM_B;
        private TextBox textBox_BOM_G;
        private Label label_FlangedPrefixes;
        private Label label_BOM_F;
        private Label label_BOM_B;
        private Label label_BOM_G;
        private CheckBox checkBox_Spool_ShowInIsoPlane;
        private Label label_Spool_LeaderLine;
        private CheckBox checkBox_Valve_NCV_ShowIsIsoPlane;
        private CheckBox checkBox_Valve_CV_ShowIsIsoPlane;
        private Label label_Cut_LeaderLine;
        private CheckBox checkBox_Cut_ShowInIsoPlane;
        private CheckBox checkBox_Spools;
        private CheckBox checkBox_CutPiece;
        private CheckBox checkBox_Welds;
        private CheckBox checkBox_BOM;
        private Label label_Valves_NonControlValves;
        private Label label_Valve_ControlValves;
        private ComboBox comboBox_IsoStyle;
        private Button button_NewIsoStyle;
        private GroupBox groupBox_WeldAnnotations;
        private Label label_Weld_LeaderLine;
        private CheckBox checkBox_Weld_ShowInIsoPlane;
        private Label label_Weld_EnclosureTypeField;
        private ComboBox comboBox_Weld_EnclosureTypeField;
        private Label label_Weld_Numbering;
        private ComboBox comboBox_Weld_Numbering;
        private ComboBox comboBox_Weld_EnclosureTypeShop;
        private ComboBox comboBox_Weld_LeaderLineStyle;
        private Label label_Weld_EnclosureTypeShop;
        private LinkLabel linkLabel_PropertyNames;
        private Label label_Z;
        private TextBox textBox_ConnectionTextPrefix;
        private TextBox textBox_Z;
        private CheckBox checkBox_AppendCoordinates;
        private Label label_Y;
        private Label label_ConnectionTextPrefix;
        private TextBox textBox_Y;
        private ListBox listBox_EndConnAnno;
        private Label label_X;
        private Label label_ConnectionText;
        private TextBox textBox_X;
        private TextBox textBox_ConnectionText;
        private CheckBox cb_Vents;
        private CheckBox cb_OpenPipeEnd;
        private CheckBox cb_Drains;
        private CheckBox cb_PipeLines;
        private CheckBox cb_To;
        private CheckBox cb_Nozzles;
        private CheckBox cb_From;
        private CheckBox cb_ClosedPipeEnd;
        private GroupBox groupBox2;
        private CheckBox checkBox_Spool_XEnclosure;
        private CheckBox checkBox_BOM_XEnclosure;
        private CheckBox checkBox_Cut_XEnclosure;
        private CheckBox checkBox_Weld_Shop_XEnclosure;
        private CheckBox checkBox_Valve_NCV_XEnclosure;
        private CheckBox checkBox_Valve_CV_XEnclosure;
        private GroupBox groupBox3;
        private Label label1;
        private TextBox m_tbAnnoText;
        private CheckBox checkBox_Weld_Field_XEnclosure;
        private Button m_btnClassProperty;
        private Button XMLEditor_button;

        /// <summary>
        /// InitializeComponent must run first, because ExtraInitializeComponent reads control
        /// locations and designer-added list items that exist only after it.
        /// </summary>
        public IsometricLabesUserControl()
        {
            InitializeComponent();
            ExtraInitializeComponent();
        }

        /// <summary>
        /// Sets up layout and images that the designer does not: the end-connection list row size,
        /// the owner-draw sizing of the annotation combos, and the XML editor and new-iso-style
        /// button icons.
        /// </summary>
        private void ExtraInitializeComponent()
        {
            listBox_EndConnAnno.DrawMode =DrawMode.OwnerDrawFixed;
            listBox_EndConnAnno.ItemHeight = cb_Nozzles.Location.Y - cb_ClosedPipeEnd.Location.Y;
            listBox_EndConnAnno.Height = listBox_EndConnAnno.ItemHeight * listBox_EndConnAnno.Items.Count;

            InitComboBoxes();

            XMLEditor_button.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_XML_EDITOR");
            button_NewIsoStyle.Image = PnP3dUtils.GetNewIsoStyleButtonImage();
        }
        /// <summary>
        /// Gives each annotation style combo an owner-drawn fixed row of 33 pixels and a width
        /// scaled to the screen DPI. The same four assignments repeat for every style combo, so any
        /// new style combo needs the same block.
        /// </summary>
        private void InitComboBoxes()
        {
            int availableHeight = 33;
            // DpiX is read from a Graphics made for this control and truncated to an int before
            // use.
            int dpiX = (int)CreateGraphics().DpiX; 
            // The width is 55 pixels at the 96 dpi baseline, scaled linearly with integer
            // division. For example, 144 dpi gives 55*144/96 = 82, and 120 dpi gives 6600/96 = 68
            // after truncation. The 33-pixel height is not scaled.
            int range = ((55 * dpiX) / 96);
            comboBox_BOM_LeaderLineStyles.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox_BOM_LeaderLineStyles.ItemHeight = availableHeight;
            comboBox_BOM_LeaderLineStyles.Width = range;
            comboBox_BOM_LeaderLineStyles.Height = availableHeight;

            comboBox_BOM_EnclosureType.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox_BOM_EnclosureType.ItemHeight = availableHeight;
            comboBox_BOM_EnclosureType.Width = range;
            comboBox_BOM_EnclosureType.Height = availableHeight;

            comboBox_ControlValvesStyle.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox_ControlValvesStyle.ItemHeight = availableHeight;
            comboBox_ControlValvesStyle.Width = range;
            comboBox_ControlValvesStyle.Height = availableHeight;

            comboBox_NonControlValvesStyle.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox_NonControlValvesStyle.ItemHeight = availableHeight;
            comboBox_NonControlValvesStyle.Width = range;
            comboBox_NonControlValvesStyle.Height = availableHeight;

            comboBox_Spool_LeaderLineStyles.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox_Spool_LeaderLineStyles.ItemHeight = availableHeight;
            comboBox_Spool_LeaderLineStyles.Width = range;
            comboBox_Spool_LeaderLineStyles.Height = availableHeight;

            comboBox_Spool_EnclosureType.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox_Spool_EnclosureType.ItemHeight = availableHeight;
            comboBox_Spool_EnclosureType.Width = range;
            comboBox_Spool_EnclosureType.Height = availableHeight;
            
            comboBox_Weld_LeaderLineStyle.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox_Weld_LeaderLineStyle.ItemHeight = availableHeight;
            comboBox_Weld_LeaderLineStyle.Width = range;
            comboBox_Weld_LeaderLineStyle.Height = availableHeight;

            comboBox_Weld_EnclosureTypeField.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox_Weld_EnclosureTypeField.ItemHeight = availableHeight;
            comboBox_Weld_EnclosureTypeField.Width = range;
            comboBox_Weld_EnclosureTypeField.Height = availableHeight;

            comboBox_Weld_EnclosureTypeShop.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox_Weld_EnclosureTypeShop.ItemHeight = availableHeight;
            comboBox_Weld_EnclosureTypeShop.Width = range;
            comboBox_Weld_EnclosureTypeShop.Height = availableHeight;


            comboBox_Cut_EnclosureType.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox_Cut_EnclosureType.ItemHeight = availableHeight;
            comboBox_Cut_EnclosureType.Width = range;
            comboBox_Cut_EnclosureType.Height = availableHeight;

            comboBox_Cut_LeaderLineStyles.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox_Cut_LeaderLineStyles.ItemHeight = availableHeight;
            comboBox_Cut_LeaderLineStyles.Width = range;
            comboBox_Cut_LeaderLineStyles.Height = availableHeight;
        }
        /// <summary>
        /// Public entry that fills the iso-style combo. It does not load the annotation values;
        /// RefreshForm does that.
        /// </summary>
        public void InitializeForm()
        {   
            InitIsoTypeComboBox();
        }

        /// <summary>
        /// Rebuilds the iso-style combo from IsometricPaths.FetchIsoStyleItems, which also returns
        /// the index to preselect.
        /// </summary>
        private void InitIsoTypeComboBox()
        {
            // Clearing first keeps a repeat call from adding the styles twice.
            comboBox_IsoStyle.Items.Clear();

            List<AvailableIsoType> aList = IsometricPaths.FetchIsoStyleItems(out int SelectedIndex);

            // On a null list the combo stays empty and the method returns early. That return also
            // skips the class-property button image set at the end.
            if (aList is null)
            {
                return;
            }
            foreach (AvailableIsoType aType in aList)
            {
                comboBox_IsoStyle.Items.Add(aType);
            }
            // The returned index is applied only when it falls in 0..Count-1. For example, an
            // index of 3 with 3 items, or an index of -1, leaves the combo with no selection.
            if (comboBox_IsoStyle.Items.Count > SelectedIndex && SelectedIndex >= 0)
            {
                comboBox_IsoStyle.SelectedIndex = SelectedIndex;
            }

            m_btnClassProperty.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_CLASS_FIELD");
        }

        /// <summary>
        /// Sets each end-connection checkbox from the stored show-coordinates flag. The checkbox
        /// Tag holds a number that GetShowCoordinateItemFromIndex maps to a ShowCoordinatesUI
        /// value.
        /// </summary>
        private void InitEndConnectionCheckBoxes()
        {
            for (int j = 0; j < groupBox_EndConAnno.Controls.Count; j++)
            {
                if (groupBox_EndConAnno.Controls[j] is CheckBox checkBox)
                {
                    // Checkboxes whose Tag is null or not an integer are left untouched. For
                    // example, a Tag of "4" reads the Weld_Shop flag, while a Tag of "9" maps to
                    // NotValid and that value is still passed to GetShowCoordinatesFor.
                    if (checkBox.Tag != null && int.TryParse(checkBox.Tag.ToString(), out int index))
                    {

                        bool coord = PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.GetShowCoordinatesFor(GetShowCoordinateItemFromIndex(index));
                        checkBox.Checked = coord;
                    }
                }
            }
        }

        /// <summary>
        /// Loads every annotation setting into its control in a fixed order. Values are set first,
        /// then the X-enclosure boxes, and last the four section enable checkboxes.
        /// </summary>
        private void RefreshForm()
        {   
            // Raised before any control is assigned, so it covers every change event caused by the
            // assignments below until it is cleared at the end.
            m_bInitializing = true;

            comboBox_BOM_EnclosureType.SelectedIndex = GetBOMIndexFromEnclosureType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.BOMAnnotationsEnclosureType);
            comboBox_BOM_Numbering.SelectedIndex = GetBOMIndexFromNumberingType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.BOMAnnotationsNumbering);

            comboBox_BOM_LeaderLineStyles.SelectedIndex = GetIndexFromLeaderLineType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.BOMAnnotationsLeaderLineType);

            checkBox_BOM_ShowInIsoPlane.Checked = PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneBOM;

            // Starting as empty strings, these are passed by ref, so a prefix the interactor does
            // not assign shows as an empty text box.
            string flangedPrefixF = string.Empty, flangedPrefixG = string.Empty, flangedPrefixB = string.Empty;

            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.GetFlangedPrefixesOnBOMAnnotation(ref flangedPrefixF, ref flangedPrefixG, ref flangedPrefixB);

            textBox_BOM_B.Text = flangedPrefixB;
            textBox_BOM_F.Text = flangedPrefixF;
            textBox_BOM_G.Text = flangedPrefixG;


            // The spool, cut-piece and BOM sections each use their own enclosure and numbering
            // index helpers, but all of them share GetIndexFromLeaderLineType. A leader type
            // outside Direct, Special and NA yields -1, which clears the combo selection.
            comboBox_Spool_EnclosureType.SelectedIndex = GetSpoolIndexFromEnclosureType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsEnclosureType);
            comboBox_Spool_Numbering.SelectedIndex = GetSpoolIndexFromNumberingType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsNumbering);
           
            comboBox_Spool_LeaderLineStyles.SelectedIndex = GetIndexFromLeaderLineType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsLeaderLineType);
            
            checkBox_Spool_ShowInIsoPlane.Checked = PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneSpool;


            comboBox_Cut_EnclosureType.SelectedIndex = GetCutPieceIndexFromEnclosureType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.CutPieceAnnotationsEnclosureType);
            comboBox_Cut_Numbering.SelectedIndex = GetCutPieceIndexFromNumberingType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.CutPieceAnnotationsNumbering);
            comboBox_Cut_LeaderLineStyles.SelectedIndex = GetIndexFromLeaderLineType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.CutPieceAnnotationsLeaderLineType);
            checkBox_Cut_ShowInIsoPlane.Checked = PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneCutPiece;
            

            // The field and shop weld enclosure combos both use GetWeldIndexFromEnclosureType, so
            // they must list the same items in the same order.
            comboBox_Weld_EnclosureTypeField.SelectedIndex = GetWeldIndexFromEnclosureType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.WeldFieldAnnotationsEnclosureType);
            comboBox_Weld_EnclosureTypeShop.SelectedIndex = GetWeldIndexFromEnclosureType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.WeldShopAnnotationsEnclosureType);
            comboBox_Weld_Numbering.SelectedIndex = GetWeldIndexFromNumberingType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.WeldAnnotationsNumbering);
            comboBox_Weld_LeaderLineStyle.SelectedIndex = GetIndexFromLeaderLineType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.WeldAnnotationsLeaderLineType);
            checkBox_Weld_ShowInIsoPlane.Checked = PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneWeld;
            SetWeldsEnclosureTypeIndexFromWeldsToNumber(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.WeldsToNumber);
          
            // These start at 0 and are passed by ref for GetIndexFromEnclosurePlusLeaderType to
            // fill. They are then applied to the control-valve and non-control-valve combos in
            // that order.
            int TabletIndex = 0;
            int PiperackIndex = 0;
            GetIndexFromEnclosurePlusLeaderType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowAnnotationsForControlValves, ref TabletIndex);
            GetIndexFromEnclosurePlusLeaderType(PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowAnnotationsForNonControlValves, ref PiperackIndex);
            comboBox_ControlValvesStyle.SelectedIndex = TabletIndex;
            comboBox_NonControlValvesStyle.SelectedIndex = PiperackIndex;
            
            checkBox_Valve_CV_ShowIsIsoPlane.Checked = PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneControlValve;
            checkBox_Valve_NCV_ShowIsIsoPlane.Checked = PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneNonControlValve;
          
            // Forcing -1 before 0 makes the selection of the first row a real index change, even
            // when row 0 was already selected. An empty list stays at -1.
            listBox_EndConnAnno.SelectedIndex = -1;
            if (listBox_EndConnAnno.Items.Count > 0)
            {
                listBox_EndConnAnno.SelectedIndex = 0;
            }
            // The coordinate checkboxes are refreshed after the list selection, so they show the
            // stored flags last.
            InitEndConnectionCheckBoxes();

            string xAddition = string.Empty;
            string yAddition = string.Empty;
            string zAddition = string.Empty;
            // The three label strings start empty and are filled by ref. The X, Y and Z boxes show
            // whatever the interactor assigns.
            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.GetXYZAnnotationLabels(ref xAddition, ref yAddition, ref zAddition);
            textBox_X.Text = xAddition;
            textBox_Y.Text = yAddition;
            textBox_Z.Text = zAddition;

            // The annotation scale factor is read from the default theme of the current iso-type
            // configuration and shown with ToString. The text therefore follows the current
            // culture's number format.
            m_tbAnnoText.Text = PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.ScaleFactor.ToString();

            // Each X-enclosure checkbox is set from the same stored enclosure value that chose its
            // section's enclosure combo above. The two valve boxes use the ShowAnnotations values
            // instead.
            CheckXEnclosureCheckBox(checkBox_BOM_XEnclosure, PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.BOMAnnotationsEnclosureType);

            CheckXEnclosureCheckBox(checkBox_Spool_XEnclosure, PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsEnclosureType);

            CheckXEnclosureCheckBox(checkBox_Cut_XEnclosure, PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.CutPieceAnnotationsEnclosureType);

            CheckXEnclosureCheckBox(checkBox_Weld_Field_XEnclosure, PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.WeldFieldAnnotationsEnclosureType);

            CheckXEnclosureCheckBox(checkBox_Weld_Shop_XEnclosure, PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.WeldShopAnnotationsEnclosureType);

            CheckValveXEnclosureCheckBox(checkBox_Valve_CV_XEnclosure, PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowAnnotationsForControlValves);

            CheckValveXEnclosureCheckBox(checkBox_Valve_NCV_XEnclosure, PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowAnnotationsForNonControlValves);

            bool enableBOM = PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.EnableBOMAnnotations;
            // A WinForms CheckBox raises CheckedChanged only when Checked actually changes.
            // Assigning the opposite value and then the stored one makes the final assignment
            // always a change, whatever the box showed before. The same pattern repeats for
            // spools, welds and cut pieces.
            checkBox_BOM.Checked = !enableBOM;
            checkBox_BOM.Checked = enableBOM;

            bool enableSpool = PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.EnableSpoolAnnotations;
            this.checkBox_Spools.Checked = !enableSpool;
            this.checkBox_Spools.Checked = enableSpool;

            bool enableWelds = PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.EnableWeldAnnotations;
            checkBox_Welds.Checked = !enableWelds;
            checkBox_Welds.Checked = enableWelds;

            bool enableCutPiece = PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.EnableCutPieceAnnotations;
            checkBox_CutPiece.Checked = !enableCutPiece;
            checkBox_CutPiece.Checked = enableCutPiece;
            // Cleared only after the enable checkboxes, so their forced change events also run
            // with the flag still true.
            m_bInitializing = false;
        }

        /// <summary>
        /// Maps the numeric checkbox Tag to a ShowCoordinatesUI value. Positions 0 to 7 run BOM,
        /// Default, Spool, CutPiece, Weld_Shop, Weld_Field, ValveControl and ValveNonControl. Any
        /// other number gives NotValid.
        /// </summary>
        private ShowCoordinatesUI GetShowCoordinateItemFromIndex(int iIndex)
        {
            switch (iIndex)
            {
                case 0: return ShowCoordinatesUI.BOM;
                case 1: return ShowCoordinatesUI.Default;
                case 2: return ShowCoordinatesUI.Spool;
                case 3: return ShowCoordinatesUI.CutPiece;
                case 4: return ShowCoordinatesUI.Weld_Shop; 
                case 5: return ShowCoordinatesUI.Weld_Field;
                case 6: return ShowCoordinatesUI.ValveControl;
                case 7: return ShowCoordinatesUI.ValveNonControl;
                default: return ShowCoordinatesUI.NotValid;
            }            
        }
              
         /// <summary>
         /// Exact inverse of GetShowCoordinateItemFromIndex, where NotValid and any other value
         /// give -1. Both switches must be edited together for the round trip to hold.
         /// </summary>
         private int GetIndexFromShowCoordinateItem(ShowCoordinatesUI ShowCoordinatesItem)
         {
            switch (ShowCoordinatesItem)
             {
                case ShowCoordinatesUI.BOM: return 0;
                case ShowCoordinatesUI.Default: return 1;
                case ShowCoordinatesUI.Spool: return 2;
                case ShowCoordinatesUI.CutPiece: return 3;
                case ShowCoordinatesUI.Weld_Shop: return 4;
                case ShowCoordinatesUI.Weld_Field: return 5;
                case ShowCoordinatesUI.ValveControl: return 6;
                case ShowCoordinatesUI.ValveNonControl: return 7;
                default: return -1;
                
             }
         }
        
        /// <summary>
        /// Converts a date combo position to a DateStyle: 0 is NoDate, 1 is WithMonth, 2 is
        /// WithoutMonth. Any other index, including -1, falls back to NoDate.
        /// </summary>
        private PnP3dIsoDbx.PnPClientIsoSettings.DateStyle GetDateStyleFromDateIndex(int iIndex)
        {
            PnP3dIsoDbx.PnPClientIsoSettings.DateStyle dateStyle = PnP3dIsoDbx.PnPClientIsoSettings.DateStyle.NoDate;
            switch (iIndex)
            {
                case 0: dateStyle = PnP3dIsoDbx.PnPClientIsoSettings.DateStyle.NoDate; break;
                case 1: dateStyle = PnP3dIsoDbx.PnPClientIsoSettings.DateStyle.WithMonth; break;
                case 2: dateStyle = PnP3dIsoDbx.PnPClientIsoSettings.DateStyle.WithoutMonth; break;
            }            
            return dateStyle;
        }

        /// <summary>
        /// Reverse of GetDateStyleFromDateIndex, except that an unknown style gives -1 here rather
        /// than a default. Setting a combo to -1 clears its selection.
        /// </summary>
        private int GetDateIndexFromDateStyle(PnP3dIsoDbx.PnPClientIsoSettings.DateStyle DateStyle)
        {
            switch (DateStyle)
            {
                case PnP3dIsoDbx.PnPClientIsoSettings.DateStyle.NoDate: return 0;
                case PnP3dIsoDbx.PnPClientIsoSettings.DateStyle.WithMonth: return 1;
                case PnP3dIsoDbx.PnPClientIsoSettings.DateStyle.WithoutMonth: return 2;
                default: return -1; 
            }
        }
       
        /// <summary>
        /// Used by RefreshForm for all four leader-line combos, whose items must be ordered Direct,
        /// Special, NA. An unmapped value returns -1 and leaves that combo with no selection.
        /// </summary>
        private int GetIndexFromLeaderLineType(LeaderLineTypeUI LeaderLineType)
        {
            switch (LeaderLineType)
            {
                case LeaderLineTypeUI.Direct: return 0;
                case LeaderLineTypeUI.Special: return 1;
                case LeaderLineTypeUI.NA: return 2;
                default: return -1;                
            }
        }

        /// <summary>
        /// Inverse of GetIndexFromLeaderLineType for positions 0 to 2. Any other index, such as -1
        /// from an empty selection, becomes Direct instead of failing.
        /// </summary>
        private LeaderLineTypeUI GetLeaderLineTypeFromIndex(int iIndex)
        {
            LeaderLineTypeUI LeaderLineType = LeaderLineTypeUI.Direct;

            switch (iIndex)
            {
                case 0: LeaderLineType = LeaderLineTypeUI.Direct; break;
                case 1: LeaderLineType = LeaderLineTypeUI.Special; break;
                case 2: LeaderLineType = LeaderLineTypeUI.NA; break;
            }

            return LeaderLineType;
        }
    }
}
