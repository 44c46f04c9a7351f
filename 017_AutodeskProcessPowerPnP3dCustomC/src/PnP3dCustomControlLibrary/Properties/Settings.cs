/*
 * Each property reads and writes the base settings indexer under its own name, so that name is the
 * stored key. Values reach disk only when Save is called, as SpecListView.SaveColumnSetting does.
 */
namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties {
    using System.Configuration;

    // The catalog list view's saved column layouts and sort, kept per user (empty until first saved).
    public partial class Settings {

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastTimeCatalogColumnSettingForFamily {
            // The cast relies on the stored value being a string, which the string property type
            // and its empty default give.
            get { return (string)this["LastTimeCatalogColumnSettingForFamily"]; }
            set { this["LastTimeCatalogColumnSettingForFamily"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastTimeCatalogColumnSettingForSize {
            get { return (string)this["LastTimeCatalogColumnSettingForSize"]; }
            set { this["LastTimeCatalogColumnSettingForSize"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastTimeCatalogColumnSort {
            get { return (string)this["LastTimeCatalogColumnSort"]; }
            set { this["LastTimeCatalogColumnSort"] = value; }
        }
    }
}
