/*
 * Edits the project's default ortho style configuration. On Load it reads the config file into
 * m_def, wraps it in an OrthoThemeContext, and fills the style combos, the layer grid and the
 * small-bore size list from that context. Control handlers write the user's choices into the
 * context and set bDataChanged. OK copies the context and control values into m_def and serializes
 * it back to the same file, while Cancel only closes. Each activation reloads the style and layer
 * lists, so styles or layers made through the AutoCAD commands that the buttons launch appear. One
 * shared instance lives in m_Instance until the form closes or ORTHOTBEDITOR drops to 0.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.Ortho;
using Autodesk.ProcessPower.Ortho.Config;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.PartsRepository;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Dialog form whose handlers are wired in InitializeComponent; Load, Activated and FormClosed
    /// together set the lifetime of the shared instance and its event subscription.
    /// </summary>
    public class OrthoGenerationSettingsDlg : Form
    {
        /// <summary>
        /// Set by every handler that changes a setting, and by a config migration;
        /// SaveOrthoSettings writes nothing while it is false.
        /// </summary>
        private bool bDataChanged;

        /// <summary>
        /// Working copy of the settings built from m_def; the grid, the combos and the checkbox
        /// read from it and write into it.
        /// </summary>
        private OrthoThemeContext m_dataContext;

        /// <summary>
        /// Path of the default style config file, or null when that file does not exist; the same
        /// path is used for reading and writing.
        /// </summary>
        private string m_configfilePath;

        /// <summary>
        /// Deserialized config; stays null if the project, the file or deserialization is missing
        /// or fails, and then no data context is built.
        /// </summary>
        private OrthoConfigDefinition m_def;

        /// <summary>
        /// Shared instance handed out by GetInstance; cleared on FormClosed and when ORTHOTBEDITOR
        /// becomes 0, so a closed form is never handed out again.
        /// </summary>
        private static OrthoGenerationSettingsDlg m_Instance;

        /// <summary>
        /// Win32 call used to move keyboard focus to the drawing window before commands are sent to
        /// it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// Default small-bore threshold used for Imperial and MetricMM projects, and for any
        /// project when no piping project is found; 50.0 is the default for Metric projects.
        /// </summary>
        private const double SMALLBORESIZE_INCHDEFAULT = 2.0;
        private const double SMALLBORESIZE_MMDEFAULT   = 50.0;

        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private GroupBox groupBoxLayerSetup;
        private CheckBox cbUseLayerAsModel;
        private Button btnLayerSetup;
        private DataGridView dgLayerSetup;
        private GroupBox groupBoxDefaultStyle;
        private Button btnTxtStyle;
        private ComboBox cmbTxtStyles;
        private Label label4;
        private Button btnMultiLeaderStyle;
        private ComboBox cmbMultiLeaderStyles;
        private Label label2;
        private Button btnDimensionStyle;
        private ComboBox cmbDimensionStyles;
        private Label label1;
        private Button btnHelp;
        private Button btnCancel;
        private Button btnOk;
        private ToolTip toolTip1;
        private DataGridViewTextBoxColumn IsoComponent;
        private DataGridViewComboBoxColumn Layer;
        private ComboBox cmbSmallBorPiping;
        private Label label3;
        private ComboBox cmbModelProperties;

        /// <summary>
        /// Positions of the two grid cells in each row; UpdateLayersSetting reads the scheme name
        /// from cell 0 and the chosen layer from cell 1.
        /// </summary>
        private enum LayerSetupColumn
        {
            OrthoComponent = 0,
            Layer = 1
        }

        /// <summary>
        /// Returns the existing form while one is open, otherwise creates a new one.
        /// </summary>
        public static OrthoGenerationSettingsDlg GetInstance()
        {
            if (null == m_Instance)
            {
                m_Instance = new OrthoGenerationSettingsDlg();
            }
            return m_Instance;
        }

        public OrthoGenerationSettingsDlg()
        {
            InitializeComponent();

            InitializeImageButton();
        }

        /// <summary>
        /// Loads the style button icons and scales the layer icon by the monitor DPI; for example,
        /// a 16x16 ImageList at 1.5 scale becomes 24x24.
        /// </summary>
        private void InitializeImageButton()
        {
            double scaleX = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            double scaleY = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);

            btnDimensionStyle.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_IMAGE_DIMENSION_STYLE_16");
            btnMultiLeaderStyle.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_IMAGE_MULTILEADER_STYLE_16");
            btnTxtStyle.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_IMAGE_TEXT_STYLE_16");

            var imageList = new ImageList();
            imageList.Images.Add("LayerManage", HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ICON_LAYER_16"));
            imageList.ImageSize = new System.Drawing.Size(Convert.ToInt32(imageList.ImageSize.Width * scaleX), Convert.ToInt32(imageList.ImageSize.Height * scaleY));
            btnLayerSetup.Image = imageList.Images["LayerManage"];
        }

        /// <summary>
        /// Sends a command line to the active drawing; an empty command or the lack of an active
        /// document makes this do nothing.
        /// </summary>
        private void ExecuteCmd(string cmd)
        {
            if (string.IsNullOrEmpty(cmd)) return;

            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
            {
                return;
            }

            // The drawing window must hold focus so that the queued strings go to its command line
            // and not to this dialog.
            SetFocus(doc.Window.Handle);

            // Two cancel characters end any command in progress, so the next string starts a fresh
            // command instead of answering a prompt.
            doc.SendStringToExecute("\x03\x03", true, false, false);
            doc.SendStringToExecute(cmd + "\n", true, false, false);
        }

        /// <summary>
        /// Copies the dialog state into m_def and writes it to m_configfilePath; it needs a changed
        /// flag, a context and a definition.
        /// </summary>
        private void SaveOrthoSettings()
        {
            if (bDataChanged && (null != m_dataContext) && (null != m_def))
            {
                bool beUselayerAsModel = cbUseLayerAsModel.Checked;
                m_def.DefaultTheme.BeUseLayerAsModel = beUselayerAsModel;
                // Index 0 is the layers-only entry and index 1 is layers plus properties, matching
                // the order set up in InitializeLayerCheckBox.
                m_def.DefaultTheme.UseModelProperties = cmbModelProperties.SelectedIndex > 0 ? true : false;
                // Per-component layer names are applied only when layers are not used as the
                // model, which is also when the grid is enabled.
                if (!beUselayerAsModel && m_def.DefaultTheme.Symbols?.LayerSchemes != null)
                {
                    foreach (OrthoSymbolLayerScheme scheme in m_def.DefaultTheme.Symbols.LayerSchemes)
                    {
                        // layerMappingDic is filled only after the grid loses focus, so schemes
                        // absent from it keep their current LayerName.
                        if (m_dataContext.layerMappingDic.Keys.Contains(scheme.Name))
                        {
                            scheme.LayerName = m_dataContext.layerMappingDic[scheme.Name];
                        }

                        // Both small-bore schemes receive the same size string from the context.
                        if (0 == string.Compare(scheme.Name, "Small Bore Piping", StringComparison.Ordinal))
                        {
                            scheme.Size = m_dataContext.SmallBorePipingSize.ToString();
                        }

                        if (0 == string.Compare(scheme.Name, "Small Bore Pipe Supports", StringComparison.Ordinal))
                        {
                            scheme.Size = m_dataContext.SmallBorePipingSize.ToString();
                        }
                    }
                }

                // Creates the style holder when the loaded config has none, so the three style
                // names below always have a place to go.
                if (m_def.DefaultTheme.ThemeContext == null)
                    m_def.DefaultTheme.ThemeContext = new OrthoThemeContextStyle();
                // The combo Text is used here; with DropDownList combos that is the selected item,
                // or empty when a list has no entries.
                m_def.DefaultTheme.ThemeContext.DimensionStyle   = cmbDimensionStyles.Text;
                m_def.DefaultTheme.ThemeContext.MultileaderStyle = cmbMultiLeaderStyles.Text;
                m_def.DefaultTheme.ThemeContext.TextStyle        = cmbTxtStyles.Text;

                OrthoConfigDefinition def = Util.Deserialize<OrthoConfigDefinition>(m_configfilePath);

                // Any exception while writing is caught and not reported, so OK closes the dialog
                // whether or not the file was saved.
                try
                {
                    Util.Serialize(m_configfilePath, m_def, true);
                }
                catch (Exception)
                {
                }
            }
        }

        private void btnLayerSetup_Click(object sender, EventArgs e)
        {
            // The underscore and dot prefixes run AutoCAD's English built-in command even if it
            // has been renamed or redefined.
            ExecuteCmd("_.layer");
        }

        private void btnDimensionStyle_Click(object sender, EventArgs e)
        {
            ExecuteCmd("_.dimstyle");
        }

        private void btnMultiLeaderStyle_Click(object sender, EventArgs e)
        {
            ExecuteCmd("_.mleaderstyle");
        }

        private void btnTxtStyle_Click(object sender, EventArgs e)
        {
            ExecuteCmd("_.style");
        }

        /// <summary>
        /// Save runs before Close, because FormClosed clears the shared instance.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            SaveOrthoSettings();
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            InvokeHelp();
        }

        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("OrthoGenerationSettingsDialog");
        }

        /// <summary>
        /// F1 on the form opens the same help topic as the Help button.
        /// </summary>
        private void OrthoGenerationSettingsDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            InvokeHelp();
        }

        /// <summary>
        /// Finds the default ortho style file through the project's Ortho part and deserializes it
        /// into m_def; if the part is missing it returns and leaves both fields unchanged.
        /// </summary>
        private void GetOrthoConfig()
        {
            OrthoProject project = PlantInstance.PlantApplication.ProjectPart("Ortho") as OrthoProject;
            if (null == project)
                return;

            string mainConfigFilePath = project.GetOrthoStyleConfigFile(OrthoProject.DefaultStyleName);
            if (File.Exists(mainConfigFilePath))
            {
                m_configfilePath = mainConfigFilePath;
            }
            else
            {
                m_configfilePath = null;
            }

            if (!string.IsNullOrEmpty(m_configfilePath))
            {
                try
                {
                    OrthoConfigDefinition def = Util.Deserialize<OrthoConfigDefinition>(m_configfilePath);
                    m_def = def;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Builds the context from m_def and then removes duplicate layer names; a migrated config
        /// is marked changed so OK writes the migrated form.
        /// </summary>
        private void InitializeDataContext()
        {
            if (null != m_def)
            {
                if (m_def.MigrateConfig())
                {
                    bDataChanged = true;
                }

                m_dataContext = new OrthoThemeContext(m_def);

                ExtraInitializeDataContext();
            }
        }

        /// <summary>
        /// Replaces the context's layer names with a sorted list that has no duplicates; for
        /// example {"B","A","B"} sorts to {"A","B","B"} and keeps {"A","B"}. An empty list is left
        /// as it is.
        /// </summary>
        private void ExtraInitializeDataContext()
        {
            if (null == m_dataContext)
                return;

            StringCollection layerNames     = m_dataContext.LayerNames;
            int              layerNameCount = layerNames.Count;

            if (1 > layerNameCount)
                return;

            string[] layerNamesArray = new string[layerNameCount];
            layerNames.CopyTo(layerNamesArray, 0);
            // After sorting, duplicates sit next to each other, but the loop checks against every
            // name kept so far, so the result does not depend on that.
            Array.Sort(layerNamesArray);

            StringCollection uniqueLayerNamesSet        = new StringCollection();
            StringCollection uniqueLayerNamesCollection = new StringCollection();

            foreach (string layerName in layerNamesArray)
            {
                if (!uniqueLayerNamesSet.Contains(layerName))
                {
                    uniqueLayerNamesSet.Add(layerName);
                    uniqueLayerNamesCollection.Add(layerName);
                }
            }

            m_dataContext.LayerNames = uniqueLayerNamesCollection;
        }

        /// <summary>
        /// Called on every activation: it builds the context if Load could not, then refreshes
        /// style names and removes duplicate layer names again.
        /// </summary>
        private void ReIntializeDataContext()
        {
            if (null == m_dataContext)
            {
                InitializeDataContext();
            }

            if (null != m_dataContext)
            {
                m_dataContext.GetStylesNames();

                ExtraInitializeDataContext();
            }
        }

        /// <summary>
        /// Setting Checked raises CheckedChanged, but that handler returns early because the
        /// context already holds the same value, so this alone does not mark data changed.
        /// </summary>
        private void InitializeLayerCheckBox()
        {
            if (null == m_dataContext)
                return;

            cbUseLayerAsModel.Checked = m_dataContext.BeUseLayerAsModel;
            cmbModelProperties.Items.Clear();
            cmbModelProperties.Items.Add(Local_Resources.ORTHO_CONFIG_LAYERS_ONLY);
            cmbModelProperties.Items.Add(Local_Resources.ORTHO_CONFIG_LAYERS_AND_PROPS);
            // Setting SelectedIndex raises cmbModelProperties_SelectedIndexChanged, which writes
            // the same value back and sets bDataChanged.
            cmbModelProperties.SelectedIndex = m_dataContext.UseModelProperties == false ? 0 : 1;
            cmbModelProperties.Enabled = m_dataContext.BeUseLayerAsModel;
        }

        /// <summary>
        /// Fills the styles and the layer grid, then disables the grid when layers are used as the
        /// model, matching cbUseLayerAsModel_CheckedChanged.
        /// </summary>
        private void InitializeLayerAndStyleSetting()
        {
            InitializeStylesUI();

            InitializeLayerSetup();

            if (cbUseLayerAsModel.Checked)
            {
                dgLayerSetup.Enabled = false;
            }
            else
            {
                dgLayerSetup.Enabled = true;
            }
        }

        /// <summary>
        /// Refills each style combo from the context, skipping empty names, and selects the stored
        /// style or the first entry; selecting raises the matching SelectedIndexChanged handler,
        /// which stores that choice and sets bDataChanged.
        /// </summary>
        private void InitializeStylesUI()
        {
            if (null == m_dataContext)
                return;

            // Initialize Dimstyle
            cmbDimensionStyles.Items.Clear();
            foreach (string dimStyle in m_dataContext.DimensionStyles)
            {
                if (!string.IsNullOrEmpty(dimStyle))
                {
                    cmbDimensionStyles.Items.Add(dimStyle);
                }
            }

            if (cmbDimensionStyles.Items.Count > 0)
            {
                if (cmbDimensionStyles.Items.Contains(m_dataContext.DimensionStyle))
                {
                    cmbDimensionStyles.SelectedItem = m_dataContext.DimensionStyle;
                }
                else
                {
                    cmbDimensionStyles.SelectedIndex = 0;
                }
            }

            // Initialize Mleaderstyle
            cmbMultiLeaderStyles.Items.Clear();
            foreach (string leaderStyle in m_dataContext.MLeaderStyles)
            {
                if (!string.IsNullOrEmpty(leaderStyle))
                {
                    cmbMultiLeaderStyles.Items.Add(leaderStyle);
                }
            }

            if (cmbMultiLeaderStyles.Items.Count > 0)
            {
                if (cmbMultiLeaderStyles.Items.Contains(m_dataContext.LeaderStyle))
                {
                    cmbMultiLeaderStyles.SelectedItem = m_dataContext.LeaderStyle;
                }
                else
                {
                    cmbMultiLeaderStyles.SelectedIndex = 0;
                }
            }

            // Initialize Textstyle
            cmbTxtStyles.Items.Clear();
            foreach (string textStyle in m_dataContext.TextStyles)
            {
                if (!string.IsNullOrEmpty(textStyle))
                {
                    cmbTxtStyles.Items.Add(textStyle);
                }
            }

            if (cmbTxtStyles.Items.Count > 0)
            {
                if (cmbTxtStyles.Items.Contains(m_dataContext.TextStyle))
                {
                    cmbTxtStyles.SelectedItem = m_dataContext.TextStyle;
                }
                else
                {
                    cmbTxtStyles.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Builds one grid row per layer scheme: a read-only name cell whose Tag holds the scheme
        /// Name used as the save key, and a combo cell listing every layer name. It then fills the
        /// small-bore list.
        /// </summary>
        private void InitializeLayerSetup()
        {
            if (null == m_dataContext)
                return;

            dgLayerSetup.Rows.Clear();
            foreach (System.Collections.Generic.KeyValuePair<string, OrthoSymbolLayerScheme> layer in m_dataContext.layerSchemeMapping)
            {
                OrthoSymbolLayerScheme    orthoScheme    = layer.Value;
                DataGridViewTextBoxCell   orthoComponent = new DataGridViewTextBoxCell();
                orthoComponent.Value                     = orthoScheme.LocalDisplayName;
                orthoComponent.Tag                       = orthoScheme.Name;
                orthoComponent.ToolTipText               = orthoScheme.ToolTip;

                DataGridViewComboBoxCell pipeLayer = new DataGridViewComboBoxCell();
                pipeLayer.DisplayStyle   = DataGridViewComboBoxDisplayStyle.DropDownButton;
                foreach (string layerName in m_dataContext.LayerNames)
                {
                    pipeLayer.Items.Add(layerName);
                }

                DataGridViewRow row      = new DataGridViewRow();
                row.Cells.Add(orthoComponent);
                row.Cells.Add(pipeLayer);

                if(pipeLayer.Items.Count > 0)
                {
                    int index = pipeLayer.Items.IndexOf(orthoScheme.LayerName);
                    // A layer name that is not in the list (IndexOf gives -1) falls back to the
                    // first sorted name; index 0 takes the same branch with the same result.
                    if (index > 0)
                    {
                        pipeLayer.Value = pipeLayer.Items[index];
                    }
                    else
                    {
                        pipeLayer.Value = pipeLayer.Items[0];
                    }
                }

                dgLayerSetup.Rows.Add(row);
                // ReadOnly is set after the row is added, once the cell belongs to the grid.
                orthoComponent.ReadOnly = true;
            }

            // Init small bore size
            double valueSmallBorCurrent = m_dataContext.SmallBorePipingSize;
            string smallBorCurrent = string.Empty;
            StringCollection valueSmallBor = GetDisplaySizeStrings(valueSmallBorCurrent, out smallBorCurrent);
            cmbSmallBorPiping.Items.Clear();
            int iSmallBorIndex = -1;
            foreach (string strSmallBor in valueSmallBor)
            {
                cmbSmallBorPiping.Items.Add(strSmallBor);
                if (strSmallBor == smallBorCurrent)
                {
                    iSmallBorIndex = cmbSmallBorPiping.Items.Count - 1;
                }
            }
            // Selects the entry whose display string matches the current size; otherwise the last,
            // largest listed entry is chosen. Either selection fires
            // cmbSmallBorPiping_SelectedIndexChanged, which stores that size.
            if (iSmallBorIndex >= 0 && iSmallBorIndex < cmbSmallBorPiping.Items.Count)
            {
                cmbSmallBorPiping.SelectedIndex = iSmallBorIndex;
            }
            else
            {
                if (0 < cmbSmallBorPiping.Items.Count)
                {
                    cmbSmallBorPiping.SelectedIndex = cmbSmallBorPiping.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// Order matters: the config must load before the context exists, and the checkbox must be
        /// set before InitializeLayerAndStyleSetting reads it to enable the grid.
        /// </summary>
        private void OrthoGenerationSettingsDlg_Load(object sender, EventArgs e)
        {
            GetOrthoConfig();

            InitializeDataContext();

            InitializeLayerCheckBox();

            InitializeLayerAndStyleSetting();

            // Subscribed here and removed in FormClosed so that a closed form no longer receives
            // AutoCAD events.
            AcadApp.SystemVariableChanged += AcadApp_SystemVariableChanged;
        }

        private void OrthoGenerationSettingsDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            m_Instance = null;

            AcadApp.SystemVariableChanged -= AcadApp_SystemVariableChanged;
        }

        /// <summary>
        /// When ORTHOTBEDITOR is set to 0, the open dialog is closed without saving; changes to
        /// other variables are ignored.
        /// </summary>
        void AcadApp_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            if (0 != string.Compare(e.Name, "ORTHOTBEDITOR", StringComparison.Ordinal))
                return;

            if ((0 == (short)AcadApp.GetSystemVariable("ORTHOTBEDITOR")) && (null != m_Instance))
            {
                m_Instance.Close();
                m_Instance = null;
            }
        }

        /// <summary>
        /// Activation also follows Load on the first show, and it happens again after returning
        /// from a launched command, so the lists are rebuilt each time.
        /// </summary>
        private void OrthoGenerationSettingsDlg_Activated(object sender, EventArgs e)
        {
            ReIntializeDataContext();

            InitializeLayerAndStyleSetting();
        }

        /// <summary>
        /// Stores the chosen dimension style in the context; a null or empty selection, as after
        /// Items.Clear, is ignored.
        /// </summary>
        private void cmbDimensionStyles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (null == m_dataContext)
                return;

            string itemString = cmbDimensionStyles.SelectedItem as string;

            if (string.IsNullOrEmpty(itemString))
                return;

            m_dataContext.DimensionStyle = itemString;

            bDataChanged = true;
        }

        private void cmbMultiLeaderStyles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (null == m_dataContext)
                return;

            string itemString = cmbMultiLeaderStyles.SelectedItem as string;

            if (string.IsNullOrEmpty(itemString))
                return;

            m_dataContext.LeaderStyle = itemString;

            bDataChanged = true;
        }

        private void cmbTxtStyles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (null == m_dataContext)
                return;

            string itemString = cmbTxtStyles.SelectedItem as string;

            if (string.IsNullOrEmpty(itemString))
                return;

            m_dataContext.TextStyle = itemString;

            bDataChanged = true;
        }

        /// <summary>
        /// Rebuilds the context's scheme-to-layer map from the grid. Text typed in an open editing
        /// control is first copied into the current cell, because with EditOnKeystrokeOrF2 that
        /// edit may not be committed yet. Each row's Tag must be a distinct scheme name, since
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        private void UpdateLayersSetting(OrthoThemeContext context, DataGridView dg)
        {
            if ((null == context) || (null == dg))
                return;

            System.Windows.Forms.Control editControl = dg.EditingControl;
            if (null != editControl && !string.IsNullOrEmpty(editControl.Text) && null != dg.CurrentCell)
            {
                dg.CurrentCell.Value = editControl.Text;
            }

            System.Collections.Generic.Dictionary<string, string> dicLayers = new System.Collections.Generic.Dictionary<string, string>();
            foreach (DataGridViewRow row in dg.Rows)
            {
                string layerName = row.Cells[0].Tag as string;
                string component = row.Cells[1].Value.ToString();
                dicLayers.Add(layerName, component);
            }
            context.layerMappingDic = dicLayers;
        }

        /// <summary>
        /// The grid's layer choices reach the context only when focus leaves the grid; saving later
        /// reads them from layerMappingDic.
        /// </summary>
        private void dgLayerSetup_Leave(object sender, EventArgs e)
        {
            if (null == m_dataContext)
                return;

            UpdateLayersSetting(m_dataContext, dgLayerSetup);

            bDataChanged = true;
        }

        /// <summary>
        /// Keeps the grid and the model-properties combo in opposite enabled states; the data is
        /// marked changed only when the value differs from the context.
        /// </summary>
        private void cbUseLayerAsModel_CheckedChanged(object sender, EventArgs e)
        {
            if (cbUseLayerAsModel.Checked)
            {
                dgLayerSetup.Enabled = false;
                cmbModelProperties.Enabled = true;
            }
            else
            {
                dgLayerSetup.Enabled = true;
                cmbModelProperties.Enabled = false;
            }

            if ((null == m_dataContext) || (m_dataContext.BeUseLayerAsModel == cbUseLayerAsModel.Checked))
                return;

            m_dataContext.BeUseLayerAsModel = cbUseLayerAsModel.Checked;

            bDataChanged = true;
        }

        private void cmbModelProperties_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (null == m_dataContext)
                return;

            m_dataContext.UseModelProperties = (cmbModelProperties.SelectedIndex > 0);
            bDataChanged = true;
        }

        /// <summary>
        /// Turns the chosen display string back into a numeric diameter. For MetricMM projects it
        /// takes the alternative diameter, reversing the conversion made in GetDisplaySizeStrings,
        /// so the stored value stays in the pick list's units. Non-positive results are ignored.
        /// </summary>
        private void cmbSmallBorPiping_SelectedIndexChanged(object sender, EventArgs e)
        {
            string stringSize = cmbSmallBorPiping.SelectedItem as string;

            if (string.IsNullOrEmpty(stringSize))
                return;

            NominalDiameter nd = NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, stringSize);
            PipingProject pp = PlantInstance.PlantApplication.ProjectPart("Piping") as PipingProject;
            if (null != pp && pp.ProjectUnitsType == ProjectUnitsType.MetricMM)
            {
                nd = nd.GetAlternativeND(NominalDiameterMap.DefaultMap);
            }

            if (nd.Value > 0.0)
            {
                m_dataContext.SmallBorePipingSize = nd.Value;
                bDataChanged = true;
            }
        }

        /// <summary>
        /// Returns the values of a named pick list from the Piping project part, or an empty
        /// collection when the part or the list is missing.
        /// </summary>
        private StringCollection GetPickListValuesForColumn(string pickListName)
        {
            StringCollection pickListValues = new StringCollection();
            Project project = PlantInstance.PlantApplication.ProjectPart("Piping");
            if (null == project)
                return pickListValues;

            PnPPicklistCollection pnpPickLists = project.Picklists;
            if (!pnpPickLists.Contains(pickListName))
                return pickListValues;

            PnPPicklist pnpPickList = pnpPickLists[pickListName];
            foreach (PnPPicklistItem item in pnpPickList)
            {
                pickListValues.Add(item.Value);
            }

            return pickListValues;
        }

        /// <summary>
        /// Builds the small-bore display strings from the NominalDiameters pick list, appending the
        /// project's unit suffix to each positive number and skipping text that does not parse.
        /// strCurrent returns the display string of the entry whose value equals valueCurrent. If
        /// no entry matches, it returns the display string of the unit default, for example 2.0
        /// with imperial units.
        /// </summary>
        private StringCollection GetDisplaySizeStrings(double valueCurrent, out string strCurrent)
        {
            StringCollection sizes = new StringCollection();
            strCurrent = string.Empty;
            StringCollection nominalDiameters = GetPickListValuesForColumn("NominalDiameters");
            double valueDefault = 0.0;
            string units = NominalDiameter.Imperial;
            PipingProject pj = PlantInstance.PlantApplication.ProjectPart("Piping") as PipingProject;
            if (null != pj)
            {
                if (pj.ProjectUnitsType == ProjectUnitsType.Imperial)
                {
                    units = NominalDiameter.Imperial;
                    valueDefault = SMALLBORESIZE_INCHDEFAULT;
                }
                else if (pj.ProjectUnitsType == ProjectUnitsType.Metric)
                {
                    units = NominalDiameter.Metric;
                    valueDefault = SMALLBORESIZE_MMDEFAULT;
                }
                else if (pj.ProjectUnitsType == ProjectUnitsType.MetricMM)
                {
                    units = NominalDiameter.Metric;
                    valueDefault = SMALLBORESIZE_INCHDEFAULT;
                }
            }
            string strDefault = valueDefault.ToString() + units;
            NominalDiameter ndThreshold = NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, strDefault);
            foreach (string strSize in nominalDiameters)
            {
                double value = 0.0;
                if (double.TryParse(strSize, out value) && value > 0.0)
                {
                    strDefault = strSize + units;
                    NominalDiameter nd = NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, strDefault);
                    // For MetricMM, each entry is shown as its alternative diameter, and the match
                    // is tested on the raw pick list number, not on the converted value.
                    if (pj.ProjectUnitsType == ProjectUnitsType.MetricMM)
                    {
                        nd = nd.GetAlternativeND(NominalDiameterMap.DefaultMap);
                        if (value.Equals(valueCurrent))
                        {
                            ndThreshold = nd;
                        }
                    }
                    if (nd.Value > 0.0)
                    {
                        sizes.Add(nd.ToDisplayString(NominalDiameterMap.DefaultMap));
                    }
                    // Other unit types compare the diameter's own value with the stored size.
                    if (nd.Value.Equals(valueCurrent) && pj.ProjectUnitsType != ProjectUnitsType.MetricMM)
                    {
                        ndThreshold = nd;
                    }
                }
            }
            strCurrent = ndThreshold.ToDisplayString(NominalDiameterMap.DefaultMap);
            return sizes;
        }

        /// <summary>
        /// Disposing the designer container also disposes toolTip1, which was created inside it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies localized layout and text from resources, and wires every
        /// handler used above, including Load, Activated, FormClosed and HelpRequested.
        /// AcceptButton and CancelButton map Enter and Escape to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrthoGenerationSettingsDlg));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            this.panel1 = new Panel();
            this.groupBoxDefaultStyle = new GroupBox();
            this.btnTxtStyle = new Button();
            this.cmbTxtStyles = new ComboBox();
            this.label4 = new Label();
            this.btnMultiLeaderStyle = new Button();
            this.cmbMultiLeaderStyles = new ComboBox();
            this.label2 = new Label();
            this.btnDimensionStyle = new Button();
            this.cmbDimensionStyles = new ComboBox();
            this.label1 = new Label();
            this.groupBoxLayerSetup = new GroupBox();
            this.cmbModelProperties = new ComboBox();
            this.cmbSmallBorPiping = new ComboBox();
            this.label3 = new Label();
            this.cbUseLayerAsModel = new CheckBox();
            this.btnLayerSetup = new Button();
            this.dgLayerSetup = new DataGridView();
            this.IsoComponent = new DataGridViewTextBoxColumn();
            this.Layer = new DataGridViewComboBoxColumn();
            this.btnHelp = new Button();
            this.btnCancel = new Button();
            this.btnOk = new Button();
            this.toolTip1 = new ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.groupBoxDefaultStyle.SuspendLayout();
            this.groupBoxLayerSetup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgLayerSetup)).BeginInit();
            this.SuspendLayout();
            //
            // panel1
            //
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = SystemColors.Window;
            this.panel1.Controls.Add(this.groupBoxDefaultStyle);
            this.panel1.Controls.Add(this.groupBoxLayerSetup);
            this.panel1.Name = "panel1";
            //
            // groupBoxDefaultStyle
            //
            this.groupBoxDefaultStyle.Controls.Add(this.btnTxtStyle);
            this.groupBoxDefaultStyle.Controls.Add(this.cmbTxtStyles);
            this.groupBoxDefaultStyle.Controls.Add(this.label4);
            this.groupBoxDefaultStyle.Controls.Add(this.btnMultiLeaderStyle);
            this.groupBoxDefaultStyle.Controls.Add(this.cmbMultiLeaderStyles);
            this.groupBoxDefaultStyle.Controls.Add(this.label2);
            this.groupBoxDefaultStyle.Controls.Add(this.btnDimensionStyle);
            this.groupBoxDefaultStyle.Controls.Add(this.cmbDimensionStyles);
            this.groupBoxDefaultStyle.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBoxDefaultStyle, "groupBoxDefaultStyle");
            this.groupBoxDefaultStyle.Name = "groupBoxDefaultStyle";
            this.groupBoxDefaultStyle.TabStop = false;
            //
            // btnTxtStyle
            //
            resources.ApplyResources(this.btnTxtStyle, "btnTxtStyle");
            this.btnTxtStyle.Name = "btnTxtStyle";
            this.btnTxtStyle.UseVisualStyleBackColor = true;
            this.btnTxtStyle.Click += new EventHandler(this.btnTxtStyle_Click);
            //
            // cmbTxtStyles
            //
            this.cmbTxtStyles.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbTxtStyles.FormattingEnabled = true;
            resources.ApplyResources(this.cmbTxtStyles, "cmbTxtStyles");
            this.cmbTxtStyles.Name = "cmbTxtStyles";
            this.cmbTxtStyles.SelectedIndexChanged += new EventHandler(this.cmbTxtStyles_SelectedIndexChanged);
            //
            // label4
            //
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            //
            // btnMultiLeaderStyle
            //
            resources.ApplyResources(this.btnMultiLeaderStyle, "btnMultiLeaderStyle");
            this.btnMultiLeaderStyle.Name = "btnMultiLeaderStyle";
            this.btnMultiLeaderStyle.UseVisualStyleBackColor = true;
            this.btnMultiLeaderStyle.Click += new EventHandler(this.btnMultiLeaderStyle_Click);
            //
            // cmbMultiLeaderStyles
            //
            this.cmbMultiLeaderStyles.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbMultiLeaderStyles.FormattingEnabled = true;
            resources.ApplyResources(this.cmbMultiLeaderStyles, "cmbMultiLeaderStyles");
            this.cmbMultiLeaderStyles.Name = "cmbMultiLeaderStyles";
            this.cmbMultiLeaderStyles.SelectedIndexChanged += new EventHandler(this.cmbMultiLeaderStyles_SelectedIndexChanged);
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            //
            // btnDimensionStyle
            //
            resources.ApplyResources(this.btnDimensionStyle, "btnDimensionStyle");
            this.btnDimensionStyle.Name = "btnDimensionStyle";
            this.btnDimensionStyle.UseVisualStyleBackColor = true;
            this.btnDimensionStyle.Click += new EventHandler(this.btnDimensionStyle_Click);
            //
            // cmbDimensionStyles
            //
            this.cmbDimensionStyles.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbDimensionStyles.FormattingEnabled = true;
            resources.ApplyResources(this.cmbDimensionStyles, "cmbDimensionStyles");
            this.cmbDimensionStyles.Name = "cmbDimensionStyles";
            this.cmbDimensionStyles.SelectedIndexChanged += new EventHandler(this.cmbDimensionStyles_SelectedIndexChanged);
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // groupBoxLayerSetup
            //
            this.groupBoxLayerSetup.Controls.Add(this.cmbModelProperties);
            this.groupBoxLayerSetup.Controls.Add(this.cmbSmallBorPiping);
            this.groupBoxLayerSetup.Controls.Add(this.label3);
            this.groupBoxLayerSetup.Controls.Add(this.cbUseLayerAsModel);
            this.groupBoxLayerSetup.Controls.Add(this.btnLayerSetup);
            this.groupBoxLayerSetup.Controls.Add(this.dgLayerSetup);
            resources.ApplyResources(this.groupBoxLayerSetup, "groupBoxLayerSetup");
            this.groupBoxLayerSetup.Name = "groupBoxLayerSetup";
            this.groupBoxLayerSetup.TabStop = false;
            //
            // cmbModelProperties
            //
            this.cmbModelProperties.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbModelProperties.FormattingEnabled = true;
            resources.ApplyResources(this.cmbModelProperties, "cmbModelProperties");
            this.cmbModelProperties.Name = "cmbModelProperties";
            this.cmbModelProperties.SelectedIndexChanged += new EventHandler(this.cmbModelProperties_SelectedIndexChanged);
            //
            // cmbSmallBorPiping
            //
            this.cmbSmallBorPiping.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbSmallBorPiping.FormattingEnabled = true;
            resources.ApplyResources(this.cmbSmallBorPiping, "cmbSmallBorPiping");
            this.cmbSmallBorPiping.Name = "cmbSmallBorPiping";
            this.cmbSmallBorPiping.SelectedIndexChanged += new EventHandler(this.cmbSmallBorPiping_SelectedIndexChanged);
            //
            // label3
            //
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.toolTip1.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
            //
            // cbUseLayerAsModel
            //
            resources.ApplyResources(this.cbUseLayerAsModel, "cbUseLayerAsModel");
            this.cbUseLayerAsModel.Name = "cbUseLayerAsModel";
            this.toolTip1.SetToolTip(this.cbUseLayerAsModel, resources.GetString("cbUseLayerAsModel.ToolTip"));
            this.cbUseLayerAsModel.UseVisualStyleBackColor = true;
            this.cbUseLayerAsModel.CheckedChanged += new EventHandler(this.cbUseLayerAsModel_CheckedChanged);
            //
            // btnLayerSetup
            //
            resources.ApplyResources(this.btnLayerSetup, "btnLayerSetup");
            this.btnLayerSetup.Name = "btnLayerSetup";
            this.btnLayerSetup.UseVisualStyleBackColor = true;
            this.btnLayerSetup.Click += new EventHandler(this.btnLayerSetup_Click);
            //
            // dgLayerSetup
            //
            this.dgLayerSetup.AllowUserToAddRows = false;
            this.dgLayerSetup.AllowUserToDeleteRows = false;
            this.dgLayerSetup.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgLayerSetup.BackgroundColor = SystemColors.Control;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = SystemColors.Control;
            dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.dgLayerSetup.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgLayerSetup.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgLayerSetup.Columns.AddRange(new DataGridViewColumn[] {
            this.IsoComponent,
            this.Layer});
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = SystemColors.Window;
            dataGridViewCellStyle2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            this.dgLayerSetup.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgLayerSetup.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            resources.ApplyResources(this.dgLayerSetup, "dgLayerSetup");
            this.dgLayerSetup.Name = "dgLayerSetup";
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = SystemColors.Control;
            dataGridViewCellStyle3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
            this.dgLayerSetup.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dgLayerSetup.RowHeadersVisible = false;
            this.dgLayerSetup.ShowCellErrors = false;
            this.dgLayerSetup.ShowRowErrors = false;
            this.dgLayerSetup.Leave += new EventHandler(this.dgLayerSetup_Leave);
            //
            // IsoComponent
            //
            resources.ApplyResources(this.IsoComponent, "IsoComponent");
            this.IsoComponent.Name = "IsoComponent";
            this.IsoComponent.ReadOnly = true;
            //
            // Layer
            //
            resources.ApplyResources(this.Layer, "Layer");
            this.Layer.Name = "Layer";
            //
            // btnHelp
            //
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new EventHandler(this.btnHelp_Click);
            //
            // btnCancel
            //
            this.btnCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            //
            // btnOk
            //
            this.btnOk.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            //
            // OrthoGenerationSettingsDlg
            //
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OrthoGenerationSettingsDlg";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Activated += new EventHandler(this.OrthoGenerationSettingsDlg_Activated);
            this.FormClosed += new FormClosedEventHandler(this.OrthoGenerationSettingsDlg_FormClosed);
            this.Load += new EventHandler(this.OrthoGenerationSettingsDlg_Load);
            this.HelpRequested += new HelpEventHandler(this.OrthoGenerationSettingsDlg_HelpRequested);
            this.panel1.ResumeLayout(false);
            this.groupBoxDefaultStyle.ResumeLayout(false);
            this.groupBoxDefaultStyle.PerformLayout();
            this.groupBoxLayerSetup.ResumeLayout(false);
            this.groupBoxLayerSetup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgLayerSetup)).EndInit();
            this.ResumeLayout(false);
        }
    }
};
