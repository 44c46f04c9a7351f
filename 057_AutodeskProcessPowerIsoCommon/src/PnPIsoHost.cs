/*
 * Supplies AutoCAD database services with host behaviour: finding support files, resolving
 * environment variables, naming the registry root and choosing an alternate font. The registry
 * root comes from the ProductRegRoot process environment variable or else the static
 * ProductRegRoot property. The profile, font and support-path lookups all read keys beneath that
 * root, so it should be set before an instance is created, because the constructor already reads
 * the font setting. FindFile walks the lazily built SupportPaths list in order and returns the
 * first match from the Win32 SearchPath call. Static LanguageCode drives the locale ID helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Microsoft.Win32;
using Registry = Microsoft.Win32.Registry;
using RegistryKey = Microsoft.Win32.RegistryKey;
namespace Autodesk.ProcessPower.Iso.Common
{
    public class PnPIsoHost : HostApplicationServices
    {
        /// <summary>
        /// Folder names combined with the host executable's directory in GetPredefinedSupportPaths;
        /// the last one is a nested path.
        /// </summary>
        private static readonly string[] SUPPORT_PATHS = {
            "support", "fonts", "help", "express", "support\\color"
        };

        /// <summary>
        /// Cached search list; null means it is built on the next read of SupportPaths.
        /// </summary>
        private IEnumerable<string> _supportPaths = null;
        /// <summary>
        /// Kept when the profile has no EmergencyFont value; the constructor replaces it otherwise.
        /// </summary>
        private string _alternateFontName = "simplex.shx"; // default value
        
        /// <summary>
        /// Win32 SearchPath looks for lpFileName in lpPath and appends lpExtension only when the
        /// name has none. It writes the full path into lpBuffer, whose size is given as
        /// nBufferLength.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint SearchPath(string lpPath, string lpFileName, string lpExtension, int nBufferLength, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpBuffer, out nint lpFilePart);

        /// <summary>
        /// Culture name such as "ja-JP"; RegRootLocaleId maps it to a hex locale ID, so it must be
        /// empty or a key of s_localeIDs.
        /// </summary>
        public static string LanguageCode { get; set; }
        /// <summary>
        /// Registry product root used by UserRegistryProductRootKey unless the ProductRegRoot
        /// environment variable is set.
        /// </summary>
        public static string ProductRegRoot { get; set; }
        public static int TimeOut { get; set; }

        /// <summary>
        /// Directories FindFile searches, in order; the list is built once on first read and
        /// cached, and assigning null makes the next read rebuild it.
        /// </summary>
        public IEnumerable<string> SupportPaths
        {
            get
            {
                if (_supportPaths == null)
                {
                    _supportPaths = GetSupportPaths();
                }
                return _supportPaths;
            }
            set
            {
                _supportPaths = value;
            }
        }

        public PnPIsoHost()
        {
            // Needs the registry root to be known already, since the profile lookup reads beneath
            // UserRegistryProductRootKey.
            string alternateFontName = GetRegistryAlternateFontName();
            if (!string.IsNullOrEmpty(alternateFontName))
            {
                _alternateFontName = alternateFontName;
            }
        }

        /// <summary>
        /// Returns the full path of the first match across SupportPaths, or an empty string when no
        /// directory has the file.
        /// </summary>
        public override string FindFile(string fileName, Database database, FindFileHint hint)
        {
            // Extension chosen from the hint; for example "romans" with CompiledShapeFile becomes
            // a search for romans.shx, while a name that already has an extension keeps it.
            string extension = GetExtension(hint);
            nint unusedFilePart = 0;
            // 260 characters is the classic Windows MAX_PATH; the capacity is passed to SearchPath
            // as the buffer size.
            var filePath = new StringBuilder(260);

            // Search in support paths
            foreach (var supportPath in SupportPaths)
            {
                SearchPath(supportPath, fileName, extension, filePath.Capacity, filePath, out unusedFilePart);
                // A non-empty buffer means the file was found, so entries earlier in SupportPaths
                // win over later ones.
                if (filePath.Length > 0)
                {
                    break;
                }
            }

            return filePath.ToString();
        }

        public override string Program => "acad";

        public override string GetEnvironmentVariable(string name)
        {
            // Process environment first; the profile's FixedProfile\General registry value is only
            // a fallback when that result is empty.
            string value = base.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value))
            {
                value = GetRegistryEnvironmentVariable(name);
            }
            // Callers receive an empty string rather than null.
            return value ?? string.Empty;
        }

        /// <summary>
        /// The same subkey path is opened under HKEY_LOCAL_MACHINE in GetPredefinedSupportPaths.
        /// </summary>
        public override string MachineRegistryProductRootKey => UserRegistryProductRootKey;

        public override string UserRegistryProductRootKey
        {
            get
            {
                // The process environment variable overrides the static ProductRegRoot property.
                string userRegistryProductRootKey = Environment.GetEnvironmentVariable("ProductRegRoot");
                if (!string.IsNullOrEmpty(userRegistryProductRootKey))
                {
                    return userRegistryProductRootKey;
                }
                return ProductRegRoot;
            }
        }

        public override string AlternateFontName => _alternateFontName;

        private IEnumerable<string> GetSupportPaths()
        {
            // Order matters because FindFile stops at the first hit: the Windows Fonts folder
            // comes first, then the host folders, then the registry paths.
            var supportPaths = new List<string>();

            string windir = Environment.GetEnvironmentVariable("WINDIR");
            string fontDir = Path.Combine(windir, "Fonts");
            supportPaths.Add(fontDir);

            supportPaths.AddRange(GetPredefinedSupportPaths());
            supportPaths.AddRange(GetRegistrySupportPaths());

            return supportPaths;
        }

        private IEnumerable<string> GetPredefinedSupportPaths()
        {
            var predefinedSupportPaths = new List<string>();

            // Directory of the running executable, which anchors the fixed subfolders below.
            string hostPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            predefinedSupportPaths.Add(hostPath);

            // AcadLocation names the product folder, and the folder above the executable is used
            // when that value is absent. Neither is added when the machine key is missing.
            RegistryKey machineRegistryProductRootKey = Registry.LocalMachine.OpenSubKey(MachineRegistryProductRootKey);
            if (machineRegistryProductRootKey != null)
            {
                object acadLocationValue = machineRegistryProductRootKey.GetValue("AcadLocation");
                if (acadLocationValue != null)
                {
                    predefinedSupportPaths.Add(acadLocationValue.ToString());
                }
                else
                {
                    predefinedSupportPaths.Add(Path.Combine(hostPath, ".."));
                }
            }

            // For example, a host directory <host> yields <host>\support, <host>\fonts and so on,
            // up to <host>\support\color.
            foreach (var suppportPath in SUPPORT_PATHS)
            {
                predefinedSupportPaths.Add(Path.Combine(hostPath, suppportPath));
            }

            return predefinedSupportPaths;
        }

        private string GetRegistryEnvironmentVariable(string name)
        {
            // Reads HKCU\<root>\FixedProfile\General; any missing or empty key along the way
            // yields null.
            RegistryKey userRegistryProductRootKeyRegKey = Registry.CurrentUser.OpenSubKey(UserRegistryProductRootKey);
            if (userRegistryProductRootKeyRegKey == null)
            {
                return null;
            }

            RegistryKey fixedProfile = userRegistryProductRootKeyRegKey.OpenSubKey("FixedProfile");
            if (fixedProfile == null || fixedProfile.SubKeyCount == 0)
            {
                return null;
            }

            RegistryKey general = fixedProfile.OpenSubKey("General");
            if (general == null || general.ValueCount == 0)
            {
                return null;
            }

            object environmentVariableValue = general.GetValue(name);
            if (environmentVariableValue == null)
            {
                return null;
            }

            return environmentVariableValue.ToString();
        }

        /// <summary>
        /// Opens the current profile under HKCU\&lt;root&gt;\Profiles, or returns null when the
        /// root or Profiles key is missing or Profiles has no subkeys.
        /// </summary>
        private static RegistryKey GetUnnamedProfile(string productRootKey)
        {
            RegistryKey userRegistryProductRootKeyRegKey = Registry.CurrentUser.OpenSubKey(productRootKey);
            if (userRegistryProductRootKeyRegKey == null)
            {
                return null;
            }

            RegistryKey profiles = userRegistryProductRootKeyRegKey.OpenSubKey("Profiles");
            if (profiles == null || profiles.SubKeyCount == 0)
            {
                return null;
            }

            // The default (unnamed) value of Profiles holds the current profile name;
            // Registry.GetValue takes a full key name, which profiles.Name supplies.
            string currentProfile = Registry.GetValue(profiles.Name, string.Empty, null) as string;
            if (string.IsNullOrEmpty(currentProfile))
            {
                // Falls back to the first subkey; SubKeyCount was checked above, so First has an
                // element to return.
                currentProfile = profiles.GetSubKeyNames().First();
            }

            return profiles.OpenSubKey(currentProfile);
        }

        private IEnumerable<string> GetRegistrySupportPaths()
        {
            var registrySupportPaths = Enumerable.Empty<string>();

            RegistryKey currentProfile = GetUnnamedProfile(UserRegistryProductRootKey);
            if (currentProfile == null)
            {
                return registrySupportPaths;
            }

            RegistryKey general = currentProfile.OpenSubKey("General");
            if (general == null)
            {
                return registrySupportPaths;
            }

            // ACAD holds the profile's support search path as one semicolon-separated string.
            var acadValue = general.GetValue("ACAD") as string;
            if (string.IsNullOrEmpty(acadValue))
            {
                return registrySupportPaths;
            }

            // For example, "a;b" yields two directories, which GetSupportPaths appends after the
            // predefined ones.
            return acadValue.Split(';');
        }

        private string GetRegistryAlternateFontName()
        {
            RegistryKey currentProfile = GetUnnamedProfile(UserRegistryProductRootKey);
            if (currentProfile == null)
            {
                return null;
            }

            // EmergencyFont under the profile's Editor Configuration key supplies the alternate
            // font name.
            RegistryKey editorConfiguration = currentProfile.OpenSubKey("Editor Configuration");
            if (editorConfiguration == null || editorConfiguration.ValueCount == 0)
            {
                return null;
            }

            object emergencyFontValue = editorConfiguration.GetValue("EmergencyFont");
            if (emergencyFontValue == null)
            {
                return null;
            }

            return emergencyFontValue.ToString();
        }

        /// <summary>
        /// Maps a find hint to the extension SearchPath may append; FontFile and any unlisted hint
        /// get none, so fileName must then carry its own extension.
        /// </summary>
        private static string GetExtension(FindFileHint hint)
        {
            string extension;

            switch (hint)
            {
                case FindFileHint.CompiledShapeFile:
                    extension = ".shx";
                    break;
                case FindFileHint.TrueTypeFontFile:
                    extension = ".ttf";
                    break;
                case FindFileHint.PatternFile:
                    extension = ".pat";
                    break;
                case FindFileHint.ArxApplication:
                    extension = ".dbx";
                    break;
                case FindFileHint.FontMapFile:
                    extension = ".fmp";
                    break;
                case FindFileHint.XRefDrawing:
                    extension = ".dwg";
                    break;
                case FindFileHint.FontFile:
                default:
                    extension = string.Empty;
                    break;
            }

            return extension;
        }

        #region Registry Locale ID code: AcRegRootLocaleId()

        /// <summary>
        /// Maps a culture name to a hex locale ID string, ignoring case, so "ZH-cn" finds "804".
        /// </summary>
        private static readonly Dictionary<string, string> s_localeIDs = new(StringComparer.InvariantCultureIgnoreCase)
        {
            { "en-US", "409" },
            { "zh-CN", "804" },
            { "zh-TW", "404" },
            { "ja-JP", "411" },
            { "ko-KR", "412" },
            { "cs-CZ", "405" },
            { "hu-HU", "40e" },
            { "pl-PL", "415" },
            { "ru-RU", "419" },
            { "fr-FR", "40c" },
            { "de-DE", "407" },
            { "it-IT", "410" },
            { "es-ES", "40a" },
            { "pt-BR", "416" }
        };

        /// <summary>
        /// Returns "409" when LanguageCode is null or empty. Otherwise LanguageCode must be a key
        /// of s_localeIDs, since the indexer throws for an absent key.
        /// </summary>
        internal static string RegRootLocaleId()
        {
            string localeId = "409";    // default English (US) locale ID
            if (!string.IsNullOrEmpty(LanguageCode))
            {
                localeId = s_localeIDs[LanguageCode];
            }
            return localeId;
        }

        public static int GetResourceLocaleId()
        {
            int intLocaleID = 1033;    // Default English (US)

            // The IDs are hex without a 0x prefix, as AllowHexSpecifier expects: "409" parses to
            // 1033 and "804" to 2052.
            NumberStyles numberStyles = NumberStyles.AllowHexSpecifier;

            string aszLocaleID = RegRootLocaleId();

            int.TryParse(aszLocaleID, numberStyles, CultureInfo.InvariantCulture, out intLocaleID);

            return intLocaleID;
        }

        #endregion

        /// <summary>
        /// Forwards to RuntimeSystem.Terminate.
        /// </summary>
        public static void TerminateRuntime()
        {
            RuntimeSystem.Terminate();
        }
    }
}
