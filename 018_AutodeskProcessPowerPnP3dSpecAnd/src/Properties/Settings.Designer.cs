namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties {
    
    
    /// <summary>
    ///   Strongly-typed application settings wrapper.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0" +
        ".0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SpecFileOpenPath {
            get {
                return ((string)(this["SpecFileOpenPath"]));
            }
            set {
                this["SpecFileOpenPath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CatalogFileOpenPath {
            get {
                return ((string)(this["CatalogFileOpenPath"]));
            }
            set {
                this["CatalogFileOpenPath"] = value;
            }
        }
    }
}
