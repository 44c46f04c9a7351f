/*
 * Holds the help topic keys for project manager, project setup, Vault and P360 screens and
 * commands, and offers two static ways to open a topic. InvokeHelp passes the key to the
 * same-named class in the parent namespace. InvokeBuildHelp builds a web address from a registry
 * base URL, the upper-cased application language abbreviation and the key, then opens it through
 * WinForms help. Both methods are Synchronized, so they share one lock and only one help request
 * runs at a time.
 */
using System;
using Autodesk.ProcessPower.Common;
using Autodesk.AutoCAD.Internal.Forms;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Autodesk.ProcessPower;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
	/// <summary>
	/// The topic keys are const strings, so their values are compiled into every caller; a changed
	/// value reaches a caller only after that caller is rebuilt.
	/// </summary>
	public class HelpHookup
	{
		/// <summary>
		/// Declared as a null constant, so any code that reads it gets null.
		/// </summary>
		public const string HELP_FILE_UMBRELLA = null;

		/// <summary>
		/// This key and the _CMD key below hold the same string, so both names open the same topic.
		/// </summary>
		public const string PnP3d_TOPIC_ID_PROJECT_MANAGER = "projectmanager";
    public const string PnP3d_TOPIC_ID_PROJECT_MANAGER_CMD = "projectmanager";
    public const string PnP3d_TOPIC_ID_PROJECT_MANAGER_THOGRAPHICDWG = "ProjectManagerOrthographicDWG";
    public const string PnP3d_TOPIC_ID_PROJECT_MANAGER_PLANTORTHOTEMPLATESETTINGS = "OrthoGenerationSettingsDialog";
    public const string PnP3d_TOPIC_ID_PROJECT_MANAGER_ISOMETRICDWG = "ProjectManagerIsometricDWG";
    public const string PnP3d_TOPIC_ID_PROJECT_MANAGER_SETMATCHINGVALUESDIALOG = "SetMatchingValuesDialog";
    public const string PnP3d_TOPIC_ID_PROJECT_MANAGER_TABLESETUPDIALOG = "TableSetupDialog";
    public const string PnP3d_TOPIC_ID_PROJECT_MANAGER_ORTHOTABLESETUPDIALOG = "OrthoTableSetupDialog";
    public const string PnP3d_TOPIC_ID_PROJECT_MANAGER_ORTHOTABLESETUP_SELECTGROUPS = "OrthoTableSetupSelectGroupsDialog";
    public const string PnP3d_TOPIC_ID_PROJECT_MANAGER_ISODEFAULTTHEMESDIALOG = "IsoThemesDefaultThemeDialog";
    public const string PnP3d_TOPIC_ID_PROJECT_MANAGER_ISOOVERRIDETHEMESDIALOG = "IsoThemesOverrideThemeDialog";
    public const string PnP3d_TOPIC_ID_PROJECT_MANAGER_INSERTTBATRSADDATRSTAB = "InsertTitleBlockAttributesAddAttributesDialog";
    public const string PnP3d_TOPIC_ID_PROJECT_MANAGER_INSERTTBATRSLDTSETUPTAB = "InsertTitleBlockAttributesLdtSetupDialog";
    public const string PnP3d_TOPIC_ID_PROJECT_MANAGER_SETUPDRAWINGAREADIALOG = "SetUpDrawingAreaDialog";
    public const string PnP3d_TOPIC_ID_PROJECT_MANAGER_MAPTITLEBLOCKATTRIBUTES = "MapTitleBlockAttributesDialog";

    /// <summary>
    /// Keys are passed on unchanged, so the casing written here, upper case for command names and
    /// mixed case for dialog names, is exactly what reaches the help call.
    /// </summary>
    public const string TOPIC_ID_PROJECT_MANAGER_PROJECTSETUPADDPROPERTYDLG = "ProjectSetupPIDObjectDefinitionsAddProperty";
		public const string TOPIC_ID_PROJECT_MANAGER_PROJECTSETUPMODIFYREPORTDLG = "ProjectSetupDialogProjectSettingsReportsModifyReport";
		public const string TOPIC_ID_PROJECT_MANAGER_PROJECTSETUPNEWENDCONNECTIONDLG = "ProjectSetupPIDObjectDefinitionsNewEndConnection";
		public const string TOPIC_ID_PROJECT_MANAGER_PROJECTSETUPREPORTSNEWREPORTDLG = "ProjectSetupDialogProjectSettingsReportsNewReport";
		public const string TOPIC_ID_PROJECT_MANAGER_PROJECTSETUPSELECTIONLISTPROPERTYDLG = "ProjectSetupPIDObjectDefinitionsSelectionListProperty";
		public const string TOPIC_ID_PROJECT_MANAGER_PROJECTSETUPCREATEREPORTTEMPLATEREPLACEDLG = "ProjectSetupProjectSettingsProjectReportsCreateReportTemplateReplace";
		public const string TOPIC_ID_PROJECT_MANAGER_PROJECTSETUPSYMBOLLISTPROPERTYDLG = "ProjectSetupPIDObjectDefinitionsSymbolListProperty";
		public const string TOPIC_ID_PROJECT_MANAGER_CONNECTIONSADDJOINT = "ProjectSetupDialogPlant3DDWGSettingsConnectionsJointSettingsAddJoint";
		public const string TOPIC_ID_PROJECT_MANAGER_CONNECTIONSMODIFYJOINT = "ProjectSetupDialogPlant3DDWGSettingsConnectionsJointSettingsModifyJoint";
		public const string TOPIC_ID_PROJECT_MANAGER_CONNECTIONSCOMPLEXJOINTSETUP = "ProjectSetupDialogPlant3DDWGSettingsConnectionsJointSettingsSetupCompoundJoint";
		public const string TOPIC_ID_PROJECT_MANAGER_CONNECTIONSMODIFYCOMPLEXJOINTSETUP = "ProjectSetupDialogPlant3DDWGSettingsConnectionsJointSettingsModifyCompoundJoint";
		public const string TOPIC_ID_PROJECT_MANAGER_CONNECTIONS_JOINTSETTINGSSETUPCONNECTIONCOMPONENT = "ProjectSetupDialogPlant3DDWGSettingsConnectionsJointSettingsSetupConnectionComponent";
		public const string TOPIC_ID_PROJECT_MANAGER_NEWEXPORTIMPORTSETTINGSDIALOG3DPIPING = "NewExportImportSettingsDialog3dPiping";
		public const string TOPIC_ID_PROJECT_MANAGER_MODIFYEXPORTIMPORTSETTINGSDIALOG3DPIPING = "ModifyExportImportSettingsDialog3dPiping";
		public const string TOPIC_ID_PROJECT_MANAGER_MAPPROPERTYVALUESDIALOG3DPIPING = "MapPropertyValuesDialog3dPiping";
    public const string TOPIC_ID_PROJECT_MANAGER_LAYERANDCOLORSETTINGSNEWAUTOMATIONSCHEME = "ProjectSetupDialogPlant3DDWGSettingsLayerAndColorSettingsNewAutomationScheme";
    public const string TOPIC_ID_PROJECT_MANAGER_SELECT3DCLASSPROPERTY = "ProjectSetupDialogPlant3DDWGSettingsSelClassProp";
    public const string TOPIC_ID_PROJECT_MANAGER_P3DCLASS_DEF_FORMATSETUPSELECTCLASSPROPERTY = "ProjectSetupDialogPlant3DDWGSettingsPlant3DClassDefinitionsAnnotationAnnotationFormatSetupSelectClassProperty";
    public const string TOPIC_ID_PROJECT_MANAGER_PLANT3DCALSS_DEF_ANNOTATIONFORMATSETUP = "ProjectSetupDialogPlant3DDWGSettingsPlant3DClassDefinitionsAnnotationAnnotationFormatSetup";
    public const string TOPIC_ID_PROJECT_MANAGER_DM_CUSTOMIZEDVIEW = "ProjectSetupDialogPlant3DDWGSettingsDataManagerConfigurationNewCustView";
    public const string TOPIC_ID_PROJECT_MANAGER_SELECT3DCLASSMAPPING = "ProjectSetupDialogPlant3DDWGSettingsSelectClassMapping";
    public const string TOPIC_ID_PROJECT_MANAGER_DWFOUTPUTSETTINGS3D = "DWFOUTPUTSETTINGS3D";
    public const string TOPIC_ID_PROJECT_MANAGER_PIDPAINTER = "PIDPAINTER";

    public const string TOPIC_ID_PROJECT_SETUP_PROJECTSETUPORTHOLOCATIONOFFSET = "PROJECTSETUPORTHOLOCATIONOFFSET";

    public const string TOPIC_ID_PROJECT_SETUP_PLANTXDBMANAGER = "PLANTXDBMANAGER";

		/// <summary>
		/// From here the keys cover Vault, administration and collaboration commands and dialogs.
		/// </summary>
		public const string TOPIC_ID_AUTODESK_REGIONAL = "Regional_Data_Storage";
		public const string TOPIC_ID_VAULT_AUDIT_PROJECT_CMD = "PLANTAUDITVAULTPROJECT";
		public const string TOPIC_ID_VAULT_OPEN_PROJECT_DIALOG = "PlantVaultOpenProjectDialog";
		public const string TOPIC_ID_VAULT_PROJECT_SETUP_CMD = "PLANTPROJECTTOVAULT";
		public const string TOPIC_ID_VAULT_REFRESH_FROM_CMD = "PLANTREFRESHFROMVAULT";
		public const string TOPIC_ID_VAULT_SYNCHRONIZE_TO_CMD = "PLANTSYNCHRONIZETOVAULT";
		public const string TOPIC_ID_VAULT_EXPLORER_CMD = "PLANTVAACEXPLORER";
		public const string TOPIC_ID_VAULT_LOGIN_CMD = "PLANTVAULTLOGIN";
		public const string TOPIC_ID_VAULT_LOGOUT_CMD = "PLANTVAULTLOGOUT";
		public const string TOPIC_ID_VAULT_UNDO_CHECK_OUT_CMD = "PLANTVAULTUNDOCHECKOUT";
		public const string TOPIC_ID_VAULT_CHECKIN_CMD = "PLANTVLTCHECKIN";
		public const string TOPIC_ID_VAULT_CHECKIN_DIALOG = "PlantVaultCheckInDialog";
		public const string TOPIC_ID_VAULT_CHECKOUT_CMD = "PLANTVLTCHECKOUT";
		public const string TOPIC_ID_VAULT_CHECKOUT_DIALOG = "PlantVaultCheckOutDialog";
		public const string TOPIC_ID_VAULT_GET_REVISION_DIALOG = "PlantVaultGetRevisionDialog";
		public const string TOPIC_ID_VAULT_REVISE_DIALOG = "PlantVaultReviseDialog";
		public const string TOPIC_ID_VAULT_CONNECT_TO_SQLSERVER_DIALOG = "PlantVaultConnectToSQLServerDialog";
		public const string TOPIC_ID_VAULT_WORKING_FOLDER_OPTIONS_DIALOG = "PlantVaultWorkingFolderOptionsDialog";
		public const string TOPIC_ID_VAULT_GETCHECKOUT_DIALOG = "getcheckoutdialog";
		public const string TOPIC_ID_VAULT_OPTIONS_DIALOG = "PlantVaultOptionsDialog";
		public const string TOPIC_ID_VAULT_ATTACH_CMD = "PLANTVAULTATTACH";
		public const string TOPIC_ID_VAULT_ATTACH_RELATED_CMD = "PLANTVAULTATTACHRELATED";
		public const string TOPIC_ID_PLANT_ADMIN_PROJECTBACKUP_CMD = "PLANTADMINPROJECTBACKUP";
		public const string TOPIC_ID_CALGARY_ADMIN_FORCE_UNDO_CHECKOUT_CONFIGM = "PlantCalgaryAdminForceUndoCheckOutConfirm";
		public const string TOPIC_ID_PLANT_COLLABORATION_PERMISSION = "PLANTCOLLABORATIONPERMISSION";
		public const string TOPIC_ID_PLANT_COLLABORATION_ENTITLEMENT = "PLANTCOLLABORATIONENTITLEMENT";
		public const string TOPIC_ID_PLANT_COLLABORATION_NEED_BIM_PROJECT = "PLANTCOLLABORATIONNEEDBIMPROJECT";
		public const string TOPIC_ID_PLANT_CALCULATED_PROPERTIES = "PLANTCALCULATEDPROPERTIES";

		/// <summary>
		/// P360 keys mix command names and dialog names; for example the options key names a dialog
		/// although its constant ends in _CMD.
		/// </summary>
		public const string TOPIC_ID_P360_CHECKOUT_CMD = "P360CHECKOUT";
		public const string TOPIC_ID_P360_CHECKIN_CMD = "P360CHECKIN";
		public const string TOPIC_ID_P360_OPTIONS_CMD = "P360OptionsDialog";
		public const string TOPIC_ID_P360_UNDO_CHECK_OUT_CMD = "P360UNDOCHECKOUT";
    public const string TOPIC_ID_P360_SHARE_PROJECT_CMD = "PLANTPROJECTTOP360";
    public const string TOPIC_ID_P360_EXPLORER_CMD = "PLANTP360EXPLORER";
    public const string TOPIC_ID_P360_ATTACH_CMD = "PLANTP360ATTACH";
		public const string TOPIC_ID_P360_UPLOAD_CMD = "P360UPLOAD";

		/// <summary>
		/// Keys for project update and project comparison.
		/// </summary>
		public const string TOPIC_ID_PROJECT_MANAGER_MINOR_MIGRATION = "PlantAdminProjectUpdater";
		public const string TOPIC_ID_PROJECT_COMPARE = "PlantProjectCompare";



		/// <summary>
		/// On a static method, Synchronized locks on the HelpHookup type object, and
		/// InvokeBuildHelp takes the same lock, so a slow help call here blocks the other method
		/// until it returns.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static void InvokeHelp(string topicID)
		{
			// The full namespace is needed because inside this namespace the plain name HelpHookup
			// resolves to this class, and the call would come back to this method.
			Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicID);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public static void InvokeBuildHelp(string topicID)
		{
			// Reads the HelpHookup base URL value through the AutoCAD registry helper; if that
			// yields null or an empty string, the address built below starts with "/BUILD/".
			string baseURL = RegUtils.GetHKLMAcadRegKeyValueString(null, "HelpBaseURL");
			// Upper-cased with the invariant culture, so the result does not depend on the user's
			// current culture settings.
			string buildlang = RegUtils.AppLangAbbrev.ToUpperInvariant();
			// The topic key is appended without encoding. Example: base URL X, language
			// abbreviation "abc" and key "TableSetupDialog" give
			// "X/BUILD/ABC/?guid=TableSetupDialog"; a null key adds nothing after "guid=".
			string helpAddress = baseURL + "/BUILD/" + buildlang + "/?guid=" + topicID;
			// A null parent control means the help window is opened without an owner form.
			System.Windows.Forms.Help.ShowHelp(null, helpAddress);
		}

		
		/// <summary>
		/// A single instance held in a static field and shared by the whole class.
		/// </summary>
		private static Autodesk.AutoCAD.Internal.Forms.HelpProvider helpProvider = new Autodesk.AutoCAD.Internal.Forms.HelpProvider();
	}
}
