/*
 * Saves and loads per-user settings objects as XML files in one per-user application data folder.
 * ExcelImportAndExportSettings holds a single string and converts itself to and from XML through
 * one XmlSerializer that is created on first use and shared by all instances. XmlIO_Helper has a
 * read and a write method for each settings kind. Each of them gets its file path from
 * GetUserSettingsFilePath, which also creates the folder if needed. Exceptions are caught and
 * passed to HelperUtils.PrintException, with false on reads and true on writes.
 */
using Autodesk.ProcessPower.Common;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// No root element name is given, so the class name is used for the root element, and it has no
    /// XML namespace.
    /// </summary>
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class ExcelImportAndExportSettings
    {
        /// <summary>
        /// Only this field is serialized, through the public property. CopyFrom reads it directly.
        /// </summary>
        private string m_LastExportedLocation;

        public string LastExportedLocation
        {
            get { return m_LastExportedLocation; }
            set { m_LastExportedLocation = value; }
        }

        /// <summary>
        /// Overwrites the one field of this instance with the value from other. A null other throws
        /// NullReferenceException.
        /// </summary>
        internal void CopyFrom(ExcelImportAndExportSettings other)
        {
            m_LastExportedLocation = other.m_LastExportedLocation;
        }

        /// <summary>
        /// The StreamWriter(string) constructor creates the file or overwrites it. Close flushes
        /// the written XML to disk.
        /// </summary>
        public void ToXmlFile(string filename)
        {
            StreamWriter sw = new StreamWriter(filename);
            this.ToXmlStreamWriter(sw);
            sw.Close();
        }

        /// <summary>
        /// Wraps the caller's stream and uses the same serializer path as ToXmlFile.
        /// </summary>
        public void ToXmlStream(Stream stream)
        {
            StreamWriter sw = new StreamWriter(stream);
            this.ToXmlStreamWriter(sw);
        }

        public void ToXmlStreamWriter(StreamWriter writer)
        {
            // Both the write and the read paths make this check, so whichever runs first builds
            // the shared serializer.
            if (s_serializer == null)
            {
                s_serializer = new XmlSerializer(typeof(ExcelImportAndExportSettings));
            }
            s_serializer.Serialize(writer, this);
        }

        /// <summary>
        /// StreamReader throws FileNotFoundException if the file does not exist yet. The
        /// Read...UserSettingsXML methods catch it.
        /// </summary>
        static public ExcelImportAndExportSettings FromXmlFile(string filename)
        {
            StreamReader sr = new StreamReader(filename);
            ExcelImportAndExportSettings settings = null;
            try
            {
                settings = ExcelImportAndExportSettings.FromXmlStreamReader(sr);
            }
            finally
            {
                // Runs even if deserialization throws, so the file handle is released on malformed
                // XML too.
                sr.Close();
            }
            return settings;
        }

        static public ExcelImportAndExportSettings FromXmlStream(Stream stream)
        {
            // Closing this reader in the finally block also closes the stream the caller passed
            // in.
            StreamReader sr = new StreamReader(stream);
            ExcelImportAndExportSettings settings = null;
            try
            {
                settings = ExcelImportAndExportSettings.FromXmlStreamReader(sr);
            }
            finally
            {
                sr.Close();
            }
            return settings;
        }

        static public ExcelImportAndExportSettings FromXmlStreamReader(StreamReader reader)
        {
            if (s_serializer == null)
            {
                s_serializer = new XmlSerializer(typeof(ExcelImportAndExportSettings));
            }
            // Deserialize throws InvalidOperationException when the XML is malformed or its root
            // element does not match this type.
            return (ExcelImportAndExportSettings)s_serializer.Deserialize(reader);
        }

        /// <summary>
        /// Static, so one serializer serves every instance and both directions.
        /// </summary>
        private static XmlSerializer s_serializer;
    }

    public class XmlIO_Helper
    {
        /// <summary>
        /// Selects the file name in GetUserSettingsFilePath. eBranchTableEditorSettings maps to a
        /// file but has no read or write method in this class.
        /// </summary>
        enum UserSettings
        {
            eSpecEditorSettings,
            eWelcomeScreenSettings,
            eBranchTableEditorSettings,
            eExpandGroupSettings,
            ePageSetupSettings,
            eExcelImportAndExportSettings,
        }

        public static void ReadSpecEditorUserSettingsXML(ref SpecEditorSettings SpecSettings)
        {
            try
            {
                // The default is assigned before the load. If the file is missing or bad, the
                // caller gets a fresh default, not its earlier value. For example, on a first run
                // with no file, FromXmlFile throws, the catch logs it, and SpecSettings stays the
                // new SpecEditorSettings.
                SpecSettings = new SpecEditorSettings();
                 string userFile = GetUserSettingsFilePath(UserSettings.eSpecEditorSettings);
                 SpecSettings = SpecEditorSettings.FromXmlFile(userFile);
            }
            catch (System.Exception e)
            {
                // Reads pass false and writes pass true, so failed loads and failed saves are
                // reported differently.
                HelperUtils.PrintException(e, false);
            }
        }

        public static void WriteSpecEditorUserSettingsXML(SpecEditorSettings SpecSettings)
        {
            try
            {
                string userFile = GetUserSettingsFilePath(UserSettings.eSpecEditorSettings);
                SpecSettings.ToXmlFile(userFile);
            }
            catch (System.Exception e)
            {
                HelperUtils.PrintException(e, true);
            }
        }

        public static void ReadWelcomeScreenUserSettingsXML(ref WelcomeScreenSettings welcomeScreenSettings)
        {
            try
            {
                // Same pattern: the default is kept if the load throws.
                welcomeScreenSettings = new WelcomeScreenSettings();
                string userFile = GetUserSettingsFilePath(UserSettings.eWelcomeScreenSettings);
                welcomeScreenSettings = WelcomeScreenSettings.FromXmlFile(userFile);
            }
            catch (System.Exception e)
            {
                HelperUtils.PrintException(e, false);
            }
        }

        public static void WriteWelcomeScreenUserSettingsXML(WelcomeScreenSettings welcomeScreenSettings)
        {
            try
            {
                string userFile = GetUserSettingsFilePath(UserSettings.eWelcomeScreenSettings);
                // The file is overwritten each time. A failed save is reported but not rethrown.
                welcomeScreenSettings.ToXmlFile(userFile);
            }
            catch (System.Exception e)
            {
                HelperUtils.PrintException(e, true);
            }
        }

        public static void ReadExcelImportAndExportUserSettingsXML(ref ExcelImportAndExportSettings excelSettings)
        {
            try
            {
                // If the file is missing, the caller gets an ExcelImportAndExportSettings whose
                // LastExportedLocation is null.
                excelSettings = new ExcelImportAndExportSettings();
                string userFile = GetUserSettingsFilePath(UserSettings.eExcelImportAndExportSettings);
                excelSettings = ExcelImportAndExportSettings.FromXmlFile(userFile);
            }
            catch (System.Exception e)
            {
                HelperUtils.PrintException(e, false);
            }
        }

        public static void WriteExcelImportAndExportUserSettingsXML(ExcelImportAndExportSettings excelSettings)
        {
            try
            {
                string userFile = GetUserSettingsFilePath(UserSettings.eExcelImportAndExportSettings);
                excelSettings.ToXmlFile(userFile);
            }
            catch (System.Exception e)
            {
                HelperUtils.PrintException(e, true);
            }
        }

        public static void ReadExpandGroupUserSettingsXML(ref ExpandGroupSettings GroupSettings)
        {
            try
            {
                // Same pattern: the default is kept if the load throws.
                GroupSettings = new ExpandGroupSettings();
                string userFile = GetUserSettingsFilePath(UserSettings.eExpandGroupSettings);
                GroupSettings = ExpandGroupSettings.FromXmlFile(userFile);
            }
            catch (System.Exception e)
            {
                HelperUtils.PrintException(e, false);
            }
        }

        public static void WriteExpandGroupUserSettingsXML(ExpandGroupSettings GroupSettings)
        {
            try
            {
                string userFile = GetUserSettingsFilePath(UserSettings.eExpandGroupSettings);
                GroupSettings.ToXmlFile(userFile);
            }
            catch (System.Exception e)
            {
                HelperUtils.PrintException(e, true);
            }
        }

        public static void ReadPageSetupUserSettingsXML(ref PageSetupSettings SetupSettings)
        {
            try
            {
                // Same pattern: the default is kept if the load throws.
                SetupSettings = new PageSetupSettings();
                string userFile = GetUserSettingsFilePath(UserSettings.ePageSetupSettings);
                SetupSettings = PageSetupSettings.FromXmlFile(userFile);
            }
            catch (System.Exception e)
            {
                HelperUtils.PrintException(e, false);
            }
        }

        public static void WritePageSetupUserSettingsXML(PageSetupSettings SetupSettings)
        {
            try
            {
                string userFile = GetUserSettingsFilePath(UserSettings.ePageSetupSettings);
                SetupSettings.ToXmlFile(userFile);
            }
            catch (System.Exception e)
            {
                HelperUtils.PrintException(e, true);
            }
        }

        static private string GetUserSettingsFilePath(UserSettings SettingsType)
        {
            // Every settings kind shares this one folder and differs only by file name.
            string folderPath = RegUtils.UserAppDataFolder("SpecEditor");

            // Stays empty if no branch matches, and then the path becomes the folder itself. The
            // Excel file name uses "UserSetting" (singular), unlike the others.
            string settingsFileName = string.Empty;
            if (SettingsType == UserSettings.eSpecEditorSettings)
                settingsFileName = "SpecEditor.UserSettings.xml";
            else if (SettingsType == UserSettings.eWelcomeScreenSettings)
                settingsFileName = "WelcomeScreen.UserSettings.xml";
            else if (SettingsType == UserSettings.eBranchTableEditorSettings)
                settingsFileName = "BranchTableEditor.UserSettings.xml";
            else if (SettingsType == UserSettings.eExpandGroupSettings)
                settingsFileName = "ExpandGroup.UserSettings.xml";
            else if (SettingsType == UserSettings.ePageSetupSettings)
                settingsFileName = "PageSetup.UserSettings.xml";
            else if (SettingsType == UserSettings.eExcelImportAndExportSettings)
                settingsFileName = "ExcelImportAndExport.UserSetting.xml";

            // For example, eWelcomeScreenSettings gives the folder path plus
            // "WelcomeScreen.UserSettings.xml".
            string settingsFilePath = Path.Combine(folderPath, settingsFileName);

            // folderPath is used in settingsFilePath - if it doesn't exist, it cannot be saved
            string settingsFolderPath = Path.GetDirectoryName(settingsFilePath);
            // This runs for reads as well as writes, so even a read creates the folder.
            // Directory.CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(settingsFolderPath))
            {
                Directory.CreateDirectory(settingsFolderPath);
            }

            return (settingsFilePath);
        }
    }
}
