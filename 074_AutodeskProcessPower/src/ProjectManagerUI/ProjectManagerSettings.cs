/*
 * Stores the iso setup pages' per-user choices in .NET application settings. Properties read and
 * write through the base class indexer by key name. The DefaultSettingValue attributes supply
 * first-run values: zero indexes and an empty annotation string. ApplicationSettingsBase persists
 * changes only when Save is called.
 */
using System.Configuration;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The user's settings of the iso setup pages, kept between sessions: the last opened theme/annotation/dimension tab,
    /// the last selected override and branch theme rows, and the default annotation settings (JSON).
    /// </summary>
    internal sealed class ProjectManagerSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance, wrapped by Synchronized so reads and writes from several threads go
        /// through a synchronized settings object.
        /// </summary>
        public static ProjectManagerSettings Default { get; } = (ProjectManagerSettings)Synchronized(new ProjectManagerSettings());

        /// <summary>
        /// Empty by default, which means no default annotation setting has been stored yet.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string DefaultAnnotationSetting
        {
            get => (string)this["DefaultAnnotationSetting"];
            set => this["DefaultAnnotationSetting"] = value;
        }

        /// <summary>
        /// The string default "0" is converted to an int, so a first session opens the first tab.
        /// Saved indexes are not range-checked here.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int LastThemeTabIndex
        {
            get => (int)this["LastThemeTabIndex"];
            set => this["LastThemeTabIndex"] = value;
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int LastAnnotationTabIndex
        {
            get => (int)this["LastAnnotationTabIndex"];
            set => this["LastAnnotationTabIndex"] = value;
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int LastDimensionTabIndex
        {
            get => (int)this["LastDimensionTabIndex"];
            set => this["LastDimensionTabIndex"] = value;
        }

        /// <summary>
        /// Like the tab indexes, both row indexes start at 0, the first row.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int LastDimensionOverrideSelectedIndex
        {
            get => (int)this["LastDimensionOverrideSelectedIndex"];
            set => this["LastDimensionOverrideSelectedIndex"] = value;
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int LastDimensionBranchSelectedIndex
        {
            get => (int)this["LastDimensionBranchSelectedIndex"];
            set => this["LastDimensionBranchSelectedIndex"] = value;
        }
    }
}
