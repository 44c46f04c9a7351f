/*
 * Edits isometric drawing themes: a default tab with four annotation style lists and a grid that
 * maps components to layers, and an override tab where each override theme either maps components
 * to layers or puts all of them on one common layer. On Load the form takes a single
 * IsoThemesContext, fills both tabs from it and subscribes to AutoCAD system variable changes, and
 * each Activated reloads style and layer names and rebuilds the lists. Selection handlers write
 * choices straight into that context, and each grid copies its rows back when focus leaves it. OK
 * writes the themes and saves the current iso style settings. Style and layer buttons send
 * commands to the active drawing, and closing clears the shared instance and unsubscribes.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.PnPIsoCore;
using Autodesk.ProcessPower.PnPIsoCore.Themes;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.ProjectManagerUI;

using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

/////////////////////////////////////////////////////////
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Summary description for IsoThemesDlg.
    /// </summary>
    public class IsoThemesDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shared state for the whole form: loaded once on Load, mutated in place by every
        /// selection and grid handler, and persisted only by the OK button.
        /// </summary>
        private IsoThemesContext                m_dataContext;

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TabControl tabThemes;
        private System.Windows.Forms.TabPage tabDefault;
        private System.Windows.Forms.TabPage tabOverride;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;

        #region default theme fileds

        private System.Windows.Forms.GroupBox groupBoxLayerSetup;
        private System.Windows.Forms.GroupBox groupBoxDefaultStyle;

        private System.Windows.Forms.Button btnTxtStyle;
        private System.Windows.Forms.ComboBox cmbTxtStyles;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnTableStyle;
        private System.Windows.Forms.ComboBox cmbTableStyles;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnMultiLeaderStyle;
        private System.Windows.Forms.ComboBox cmbMultiLeaderStyles;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnDimensionStyle;
        private System.Windows.Forms.ComboBox cmbDimensionStyles;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Default theme grid; column 0 holds the read-only component name and column 1 a combo of
        /// layer names, in the order LayerSetupColumn gives.
        /// </summary>
        private System.Windows.Forms.DataGridView dgLayerSetup;
        private DataGridViewTextBoxColumn IsoComponent;
        private DataGridViewComboBoxColumn Layer;

        #endregion

        #region override theme fields

        private System.Windows.Forms.ComboBox cmbOverrideThemes;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox chkPutLayer;
        /// <summary>
        /// Override theme grid with the same column layout; it is disabled and repainted flat while
        /// the theme uses one common layer.
        /// </summary>
        private System.Windows.Forms.DataGridView dgOverrideLayerSetup;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn1;
        /// <summary>
        /// Common layer list used instead of the override grid when chkPutLayer is checked.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbCommonLayer;
        private System.Windows.Forms.Button btnCreateLayer;
        private System.Windows.Forms.Button btnLayerSetup;

        #endregion
        private DataGridViewComboBoxColumn dataGridViewComboBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

        #region session singleton

        /// <summary>
        /// Holds the one dialog handed out by GetInstance; reset to null on FormClosed and by the
        /// ISOTBEDITOR handler, so the next GetInstance builds a new form.
        /// </summary>
        private static IsoThemesDlg m_Instance = null;
        /// <summary>
        /// Lazily creates the dialog on first call and returns the same object until it is closed.
        /// </summary>
        public static IsoThemesDlg GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new IsoThemesDlg();
            }

            return m_Instance;
        }

        #endregion

        /// <summary>
        /// Win32 SetFocus; used to move keyboard focus to the drawing window before command strings
        /// are sent to it.
        /// </summary>
        [DllImportAttribute("user32.dll", EntryPoint = "SetFocus")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        public IsoThemesDlg()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Must follow InitializeComponent, because the buttons it decorates are created there.
            InitializeImageButton();
        }

        #region Element Initialize and Data load

        // initialization of image buttons, by high dpi
        private void InitializeImageButton()
        {
            // Scale factors of the monitor, with IntPtr.Zero passed as the window handle; 1.0
            // means no scaling.
            double xScale = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            double yScale = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);

            btnDimensionStyle.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_IMAGE_DIMENSION_STYLE_16");
            btnMultiLeaderStyle.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_IMAGE_MULTILEADER_STYLE_16");
            btnTableStyle.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_IMAGE_TABLE_STYLE_16");
            btnTxtStyle.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_IMAGE_TEXT_STYLE_16");

            System.Windows.Forms.ImageList iList = new ImageList();
            iList.Images.Add("LayerManage", HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ICON_LAYER_16"));
            // The list's image size is scaled from the ImageList default of 16 by 16, so a scale
            // of 1.5 gives 24 by 24 for the layer buttons.
            iList.ImageSize = new Size(Convert.ToInt32(iList.ImageSize.Width * xScale), Convert.ToInt32(iList.ImageSize.Height * yScale));

            btnCreateLayer.Image = iList.Images["LayerManage"];
            btnLayerSetup.Image = iList.Images["LayerManage"];
        }

        private void IsoThemesDlg_Load(object sender, System.EventArgs e)
        {
            // The context must exist before either tab is filled, since both initializers read
            // from it and return early on null.
            InitializeDataContext();

            InitializeDefaultThemeTab();
            InitializeOverrideThemesTab();
            // Subscribed here and removed in FormClosed; a new delegate for the same instance
            // method compares equal, so the removal matches this one.
            Autodesk.AutoCAD.ApplicationServices.Core.Application .SystemVariableChanged += new Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventHandler(AcadApp_SystemVariableChanged);
        }

        /// <summary>
        /// close iso dialog when ISOTBEDITOR is 0
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AcadApp_SystemVariableChanged(object sender, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
        {
            // Ordinal, case-sensitive match on the variable name; any other system variable change
            // is ignored.
            if (string.Compare(e.Name, "ISOTBEDITOR", StringComparison.Ordinal) != 0)
                return;
            short isTurnOnTableEditor = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ISOTBEDITOR");
            if (0 == isTurnOnTableEditor)
            {
                if (m_Instance != null)
                {
                    // Close raises FormClosed, which also clears m_Instance and unsubscribes this
                    // handler; the assignment after it keeps the field null either way.
                    m_Instance.Close();
                    m_Instance = null;
                }
            }
         }

        private void InitializeDataContext()
        {
            // A second request is made when the first returns null; if both fail, the tab
            // initializers leave their controls empty.
            m_dataContext = PnPIsoSettingsAccess.IsoSettingsInteractor.GetIsoThemesContext();
            if (m_dataContext == null)
            {
                m_dataContext = PnPIsoSettingsAccess.IsoSettingsInteractor.GetIsoThemesContext();
            }
        }

        /// <summary>
        /// Rewrites the context's layer list sorted and without three fixed names, e.g. Pipe,
        /// Area-Draw, Anno becomes Anno, Pipe. An empty or missing list is left as it is.
        /// </summary>
        private void ExtraInitializeDataContext()
        {
            if (m_dataContext == null)
            {
                return;
            }

            StringCollection layers = m_dataContext.LayerNames;
            int count = layers.Count;
            if (count < 1)
            {
                return;
            }

            string[] layerArry = new string[count];
            layers.CopyTo(layerArry, 0);

            // Sorting happens before filtering, so the list stored back, and every layer combo
            // built from it, is in ordinal-sorted order.
            Array.Sort(layerArry);

            StringCollection legacyLayers = new StringCollection();
            legacyLayers.Add("Area-Table");
            legacyLayers.Add("Area-Draw");
            legacyLayers.Add("Area-No-Draw");

            StringCollection newLayerNames = new StringCollection();
            foreach (string item in layerArry)
            {
                if (legacyLayers.Contains(item))
                {
                    continue;
                }
                newLayerNames.Add(item);
            }

            // Replaces the context's collection rather than editing it, and the grids built
            // afterwards read this filtered list.
            m_dataContext.LayerNames = newLayerNames;
        }
        
        // default theme tab
        private void InitializeDefaultThemeTab()
        {
            InitializeStylesUI();
            InitializeDefaultLayerSetup();
        }

        //  Iso Styles
        private void InitializeStylesUI()
        {
            if (m_dataContext == null)
            {
                return;
            }

            #region dimension
            // Clearing can raise SelectedIndexChanged with no selected item; the matching handler
            // ignores empty names, so the context keeps its value.
            cmbDimensionStyles.Items.Clear();

            foreach (string item in m_dataContext.DimensionStyles)
            {
                if (string.IsNullOrEmpty(item))
                    continue;
                cmbDimensionStyles.Items.Add(item);
            }

            if (cmbDimensionStyles.Items.Count > 0
                && cmbDimensionStyles.Items.Contains(m_dataContext.DimensionStyle))
            {
                cmbDimensionStyles.SelectedItem = m_dataContext.DimensionStyle;
            }
            else if (cmbDimensionStyles.Items.Count > 0)
            {
                // Selecting the first entry fires cmbDimensionStyles_SelectedIndexChanged, which
                // writes that fallback name into the context as the current style.
                cmbDimensionStyles.SelectedIndex = 0;
            }

            #endregion

            #region leader
            cmbMultiLeaderStyles.Items.Clear();

            foreach (string item in m_dataContext.MLeaderStyles)
            {
                if (string.IsNullOrEmpty(item))
                    continue;
                cmbMultiLeaderStyles.Items.Add(item);
            }

            if (cmbMultiLeaderStyles.Items.Count > 0
                && cmbMultiLeaderStyles.Items.Contains(m_dataContext.LeaderStyle))
            {
                cmbMultiLeaderStyles.SelectedItem = m_dataContext.LeaderStyle;
            }
            else if (cmbMultiLeaderStyles.Items.Count > 0)
            {
                cmbMultiLeaderStyles.SelectedIndex = 0;
            }

            #endregion

            #region tableStyle
            cmbTableStyles.Items.Clear();

            foreach (string item in m_dataContext.TableStyles)
            {
                if (string.IsNullOrEmpty(item))
                    continue;
                cmbTableStyles.Items.Add(item);
            }

            if (cmbTableStyles.Items.Count > 0
                && cmbTableStyles.Items.Contains(m_dataContext.TableStyle))
            {
                cmbTableStyles.SelectedItem = m_dataContext.TableStyle;
            }
            else if (cmbTableStyles.Items.Count > 0)
            {
                cmbTableStyles.SelectedIndex = 0;
            }
            #endregion

            #region textStyle
            cmbTxtStyles.Items.Clear();

            foreach (string item in m_dataContext.TextStyles)
            {
                if (string.IsNullOrEmpty(item))
                    continue;
                cmbTxtStyles.Items.Add(item);
            }

            if (cmbTxtStyles.Items.Count > 0
                && cmbTxtStyles.Items.Contains(m_dataContext.TextStyle))
            {
                cmbTxtStyles.SelectedItem = m_dataContext.TextStyle;
            }
            else if (cmbTxtStyles.Items.Count > 0)
            {
                cmbTxtStyles.SelectedIndex = 0;
            }
            #endregion
        }

        // theme setup
        private void InitializeDefaultLayerSetup()
        {
            if (m_dataContext == null || m_dataContext.DefaultThemeContext == null)
            {
                return;
            }

            #region layers

            dgLayerSetup.Rows.Clear();

            // Each row gets its own combo cell with its own item list, rather than sharing the
            // column's list.
            foreach (KeyValuePair<string, string> item in m_dataContext.DefaultThemeContext.LayerTypeAndName)
            {
                DataGridViewTextBoxCell isoComponentNameCell = new DataGridViewTextBoxCell();
                isoComponentNameCell.Value = item.Key;                

                DataGridViewComboBoxCell layerNameCell = new DataGridViewComboBoxCell();
                layerNameCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
                foreach (string layerName in m_dataContext.LayerNames)
                {
                    layerNameCell.Items.Add(layerName);
                }

                DataGridViewRow rowSetting = new DataGridViewRow();
                rowSetting.Cells.Add(isoComponentNameCell);
                rowSetting.Cells.Add(layerNameCell);

                if (layerNameCell.Items.Count > 0)
                {
                    // A stored layer found in the list is selected; a missing one falls back to
                    // the first name, e.g. with Anno, Pipe and stored Pipe the cell shows Pipe,
                    // with stored Ghost it shows Anno.
                    int index = layerNameCell.Items.IndexOf(item.Value);
                    if (index > 0)
                    {
                       layerNameCell.Value = layerNameCell.Items[index];
                    }
                    else
                    {
                        layerNameCell.Value = layerNameCell.Items[0];
                    }
                }
                
                dgLayerSetup.Rows.Add(rowSetting);

                // Set after the row joins the grid so the component name cannot be edited; only
                // the layer column is editable.
                isoComponentNameCell.ReadOnly = true;
            }
            #endregion
        }

        // Override Themes
        private void InitializeOverrideThemesTab()
        {
            InitializeOverrideThemesCmb();
        }

        // Override Themes combobox
        private void InitializeOverrideThemesCmb()
        {
            if (m_dataContext == null)
            {
                return;
            }

            cmbOverrideThemes.Items.Clear();

            foreach (IsoThemeContext item in m_dataContext.OverrideThemesConext)
            {
                if (item == null)
                    continue;
                cmbOverrideThemes.Items.Add(item);
            }

            if (cmbOverrideThemes.Items.Count > 0)
            {
                // Setting the index raises cmbOverrideThemes_SelectedIndexChanged, which fills the
                // appearance checkbox and the override grid.
                cmbOverrideThemes.SelectedIndex = 0;
            }
        }

        // current override theme
        private IsoThemeContext GetCurrentOverrideTheme()
        {
            if (cmbOverrideThemes.SelectedItem == null)
            {
                return null;
            }

            IsoThemeContext context = cmbOverrideThemes.SelectedItem as IsoThemeContext;
            if (context != null)
            {
                return context;
            }
            
            return null;
        }
        
        // override themes update
        private void InitializeOverrideThemeAppearance()
        {
            IsoThemeContext context = GetCurrentOverrideTheme();
            if (context == null)
                return;

            chkPutLayer.Enabled = context.LayerSchemesSpecified;
            chkPutLayer.Checked = context.IsAllLayerSame;
        }

        // layer setup update
        private void InitializeOverrideThemeLayerSetup()
        {
            IsoThemeContext context = GetCurrentOverrideTheme();
            if (context == null)
                return;

            dgOverrideLayerSetup.Rows.Clear();

            foreach (KeyValuePair<string, string> item in context.LayerTypeAndName)
            {
                DataGridViewTextBoxCell isoComponentNameCell = new DataGridViewTextBoxCell();
                isoComponentNameCell.Value = item.Key;

                DataGridViewComboBoxCell layerNameCell = new DataGridViewComboBoxCell();
                layerNameCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
                foreach (string layerName in m_dataContext.LayerNames)
                {
                    layerNameCell.Items.Add(layerName);
                }
                // Added after the real layer names, so a component stored with this marker finds
                // it at a position above 0 and shows it.
                layerNameCell.Items.Add(IsoThemeContext.SAMEASDEFAULTTHEME);

                DataGridViewRow rowSetting = new DataGridViewRow();
                rowSetting.Cells.Add(isoComponentNameCell);
                rowSetting.Cells.Add(layerNameCell);

                if (layerNameCell.Items.Count > 0)
                {
                    int index = layerNameCell.Items.IndexOf(item.Value);
                    if (index > 0)
                    {
                        layerNameCell.Value = layerNameCell.Items[index];
                    }
                    else
                    {
                        layerNameCell.Value = layerNameCell.Items[0];
                    }
                }

                dgOverrideLayerSetup.Rows.Add(rowSetting);

                isoComponentNameCell.ReadOnly = true;                
            }

            // With EditOnEnter, a current cell would open its editor at once; clearing it leaves
            // the grid with no cell in edit mode.
            dgOverrideLayerSetup.CurrentCell = null;

            cmbCommonLayer.Items.Clear();
            foreach(string item in m_dataContext.LayerNames)
            {
                cmbCommonLayer.Items.Add(item);
            }

            // The stored common layer is only restored when the theme puts everything on one
            // layer; otherwise the first name is shown, and the change handler does not store it
            // while the checkbox is clear.
            if (cmbCommonLayer.Items.Count > 0
                && context.IsAllLayerSame
                && cmbCommonLayer.Items.Contains(context.LayerNameForAll))
            {
                cmbCommonLayer.SelectedItem = context.LayerNameForAll;
            }
            else if (cmbCommonLayer.Items.Count > 0)
            {
                cmbCommonLayer.SelectedIndex = 0;
            }

            if (context.IsAllLayerSame)
            {
                dgOverrideLayerSetup.Enabled = false;
                cmbCommonLayer.Enabled = true;
            }
            else
            {
                dgOverrideLayerSetup.Enabled = true;
                cmbCommonLayer.Enabled = false;
            }
        }       
        #endregion

        #region other function

        /// <summary>
        /// Sends a command to the active drawing; returns without effect for an empty command or
        /// when no drawing is open.
        /// </summary>
        private void ExecuteCmd(string cmd)
        {
            if (string.IsNullOrEmpty(cmd))
            {
                return;
            }

            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }

            SetFocus(doc.Window.Handle);
            // Two cancels end any command already running so the new one starts at a clean prompt.
            doc.SendStringToExecute("\x03\x03", true, false, false); //ctrl+c * 2
            // The trailing newline submits the command, as Enter would.
            doc.SendStringToExecute(cmd + "\n", true, false, false);
        }

        #endregion


        #region event function

        // default theme styles
        private void btnDimensionStyle_Click(object sender, System.EventArgs e)
        {
            ExecuteCmd("_.dimstyle");
        }

        private void btnMultiLeaderStyle_Click(object sender, System.EventArgs e)
        {
            ExecuteCmd("_.mleaderstyle");
        }

        private void btnTableStyle_Click(object sender, System.EventArgs e)
        {
            ExecuteCmd("_.tablestyle");
        }

        private void btnTxtStyle_Click(object sender, System.EventArgs e)
        {
            ExecuteCmd("_.style");
        }

        private void btnLayerSetup_Click(object sender, System.EventArgs e)
        {
            ExecuteCmd("_.layer");
        }

        /// <summary>
        /// Opens the same layer command as the default tab's layer button.
        /// </summary>
        private void btnCreateLayer_Click(object sender, System.EventArgs e)
        {
            ExecuteCmd("_.layer");
        }
        
        // common
        private void cmbOverrideThemes_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            InitializeOverrideThemeAppearance();
            InitializeOverrideThemeLayerSetup();
        }

        /// <summary>
        /// Persists the in-memory themes, then saves the iso settings under the current style name
        /// when there is one; the button's DialogResult is OK and Close ends with FormClosed.
        /// </summary>
        private void btnOk_Click(object sender, System.EventArgs e)
        {
            if (m_dataContext != null)
            {
                m_dataContext.WriteThemes();
            }

            if (!String.IsNullOrEmpty(PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName))
            {
                PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings(PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName);
            }

            this.Close();
        }

        /// <summary>
        /// Closes without writing; changes already made to the context stay in memory only.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs each time the form regains focus, for example after a style or layer command, so
        /// names created meanwhile appear in the lists.
        /// </summary>
        private void IsoThemesDlg_Activated(object sender, System.EventArgs e)
        {
            if (m_dataContext != null)
            {
                m_dataContext.GetStylesNames();

                try
                {
                    // Any exception from the layer filtering is ignored and the layer list is used
                    // as it was.
                    ExtraInitializeDataContext();
                }
                catch (System.Exception)
                {
                }
            }

            // Rebuilding the grids replaces their rows with the context's current mapping.
            InitializeStylesUI();
            InitializeDefaultLayerSetup();
            InitializeOverrideThemeLayerSetup();
        }

        private void IsoThemesDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Lets GetInstance create a new dialog next time.
            m_Instance = null;

            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged -= new Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventHandler(AcadApp_SystemVariableChanged);
        }
        #endregion

        #region help 
        /// <summary>
        /// Picks the help topic from the selected tab; with any other tab nothing is shown.
        /// </summary>
        private void InvokeHelp()
        {
            TabPage tbCurrent = tabThemes.SelectedTab;
            if (tbCurrent == tabDefault)
            {
                HelpHookup.InvokeHelp("IsoThemesDefaultThemeDialog");
                return;
            }

            if (tbCurrent == tabOverride)
            {
                HelpHookup.InvokeHelp("IsoThemesOverrideThemeDialog");                
            }
        }

        /// <summary>
        /// Raised for F1, so the key and the Help button open the same topic.
        /// </summary>
        private void IsoThemesDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            InvokeHelp();
        }

        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            InvokeHelp();
        }
        #endregion

        #region default theme styles

        /// <summary>
        /// Stores the chosen dimension style in the context; an empty selection, as during
        /// Items.Clear, is ignored. The next three handlers do the same for their styles.
        /// </summary>
        private void cmbDimensionStyles_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_dataContext == null)
            {
                return;
            }

            string styleName = cmbDimensionStyles.SelectedItem as string;
            if (String.IsNullOrEmpty(styleName))
            {
                return;
            }

            m_dataContext.DimensionStyle = styleName;
        }

        private void cmbMultiLeaderStyles_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_dataContext == null)
            {
                return;
            }

            string styleName = cmbMultiLeaderStyles.SelectedItem as string;
            if (String.IsNullOrEmpty(styleName))
            {
                return;
            }

            m_dataContext.LeaderStyle = styleName;
        }

        private void cmbTableStyles_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_dataContext == null)
            {
                return;
            }

            string styleName = cmbTableStyles.SelectedItem as string;
            if (String.IsNullOrEmpty(styleName))
            {
                return;
            }

            m_dataContext.TableStyle = styleName;
        }

        private void cmbTxtStyles_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_dataContext == null)
            {
                return;
            }

            string styleName = cmbTxtStyles.SelectedItem as string;
            if (String.IsNullOrEmpty(styleName))
            {
                return;
            }

            m_dataContext.TextStyle = styleName;
        }

        // helper function to double from "123.3456" or "123 12/13" or "12 2/3"
        private bool TryParseDoubleAndFraction(string strValue, out double value)
        {
            value = 0;

            try
            {
                if (String.IsNullOrEmpty(strValue))
                {
                    return false;
                }

                // Only a positive plain number returns here; zero, a negative or unparsable text
                // falls through to the fraction path.
                if (Double.TryParse(strValue, out value) && value > 0)
                {
                    return true;
                }

                string spaceValue = string.Empty;
                string splitValue = strValue;
                if (splitValue.Contains(" "))
                {
                    int iSpace = splitValue.IndexOf(' ');
                    spaceValue = splitValue.Substring(0, iSpace);
                    splitValue = splitValue.Substring(iSpace + 1, splitValue.Length - iSpace - 1);
                }

                // Without a slash this yields one item and the method returns false, so "0" or
                // "abc" both fail.
                string[] items = splitValue.Split(new char[] { '/' });
                double spaceValueData = 0.0;
                if (!String.IsNullOrEmpty(spaceValue))
                {
                    // The whole-number part must parse and be zero or more; "-1 1/2" returns
                    // false.
                    if (!Double.TryParse(spaceValue, out spaceValueData) || spaceValueData < 0)
                    {
                        return false;
                    }
                }

                if (items.GetLength(0) == 2)
                {
                    double fenziValue, fenmuValue;
                    if (!Double.TryParse(items[0], out fenziValue)
                        || !Double.TryParse(items[1], out fenmuValue))
                    {
                        return false;
                    }

                    // Whole part plus numerator over denominator, e.g. "1 3/4" gives 1 + 0.75 =
                    // 1.75; with no space the whole part is 0, so "3/4" gives 0.75.
                    value = spaceValueData + fenziValue / fenmuValue;

                    return true;
                }

                return false;
            }
            catch (System.Exception)
            {
                // Any exception resets the output to 0 and reports failure.
                value = 0;
                return false;
            }
        }

        #endregion
        
        #region override themes setting

        // appearance
        private void chkPutLayer_CheckedChanged(object sender, System.EventArgs e)
        {
            if (chkPutLayer.Checked)
            {
                cmbCommonLayer.Enabled = true;
                dgOverrideLayerSetup.Enabled = false;
            }
            else
            {
                cmbCommonLayer.Enabled = false;
                dgOverrideLayerSetup.Enabled = true;
            }

            IsoThemeContext context = GetCurrentOverrideTheme();
            if (context == null)
                return;

            context.IsAllLayerSame = chkPutLayer.Checked;
            // Clears the current cell so no editor stays open in a grid that may now be disabled,
            // and repaints it in the matching enabled or disabled look.
            dgOverrideLayerSetup.CurrentCell = null;

            dgOverrideLayerSetup.Invalidate();
        }

        // layer
        private void cmbCommonLayer_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            IsoThemeContext context = GetCurrentOverrideTheme();
            if (context == null)
                return;


            // The common layer is stored only while the checkbox is checked, so rebuilding the
            // list for a per-component theme leaves LayerNameForAll as it was.
            if (!chkPutLayer.Checked)
            {
                return;
            }

            string layerName = cmbCommonLayer.SelectedItem as string;
            if (String.IsNullOrEmpty(layerName))
            {
                return;
            }
              
            context.LayerNameForAll = layerName;
        }
        // layer setting
        private void UpdateLayersSetting(IsoThemeContext context, DataGridView dg)
        {
            if (context == null || dg == null)
            {
                return;
            }
            //End Edit first to take effect of last 
            Control editingControl = dg.EditingControl;
            // A value picked in an open combo editor may not be in its cell yet, so the editor's
            // text is copied into the current cell before rows are read.
            if (editingControl != null && !string.IsNullOrEmpty(editingControl.Text) && dg.CurrentCell != null)
            {
                dg.CurrentCell.Value = editingControl.Text;
            }

            Dictionary<string, string> value = new Dictionary<string, string>();
            foreach (DataGridViewRow rowValue in dg.Rows)
            {
                string key = rowValue.Cells[(int)LayerSetupColumn.IsoComponent].Value.ToString();
                string text = rowValue.Cells[(int)LayerSetupColumn.Layer].Value.ToString();

                // Dictionary.Add throws on a repeated key, so every row must carry a different
                // component name.
                value.Add(key, text);
            }

            context.LayerTypeAndName = value;
        }

        /// <summary>
        /// Focus leaving the default grid is the point where its edits reach the default theme.
        /// </summary>
        private void dgLayerSetup_Leave(object sender, System.EventArgs e)
        {
            if (m_dataContext == null || m_dataContext.DefaultThemeContext == null)
            {
                return;
            }

            UpdateLayersSetting(m_dataContext.DefaultThemeContext, dgLayerSetup);
        }

        /// <summary>
        /// Same as the default grid, but for the theme selected on the override tab.
        /// </summary>
        private void dgOverrideLayerSetup_Leave(object sender, System.EventArgs e)
        {
            IsoThemeContext context = GetCurrentOverrideTheme();
            if (context == null)
                return;

            UpdateLayersSetting(context, dgOverrideLayerSetup);
        }

        // override layer
        private void dgOverrideLayerSetup_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if(dgOverrideLayerSetup.Enabled)
            {
                e.Handled = false;
                return;
            }

            if (e.RowIndex >= 0)
            {
                int dgComboBoxCellWidth = e.CellBounds.Width - 1;
                // In the layer column the fill stops 17 pixels short; a cell 120 wide fills 119 -
                // 17 = 102 pixels. Cells 18 pixels wide or less fill their whole width minus one.
                if ((e.ColumnIndex == (int)LayerSetupColumn.Layer) && (dgComboBoxCellWidth > 17))
                {
                    dgComboBoxCellWidth = dgComboBoxCellWidth - 17;
                }
                try
                {
                    e.Paint(e.CellBounds, DataGridViewPaintParts.Border | DataGridViewPaintParts.ContentBackground);
                    e.Graphics.FillRectangle(new SolidBrush(System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control)), e.CellBounds.X, e.CellBounds.Y, dgComboBoxCellWidth, e.CellBounds.Height - 1);
                    e.Paint(e.CellBounds, DataGridViewPaintParts.ContentForeground);


                }
                catch (System.Exception)
                {
                    // If custom painting fails, the grid paints the cell itself.
                    e.Handled = false;
                    return;
                }

                // Marks the cell as painted, so the grid skips its default drawing.
                e.Handled = true;
            }
        }

        #endregion

        #region clean up

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only on an explicit Dispose are the designer's components released.
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }


        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IsoThemesDlg));
            this.tabThemes = new System.Windows.Forms.TabControl();
            this.tabDefault = new System.Windows.Forms.TabPage();
            this.groupBoxLayerSetup = new System.Windows.Forms.GroupBox();
            this.btnLayerSetup = new System.Windows.Forms.Button();
            this.dgLayerSetup = new System.Windows.Forms.DataGridView();
            this.IsoComponent = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Layer = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.groupBoxDefaultStyle = new System.Windows.Forms.GroupBox();
            this.btnTxtStyle = new System.Windows.Forms.Button();
            this.cmbTxtStyles = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.btnTableStyle = new System.Windows.Forms.Button();
            this.cmbTableStyles = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnMultiLeaderStyle = new System.Windows.Forms.Button();
            this.cmbMultiLeaderStyles = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnDimensionStyle = new System.Windows.Forms.Button();
            this.cmbDimensionStyles = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabOverride = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnCreateLayer = new System.Windows.Forms.Button();
            this.cmbCommonLayer = new System.Windows.Forms.ComboBox();
            this.chkPutLayer = new System.Windows.Forms.CheckBox();
            this.dgOverrideLayerSetup = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewComboBoxColumn1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.cmbOverrideThemes = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.dataGridViewComboBoxColumn2 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabThemes.SuspendLayout();
            this.tabDefault.SuspendLayout();
            this.groupBoxLayerSetup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgLayerSetup)).BeginInit();
            this.groupBoxDefaultStyle.SuspendLayout();
            this.tabOverride.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgOverrideLayerSetup)).BeginInit();
            this.SuspendLayout();
            // 
            // tabThemes
            // 
            this.tabThemes.Controls.Add(this.tabDefault);
            this.tabThemes.Controls.Add(this.tabOverride);
            resources.ApplyResources(this.tabThemes, "tabThemes");
            this.tabThemes.Name = "tabThemes";
            this.tabThemes.SelectedIndex = 0;
            // 
            // tabDefault
            // 
            this.tabDefault.Controls.Add(this.groupBoxLayerSetup);
            this.tabDefault.Controls.Add(this.groupBoxDefaultStyle);
            resources.ApplyResources(this.tabDefault, "tabDefault");
            this.tabDefault.Name = "tabDefault";
            this.tabDefault.UseVisualStyleBackColor = true;
            // 
            // groupBoxLayerSetup
            // 
            this.groupBoxLayerSetup.Controls.Add(this.btnLayerSetup);
            this.groupBoxLayerSetup.Controls.Add(this.dgLayerSetup);
            resources.ApplyResources(this.groupBoxLayerSetup, "groupBoxLayerSetup");
            this.groupBoxLayerSetup.Name = "groupBoxLayerSetup";
            this.groupBoxLayerSetup.TabStop = false;
            // 
            // btnLayerSetup
            // 
            resources.ApplyResources(this.btnLayerSetup, "btnLayerSetup");
            this.btnLayerSetup.Name = "btnLayerSetup";
            this.btnLayerSetup.UseVisualStyleBackColor = true;
            this.btnLayerSetup.Click += new System.EventHandler(this.btnLayerSetup_Click);
            // 
            // dgLayerSetup
            // 
            this.dgLayerSetup.AllowUserToAddRows = false;
            this.dgLayerSetup.AllowUserToDeleteRows = false;
            this.dgLayerSetup.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgLayerSetup.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dgLayerSetup.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgLayerSetup.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.IsoComponent,
            this.Layer});
            this.dgLayerSetup.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            resources.ApplyResources(this.dgLayerSetup, "dgLayerSetup");
            this.dgLayerSetup.Name = "dgLayerSetup";
            this.dgLayerSetup.RowHeadersVisible = false;
            this.dgLayerSetup.ShowCellErrors = false;
            this.dgLayerSetup.ShowRowErrors = false;
            this.dgLayerSetup.Leave += new System.EventHandler(this.dgLayerSetup_Leave);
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
            // groupBoxDefaultStyle
            // 
            this.groupBoxDefaultStyle.Controls.Add(this.btnTxtStyle);
            this.groupBoxDefaultStyle.Controls.Add(this.cmbTxtStyles);
            this.groupBoxDefaultStyle.Controls.Add(this.label4);
            this.groupBoxDefaultStyle.Controls.Add(this.btnTableStyle);
            this.groupBoxDefaultStyle.Controls.Add(this.cmbTableStyles);
            this.groupBoxDefaultStyle.Controls.Add(this.label3);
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
            this.btnTxtStyle.Click += new System.EventHandler(this.btnTxtStyle_Click);
            // 
            // cmbTxtStyles
            // 
            this.cmbTxtStyles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTxtStyles.FormattingEnabled = true;
            resources.ApplyResources(this.cmbTxtStyles, "cmbTxtStyles");
            this.cmbTxtStyles.Name = "cmbTxtStyles";
            this.cmbTxtStyles.SelectedIndexChanged += new System.EventHandler(this.cmbTxtStyles_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // btnTableStyle
            // 
            resources.ApplyResources(this.btnTableStyle, "btnTableStyle");
            this.btnTableStyle.Name = "btnTableStyle";
            this.btnTableStyle.UseVisualStyleBackColor = true;
            this.btnTableStyle.Click += new System.EventHandler(this.btnTableStyle_Click);
            // 
            // cmbTableStyles
            // 
            this.cmbTableStyles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTableStyles.FormattingEnabled = true;
            resources.ApplyResources(this.cmbTableStyles, "cmbTableStyles");
            this.cmbTableStyles.Name = "cmbTableStyles";
            this.cmbTableStyles.SelectedIndexChanged += new System.EventHandler(this.cmbTableStyles_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // btnMultiLeaderStyle
            // 
            resources.ApplyResources(this.btnMultiLeaderStyle, "btnMultiLeaderStyle");
            this.btnMultiLeaderStyle.Name = "btnMultiLeaderStyle";
            this.btnMultiLeaderStyle.UseVisualStyleBackColor = true;
            this.btnMultiLeaderStyle.Click += new System.EventHandler(this.btnMultiLeaderStyle_Click);
            // 
            // cmbMultiLeaderStyles
            // 
            this.cmbMultiLeaderStyles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMultiLeaderStyles.FormattingEnabled = true;
            resources.ApplyResources(this.cmbMultiLeaderStyles, "cmbMultiLeaderStyles");
            this.cmbMultiLeaderStyles.Name = "cmbMultiLeaderStyles";
            this.cmbMultiLeaderStyles.SelectedIndexChanged += new System.EventHandler(this.cmbMultiLeaderStyles_SelectedIndexChanged);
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
            this.btnDimensionStyle.Click += new System.EventHandler(this.btnDimensionStyle_Click);
            // 
            // cmbDimensionStyles
            // 
            this.cmbDimensionStyles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDimensionStyles.FormattingEnabled = true;
            resources.ApplyResources(this.cmbDimensionStyles, "cmbDimensionStyles");
            this.cmbDimensionStyles.Name = "cmbDimensionStyles";
            this.cmbDimensionStyles.SelectedIndexChanged += new System.EventHandler(this.cmbDimensionStyles_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tabOverride
            // 
            this.tabOverride.Controls.Add(this.groupBox2);
            this.tabOverride.Controls.Add(this.cmbOverrideThemes);
            this.tabOverride.Controls.Add(this.label8);
            resources.ApplyResources(this.tabOverride, "tabOverride");
            this.tabOverride.Name = "tabOverride";
            this.tabOverride.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnCreateLayer);
            this.groupBox2.Controls.Add(this.cmbCommonLayer);
            this.groupBox2.Controls.Add(this.chkPutLayer);
            this.groupBox2.Controls.Add(this.dgOverrideLayerSetup);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // btnCreateLayer
            // 
            resources.ApplyResources(this.btnCreateLayer, "btnCreateLayer");
            this.btnCreateLayer.Name = "btnCreateLayer";
            this.btnCreateLayer.UseVisualStyleBackColor = true;
            this.btnCreateLayer.Click += new System.EventHandler(this.btnCreateLayer_Click);
            // 
            // cmbCommonLayer
            // 
            this.cmbCommonLayer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbCommonLayer, "cmbCommonLayer");
            this.cmbCommonLayer.FormattingEnabled = true;
            this.cmbCommonLayer.Name = "cmbCommonLayer";
            this.cmbCommonLayer.SelectedIndexChanged += new System.EventHandler(this.cmbCommonLayer_SelectedIndexChanged);
            // 
            // chkPutLayer
            // 
            resources.ApplyResources(this.chkPutLayer, "chkPutLayer");
            this.chkPutLayer.Name = "chkPutLayer";
            this.chkPutLayer.UseVisualStyleBackColor = true;
            this.chkPutLayer.CheckedChanged += new System.EventHandler(this.chkPutLayer_CheckedChanged);
            // 
            // dgOverrideLayerSetup
            // 
            this.dgOverrideLayerSetup.AllowUserToAddRows = false;
            this.dgOverrideLayerSetup.AllowUserToDeleteRows = false;
            this.dgOverrideLayerSetup.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgOverrideLayerSetup.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dgOverrideLayerSetup.CausesValidation = false;
            this.dgOverrideLayerSetup.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgOverrideLayerSetup.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewComboBoxColumn1});
            this.dgOverrideLayerSetup.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            resources.ApplyResources(this.dgOverrideLayerSetup, "dgOverrideLayerSetup");
            this.dgOverrideLayerSetup.Name = "dgOverrideLayerSetup";
            this.dgOverrideLayerSetup.RowHeadersVisible = false;
            this.dgOverrideLayerSetup.ShowCellErrors = false;
            this.dgOverrideLayerSetup.ShowRowErrors = false;
            this.dgOverrideLayerSetup.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dgOverrideLayerSetup_CellPainting);
            this.dgOverrideLayerSetup.Leave += new System.EventHandler(this.dgOverrideLayerSetup_Leave);
            // 
            // dataGridViewTextBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewComboBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewComboBoxColumn1, "dataGridViewComboBoxColumn1");
            this.dataGridViewComboBoxColumn1.Name = "dataGridViewComboBoxColumn1";
            // 
            // cmbOverrideThemes
            // 
            this.cmbOverrideThemes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOverrideThemes.FormattingEnabled = true;
            this.cmbOverrideThemes.Items.AddRange(new object[] {
            resources.GetString("cmbOverrideThemes.Items"),
            resources.GetString("cmbOverrideThemes.Items1"),
            resources.GetString("cmbOverrideThemes.Items2")});
            resources.ApplyResources(this.cmbOverrideThemes, "cmbOverrideThemes");
            this.cmbOverrideThemes.Name = "cmbOverrideThemes";
            this.cmbOverrideThemes.SelectedIndexChanged += new System.EventHandler(this.cmbOverrideThemes_SelectedIndexChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // dataGridViewComboBoxColumn2
            // 
            resources.ApplyResources(this.dataGridViewComboBoxColumn2, "dataGridViewComboBoxColumn2");
            this.dataGridViewComboBoxColumn2.Name = "dataGridViewComboBoxColumn2";
            // 
            // dataGridViewTextBoxColumn2
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // IsoThemesDlg
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.tabThemes);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IsoThemesDlg";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Activated += new System.EventHandler(this.IsoThemesDlg_Activated);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.IsoThemesDlg_FormClosed);
            this.Load += new System.EventHandler(this.IsoThemesDlg_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.IsoThemesDlg_HelpRequested);
            this.tabThemes.ResumeLayout(false);
            this.tabDefault.ResumeLayout(false);
            this.groupBoxLayerSetup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgLayerSetup)).EndInit();
            this.groupBoxDefaultStyle.ResumeLayout(false);
            this.groupBoxDefaultStyle.PerformLayout();
            this.tabOverride.ResumeLayout(false);
            this.tabOverride.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgOverrideLayerSetup)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Column positions shared by both layer grids: component name at 0 and layer at 1,
        /// as the layer mapping and the painter read them.
        /// </summary>
        private enum LayerSetupColumn : int
        {
            IsoComponent = 0,
            Layer = 1,
        }
    }
}
