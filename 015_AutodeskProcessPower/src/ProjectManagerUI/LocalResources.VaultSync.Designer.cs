namespace Autodesk.ProcessPower.ProjectManagerUI {
    public partial class LocalResources {
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROGRESS_HEADER_LABEL_DOWNLOAD {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROGRESS_HEADER_LABEL_DOWNLOAD", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROGRESS_HEADER_LABEL_UPLOAD {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROGRESS_HEADER_LABEL_UPLOAD", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROGRESS_REFRESH_ALL_MSG {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROGRESS_REFRESH_ALL_MSG", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROGRESS_REFRESH_ALL_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROGRESS_REFRESH_ALL_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROGRESS_REFRESH_MSG {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROGRESS_REFRESH_MSG", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROGRESS_REFRESH_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROGRESS_REFRESH_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROGRESS_SYNC_DOWN_MSG {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROGRESS_SYNC_DOWN_MSG", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROGRESS_SYNC_DOWN_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROGRESS_SYNC_DOWN_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROGRESS_SYNC_UP_MSG {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROGRESS_SYNC_UP_MSG", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROGRESS_SYNC_UP_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROGRESS_SYNC_UP_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROJECT {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROJECT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROJECT_NODE_OFFLINE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROJECT_NODE_OFFLINE_TOOLTIP", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROJECT_NODE_OFFLINE_TOOLTIP_SECONDARY {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROJECT_NODE_OFFLINE_TOOLTIP_SECONDARY", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROJECT_NODE_SETTING_CHANGED_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROJECT_NODE_SETTING_CHANGED_TOOLTIP", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_PROJECT_NODE_SETTING_CHANGED_TOOLTIP_SECONDARY {
            get {
                return ResourceManager.GetString("IDS_VAULT_PROJECT_NODE_SETTING_CHANGED_TOOLTIP_SECONDARY", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_REMOVE_DWG_OPC_NOTES {
            get {
                return ResourceManager.GetString("IDS_VAULT_REMOVE_DWG_OPC_NOTES", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_REMOVE_FILES_IN_PROGRESS {
            get {
                return ResourceManager.GetString("IDS_VAULT_REMOVE_FILES_IN_PROGRESS", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_REMOVE_FOLDER_IN_PROGRESS {
            get {
                return ResourceManager.GetString("IDS_VAULT_REMOVE_FOLDER_IN_PROGRESS", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_REMOVE_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_REMOVE_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_RENAME_FILE_IN_PROGRESS {
            get {
                return ResourceManager.GetString("IDS_VAULT_RENAME_FILE_IN_PROGRESS", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_RENAME_FOLDER_IN_PROGRESS {
            get {
                return ResourceManager.GetString("IDS_VAULT_RENAME_FOLDER_IN_PROGRESS", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_RENAME_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_RENAME_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_REVISE_DLG_CURRENT_REV {
            get {
                return ResourceManager.GetString("IDS_VAULT_REVISE_DLG_CURRENT_REV", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_REVISE_DLG_DEFAULT_COMMENTS_FORMATSTRING {
            get {
                return ResourceManager.GetString("IDS_VAULT_REVISE_DLG_DEFAULT_COMMENTS_FORMATSTRING", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_REVISE_DLG_NO_SCHEME {
            get {
                return ResourceManager.GetString("IDS_VAULT_REVISE_DLG_NO_SCHEME", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_REVISE_DLG_NO_SCHEME_CAPTION {
            get {
                return ResourceManager.GetString("IDS_VAULT_REVISE_DLG_NO_SCHEME_CAPTION", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_REVISE_DLG_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_REVISE_DLG_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_REVISE_MAIN {
            get {
                return ResourceManager.GetString("IDS_VAULT_REVISE_MAIN", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_REVISE_TEXT {
            get {
                return ResourceManager.GetString("IDS_VAULT_REVISE_TEXT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_REVISE_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_REVISE_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SAVE_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_VAULT_SAVE_SETTINGS", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SELECT_LOCATION {
            get {
                return ResourceManager.GetString("IDS_VAULT_SELECT_LOCATION", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SELECT_PROJECT {
            get {
                return ResourceManager.GetString("IDS_VAULT_SELECT_PROJECT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SPEC_NOT_BELONG_PROJECT {
            get {
                return ResourceManager.GetString("IDS_VAULT_SPEC_NOT_BELONG_PROJECT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SQL_PASSWORD {
            get {
                return ResourceManager.GetString("IDS_VAULT_SQL_PASSWORD", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SQL_USER_NAME {
            get {
                return ResourceManager.GetString("IDS_VAULT_SQL_USER_NAME", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_STATUS_UNKNOWN_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_STATUS_UNKNOWN_TOOLTIP", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_STOP_USING_DATABASE {
            get {
                return ResourceManager.GetString("IDS_VAULT_STOP_USING_DATABASE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_BUBBLE_HEADER {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_BUBBLE_HEADER", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_BUBBLE_LINK {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_BUBBLE_LINK", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_BUBBLE_TEXT {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_BUBBLE_TEXT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_BUBBLE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_BUBBLE_TOOLTIP", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_DOWN_COMPLETE_CONTENT_FORMAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_DOWN_COMPLETE_CONTENT_FORMAT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_DOWN_COMPLETE_MAIN {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_DOWN_COMPLETE_MAIN", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_DOWN_COMPLETE_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_DOWN_COMPLETE_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_DOWN_INCOMPLETE_CONTENT {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_DOWN_INCOMPLETE_CONTENT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_DOWN_INCOMPLETE_MAIN {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_DOWN_INCOMPLETE_MAIN", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_DOWN_INCOMPLETE_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_DOWN_INCOMPLETE_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_UP_COMPLETE_CONTENT_FORMAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_UP_COMPLETE_CONTENT_FORMAT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_UP_COMPLETE_CONTENT_HYPERLINK_FORMAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_UP_COMPLETE_CONTENT_HYPERLINK_FORMAT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_UP_COMPLETE_MAIN {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_UP_COMPLETE_MAIN", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_UP_COMPLETE_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_UP_COMPLETE_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_UP_CONTENT_TEXT {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_UP_CONTENT_TEXT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_UP_DEFAULT_COMMENT {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_UP_DEFAULT_COMMENT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_UP_FILES_LIST_FORMAT {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_UP_FILES_LIST_FORMAT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_UP_INCOMPLETE_CONTENT {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_UP_INCOMPLETE_CONTENT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_UP_INCOMPLETE_MAIN {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_UP_INCOMPLETE_MAIN", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_UP_INCOMPLETE_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_UP_INCOMPLETE_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNC_UP_NOT_REFRESH_FILES {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNC_UP_NOT_REFRESH_FILES", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_SYNCHRONIZING_VAULT_PROJECT {
            get {
                return ResourceManager.GetString("IDS_VAULT_SYNCHRONIZING_VAULT_PROJECT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_UNDOCHECKOUT_NOFILE_SELECTED {
            get {
                return ResourceManager.GetString("IDS_VAULT_UNDOCHECKOUT_NOFILE_SELECTED", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_UPDATE_FOLDER_IN_PROGRESS {
            get {
                return ResourceManager.GetString("IDS_VAULT_UPDATE_FOLDER_IN_PROGRESS", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_USER_CHECKOUT_NOT_SAME_VERSION_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_USER_CHECKOUT_NOT_SAME_VERSION_TOOLTIP", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_USER_CHECKOUT_NOT_SAME_VERSION_TOOLTIP_SECONDARY {
            get {
                return ResourceManager.GetString("IDS_VAULT_USER_CHECKOUT_NOT_SAME_VERSION_TOOLTIP_SECONDARY", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_USER_CHECKOUT_OFFLINE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_USER_CHECKOUT_OFFLINE_TOOLTIP", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_USER_CHECKOUT_OFFLINE_TOOLTIP_SECONDARY {
            get {
                return ResourceManager.GetString("IDS_VAULT_USER_CHECKOUT_OFFLINE_TOOLTIP_SECONDARY", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_USER_CHECKOUT_SAME_VERSION_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_USER_CHECKOUT_SAME_VERSION_TOOLTIP", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_WARN_SYNC_UP_FILE_UNSAVED_CAPTION {
            get {
                return ResourceManager.GetString("IDS_VAULT_WARN_SYNC_UP_FILE_UNSAVED_CAPTION", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_WILL_USE_DB {
            get {
                return ResourceManager.GetString("IDS_VAULT_WILL_USE_DB", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_WORKGROUP {
            get {
                return ResourceManager.GetString("IDS_VAULT_WORKGROUP", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_WRN_DUPLICATE_FILE_IN_MASTER_PROJECT {
            get {
                return ResourceManager.GetString("IDS_VAULT_WRN_DUPLICATE_FILE_IN_MASTER_PROJECT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_XREF_BUBBLE_HEADER_PLURAL {
            get {
                return ResourceManager.GetString("IDS_VAULT_XREF_BUBBLE_HEADER_PLURAL", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_XREF_BUBBLE_HEADER_SINGULAR {
            get {
                return ResourceManager.GetString("IDS_VAULT_XREF_BUBBLE_HEADER_SINGULAR", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_XREF_BUBBLE_LINE_PLURAL {
            get {
                return ResourceManager.GetString("IDS_VAULT_XREF_BUBBLE_LINE_PLURAL", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_XREF_BUBBLE_LINE_SINGULAR {
            get {
                return ResourceManager.GetString("IDS_VAULT_XREF_BUBBLE_LINE_SINGULAR", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_XREF_BUBBLE_TEXT_PLURAL {
            get {
                return ResourceManager.GetString("IDS_VAULT_XREF_BUBBLE_TEXT_PLURAL", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_XREF_BUBBLE_TEXT_SINGULAR {
            get {
                return ResourceManager.GetString("IDS_VAULT_XREF_BUBBLE_TEXT_SINGULAR", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_XREF_BUBBLE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_VAULT_XREF_BUBBLE_TOOLTIP", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_XREF_DOWNLOAD_MSG {
            get {
                return ResourceManager.GetString("IDS_VAULT_XREF_DOWNLOAD_MSG", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_XREF_REFRESH_MSG {
            get {
                return ResourceManager.GetString("IDS_VAULT_XREF_REFRESH_MSG", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_XREF_RELOAD_PROGRESS_TEXT {
            get {
                return ResourceManager.GetString("IDS_VAULT_XREF_RELOAD_PROGRESS_TEXT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_XREF_RELOAD_PROGRESS_TITLE {
            get {
                return ResourceManager.GetString("IDS_VAULT_XREF_RELOAD_PROGRESS_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_XREF_RELOADING_CMD_LINE {
            get {
                return ResourceManager.GetString("IDS_VAULT_XREF_RELOADING_CMD_LINE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULT_YOU {
            get {
                return ResourceManager.GetString("IDS_VAULT_YOU", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULTCHECKOUTREQUIRED {
            get {
                return ResourceManager.GetString("IDS_VAULTCHECKOUTREQUIRED", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULTCHECKOUTREQUIREDTITLE {
            get {
                return ResourceManager.GetString("IDS_VAULTCHECKOUTREQUIREDTITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULTERR_DLG_CAPTION {
            get {
                return ResourceManager.GetString("IDS_VAULTERR_DLG_CAPTION", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULTGETCHECKOUT_CHECKEDOUTBY {
            get {
                return ResourceManager.GetString("IDS_VAULTGETCHECKOUT_CHECKEDOUTBY", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULTGETCHECKOUT_FILESIZE {
            get {
                return ResourceManager.GetString("IDS_VAULTGETCHECKOUT_FILESIZE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULTGETCHECKOUT_NAME {
            get {
                return ResourceManager.GetString("IDS_VAULTGETCHECKOUT_NAME", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULTGETCHECKOUT_VAULTPATH {
            get {
                return ResourceManager.GetString("IDS_VAULTGETCHECKOUT_VAULTPATH", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULTGETDOWNLOADREQUIRED {
            get {
                return ResourceManager.GetString("IDS_VAULTGETDOWNLOADREQUIRED", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VAULTGETDOWNLOADREQUIREDTITLE {
            get {
                return ResourceManager.GetString("IDS_VAULTGETDOWNLOADREQUIREDTITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VaultNotInstalledWarning {
            get {
                return ResourceManager.GetString("IDS_VaultNotInstalledWarning", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VERSION_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_VERSION_MESSAGE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_VIEWLEVEL {
            get {
                return ResourceManager.GetString("IDS_VIEWLEVEL", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WARNING_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("IDS_WARNING_DIALOG_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WINAUTH_MSG {
            get {
                return ResourceManager.GetString("IDS_WINAUTH_MSG", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WINDOWS_AUTH_MSG {
            get {
                return ResourceManager.GetString("IDS_WINDOWS_AUTH_MSG", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_Work_History {
            get {
                return ResourceManager.GetString("IDS_Work_History", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WORKSPACE_3D_PIPING {
            get {
                return ResourceManager.GetString("IDS_WORKSPACE_3D_PIPING", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_AUTOMATION_SCHEME_DELETE {
            get {
                return ResourceManager.GetString("IDS_WRN_AUTOMATION_SCHEME_DELETE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_AUTOMATION_SCHEME_INVALID_CHARACTER {
            get {
                return ResourceManager.GetString("IDS_WRN_AUTOMATION_SCHEME_INVALID_CHARACTER", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_BACKUP_FOLDER_NOT_EMPTY {
            get {
                return ResourceManager.GetString("IDS_WRN_BACKUP_FOLDER_NOT_EMPTY", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_BACKUP_PROJECT {
            get {
                return ResourceManager.GetString("IDS_WRN_BACKUP_PROJECT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_CANT_ADD_DWG {
            get {
                return ResourceManager.GetString("IDS_WRN_CANT_ADD_DWG", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_CANT_ADD_PID_DWG {
            get {
                return ResourceManager.GetString("IDS_WRN_CANT_ADD_PID_DWG", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_CANT_ADD_PIPING_DWG {
            get {
                return ResourceManager.GetString("IDS_WRN_CANT_ADD_PIPING_DWG", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_CHECKOUTBY_OTHER {
            get {
                return ResourceManager.GetString("IDS_WRN_CHECKOUTBY_OTHER", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_CHECKOUTBY_OTHERUSER {
            get {
                return ResourceManager.GetString("IDS_WRN_CHECKOUTBY_OTHERUSER", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_CLOSE_DWGS_PROMPT {
            get {
                return ResourceManager.GetString("IDS_WRN_CLOSE_DWGS_PROMPT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_DBNAME_PREFIX_ERR {
            get {
                return ResourceManager.GetString("IDS_WRN_DBNAME_PREFIX_ERR", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_DEFAUTLT_CHECKIN_COMMENTS_MSG {
            get {
                return ResourceManager.GetString("IDS_WRN_DEFAUTLT_CHECKIN_COMMENTS_MSG", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_DELETE_PROPERTY_INUSE_INSCHEMES {
            get {
                return ResourceManager.GetString("IDS_WRN_DELETE_PROPERTY_INUSE_INSCHEMES", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_DELETE_PROPERTY_TITLE {
            get {
                return ResourceManager.GetString("IDS_WRN_DELETE_PROPERTY_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_DETACH_PROJECT_CHECHEDOUT_FILES {
            get {
                return ResourceManager.GetString("IDS_WRN_DETACH_PROJECT_CHECHEDOUT_FILES", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_DETACH_PROJECT_CHECKOUT {
            get {
                return ResourceManager.GetString("IDS_WRN_DETACH_PROJECT_CHECKOUT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_DUPLICATE_FILE_IN_MASTER_PROJECT {
            get {
                return ResourceManager.GetString("IDS_WRN_DUPLICATE_FILE_IN_MASTER_PROJECT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_DUPLICATE_FILE_TITLE {
            get {
                return ResourceManager.GetString("IDS_WRN_DUPLICATE_FILE_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_DUPLICATE_PROJNAME_ON_VAULT {
            get {
                return ResourceManager.GetString("IDS_WRN_DUPLICATE_PROJNAME_ON_VAULT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_DWG_FROM_DIFFERENT_PRJ_PART {
            get {
                return ResourceManager.GetString("IDS_WRN_DWG_FROM_DIFFERENT_PRJ_PART", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_DWG_FROM_MISC_PRJ_PART {
            get {
                return ResourceManager.GetString("IDS_WRN_DWG_FROM_MISC_PRJ_PART", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_DWG_NUMBER_DUPLICATE_TEXT {
            get {
                return ResourceManager.GetString("IDS_WRN_DWG_NUMBER_DUPLICATE_TEXT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_DWG_NUMBER_DUPLICATE_TITLE {
            get {
                return ResourceManager.GetString("IDS_WRN_DWG_NUMBER_DUPLICATE_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_EMPTY_SCHEME_NAME {
            get {
                return ResourceManager.GetString("IDS_WRN_EMPTY_SCHEME_NAME", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_END_CONNECTION_BLOCK_CONTAINS_ONLY_ATTRIBUTES {
            get {
                return ResourceManager.GetString("IDS_WRN_END_CONNECTION_BLOCK_CONTAINS_ONLY_ATTRIBUTES", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILE_ALREADY_CHECKEDOUT {
            get {
                return ResourceManager.GetString("IDS_WRN_FILE_ALREADY_CHECKEDOUT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILE_IN_PRJ {
            get {
                return ResourceManager.GetString("IDS_WRN_FILE_IN_PRJ", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILE_ISNOT_ADDED_TO_SERVER {
            get {
                return ResourceManager.GetString("IDS_WRN_FILE_ISNOT_ADDED_TO_SERVER", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILE_NAME_FORMAT_EMPTY_NAME {
            get {
                return ResourceManager.GetString("IDS_WRN_FILE_NAME_FORMAT_EMPTY_NAME", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILE_NAME_FORMAT_INVALID_CHARS {
            get {
                return ResourceManager.GetString("IDS_WRN_FILE_NAME_FORMAT_INVALID_CHARS", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILE_NOTCHECKEDOUT {
            get {
                return ResourceManager.GetString("IDS_WRN_FILE_NOTCHECKEDOUT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILE_NOTCHECKEDOUT_TO_UNDOCEHCKOUT {
            get {
                return ResourceManager.GetString("IDS_WRN_FILE_NOTCHECKEDOUT_TO_UNDOCEHCKOUT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILE_NOTCHECKEDOUT_TO_XREF {
            get {
                return ResourceManager.GetString("IDS_WRN_FILE_NOTCHECKEDOUT_TO_XREF", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILE_NOTIN_DOCSERVER {
            get {
                return ResourceManager.GetString("IDS_WRN_FILE_NOTIN_DOCSERVER", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILE_NOTIN_P360 {
            get {
                return ResourceManager.GetString("IDS_WRN_FILE_NOTIN_P360", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILE_OPEN_TITLE {
            get {
                return ResourceManager.GetString("IDS_WRN_FILE_OPEN_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILE_READONLY_TITLE {
            get {
                return ResourceManager.GetString("IDS_WRN_FILE_READONLY_TITLE", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILEMOVE_CHECKEDBY_OTHERS {
            get {
                return ResourceManager.GetString("IDS_WRN_FILEMOVE_CHECKEDBY_OTHERS", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILEMOVE_NAME_CONFLICT {
            get {
                return ResourceManager.GetString("IDS_WRN_FILEMOVE_NAME_CONFLICT", resourceCulture);
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string IDS_WRN_FILEMOVE_NOT_CHECKEDOUT {
            get {
                return ResourceManager.GetString("IDS_WRN_FILEMOVE_NOT_CHECKEDOUT", resourceCulture);
            }
        }
    }
}
