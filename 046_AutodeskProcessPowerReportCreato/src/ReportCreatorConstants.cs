/*
 * Resolves the report creator's product title, registry root, help URL and file-system paths from
 * registry values read through AutocadUtils. Most values are computed on first read and kept in
 * private static fields, so later reads return the stored string. Machine-wide settings sit under
 * AppDataPath, while per-user settings sit under UserAppDataFolder.
 */
using System;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using Autodesk.ProcessPower.ReportCreator.Resources;

namespace Autodesk.ProcessPower.ReportCreator {
    internal static class ReportCreatorConstants {
        #region Registry settings
        internal const string MRUProjectsRegistryValue = "MRUProjects";
        #endregion

        internal const string SettingsFileName = "ReportCreator.xml";

        #region Properties

        /// <summary>
        /// Prefers the branded name from Helper.GetReportCreatorName(true); a null or empty result
        /// falls back to the ApplicationName resource string.
        /// </summary>
        internal static string ProductTitle {
            get {
                var productTitle = Helper.GetReportCreatorName(true);
                if (String.IsNullOrEmpty(productTitle)) {
                    productTitle = Resources.ReportCreator.ApplicationName;
                }
                return productTitle;
            }
        }

        internal static string CurrentUserRelativeRegistryKey {
            get { return AppRegRoot; }
        }

        internal static string HelpURL {
            get { return AppHelpUrl; }
        }

        /// <summary>
        /// Machine-wide settings file, built from AppDataPath (registry value AppDataFolder) and
        /// ReportCreator.xml, unlike the per-user UserSettings.xml from UserSettingsFilePath.
        /// </summary>
        internal static string SettingsFileFullPath {
            get { return System.IO.Path.Combine(AppDataPath, SettingsFileName); }
        }

        /// <summary>
        /// An ArgumentException raised while reading ReportFilesFolder is swallowed and an empty
        /// string is returned; any other exception reaches the caller.
        /// </summary>
        internal static string ReportFilesGeneralPath {
            get {
                try {
                    return ReportFilesFolder;
                }
                catch (ArgumentException) {
                }
                return string.Empty;
            }
        }

        #endregion
        #region Fields

        /// <summary>
        /// Lazy caches for the properties below, where null means not yet resolved, so a lookup
        /// that returns null is repeated on every read.
        /// </summary>
        private static string m_appDataPath;
        private static string m_appHelpUrl;
        private static string m_appRegRoot;
        private static string m_reportFilesFolder;

        private static string m_userAppDataFolder;
        private static string m_userSettingsFilePath;

        #endregion

        #region Methods

        #region AppDataPath

        private static string AppDataPath {
            get {
                if (m_appDataPath == null) {
                    m_appDataPath = GetRegValueString("AppDataFolder");
                }
                return m_appDataPath;
            }
        }

        #endregion

        #region AppHelpUrl

        private static string AppHelpUrl {
            get {
                if (m_appHelpUrl != null) {
                    return m_appHelpUrl;
                }

                // The format receives the help base URL as {0} and the upper-cased language
                // abbreviation as {1}; for example, a format of {0}/{1}/help with base X and
                // abbreviation enu gives X/ENU/help.
                var helpUrlFormat = GetRegValueString("HelpUrlFormat");

                var helpBaseUrl = AutocadUtils.GetHKLMAcadRegKeyValueString(null, "HelpBaseURL");
                var appLangAbbrev = AutocadUtils.AppLangAbbrev.ToUpperInvariant();

                m_appHelpUrl = string.Format(helpUrlFormat, helpBaseUrl, appLangAbbrev);
                return m_appHelpUrl;
            }
        }

        #endregion

        #region AppName

        private static string AppName {
            get {
                return "ReportCreator";
            }
        }

        #endregion 

        #region AppRegRoot

        /// <summary>
        /// Resolved once through AutocadUtils.GetAppRegRoot with the fixed name ReportCreator, and
        /// exposed as CurrentUserRelativeRegistryKey.
        /// </summary>
        private static string AppRegRoot {
            get {
                if (m_appRegRoot == null) {
                    m_appRegRoot = AutocadUtils.GetAppRegRoot(AppName);
                }
                return m_appRegRoot;
            }
        }

        #endregion

        #region GetRegValueString

        /// <summary>
        /// Every report creator registry setting in this class is read here, under the AppName
        /// subkey through AutocadUtils.
        /// </summary>
        private static string GetRegValueString(string valueName) {
            return AutocadUtils.GetHKLMAcadRegKeyValueString(AppName, valueName);
        }

        #endregion

        #region ReportFilesFolder

        private static string ReportFilesFolder {
            get {
                if (m_reportFilesFolder == null) {
                    m_reportFilesFolder = GetRegValueString("ReportFilesFolder");
                }
                return m_reportFilesFolder;
            }
        }

        #endregion

        #region UserAppDataFolder

        public static string UserAppDataFolder {
            get {
                if (m_userAppDataFolder == null) {
                    // A non-empty roamable root folder takes precedence and yields that folder
                    // plus ReportCreator, so C:\Roam gives C:\Roam\ReportCreator.
                    var roamableFolder = AutocadUtils.GetAcadRegKeyValueString(
                        @"HKEY_CURRENT_USER",
                        null,
                        "RoamableRootFolder");
                    if (roamableFolder == null || roamableFolder.Length == 0) {
                        // The fallback fills the UserAppDataFolderFormat template with the user's
                        // roaming ApplicationData folder as {0} and the language abbreviation, not
                        // upper-cased here, as {1}.
                        var folderFormat = GetRegValueString("UserAppDataFolderFormat");
                        var appDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                        m_userAppDataFolder = string.Format(
                            folderFormat,
                            appDataFolder,
                            AutocadUtils.AppLangAbbrev);
                    }
                    else {
                        m_userAppDataFolder = System.IO.Path.Combine(roamableFolder, AppName);
                    }
                }
                return m_userAppDataFolder;
            }
        }

        #endregion

        #region UserSettingsFilePath

        /// <summary>
        /// Built on UserAppDataFolder, so the first read also resolves that folder.
        /// </summary>
        public static string UserSettingsFilePath {
            get {
                if (m_userSettingsFilePath == null) {
                    m_userSettingsFilePath = System.IO.Path.Combine(UserAppDataFolder, "UserSettings.xml");
                }
                return m_userSettingsFilePath;
            }
        }

        #endregion

        #endregion
    }
}
