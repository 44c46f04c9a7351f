using Autodesk.ProcessPower.PnIDGUIUtil.Properties;
namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    partial class DWFOutputSettingsDlg
    {
        private System.Windows.Forms.TabControl propTabControl;
        private System.Windows.Forms.TabPage sheetPropPage;
        private System.Windows.Forms.Button okBtn;
        private System.Windows.Forms.Button cancelBtn;
        private System.Windows.Forms.Button helpBtn;
        private System.Windows.Forms.Button saveDefaultBtn;
        private System.Windows.Forms.TabPage objPropPage;
        private DWFObjSettingsControl objPropSettingsCtrl;
        private DWFSheetSettingsControl sheetPropSettingsCtrl;
        private System.Windows.Forms.Button restoreToDefaultButton;
    }
}
