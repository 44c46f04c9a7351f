namespace PnID_AutoPLANT {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PnID_AutoPLANT.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string DLG_ERR_TITLE {
            get {
                return ResourceManager.GetString("DLG_ERR_TITLE", resourceCulture);
            }
        }
        
        internal static string IDS_ERR_CANNOT_LOAD_MAP_FILE {
            get {
                return ResourceManager.GetString("IDS_ERR_CANNOT_LOAD_MAP_FILE", resourceCulture);
            }
        }
        
        internal static string IDS_ERR_CANNOT_SAVE_MAP_FILE {
            get {
                return ResourceManager.GetString("IDS_ERR_CANNOT_SAVE_MAP_FILE", resourceCulture);
            }
        }
        
        internal static string IDS_ERR_DIR_NOT_EXIST {
            get {
                return ResourceManager.GetString("IDS_ERR_DIR_NOT_EXIST", resourceCulture);
            }
        }
        
        internal static string IDS_ERR_NEED_CURRENT_DWG {
            get {
                return ResourceManager.GetString("IDS_ERR_NEED_CURRENT_DWG", resourceCulture);
            }
        }
        
        internal static string IDS_ERR_NEED_PLANT_PRJ {
            get {
                return ResourceManager.GetString("IDS_ERR_NEED_PLANT_PRJ", resourceCulture);
            }
        }
        
        internal static string IDS_ERR_NEED_PNID_DWG {
            get {
                return ResourceManager.GetString("IDS_ERR_NEED_PNID_DWG", resourceCulture);
            }
        }
        
        internal static string IDS_ERR_SOME_DWGS_FAILED_TO_CONVERT {
            get {
                return ResourceManager.GetString("IDS_ERR_SOME_DWGS_FAILED_TO_CONVERT", resourceCulture);
            }
        }

        internal static string IDS_ERR_TRIAL_PERIOD_ENDS {
            get {
                return ResourceManager.GetString("IDS_ERR_TRIAL_PERIOD_ENDS", resourceCulture);
            }
        }
    }
}
