namespace Autodesk.ProcessPower.ProjectManagerUI {

    public partial class LocalResources {
        public static global::System.Drawing.Icon refm_allDwgs {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("refm_allDwgs", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap refresh {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("refresh", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap removeItem {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("removeItem", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap reports {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("reports", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap searchbox_clear {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("searchbox_clear", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap searchbox_clear_dark {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("searchbox_clear_dark", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap searchbox_search {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("searchbox_search", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap searchbox_search_dark {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("searchbox_search_dark", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap SEArrow {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("SEArrow", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap SEArrow_Small {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("SEArrow_Small", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap ShareProjectHeader {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ShareProjectHeader", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap ShowXref {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ShowXref", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap single_user {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("single_user", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap skew_2d_fall {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("skew_2d_fall", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap skew_3d_box {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("skew_3d_box", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap skew_3d_triangles {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("skew_3d_triangles", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap skew_box {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("skew_box", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap skew_tri_alt {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("skew_tri_alt", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap skew_tri_nor {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("skew_tri_nor", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap smnv_details {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("smnv_details", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap smnv_refresh2 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("smnv_refresh2", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap smnv_thumbs {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("smnv_thumbs", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap smnv_valError {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("smnv_valError", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap spec_driven_project_img {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("spec_driven_project_img", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap spec_file_node {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("spec_file_node", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap spec_missing {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("spec_missing", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap spec_viewer {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("spec_viewer", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon SpecEditor {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("SpecEditor", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap Specialties {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Specialties", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap standard_project_img {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("standard_project_img", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap standoff_distance {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("standoff_distance", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap str_dim {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("str_dim", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon subNode_equipment_inst {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("subNode_equipment_inst", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap SWArrow {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("SWArrow", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap SWArrow_Small {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("SWArrow_Small", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap UncheckedBox_16 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("UncheckedBox_16", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap UncheckedBox_24 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("UncheckedBox_24", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap validate_new {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("validate_new", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap validateSettings {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("validateSettings", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap validateSummary {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("validateSummary", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap Valves {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Valves", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap valves_circle_leader_k {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("valves_circle_leader_k", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap valves_circle_leader_w {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("valves_circle_leader_w", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap valves_square_leader_k {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("valves_square_leader_k", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap valves_square_leader_w {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("valves_square_leader_w", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap valves_txt_k {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("valves_txt_k", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap valves_txt_leader_k {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("valves_txt_leader_k", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap valves_txt_leader_w {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("valves_txt_leader_w", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap valves_txt_w {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("valves_txt_w", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap vault_arrow {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("vault_arrow", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_default {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_default", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_del {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_del", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_deletedByServer {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_deletedByServer", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_deletedByServerOffline {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_deletedByServerOffline", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap vault_migration {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("vault_migration", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_noDocControl {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_noDocControl", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_noDocControlOffline {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_noDocControlOffline", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_NoLifeCyclePermission {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_NoLifeCyclePermission", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_noLocalFile {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_noLocalFile", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_notChkoutNewerVer {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_notChkoutNewerVer", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_notChkoutNotSameVer {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_notChkoutNotSameVer", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_notChkoutSameVer {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_notChkoutSameVer", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_offline {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_offline", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_otherChkout {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_otherChkout", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_otherChkoutNotSameVer {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_otherChkoutNotSameVer", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_otherChkoutSameVer {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_otherChkoutSameVer", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_outOfSync {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_outOfSync", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap vault_project_offline {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("vault_project_offline", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap vault_project_online {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("vault_project_online", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_project_open {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_project_open", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap vault_project_settings_changed {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("vault_project_settings_changed", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_usrChkout {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_usrChkout", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_usrChkoutNotSameVer {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_usrChkoutNotSameVer", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_usrChkoutOffline {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_usrChkoutOffline", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon vault_usrChkoutSameVer {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("vault_usrChkoutSameVer", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap vgirp0 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("vgirp0", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap vgirp1 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("vgirp1", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap vgirp2 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("vgirp2", resourceCulture)));
            }
        }
        public static global::System.Drawing.Bitmap work_history {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("work_history", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon xref_missing {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("xref_missing", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon XrefFileIcon {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("XrefFileIcon", resourceCulture)));
            }
        }
        public static global::System.Drawing.Icon XrefFileLocked {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("XrefFileLocked", resourceCulture)));
            }
        }
        public static string IDS_BACKUP_TEAM_MEMBERS {
            get {
                return ResourceManager.GetString("IDS_BACKUP_TEAM_MEMBERS", resourceCulture);
            }
        }
        public static string IDS_BACKUP_CHECKED_OUT_BY {
            get {
                return ResourceManager.GetString("IDS_BACKUP_CHECKED_OUT_BY", resourceCulture);
            }
        }
        public static string IDS_BACKUP_EXCLUSIVE_TOOLTIP {
            get {
                return ResourceManager.GetString("IDS_BACKUP_EXCLUSIVE_TOOLTIP", resourceCulture);
            }
        }
        public static string IDS_P360LOGIN_ROOT_FOLDER_UNAVAILABLE_MSG {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_ROOT_FOLDER_UNAVAILABLE_MSG", resourceCulture);
            }
        }
        public static string IDS_P360LOGIN_ROOT_FOLDER_UNAVAILABLE_TITLE {
            get {
                return ResourceManager.GetString("IDS_P360LOGIN_ROOT_FOLDER_UNAVAILABLE_TITLE", resourceCulture);
            }
        }
    }
}
