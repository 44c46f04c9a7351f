/*
 * Turns the report output and target enums into localized display strings, and holds one report
 * configuration that is loaded from and saved to XML files. Each public setter raises the
 * unsaved-changes flag only when the new value differs from the stored one. Loading clears that
 * flag and saving clears it after the file is written. FromXmlFile and CreateFromTemplate
 * deserialize a file and then set Name and FilePath themselves, because the XmlSerializer only
 * writes public members. ToXmlFile runs Validate before touching the disk, and every file location
 * is built by GetRepConfigFullPath.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// Enum converter that shows each OutputType value as a localized resource string rather than
    /// as its member name.
    /// </summary>
    public class OutputTypeConverter : EnumConverter
    {
        public OutputTypeConverter(Type enumType)
            : base(enumType)
        {
        }

        /// <summary>
        /// Handles only conversion of a non-null value to string, and the value must be a boxed
        /// OutputType for the cast to succeed. Each known member maps to its resource text and an
        /// unlisted value yields an empty string. Every other conversion, such as from string back
        /// to the enum, goes to the base EnumConverter.
        /// </summary>
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (null != value && destinationType == typeof(string))
            {
                switch ((OutputType)value)
                {
                    case OutputType.OneReportPerProject:
                        return Resources.ReportCreator.Output_OneReportPerProject;
                    case OutputType.OneReportPerDrawing:
                        return Resources.ReportCreator.Output_OneReportPerDrawing;
                    case OutputType.OneReportPerObject:
                        return Resources.ReportCreator.Output_OneReportPerObject;
                    default:
                        return "";
                }
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Enum converter that shows each TargetType value as its localized resource string.
    /// </summary>
    public class TargetTypeConverter : EnumConverter
    {
        public TargetTypeConverter(Type enumType)
            : base(enumType)
        {
        }

        /// <summary>
        /// Works like the output converter: a non-null value going to string is mapped member by
        /// member to resource text, with an empty string for any value not listed. Every other
        /// conversion is left to EnumConverter, and the value must be a TargetType for the cast to
        /// work.
        /// </summary>
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (null != value && destinationType == typeof(string))
            {
                switch ((TargetType)value)
                {
                    case TargetType.Printer:
                        return Resources.ReportCreator.Target_Printer;
                    case TargetType.Pdf:
                        return Resources.ReportCreator.Target_Pdf;
                    case TargetType.Html:
                        return Resources.ReportCreator.Target_Html;
                    case TargetType.Mht:
                        return Resources.ReportCreator.Target_Mht;
                    case TargetType.Text:
                        return Resources.ReportCreator.Target_Text;
                    case TargetType.Csv:
                        return Resources.ReportCreator.Target_Csv;
                    case TargetType.Xls:
                        return Resources.ReportCreator.Target_Xls;
                    case TargetType.Rtf:
                        return Resources.ReportCreator.Target_Rtf;
                    case TargetType.Image:
                        return Resources.ReportCreator.Target_Image;
                    default:
                        return "";
                }
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// One report definition: its query, layout, export settings and where it lives on disk, plus
    /// flags that record whether it is new and whether it has unsaved edits.
    /// </summary>
    public class ReportConfiguration
    {
        #region Private Variables

        /// <summary>
        /// Directory holding the configuration file. It is not serialized; the load, create and
        /// save methods fill it in.
        /// </summary>
        private string m_path;
        /// <summary>
        /// File name without extension. Like the path, it is set from outside the XML content.
        /// </summary>
        private string m_name;
        private QueryDefinition m_query;
        private string m_reportLayoutVer;
        private string m_reportLayout;
        private string m_exportFilePath;
        private bool m_exportFileOverwrite;
        private bool m_allInOneFlag;
        private OutputType m_outputType;
        private TargetType m_targetType;
        /// <summary>
        /// Starts true, so a configuration built in memory counts as unsaved until ToXmlFile
        /// succeeds. Loading from a file resets it to false.
        /// </summary>
        private bool m_changesUnsaved = true;
        private bool m_showPrintOptionsFlag = true;

        /// <summary>
        /// True until the configuration has been loaded from disk or saved once. Validate checks
        /// for a name clash only while this is set.
        /// </summary>
        private bool m_isNew = true;

        #endregion

        #region Constructor
        public ReportConfiguration()
        {
        }
        
        #endregion

        #region Public Properties

        /// <summary>
        /// Every public setter below follows the same rule: store the value and mark changes
        /// unsaved only when it differs. Assigning the same value again leaves the flag alone.
        /// </summary>
        public QueryDefinition Query
        {
            get { return m_query; }
            set
            {
                if (m_query != value)
                {
                    m_query = value;
                    m_changesUnsaved = true;
                }
            }
        }

        public string ReportLayoutVerion
        {
            get { return m_reportLayoutVer; }
            set
            {
                if (m_reportLayoutVer != value)
                {
                    m_reportLayoutVer = value;
                    m_changesUnsaved = true;
                }
            }
        }

        public string ReportLayout
        {
            get { return m_reportLayout; }
            set
            {
                if (m_reportLayout != value)
                {
                    m_reportLayout = value;
                    m_changesUnsaved = true;
                }
            }
        }

        public OutputType OutputType
        {
            get { return m_outputType; }
            set
            {
                if (m_outputType != value)
                {
                    m_outputType = value;
                    m_changesUnsaved = true;
                }
            }
        }

        public TargetType TargetType
        {
            get { return m_targetType; }
            set
            {
                if (m_targetType != value)
                {
                    m_targetType = value;
                    m_changesUnsaved = true;
                }
            }
        }

        /// <summary>
        /// Change detection treats null and empty as equal and ignores case. For example, "C:\Out"
        /// replaced by "c:\out" keeps the old text and raises no flag, and null replaced by "" does
        /// nothing.
        /// </summary>
        public string ExportFilePath
        {
            get { return m_exportFilePath; }
            set
            {
 
                //
                // Detect changes ignoring case sensitivity and empty strings
                //
                if (string.IsNullOrEmpty(m_exportFilePath))
                {
                    if ( !string.IsNullOrEmpty ( value ) )
                    {
                        m_exportFilePath = value;
                        m_changesUnsaved = true;
                    }
                }
                else
                {
                    // Clearing a non-empty path stores the empty or null value and counts as a
                    // change.
                    if (string.IsNullOrEmpty(value))
                    {
                        m_exportFilePath = value;
                        m_changesUnsaved = true;
                    }
                    else if (!m_exportFilePath.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                    {
                        m_exportFilePath = value;
                        m_changesUnsaved = true;
                    }
                }
            }
        }

        public bool ExportFileOverwrite
        {
            get { return m_exportFileOverwrite; }
            set
            {
                if (m_exportFileOverwrite != value)
                {
                    m_exportFileOverwrite = value;
                    m_changesUnsaved = true;
                }
            }
        }

        public bool ShowPrintOptions
        {
            get { return m_showPrintOptionsFlag; }
            set
            {
                if (m_showPrintOptionsFlag != value)
                {
                    m_showPrintOptionsFlag = value;
                    m_changesUnsaved = true;
                }
            }
        }

        public bool AllInOne
        {
            get { return m_allInOneFlag; }
            set
            {
                if (m_allInOneFlag != value)
                {
                    m_allInOneFlag = value;
                    m_changesUnsaved = true;
                }
            }
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Builds the configuration file location from FilePath and Name, e.g. "C:\Reports" and
        /// "Pipes" give "C:\Reports\Pipes" plus the configuration extension. It returns an empty
        /// string when either part is missing.
        /// </summary>
        internal string FullFilePath
        {
            get
            {
                if (!string.IsNullOrEmpty(FilePath) && !string.IsNullOrEmpty(Name))
                {
                    string repconfigFileName = Name + Resources.ReportCreator.ReportConfigFileExtension;
                    return Path.Combine(FilePath, repconfigFileName);
                }
                else
                    return "";
            }
        }

        internal string FilePath
        {
            get { return m_path; }
            set { m_path = value; }
        }

        internal string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Read-only for callers; only the methods of this class move the flag.
        /// </summary>
        internal bool ChangesUnsaved
        {
            get { return m_changesUnsaved; }
        }

        internal bool IsNew
        {
            get 
            { 
                return m_isNew;
            }
            set
            {
                m_isNew = value;
            }
        }
        #endregion

        #region Import/Export Methods
        /// <summary>
        /// Convenience overload that resolves directory and name to a full file path first, adding
        /// the extension if needed.
        /// </summary>
        internal static ReportConfiguration FromXmlFile(string path, string name)
        {
            return FromXmlFile(ReportConfiguration.GetRepConfigFullPath(path, name));
        }

        /// <summary>
        /// Deserializes a saved configuration and rebuilds the non-serialized location fields from
        /// the file's own path. It maps known I/O and format failures to ReportCreatorException
        /// with a user message; any other exception type passes through unchanged.
        /// </summary>
        internal static ReportConfiguration FromXmlFile(string fullFileName)
        {
            try
            {
                FileStream fileStreamIn = new FileStream(fullFileName, FileMode.Open, FileAccess.Read);
                XmlSerializer serializer = new XmlSerializer(typeof(ReportConfiguration));
                ReportConfiguration repConfig = serializer.Deserialize(fileStreamIn) as ReportConfiguration;
                FileInfo fileInfo = new FileInfo(fullFileName);
                // Name comes from the file name without its extension and FilePath from its
                // directory, so a later save writes back to the same file.
                repConfig.Name = Path.GetFileNameWithoutExtension(fullFileName);
                repConfig.FilePath = fileInfo.DirectoryName;
                // The serializer fills properties through their setters, which marks the object as
                // changed. The flag is cleared only after deserialization so a freshly loaded file
                // reads as unchanged.
                repConfig.m_changesUnsaved = false;
                repConfig.IsNew = false;
                fileStreamIn.Close();
                return repConfig;
            }
            catch (InvalidOperationException ex)
            {
                throw new ReportCreatorException(Resources.ReportCreator.Msg_InvalidReportConfigFile, ex);
            }
            catch (FileNotFoundException ex)
            {
                throw new ReportCreatorException(string.Format(Resources.ReportCreator.Msg_FileNotFound, fullFileName), ex);
            }
            catch (System.Security.SecurityException ex)
            {
                throw new ReportCreatorException(string.Format(Resources.ReportCreator.Msg_OpenPermissionRequired, fullFileName), ex);
            }
            catch (PathTooLongException ex)
            {
                throw new ReportCreatorException(Resources.ReportCreator.Msg_PathTooLong, ex);
            }
            catch (DirectoryNotFoundException ex)
            {
                throw new ReportCreatorException(string.Format(Resources.ReportCreator.Msg_PathNotFound, fullFileName), ex);
            }
        }

        /// <summary>
        /// Create a new report configuration based from a template
        /// </summary>
        internal static ReportConfiguration CreateFromTemplate(string templateReportName, string path)
        {
            // Resolved outside the try so the error messages below can quote the template's full
            // path.
            string templateReportPathFile = ReportConfiguration.GetRepConfigFullPath(path, templateReportName);
            try
            {
                FileStream fileStreamIn = new FileStream(templateReportPathFile, FileMode.Open, FileAccess.Read);
                XmlSerializer serializer = new XmlSerializer(typeof(ReportConfiguration));
                ReportConfiguration repConfig = (ReportConfiguration)serializer.Deserialize(fileStreamIn);

                // Keeps the template's content but treats the result as a new, unsaved
                // configuration with a fresh unused default name in the target directory. Saving
                // it therefore runs the new-name checks in Validate.
                repConfig.IsNew = true;
                repConfig.Name = GetDefaultNewReportName(path);
                repConfig.FilePath = path;
                repConfig.m_changesUnsaved = true;

                fileStreamIn.Close();
                return repConfig;
            }
            catch (InvalidOperationException ex)
            {
                throw new ReportCreatorException(Resources.ReportCreator.Msg_InvalidReportConfigFile, ex);
            }
            catch (FileNotFoundException ex)
            {
                throw new ReportCreatorException(string.Format(Resources.ReportCreator.Msg_FileNotFound, templateReportPathFile), ex);
            }
            catch (System.Security.SecurityException ex)
            {
                throw new ReportCreatorException(string.Format(Resources.ReportCreator.Msg_OpenPermissionRequired, templateReportPathFile), ex);
            }
            catch (PathTooLongException ex)
            {
                throw new ReportCreatorException(Resources.ReportCreator.Msg_PathTooLong, ex);
            }
            catch (DirectoryNotFoundException ex)
            {
                throw new ReportCreatorException(string.Format(Resources.ReportCreator.Msg_PathNotFound, templateReportPathFile), ex);
            }
        }

        /// <summary>
        /// Starts an empty configuration with a free default name in the given directory. It has no
        /// query or layout yet, so Validate will reject a save until both are set.
        /// </summary>
        internal static ReportConfiguration CreateBlankReport(string path) 
        {
            ReportConfiguration blankConfiguration = new ReportConfiguration();
            blankConfiguration.IsNew = true;
            blankConfiguration.Name = GetDefaultNewReportName(path);
            blankConfiguration.FilePath = path;
            blankConfiguration.m_changesUnsaved = true;
            return blankConfiguration;
        } 

        /// <summary>
        /// Saves the configuration as a file named after Name inside the given directory, creating
        /// the directory when it is missing. Validation failures raise a ValidationException before
        /// anything is written, and file-system failures are wrapped in ReportCreatorException.
        /// </summary>
        internal void ToXmlFile(string path)
        {
            //
            // Perform validation before we actually save anything
            //
            Validate(path);

            if (!Directory.Exists(path))
            {
                
                try
                {
                    // Only the directory creation is guarded here; its exceptions are translated
                    // into the matching user messages below.
                    Directory.CreateDirectory(path);
                }
                catch(ArgumentException ex)
                {
                    throw new ReportCreatorException(string.Format(Resources.ReportCreator.Msg_InvalidDirectory, path), ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new ReportCreatorException(Resources.ReportCreator.Msg_SavePermissionRequired, ex);
                }
                catch (PathTooLongException ex)
                {
                    throw new ReportCreatorException(Resources.ReportCreator.Msg_PathTooLong, ex);
                }
                catch (DirectoryNotFoundException ex)
                {
                    throw new ReportCreatorException(string.Format(Resources.ReportCreator.Msg_PathNotFound, path), ex);
                }
                catch (IOException ex)
                {
                    throw new ReportCreatorException(Resources.ReportCreator.Msg_ErrorDuringFileSaving, ex);
                }
            }

            //
            // ok, save.
            // We use Win2K3 compatibility logic (or better to say incompatibility) where you can't simply
            // overwrite an existing file without delete'ing it first, as seen in XP/Vista
            //
            string repconfigFile = ReportConfiguration.GetRepConfigFullPath(path, Name);
            // An existing file is opened with Truncate, so its old content is cleared before the
            // new XML is written.
            System.IO.FileMode streamMode = File.Exists(repconfigFile) ? FileMode.Truncate : FileMode.Create;

            try
            {
                FileStream fileStreamOut = new FileStream(repconfigFile, streamMode, FileAccess.Write);
                XmlSerializer serializer = new XmlSerializer(typeof(ReportConfiguration));

                //
                // Set report version prior to saving
                // so it's incorporated in the file.
                //
                m_reportLayoutVer = "xml";

                // Writes every public property, including the layout version just stored directly
                // in the field.
                serializer.Serialize(fileStreamOut, this);

                fileStreamOut.Close();

                // These updates run only after a successful write. Clearing the flag marks the
                // object as saved, the new FilePath lets FullFilePath point at the file just
                // written, and IsNew false means later saves skip the name-collision check.
                m_changesUnsaved = false;

                FilePath = path;
                IsNew = false;
                
            }
            catch (System.Security.SecurityException ex)
            {
                throw new ReportCreatorException(Resources.ReportCreator.Msg_SavePermissionRequired, ex);
            }
            catch (InvalidOperationException ex)
            {
                throw new ReportCreatorException(Resources.ReportCreator.Msg_ErrorDuringFileSaving, ex);
            }
            catch (IOException ex)
            {
                throw new ReportCreatorException(Resources.ReportCreator.Msg_ErrorDuringFileSaving, ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new ReportCreatorException(Resources.ReportCreator.Msg_SavePermissionRequired, ex);
            }
        }

        /// <summary>
        /// Gathers every problem found into one ValidationException instead of stopping at the
        /// first, so the caller can report all bad fields at once. It throws only when at least one
        /// problem was recorded.
        /// </summary>
        private void Validate(string path)
        {
            ValidationException validationException = new ValidationException();

            string currentField = Resources.ReportCreator.NameField;
            // Name checks apply only to new configurations. An existing file with the same name is
            // reported, so a new configuration does not silently replace it.
            if (IsNew)
            {
                if (string.IsNullOrEmpty(Name))
                {
                    ValidationExceptionInfo validationExceptionInfo = new ValidationExceptionInfo(currentField, Resources.ReportCreator.Msg_EmptyField);
                    validationException.AddValidationExceptionInfo(validationExceptionInfo);
                }
                else
                {
                    try
                    {
                        if (File.Exists(ReportConfiguration.GetRepConfigFullPath(path, Name)))
                        {
                            ValidationExceptionInfo validationExceptionInfo = new ValidationExceptionInfo(currentField, Resources.ReportCreator.Msg_ExistingReportConfigName);
                            validationException.AddValidationExceptionInfo(validationExceptionInfo);
                        }
                    }
                    catch (ArgumentException ex)
                    {
                        // An argument error raised while building or checking the path, such as
                        // one for invalid characters in the name, is reported as a name problem
                        // using the exception's message.
                        ValidationExceptionInfo validationExceptionInfo = new ValidationExceptionInfo(currentField, ex.Message);
                        validationException.AddValidationExceptionInfo(validationExceptionInfo);
                    }
                }
            }

            currentField = Resources.ReportCreator.RepConfig_QueryField;
            // A query is required and must contain at least one item.
            if (null == m_query || m_query.Items.Count == 0)
            {
                ValidationExceptionInfo validationExceptionInfo = new ValidationExceptionInfo(currentField, Resources.ReportCreator.Msg_EmptyField);
                validationException.AddValidationExceptionInfo(validationExceptionInfo);
            }

            currentField = Resources.ReportCreator.RepConfig_ReportLayout;
            if (string.IsNullOrEmpty(m_reportLayout))
            {
                ValidationExceptionInfo validationExceptionInfo = new ValidationExceptionInfo(currentField, Resources.ReportCreator.Msg_EmptyField);
                validationException.AddValidationExceptionInfo(validationExceptionInfo);
            }

            //
            // Check ExportPath if provided
            //
            if ( !string.IsNullOrEmpty(m_exportFilePath))
            {
                // The export path is optional; when present it is checked by resolving it once
                // with sample variable values.
                string fieldName = Resources.ReportCreator.RepConfig_ExportFilePathField;

                // ok, initialize a dictionary so we can run the Path validation.
                PathVariables pathVariables = new PathVariables();

                // The sample values only need to let the path template resolve. Project and
                // drawing paths use the application's executable path so they stand for a real
                // path.
                pathVariables.SetVariable(Variables.ProjectName, "ProjectName");
                pathVariables.SetVariable(Variables.ProjectPath, System.Windows.Forms.Application.ExecutablePath);

                pathVariables.SetVariable(Variables.ReportConfigurationName, "ConfigName");

                // Only the variables that apply to the chosen output type are defined: drawing
                // title, name and path for per-drawing output, the object identifier for
                // per-object output, and nothing extra for per-project output.
                switch (OutputType)
                {
                    case OutputType.OneReportPerDrawing:
                        pathVariables.SetVariable(Variables.DrawingTitle, "DwgTitle");
                    pathVariables.SetVariable(Variables.DrawingName, "DwgName");
                    pathVariables.SetVariable(Variables.DrawingPath, System.Windows.Forms.Application.ExecutablePath);
                    break;
                    case OutputType.OneReportPerObject:
                        pathVariables.SetVariable(Variables.ObjectPID, "PID");
                    break;
                    case OutputType.OneReportPerProject:
                    default:
                        // nothing to do
                    break;
                }

                try 
                {
                    // The resolved path is discarded; only a SyntaxException matters, and it is
                    // recorded against the export-path field. Bmp is passed as the image format,
                    // so it is used when working out the extension for image targets.
                    pathVariables.ResolvePath(ExportFilePath, ReportingFacade.GetTargetExtension(TargetType, DevExpress.Drawing.DXImageFormat.Bmp));
                }
                catch(SyntaxException ex)
                {
                    ValidationExceptionInfo validationExceptionInfo = new ValidationExceptionInfo(fieldName, ex.Message);
                    validationException.AddValidationExceptionInfo(validationExceptionInfo);
                }
            }

            if (validationException.ValidationExceptionInfos.Count > 0)
            {
                throw validationException;
            }
        }

        /// <summary>
        /// Finds the first numbered default name whose configuration file does not exist in the
        /// directory. For example, if files for 1 and 2 exist, the name formatted with 3 is
        /// returned. A missing directory always yields the name for 1.
        /// </summary>
        private static string GetDefaultNewReportName ( string path )
        {
            int counter = 1;
            if (Directory.Exists(path))
            {
                // BlankReportDefaultName is a format string that takes the counter as its
                // argument.
                string name = string.Format(CultureInfo.CurrentCulture, Resources.ReportCreator.BlankReportDefaultName, counter);
                string filename = name + Resources.ReportCreator.ReportConfigFileExtension;
                string fullFileName = Path.Combine(path, filename);
                while (File.Exists(fullFileName))
                {
                    counter++;
                    name = string.Format(CultureInfo.CurrentCulture, Resources.ReportCreator.BlankReportDefaultName, counter);
                    filename = name + Resources.ReportCreator.ReportConfigFileExtension;
                    fullFileName = Path.Combine(path, filename);
                }
                return name;
            }
            else
                return string.Format(CultureInfo.CurrentCulture, Resources.ReportCreator.BlankReportDefaultName, 1);
        }

        /// <summary>
        /// Appends the configuration extension unless the name already ends with it, compared
        /// ordinally and ignoring case. So "Pipes" gains the extension, and a name that already
        /// carries it in upper case is left as is.
        /// </summary>
        public static string GetRepConfigFullPath(string path, string name)
        {
            string name1 = name;

            if (!name.EndsWith(Resources.ReportCreator.ReportConfigFileExtension, StringComparison.OrdinalIgnoreCase))
                name1 = name1 + Resources.ReportCreator.ReportConfigFileExtension;

            return Path.Combine(path, name1);
        }

        /// <summary>
        /// Appends the legacy extension unless the name already ends with either the legacy or the
        /// current extension. A name already carrying the current extension is therefore combined
        /// as given.
        /// </summary>
        public static string GetLegacyRepConfigFullPath(string path, string name)
        {
            string name1 = name;

            if (!name.EndsWith(Resources.ReportCreator.ReportConfigFileLegacyExtension, StringComparison.OrdinalIgnoreCase) && !name.EndsWith(Resources.ReportCreator.ReportConfigFileExtension, StringComparison.OrdinalIgnoreCase))
                name1 = name1 + Resources.ReportCreator.ReportConfigFileLegacyExtension;

            return Path.Combine(path, name1);
        }
        #endregion
    }
}
