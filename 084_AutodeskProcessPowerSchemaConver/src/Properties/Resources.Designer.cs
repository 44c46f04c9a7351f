namespace Autodesk.ProcessPower.SchemaConverter.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Autodesk.ProcessPower.SchemaConverter.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        internal static string IDS_Schema_Error { get { return ResourceManager.GetString("IDS_Schema_Error", resourceCulture); } }
        
        internal static string IDS_Schema_ErrorBuilding { get { return ResourceManager.GetString("IDS_Schema_ErrorBuilding", resourceCulture); } }
        
        internal static string IDS_Schema_FileNotExist { get { return ResourceManager.GetString("IDS_Schema_FileNotExist", resourceCulture); } }
        
        internal static string IDS_Schema_NotValidCSFile { get { return ResourceManager.GetString("IDS_Schema_NotValidCSFile", resourceCulture); } }
        
        internal static string IDS_Schema_SeverityMessage { get { return ResourceManager.GetString("IDS_Schema_SeverityMessage", resourceCulture); } }
        
        internal static string IDS_Schema_SuccessBuilding { get { return ResourceManager.GetString("IDS_Schema_SuccessBuilding", resourceCulture); } }
        
        internal static string IDS_Schema_TemporyFileCreated { get { return ResourceManager.GetString("IDS_Schema_TemporyFileCreated", resourceCulture); } }
        
        internal static string IDS_Schema_ValidateError { get { return ResourceManager.GetString("IDS_Schema_ValidateError", resourceCulture); } }
    }
}
