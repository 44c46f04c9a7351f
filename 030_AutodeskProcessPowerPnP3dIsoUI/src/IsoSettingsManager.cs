using System;
using System.Windows.Forms;
using System.IO;

using Autodesk.ProcessPower.Iso;
using Autodesk.ProcessPower.Iso.Data;
using System.Collections.ObjectModel;
using Autodesk.ProcessPower.Iso.Settings;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnP3dIsoDbx;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// Exposes methods to get the ISOPath, ISOTypes and ISO related file paths
    /// </summary>
    public static class PnPIsoFilePathsManager
    {
        /// <summary>
        /// Gets the ISO Path
        /// </summary>
        /// <returns>ISO Path</returns>
        public static string GetIsoPath()
        {
            return PnPIsoPathHelper.GetIsoPath();
        }

        /// <summary>
        /// Gets the ISO Styles
        /// </summary>
        /// <returns>Array of ISO Styles</returns>
        public static string[] GetIsoTypes()
        {
            return PnPIsoPathHelper.GetIsoTypes();
        }

        /// <summary>
        /// Sets the SmallBorePiping filter of the specified iso config file to a single field value of 2
        /// </summary>
        /// <param name="strConfigFilePath">path of the iso config file</param>
        public static void UpdateConfigXMLForMixedMetricProject(string strConfigFilePath)
        {
            try
            {
                IsoConfigDefinition objIsoConfigDef = Util.Deserialize<IsoConfigDefinition>(strConfigFilePath);

                foreach (IsoFilter filter in objIsoConfigDef.Filters)
                {
                    if (filter is IsoFieldFilter && filter.Name == "SmallBorePiping")
                    {
                        IsoFieldFilter smallBorePipingFilter = filter as IsoFieldFilter;
                        // Any existing field values are replaced, leaving "2" as the only entry.
                        smallBorePipingFilter.Fields.Clear();
                        smallBorePipingFilter.Fields.Add("2");
                        // Only the first filter named SmallBorePiping is changed.
                        break;
                    }
                }

                // The file is written back even when no matching filter was found. Any failure,
                // including in deserialisation, is swallowed and leaves the file as it was.
                Util.Serialize(strConfigFilePath, objIsoConfigDef, true);
            }
            catch
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Gets the full path of the ISO Config file for the specified ISO style. 
        /// </summary>
        /// <param name="IsoStyleName">Name of the Style</param>
        /// <returns>path of the IsoConfig file</returns>
        public static string GetIsoConfigFilePath(string IsoStyleName)
        {
            if (string.IsNullOrEmpty(IsoStyleName))
            {
                return null;
            }

            string isoPath = GetIsoPath();
            if (string.IsNullOrEmpty(isoPath))
            {
                return null;
            }

            string[] dirs = Directory.GetDirectories(isoPath);
            foreach (string dir in dirs)
            {
                // Folder names are compared case-insensitively, and the first matching style
                // folder wins.
                if (string.Equals(Path.GetFileName(dir).ToUpper(), IsoStyleName.ToUpper()))
                {
                    // Only a file named exactly IsoConfig.xml directly in the style folder is
                    // considered, and subfolders are not searched. A style folder without it
                    // yields null.
                    string[] configFiles = Directory.GetFiles(dir, "IsoConfig.xml");
                    if (configFiles.Length > 0)
                    {
                        return configFiles[0];
                    }
                }
            } 

            return null;
       
        }

        /// <summary>
        /// Gets the full path of the ClientConfig file for the specified ISO style
        /// </summary>
        /// <param name="IsoStyleName">Name of the Style</param>
        /// <returns>path of the ClientConfig file</returns>
        public static string GetClientConfigFilePath(string IsoStyleName)
        {
            bool bDoesFileExist = false;
            // The existence flag is discarded, so callers of this overload get a path that may not
            // exist on disk.
            return GetClientConfigFilePath(IsoStyleName, out bDoesFileExist);
        }

        /// <summary>
        /// Gets the full path of the ClientConfig file for the specified ISO style
        /// </summary>
        /// <param name="IsoStyleName">Name of the Style</param>
        /// <param name="bDoesFileExist">specifies whether file exist or not on disk</param>
        /// <returns>path of the ClientConfig file</returns>
        public static string GetClientConfigFilePath(string IsoStyleName, out bool bDoesFileExist)
        {
            bDoesFileExist = false;
            if (string.IsNullOrEmpty(IsoStyleName))
            {
                return null;
            }

            string isoPath = GetIsoPath();
            if (string.IsNullOrEmpty(isoPath))
            {
                return null;
            }

            // Unlike GetIsoConfigFilePath, the path is built and returned even when the file is
            // missing. Callers learn whether it exists only through bDoesFileExist.
            string configFilePath = Path.Combine(Path.Combine(isoPath, IsoStyleName), "ClientConfig.isf");

            if (File.Exists(configFilePath))
            {
                bDoesFileExist = true;
            }
            
            return configFilePath;
        }

        /// <summary>
        /// PnPIsoSettingsAccess.Load must run before the interactor is read, so that the
        /// directories belong to IsoStyleName rather than to a previously loaded style.
        /// </summary>
        public static string GetQuickIsoFilePath(string IsoStyleName)
        {
            //Load style specific dir
            PnPIsoSettingsAccess.Load(IsoStyleName);

            //Get the Quick iso path from accessor
            return PnPIsoSettingsAccess.ClientIsoSettingsInteractor.QuickOutputDirectory;
        }

        public static string GetProductionIsoFilePath(string IsoStyleName)
        {
            //Load style specific dir
            PnPIsoSettingsAccess.Load(IsoStyleName);

            //Get the Production iso path from accessor
            return PnPIsoSettingsAccess.ClientIsoSettingsInteractor.ProdOutputDirectory;
        }

        public static string GetQuickIsoDrawingsPath(string IsoStyleName)
        {
            //Load style specific dir
            PnPIsoSettingsAccess.Load(IsoStyleName);

            //Get the Quick drawings  dir
            return PnPIsoSettingsAccess.ClientIsoSettingsInteractor.QuickIsoDrawingsDirectory;
        }

        public static string GetProductionIsoDrawingsPath(string IsoStyleName)
        {
            //Load style specific dir
            PnPIsoSettingsAccess.Load(IsoStyleName);

            //Get the Production drawings  dir
            return PnPIsoSettingsAccess.ClientIsoSettingsInteractor.ProdIsoDrawingsDirectory;
        }

        public static string GetPCFsStoragePath(string IsoStyleName)
        {
            //Load style specific dir
            PnPIsoSettingsAccess.Load(IsoStyleName);

            //Get the PCFs storage dir
            return PnPIsoSettingsAccess.ClientIsoSettingsInteractor.PCFsStorageLocation;
        }

        /// <summary>
        /// Gets the relative path of the specified path i.e. relative to the PnP project folder / isometric / styleName
        /// </summary>
        /// <param name="styleName">ISO style name</param>
        /// <param name="path">path to be converted to relative path</param>
        /// <returns>If the specified path exists on the same drive, a relative path is returned, otherwise the original path is returned</returns>
        internal static string GetRelativeDirectoryPath(string styleName, string path)
        {
            string relativeDirPath = path;
            // Without a current project no conversion is possible, and the input path is returned
            // as it is.
            PlantProject plantProject = PlantInstance.PlantApplication.CurrentProject;

            if (plantProject != null)
            {
                string projectFolderPath = Path.GetDirectoryName(plantProject.FileName);
                string isoFolderPath = Path.Combine(projectFolderPath, "Isometric", styleName);

                // The prefix is tested against the project folder, not the style folder, so a path
                // elsewhere in the project becomes relative with ..\ segments. For example,
                // C:\Proj\Out from C:\Proj\Isometric\A gives ..\..\Out. Paths outside the project,
                // and null or empty ones, are returned unchanged.
                if (!string.IsNullOrEmpty(path) && path.StartsWith(projectFolderPath, StringComparison.OrdinalIgnoreCase))
                {
                    // The path is made relative to the style folder even though the prefix test
                    // above used the project folder.
                    relativeDirPath = FileHelper.RelativePathTo(isoFolderPath, path);
                }
            }
            return relativeDirPath;
        }

        /// <summary>
        /// Gets the Absolute path of the specified path i.e. PnP project folder / isometric / styleName / path
        /// </summary>
        /// <param name="styleName">ISO style name</param>
        /// <param name="path">path to be resolved</param>
        /// <returns>Absolute path of the specified path</returns>
        internal static string GetAbsolutePathFromStyle(string styleName, string path)
        {
            string dirPath = path;
            PlantProject plantProject = PlantInstance.PlantApplication.CurrentProject;
            if (plantProject != null)
            {
                // The base folder is <project folder>\Isometric\<styleName>, matching the one
                // GetRelativeDirectoryPath makes paths relative to, so the two calls round-trip.
                dirPath = GetAbsolutePath(Path.Combine(Path.GetDirectoryName(plantProject.FileName), "Isometric", styleName), path);
            }
            return dirPath;
        }

        /// <summary>
        /// Gets the Absolute path of the specified path with respect to the root path
        /// </summary>
        /// <param name="root">root path</param>
        /// <param name="path">path to be resolved</param>
        /// <returns>Absolute path of the specified path with respect to the root path</returns>
        public static string GetAbsolutePath(string root, string path)
        {
            // An empty path throws here, while the other lookups in this class return null for
            // empty input.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            string retPath = path;
            try
            {
                // Path.Combine returns path by itself when path is rooted, so root is ignored for
                // absolute inputs. GetFullPath collapses "..", so A\..\B becomes B.
                retPath = Path.GetFullPath(Path.Combine(root, path));
            }
            catch
            {
            }
            // If resolution fails, the unresolved input is returned instead of an exception being
            // raised.
            return retPath;
        }

        public static string GetRelativePathIfAvailable(string StyleName, string Path)
        {
            string relativeFilePath = Path;
            PlantProject plantProject = PlantInstance.PlantApplication.CurrentProject;
            if (plantProject != null)
            {
                string folderPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(plantProject.FileName), String.Format("Isometric\\{0}", StyleName));
                // The ordinal comparison is case-sensitive, so a path that differs from the style
                // folder only in letter case stays absolute.
                if (Path.StartsWith(folderPath, StringComparison.Ordinal))
                {
                    // Worked example: with C:\Proj\Isometric\A\Out\1.dwg and folder
                    // C:\Proj\Isometric\A, the result is \Out\1.dwg. The leading backslash is what
                    // lets GetFullFilePath recognise it as style-relative again.
                    relativeFilePath = Path.Substring(folderPath.Length);
                    if (!relativeFilePath.StartsWith("\\", StringComparison.Ordinal))
                    {
                        relativeFilePath = relativeFilePath.Insert(0, @"\");
                    }
                }
            }
            return relativeFilePath;
        }
        
        public static string GetFullFilePath(string StyleName, string Path)
        {
            // Without a current project the result is an empty string, not the input path.
            string fullFilePath = String.Empty;
            PlantProject plantProject = PlantInstance.PlantApplication.CurrentProject;
            if (plantProject != null)
            {
                string projectLocation = System.IO.Path.GetDirectoryName(plantProject.FileName);
                // Only a path with a single leading backslash is treated as relative to the style
                // folder. Paths already under the project, UNC paths (\\server\...) and anything
                // not starting with a backslash, such as C:\... or a bare name, are returned
                // unchanged.
                if ((Path.StartsWith(projectLocation, StringComparison.Ordinal)) || (Path.StartsWith(@"\\", StringComparison.Ordinal)) || (!Path.StartsWith(@"\", StringComparison.Ordinal)))
                {
                    fullFilePath = Path;
                }
                else
                {
                    // Worked example: with the project at C:\Proj, style "A" and Path "\Out", the
                    // result is C:\Proj\Isometric\A\Out. Path must start with the separator
                    // because none is added between the style name and Path.
                    fullFilePath = String.Format(@"{0}\Isometric\{1}{2}", projectLocation, StyleName, Path);
                }
            }
            return fullFilePath;
        }

        /// <summary>
        /// Gets the Path of the ATR file for the specified ISO style. In case the .atr file is missing an empty file is created.
        /// </summary>
        /// <param name="isotype">Name of the ISO style</param>
        /// <param name="bCreateIfNotThere">if true then the force create the file if not there</param>
        /// <returns>path of the atr file. otherwise returns null.</returns>
        public static string GetATRFilePath(string isotype, bool bCreateIfNotThere)
        {
            if (string.IsNullOrEmpty(isotype))
            {
                return null;
            }

            string isoPath = GetIsoPath();
            string styleFolderPath = Path.Combine(isoPath, isotype);
            string atrFilePath = Path.Combine(styleFolderPath, isotype + ".atr");
            string atrForceFileName = Path.Combine(styleFolderPath, "Iso.atr");
            try
            {
                // A shared Iso.atr in the style folder takes precedence over the style-named
                // <isotype>.atr.
                if (File.Exists(atrForceFileName))
                {
                    atrFilePath = atrForceFileName;
                }

                if (!File.Exists(atrFilePath) & bCreateIfNotThere)
                {
                    // The file is created empty and closed at once so it is not held open. The
                    // path is returned whether or not creation succeeded.
                    FileStream fs = File.Create(atrFilePath);
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }
            catch
            {
                // Exception could get raised because of insufficient permission
                // Or if the user is in Citrix mode
            }
            return atrFilePath;
        }

        /// <summary>
        /// Gets the Path of the ISO file for the specified ISO style. 
        /// </summary>
        /// <param name="isotype">Name of the ISO style</param>
        /// <returns>path of the iso file. otherwise returns null if file does not exist.</returns>
        public static string GetIsoFilePath(string isotype)
        {
            if (string.IsNullOrEmpty(isotype))
            {
                return null;
            }

            string isoPath = GetIsoPath();
            if (string.IsNullOrEmpty(isoPath))
            {
                return null;
            }

            string[] dirs = Directory.GetDirectories(isoPath);
            foreach (string dir in dirs)
            {
                // Returns the style folder itself, not a file inside it. The match is
                // case-insensitive and the first match wins.
                if (string.Equals(Path.GetFileName(dir).ToUpper(), isotype.ToUpper()))
                {
                    return dir;
                }
            }
            return null;
        }

        /// <summary>
        /// This method handles the 2 cases and return a valid path based on the input path (read from .fls).
        /// 1. The path is complete: Starting with a drive letter, or UNC path
        /// 2. The path is relative: starting with \
        /// </summary>
        /// <param name="pathFromFLS">path read from the .fls file</param>
        /// <returns>full path of the file</returns>
        private static string ParseToGetFilePath(string pathFromFLS)
        {
            string fullFilePath = string.Empty;
            PlantProject plantProject = PlantInstance.PlantApplication.CurrentProject;
            if (plantProject != null)
            {
                string projectLocation = System.IO.Path.GetDirectoryName(plantProject.FileName);
                // Same three-way rule as GetFullFilePath: a path under the project, a UNC path, or
                // one without a leading backslash is kept as it is.
                if ((pathFromFLS.StartsWith(projectLocation, StringComparison.Ordinal)) || (pathFromFLS.StartsWith(@"\\", StringComparison.Ordinal)) || (!pathFromFLS.StartsWith(@"\", StringComparison.Ordinal)))
                {
                    fullFilePath = pathFromFLS;
                }
                else
                {
                    // The relative path here resolves against the project folder itself, not
                    // Isometric\style. With C:\Proj and "\Iso\x.pcf" the result is
                    // C:\Proj\Iso\x.pcf.
                    fullFilePath = projectLocation + pathFromFLS;
                }
            }
            return fullFilePath;
        }
    }

    /// <summary>
    /// Classs which stores the information about ISO style's row properties
    /// </summary>
    public class RowInfo
    {
        /// <summary>
        /// Name of the group to which the column belongs to
        /// </summary>
        public string GroupName
        {
            get;set;
        }

        /// <summary>
        /// Index to be displayed in the property grid. Used for recording order of the property
        /// </summary>
        public int DisplayIndex
        {
            get;set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RowInfo"/> class
        /// </summary>
        public RowInfo()
        {
            GroupName = null;
            // A value of -1 marks that no display order has been recorded for the row.
            DisplayIndex = -1;
        }
    }

    /// <summary>
    /// Class which stores the information about PropertyGroup and the list of columns in the group
    /// </summary>
    public class ColumnSchemeData
    {
        /// <summary>
        /// Name of the group to which the column belongs to
        /// </summary>
        public string GroupName
        {
            get;set;
        }

        /// <summary>
        /// Columns in the group
        /// </summary>
        public Collection<DataGridViewCheckBoxColumn> Columns
        {
            get;set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnSchemeData"/> class
        /// </summary>
        public ColumnSchemeData()
        {
            GroupName = string.Empty;
            // Columns stays null until a caller assigns a collection, so readers must check it
            // before enumerating.
            Columns = null;
        }
    }

    /// <summary>
    /// Class which stores the information about ISO style's column properties
    /// </summary>
    public class RecordedIsoColumnInfo
    {
        /// <summary>
        /// Name of the group to which the column belongs to
        /// </summary>
        public string GroupName
        {
            get;set;
        }

        /// <summary>
        /// Type of the Table i.e. Annotation, Symbol, Location, Area
        /// </summary>
        public TableType TableType
        {
            get;set;
        }

        /// <summary>
        /// Header text used for the column
        /// </summary>
        public string ColumnHeaderName
        {
            get;set;
        }

        /// <summary>
        /// LayoutOption i.e. where this annotation is to be placed. Used for anno settings.
        /// </summary>
        public LayoutOption TableLayout
        {
            get;set;
        }

        /// <summary>
        /// Alignment of the annotation. Used for anno settings.
        /// </summary>
        public string Alignment
        {
            get;set;
        }

        /// <summary>
        /// Whether the alignment of the annotation is specified
        /// </summary>
        public bool AlignmentSpecified
        {
            get;set;
        }

        /// <summary>
        /// Inlin Style Name applied on the placed symbol. Used for Symbol Settings
        /// </summary>
        public string StyleName
        {
            get;set;
        }

        /// <summary>
        /// Whether the Inline Style Name is specified. Used for Symbol Settings
        /// </summary>
        public bool StyleNameSpecified
        {
            get;set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordedIsoColumnInfo"/> class
        /// </summary>
        public RecordedIsoColumnInfo()
        {
            GroupName = null;
            TableType = TableType.Default;
            Alignment = null;
            ColumnHeaderName = null;
            // These defaults apply until a recorded setting overrides them. AlignmentSpecified and
            // StyleNameSpecified start false, so Alignment and StyleName count as unset.
            TableLayout = LayoutOption.MidBottomLeft;
            StyleName = null;
            AlignmentSpecified = false;
            StyleNameSpecified = false;
        }
    }

    /// <summary>
    /// Class to hold the dimension creation  related information for an anchor endpoint
    /// </summary>
    public class DimensionAnchorInfo
    {
        /// <summary>
        /// Name of the anchor endpoint
        /// i.e. PipeCenter
        /// </summary>
        public string Name
        {
            get; set;
        }

        /// <summary>
        /// Filter name associated with the endpoint. If the anchor endpoint is a static coord then 
        /// Filter would be HOLE_STATICCOORD, or if the endpoint is a weld then the filter would be WELD
        /// and for everything else the filter would correspond to the class value for that anchor end point
        /// </summary>
        public string Filter
        {
            get; set;
        }

        /// <summary>
        /// Flag which indicates whether the property should be set for dimensions
        /// </summary>
        public bool Enabled
        {
            get; set;
        }

        /// <summary>
        /// Type of endpoint i.e. left, right
        /// </summary>
        public IsoSettingsInteractor.DimensionOptionsUI EndPointType
        {
            get; set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DimensionAnchorInfo"/> class
        /// </summary>
        public DimensionAnchorInfo()
        {
        }
    }

    /// <summary>
    /// Response structure to hold if Global theme is turned ON
    /// </summary>
    public class GlobalThemeSettings
    {
        /// <summary>
        /// Indicates if the Global theme is on
        /// </summary>
        public bool IsThemeOn
        {
            get; set;
        }

        /// <summary>
        /// Indicates if the Global theme is OFF and If reporting should be ON
        /// </summary>
        public bool IsReportingOn
        {
            get; set;
        }

        /// <summary> 
        /// If theme is on, it may be desirable to scale it based upon options of the current style
        /// This memeber represents the non-uniform scale factor to scale theme symbols appropriately 
        /// so they fit properly on the given style size. 
        /// </summary>
        public double SymbolScale
        {
            get; set;
        }

        /// <summary>
        /// Indicates if the Global theme is OFF and If annotation should be ON
        /// </summary>
        public bool IsAnnotationOn
        {
            get; set;
        }

        /// <summary>
        /// Indicates if the Global theme is OFF and If dimensions should be ON
        /// </summary>
        public bool IsDimensionOn
        {
            get; set;
        }

        /// <summary>
        /// Indicates if the Global theme is OFF and If elbow/tee makeup should be ON
        /// </summary>
        public bool IsElbowTeeMakeupOn
        {
            get; set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalThemeSettings"/> class
        /// </summary>
        public GlobalThemeSettings()
        {
            IsThemeOn = false;
            IsReportingOn = false;
            IsAnnotationOn = false;
            IsDimensionOn = false;
            // NaN marks that no symbol scale has been computed. Test it with double.IsNaN, because
            // NaN never compares equal to itself.
            SymbolScale = double.NaN;
            IsElbowTeeMakeupOn = false;
        }
    }
}
