namespace Autodesk.ProcessPower.PnP3dContentMgd
{
    /// <summary>
    /// Where the plant content lives: the shared content folder (its root path, kept in the user's content
    /// settings file, SharedContentFolder.txt under the local application data's PnP3dContent folder; by
    /// default PlantContent under the common application data) and its common content pack ("CPak Common").
    /// A content folder holds the configuration file PnP3dContentConfig.xml.
    /// </summary>
    public partial class PnP3dContentConfig
    {
        public const string ConfigFileXmlName = "PnP3dContentConfig.xml";
        public const string CommonPackFolder = "CPak Common";

        private PnP3dContentConfig(string rootPath)
        {
            RootPath = rootPath;
            CPackCommon = new PnP3dContentPack(Path.Combine(rootPath, CommonPackFolder));
        }

        public string RootPath { get; private set; }

        public PnP3dContentPack CPackCommon { get; private set; }

        /// <summary>The configuration of the current shared content folder.</summary>
        public static PnP3dContentConfig GetInstance()
        {
            return new PnP3dContentConfig(getContentRootPath());
        }

        public static string getConfigFileXmlNameRAW()
        {
            return ConfigFileXmlName;
        }

        public static string getContentRootPath()
        {
            string settings = SettingsFile();
            if (File.Exists(settings))
            {
                string path = File.ReadAllText(settings).Trim();
                if (path.Length > 0)
                    return path;
            }
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PlantContent");
        }

        /// <summary>
        /// Makes newPath the shared content folder, first copying the old folder's content into it when bCopy
        /// (files already there are overwritten). False when the new path is empty or the copy fails.
        /// </summary>
        public static bool updSharedContentFolder(string oldPath, string newPath, bool bCopy)
        {
            if (string.IsNullOrWhiteSpace(newPath))
                return false;
            try
            {
                Directory.CreateDirectory(newPath);
                if (bCopy && !string.IsNullOrEmpty(oldPath) && Directory.Exists(oldPath)
                    && !string.Equals(Path.GetFullPath(oldPath), Path.GetFullPath(newPath), StringComparison.OrdinalIgnoreCase))
                {
                    foreach (string file in Directory.GetFiles(oldPath, "*", SearchOption.AllDirectories))
                    {
                        string target = Path.Combine(newPath, file.Substring(oldPath.TrimEnd(Path.DirectorySeparatorChar).Length + 1));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(file, target, true);
                    }
                }
                string settings = SettingsFile();
                Directory.CreateDirectory(Path.GetDirectoryName(settings));
                File.WriteAllText(settings, newPath);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>The host system variable that shows the shared content folder.</summary>
        public static string getRootPathSysVarName()
        {
            return "PLANTCONTENTFOLDER";
        }

        /// <summary>Whether the user may change the shared content folder: its settings file is absent or not read-only.</summary>
        public static bool isLocalPlantContentFolderKeyRW()
        {
            string settings = SettingsFile();
            return !File.Exists(settings) || (File.GetAttributes(settings) & FileAttributes.ReadOnly) == 0;
        }

        private static string SettingsFile()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PnP3dContent", "SharedContentFolder.txt");
        }
    }

    /// <summary>A content pack: a folder of the shared content (catalogs, the custom part specs).</summary>
    public class PnP3dContentPack
    {
        public PnP3dContentPack(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>The custom part specs (*.pspc) of the pack, by name.</summary>
        public List<string> GetCustomPartSpecPaths()
        {
            if (!Directory.Exists(Path))
                return new List<string>();
            return Directory.GetFiles(Path, "*.pspc").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
        }
    }
}
