namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties {
    
    
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "18.0.0.0")]
    public partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings m_Value;

        public static Settings Default {
            get {
                if ((m_Value == null)) {
                    System.Threading.Monitor.Enter(m_SyncObject);
                    if ((m_Value == null)) {
                        try {
                            m_Value = new Settings();
                        }
                        finally {
                            System.Threading.Monitor.Exit(m_SyncObject);
                        }
                    }
                }
                return m_Value;
            }
        }
        
        private static object m_SyncObject = new object();
    }
}
