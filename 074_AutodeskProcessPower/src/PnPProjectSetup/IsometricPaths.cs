/*
 * Drives the isometric-style page of the project settings dialog: the style drop-down, the style
 * and output folders, drawing type, table overflow, spool sizing, field welds, makeup lengths and
 * a file-naming token editor. Picking a style loads it through PnPIsoSettingsAccess and rebuilds
 * the model-property caches. RefreshForm then copies the loaded settings into the controls while
 * m_bInitializing is set, and the control event handlers go the other way, writing each user edit
 * back to IsoSettingsInteractor or ClientIsoSettingsInteractor. Size and weight boxes show a grey
 * placeholder when empty, handled by SpecialEnter and SpecialLeave. Their Validating handlers
 * cancel the focus change on bad input, and only then do the Validated handlers store the value.
 * The cached property lists and sample values feed the hosted token control, and GetPropertyValue
 * resolves a sample value for one property.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.ObjectManager;
using Autodesk.ProcessPower.Partsdb;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dIsoDbx;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.PnP3dPartsRepository;
using Autodesk.ProcessPower.PnPProjectManagerUI;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;


using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

using HiPPiUtils = Autodesk.ProcessPower.HiPPI.HiPPiUtils;
using static Autodesk.ProcessPower.PnP3dIsoDbx.ConstantStrings;
using IsoConfig = Autodesk.ProcessPower.Iso.Config;
using LSTRING = Autodesk.ProcessPower.ProjectManagerUI.LocalResources;
using OpenFileDialog = Autodesk.AutoCAD.Windows.OpenFileDialog;
using ConstantStrings = Autodesk.ProcessPower.PnP3dIsoDbx.ConstantStrings;

namespace Autodesk.ProcessPower.PnPProjectSetup;
#region IsometricPaths
public partial class IsometricPaths : UserControl
{
    /// <summary>
    /// Set from ParentForm in InitializeForm, so it is null until the control has loaded;
    /// click_buttonNewType passes it to the exclusive-mode check.
    /// </summary>
    private EditProjectSettingsDlg m_form;
    /// <summary>
    /// Static and shared by every instance; GetPnPIsoSettings returns it as is, and
    /// updateInMemoryLDTPath changes it only when it is non-null.
    /// </summary>
    static private PnPClientIsoSettings m_pnpIsoSettings = null;
    /// <summary>
    /// Static value returned unchanged by GetLDTWorkspaceName.
    /// </summary>
    static private string m_wsName = null;
    /// <summary>
    /// Static value returned unchanged by GetLDTHeaderRowName.
    /// </summary>
    static private string m_LDTHeaderRowName = null;
    private const string PREFIXDELIMETERFORUI = "%";
    /// <summary>
    /// True while RefreshForm copies settings into the controls; change handlers test it and skip
    /// writing back, so loading a style does not rewrite what was just read.
    /// </summary>
    private bool m_bInitializing;
    /// <summary>
    /// Separate guard used only around the spool-naming combo update, because that combo's handler
    /// checks this flag and not m_bInitializing.
    /// </summary>
    private bool m_bIsReadingSettings;

    /// <summary>
    /// Replaced with a new SampleInfo each time a style is selected or the XML editor reports a
    /// change; GetPropertyValue returns null while it is null.
    /// </summary>
    private SampleInfo m_cachedSampleInfo = null;  //store friendly display name and sample values in a list
    /// <summary>
    /// Filled by CacheAllModelPropertyItems; CacheAttribues and both GetModelItemInAllItems
    /// overloads depend on it being filled first.
    /// </summary>
    private List<ModelPropertyItem> m_allModelItems = null;    //cache all model items for display
    /// <summary>
    /// Rebuilt by CacheAttribues, starting with the fixed line-number entry and ending sorted by
    /// DisplayName.
    /// </summary>
    private List<ModelPropertyItem> m_existingModelProperites = null;    //cache the model items which contained in document
    /// <summary>
    /// Backing field of the lazy ATRSettingsMgr property; set back to null whenever the style may
    /// have changed, so the next read reloads it.
    /// </summary>
    PnPIsoATRSettingsManager m_atrSettingsManager = null;
    private List<ATRData> m_newAddedProperties = null;  //cache the user defined properties
    /// <summary>
    /// Counts every ATR row seen in CacheAttribues, skipped rows included, and is handed to the
    /// token control.
    /// </summary>
    int m_nAttributeId = 0;  //the attribute id in document;

    /// <summary>
    /// Read-only access to the sample values for the selected style; null before any style has been
    /// selected.
    /// </summary>
    public SampleInfo CachedSampleInfo
    {
        get { return m_cachedSampleInfo; }
    }

    /// <summary>
    /// Reflects the radio button, not the stored setting, so it can differ from the settings until
    /// the change handler has run.
    /// </summary>
    public bool IsSpoolDwg
    {
        get
        {
            return this.radioButton_Spool.Checked;
        }
    }

    /// <summary>
    /// Style name copied in when no styles exist in FetchIsoStyleItems, and the argument used when
    /// RefreshForm reads the spool makeup-length flag.
    /// </summary>
    private static string Default_Style_Name = "Default";

    /// <summary>
    /// File-name token control hosted in token_host; every call on it goes through ?. so nothing
    /// fails if it was not created.
    /// </summary>
    private IsometricFileNamingUserControl m_tokenCtrl;
    /// <summary>
    /// Display names dropped from the list given to the token control; the HashSet uses the default
    /// comparer, so matching is exact and case-sensitive.
    /// </summary>
    static HashSet<string> m_existingModelProperitesToBeFiltered = new HashSet<string>() { "DWGNAME", "SH", "TL" };

    /// <summary>
    /// InitializeComponent must run first because ExtraInitializeComponent uses the
    /// designer-created buttons and token_host.
    /// </summary>
    public IsometricPaths()
    {
        this.InitializeComponent();

        this.ExtraInitializeComponent();
    }

    /// <summary>
    /// Sets the two button images and installs the file-naming token control, once, at
    /// construction.
    /// </summary>
    private void ExtraInitializeComponent()
    {
        this.XMLEditor_button.Image = (Image)HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_XML_EDITOR");
        this.button_NewType.Image = PnP3dUtils.GetNewIsoStyleButtonImage();

        this.InitialzeFileNamingWithTokenCtrl();
    }

    /// <summary>
    /// The token control receives this control in its constructor and becomes the ElementHost
    /// child, replacing the null child set by the designer.
    /// </summary>
    private void InitialzeFileNamingWithTokenCtrl()
    {
        m_tokenCtrl = new IsometricFileNamingUserControl(this);
        this.token_host.Child = m_tokenCtrl;
    }

    /// <summary>
    /// Shows the AutoCAD open dialog limited to folders. It returns true with the chosen path on
    /// OK; otherwise it returns false and sSelectedPath stays empty. The flags exclude FTP sites
    /// and the transfer of remote files.
    /// </summary>
    public static bool selectFolder(out string sSelectedPath, string sTitle)
    {
        sSelectedPath = string.Empty;

        OpenFileDialog.OpenFileDialogFlags openDlgFlags =
            OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles |
            OpenFileDialog.OpenFileDialogFlags.NoFtpSites |
            OpenFileDialog.OpenFileDialogFlags.AllowFoldersOnly;

        OpenFileDialog openDialog = new OpenFileDialog(sTitle, "",
                                            "", "PnP3DIsoBrowseFolderDialog", openDlgFlags);

        if (openDialog.ShowDialog() == DialogResult.OK)
        {
            sSelectedPath = openDialog.Filename;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same flow as selectFolder but for files: sFilterExtentions is passed as the extension filter
    /// and the folders-only flag is left out.
    /// </summary>
    public static bool selectFile(out string sSelectedFile, string sTitle, string sFilterExtentions)
    {
        sSelectedFile = string.Empty;

        OpenFileDialog.OpenFileDialogFlags openDlgFlags =
            OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles |
            OpenFileDialog.OpenFileDialogFlags.NoFtpSites;

        OpenFileDialog openDialog = new OpenFileDialog(sTitle, "",
                                            sFilterExtentions, "PnP3DIsoBrowseFileDialog", openDlgFlags);

        if (openDialog.ShowDialog() == DialogResult.OK)
        {
            sSelectedFile = openDialog.Filename;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds one AvailableIsoType per style whose settings load, and reports through
    /// iSelectedStyleIndex which entry to select.
    /// </summary>
    public static List<AvailableIsoType> FetchIsoStyleItems(out int iSelectedStyleIndex)
    {
        List<AvailableIsoType> iso_styles = new List<AvailableIsoType>();

        string[] strIsoTypes = PnPIsoFilePathsManager.GetIsoTypes();

        // With no styles at all, the default style is copied in and the list is read again, so a
        // project without styles gets one before the list is built.
        if (strIsoTypes.Length == 0)
        {
            PnP3dUtils.CopyDefaultStyle(Default_Style_Name);

            strIsoTypes = PnPIsoFilePathsManager.GetIsoTypes();
        }

        // Index 0 stays in place when neither the current style nor the last opened style is
        // found.
        iSelectedStyleIndex = 0;

        for (int iStyle = 0; iStyle < strIsoTypes.Length; ++iStyle)
        {
            string strStyleName = strIsoTypes[iStyle];

            if (!string.IsNullOrEmpty(strStyleName))
            {
                PnPIsoTypeSettings pnpIsoTypeSettings = PnPIsoSettingsAccess.IsoSettingsManager.LoadIsoSettings(strStyleName);

                if (pnpIsoTypeSettings != null)
                {
                    // The accessed flag is saved before the interactor is built and written back
                    // afterwards, so listing styles leaves it as it was, whatever the calls in
                    // between do to it.
                    bool iso_style_was_accessed_status = pnpIsoTypeSettings.IsoStyleAccessed;

                    // The flag handed to AvailableIsoType is true when the style produces spool
                    // drawings.
                    bool bIsIsoDwg = (new IsoSettingsInteractor(pnpIsoTypeSettings)).IsIsoOrSpoolDrawing() == IsoSettingsInteractor.IsoOrSpoolDwgUI.SpoolDrawing;

                    AvailableIsoType type = new AvailableIsoType(strStyleName, bIsIsoDwg, iso_style_was_accessed_status);

                    iso_styles.Add(type);

                    // Both checks may assign, and the loop runs in order, so the highest matching
                    // index wins; for example, the current style at 1 and the last opened style at
                    // 3 give 3.
                    if (PnPIsoSettingsAccess.CurrentIsoTypeSettings != null &&
                        !string.IsNullOrEmpty(PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName) &&
                        String.Compare(strStyleName, PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        iSelectedStyleIndex = iStyle;
                    }

                    if (string.Compare(strStyleName, PnPIsoSettingsAccess.LastOpenedIsoStyle, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        iSelectedStyleIndex = iStyle;
                    }

                    pnpIsoTypeSettings.IsoStyleAccessed = iso_style_was_accessed_status;
                }
            }
        }

        return iso_styles;
    }

    /// <summary>
    /// Refills the style combo and selects the chosen style. The selection raises
    /// SelectedIndexChanged, which loads the style and refreshes the rest of the page.
    /// </summary>
    public void InitializeForm()
    {
        m_form = (EditProjectSettingsDlg)this.ParentForm;

        // For vault-enabled projects the whole folder group is disabled.
        if (EditProjectSettingsDlg.VaultEnabledProject)
        {
            groupBox_Path.Enabled = false;
        }

        // Clearing resets SelectedIndex to -1, so the assignment below counts as a change and its
        // handler runs even when the same index is chosen again.
        comboBox_IsoType.Items.Clear();

        int iSelectedStyleIndex;

        var iso_styles = FetchIsoStyleItems(out iSelectedStyleIndex);

        if (iso_styles == null)
        {
            return;
        }

        foreach (var iso_style in iso_styles)
        {
            comboBox_IsoType.Items.Add(iso_style);
        }

        // When the index is out of range nothing is selected, and the other controls keep their
        // earlier values.
        if (comboBox_IsoType.Items.Count > iSelectedStyleIndex && iSelectedStyleIndex >= 0)
        {
            comboBox_IsoType.SelectedIndex = iSelectedStyleIndex;
        }
    }

    /// <summary>
    /// Copies the loaded style's settings into the controls. m_bInitializing stays true throughout,
    /// so every change handler raised by these assignments only adjusts control state and does not
    /// store anything. An exception is swallowed, and the flag is still cleared afterwards.
    /// </summary>
    private void RefreshForm()
    {
        m_bInitializing = true;

        try
        {
            /* Drawing type */
            if (PnPIsoSettingsAccess.IsoSettingsInteractor.IsoOrSpoolDrawing == IsoSettingsInteractor.IsoOrSpoolDwgUI.SpoolDrawing)
            {
                // Setting a radio button raises its CheckedChanged handler, which updates the
                // enabled states but returns before storing the drawing type.
                if (!radioButton_Spool.Checked)
                {
                    radioButton_Spool.Checked = true;
                }

                if (radioButton_Isometric.Checked)
                {
                    radioButton_Isometric.Checked = false;
                }
            }
            else
            {
                if (radioButton_Spool.Checked)
                {
                    radioButton_Spool.Checked = false;
                }

                if (!radioButton_Isometric.Checked)
                {
                    radioButton_Isometric.Checked = true;
                }
            }

            // The file-name group is enabled only for isometric drawings; this call also refreshes
            // the token control from the caches built when the style was selected.
            this.UpdateFileNamingFormatControls(!radioButton_Spool.Checked);
            // This relies on m_bIsReadingSettings rather than m_bInitializing, because the naming
            // combo's handler checks only that flag.
            this.UpdateSpoolNamingCombobox();

            /* Table overflow */
            if (PnPIsoSettingsAccess.IsoSettingsInteractor.OverflowTable)
            {
                radioButton_Overflow.Checked = true;
            }
            else
            {
                radioButton_SplitIso.Checked = true;
            }

            /* Spool sizing */
            switch (PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolSplitMethod)
            {
                // Indexes 0, 1 and 2 here must match the cases in
                // comboBox_SpoolSizing_SelectedIndexChanged, which this assignment raises; during
                // the refresh that handler only shows and hides fields.
                case IsoSettingsInteractor.SpoolSplitMethodUI.ByLength:
                    comboBox_SpoolSizing.SelectedIndex = 0;
                    break;
                case IsoSettingsInteractor.SpoolSplitMethodUI.BySize:
                    comboBox_SpoolSizing.SelectedIndex = 1;
                    break;
                case IsoSettingsInteractor.SpoolSplitMethodUI.ByPipelineLength:
                    comboBox_SpoolSizing.SelectedIndex = 2;
                    break;
            }

            // Assigning the opposite value first and then the stored one makes Checked change
            // whatever its earlier state, so CheckedChanged is raised; its handler returns at once
            // while m_bInitializing is set.
            checkBox_PlaceFieldWelds.Checked = !PnPIsoSettingsAccess.IsoSettingsInteractor.PlaceFieldWeldsAtMaxPipeLengths;
            checkBox_PlaceFieldWelds.Checked = PnPIsoSettingsAccess.IsoSettingsInteractor.PlaceFieldWeldsAtMaxPipeLengths;

            // SpecialEnter clears a placeholder and restores the normal text colour before the
            // real value is written, so the value does not appear grey.
            SpecialEnter(ref textBox_MaxPipeLength);
            textBox_MaxPipeLength.Text = FormatSize(PnPIsoSettingsAccess.IsoSettingsInteractor.MaxPipeLength, PnPIsoSettingsAccess.ProjectUnit);

            // Same opposite-then-stored assignment as for the field-weld checkbox.
            checkBox_AddMakeupLength.Checked = !PnPIsoSettingsAccess.IsoSettingsInteractor.AddMakeupLengthToBOM;
            checkBox_AddMakeupLength.Checked = PnPIsoSettingsAccess.IsoSettingsInteractor.AddMakeupLengthToBOM;

            SpecialEnter(ref textBox_MakeupLength);
            textBox_MakeupLength.Text = FormatSize(PnPIsoSettingsAccess.IsoSettingsInteractor.MakeupLength, PnPIsoSettingsAccess.ProjectUnit);

            // Setting Checked raises checkBox_AddMakeupLengthToSpools_CheckedChanged, which has no
            // m_bInitializing check, so the value read here is also written back to every
            // dimension theme.
            checkBox_AddMakeupLengthToSpools.Checked = PnPIsoSettingsAccess.IsoSettingsInteractor.GetAddMakeupLengthForSpool(Default_Style_Name);

            // Enabled only for spool drawings here; UpdateAfterDrawingTypeChanged also requires
            // the makeup-length option.
            this.checkBox_AddMakeupLengthToSpools.Enabled = this.radioButton_Spool.Checked;

            // The array holds width, length and height in that order, the same order
            // textBox_Size_Validated writes; any other length leaves the three boxes as they were.
            double[] dblDimensions = PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolSizeLimits;
            if (dblDimensions != null && dblDimensions.Length == 3)
            {
                SpecialEnter(ref textBox_Width);
                textBox_Width.Text = FormatSize(dblDimensions[0], PnPIsoSettingsAccess.ProjectUnit);

                SpecialEnter(ref textBox_Length);
                textBox_Length.Text = FormatSize(dblDimensions[1], PnPIsoSettingsAccess.ProjectUnit);

                SpecialEnter(ref textBox_Height);
                textBox_Height.Text = FormatSize(dblDimensions[2], PnPIsoSettingsAccess.ProjectUnit);
            }

            SpecialEnter(ref textBox_Weight);
            // The weight is shown as plain ToString output, unlike the lengths, which go through
            // FormatSize.
            textBox_Weight.Text = PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolMaxWeight.ToString();
            label_WeightUnit.Text = FormatWeightLabel(PnPIsoSettingsAccess.ProjectUnit);

            // Folder paths come from the client settings, not from the style settings read above.
            ClientIsoSettingsInteractor clientIsosettingInteractor = PnPIsoSettingsAccess.ClientIsoSettingsInteractor;
            textBox_IsoStyleFilesDir.Text = clientIsosettingInteractor.StyleFilesDirectory;
            textBox_ProdIsoDir.Text = clientIsosettingInteractor.ProdOutputDirectory;
            textBox_QuickIsoDir.Text = clientIsosettingInteractor.QuickOutputDirectory;
        }
        catch
        {
        }

        m_bInitializing = false;
    }

    /// <summary>
    /// Forwards to the token control; does nothing if it does not exist.
    /// </summary>
    public void SaveAttributes()
    {
        m_tokenCtrl?.SaveAttributes();
    }

    /// <summary>
    /// Accepts a path only when a project is open and the path begins with the folder holding the
    /// project file. The comparison is ordinal, so a path that differs only in letter case is
    /// rejected.
    /// </summary>
    private static bool checkFolderValid(string path)
    {
        PlantProject currentProject = PlantApplication.CurrentProject;

        if (currentProject == null)
        {
            return false;
        }

        string projectPath = System.IO.Path.GetDirectoryName(currentProject.FileName);

        // the path must lie under the project folder
        if (!path.StartsWith(projectPath, StringComparison.Ordinal))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the shared static settings, which may be null.
    /// </summary>
    public static PnPClientIsoSettings GetPnPIsoSettings()
    {
        return m_pnpIsoSettings;
    }

    public static string GetLDTWorkspaceName()
    {
        return m_wsName;
    }

    public static string GetLDTHeaderRowName()
    {
        return m_LDTHeaderRowName;
    }

    /// <summary>
    /// Combines feet and inches into inches: 2 and 6 give 2 × 12 + 6 = 30. It returns false with 0
    /// when both parts are empty or a non-empty part fails to parse; an empty part counts as 0.
    /// </summary>
    private static bool CalculateImperialSize(string Feet, string Inches, ref double InputDouble)
    {
        InputDouble = 0;
        if (string.IsNullOrEmpty(Feet) && string.IsNullOrEmpty(Inches))
        {
            return false;
        }

        double valueFt = 0.0;
        if (!string.IsNullOrEmpty(Feet) && !double.TryParse(Feet, out valueFt))
        {
            return false;
        }

        double valueInch = 0.0;
        if (!string.IsNullOrEmpty(Inches) && !double.TryParse(Inches, out valueInch))
        {
            return false;
        }

        InputDouble = valueFt * 12 + valueInch;
        return true;
    }

    /// <summary>
    /// Combines meters and millimeters into millimeters: 1.5 and 20 give 1.5 × 1000 + 20 = 1520.
    /// Only both-empty returns false; a part that fails to parse counts as 0, because TryParse sets
    /// its out value to 0.
    /// </summary>
    private static bool CalculateMetricSize(string Meters, string Millimeters, ref double InputDouble)
    {
        InputDouble = 0.0;

        if (string.IsNullOrEmpty(Meters) && string.IsNullOrEmpty(Millimeters))
        {
            return false;
        }

        double valueM = 0.0;
        if (!string.IsNullOrEmpty(Meters))
        {
            double.TryParse(Meters, out valueM);
        }

        double valueMM = 0.0;
        if (!string.IsNullOrEmpty(Millimeters))
        {
            double.TryParse(Millimeters, out valueMM);
        }

        InputDouble = valueM * 1000 + valueMM;
        return true;
    }

    /// <summary>
    /// Empty text and the four placeholder strings, matched case-insensitively, count as valid and
    /// leave InputDouble untouched, so callers keep their starting value, which is 0.0 in this
    /// file. Any other text is converted from user units by ISOUIUtils, with bShowMessage passed
    /// through.
    /// </summary>
    public static bool ValidateSize(string InputString, ref double InputDouble, ProjectUnitsType ProjectType, bool bShowMessage)
    {
        if (string.IsNullOrEmpty(InputString) ||
                string.Compare(InputString, LSTRING.IDS_ISO_MAXPIPELENFORMAT_I, StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(InputString, LSTRING.IDS_ISO_MAXPIPELENFORMAT_M, StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(InputString, LSTRING.IDS_ISO_WEIGHT_I, StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(InputString, LSTRING.IDS_ISO_WEIGHT_M, StringComparison.OrdinalIgnoreCase) == 0)
        {
            return true;
        }

        return ISOUIUtils.ConvertSizeFromUserUnitsToDouble(InputString, ref InputDouble, ProjectType, bShowMessage);
    }

    /// <summary>
    /// Non-British projects get " mm" appended to the converted text; British projects get the
    /// converter's text alone.
    /// </summary>
    public static string FormatSize(double InputValue, ProjectUnitsType ProjectType)
    {
        string strResult = ISOUIUtils.ConvertSizeFromDoubleToUserUnits(InputValue, ProjectType);
        if (!ProjectType.Equals(Autodesk.ProcessPower.ProjectManager.ProjectUnitsType.British))
        {
            strResult += " mm";
        }

        return strResult;
    }

    /// <summary>
    /// Every unit other than British gets the metric label.
    /// </summary>
    public static string FormatWeightLabel(ProjectUnitsType ProjectType)
    {
        if (ProjectType == ProjectUnitsType.British)
        {
            return LSTRING.IDS_ISOPATH_WEIGHT_IMPERIAL;
        }
        else
        {
            return LSTRING.IDS_ISOPATH_WEIGHT_METRIC;
        }
    }

    /// <summary>
    /// Plain double.TryParse with the current culture and no unit conversion; on failure
    /// InputDouble becomes 0 and false is returned.
    /// </summary>
    public bool ValidateWeight(string InputString, ref double InputDouble)
    {
        return double.TryParse(InputString as string, out InputDouble);
    }

    /// <summary>
    /// Shared Validating logic for the max pipe length and makeup length boxes. Empty text is
    /// accepted and replaced by the grey length placeholder for the project unit. Text that fails
    /// ValidateSize or gives a negative value shows the invalid-entry dialog, cancels the focus
    /// change and selects the text. Zero is accepted here, unlike in textBox_Size_Validating.
    /// </summary>
    public static void ValidateDimension(ref object sender, ref CancelEventArgs e, ProjectUnitsType ProjectType)
    {
        TextBox tb = sender as TextBox;
        if (tb == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(tb.Text))
        {
            if (ProjectType == ProjectUnitsType.British)
            {
                SpecialLeave(ref tb, LSTRING.IDS_ISO_MAXPIPELENFORMAT_I);
            }
            else
            {
                SpecialLeave(ref tb, LSTRING.IDS_ISO_MAXPIPELENFORMAT_M);
            }

            return;
        }

        double value = 0.0;
        if (!ValidateSize(tb.Text, ref value, ProjectType, false) || value < 0.0)
        {
            TaskDialogs.ShowInvalidEntry();
            e.Cancel = true;

            tb.Select(0, tb.Text.Length);  //highlight the error cell
        }
    }

    /// <summary>
    /// Clears the box on entry when it holds any of the four placeholders, whichever one this box
    /// uses; a real value is left alone.
    /// </summary>
    public static void SpecialEnter(ref TextBox TB)
    {
        if (string.Compare(TB.Text, LSTRING.IDS_ISO_MAXPIPELENFORMAT_I, StringComparison.OrdinalIgnoreCase) == 0 ||
            string.Compare(TB.Text, LSTRING.IDS_ISO_MAXPIPELENFORMAT_M, StringComparison.OrdinalIgnoreCase) == 0 ||
            string.Compare(TB.Text, LSTRING.IDS_ISO_WEIGHT_I, StringComparison.OrdinalIgnoreCase) == 0 ||
            string.Compare(TB.Text, LSTRING.IDS_ISO_WEIGHT_M, StringComparison.OrdinalIgnoreCase) == 0)
        {
            TB.Text = string.Empty;
            TB.ForeColor = System.Drawing.SystemColors.WindowText;
        }
    }

    /// <summary>
    /// Puts the given placeholder in light grey into an empty box; non-empty text is not touched.
    /// SpecialEnter undoes it.
    /// </summary>
    public static void SpecialLeave(ref TextBox TB, string Default)
    {
        if (string.IsNullOrEmpty(TB.Text))
        {
            TB.Text = Default;
            TB.ForeColor = System.Drawing.Color.LightGray;
        }
    }

    /// <summary>
    /// Maps combo indexes 0, 1 and 2 to the three file-naming modes; any other index, -1 included,
    /// gives TagNumOnly.
    /// </summary>
    public static IsoSettingsInteractor.FileNamingUI ConvertIndexToFileNamingUI(int iIndex)
    {
        IsoSettingsInteractor.FileNamingUI retVal = IsoSettingsInteractor.FileNamingUI.TagNumOnly;
        switch (iIndex)
        {
            case 0:
                retVal = IsoSettingsInteractor.FileNamingUI.TagNumOnly;
                break;
            case 1:
                retVal = IsoSettingsInteractor.FileNamingUI.PropertyPlusTagNum;
                break;
            case 2:
                retVal = IsoSettingsInteractor.FileNamingUI.PropertyPlusDwgNum;
                break;
        }

        return retVal;
    }

    /// <summary>
    /// Inverse of ConvertIndexToFileNamingUI; a mode not listed gives 0.
    /// </summary>
    public static int ConvertFileNamingUIToIndex(IsoSettingsInteractor.FileNamingUI FileNameFormat)
    {
        int retVal = 0;
        switch (FileNameFormat)
        {
            case Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.FileNamingUI.TagNumOnly:
                retVal = 0;
                break;
            case Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.FileNamingUI.PropertyPlusTagNum:
                retVal = 1;
                break;
            case Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.FileNamingUI.PropertyPlusDwgNum:
                retVal = 2;
                break;
        }

        return retVal;
    }

    /// <summary>
    /// Owner-draw routine for the style combo: the style name in black, then the item's
    /// IsoOrSpoolDwg text in light grey right after it.
    /// </summary>
    public static void DrawIsoStyleItems(object sender, DrawItemEventArgs e, ComboBox combobox_IsoStyle)
    {
        e.DrawBackground();

        // Index is -1 when the combo draws without an item, so only the background is drawn.
        if (e.Index < 0 || e.Index >= combobox_IsoStyle.Items.Count)
        {
            return;
        }

        AvailableIsoType type = combobox_IsoStyle.Items[e.Index] as AvailableIsoType;

        // draw text
        Brush myBrush = Brushes.Black;
        string strText = type.IsoStyleName;

        e.Graphics.DrawString(strText, e.Font, myBrush, e.Bounds, StringFormat.GenericDefault);

        // this is how we add some additional text
        myBrush = Brushes.LightGray;
        // The grey text starts at the measured width of the name: for a name 80 pixels wide it is
        // drawn at x = 80 on the item's row.
        SizeF textSize = e.Graphics.MeasureString(strText, e.Font);
        System.Drawing.Point positionPoint = new System.Drawing.Point((int)textSize.Width, e.Bounds.Y);
        e.Graphics.DrawString(type.IsoOrSpoolDwg, e.Font, myBrush, positionPoint, StringFormat.GenericDefault);

        e.DrawFocusRectangle();
    }

    /// <summary>
    /// Runs InitializeForm on Load, when ParentForm is available for the cast to the settings
    /// dialog.
    /// </summary>
    private void IsometricPaths_Load(object sender, EventArgs e)
    {
        InitializeForm();
    }

    /// <summary>
    /// Creating a style needs exclusive project mode and an OK from the save-changes prompt before
    /// the new-style dialog is shown. On OK the new style is loaded, and InitializeForm rebuilds
    /// the list, selecting the entry that matches the current or last opened style.
    /// </summary>
    private void click_buttonNewType(object sender, EventArgs e)
    {
        if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
        {
            return;
        }

        if (PnP3dUtils.TaskDialogResult.OK == PnP3dUtils.SaveChangesToIsoStyleTaskDlg())
        {
            CreateNewIsoType input = new CreateNewIsoType();

            if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this, input) == DialogResult.OK)
            {
                PnPIsoSettingsAccess.Load(input.GetNewIsoType());

                InitializeForm();
            }
        }
    }

    /// <summary>
    /// Stores the path under the LDT file key in the shared static settings; has no effect while
    /// those settings are null.
    /// </summary>
    private void updateInMemoryLDTPath(string path)
    {
        if (m_pnpIsoSettings != null)
        {
            m_pnpIsoSettings.AddPath(ConstantStrings.LDTFILE, path);
        }
    }

    /// <summary>
    /// Loads the selected style and rebuilds everything derived from it, in an order that matters.
    /// The ATR manager is reset so ATRSettingsMgr reloads for the new style. All model items are
    /// cached before CacheAttribues, which looks items up in that list. RefreshForm runs last
    /// because it hands those caches to the token control.
    /// </summary>
    private void comboBox_IsoType_SelectedIndexChanged(object sender, EventArgs e)
    {
        AvailableIsoType type = comboBox_IsoType.SelectedItem as AvailableIsoType;

        // Null when nothing is selected, for example right after Items.Clear.
        if (type == null)
        {
            return;
        }

        PnPIsoSettingsAccess.Load(type.IsoStyleName);

        m_atrSettingsManager = null;
        CacheAllModelPropertyItems();
        m_cachedSampleInfo = new SampleInfo(type.IsoStyleName);
        CacheAttribues();
        RefreshForm();
    }

    /// <summary>
    /// A chosen folder gets a trailing backslash and goes into the text box. Focus moves to the
    /// box, so leaving it later runs Validating and then Validated, which stores the path. The
    /// button does not cause validation, so clicking it does not validate the box being left.
    /// </summary>
    private void button_ProdDir_Click(object sender, EventArgs e)
    {
        string path;
        string sTitle = LSTRING.IDS_ISOPATH_PRODOUTPUT;

        if (selectFolder(out path, sTitle))
        {
            if (!path.EndsWith("\\", StringComparison.Ordinal))
            {
                path += "\\";
            }

            textBox_ProdIsoDir.Text = path;
            textBox_ProdIsoDir.Focus();
        }
    }

    /// <summary>
    /// Same flow as button_ProdDir_Click, for the quick output folder.
    /// </summary>
    private void button_QuickDir_Click(object sender, EventArgs e)
    {
        string path;
        string sTitle = LSTRING.IDS_ISOPATH_QUICKOUTPUT;

        if (selectFolder(out path, sTitle))
        {
            if (!path.EndsWith("\\", StringComparison.Ordinal))
            {
                path += "\\";
            }

            textBox_QuickIsoDir.Text = path;
            textBox_QuickIsoDir.Focus();
        }
    }

    /// <summary>
    /// Same flow as button_ProdDir_Click, for the style files folder.
    /// </summary>
    private void button_StyleFilesDir_Click(object sender, EventArgs e)
    {
        string path;
        string sTitle = LSTRING.IDS_ISOPATH_STYLEDIR;

        if (selectFolder(out path, sTitle))
        {
            if (!path.EndsWith("\\", StringComparison.Ordinal))
            {
                path += "\\";
            }

            textBox_IsoStyleFilesDir.Text = path;
            textBox_IsoStyleFilesDir.Focus();
        }
    }

    /// <summary>
    /// When Util.ValidateFileNameOrFolder refuses the text, cancelling keeps focus in the box, an
    /// error box is shown and the text is selected for correction.
    /// </summary>
    private void textBox_IsoStyleFilesDir_Validating(object sender, CancelEventArgs e)
    {
        if (!Util.ValidateFileNameOrFolder(textBox_IsoStyleFilesDir.Text))
        {
            e.Cancel = true;

            System.Windows.Forms.MessageBox.Show(this, LSTRING.IDS_ERR_INVALID_FOLDER_NAME, LSTRING.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);

            textBox_IsoStyleFilesDir.Focus();
            textBox_IsoStyleFilesDir.SelectAll();
        }
    }

    /// <summary>
    /// Same check as for the style folder, applied to the production output folder.
    /// </summary>
    private void textBox_ProdIsoDir_Validating(object sender, CancelEventArgs e)
    {
        if (!Util.ValidateFileNameOrFolder(textBox_ProdIsoDir.Text))
        {
            e.Cancel = true;

            System.Windows.Forms.MessageBox.Show(this, LSTRING.IDS_ERR_INVALID_FOLDER_NAME, LSTRING.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);

            textBox_ProdIsoDir.Focus();
            textBox_ProdIsoDir.SelectAll();
        }
    }

    /// <summary>
    /// Same check as for the style folder, applied to the quick output folder.
    /// </summary>
    private void textBox_QuickIsoDir_Validating(object sender, CancelEventArgs e)
    {
        if (!Util.ValidateFileNameOrFolder(textBox_QuickIsoDir.Text))
        {
            e.Cancel = true;

            System.Windows.Forms.MessageBox.Show(this, LSTRING.IDS_ERR_INVALID_FOLDER_NAME, LSTRING.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);

            textBox_QuickIsoDir.Focus();
            textBox_QuickIsoDir.SelectAll();
        }
    }

    /// <summary>
    /// Runs only after Validating accepted the text; during RefreshForm the guard keeps the value
    /// just loaded from being written back.
    /// </summary>
    private void textBox_IsoStyleFilesDir_Validated(object sender, EventArgs e)
    {
        if (m_bInitializing)
        {
            return;
        }

        PnPIsoSettingsAccess.ClientIsoSettingsInteractor.StyleFilesDirectory = textBox_IsoStyleFilesDir.Text;
    }

    /// <summary>
    /// Writes the production output folder to the client settings unless a refresh is running.
    /// </summary>
    private void textBox_ProdIsoDir_Validated(object sender, EventArgs e)
    {
        if (m_bInitializing)
        {
            return;
        }

        PnPIsoSettingsAccess.ClientIsoSettingsInteractor.ProdOutputDirectory = textBox_ProdIsoDir.Text;
    }

    /// <summary>
    /// Writes the quick output folder to the client settings unless a refresh is running.
    /// </summary>
    private void textBox_QuickIsoDir_Validated(object sender, EventArgs e)
    {
        if (m_bInitializing)
        {
            return;
        }

        PnPIsoSettingsAccess.ClientIsoSettingsInteractor.QuickOutputDirectory = textBox_QuickIsoDir.Text;
    }

    /// <summary>
    /// Applies a drawing-type change. Control states are updated even during RefreshForm; only
    /// storing the type and reloading are skipped then.
    /// </summary>
    private void UpdateAfterDrawingTypeChanged(bool bIso)
    {
        this.groupBox_TableOverflow.Enabled = bIso;
        this.label_TableOverflow.Enabled = bIso;
        this.radioButton_Overflow.Enabled = bIso;
        this.radioButton_SplitIso.Enabled = bIso;

        // The spool makeup-length option is usable only for spool drawings with makeup length
        // turned on.
        this.checkBox_AddMakeupLengthToSpools.Enabled =
            !bIso && this.checkBox_AddMakeupLength.Checked;

        // Spool drawings use the overflow option; checking it raises
        // radioButton_Overflow_CheckedChanged, which stores OverflowTable as true outside a
        // refresh.
        if (!bIso)
        {
            this.radioButton_Overflow.Checked = true;
        }

        if (m_bInitializing)
        {
            return;
        }

        if (bIso)
        {
            PnPIsoSettingsAccess.IsoSettingsInteractor.IsoOrSpoolDrawing = IsoSettingsInteractor.IsoOrSpoolDwgUI.IsoDrawing;
        }
        else
        {
            PnPIsoSettingsAccess.IsoSettingsInteractor.IsoOrSpoolDrawing = IsoSettingsInteractor.IsoOrSpoolDwgUI.SpoolDrawing;
        }

        // InitializeForm refills the combo and reselects the style, which reloads it and runs
        // RefreshForm, so the list's drawing-type text and every control follow the new type.
        this.InitializeForm();
    }

    #region Spool sizing
    /// <summary>
    /// First makes every size and weight field visible and enabled, then hides what the chosen
    /// method does not use. By length hides the weight; by size hides the three dimensions; by
    /// pipeline length hides the weight and shows the dimensions disabled.
    /// </summary>
    private void comboBox_SpoolSizing_SelectedIndexChanged(object sender, EventArgs e)
    {
        textBox_Height.Visible = true;
        textBox_Height.Enabled = true;
        label_Height.Visible = true;

        textBox_Length.Visible = true;
        textBox_Length.Enabled = true;
        label_Length.Visible = true;

        textBox_Width.Visible = true;
        textBox_Width.Enabled = true;

        label_Width.Visible = true;

        textBox_Weight.Visible = true;
        textBox_Weight.Enabled = true;
        label_Weight.Visible = true;
        label_WeightUnit.Visible = true;
        label_WeightMoreInfo.Visible = true;

        switch (comboBox_SpoolSizing.SelectedIndex)
        {
            case 0: // length spool
                textBox_Weight.Visible = false;
                label_Weight.Visible = false;
                label_WeightUnit.Visible = false;
                label_WeightMoreInfo.Visible = false;
                break;

            case 1: // size spool
                textBox_Height.Visible = false;
                label_Height.Visible = false;
                textBox_Length.Visible = false;
                label_Length.Visible = false;
                textBox_Width.Visible = false;
                label_Width.Visible = false;
                break;

            case 2: // pipeline spool
                textBox_Weight.Visible = false;
                label_Weight.Visible = false;
                label_WeightUnit.Visible = false;
                label_WeightMoreInfo.Visible = false;

                textBox_Height.Enabled = false;
                label_Height.Enabled = false;
                textBox_Length.Enabled = false;
                label_Length.Enabled = false;
                textBox_Width.Enabled = false;
                label_Width.Enabled = false;
                break;
        }

        // During RefreshForm only the visibility part above runs.
        if (m_bInitializing)
        {
            return;
        }

        switch (comboBox_SpoolSizing.SelectedIndex)
        {
            case 0:
                PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolSplitMethod = IsoSettingsInteractor.SpoolSplitMethodUI.ByLength;

                // Length and size splitting restore the numbering kept in
                // SpoolAnnotationsNumberingState when it has a value; otherwise the numbering
                // stays as it is.
                if (PnPIsoSettingsAccess.CurrentIsoTypeSettings.SpoolAnnotationsNumberingState.HasValue)
                {
                    PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsNumbering = PnPIsoSettingsAccess.CurrentIsoTypeSettings.SpoolAnnotationsNumberingState.Value;
                }

                break;

            case 1:
                PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolSplitMethod = IsoSettingsInteractor.SpoolSplitMethodUI.BySize;

                if (PnPIsoSettingsAccess.CurrentIsoTypeSettings.SpoolAnnotationsNumberingState.HasValue)
                {
                    PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsNumbering = PnPIsoSettingsAccess.CurrentIsoTypeSettings.SpoolAnnotationsNumberingState.Value;
                }

                break;

            case 2:
                PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolSplitMethod = IsoSettingsInteractor.SpoolSplitMethodUI.ByPipelineLength;

                // Pipeline-length splitting forces pipeline-weld numbering whatever was stored.
                PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsNumbering = IsoSettingsInteractor.NumberingTypeUI.PipelineWeld;
                break;
        }
    }

    /// <summary>
    /// Stores the field-weld flag. When it is turned on, the current max pipe length is also stored
    /// if the box parses; a placeholder counts as valid and stores 0.0.
    /// </summary>
    private void checkBox_PlaceFieldWelds_CheckedChanged(object sender, EventArgs e)
    {
        if (m_bInitializing)
        {
            return;
        }

        PnPIsoSettingsAccess.IsoSettingsInteractor.PlaceFieldWeldsAtMaxPipeLengths = checkBox_PlaceFieldWelds.Checked;

        if (checkBox_PlaceFieldWelds.Checked)
        {
            double dblMaxPipeLength = 0.0;

            if (ValidateSize(textBox_MaxPipeLength.Text, ref dblMaxPipeLength,
                             PnPIsoSettingsAccess.ProjectUnit, false))
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.MaxPipeLength = dblMaxPipeLength;
            }
        }
    }

    /// <summary>
    /// Outside a refresh, turns the makeup text box on or off with the option, and keeps the spool
    /// option checked and enabled only for spool drawings with makeup length on.
    /// </summary>
    private void checkBox_AddMakeupLength_CheckedChanged(object sender, EventArgs e)
    {
        if (m_bInitializing)
        {
            return;
        }

        textBox_MakeupLength.Enabled = checkBox_AddMakeupLength.Checked;

        // Setting Checked here raises checkBox_AddMakeupLengthToSpools_CheckedChanged, which
        // writes the value to every dimension theme.
        this.checkBox_AddMakeupLengthToSpools.Checked =
            this.radioButton_Spool.Checked && checkBox_AddMakeupLength.Checked;

        this.checkBox_AddMakeupLengthToSpools.Enabled =
            this.radioButton_Spool.Checked && checkBox_AddMakeupLength.Checked;

        PnPIsoSettingsAccess.IsoSettingsInteractor.AddMakeupLengthToBOM = checkBox_AddMakeupLength.Checked;
    }

    /// <summary>
    /// Clears the placeholder on entry so the user types into an empty box.
    /// </summary>
    private void textBox_MaxPipeLength_Enter(object sender, EventArgs e)
    {
        SpecialEnter(ref textBox_MaxPipeLength);
    }

    /// <summary>
    /// Delegates to ValidateDimension, which accepts zero and rejects negative values.
    /// </summary>
    private void textBox_MaxPipeLength_Validating(object sender, CancelEventArgs e)
    {
        ProjectUnitsType PT = PnPIsoSettingsAccess.ProjectUnit;

        ValidateDimension(ref sender, ref e, PT);
    }

    /// <summary>
    /// Runs after Validating succeeded. Empty text has become the placeholder by then, which
    /// ValidateSize accepts, so 0.0 is stored.
    /// </summary>
    private void textBox_MaxPipeLength_Validated(object sender, EventArgs e)
    {
        double dblMaxPipeLength = 0.0;

        if (!ValidateSize(textBox_MaxPipeLength.Text, ref dblMaxPipeLength, PnPIsoSettingsAccess.ProjectUnit, false))
        {
            return;
        }

        PnPIsoSettingsAccess.IsoSettingsInteractor.MaxPipeLength = dblMaxPipeLength;
    }

    /// <summary>
    /// Same placeholder handling as the max pipe length box.
    /// </summary>
    private void textBox_MakeupLength_Enter(object sender, EventArgs e)
    {
        SpecialEnter(ref textBox_MakeupLength);
    }

    /// <summary>
    /// Same rule as for the max pipe length: zero is allowed and negative values are rejected.
    /// </summary>
    private void textBox_MakeupLength_Validating(object sender, CancelEventArgs e)
    {
        ProjectUnitsType PT = PnPIsoSettingsAccess.ProjectUnit;

        ValidateDimension(ref sender, ref e, PT);
    }

    /// <summary>
    /// Stores the makeup length; a placeholder stores 0.0, as with the max pipe length.
    /// </summary>
    private void textBox_MakeupLength_Validated(object sender, EventArgs e)
    {
        double dblMakeupLength = 0.0;

        if (!ValidateSize(textBox_MakeupLength.Text, ref dblMakeupLength, PnPIsoSettingsAccess.ProjectUnit, false))
        {
            return;
        }

        PnPIsoSettingsAccess.IsoSettingsInteractor.MakeupLength = dblMakeupLength;
    }
    #endregion

    /// <summary>
    /// Shared Enter handler for width, length and height; the sender decides which box is cleared.
    /// </summary>
    private void textBox_Size_Enter(object sender, EventArgs e)
    {
        var textBox = sender as TextBox;
        if (textBox == null)
        {
            return;
        }

        SpecialEnter(ref textBox);
    }

    /// <summary>
    /// Shared Validating handler for the three spool dimensions. Empty text is accepted and becomes
    /// the length placeholder. Otherwise the value must parse and be greater than zero, so 0 is
    /// rejected here, while ValidateDimension accepts it. A failure shows the invalid-entry dialog
    /// without moving focus, cancels and selects the text.
    /// </summary>
    private void textBox_Size_Validating(object sender, CancelEventArgs e)
    {
        TextBox textBox = sender as TextBox;
        if (textBox == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(textBox.Text))
        {
            if (PnPIsoSettingsAccess.ProjectUnit == ProjectUnitsType.British)
            {
                SpecialLeave(ref textBox, LSTRING.IDS_ISO_MAXPIPELENFORMAT_I);
            }
            else
            {
                SpecialLeave(ref textBox, LSTRING.IDS_ISO_MAXPIPELENFORMAT_M);
            }

            return;
        }

        double value = 0;
        if (!ValidateSize(textBox.Text, ref value, PnPIsoSettingsAccess.ProjectUnit, false) || value <= 0)
        {
            TaskDialogs.ShowInvalidEntry(shouldSetFocus: false);
            e.Cancel = true;

            //highlight the error cell
            textBox.Select(0, textBox.Text.Length);
        }
    }

    /// <summary>
    /// Stores all three limits at once, whichever box changed; if any box fails to parse, nothing
    /// is stored. A box holding its placeholder contributes 0.0.
    /// </summary>
    private void textBox_Size_Validated(object sender, EventArgs e)
    {
        double OriginalDimensionX = 0.0;
        double OriginalDimensionY = 0.0;
        double OriginalDimensionZ = 0.0;

        if (!ValidateSize(textBox_Length.Text, ref OriginalDimensionX, PnPIsoSettingsAccess.ProjectUnit, false))
        {
            return;
        }

        if (!ValidateSize(textBox_Width.Text, ref OriginalDimensionY, PnPIsoSettingsAccess.ProjectUnit, false))
        {
            return;
        }

        if (!ValidateSize(textBox_Height.Text, ref OriginalDimensionZ, PnPIsoSettingsAccess.ProjectUnit, false))
        {
            return;
        }

        // The order is width, length, height, matching how RefreshForm reads SpoolSizeLimits:
        // length 6000, width 2000 and height 1500 are stored as {2000, 6000, 1500}.
        PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolSizeLimits = new double[] { OriginalDimensionY, OriginalDimensionX, OriginalDimensionZ };
    }

    /// <summary>
    /// Same placeholder clearing for the weight box.
    /// </summary>
    private void textBox_Weight_Enter(object sender, EventArgs e)
    {
        var textBox = sender as TextBox;
        if (textBox == null)
        {
            return;
        }

        SpecialEnter(ref textBox);
    }

    /// <summary>
    /// Empty text is accepted and gets the weight placeholder for the project unit. Non-numeric
    /// text cancels with the text selected, but unlike the size boxes no dialog is shown.
    /// </summary>
    private void textBox_Weight_Validating(object sender, CancelEventArgs e)
    {
        TextBox textBox = sender as TextBox;
        if (textBox == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(textBox.Text))
        {
            if (PnPIsoSettingsAccess.ProjectUnit == ProjectUnitsType.British)
            {
                SpecialLeave(ref textBox, LSTRING.IDS_ISO_WEIGHT_I);
            }
            else
            {
                SpecialLeave(ref textBox, LSTRING.IDS_ISO_WEIGHT_M);
            }

            return;
        }

        double value = 0;
        if (!ValidateWeight(textBox.Text, ref value))
        {
            e.Cancel = true;

            //highlight the error cell
            textBox.Select(0, textBox.Text.Length);
        }
    }

    /// <summary>
    /// Stores the weight only when the text parses as a number.
    /// </summary>
    private void textBox_Weight_Validated(object sender, EventArgs e)
    {
        double dblWeight = 0.0;

        if (!ValidateWeight(textBox_Weight.Text, ref dblWeight))
        {
            return;
        }

        PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolMaxWeight = dblWeight;
    }

    /// <summary>
    /// Both overflow buttons sit in one group, so checking the split option unchecks this one, and
    /// this handler then stores false.
    /// </summary>
    private void radioButton_Overflow_CheckedChanged(object sender, EventArgs e)
    {
        if (m_bInitializing)
        {
            return;
        }

        PnPIsoSettingsAccess.IsoSettingsInteractor.OverflowTable = radioButton_Overflow.Checked;
    }

    /// <summary>
    /// Delegates owner drawing to the shared static routine.
    /// </summary>
    private void comboBox_IsoType_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
    {
        DrawIsoStyleItems(sender, e, this.comboBox_IsoType);
    }

    /// <summary>
    /// Opens the help topic for spool weight.
    /// </summary>
    private void label_WeightMoreInfo_Click(object sender, EventArgs e)
    {
        HelpHookup.InvokeHelp("IsometricSpoolsWeight");
    }

    /// <summary>
    /// Stores the numbering the user chose; skipped while UpdateSpoolNamingCombobox is setting the
    /// index.
    /// </summary>
    private void comboBox_spoolNaming_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (m_bIsReadingSettings)
        {
            return;
        }

        PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsNumbering =
          this.GetNumberingTypeFromSpoolIndex(this.comboBox_spoolNaming.SelectedIndex);
    }

    /// <summary>
    /// Selects the combo entry for the stored numbering; an unknown type gives -1, which clears the
    /// selection.
    /// </summary>
    private void UpdateSpoolNamingCombobox()
    {
        this.m_bIsReadingSettings = true;

        this.comboBox_spoolNaming.SelectedIndex =
          this.GetSpoolIndexFromNumberingType(PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsNumbering);

        this.m_bIsReadingSettings = false;
    }

    /// <summary>
    /// Index order must match the five resource items the designer adds to comboBox_spoolNaming and
    /// the reverse mapping in GetNumberingTypeFromSpoolIndex.
    /// </summary>
    private int GetSpoolIndexFromNumberingType(IsoSettingsInteractor.NumberingTypeUI NumberingType)
    {
        switch (NumberingType)
        {
            case Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.ByPiece:
                return 0;

            case Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.BySpool:
                return 1;

            case Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.BySpoolField:
                return 2;

            case Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.ByPieceField:
                return 3;

            case Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.PipelineWeld:
                return 4;

            default:
                return -1;
        }
    }

    /// <summary>
    /// Reverse of GetSpoolIndexFromNumberingType; -1 or any index above 4 gives ByPiece.
    /// </summary>
    private IsoSettingsInteractor.NumberingTypeUI GetNumberingTypeFromSpoolIndex(int iIndex)
    {
        IsoSettingsInteractor.NumberingTypeUI retVal = IsoSettingsInteractor.NumberingTypeUI.ByPiece;
        switch (iIndex)
        {
            case 0:
                retVal = IsoSettingsInteractor.NumberingTypeUI.ByPiece;
                break;

            case 1:
                retVal = IsoSettingsInteractor.NumberingTypeUI.BySpool;
                break;

            case 2:
                retVal = IsoSettingsInteractor.NumberingTypeUI.BySpoolField;
                break;

            case 3:
                retVal = IsoSettingsInteractor.NumberingTypeUI.ByPieceField;
                break;

            case 4:
                retVal = IsoSettingsInteractor.NumberingTypeUI.PipelineWeld;
                break;
        }

        return retVal;
    }

    /// <summary>
    /// Builds the token list from the style's file-name prefix properties. Each property found in
    /// m_existingModelProperites by GlobalName, compared case-insensitively, adds a general token.
    /// If it has a delimiter, a delimiter token without a remove button follows. Properties not
    /// found are dropped along with their delimiter. Example: A with '-' then B with none gives A,
    /// '-', B.
    /// </summary>
    private List<TokenItem> GetTokenItemsFromConfig()
    {
        // A null interactor or a null property list gives an empty token list.
        List<IsoConfig.IsoModelPropertyInName> modelPropertiesInName = PnPIsoSettingsAccess.IsoSettingsInteractor?.GetFileNamePrefixModelProperties(true);
        List<TokenItem> result = new List<TokenItem>();

        if (modelPropertiesInName == null)
        {
            return result;
        }

        modelPropertiesInName.ForEach(p =>
        {
            var modelPropertyItem = m_existingModelProperites?.Find(mp => String.Compare(mp.GlobalName, p.Name, StringComparison.OrdinalIgnoreCase) == 0);
            if (modelPropertyItem != null)
            {
                if (!string.IsNullOrEmpty(p.Name))
                {
                    TokenItem token = new TokenItem()
                    {
                        Name = p.Name,
                        DisplayName = modelPropertyItem.DisplayName ?? p.Name,
                        ControlType = TokenControlType.General,
                        Tag = modelPropertyItem,
                    };

                    result.Add(token);
                }

                if (!string.IsNullOrEmpty(p.Delimiter))
                {
                    // The delimiter is also stored on the model item, which both tokens carry as
                    // Tag.
                    modelPropertyItem.Delimeter = p.Delimiter;

                    TokenItem tokenDelimiter = new TokenItem()
                    {
                        Name = p.Delimiter,
                        DisplayName = p.Delimiter,
                        HasRemoveButton = false,
                        Tag = modelPropertyItem,
                    };

                    result.Add(tokenDelimiter);
                }
            }
        });

        return result;
    }

    /// <summary>
    /// Refreshes the file-naming area, which is enabled only for isometric drawings. The token
    /// control gets the filtered property list, all model items and the attribute counter, then the
    /// tokens from the config, and is then asked to refresh its sample.
    /// </summary>
    private void UpdateFileNamingFormatControls(bool bIsIsoDwg)
    {
        if (bIsIsoDwg)
        {
            groupBox_FileName.Enabled = true;
        }
        else
        {
            groupBox_FileName.Enabled = false;
        }

        // Builds the attribute cache on demand when it is missing or empty, for example before any
        // style was selected.
        if (m_existingModelProperites == null || m_existingModelProperites.Count <= 0)
        {
            CacheAttribues();
        }

        var displayItems = this.m_existingModelProperites?.FindAll(p => !m_existingModelProperitesToBeFiltered.Contains(p.DisplayName));
        m_tokenCtrl?.UpdateModelItems(displayItems, this.m_allModelItems, m_nAttributeId);

        var items = GetTokenItemsFromConfig();
        m_tokenCtrl?.UpdateTokenTextBox(items);

        m_tokenCtrl?.UpdateSampleTextBox();
    }

    /// <summary>
    /// Rebuilds m_allModelItems from the title-block form's list, one item per entry with category,
    /// internal name and display name. An empty or null source returns early and leaves the
    /// previous list as it was.
    /// </summary>
    private void CacheAllModelPropertyItems()
    {
        List<ItemForAll> modelItems = IsometricTitleBlockAttributeSetupFrm.GetAllModelPropertyItems();
        if (modelItems == null || modelItems.Count <= 0)
        {
            return;
        }

        if (m_allModelItems == null)
        {
            m_allModelItems = new List<ModelPropertyItem>();
        }
        else if (m_allModelItems.Count > 0)
        {
            m_allModelItems.Clear();
        }

        ModelPropertyItem item = null;
        foreach (ItemForAll newItem in modelItems)
        {
            item = new ModelPropertyItem();
            item.CategoryName = newItem.CategoryName;
            item.PropertyName = newItem.Item.m_internalName;
            item.DisplayName = newItem.Item.m_displayName;

            m_allModelItems.Add(item);
        }
    }

    /// <summary>
    /// Returns the first item whose display name matches case-insensitively; null when the cache is
    /// empty or the name is empty.
    /// </summary>
    private ModelPropertyItem GetModelItemInAllItems(string strDisplayName)
    {
        if (m_allModelItems == null || m_allModelItems.Count <= 0 || string.IsNullOrEmpty(strDisplayName))
        {
            return null;
        }

        foreach (ModelPropertyItem item in m_allModelItems)
        {
            if (string.Compare(item.DisplayName, strDisplayName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Matches the category case-insensitively, and the property name with spaces removed from both
    /// sides, so 'PART NUMBER' matches 'PARTNUMBER'. Returns the instance held in m_allModelItems,
    /// not a copy.
    /// </summary>
    private ModelPropertyItem GetModelItemInAllItems(string strCategoryName, string strProperty)
    {
        if (m_allModelItems == null || m_allModelItems.Count <= 0 || string.IsNullOrEmpty(strProperty))
        {
            return null;
        }

        strProperty = strProperty.Replace(" ", "");
        foreach (ModelPropertyItem item in m_allModelItems)
        {
            string strInternalPropertyName = item.PropertyName.Replace(" ", "");
            if (String.Compare(item.CategoryName, strCategoryName, StringComparison.OrdinalIgnoreCase) == 0 &&
                String.Compare(strInternalPropertyName, strProperty, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Rebuilds m_existingModelProperites from three sources in order: a fixed line-number entry,
    /// the style's ATR table and the style's user title-block attributes. Items whose GlobalName
    /// and DisplayName both match an earlier item are skipped, and the result is sorted by
    /// DisplayName. An exception stops the build and keeps whatever was added so far.
    /// </summary>
    private void CacheAttribues()
    {
        m_nAttributeId = 0;
        try
        {
            if (m_existingModelProperites == null)
            {
                m_existingModelProperites = new List<ModelPropertyItem>();
            }
            else if (m_existingModelProperites.Count > 0)
            {
                m_existingModelProperites.Clear();
            }

            if (m_newAddedProperties == null)
            {
                m_newAddedProperties = new List<ATRData>();
            }
            else if (m_newAddedProperties.Count > 0)
            {
                m_newAddedProperties.Clear();
            }

            // Added first so the list is not empty when DoesItemExist runs, since DoesItemExist
            // reports true for an empty list.
            ModelPropertyItem item = new ModelPropertyItem();
            item.GlobalName = "PIPELINE-REFERENCE";
            item.DisplayName = LSTRING.IDS_ISO_PROPERTIES_LINENUMBER;
            item.PropertyName = "LineNumber";
            item.CategoryName = null;
            m_existingModelProperites.Add(item);

            if (ATRSettingsMgr != null)
            {
                ArrayList modelItemAttributes = ATRSettingsMgr.ATRTable;
                if (modelItemAttributes != null && modelItemAttributes.Count > 0)
                {
                    foreach (ATRData tempItem in modelItemAttributes)
                    {
                        // Counted before any skip, so every ATR row raises the id.
                        m_nAttributeId++;

                        string strProperty = tempItem.Property; //such as COMPONENT.PART_NUMBER
                        if (string.IsNullOrEmpty(strProperty) || !strProperty.Contains("."))
                        {
                            continue;
                        }

                        // Split at the first dot: "COMPONENT.PART_NUMBER" gives category COMPONENT
                        // and property PART_NUMBER; any later dot stays in the property.
                        int index = strProperty.IndexOf(".", StringComparison.Ordinal);
                        string strPropertyName = strProperty.Substring(index + 1);
                        string strCategory = strProperty.Substring(0, index);

                        item = GetModelItemInAllItems(strCategory, strPropertyName);
                        if (item == null)
                        {
                            continue;
                        }

                        // The item is the object held in m_allModelItems, so this sets its
                        // GlobalName there too.
                        item.GlobalName = tempItem.Attribute;

                        // Line numbers are already covered by the fixed first entry.
                        if (string.Compare(item.PropertyName, "LineNumber", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            continue;
                        }

                        if (!DoesItemExist(item))
                        {
                            m_existingModelProperites.Add(item);
                        }
                    }
                }
            }

            Collection<IsoConfig.IsoTitleBlockAttribute> userProperties = PnPIsoSettingsAccess.IsoSettingsInteractor.GetExistingAttributes();
            if (userProperties != null && userProperties.Count > 0)
            {
                foreach (IsoConfig.IsoTitleBlockAttribute attribute in userProperties)
                {
                    // Keys starting with "Attribute", compared case-sensitively, are left out.
                    if (attribute.Key.StartsWith("Attribute", StringComparison.Ordinal))
                    {
                        continue;
                    }

                    // Reuses the model item with that display name when one exists; otherwise it
                    // makes a standalone item without a category whose display and property names
                    // are the tag.
                    item = GetModelItemInAllItems(attribute.Tag);
                    if (item == null)
                    {
                        item = new ModelPropertyItem();
                        item.DisplayName = attribute.Tag;
                        item.PropertyName = attribute.Tag;
                        item.CategoryName = null;
                    }

                    item.GlobalName = attribute.Key;

                    if (!DoesItemExist(item))
                    {
                        m_existingModelProperites.Add(item);
                    }
                }
            }

            // Ordinal sort, so upper-case letters sort before lower-case ones: 'Zone' comes before
            // 'area'.
            m_existingModelProperites.Sort(delegate(ModelPropertyItem x, ModelPropertyItem y)
            {
                return string.Compare(x.DisplayName, y.DisplayName, StringComparison.Ordinal);
            });
        }
        catch
        {
        }
    }

    /// <summary>
    /// Reports true for a null item or an empty list, so such an item is not added. Otherwise it
    /// reports true only when GlobalName and DisplayName both match case-insensitively.
    /// </summary>
    private bool DoesItemExist(ModelPropertyItem checkingItem)
    {
        if (checkingItem == null || m_existingModelProperites == null || m_existingModelProperites.Count <= 0)
        {
            return true;
        }

        foreach (ModelPropertyItem item in m_existingModelProperites)
        {
            if (string.Compare(item.GlobalName, checkingItem.GlobalName, StringComparison.OrdinalIgnoreCase) == 0 &&
                string.Compare(item.DisplayName, checkingItem.DisplayName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Resolves a sample value for one property from the cached SampleInfo. Area, drawing name and
    /// pipe spec come straight from SampleInfo; anything else gets a category and property name
    /// chosen here and is looked up by GetAttributePropertyValue. Returns null without an item or
    /// sample info, and an empty string if a lookup throws.
    /// </summary>
    public string GetPropertyValue(ModelPropertyItem item)
    {
        if (item == null)
        {
            return null;
        }

        if (m_cachedSampleInfo == null)
        {
            return null;
        }

        string strValue = string.Empty;
        try
        {
            string strCategory = item.CategoryName;
            string strProperty = item.PropertyName;
            string strGlobalName = item.GlobalName;

            if (string.Compare(strProperty, "AREA", StringComparison.OrdinalIgnoreCase) == 0)
            {
                strValue = m_cachedSampleInfo.SampleAreaValue;
            }
            else if (string.Compare(strProperty, "DWGNAME", StringComparison.OrdinalIgnoreCase) == 0)
            {
                strValue = m_cachedSampleInfo.SampleDwgNameValue;
            }
            else if (string.Compare(strProperty, "PIPESPEC", StringComparison.OrdinalIgnoreCase) == 0)
            {
                strValue = m_cachedSampleInfo.SamplePipeSpecValue;
            }
            else
            {
                // Uncategorized properties with exactly these names are drawing properties;
                // StringCollection.Contains is case-sensitive, so 'rev' does not match.
                StringCollection drawingProperties = new StringCollection();
                drawingProperties.Add("Unit");
                drawingProperties.Add("Rev");
                drawingProperties.Add("Revision");

                if (string.IsNullOrEmpty(strCategory))
                {
                    if (drawingProperties.Contains(strProperty))
                    {
                        strCategory = "Drawing";
                    }
                    else if (string.Compare(strGlobalName, "PROJECT-IDENTIFIER", StringComparison.OrdinalIgnoreCase) == 0 ||
                             string.Compare(strProperty, "PROJECTID", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // A project id is read as the project number in the General category.
                        strCategory = "General";
                        strProperty = "Project_Number";
                    }
                    else if (string.Compare(strProperty, "LineNumber", StringComparison.OrdinalIgnoreCase) == 0 ||
                             string.Compare(strGlobalName, "PIPELINE-REFERENCE", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The fixed entry from CacheAttribues, with no category and PropertyName
                        // LineNumber, resolves here to P3dLineGroup and LineNumber.
                        strCategory = "P3dLineGroup";
                        strProperty = "LineNumber";
                    }
                }

                // COG X, COG Y, COG Z, Weight and WeightUnit are read from the line group even
                // when the item already had another category.
                if (string.Compare(strProperty, "COG X", StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(strProperty, "COG Y", StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(strProperty, "COG Z", StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(strProperty, "Weight", StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(strProperty, "WeightUnit", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strCategory = "P3dLineGroup";
                }

                strValue = GetAttributePropertyValue(strCategory, strProperty);
            }
        }
        catch
        {
        }

        return strValue;
    }

    /// <summary>
    /// Looks up one value by category. The early return covers every category, so without
    /// line-group samples even drawing and project values come back null.
    /// </summary>
    private string GetAttributePropertyValue(string categoryName, string propertyName)
    {
        if (string.IsNullOrEmpty(propertyName) || m_cachedSampleInfo == null ||
            m_cachedSampleInfo.LineGroupValues == null || m_cachedSampleInfo.LineGroupValues.Count <= 0)
        {
            return null;
        }

        string strValue = null;
        List<KeyValuePair<string, string>> lineGroupValues = m_cachedSampleInfo.LineGroupValues;

        if (string.Compare(categoryName, "P3dLineGroup", StringComparison.OrdinalIgnoreCase) == 0)
        {
            // Line numbers are stored under the key Number; this rename is case-sensitive, while
            // the key search below is not.
            if (propertyName == "LineNumber")
            {
                propertyName = "Number";
            }

            foreach (KeyValuePair<string, string> pair in lineGroupValues)
            {
                if (string.Compare(pair.Key, propertyName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strValue = pair.Value;
                    break;
                }
            }

            // The locked flag is turned into words: "True" in any case gives Locked, and anything
            // else, a missing value included, gives Unlocked.
            if (string.Compare(propertyName, "Locked", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (string.Compare(strValue, "True", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strValue = "Locked";
                }
                else
                {
                    strValue = "Unlocked";
                }
            }
        }
        else if (string.Compare(categoryName, "Drawing", StringComparison.OrdinalIgnoreCase) == 0)
        {
            // The Drawing category knows only the unit and the revision; any other name leaves
            // null.
            if (string.Compare(propertyName, "Unit", StringComparison.OrdinalIgnoreCase) == 0)
            {
                strValue = m_cachedSampleInfo.SampleDrawingUnitValue;
            }
            else if (string.Compare(propertyName, "Revision", StringComparison.OrdinalIgnoreCase) == 0 ||
                     string.Compare(propertyName, "REV", StringComparison.OrdinalIgnoreCase) == 0)
            {
                strValue = PnPIsoPCFWriterUtil.GetRevision();
            }
        }
        else
        {
            // Any other category is read as a project property from the project's PnId part; null
            // when that part is missing.
            Autodesk.ProcessPower.ProjectManager.Project project = PlantApplication.ProjectPart("PnId");
            if (project == null)
            {
                return null;
            }

            project.GetPropertyValue(CategoryType.Project, categoryName, propertyName, ref strValue);
        }

        return strValue;
    }

    /// <summary>
    /// Name of the style selected in the combo, or null when none is selected.
    /// </summary>
    public string CurrentIsoType
    {
        get
        {
            AvailableIsoType type = comboBox_IsoType.SelectedItem as AvailableIsoType;
            if (type == null)
            {
                return null;
            }

            return type.IsoStyleName;
        }
    }

    /// <summary>
    /// Lazily creates the ATR manager for the selected style and keeps it until
    /// m_atrSettingsManager is reset to null. Returns null when no style is selected. If the
    /// constructor throws, the error is swallowed, null is returned and the next read tries again.
    /// </summary>
    public PnPIsoATRSettingsManager ATRSettingsMgr
    {
        get
        {
            if (string.IsNullOrEmpty(CurrentIsoType))
            {
                return null;
            }

            if (m_atrSettingsManager != null)
            {
                return m_atrSettingsManager;
            }

            string strATRFilePath = PnPIsoFilePathsManager.GetATRFilePath(CurrentIsoType, true);

            try
            {
                m_atrSettingsManager = new PnPIsoATRSettingsManager(strATRFilePath, CurrentIsoType);
            }
            catch
            {
            }

            return m_atrSettingsManager;
        }
    }
    /// <summary>
    /// Leave runs before Validating, so an emptied box gets the stored production folder back
    /// before it is checked.
    /// </summary>
    private void textBox_ProdIsoDir_Leave(object sender, EventArgs e)
    {
        var textBox = sender as TextBox;

        if (string.IsNullOrEmpty(textBox.Text))
        {
            textBox.Text = PnPIsoSettingsAccess.ClientIsoSettingsInteractor.ProdOutputDirectory;
        }
    }

    /// <summary>
    /// Same as the production folder: an emptied box gets the stored quick output folder back
    /// before Validating.
    /// </summary>
    private void textBox_QuickIsoDir_Leave(object sender, EventArgs e)
    {
        var textBox = sender as TextBox;

        if (string.IsNullOrEmpty(textBox.Text))
        {
            textBox.Text = PnPIsoSettingsAccess.ClientIsoSettingsInteractor.QuickOutputDirectory;
        }
    }



    /// <summary>
    /// The two drawing-type buttons share a group box, so checking one unchecks the other and both
    /// handlers may run. Each passes the same drawing type, isometric when this button is checked,
    /// so the outcome agrees.
    /// </summary>
    private void radioButton_Isometric_CheckedChanged(object sender, EventArgs e)
    {
        bool bIso = radioButton_Isometric.Checked;
        if (bIso)
        {
            radioButton_Spool.Checked = false;
        }

        this.UpdateAfterDrawingTypeChanged(bIso);
    }

    /// <summary>
    /// Mirror of the isometric handler: passes false, meaning spool, to
    /// UpdateAfterDrawingTypeChanged when this button is checked.
    /// </summary>
    private void radioButton_Spool_CheckedChanged(object sender, EventArgs e)
    {
        bool bSpool = radioButton_Spool.Checked;
        if (bSpool)
        {
            radioButton_Isometric.Checked = false;
        }

        this.UpdateAfterDrawingTypeChanged(!bSpool);
    }

    /// <summary>
    /// The button is disabled while the editor runs, to block a second click. When EnableXMLEditor
    /// returns true, the same cache rebuild as a style change follows, using the current style's
    /// name, and the page is refreshed.
    /// </summary>
    private void XMLEditor_button_Click(object sender, EventArgs e)
    {
        this.XMLEditor_button.Enabled = false;

        if (PnP3dUtils.EnableXMLEditor(this.Handle))
        {
            m_atrSettingsManager = null;
            CacheAllModelPropertyItems();
            m_cachedSampleInfo = new SampleInfo(PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName);
            CacheAttribues();
            this.RefreshForm();
        }

        this.XMLEditor_button.Enabled = true;
    }

    /// <summary>
    /// Writes the checkbox state to every dimension theme of the style; a null theme list does
    /// nothing and any exception is swallowed. There is no m_bInitializing check, so changes made
    /// in code are stored too.
    /// </summary>
    private void checkBox_AddMakeupLengthToSpools_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            PnPIsoSettingsAccess.IsoSettingsInteractor.DimensionThemes?.ForEach(t =>
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.SetAddMakeupLengthForSpool(t, this.checkBox_AddMakeupLengthToSpools.Checked);
            });
        }
        catch
        {
        }
    }
}
#endregion
