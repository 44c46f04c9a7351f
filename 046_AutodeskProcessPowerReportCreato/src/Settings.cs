/*
 * Holds the report creator's customizable settings and persists them as XML. Settings exposes the
 * report-files location type, custom path, project-relative path and first-start flag. Each setter
 * stores a new value and raises its internal change event only when the value really differs. Save
 * and ToXmlFile hand the object to SettingsFile<T_DATA>, which creates the target directory,
 * serializes with XmlSerializer and grants everyone access to the file. FromXmlFile deserializes
 * and remembers the source path for later Save calls. File-system and serializer failures are
 * rethrown as SettingsException, carrying a localized message and the original exception.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Autodesk.ProcessPower.ReportCreator
{
    // Exception specialized for settings problems
    [Serializable]
    public class SettingsException : Exception
    {
        public SettingsException()
        {
        }

        public SettingsException(string message) : base(message)
        {
        }

        /// <summary>
        /// Wraps a file-system or serializer exception so callers catch one exception type while
        /// the cause stays available in InnerException.
        /// </summary>
        public SettingsException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Lets a LocationType be shown as localized text instead of its enum member name wherever a
    /// TypeConverter is used.
    /// </summary>
    public class LocationTypeConverter : EnumConverter
    {
        public LocationTypeConverter(Type enumType) : base(enumType)
        {
        }

        /// <summary>
        /// Only string conversion of a non-null value is handled here, and every other request goes
        /// to EnumConverter. The value must be a LocationType, since it is cast without a check.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value != null && destinationType == typeof(string))
            {
                switch ((LocationType)value)
                {
                    case LocationType.General:
                        return Resources.ReportCreator.Location_General;
                    case LocationType.Project:
                        return Resources.ReportCreator.Location_Project;
                    case LocationType.Custom:
                        return Resources.ReportCreator.Location_Custom;
                }
                // A LocationType value outside the three known members converts to an empty string
                // rather than to its number or member name.
                return string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    // Class to store the settings which can be customized
    public class Settings
    {
        /// <summary>
        /// Path the settings were last read from or written to. It is not serialized; ToXmlFile and
        /// FromXmlFile set it, and Save uses it.
        /// </summary>
        private string m_fileName;
        private LocationType m_repFilesLocationType;
        /// <summary>
        /// Initial project-relative folder, so a freshly constructed Settings points to ReportFiles
        /// under the project until changed.
        /// </summary>
        internal const string DefaultReportFilesDirectoryName = "ReportFiles";

        //Events internal to the module
        internal event EventHandler ReportFilesLocationTypeChangedEv;
        internal event EventHandler ReportFilesCustomPathChangedEv;
        internal event EventHandler ReportFilesProjectPathChangedEv;

        // Public properties

        public LocationType ReportFilesLocationType
        {
            get => m_repFilesLocationType;

            set
            {
                // Assigning the current value does nothing, so listeners hear only of real
                // changes; every setter in the class follows this rule.
                if (m_repFilesLocationType != value)
                {
                    m_repFilesLocationType = value;

                    // Raise the event
                    if (ReportFilesLocationTypeChangedEv != null)
                    {
                        ReportFilesLocationTypeChangedEv(this, EventArgs.Empty);
                    }
                }
            }
        }

        private string m_repFilesCustomPath = string.Empty;
        public string ReportFilesCustomPath
        {
            get => m_repFilesCustomPath;

            set
            {
                // String comparison is by value and case-sensitive, so changing only the letter
                // case still counts as a change and raises the event.
                if (value != m_repFilesCustomPath)
                {
                    m_repFilesCustomPath = value;

                    // Raise the event
                    if (ReportFilesCustomPathChangedEv != null)
                    {
                        ReportFilesCustomPathChangedEv(this, EventArgs.Empty);
                    }
                }
            }
        }

        private string m_repFilesProjectRelativePath = Settings.DefaultReportFilesDirectoryName;
        public string ReportFilesProjectRelativePath
        {
            get => m_repFilesProjectRelativePath;

            set
            {
                if (value != m_repFilesProjectRelativePath)
                {
                    m_repFilesProjectRelativePath = value;

                    // Raise the event
                    if (ReportFilesProjectPathChangedEv != null)
                    {
                        ReportFilesProjectPathChangedEv(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Starts true, so a new instance, or a deserialized file without this element, reports a
        /// first start.
        /// </summary>
        private bool m_firstStart = true;

        /// <summary>
        /// Excluded from the XML so the file does not store its own location; FromXmlFile restores
        /// the path after loading.
        /// </summary>
        [XmlIgnore]
        public string FileName
        {
            get => m_fileName;

            set => m_fileName = value;
        }

        public void Save()
        {
            // Without a known file name, for example on a Settings built in memory and never
            // loaded or saved, Save writes nothing and reports nothing.
            if (!string.IsNullOrEmpty(m_fileName))
            {
                //Save
                ToXmlFile(m_fileName);
            }
        }

        public void ToXmlFile(string fileName)
        {
            SettingsFile<Settings>.ToXmlFile(fileName, true, this);
            // Recorded only after the write succeeds, so a failed save keeps the previous file
            // name.
            m_fileName = fileName;
        }

        public static Settings FromXmlFile(string fileName)
        {
            Settings settings = SettingsFile<Settings>.FromXmlFile(fileName);
            settings.FileName = fileName;
            return settings;
        }

        #region Events

        /// <summary>
        /// This event is raised when the first start flag changes
        /// </summary>
        internal event EventHandler FirstStartChanged;

        #endregion

        #region properties

        public bool FirstStart
        {
            get => m_firstStart;

            set
            {
                if (m_firstStart != value)
                {
                    m_firstStart = value;

                    // Raise the event
                    if (FirstStartChanged != null)
                    {
                        FirstStartChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Generic XML load and save for any reference type that XmlSerializer can handle, translating
    /// failures into SettingsException.
    /// </summary>
    public static class SettingsFile<T_DATA> where T_DATA : class
    {
        public static void ToXmlFile(string fileName, bool setAccessToAll, T_DATA dataObject)
        {
            try
            {
                // create the directory if is to be created
                string directoryName = Path.GetDirectoryName(fileName);
                // Directory errors get messages specific to creating the folder. The
                // SettingsException thrown here is not among the outer catch types, so it leaves
                // the method unchanged.
                if (!System.IO.Directory.Exists(directoryName))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(directoryName);
                    }
                    catch (ArgumentException exc)
                    {
                        throw new SettingsException(
                            string.Format(Resources.ReportCreator.Msg_InvalidDirectory, directoryName), exc);
                    }
                    catch (UnauthorizedAccessException exc)
                    {
                        throw new SettingsException(Resources.ReportCreator.Msg_SavePermissionRequired, exc);
                    }
                    catch (PathTooLongException exc)
                    {
                        throw new SettingsException(Resources.ReportCreator.Msg_PathTooLong, exc);
                    }
                    catch (DirectoryNotFoundException exc)
                    {
                        throw new
                           SettingsException(string.Format(Resources.ReportCreator.Msg_PathNotFound, directoryName), exc);
                    }
                    catch (IOException exc)
                    {
                        throw new SettingsException(Resources.ReportCreator.Msg_ErrorDuringFileSaving, exc);
                    }
                }
                // Create or replace the file
                FileMode creationMode = File.Exists(fileName) ? FileMode.Create : FileMode.CreateNew;
                using (FileStream fs = new FileStream(fileName, creationMode, FileAccess.Write))
                {
                    XmlSerializer xmls = new XmlSerializer(typeof(T_DATA));
                    xmls.Serialize(fs, dataObject);
                    fs.Close();
                }
                // Set full access
                if (setAccessToAll)
                {
                    try
                    {
                        // Builds a descriptor with a single rule that grants the Everyone group
                        // full control and applies it to the written file, so other accounts on
                        // the machine can rewrite it too.
                        FileSecurity fileSecurity = new FileSecurity();
                        SecurityIdentifier everyoneSID = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                        fileSecurity.AddAccessRule(new FileSystemAccessRule(everyoneSID, FileSystemRights.FullControl, AccessControlType.Allow));
                        new FileInfo(fileName).SetAccessControl(fileSecurity);
                    }
                    catch
                    {
                        // Don't worry about not manage to set the permission since the resulted file is not affected by this anyway.
                    }
                }
            }
            catch (System.Security.SecurityException exc)
            {
                throw new SettingsException(Resources.ReportCreator.Msg_SavePermissionRequired, exc);
            }
            catch (InvalidOperationException exc)
            {
                // XmlSerializer reports construction and serialization problems as
                // InvalidOperationException, so these also become save errors.
                throw new SettingsException(Resources.ReportCreator.Msg_ErrorDuringFileSaving, exc);
            }
            catch (IOException exc)
            {
                throw new SettingsException(Resources.ReportCreator.Msg_ErrorDuringFileSaving, exc);
            }
            catch (UnauthorizedAccessException exc)
            {
                throw new SettingsException(Resources.ReportCreator.Msg_SavePermissionRequired, exc);
            }
        }

        public static T_DATA FromXmlFile(string fileName)
        {
            // Rejected before any I/O, and this ArgumentException is not translated into
            // SettingsException.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException(Resources.ReportCreator.NullOrEmptyParameter, nameof(fileName));
            }
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer xmls = new XmlSerializer(typeof(T_DATA));
                    T_DATA retVal = xmls.Deserialize(fs) as T_DATA;
                    fs.Close();
                    return retVal;
                }
            }
            catch (IOException exc)
            {
                // FileNotFoundException and DirectoryNotFoundException derive from IOException, so
                // a missing file, a missing folder and any other read error all get the
                // setup-file-not-found message.
                throw new SettingsException(string.Format(Resources.ReportCreator.Msg_SetupFileNotFound, fileName),
                    exc);
            }
            catch (System.Security.SecurityException exc)
            {
                throw new SettingsException(string.Format(Resources.ReportCreator.Msg_OpenPermissionRequired, fileName),
                    exc);
            }
            catch (InvalidOperationException exc)
            {
                // Malformed XML, or a document that does not match T_DATA, comes out of
                // XmlSerializer as InvalidOperationException and is reported as an invalid setup
                // file.
                throw new SettingsException(string.Format(Resources.ReportCreator.Msg_InvalidSetupFile, fileName), exc);
            }
        }
    }
}
