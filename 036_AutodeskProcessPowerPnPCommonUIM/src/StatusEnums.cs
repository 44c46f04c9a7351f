namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    /// <summary>Who reads the spec update settings: the spec editor, the project, or an output (report) of the settings.</summary>
    public enum SettingType
    {
        eSpecEditor,
        eProject,
        Output,
        // the project's settings under the name 074's project setup page reads them by
        ProjectSetupSetting = eProject
    }

    /// <summary>The state the spec update tray icon shows.</summary>
    public enum SpecUpdateStatus
    {
        Available,
        Unavailable,
        Off
    }

    /// <summary>The state the isometric creation tray icon shows.</summary>
    public enum IsoCreationStatus
    {
        InProgress,
        Succeeded,
        Failed
    }
}
