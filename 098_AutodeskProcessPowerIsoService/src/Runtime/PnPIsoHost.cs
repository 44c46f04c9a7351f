using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Iso.Service.Runtime
{
    /// <summary>
    /// Supplies file lookup, environment values, registry roots and the alternate font to the
    /// drawing engine when it runs outside the design application.
    /// </summary>
    public class PnPIsoHost: HostApplicationServices
    {
        private static readonly string[] SUPPORT_PATHS =
            new string[]
            {
                "support", "fonts", "help", "express", @"support\color",
            };

        /// <summary>
        /// This environment variable is not very standard. Any process that calls into our assembles
        /// need to have their process environment set up correctly.
        /// </summary>
        public static string ProductRegRoot { get; set; }

        /// <summary>
        /// This is used to resolve the localized support file paths in the registry.
        /// The service can set this to ensure that they get the version that they want even
        /// if the Windows anguage is not supported in that setup. For example, if the Windows
        /// language is fr-FR and you want to use the German measurment unit font in PnP, the service can
        /// set the language to de-DE before invoking PnP commands and after completing PnP work set back to 
        /// whatever the language code is. 
        /// Setting this can also help avoid plot style compliance issues which is as high risk thing to support in 
        /// PnPIso with globalization settings.
        /// </summary>
        public static string LanguageCode { get; set; }

        public PnPIsoHost()
        {
            // An empty or missing registry value keeps the default "simplex.shx".
            var alternateFontName = GetRegistryAlternateFontName();
            if (!string.IsNullOrEmpty(alternateFontName))
            {
                _alternateFontName = alternateFontName;
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern UInt32 SearchPath(string lpPath,
           string lpFileName,
           string lpExtension,
           int nBufferLength,
           [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpBuffer,
           out IntPtr lpFilePart);

        /// <summary>
        /// Typically, the service will populate this with what comes from
        /// getProcessPowerSupportPaths() but the service may decide to customize or 
        /// add to this. A good reason to do this is if IsoService want to add support paths 
        /// that is beyond what Inventor possibly supports.
        /// </summary>
        private IEnumerable<string> _supportPaths;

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

        private string _alternateFontName = "simplex.shx";

        public override string FindFile(string fileName, Database database, FindFileHint hint)
        {
            string extension = GetExtension(hint);
            var intPtr = default(IntPtr);
            // SearchPath leaves the buffer empty on a miss, so a non-empty length marks the first
            // support path holding the file.
            var builder = new StringBuilder(260); // Windows max path length

            foreach (var path in SupportPaths)
            {
                // A return value larger than the capacity means the path did not fit. The buffer
                // stays empty then, and the loop moves on to the next path.
                SearchPath(path, fileName, extension, builder.Capacity, builder, out intPtr);
                if (builder.Length != 0)
                {
                    break;
                }
            }

            // Returns an empty string when no support path has the file, never null.
            return builder.ToString();
        }

        public override string Program
        {
            get { return "acad"; }
        }

        public override string GetEnvironmentVariable(string name)
        {
            string eVar = base.GetEnvironmentVariable(name);
            // Process environment values come first; the registry General values are only read
            // when the name is unset or empty.
            if (string.IsNullOrEmpty(eVar))
            {
                eVar = GetRegistryEnvironmentVariable(name);
            }

            //Return string.Empty if not found by our efforts. PnPIso's C++ code invokes strlen()
            //on the result of GetEnvironmentVariable() and if the return value is null crashes 
            //with null ptr exception
            return eVar == null ? string.Empty : eVar;
        }

        public override string MachineRegistryProductRootKey
        {
            // Machine and user lookups share one root, so HKLM and HKCU are opened under the same
            // subkey path.
            get { return UserRegistryProductRootKey; }
        }

        public override string UserRegistryProductRootKey
        {
            get
            {
                // The process environment variable overrides the static property. That lets a
                // calling process set the root without touching this class.
                string eVar = Environment.GetEnvironmentVariable("ProductRegRoot");
                if (!string.IsNullOrEmpty(eVar))
                {
                    return eVar;
                }
                // May be null if neither source is set, and the registry OpenSubKey calls below
                // receive that value.
                return ProductRegRoot;
            }
        }

        public override string AlternateFontName
        {
            get { return _alternateFontName; }
        }

        /// <summary>
        /// A predefined set of support paths which are base support folders for
        /// fonts, color books, icons, tool chest content etc.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<string> GetSupportPaths()
        {
            var paths = new List<string>();

            //Windows fonts
            string fontPath = Path.Combine(Environment.GetEnvironmentVariable("WINDIR"), "Fonts");
            // The Windows fonts folder is searched before every install and profile path, so a
            // font found there wins over one of the same name elsewhere.
            paths.Add(fontPath);

            //Predefined paths from Install
            paths.AddRange(GetPredefinedSupportPaths());

            //User registry paths
            paths.AddRange(GetRegistrySupportPaths());

            return paths;
        }

        /// <summary>
        /// Predefined support paths as they are default when you install AutoCAD and only
        /// if you have not changed them from the default install locations.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<string> GetPredefinedSupportPaths()
        {
            var paths = new List<string>();

            // Install-relative folders are resolved from the running executable's folder, not the
            // working directory.
            string mainDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            paths.Add(mainDir);

            var registryLocalMachine = Microsoft.Win32.Registry.LocalMachine;
            // When the product key is absent, neither AcadLocation nor the parent folder is added;
            // only the fixed subfolders follow.
            var machineKey = registryLocalMachine.OpenSubKey(MachineRegistryProductRootKey);
            if (machineKey != null)
            {
                var location = machineKey.GetValue("AcadLocation");
                if (location != null)
                {
                    //This is a user defined location typically set through Tools->Options->Files->Support File Search Path
                    paths.Add(location.ToString());
                }
                else
                {
                    //By default this could be the parent directory. This is not always the case and yet even today folks have
                    //installed to different folder structures. It is also true that the service can programatically add to 
                    //paths if it needs more support folders.
                    paths.Add(Path.Combine(mainDir, ".."));
                }
            }

            foreach (var spt in SUPPORT_PATHS)
            {
                paths.Add(Path.Combine(mainDir, spt));
            }

            return paths;
        }

        private string GetRegistryEnvironmentVariable(string name)
        {
            var registryUser = Microsoft.Win32.Registry.CurrentUser;
            var productUserKey = registryUser.OpenSubKey(UserRegistryProductRootKey);
            if (productUserKey == null)
            {
                return null;
            }

            var fixedProfileKey = productUserKey.OpenSubKey("FixedProfile");
            // A FixedProfile with no subkeys is treated like a missing one, even if it holds
            // values directly.
            if (fixedProfileKey == null || fixedProfileKey.SubKeyCount == 0)
            {
                return null;
            }

            var generalKey = fixedProfileKey.OpenSubKey("General");
            if (generalKey == null || generalKey.ValueCount == 0)
            {
                return null;
            }

            var regValue = generalKey.GetValue(name);
            if (regValue == null)
            {
                return null;
            }

            return regValue.ToString();
        }

        private static Microsoft.Win32.RegistryKey GetUnnamedProfile(string productRootKey)
        {
            var registryUser = Microsoft.Win32.Registry.CurrentUser;
            var productUserKey = registryUser.OpenSubKey(productRootKey);
            if (productUserKey == null)
            {
                return null;
            }

            var profilesKey = productUserKey.OpenSubKey("Profiles");
            if (profilesKey == null || profilesKey.SubKeyCount == 0)
            {
                return null;
            }

            // The profiles key's default value names the active profile.
            var currentProfile = Microsoft.Win32.Registry.GetValue(profilesKey.Name, string.Empty, null) as string;
            if (string.IsNullOrEmpty(currentProfile))
            {
                // If no profile is named, the first subkey is used. The count check above ensures
                // at least one subkey exists.
                currentProfile = profilesKey.GetSubKeyNames().First();
            }

            return profilesKey.OpenSubKey(currentProfile);

        }

        private IEnumerable<string> GetRegistrySupportPaths()
        {
            string[] emptyPathList = new string[0];
            var unnamedProfile = GetUnnamedProfile(UserRegistryProductRootKey);

            if (unnamedProfile == null)
            {
                return emptyPathList;
            }

            var generalKey = unnamedProfile.OpenSubKey("General");
            if (generalKey == null)
            {
                return emptyPathList;
            }

            var pathValue = generalKey.GetValue("ACAD") as string;

            // May be empty but not expected to be null in a properly configured machine.
            if (string.IsNullOrEmpty(pathValue))
            {
                return emptyPathList;
            }

            // Empty entries from a trailing or doubled ';' are kept. SearchPath then gets an empty
            // path for them.
            return pathValue.Split(';');
        }

        private string GetRegistryAlternateFontName()
        {
            var unnamedProfile = GetUnnamedProfile(UserRegistryProductRootKey);

            if (unnamedProfile == null)
            {
                return null;
            }

            var subKey = unnamedProfile.OpenSubKey("Editor Configuration");
            if (subKey == null || subKey.ValueCount == 0)
            {
                return null;
            }

            //Returns the actual emergency font file name that is set in Tools->Options->Files
            //by default it is "simplex.shx". It will never be returned as empty value if the installer is working as
            //designed.
            var regValue = subKey.GetValue("EmergencyFont");
            if (regValue == null)
            {
                return null;
            }

            return regValue.ToString();
        }

        private static string GetExtension(FindFileHint hint)
        {
            switch (hint)
            {
                // Hints without an entry here get no extension, so the caller's file name must
                // carry one.
                case FindFileHint.CompiledShapeFile://2
                    return ".shx";
                case FindFileHint.TrueTypeFontFile://3
                    return ".ttf";
                case FindFileHint.PatternFile://6
                    return ".pat";
                case FindFileHint.ArxApplication://7
                    return ".dbx";
                case FindFileHint.FontMapFile://8
                    return ".fmp";
                case FindFileHint.XRefDrawing://5
                    return ".dwg";
                case FindFileHint.FontFile://1
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Also the name of the resource DLLs in the install root
        /// </summary>
        private static readonly Dictionary<string, string> s_localeIDs = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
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
            { "pt-BR", "416" },
        };

        /// <summary>
        /// Maps LanguageCode to the hex locale ID used in resource DLL names, for example "fr-FR"
        /// gives "40c". Unset means "409".
        /// </summary>
        internal static string RegRootLocaleId()
        {
            string regrootLocaleId = "409";
            if (!string.IsNullOrEmpty(LanguageCode))
            {
                // A code missing from the table throws KeyNotFoundException rather than falling
                // back to "409".
                regrootLocaleId = s_localeIDs[LanguageCode];
            }
            return regrootLocaleId;
        }

        /// <summary>
        /// Resource DLLs have their language ID in their names
        /// and resources in the resource accessor assembles has the same language ID.
        /// This function gets the locale code for the current setting.
        /// </summary>
        /// <returns></returns>
        public static int GetResourceLocaleId()
        {
            // TryParse overwrites this with 0 on failure, so the 0x0409 value only documents
            // intent. Every table entry parses; "40c", for example, becomes 0x40C, which is 1036.
            int localeInt = 0x0409;
            int.TryParse(
                RegRootLocaleId(),
                NumberStyles.AllowHexSpecifier,
                CultureInfo.InvariantCulture,
                out localeInt);
            return localeInt;
        }
    }
}
