namespace Autodesk.ProcessPower.Iso.Runtime.Properties
{
    /// <summary>
    /// PnPIso's settings (PnPIso.exe.config, applicationSettings): the default configuration file
    /// and how many iso engines the service runs at once.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("IsoConfig.xml")]
        public string ConfigFile => (string)this["ConfigFile"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("2")]
        public int MaxIsoEngineInstances => (int)this["MaxIsoEngineInstances"];
    }
}
