/*
 * Runs the report tool as a single shared instance. At startup it parses command-line switches,
 * extends PATH, sets product and language, then loads settings. It then either opens the main
 * window, or, when a project is given, loads that project, resolves the requested drawings and
 * report configuration, and previews or prints with no further interaction. The current project,
 * report configuration, selected drawings and the whole-project-versus-selection flag are shared
 * state, and each change to them is announced through an event. Preview and Print run the same
 * pipeline: they validate the drawing selection, GetCurrentReportData splits the output per
 * project, drawing or object, and GetQueryData builds each table from the matching database views.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraReports.Security;
using Autodesk.ProcessPower;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.ReportCreator.Resources;
using Autodesk.ProcessPower.ReportCreatorUtils;
using Autodesk.ProcessPower.ReportCreatorUtils.Database;
using Autodesk.ProcessPower.ReportCreatorUtils.Project;
using Autodesk.ProcessPower.ReportCreatorMgd;
using Autodesk.ProcessPower.P3dSpecAndCatalogEditorMgd;
using PartsRepositoryAttacher = Autodesk.ProcessPower.ReportCreatorUtils.Database.PlantDatabase.PartsRepositoryAttacher;

namespace Autodesk.ProcessPower.ReportCreator
{
    //Mange Report Creator api functionality.
    internal sealed class Manager : IDisposable
    {
        /// <summary>
        /// Created once when the type initializes; the Instance property hands this same object to
        /// every caller.
        /// </summary>
        private static readonly Manager m_instance = new Manager();

        #region Private Fields

        /// <summary>
        /// Null when no project is loaded, when the load threw, or when the project version was
        /// rejected. Only SetCurrentProject assigns it, and Dispose releases it.
        /// </summary>
        private PlantProject                 m_plantProject;
        /// <summary>
        /// Null means no configuration is selected. Preview, Print, ValidateDrawingSelection,
        /// GetCurrentReportData and CreateGeneralVariables read it without a null check, so one
        /// must be set through SetCurrentReportConfig before calling them.
        /// </summary>
        private ReportConfiguration          m_currentReportConfig;
        /// <summary>
        /// Holds the settings' FirstStart value as captured by CheckFirstStartInSettings, before
        /// that flag is cleared in the saved file. This lets the current run still know it is the
        /// first launch.
        /// </summary>
        private bool                         m_firstStart;
        /// <summary>
        /// Set from ProjectSpecified when the command line parses. MustShowSettings uses it so that
        /// a first launch with a project argument does not ask for settings.
        /// </summary>
        private bool                         m_startedWithProject;
        /// <summary>
        /// When true, queries cover the whole project because GetQueryData passes a null drawing
        /// list. When false, they are limited to m_selectedDrawings. StartApplication sets it to
        /// false once every /DWG name has been matched to a project drawing.
        /// </summary>
        private bool                         m_useProjectData = true;
        /// <summary>
        /// Readonly so that SelectedDrawings always returns this one live instance.
        /// SetCurrentProject empties it whenever the project changes, without raising
        /// SelectedDrawingsChanged.
        /// </summary>
        private readonly Collection<DrawingFileProjectItem> m_selectedDrawings
                                             = new Collection<DrawingFileProjectItem>();
        private Settings                     m_settings;
        /// <summary>
        /// Copied from the /PREVIEW switch in a command-line run and exposed through
        /// PreviewOnStartup. It stays false in an interactive start.
        /// </summary>
        private bool                         m_previewOnStartup;
                                            
        #endregion

        #region Internal Members

        /// <summary>
        /// Raised from the finally block of SetCurrentProject, so listeners hear about it even when
        /// the new project was rejected, failed to load, or the path was empty. It is not raised
        /// when the same path is set again.
        /// </summary>
        internal event EventHandler CurrentProjectChanged;
        /// <summary>
        /// Raised by SetCurrentReportConfig after a successful load and also when the configuration
        /// is cleared by an empty name. It is not raised when ReportConfiguration.FromXmlFile
        /// throws.
        /// </summary>
        internal event EventHandler CurrentReportConfigChanged;
        /// <summary>
        /// Raised at the end of UpdateLanguage, after the thread cultures and resource cultures
        /// have been switched.
        /// </summary>
        internal event EventHandler CurrentLanguageChanged;
        /// <summary>
        /// Raised from the settings handlers: always on a location-type change, and on a path
        /// change only when that path belongs to the active location type.
        /// </summary>
        internal event EventHandler ReportFilesLocationChanged;
        /// <summary>
        /// Raised at most once per SelectDrawing or SelectDrawings call, and only when the
        /// collection actually gained or lost an item.
        /// </summary>
        internal event EventHandler SelectedDrawingsChanged;

        internal static Manager Instance
        {
            get { return m_instance; }
        }
        /// <summary>
        /// A project counts as valid only if its PidDatabase is present. A project that has a
        /// piping database but no PidDatabase is therefore reported invalid, and a command-line run
        /// with it returns -3.
        /// </summary>
        internal bool IsCurrentProjectValid
        {
            get { return (m_plantProject != null && PidDatabase != null); }
        }
        internal string  CurrentProjectFilePath
        {
            get 
            {
                if (m_plantProject == null)
                {
                    return string.Empty;
                }
                return m_plantProject.FilePath;
            }
        }
        internal ReportConfiguration CurrentReportConfiguration
        {
            get { return m_currentReportConfig;}
        }
        /// <summary>
        /// The setter can only clear. Assigning false drops the configuration without raising
        /// CurrentReportConfigChanged; assigning true has no effect.
        /// </summary>
        internal bool IsCurrentReportConfigValid
        {
            get { return (m_currentReportConfig != null); }
            set
            {
                if (value == false)
                {
                    m_currentReportConfig = null;
                }
            }
        }
        internal bool UseProjectData
        {
            get { return m_useProjectData; }
            set { m_useProjectData = value; }
        }
        /// <summary>
        /// Returns the live collection itself. Edits made directly through it bypass
        /// SelectedDrawingsChanged, so SelectDrawing and SelectDrawings are the routes that notify
        /// listeners.
        /// </summary>
        internal Collection<DrawingFileProjectItem>  SelectedDrawings
        {
            get { return m_selectedDrawings; }
        }
        internal string  CurrentProjectName
        {
            get 
            {
                if (m_plantProject == null)
                {
                    return string.Empty;
                }
                return m_plantProject.Name;
            }
        }
        internal string  CurrentProjectVersion
        {
            get
            {
                if (m_plantProject == null)
                {
                    return string.Empty;
                }
                return m_plantProject.Version;
            }
        }
        internal string  CurrentProjectDescription
        {
            get
            {
                if (m_plantProject == null)
                {
                    return string.Empty;
                }
                return m_plantProject.Description;
            }
        }
        /// <summary>
        /// Fetched from the project on every access rather than cached. Returns null when
        /// IsCurrentProjectValid is false.
        /// </summary>
        internal ProjectProperties ProjectProperties
        {
            get
            {
                if (IsCurrentProjectValid == false)
                {
                    return null;
                }
                else
                {
                    return m_plantProject.GetProjectProperties();
                }
            }
        }
        internal Settings Settings
        {
            get { return m_settings; }
        }
        internal PlantProject Project
        {
            get { return m_plantProject; }
        }
        /// <summary>
        /// All four database getters return null when no project is loaded. PipingDatabase can also
        /// be null for a loaded project, which is why its callers in this class check it before
        /// use.
        /// </summary>
        internal PlantDatabase PidDatabase
        {
            get
            {
                if (m_plantProject == null)
                {
                    return null;
                }

                return m_plantProject.PidDatabase;
            }
        }
        internal PlantDatabase PipingDatabase
        {
            get
            {
                if (m_plantProject == null)
                {
                    return null;
                }

                return m_plantProject.PipingDatabase;
            }
        }
        internal PlantDatabase IsoDatabase
        {
            get
            {
                if (m_plantProject == null)
                {
                    return null;
                }
                return m_plantProject.IsoDatabase;
            }
        }
        internal PlantDatabase OrthoDatabase
        {
            get
            {
                if (m_plantProject == null)
                {
                    return null;
                }
                return m_plantProject.OrthoDatabase;
            }
        }
        internal bool   PreviewOnStartup
        {
            get { return m_previewOnStartup; }
        }

        /// <summary>
        /// Return codes: 0 success, -1 bad arguments, -8 expired check, -2 settings failure, -3 no
        /// valid project, -7 unknown drawing, -4 configuration load failure, -5 preview failure, -6
        /// print failure. A failure in product initialization throws instead of returning a code.
        /// The order matters: arguments, expiry, PATH, product, culture and settings are all in
        /// place before any project is opened.
        /// </summary>
        internal int StartApplication(string[] args)
        {
            #region Args

            CommandLineArguments cmdLineArgs = null;
            // With no arguments cmdLineArgs stays null, which later selects the interactive main
            // form and treats the run as not quiet.
            if (args != null && args.Length > 0)
            {
                try
                {
                    cmdLineArgs = new CommandLineArguments(args);
                    m_startedWithProject = cmdLineArgs.ProjectSpecified;
                }
                catch (ArgumentException /*ae*/)
                {
                    return -1;
                }
            }
            #endregion

            #region Verify time-bomb code has nt expired
            // Runs before any environment changes. When it reports expiry the process returns -8
            // after the error message has already been shown.
            if (CheckTimeBombExpired()) { return -8; }
            #endregion

            #region Environment path
            // Update the environment variable PATH to include PnP folder
            var executionFolder = Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), "..");
            // The parent folder of the running executable is prepended to PATH, so lookups through
            // PATH search it before the existing entries.
            var oldPath = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", executionFolder + ";" + oldPath);
            #endregion

            #region Language and Product

            string lang = null;
            string prod = null;
            if (cmdLineArgs != null)
            {
                lang = cmdLineArgs.Language;
                prod = cmdLineArgs.Product;
            }

            // A failure here throws ReportCreatorException rather than returning a code. The
            // message shows readable placeholders when product or language were not supplied.
            if (!ReportCreatorMgdUtils.InitProductParams(prod, lang))
            {
                throw new ReportCreatorException(
                    String.Format(Autodesk.ProcessPower.ReportCreator.Resources.ReportCreator.Msg_InitProductParamsFailed
                            , (prod == null ? "<NULL PRODUCT>" : prod) //prod can be null to rely on the product from the registry
                            , (lang==null ? "<NULL LANGUAGE>" : lang))); //lang can be null to rely on the language from the registry
            }

            #endregion

            PnPAssemblyLoader.UpdateEnvironmentVariable();

            #region ASC

            // An empty path is only traced as a warning. It is still handed to AddPathToEnv, and
            // startup continues.
            string asc = ASC.GetPath();
            if (string.IsNullOrEmpty(asc))
            {
                Trace.TraceWarning("Failed to get asc path");
            }

            PnPAssemblyLoader.AddPathToEnv(asc);

            #endregion

            // Runs before LoadSettings, so later messages, including a settings failure, come from
            // resources in the culture it sets. The expiry message shown earlier uses the default
            // culture.
            UpdateLanguage();

            // Override the default report design script execution permissions
            ScriptPermissionManager.GlobalInstance =
                new ScriptPermissionManager(ExecutionMode.Unrestricted);

            try
            {
                LoadSettings();
            }
            catch (SettingsException exc)
            {
                // The quiet flag exists only when arguments were given, so an interactive start
                // always shows the settings error before returning -2.
                if (cmdLineArgs == null || cmdLineArgs.Quiet == false)
                {
                    MessageHelper.ShowError(exc);
                }
                return -2;
            }

            // Must follow LoadSettings because it reads and rewrites m_settings.
            CheckFirstStart();

            // ProjectSpecified is true only when some switch other than /PRODUCT or /LANGUAGE
            // appeared and /PROJECT supplied a file, so this branch always has a project path to
            // open.
            if (cmdLineArgs != null && cmdLineArgs.ProjectSpecified)
            {
                #region Non-UI mode run

                try
                {
                    // Any exception from loading is only reported, not returned. The
                    // IsCurrentProjectValid check below turns every kind of failure, including a
                    // rejected version, into -3.
                    SetCurrentProject(cmdLineArgs.ProjectFileName);
                }
                catch (Exception exc)
                {
                    // When quiet, don't bother the user with UI error message here.  The errors are
                    // possibly masked by the output that was asked to be routed.
                    if (cmdLineArgs.Quiet == false)
                    {
                        MessageHelper.ShowError(exc);
                    }
                }

                // Make this check because of some of the possible exceptions
                // that could have been thrown in Project assignment.
                if (IsCurrentProjectValid == false)
                {
                    return -3;
                }

                if (cmdLineArgs.Drawings != null && cmdLineArgs.Drawings.Length > 0)
                {
                    // Matching is all-or-nothing. A single name that does not resolve to a project
                    // drawing selects nothing and ends the run with -7. On success, reports are
                    // limited to the selected drawings.
                    if (SelectDrawings(cmdLineArgs.Drawings))
                    {
                        UseProjectData = false;
                    }
                    else
                    {
                        // When quiet, don't bother the user with UI error message here.  The errors are
                        // possibly masked by the output that was asked to be routed.
                        if (!cmdLineArgs.Quiet)
                        {
                            MessageHelper.ShowError(String.Format(CultureInfo.CurrentCulture,
                                    ReportCreator.Resources.ReportCreator.Msg_InvalidCommandLineArgument,
                                    CommandLineArguments.DrawingCommandLineArgument));
                        }
                        return -7;
                    }
                }
                
                try
                {
                    // An empty configuration name just clears the configuration without throwing.
                    // That is acceptable here because the parser already requires /CONFIG whenever
                    // /HIDDEN is used.
                    SetCurrentReportConfig(cmdLineArgs.ReportConfigurationName);
                }
                catch (ReportCreatorException exc)
                {
                    // When quiet, don't bother the user with UI error message here.  The errors are
                    // possibly masked by the output that was asked to be routed.
                    if (!cmdLineArgs.Quiet)
                    {
                        MessageHelper.ShowError(exc);
                    }
                    return -4;
                }

                m_previewOnStartup = cmdLineArgs.Preview;

                // /HIDDEN sets ShowUI to false. With the UI shown, the main form takes over and
                // the preview or print switches are only passed on through PreviewOnStartup.
                if (cmdLineArgs.ShowUI)
                {
                    RunMainForm();
                }
                else
                {
                    if (cmdLineArgs.Preview)
                    {
                        try
                        {
                            Preview();
                        }
                        catch (ReportCreatorException exc)
                        {
                            // When quiet, don't bother the user with UI error message here.  The errors are
                            // possibly masked by the output that was asked to be routed.
                            if (!cmdLineArgs.Quiet)
                            {
                                MessageHelper.ShowError(exc);
                            }
                            return -5;
                        }
                    }
                    else
                    {
                        try
                        {
                            // Print returns a semicolon-separated list of output files. For
                            // example, "a.pdf;b.pdf" splits into two entries that are listed in
                            // the results dialog, unless the run is quiet or the result is empty.
                            string result = Print();
                            if (!cmdLineArgs.Quiet && !string.IsNullOrEmpty(result))
                            {
                                string[] outcomeFiles = result.Split(';');
                                if (outcomeFiles != null && outcomeFiles.Length > 0)
                                {
                                    ExportResultsForm f = new ExportResultsForm();
                                    f.SetFiles(outcomeFiles);
                                    f.ShowDialog();
                                }
                            }
                        }
                        catch (ReportCreatorException exc)
                        {
                            // When quiet, don't bother the user with UI error message here.  The errors are
                            // possibly masked by the output that was asked to be routed.
                            if (!cmdLineArgs.Quiet)
                            {
                                MessageHelper.ShowError(exc);
                            }
                            return -6;
                        }
                    }
                }
                #endregion
            }
            else
            {
                // An interactive start: no project was given on the command line, so the main
                // window opens with no project loaded.
                RunMainForm();
            }

            // Only runs that reach this point save user settings. Every early error return skips
            // the save.
            UserSettings.ToXmlFile();

            return 0;
        }

        /// <summary>
        /// Query data is fetched only when the configuration has a query, and it follows
        /// UseProjectData through GetQueryData. Otherwise the designer receives null data.
        /// reportConfig itself must not be null.
        /// </summary>
        internal void StartDesigner(ReportConfiguration reportConfig)
        {
            DataTable data = null;
            if (reportConfig.Query != null)
            {
                data = GetQueryData(reportConfig.Query);
            }

            ReportingFacade.StartDesigner(data,reportConfig);
        }
        /// <summary>
        /// Lists configuration names, without extension, for files in the current report directory
        /// whose extension exactly equals the current configuration extension; the comparison is
        /// case-sensitive. A missing or unresolved directory yields an empty collection.
        /// </summary>
        internal StringCollection GetAvailableReportConfigs()
        {
            string repPath = GetCurrentReportFilesDirectory();

            StringCollection col = new StringCollection();

            if (Directory.Exists(repPath))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(repPath);
                foreach (FileInfo fileInfo in dirInfo.GetFiles())
                {
                    if (fileInfo.Extension == ReportCreator.Resources.ReportCreator.ReportConfigFileExtension)
                    {
                        col.Add(Path.GetFileNameWithoutExtension(fileInfo.Name));
                    }
                }
            }
            return col;
        }
        /// <summary>
        /// Accepts both the current and the legacy extension and removes duplicate names. A
        /// configuration stored in both formats therefore appears only once.
        /// </summary>
        internal StringCollection GetAllAvailableReportConfigs()
        {
            string repPath = GetCurrentReportFilesDirectory();

            StringCollection col = new StringCollection();

            if (Directory.Exists(repPath))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(repPath);
                foreach (FileInfo fileInfo in dirInfo.GetFiles())
                {
                    if (fileInfo.Extension == ReportCreator.Resources.ReportCreator.ReportConfigFileExtension
                        || fileInfo.Extension == ReportCreator.Resources.ReportCreator.ReportConfigFileLegacyExtension)
                    {
                        if (!col.Contains(Path.GetFileNameWithoutExtension(fileInfo.Name)))
                        {
                            col.Add(Path.GetFileNameWithoutExtension(fileInfo.Name));
                        }
                    }
                }
            }
            return col;
        }
        /// <summary>
        /// Setting the same path again does nothing and raises no event. For any other path the old
        /// reference is dropped first and the selection cleared, so a failed, rejected or
        /// empty-path load leaves no project loaded.
        /// </summary>
        internal void SetCurrentProject(string projectFile)
        {
            if (m_plantProject != null && m_plantProject.FilePath == projectFile)
            {
                return;
            }

            #region Undo old project

            m_plantProject = null;

            #endregion
            try
            {
                m_selectedDrawings.Clear();

                // Only validate the file path here because it may be empty.
                // This is the only property on PlantProject that checks for this issue.
                if (string.IsNullOrEmpty(projectFile) == false)
                {
                    #region Validate new project

                    System.Drawing.Icon appIcon = null;

                    // When the main form is running, it and its icon are passed to the sign-in
                    // prompt. In a hidden run m_mainForm is null.
                    if (m_mainForm != null)
                    {
                        appIcon = m_mainForm.Icon;
                    }

                    // The callback supplies the user name and password through the sign-in helper,
                    // forwarding pn. Its return value is handed back to PlantProject.
                    PlantProject pp = new PlantProject(projectFile,delegate(out string un, out string pw, string pn)
                        {
                            un = null;
                            pw = null;
                            return Autodesk.ProcessPower.ProjectManager.Internal.SqlServerSignIn.GetUserSqlServerSignIn(ref un, ref pw, m_mainForm, appIcon, pn);
                        });
                    
                    #endregion
                    // Only a project of the current version is accepted. Any other version shows
                    // an error naming the project, its file and its release, and leaves
                    // m_plantProject null. A command-line run then ends with -3.
                    if (AutocadUtils.IsCurrentProjectVersion(pp.Version))
                    {
                        m_plantProject = pp;
                    }
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine(ReportCreator.Resources.ReportCreator.Msg_NonCurrentProjectVersion_Message);
                        sb.AppendLine();
                        sb.AppendLine(String.Format(ReportCreator.Resources.ReportCreator.Msg_NonCurrentProjectVersion_Name,pp.Name));
                        sb.AppendLine(String.Format(ReportCreator.Resources.ReportCreator.Msg_NonCurrentProjectVersion_File, pp.FilePath));
                        string productRelease = AutocadUtils.GetProjectNameVersionString(pp.Version);
                        sb.AppendLine(
                            String.Format(ReportCreator.Resources.ReportCreator.Msg_NonCurrentProjectVersion_Release, productRelease));
                        sb.AppendLine();
                        MessageHelper.ShowError(sb.ToString());
                    }
                }
            }
            finally
            {
                if (CurrentProjectChanged != null)
                {
                    CurrentProjectChanged(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Changes the membership of one drawing and raises the event only when the collection
        /// changes. Selecting an already selected drawing, or deselecting one that is absent, does
        /// nothing. A null item throws ArgumentNullException.
        /// </summary>
        internal void SelectDrawing(DrawingFileProjectItem dwgItem, bool select)
        {
            #region Validate parameters
            if (dwgItem == null)
            {
                throw new ArgumentNullException("dwgItem");
            }
            #endregion

            bool triggerEvent = false;

            if ((m_selectedDrawings.Contains(dwgItem) == false) && select)
            {
                triggerEvent = true;
                m_selectedDrawings.Add(dwgItem);
            }
            else if (m_selectedDrawings.Contains(dwgItem) && (select == false))
            {
                triggerEvent = true;
                m_selectedDrawings.Remove(dwgItem);
            }

            if (triggerEvent && SelectedDrawingsChanged != null)
            {
                SelectedDrawingsChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Batch form of SelectDrawing. Null entries are skipped, and a single event is raised
        /// after the loop if any item was added or removed.
        /// </summary>
        internal void SelectDrawings(List<DrawingFileProjectItem> list, bool select)
        {
            bool triggerEvent = false;

            foreach (DrawingFileProjectItem dwgItem in list)
            {
                if (dwgItem != null)
                {
                    if ((m_selectedDrawings.Contains(dwgItem) == false) && select)
                    {
                        triggerEvent = true;
                        m_selectedDrawings.Add(dwgItem);
                    }
                    else if (m_selectedDrawings.Contains(dwgItem) && (select == false))
                    {
                        triggerEvent = true;
                        m_selectedDrawings.Remove(dwgItem);
                    }
                }
            }

            if (triggerEvent && SelectedDrawingsChanged != null)
            {
                SelectedDrawingsChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Uses PidDatabase without a null check, so callers must ensure IsCurrentProjectValid. The
        /// piping variants below return null when there is no piping database.
        /// </summary>
        internal ClassDefinition GetPIDClassDefsHierarchy()
        {
            return PidDatabase.GetRootClassDefinition();
        }
        internal ClassDefinition GetPipingClassDefsHierarchy()
        {
            PlantDatabase plantDb = PipingDatabase;
            if (plantDb != null)
            {
                return plantDb.GetRootClassDefinition();
            }

            return null;
        }
        internal ClassDefinition GetPidClassDefinition(string className)
        {
            return PidDatabase.GetClassDefinition(className);
        }
        internal ClassDefinition GetPipingClassDefinition(string className)
        {
            PlantDatabase plantDb = PipingDatabase;
            if (plantDb != null)
            {
                return plantDb.GetClassDefinition(className);
            }

            return null;
        }
        /// <summary>
        /// Chooses the drawing scope from UseProjectData: null means the whole project, otherwise
        /// the live selection.
        /// </summary>
        internal DataTable GetQueryData(QueryDefinition queryDef)
        {
            Collection<DrawingFileProjectItem> dwgs = (m_useProjectData) ? null : m_selectedDrawings;
            return GetQueryData(queryDef, dwgs);
        }
        /// <summary>
        /// Validates the selection first, then builds the report data. Only a completely empty
        /// collection raises the no-data error; tables with zero rows still go to the facade. Every
        /// exception from the facade is wrapped in ReportCreatorException, which StartApplication
        /// maps to -5.
        /// </summary>
        internal void Preview()
        {
            ValidateDrawingSelection();
            Collection<ReportData> reportData = GetCurrentReportData();
            if (reportData == null || reportData.Count == 0)
            {
                throw new ReportCreatorException(Autodesk.ProcessPower.ReportCreator.Resources.ReportCreator.Msg_NoData);
            }

            try
            {
                using (ReportingFacade rf = new ReportingFacade(reportData, m_currentReportConfig))
                {
                    rf.Preview();
                }
            }
            catch (Exception e)
            {
                throw new ReportCreatorException(e.Message, e);
            }
        }
        
        /// <summary>
        /// Same pipeline as Preview, but only SyntaxException is wrapped. Any other exception from
        /// the facade propagates unchanged, so StartApplication's -6 handler does not catch it. The
        /// returned string is the facade's result.
        /// </summary>
        internal string Print()
        {
            ValidateDrawingSelection();

            Collection<ReportData> reportData = GetCurrentReportData();
            if (reportData == null || reportData.Count == 0)
            {
                throw new ReportCreatorException(Autodesk.ProcessPower.ReportCreator.Resources.ReportCreator.Msg_NoData);
            }

            try
            {
                using (ReportingFacade rf = new ReportingFacade(reportData, m_currentReportConfig))
                {
                    string result = rf.Print();
                    
                    return result;
                }
            }
            catch (SyntaxException e)
            {
                throw new ReportCreatorException(e.Message, e);
            }
        }

        /// <summary>
        /// Loads the named file from GetCurrentReportFilesDirectory. If FromXmlFile throws, the
        /// assignment never happens, so the previous configuration is kept and no event is raised.
        /// </summary>
        internal void SetCurrentReportConfig(string reportConfigName)
        {
            if (string.IsNullOrEmpty(reportConfigName))
            {
                m_currentReportConfig = null;
                if (CurrentReportConfigChanged != null)
                {
                    CurrentReportConfigChanged(this, EventArgs.Empty);
                }
                return;
            }

            m_currentReportConfig = ReportConfiguration.FromXmlFile(GetCurrentReportFilesDirectory(),reportConfigName);
            
            if (CurrentReportConfigChanged != null)
            {
                CurrentReportConfigChanged(this, EventArgs.Empty);
            }

        }
        /// <summary>
        /// The current-format file wins when both exist. When neither exists, the result is false.
        /// </summary>
        internal bool IsLegacyReportConfig(string reportConfigName)
        {
            string configPath = ReportConfiguration.GetRepConfigFullPath(GetCurrentReportFilesDirectory(), reportConfigName);
            string legacyPath = ReportConfiguration.GetLegacyRepConfigFullPath(GetCurrentReportFilesDirectory(), reportConfigName);
            if (File.Exists(configPath)) return false;
            if (File.Exists(legacyPath)) return true;
            return false;
        }
        /// <summary>
        /// Three-dimensional filters go to the piping database, and a project without one reports
        /// false. Both paths require a loaded project.
        /// </summary>
        internal bool IsValidFilter(string className, string filter, bool is3d)
        {
            if (is3d)
            {
                return m_plantProject.PipingDatabase != null && m_plantProject.PipingDatabase.IsValidFilter(className, filter);
            }
            return m_plantProject.PidDatabase.IsValidFilter(className, filter);
        }

        /// <summary>
        /// For example, with the Project location type, a project file in C:\Plant and a relative
        /// path of Reports, the result is C:\Plant\Reports. The result is empty when settings are
        /// not loaded, when the type is Project but no project is loaded, or when a path API throws
        /// ArgumentException.
        /// </summary>
        public string GetCurrentReportFilesDirectory()
        {
            if (m_settings == null)
            {
                return String.Empty;
            }
            string repFilesPath = String.Empty;
            try
            {
                switch (m_settings.ReportFilesLocationType)
                {
                    case LocationType.General:
                        repFilesPath = ReportCreatorConstants.ReportFilesGeneralPath;
                        break;
                    case LocationType.Project:
                        if (m_plantProject != null)
                        {
                            repFilesPath = Path.Combine(
                                Path.GetDirectoryName(m_plantProject.FilePath)
                                , m_settings.ReportFilesProjectRelativePath);
                        }
                        break;
                    case LocationType.Custom:
                        repFilesPath = m_settings.ReportFilesCustomPath;
                        break;
                    default:
                        break;
                }
            }
            catch (ArgumentException /*exc*/)
            {
            }
            return repFilesPath;
        }

        /// <summary>
        /// A missing settings file is replaced by defaults and written back, with a failed write
        /// ignored. An existing file is parsed, and its exceptions propagate; StartApplication
        /// catches SettingsException there. The three path-change handlers are attached to
        /// whichever settings instance results.
        /// </summary>
        internal void LoadSettings()
        {
            string settFile = ReportCreatorConstants.SettingsFileFullPath;
            if (File.Exists(settFile) == false)
            {
                m_settings = new Settings();
                try
                {
                    m_settings.ToXmlFile(settFile);
                }
                catch
                {
                    // This will catch any exception from trying to save the default settings file.
                    // This could happen when installed into a protected folder and the Environment
                    // is non administrator.  Then the keyword substitution won't work and reports
                    // that use those keywords might fail silently.
                    // One clear alternative is to create a settings file as an admin at install
                    // time.
                }
            }
            else
            {
                m_settings = Settings.FromXmlFile(settFile);
            }
            m_settings.ReportFilesLocationTypeChangedEv += new EventHandler(OnSettings_ReportFilesLocationChanged);
            m_settings.ReportFilesCustomPathChangedEv += new EventHandler(OnSettings_ReportFilesCustomPathChanged);
            m_settings.ReportFilesProjectPathChangedEv += new EventHandler(OnSettings_ReportFilesProjectPathChangedEv);

            UserSettings.FromXmlFile(); // This is default loaded on first use anyways, but lets preload here in anticipation of usage very soon.
        }
        /// <summary>
        /// The settings dialog is wanted only on the first launch, and only when no project came
        /// from the command line.
        /// </summary>
        internal bool MustShowSettings()
        {
            return !m_startedWithProject && m_firstStart;
        }
        /// <summary>
        /// Opens the help location through the shell, so the system's default handler for that
        /// address is used.
        /// </summary>
        internal static void ShowHelp()
        {
            ProcessStartInfo helpInfo = new ProcessStartInfo(ReportCreatorConstants.HelpURL);
            helpInfo.UseShellExecute = true;
            Process.Start(helpInfo);
        }
        #endregion
        #region private methods

        /// <summary>
        /// Does nothing when the whole project is used. Otherwise it throws only when the project
        /// actually contains drawings of the queried kind and none are selected; a project with no
        /// such drawings passes with an empty selection. The current configuration and its Query
        /// must be set.
        /// </summary>
        private void ValidateDrawingSelection()
        {
            if (m_useProjectData)
            {
                return;
            }

            switch (m_currentReportConfig.Query.QueryType)
            {
                case QueryType.PIDClasses:
                    // For PID data the recieve a warning when trying to generate a report and no drawings are defined. But have generated a report from a Db that contained no drawings. 
                    if ( m_plantProject.GetDrawingsCol("PnId").Count > 0 && m_selectedDrawings.Count == 0)
                    {
                        throw new ReportCreatorException(Autodesk.ProcessPower.ReportCreator.Resources.ReportCreator.Msg_SelectDrawings);
                    }
                    break;
                case QueryType.Plant3DClasses:
                    // For Plant3D data the recieve a warning when trying to generate a report and no drawings are defined. But have generated a report from a Db that contained no drawings. 
                    if ( m_plantProject.GetDrawingsCol("Piping").Count > 0 && m_selectedDrawings.Count == 0)
                    {
                        throw new ReportCreatorException(Autodesk.ProcessPower.ReportCreator.Resources.ReportCreator.Msg_SelectDrawings);
                    }
                    break;
                case QueryType.Drawings:
                    if ( (m_plantProject.GetDrawingsCol("Piping").Count > 0)
                        || (m_plantProject.GetDrawingsCol("PnId").Count > 0) )
                    {
                        if (m_selectedDrawings.Count == 0)
                        {
                            throw new ReportCreatorException(Autodesk.ProcessPower.ReportCreator.Resources.ReportCreator.Msg_SelectDrawings);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        private void CheckFirstStart()
        {
            CheckFirstStartInSettings();
        }
        /// <summary>
        /// Variables shared by every generated report: project name, project directory and
        /// configuration name. A project and a configuration must both be loaded.
        /// </summary>
        private PathVariables CreateGeneralVariables()
        {
            PathVariables pv = new PathVariables();

            pv.SetVariable(Variables.ProjectName, m_plantProject.Name);
            string projectPath = Path.GetDirectoryName(m_plantProject.FilePath);
            pv.SetVariable(Variables.ProjectPath, projectPath);

            pv.SetVariable(Variables.ReportConfigurationName, m_currentReportConfig.Name);

            return pv;
        }
        //Returns current user selected language or windows culture info if culture file is unavailable.
        private CultureInfo CurrentCulture
        {
            // A new CultureInfo is built from GetCurrentCulture on every access. A name the
            // platform does not recognize makes the constructor throw.
            get
            {
                string cultInfo = GetCurrentCulture();

                return new CultureInfo(cultInfo);
            }
        }
        /// <summary>
        /// Applies the culture to both UI and formatting on the calling thread only, then to both
        /// resource sets, and finally notifies listeners.
        /// </summary>
        private void UpdateLanguage()
        {
            Thread.CurrentThread.CurrentUICulture = CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CurrentCulture;

            ReportCreator.Resources.ReportCreator.Culture = CurrentCulture;
            ReportCreatorUtils.ReportCreatorUtils.SetResourcesLanguage(CurrentCulture);

            if (CurrentLanguageChanged != null)
            {
                CurrentLanguageChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A null query returns null. Validation failures become an invalid-query
        /// ReportCreatorException. Query types other than the three handled here also return null,
        /// as does a 3D query on a project without a piping database.
        /// </summary>
        private PelberaDataTable GetQueryData(QueryDefinition queryDef, Collection<DrawingFileProjectItem> dwgs)
        {
            PelberaDataTable dt = null;
            if (queryDef == null)
            {
                return dt;
            }

            try
            {
                queryDef.Validate();
            }
            catch (ValidationException valExc)
            {
                throw new ReportCreatorException(Autodesk.ProcessPower.ReportCreator.Resources.ReportCreator.Msg_InvalidQuery, valExc);
            }
            try
            {
                if (queryDef.QueryType == QueryType.PIDClasses)
                {
                    PlantDatabase db = PidDatabase;
                    MultiClassDataView mcdv = PrepareMultiClassDataView(queryDef, db, dwgs);
                    mcdv.TryCreateNozzleTools(db, "Equipment", "Nozzles");
                    dt = mcdv.GetDataTable();
                }
                else if (queryDef.QueryType == QueryType.Plant3DClasses)
                {
                    PlantDatabase db = PipingDatabase;

                    if (db == null)
                    {
                        return null;
                    }


                    using (PartsRepositoryAttacher devDataAttacher = db.TryCreatePartsRepositoryAttacher())
                    {
                        MultiClassDataView mcdv = PrepareMultiClassDataView(queryDef, db, dwgs);
                        mcdv.TryCreateNozzleTools(db, "Equipment", "Nozzle");
                        dt = mcdv.GetDataTable();
                        //do not remove the attacher here; this would lead to false db attachment errors in the next queries.
                    }
                }
                else if (queryDef.QueryType == QueryType.Drawings)
                {
                    // Drawings queries use only the first item's columns. DrawingType is removed
                    // for the extraction and added back at the end of the list. For example,
                    // columns [DrawingType descending, Name ascending] become [Name, DrawingType],
                    // which gives the sort "Name ASC, DrawingType DESC" once the trailing ", " is
                    // trimmed.
                    List<ColumnInfo> pColumnInfos = queryDef.Items[0].ColumnInfos;

                    ColumnInfo pColInfoForType = null;

                    // Extract the column information for the Output Type
                    // In the case of drawings, the column information does not work with a dataview towards the databases,
                    // since the filter value is computed for all drawings being extracted.
                    // In this case we extract the data and then set the filter.
                    foreach (ColumnInfo pColInfo in pColumnInfos)
                    {
                        if (pColInfo != null)
                        {
                            if (pColInfo.ColumnName.Equals("DrawingType"))
                            {
                                pColInfoForType = pColInfo;
                                pColumnInfos.Remove(pColInfo);
                                break;
                            }
                        }
                    }

                    // Runs with DrawingType absent from the column list, since each drawing table
                    // adds that column itself in GetDrawingsTable.
                    dt = GetDrawingData(queryDef, dwgs);

                    if (pColInfoForType != null)
                    {
                        pColumnInfos.Add(pColInfoForType);

                        // The row filter and the sort are applied only when the query contains a
                        // DrawingType column. Otherwise the merged table is returned unfiltered
                        // and unsorted.
                        string shortFilter = ColumnInfo.BuildColumnFilterString(pColInfoForType.ColumnName, pColInfoForType.Filter, false);

                        try
                        {
                            dt.DefaultView.RowFilter = shortFilter;

                            string sortingStringForView = string.Empty;

                            foreach (ColumnInfo ci in pColumnInfos)
                            {
                                if (ci != null)
                                {
                                    switch (ci.SortOrder)
                                    {
                                        case SortOrderType.Ascending:
                                            sortingStringForView += ci.ColumnName + " ASC" + ", ";
                                            break;
                                        case SortOrderType.Descending:
                                            sortingStringForView += ci.ColumnName + " DESC" + ", ";
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(sortingStringForView))
                            {
                                dt.DefaultView.Sort = sortingStringForView.Substring(0, sortingStringForView.Length - 2);
                            }

                        }
                        catch
                        {
                            // A row filter or sort expression that DataView rejects shows an
                            // invalid-query error and makes the method return null instead of
                            // throwing.
                            MessageHelper.ShowError(ReportCreator.Resources.ReportCreator.Msg_InvalidQuery);
                            dt = null;
                        }
                    }
                }
            }
            catch (ReportCreatorUtilsException utilsExc)
            {
                // Errors from the utility layer are rewrapped with the same message, so callers
                // only need to handle ReportCreatorException.
                throw new ReportCreatorException(utilsExc.Message, utilsExc);
            }

            return dt;
        }
        /// <summary>
        /// Classes or columns unknown to this database are skipped instead of failing the whole
        /// query. A null drawing list leaves the view unrestricted. If nothing usable remains,
        /// IsValid is false and an invalid-query exception is thrown.
        /// </summary>
        private static MultiClassDataView PrepareMultiClassDataView(QueryDefinition qryDef, PlantDatabase db, Collection<DrawingFileProjectItem> dwgs)
        {
            MultiClassDataView result = new MultiClassDataView(db, true, true);

            foreach (QueryDefinitionItem item in qryDef.Items)
            {
                try
                {
                    result.AddClassDefinition(item.ClassName);
                }
                catch (ReportCreatorUtilsException)
                {
                    //This could happen if a class for a specific database 
                    //(for example pid classes for a project without piping discipline)
                    //has an unrecognized class name (the db classdefinition is empty for any name).
                    continue;
                }
                foreach (ColumnInfo columnInfo in item.ColumnInfos)
                {
                    try
                    {
                        result.AddColumnInfo(item.ClassName, columnInfo);
                    }
                    catch (ReportCreatorUtilsException)
                    {
                        //This could happen if a column for a specific database 
                        //(for example pid classes for a project without piping discipline)
                        //has an unrecognized column name (the db classdefinition is empty for any name).
                        continue;
                    }
                }
            }

            if (dwgs != null)
            {
                foreach (DrawingFileProjectItem dwg in dwgs)
                {
                    result.AddDrawing(dwg.Id);
                }
            }

            if (!result.IsValid)
            {
                throw new ReportCreatorException(Autodesk.ProcessPower.ReportCreator.Resources.ReportCreator.Msg_InvalidQuery);
            }

            return result;
        }
        /// <summary>
        /// Uses only the first query item's columns. isSourceDwgs is passed to AddColumnsInfo, and
        /// drawing ids restrict the view when a list is given.
        /// </summary>
        private DrawingsDataView PrepareDrawingsDataView(QueryDefinition qryDef, PlantDatabase db, IEnumerable<DrawingFileProjectItem> dwgs, bool isSourceDwgs)
        {
            DrawingsDataView result = new DrawingsDataView(db);

            List<ColumnInfo> list = qryDef.Items[0].ColumnInfos;

            result.AddColumnsInfo(list, isSourceDwgs);

            if (dwgs != null)
            {
                foreach (DrawingFileProjectItem dwg in dwgs)
                {
                    result.AddDrawing(dwg.Id);
                }
            }

            return result;
        }

        /// <summary>
        /// Each name is made absolute against the current working directory and compared with each
        /// project drawing's resolved file name. The existing selection is not cleared first. For
        /// example, given P1 and an unknown P2, the method returns false and selects neither,
        /// because selection happens only after every name has matched.
        /// </summary>
        private bool SelectDrawings(string[] dwgs)
        {
            #region Validate parameters
            if (dwgs == null || dwgs.Length == 0)
            {
                throw new ArgumentException(ReportCreator.Resources.ReportCreator.NullOrEmptyParameter, "dwgs");
            }
            #endregion

            Collection<DrawingFileProjectItem> availableDwgs = m_plantProject.GetAllDrawingsCol();

            Collection<DrawingFileProjectItem> itemsToBeSelected = new Collection<DrawingFileProjectItem>();

            foreach (string dwg in dwgs)
            {
                string path = Path.GetFullPath(dwg);

                bool bFound = false;

                foreach (DrawingFileProjectItem item in availableDwgs)
                {
                    if (AreFilePathsEqual(item.ResolvedFileName, path))
                    {
                        bFound = true;
                        itemsToBeSelected.Add(item);
                        break;
                    }
                }

                if (bFound == false)
                {
                    return false;
                }
            }

            foreach (DrawingFileProjectItem item in itemsToBeSelected)
            {
                SelectDrawing(item, true);
            }

            return true;
        }

        /// <summary>
        /// Identical strings match immediately. Otherwise both paths are normalized with
        /// GetFullPath and compared case-sensitively, so paths that differ only in letter case do
        /// not match. A null or empty path throws ArgumentNullException.
        /// </summary>
        private static bool AreFilePathsEqual(string filePath1, string filePath2)
        {
            #region Validate parameters
            if (string.IsNullOrEmpty(filePath1))
            {
                throw new ArgumentNullException("filePath1");
            }

            if (string.IsNullOrEmpty(filePath2))
            {
                throw new ArgumentNullException("filePath2");
            }
            #endregion

            if (filePath1 == filePath2)
            {
                return true;
            }

            return Path.GetFullPath(filePath1) == Path.GetFullPath(filePath2);
        }

        /// <summary>
        /// Builds one ReportData per report to produce, according to the configuration's
        /// OutputType. An output type not handled here yields an empty collection, which Preview
        /// and Print report as no data.
        /// </summary>
        private Collection<ReportData> GetCurrentReportData()
        {
            Collection<ReportData> result = new Collection<ReportData>();

            Collection<DrawingFileProjectItem> dwgs = null;

            PelberaDataTable dt;
            PathVariables vars;
            ReportData reportData;

            OutputType reportType = m_currentReportConfig.OutputType;

            switch (reportType)
            {
                case OutputType.OneReportPerProject:
                    // One report over the whole scope, carrying only the general variables.
                    dwgs = (m_useProjectData) ? null : m_selectedDrawings;

                    dt = GetQueryData(m_currentReportConfig.Query, dwgs);

                    vars = CreateGeneralVariables();

                    reportData = new ReportData(dt, vars);

                    result.Add(reportData);
                    break;
                case OutputType.OneReportPerDrawing:
                    // When using project data, the drawings of the query's kind are queried one at
                    // a time; a query type with no case leaves dwgs null and produces no reports.
                    // Each report adds drawing variables: a resolved file C:\P\Dwg\A1.x gives
                    // DrawingPath C:\P\Dwg and DrawingName A1.
                    if (m_useProjectData)
                    {
                        switch (m_currentReportConfig.Query.QueryType)
                        {
                            case QueryType.PIDClasses:
                                dwgs = m_plantProject.GetDrawingsCol("PnId");
                                break;
                            case QueryType.Plant3DClasses:
                                dwgs = m_plantProject.GetDrawingsCol("Piping");
                                break;
                            case QueryType.Drawings:
                                dwgs = m_plantProject.GetAllDrawingsCol();
                                break;
                        }
                    }
                    else
                    {
                        dwgs = m_selectedDrawings;
                    }
                    if (dwgs != null)
                    {
                        foreach (DrawingFileProjectItem dwg in dwgs)
                        {
                            Collection<DrawingFileProjectItem> d = new Collection<DrawingFileProjectItem>();
                            d.Add(dwg);
                            dt = GetQueryData(m_currentReportConfig.Query, d);
                            
                            vars = CreateGeneralVariables();

                            string dwgFile = dwg.ResolvedFileName;
                            string projDwgPath = Path.GetDirectoryName(dwgFile);
                            vars.SetVariable(Variables.DrawingPath, projDwgPath);
                            vars.SetVariable(Variables.DrawingName, Path.GetFileNameWithoutExtension(dwgFile));
                            vars.SetVariable(Variables.DrawingTitle, dwg.Title);

                            reportData = new ReportData(dt, vars);

                            result.Add(reportData);
                        }
                    }
                    break;
                case OutputType.OneReportPerObject:
                    // Produces one report per distinct PnPID. The view is sorted by PnPID so that
                    // FindRows can gather every row sharing an id into a cloned table. For
                    // example, rows with ids 5, 7, 5 give two reports: id 5 with two rows and id 7
                    // with one. The dictionary records ids that are already done, keyed by their
                    // string form.
                    dwgs = (m_useProjectData) ? null : m_selectedDrawings;

                    dt = GetQueryData(m_currentReportConfig.Query, dwgs);
                    System.Data.DataView dv = dt.DefaultView;

                    dv.Sort = PlantDatabase.PnPID;

                    Dictionary<string, string> processedIds = new Dictionary<string, string>();

                    foreach (PelberaDataRow dr in dt.Rows)
                    {
                        string objectPid = dr[PlantDatabase.PnPID].ToString();

                        if (!processedIds.ContainsKey(objectPid))
                        {
                            DataRowView[] drv = dv.FindRows(dr[PlantDatabase.PnPID]);

                            if (drv.Length != 0)
                            {
                                DataTable dt1 = dt.Clone();

                                foreach (DataRowView duplicatedDataRowView in drv)
                                {
                                    dt1.Rows.Add(duplicatedDataRowView.Row.ItemArray);
                                }

                                vars = CreateGeneralVariables();
                                vars.SetVariable(Variables.ObjectPID, objectPid);

                                reportData = new ReportData(dt1, vars);

                                result.Add(reportData);

                                processedIds.Add(objectPid,null);
                            }
                        }
                    }
                    
                    break;
            }

            return result;
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Only relevant while the location type is Project; otherwise the directory in use is
        /// unchanged.
        /// </summary>
        private void OnSettings_ReportFilesProjectPathChangedEv(object sender, EventArgs e)
        {
            if (m_settings.ReportFilesLocationType != LocationType.Project)
            {
                // Nothing to do.
                // Not the path we are interested in.
                return;
            }
            if (ReportFilesLocationChanged != null)
            {
                ReportFilesLocationChanged(this, EventArgs.Empty);
            }
        }
        private void OnSettings_ReportFilesCustomPathChanged(object sender, EventArgs e)
        {
            if (m_settings.ReportFilesLocationType != LocationType.Custom)
            {
                // Nothing to do.
                // Not the path we are interested in.
                return;
            }
            if (ReportFilesLocationChanged != null)
            {
                ReportFilesLocationChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// A type change always switches which path GetCurrentReportFilesDirectory returns, so the
        /// event is forwarded with no check.
        /// </summary>
        private void OnSettings_ReportFilesLocationChanged(object sender, EventArgs e)
        {
            if (ReportFilesLocationChanged != null)
            {
                ReportFilesLocationChanged(this, EventArgs.Empty);
            }
        }

        private void OnSettings_LanguageChanged(object sender, EventArgs e)
        {
            UpdateLanguage();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// m_mainForm is set while the message loop runs so that SetCurrentProject can pass it to
        /// the sign-in prompt. Application.Run blocks until the form closes, and the finally block
        /// clears the field even on an exception.
        /// </summary>
        private void RunMainForm()
        {
            try
            {
                using (Form mainForm = m_mainForm = new MainForm())
                {
                    Application.Run(m_mainForm);
                }
            }
            finally
            {
                m_mainForm = null;
            }
        }
        #endregion

        public Manager()
        {
        }

        #region IDisposable Members

        /// <summary>
        /// Releases only the loaded project; events and settings are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (m_plantProject != null)
            {
                m_plantProject.Dispose();
            }
        }

        #endregion

        #region Private helper methods

        /// <summary>
        /// When FirstStart is set, it is cleared and saved so that the next launch is not treated
        /// as first. If the save fails, this run still counts as first and the next one will again.
        /// </summary>
        private void CheckFirstStartInSettings()
        {
            m_firstStart = m_settings.FirstStart;
            if (!m_firstStart)
            {
                return;
            }

            //override value
            m_firstStart = true;
            m_settings.FirstStart = false;

            // Save settings  
            try
            {
                m_settings.ToXmlFile(m_settings.FileName);
            }
            catch
            {
                // Saving may fail when installed into a protected folder; continue without it.
            }
        }
        #endregion


        private Form m_mainForm;

        #region Private helper classes

        /// <summary>
        /// Switch names are matched after ToUpper, so /project and /PROJECT are equal. A value
        /// switch given as the last argument is silently ignored. Any token that is not a known
        /// switch, including a stray value, throws ArgumentException, which StartApplication turns
        /// into -1.
        /// </summary>
        private class CommandLineArguments 
        {
            #region Command line arguments
            internal const string ProductCommandLineArgument = @"/PRODUCT";
            internal const string LangCommandLineArgument    = @"/LANGUAGE";
            internal const string ProjectCommandLineArgument = @"/PROJECT";
            internal const string DrawingCommandLineArgument = @"/DWG";
            internal const string ConfigCommandLineArgument  = @"/CONFIG";
            internal const string HiddenCommandLineArgument  = @"/HIDDEN";
            internal const string PreviewCommandLineArgument = @"/PREVIEW";
            internal const string QuietCommandLineArgument   = @"/QUIET";

            #endregion
 
            // Private fields

            private bool                    m_PreviewArg;
            private bool                    m_ProjectSpecified;
            private bool                    m_Quiet;
            private string                  m_ProjectFileName;
            private string[]                m_Drawings; 
            private string                  m_ReportConfigName;
            private string                  m_Product;
            private string                  m_Language;
            /// <summary>
            /// Defaults to true; only /HIDDEN turns it off.
            /// </summary>
            private bool                    m_ShowUI = true;

            /// <summary>
            /// Parses and validates command line arguments.
            /// </summary>
            /// <exception cref="ArgumentException">Thrown if any of the arguments are empty</exception>
            internal CommandLineArguments(string[] args)
            {
                #region Validate parameters

                if (args == null || args.Length == 0)
                {
                    throw new ArgumentException(ReportCreator.Resources.ReportCreator.NullOrEmptyParameter, "args");
                }

                #endregion

                // Set by every switch except /PRODUCT and /LANGUAGE. Using any of them therefore
                // makes a non-empty /PROJECT value mandatory.
                bool projFileSpecified = false;

                for (int i = 0; i < args.Length; i++)
                {
                    string arg = args[i];

                    switch (arg.ToUpper())
                    {
                        case ProductCommandLineArgument:
                            if (i + 1 < args.Length)
                            {
                                string prod = args[i + 1];
                                if (!string.IsNullOrEmpty(prod))
                                {
                                    m_Product = prod;
                                }
                                else
                                {
                                    throw new ArgumentException(string.Format(ReportCreator.Resources.ReportCreator.Msg_InvalidCommandLineArgument,
                                        ProductCommandLineArgument));
                                }
                                ++i;
                            }
                            break;
                        case LangCommandLineArgument:
                            if (i + 1 < args.Length)
                            {
                                string lang = args[i + 1];
                                if (!string.IsNullOrEmpty(lang))
                                {
                                    m_Language = lang;
                                }
                                else
                                {
                                    throw new ArgumentException(string.Format(ReportCreator.Resources.ReportCreator.Msg_InvalidCommandLineArgument,
                                        LangCommandLineArgument));
                                }
                                ++i;
                            }
                            break;
                        case ProjectCommandLineArgument:
                            projFileSpecified = true;
                            if (i + 1 < args.Length)
                            {
                                string projFile = args[i + 1];
                                if (!string.IsNullOrEmpty(projFile))
                                {
                                    m_ProjectFileName = projFile;
                                }
                                else
                                {
                                    throw new ArgumentException(string.Format(ReportCreator.Resources.ReportCreator.Msg_InvalidCommandLineArgument,
                                        ProjectCommandLineArgument));
                                }
                                ++i;
                            }
                            break;
                        // Surrounding double quotes are stripped and the list is split on commas.
                        // For example, "\"a,b\"" gives ["a", "b"]. An empty value is not an error
                        // and leaves Drawings null.
                        case DrawingCommandLineArgument:
                            projFileSpecified = true;
                            if (i + 1 < args.Length)
                            {
                                string dwgsList = args[i + 1];
                                if (!string.IsNullOrEmpty(dwgsList))
                                {
                                    if (dwgsList.Length > 1 && dwgsList.StartsWith("\"", StringComparison.Ordinal) && dwgsList.EndsWith("\"", StringComparison.Ordinal))
                                    {
                                        dwgsList = dwgsList.Substring(1, dwgsList.Length - 2);
                                    }
                                    m_Drawings = dwgsList.Split(',');
                                }
                                ++i;
                            }
                            break;
                        case ConfigCommandLineArgument:
                            projFileSpecified = true;
                            if (i + 1 < args.Length)
                            {
                                string reportConfigName = args[i + 1];
                                if (!string.IsNullOrEmpty(reportConfigName))
                                {
                                    m_ReportConfigName = reportConfigName;
                                }
                                else
                                {
                                    throw new ArgumentException(string.Format(ReportCreator.Resources.ReportCreator.Msg_InvalidCommandLineArgument,
                                        ConfigCommandLineArgument));
                                }
                                ++i;
                            }
                            break;
                        case HiddenCommandLineArgument:
                            projFileSpecified = true;
                            m_ShowUI = false;
                            break;
                        case PreviewCommandLineArgument:
                            projFileSpecified = true;
                            m_PreviewArg = true;
                            break;
                        case QuietCommandLineArgument:
                            projFileSpecified = true;
                            m_Quiet = true;
                            break;
                        default:
                            //This will throw assuming you've invalid arguments
                            throw new ArgumentException(String.Format(ReportCreator.Resources.ReportCreator.Msg_InvalidCommandLineArgument, arg));
                    }
                }

                #region Validate final projectSpecified arguments

                // For example, "/PRODUCT X /LANGUAGE Y" returns here with ProjectSpecified false,
                // which leads to an interactive start. "/HIDDEN /PROJECT p" with no /CONFIG throws
                // below.
                if (!projFileSpecified)
                {
                    //This isn't an error; the user just didn't specify a project file
                    return;
                }

                if (string.IsNullOrEmpty(ProjectFileName))
                {
                    throw new ArgumentException(ReportCreator.Resources.ReportCreator.NullOrEmptyParameter, "args");
                }
                m_ProjectSpecified = true;

                if (m_ShowUI == false)
                {
                    if (string.IsNullOrEmpty(ProjectFileName)
                        || string.IsNullOrEmpty(ReportConfigurationName))
                    {
                        throw new ArgumentException(ReportCreator.Resources.ReportCreator.NullOrEmptyParameter, "args");
                    }
                }
                #endregion

            }

            #region Public properties
            internal bool Preview
            {
                get { return m_PreviewArg; }
            }

            internal bool ProjectSpecified
            {
                get { return m_ProjectSpecified; }
            }

            internal bool ShowUI
            {
                get { return m_ShowUI; }
            }

            internal bool Quiet
            {
                get { return m_Quiet; } 
            }

            internal string ProjectFileName
            {
                get { return m_ProjectFileName; }
            }

            internal string[] Drawings
            {
                get { return m_Drawings; }
            }

            internal string ReportConfigurationName
            {
                get { return m_ReportConfigName; }
            }

            internal string Product
            {
                get 
                {
                    return m_Product;
                }
            }

            internal string Language
            {
                get
                {
                    return m_Language;
                }
            }
            #endregion
        }
        #endregion

        #region Private helpers
        /// <summary>
        /// When the check is disabled it returns false with no message. When expired it shows an
        /// error and returns true, which StartApplication maps to -8. Otherwise a remaining-days
        /// warning is shown on every start, with a separate text when exactly one day is left.
        /// </summary>
        private static bool CheckTimeBombExpired()
        {
            if (!TimeBomb.IsEnabled)
            {
                return false;
            }

            string msg;

            int daysRemaining = 0;
            if (TimeBomb.GetExpired(out daysRemaining))
            {
                msg = String.Format(ReportCreator.Resources.ReportCreator.Msg_TimeBombExpired,
                                    ReportCreator.Resources.ReportCreator.REPORTCREATORNAME);
                MessageHelper.ShowError(msg);
                return true;
            }

            if (daysRemaining == 1)
            {
                // Special case when it's about to expire tomorrow.
                msg = ReportCreator.Resources.ReportCreator.Msg_TimeBombOneDayRemaining;
            }
            else
            {
                msg = String.Format(ReportCreator.Resources.ReportCreator.Msg_TimeBombManyDaysRemaining, daysRemaining);
            }

            MessageHelper.ShowWarning(msg);
            return false;
        }

        /// <summary>
        /// Tries the registry value first, then the installed UI culture, then falls back to
        /// "en-US". Only a null result moves on to the next source, and failures along the way are
        /// traced rather than thrown.
        /// </summary>
        private static string GetCurrentCulture()
        {
            string culture = null;

            try
            {
                culture = AutocadUtils.GetHKLMAcadRegKeyValueString("InstalledUILanguages","");
            }
            catch(Exception e)
            {
                Trace.TraceError(string.Format("Failed retrieving InstalledUILanguages: {0}",e.ToString()));
            }

            if (culture == null)
            {
                try
                {
                    culture = CultureInfo.InstalledUICulture.Name;
                }
                catch (Exception e)
                {
                    Trace.TraceError(string.Format("Failed InstalledUICulture.Name: {0}",e.ToString()));
                }
            }

            if (culture == null)
            {
                culture = "en-US";
                Trace.TraceWarning(string.Format("Silently switching to language: {0}", culture));
            }

            return culture;
        }
        /// <summary>
        /// Combines the drawing lists from all four databases, each labeled with its type. Plant3D
        /// and PID are queried as source drawings, Iso and Ortho are not. The manual copy assigns
        /// values by column name, so every PID column must already exist in the Plant3D table;
        /// otherwise the DataRow indexer throws.
        /// </summary>
        private PelberaDataTable GetDrawingData(QueryDefinition queryDef, Collection<DrawingFileProjectItem> dwgs)
        {
            PelberaDataTable dtPlant3D = GetDrawingsTable(queryDef, dwgs, PipingDatabase, "Plant3D", true);
            PelberaDataTable dtPID = GetDrawingsTable(queryDef, dwgs, PidDatabase, "PID", true);

            //If PnPID columns has int32 type, then fields could share the same values between differents 
            //types. Merge cannot be used. So instead of this, do 'manual' merge (but note we do not merge metatables)
            if (dtPID.Columns["PnPID"].DataType.Name != "Int32")
            {
                dtPlant3D.Merge(dtPID);
            }
            else
            {
                foreach (DataRow row in dtPID.Rows)
                {
                    DataRow newRow = dtPlant3D.NewRow();
                    foreach (DataColumn dataColumn in dtPID.Columns)
                    {
                        newRow[dataColumn.ColumnName] = row[dataColumn.ColumnName];
                    }
                    dtPlant3D.Rows.Add(newRow);
                }
            }
            dtPlant3D.Merge(GetDrawingsTable(queryDef, dwgs, IsoDatabase, "Iso", false));
            dtPlant3D.Merge(GetDrawingsTable(queryDef, dwgs, OrthoDatabase, "Ortho", false));

            return dtPlant3D;
        }
        /// <summary>
        /// Adds a DrawingType column holding the given label on every row, with a localized
        /// caption. The DrawingType filter in GetQueryData then works on this column; for example,
        /// a filter for Iso keeps only the rows labeled here as Iso.
        /// </summary>
        private PelberaDataTable GetDrawingsTable(QueryDefinition queryDef, Collection<DrawingFileProjectItem> dwgs, PlantDatabase db, string newTypeColName, bool isSourceDwgs)
        {
            PelberaDataTable dt = PrepareDrawingsDataView(queryDef, db, dwgs, isSourceDwgs).GetDataTable();

            DataColumn dcNwType = dt.Columns.Add("DrawingType", typeof(string));

            dcNwType.Caption = ReportCreator.Resources.ReportCreator.DrawingType;

            foreach (DataRow row in dt.Rows)
            {
                row[dcNwType] = newTypeColName;
            }

            return dt;
        }

        #endregion

    }
}
