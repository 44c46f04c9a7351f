using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Autodesk.ProcessPower.ReportCreator.Resources
{
  /// <summary>Strongly typed access to the localized strings and images of the report creator</summary>
  [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  [DebuggerNonUserCode]
  public class ReportCreator
  {
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal ReportCreator()
    {
    }

    /// <summary>The cached resource manager used by this class</summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static ResourceManager ResourceManager
    {
      get
      {
        if(resourceMan==null)
          resourceMan= new ResourceManager("Autodesk.ProcessPower.ReportCreator.Resources.ReportCreator",typeof(ReportCreator).Assembly);
        return resourceMan;
      }
    }

    /// <summary>Overrides the current thread's UI culture for lookups through this class</summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static CultureInfo Culture
    {
      get { return resourceCulture; }
      set { resourceCulture= value; }
    }

    private static string Text(string name) => ResourceManager.GetString(name,resourceCulture);
    private static Bitmap Image(string name) => (Bitmap)ResourceManager.GetObject(name,resourceCulture);
    private static Icon IconResource(string name) => (Icon)ResourceManager.GetObject(name,resourceCulture);

    public static string ActivateMenu => Text("ActivateMenu");
    public static string ApplicationDescription => Text("ApplicationDescription");
    public static string ApplicationName => Text("ApplicationName");
    public static string AutoCADVersionWarning => Text("AutoCADVersionWarning");
    public static string BlankReportDefaultName => Text("BlankReportDefaultName");
    public static string Cancel => Text("Cancel");
    public static string CheckForUpdatesMenu => Text("CheckForUpdatesMenu");
    public static string Close => Text("Close");
    public static string Column_Field => Text("Column_Field");
    public static string Column_Filter => Text("Column_Filter");
    public static string Column_SortOrder => Text("Column_SortOrder");
    public static string Delete => Text("Delete");
    public static Bitmap DeleteBtn => Image("DeleteBtn");
    public static string Details => Text("Details");
    public static Bitmap DownArrow => Image("DownArrow");
    public static Bitmap DownArrowDisabled => Image("DownArrowDisabled");
    public static Icon Drawing => IconResource("Drawing");
    public static string DrawingType => Text("DrawingType");
    public static string EditBtn => Text("EditBtn");
    public static string ExitBtn => Text("ExitBtn");
    public static string ExportLicenseMenu => Text("ExportLicenseMenu");
    public static string ExportResults => Text("ExportResults");
    public static string ExportResultsFormTitle => Text("ExportResultsFormTitle");
    public static string ExportStatus => Text("ExportStatus");
    public static string FileColumn => Text("FileColumn");
    public static string FileExistsWantToOverwrite => Text("FileExistsWantToOverwrite");
    public static string FileSize => Text("FileSize");
    public static string Filter_Examples1 => Text("Filter_Examples1");
    public static string Filter_Examples2 => Text("Filter_Examples2");
    public static string Filter_Help => Text("Filter_Help");
    public static string Filter_HideFilterExamplesBtn => Text("Filter_HideFilterExamplesBtn");
    public static string Filter_Operators1Description => Text("Filter_Operators1Description");
    public static string Filter_Operators2Description => Text("Filter_Operators2Description");
    public static string Filter_ShowFilterExamplesBtn => Text("Filter_ShowFilterExamplesBtn");
    public static Bitmap First => Image("First");
    public static Icon Folder => IconResource("Folder");
    public static string HelpBtn => Text("HelpBtn");
    public static Bitmap HideArrows => Image("HideArrows");
    public static string ImageFormat_Bmp => Text("ImageFormat_Bmp");
    public static string ImageFormat_Emf => Text("ImageFormat_Emf");
    public static string ImageFormat_Gif => Text("ImageFormat_Gif");
    public static string ImageFormat_Jpg => Text("ImageFormat_Jpg");
    public static string ImageFormat_Png => Text("ImageFormat_Png");
    public static string ImageFormat_Tiff => Text("ImageFormat_Tiff");
    public static string ImageFormat_Wmf => Text("ImageFormat_Wmf");
    public static string ImportLicenseMenu => Text("ImportLicenseMenu");
    public static string InfoMenuItem => Text("InfoMenuItem");
    public static string Language_English => Text("Language_English");
    public static string Language_German => Text("Language_German");
    public static Bitmap Last => Image("Last");
    public static string Location_Custom => Text("Location_Custom");
    public static string Location_General => Text("Location_General");
    public static string Location_Project => Text("Location_Project");
    public static string MainForm_DrawingData => Text("MainForm_DrawingData");
    public static string MainForm_PreviewButton => Text("MainForm_PreviewButton");
    public static string MainForm_PrintButton => Text("MainForm_PrintButton");
    public static string MainForm_ProjectData => Text("MainForm_ProjectData");
    public static string MainForm_ProjectDescriptionLabel => Text("MainForm_ProjectDescriptionLabel");
    public static string MainForm_ProjectLabel => Text("MainForm_ProjectLabel");
    public static string MainForm_ProjectNameLabel => Text("MainForm_ProjectNameLabel");
    public static string MainForm_ProjectVersionLabel => Text("MainForm_ProjectVersionLabel");
    public static string MainForm_RepConfigFilePathLabel => Text("MainForm_RepConfigFilePathLabel");
    public static string MainForm_RepConfigLabel => Text("MainForm_RepConfigLabel");
    public static string MainForm_RepConfigOutputTypeLabel => Text("MainForm_RepConfigOutputTypeLabel");
    public static string MainForm_RepConfigTargetLabel => Text("MainForm_RepConfigTargetLabel");
    public static string MainForm_RepDataLabel => Text("MainForm_RepDataLabel");
    public static string Msg_DeletePermissionRequired => Text("Msg_DeletePermissionRequired");
    public static string Msg_EmptyCustomPath => Text("Msg_EmptyCustomPath");
    public static string Msg_EmptyField => Text("Msg_EmptyField");
    public static string Msg_ErrorDuringFileSaving => Text("Msg_ErrorDuringFileSaving");
    public static string Msg_ExistingReportConfigName => Text("Msg_ExistingReportConfigName");
    public static string Msg_ExportError => Text("Msg_ExportError");
    public static string Msg_FileInUse => Text("Msg_FileInUse");
    public static string Msg_FileNotFound => Text("Msg_FileNotFound");
    public static string Msg_HelpFileNotFound => Text("Msg_HelpFileNotFound");
    public static string Msg_HelpNotAvailable => Text("Msg_HelpNotAvailable");
    public static string Msg_InitProductParamsFailed => Text("Msg_InitProductParamsFailed");
    public static string Msg_InvalidArgument => Text("Msg_InvalidArgument");
    public static string Msg_InvalidCharacters => Text("Msg_InvalidCharacters");
    public static string Msg_InvalidCommandLineArgument => Text("Msg_InvalidCommandLineArgument");
    public static string Msg_InvalidCustomPath => Text("Msg_InvalidCustomPath");
    public static string Msg_InvalidDirectory => Text("Msg_InvalidDirectory");
    public static string Msg_InvalidFileName => Text("Msg_InvalidFileName");
    public static string Msg_InvalidFilter => Text("Msg_InvalidFilter");
    public static string Msg_InvalidProjectRelativePath => Text("Msg_InvalidProjectRelativePath");
    public static string Msg_InvalidQuery => Text("Msg_InvalidQuery");
    public static string Msg_InvalidReportConfigFile => Text("Msg_InvalidReportConfigFile");
    public static string Msg_InvalidSetupFile => Text("Msg_InvalidSetupFile");
    public static string Msg_InvalidSyntax1 => Text("Msg_InvalidSyntax1");
    public static string Msg_InvalidSyntax10 => Text("Msg_InvalidSyntax10");
    public static string Msg_InvalidSyntax2 => Text("Msg_InvalidSyntax2");
    public static string Msg_InvalidSyntax3 => Text("Msg_InvalidSyntax3");
    public static string Msg_InvalidSyntax4 => Text("Msg_InvalidSyntax4");
    public static string Msg_InvalidSyntax5 => Text("Msg_InvalidSyntax5");
    public static string Msg_InvalidSyntax6 => Text("Msg_InvalidSyntax6");
    public static string Msg_InvalidSyntax7 => Text("Msg_InvalidSyntax7");
    public static string Msg_InvalidSyntax8 => Text("Msg_InvalidSyntax8");
    public static string Msg_InvalidSyntax9 => Text("Msg_InvalidSyntax9");
    public static string Msg_LicenseSwapped => Text("Msg_LicenseSwapped");
    public static string Msg_LoadReportLayoutFailed => Text("Msg_LoadReportLayoutFailed");
    public static string Msg_NoData => Text("Msg_NoData");
    public static string Msg_NonCurrentProjectVersion_File => Text("Msg_NonCurrentProjectVersion_File");
    public static string Msg_NonCurrentProjectVersion_Message => Text("Msg_NonCurrentProjectVersion_Message");
    public static string Msg_NonCurrentProjectVersion_Name => Text("Msg_NonCurrentProjectVersion_Name");
    public static string Msg_NonCurrentProjectVersion_Release => Text("Msg_NonCurrentProjectVersion_Release");
    public static string Msg_NonExistentCustomPath => Text("Msg_NonExistentCustomPath");
    public static string Msg_OpenPermissionRequired => Text("Msg_OpenPermissionRequired");
    public static string Msg_PathNotFound => Text("Msg_PathNotFound");
    public static string Msg_PathTooLong => Text("Msg_PathTooLong");
    public static string Msg_PrintError => Text("Msg_PrintError");
    public static string Msg_ProductRegRootEmptyOrNull => Text("Msg_ProductRegRootEmptyOrNull");
    public static string Msg_ProductRegRootTruncated => Text("Msg_ProductRegRootTruncated");
    public static string Msg_QueryExecutionFailed => Text("Msg_QueryExecutionFailed");
    public static string Msg_RegValueStringEmptyOrNull => Text("Msg_RegValueStringEmptyOrNull");
    public static string Msg_RepConfigDeleteConfirmation => Text("Msg_RepConfigDeleteConfirmation");
    public static string Msg_SaveModifiedRepConfig => Text("Msg_SaveModifiedRepConfig");
    public static string Msg_SavePermissionRequired => Text("Msg_SavePermissionRequired");
    public static string Msg_SaveReportLayout => Text("Msg_SaveReportLayout");
    public static string Msg_SaveReportLayoutFailed => Text("Msg_SaveReportLayoutFailed");
    public static string Msg_SelectDrawings => Text("Msg_SelectDrawings");
    public static string Msg_SetupFileNotFound => Text("Msg_SetupFileNotFound");
    public static string Msg_TimeBombExpired => Text("Msg_TimeBombExpired");
    public static string Msg_TimeBombManyDaysRemaining => Text("Msg_TimeBombManyDaysRemaining");
    public static string Msg_TimeBombOneDayRemaining => Text("Msg_TimeBombOneDayRemaining");
    public static string NameField => Text("NameField");
    public static string New => Text("New");
    public static string NewRepForm_BlankReport => Text("NewRepForm_BlankReport");
    public static string NewRepForm_ChooseReportTypeLbl => Text("NewRepForm_ChooseReportTypeLbl");
    public static string NewRepForm_FromTemplateReport => Text("NewRepForm_FromTemplateReport");
    public static string NewRepForm_Title => Text("NewRepForm_Title");
    public static Bitmap Next => Image("Next");
    public static string NoBtn => Text("NoBtn");
    public static string NullOrEmptyParameter => Text("NullOrEmptyParameter");
    public static string OK => Text("OK");
    public static string Open => Text("Open");
    public static string OpenFileDialogProjectFilter => Text("OpenFileDialogProjectFilter");
    public static string Output_OneReportPerDrawing => Text("Output_OneReportPerDrawing");
    public static string Output_OneReportPerObject => Text("Output_OneReportPerObject");
    public static string Output_OneReportPerProject => Text("Output_OneReportPerProject");
    public static string OutputFolderBrowserDescription => Text("OutputFolderBrowserDescription");
    public static string PIDDrawings => Text("PIDDrawings");
    public static string Plant3dDrawings => Text("Plant3dDrawings");
    public static Bitmap Previous => Image("Previous");
    public static string ProgressForm_Title => Text("ProgressForm_Title");
    public static string QryDataForm_Title => Text("QryDataForm_Title");
    public static string QryDefForm_AvailableClassesLbl => Text("QryDefForm_AvailableClassesLbl");
    public static string QryDefForm_ClassNameColumn => Text("QryDefForm_ClassNameColumn");
    public static string QryDefForm_Drawings => Text("QryDefForm_Drawings");
    public static string QryDefForm_ExecuteQueryBtn => Text("QryDefForm_ExecuteQueryBtn");
    public static string QryDefForm_FiltersColumn => Text("QryDefForm_FiltersColumn");
    public static string QryDefForm_IncludedClassesLbl => Text("QryDefForm_IncludedClassesLbl");
    public static string QryDefForm_OrderColumn => Text("QryDefForm_OrderColumn");
    public static string QryDefForm_PIDClasses => Text("QryDefForm_PIDClasses");
    public static string QryDefForm_Plant3DClasses => Text("QryDefForm_Plant3DClasses");
    public static string QryDefForm_QueryTypeLbl => Text("QryDefForm_QueryTypeLbl");
    public static string QryDefForm_Title => Text("QryDefForm_Title");
    public static string QueryDef_IncludedClassesField => Text("QueryDef_IncludedClassesField");
    public static string RepConfig_AllInOneField => Text("RepConfig_AllInOneField");
    public static string RepConfig_ExportFilePathField => Text("RepConfig_ExportFilePathField");
    public static string RepConfig_OutputTypeField => Text("RepConfig_OutputTypeField");
    public static string RepConfig_OverwriteField => Text("RepConfig_OverwriteField");
    public static string RepConfig_QueryField => Text("RepConfig_QueryField");
    public static string RepConfig_ReportLayout => Text("RepConfig_ReportLayout");
    public static string RepConfig_ShowPrintOptionsField => Text("RepConfig_ShowPrintOptionsField");
    public static string RepConfig_TargetField => Text("RepConfig_TargetField");
    public static string RepConfigForm_EditQuery => Text("RepConfigForm_EditQuery");
    public static string RepConfigForm_EditReportLayout => Text("RepConfigForm_EditReportLayout");
    public static string RepConfigForm_ExportFile => Text("RepConfigForm_ExportFile");
    public static string RepConfigForm_ReportConfigLbl => Text("RepConfigForm_ReportConfigLbl");
    public static string RepConfigForm_Title => Text("RepConfigForm_Title");
    public static string ReportConfigFileExtension => Text("ReportConfigFileExtension");
    public static string ReportConfigFileLegacyExtension => Text("ReportConfigFileLegacyExtension");
    public static string REPORTCREATORNAME => Text("REPORTCREATORNAME");
    public static Bitmap SaveBtn => Image("SaveBtn");
    public static string SerialNumber => Text("SerialNumber");
    public static string Settings_CustomFolderBrowserDescription => Text("Settings_CustomFolderBrowserDescription");
    public static string Settings_NormalDesigner => Text("Settings_NormalDesigner");
    public static string Settings_RibbonDesigner => Text("Settings_RibbonDesigner");
    public static string SettingsBtn => Text("SettingsBtn");
    public static string SettingsForm_AutoCADVersionLbl => Text("SettingsForm_AutoCADVersionLbl");
    public static string SettingsForm_AutomaticUpdateCheck => Text("SettingsForm_AutomaticUpdateCheck");
    public static string SettingsForm_Language => Text("SettingsForm_Language");
    public static string SettingsForm_OthersLbl => Text("SettingsForm_OthersLbl");
    public static string SettingsForm_ReportDesigner => Text("SettingsForm_ReportDesigner");
    public static string SettingsForm_ReportFilesLocation => Text("SettingsForm_ReportFilesLocation");
    public static string SettingsForm_Title => Text("SettingsForm_Title");
    public static string SettingsForm_v2009 => Text("SettingsForm_v2009");
    public static string SettingsForm_v2010 => Text("SettingsForm_v2010");
    public static Bitmap ShowArrows => Image("ShowArrows");
    public static string SizeColumn => Text("SizeColumn");
    public static string Target_Csv => Text("Target_Csv");
    public static string Target_Html => Text("Target_Html");
    public static string Target_Image => Text("Target_Image");
    public static string Target_Mht => Text("Target_Mht");
    public static string Target_Pdf => Text("Target_Pdf");
    public static string Target_Printer => Text("Target_Printer");
    public static string Target_Rtf => Text("Target_Rtf");
    public static string Target_Text => Text("Target_Text");
    public static string Target_Xls => Text("Target_Xls");
    public static string TimeBombMessage => Text("TimeBombMessage");
    public static Bitmap UpArrow => Image("UpArrow");
    public static Bitmap UpArrowDisabled => Image("UpArrowDisabled");
    public static string ValidationForm_Description => Text("ValidationForm_Description");
    public static string ValidationForm_Title => Text("ValidationForm_Title");
    public static string VariablesInfoForm_Help => Text("VariablesInfoForm_Help");
    public static string VariablesInfoForm_HelpIntr => Text("VariablesInfoForm_HelpIntr");
    public static string VariablesInfoForm_Title => Text("VariablesInfoForm_Title");
    public static string VariablesInfoForm_VarsDescription => Text("VariablesInfoForm_VarsDescription");
    public static string Version => Text("Version");
    public static string YesBtn => Text("YesBtn");
    public static string RCFConvert_Descrip => Text("RCFConvert_Descrip");
    public static string DeleteBtn_tooltip => Text("DeleteBtn_tooltip");
    public static string SaveBtn_tooltip => Text("SaveBtn_tooltip");
    public static string Migrator_progressBar_Text => Text("Migrator_progressBar_Text");
    public static string ReportMigrator_Not_exist => Text("ReportMigrator_Not_exist");
    public static string ReportMigrator_Failed => Text("ReportMigrator_Failed");
  }
}
