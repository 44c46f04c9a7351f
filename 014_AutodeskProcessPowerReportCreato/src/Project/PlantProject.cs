using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ReportCreatorUtils.Database;
using Autodesk.ProcessPower.ReportCreatorUtils.Resources;
using ReportCreatorUtilsStrings = Autodesk.ProcessPower.ReportCreatorUtils.Resources.ReportCreatorUtils;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Project
{
    /// <summary>
    /// Plant project definition.
    /// </summary>
    public sealed class PlantProject : IDisposable
    {
        /// <summary>Project part name for P&amp;ID.</summary>
        public const string PnId = "PnId";
        /// <summary>Project part name for Piping.</summary>
        public const string Piping = "Piping";
        /// <summary>Project part name for Isometric.</summary>
        public const string Iso = "Iso";
        /// <summary>Project part name for Orthographic.</summary>
        public const string Ortho = "Ortho";

        /// <summary>
        /// Main P&amp;ID database, opened once in the constructor; the Piping, Iso and Ortho
        /// databases are reached only through it as attached databases.
        /// </summary>
        private readonly PlantDatabase m_pidDatabase;
        private readonly string m_projectFilePath;
        private readonly XmlDocument m_xmlDoc;
        private readonly List<ProjectPart> m_projectParts;

        private const string ProjectNameXPath = "./ProjectName";
        private const string ProjectVersionXPath = "./ProjectVersion";
        private const string ProjectPartXPath = "./ProjectParts/ProjectPart";

        /// <summary>
        /// Create an instance of PlantProject class.
        /// </summary>
        /// <param name="xmlProjectFile">Project configuration file path.</param>
        /// <param name="siFunc">Sign-in function.</param>
        /// <exception cref="System.IO.FileNotFoundException">If the specified file does not exist.</exception>
        /// <exception cref="ReportCreatorUtilsException">If the project configuration file is invalid or does not contain at least one instance of Project Part element.</exception>
        public PlantProject(string xmlProjectFile, PlantDatabase.SignInFunc siFunc)
        {
            // FileNotFoundException passes through unchanged, while other IO, XML and XPath
            // failures are wrapped in ReportCreatorUtilsException with a matching error code.
            try
            {
                // The existence check comes first so that a missing file raises
                // FileNotFoundException and not a wrapped IOException.
                if (!File.Exists(xmlProjectFile))
                {
                    throw new FileNotFoundException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ReportCreatorUtilsStrings.FileNotFound, xmlProjectFile), xmlProjectFile);
                }

                m_projectFilePath = xmlProjectFile;

                m_xmlDoc = new XmlDocument();
                using (XmlTextReader txtReader = new XmlTextReader(xmlProjectFile))
                {
                    // A null resolver stops the reader from fetching external DTDs or entities
                    // named in the project file.
                    txtReader.XmlResolver = null;
                    m_xmlDoc.Load(txtReader);
                }

                if (m_xmlDoc.DocumentElement == null)
                {
                    string emsg = string.Format(System.Globalization.CultureInfo.CurrentCulture, ReportCreatorUtilsStrings.InvalidXmlFile, xmlProjectFile);
                    throw new ReportCreatorUtilsException(ErrorCode.XmlNodeNotFound, emsg);
                }

                // Parts are read only from ProjectParts/ProjectPart directly under the root
                // element; parts nested deeper are ignored.
                XmlNodeList nodeList = m_xmlDoc.DocumentElement.SelectNodes(ProjectPartXPath);
                if (nodeList == null || nodeList.Count < 1)
                {
                    string emsg = string.Format(System.Globalization.CultureInfo.CurrentCulture, ReportCreatorUtilsStrings.InvalidXmlFile, xmlProjectFile);
                    throw new ReportCreatorUtilsException(ErrorCode.NoValidXmlNodeFound, emsg);
                }

                m_projectParts = new List<ProjectPart>();
                foreach (XmlNode n in nodeList)
                {
                    // Each part element is resolved against the project file path, and parts that
                    // fail the IsValid check are skipped silently.
                    FileProjectItem fpi = new FileProjectItem(n, m_projectFilePath);
                    if (fpi.IsValid)
                    {
                        XmlNode nameNode = n.Attributes.GetNamedItem("name");
                        // The part name comes from the "name" attribute when present, otherwise
                        // from the file name, and this name is what GetProjectPart matches.
                        ProjectPart projPart = new ProjectPart(nameNode != null ? nameNode.InnerText : fpi.FileName, fpi.ResolvedFileName);
                        m_projectParts.Add(projPart);
                    }
                }

                // This second check is needed because every part element can be present yet
                // invalid, which would leave the list empty.
                if (m_projectParts.Count < 1)
                {
                    string emsg = string.Format(System.Globalization.CultureInfo.CurrentCulture, ReportCreatorUtilsStrings.InvalidXmlFile, xmlProjectFile);
                    throw new ReportCreatorUtilsException(ErrorCode.NoValidXmlNodeFound, emsg);
                }
            }
            catch (FileNotFoundException)
            {
                throw;
            }
            catch (IOException ioex)
            {
                throw new ReportCreatorUtilsException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ReportCreatorUtilsStrings.IOExceptionMessage, xmlProjectFile), ioex);
            }
            catch (XmlException xmlex)
            {
                string emsg = string.Format(System.Globalization.CultureInfo.CurrentCulture, ReportCreatorUtilsStrings.InvalidXmlFile, xmlProjectFile);
                throw new ReportCreatorUtilsException(ErrorCode.InvalidXmlFile, emsg, xmlex);
            }
            catch (XPathException xpatex)
            {
                string emsg = string.Format(System.Globalization.CultureInfo.CurrentCulture, ReportCreatorUtilsStrings.InvalidXmlFile, xmlProjectFile);
                throw new ReportCreatorUtilsException(ErrorCode.InvalidXPathExpression, emsg, xpatex);
            }

            // Parts other than PnId are passed as attached child databases, and the PnId part is
            // taken as the main one. Parts with no database file are left out, and
            // childDbFiles stays null when there is only one part.
            List<KeyValuePair<string, string>> childDbFiles = null;
            if (m_projectParts.Count > 1)
            {
                childDbFiles = new List<KeyValuePair<string, string>>();
                for (int i = 0; i < m_projectParts.Count; i++)
                {
                    ProjectPart p = m_projectParts[i];
                    string f = p.GetDatabaseFile();
                    if (!string.IsNullOrEmpty(f) && !p.Name.Equals(PnId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        KeyValuePair<string, string> childPair = new KeyValuePair<string, string>(p.Name, f);
                        childDbFiles.Add(childPair);
                    }
                }
            }

            // This runs outside the try block, so database open failures reach the caller without
            // being wrapped. If no part is named PnId, a null main database path is passed.
            m_pidDatabase = new PlantDatabase(GetDatabaseFile(PnId), childDbFiles, ProjectStandard, siFunc, this);
        }

        /// <summary>
        /// Database file path for the project part with name <paramref name="projectPartName"/>.
        /// </summary>
        /// <param name="projectPartName">Project part name.</param>
        /// <returns>Database file path.</returns>
        public string GetDatabaseFile(string projectPartName)
        {
            ProjectPart projPart = GetProjectPart(projectPartName);
            if (projPart == null)
            {
                return null;
            }

            return projPart.GetDatabaseFile();
        }

        /// <summary>
        /// PnId project part main database file path.
        /// </summary>
        public string GetDatabaseFile()
        {
            return GetDatabaseFile(PnId);
        }

        /// <summary>
        /// Drawings and drawing files for the project part with name <paramref name="projectPartName"/>.
        /// </summary>
        /// <param name="projectPartName">Project part name.</param>
        /// <returns>Drawings in <see cref="Autodesk.ProcessPower.ReportCreatorUtils.Project.DrawingsProjectItem"/>.</returns>
        public DrawingsProjectItem GetDrawings(string projectPartName)
        {
            ProjectPart projPart = GetProjectPart(projectPartName);
            if (projPart == null)
            {
                return null;
            }

            PlantDatabase plantD = PidDatabase;
            // A PnId part uses the main database, and any other part uses the database attached
            // under its name; an unknown name gives null.
            if (!projectPartName.Equals(PnId, StringComparison.InvariantCultureIgnoreCase))
            {
                plantD = plantD.GetAttachedPlantDatabase(projectPartName);
            }

            if (plantD == null)
            {
                return null;
            }

            PnPTable dwgTable = null;
            // When a drawings table is found, the drawings are built from that table; otherwise
            // the part's own listing is used.
            if (ProjectPart.GetDrawingsTableWithType(ref dwgTable, plantD))
            {
                return projPart.GetDrawings(dwgTable);
            }

            return projPart.GetDrawings();
        }

        /// <summary>
        /// Drawings and drawing files for the default project part (PnId).
        /// </summary>
        /// <returns>Drawings in <see cref="Autodesk.ProcessPower.ReportCreatorUtils.Project.DrawingsProjectItem"/>.</returns>
        public DrawingsProjectItem GetDrawings()
        {
            return GetDrawings(PnId);
        }

        /// <summary>
        /// Get a collection of <see cref="Autodesk.ProcessPower.ReportCreatorUtils.Project.DrawingFileProjectItem"/> for the given <paramref name="projectPartName"/> project part.
        /// </summary>
        /// <param name="projectPartName">Project part name.</param>
        /// <returns>Collection of <see cref="Autodesk.ProcessPower.ReportCreatorUtils.Project.DrawingFileProjectItem"/>.</returns>
        public Collection<DrawingFileProjectItem> GetDrawingsCol(string projectPartName)
        {
            // Nested folders are flattened depth first, so the result holds only drawing files. An
            // unknown part gives an empty collection, not null.
            Collection<DrawingFileProjectItem> children = new Collection<DrawingFileProjectItem>();
            DrawingsProjectItem dpi = GetDrawings(projectPartName);
            if (dpi != null)
            {
                foreach (ProjectItem pi in dpi.ChildItems)
                {
                    DrawingFileProjectItem dfpi = pi as DrawingFileProjectItem;
                    if (dfpi != null)
                    {
                        children.Add(dfpi);
                    }
                    else
                    {
                        FolderProjectItem fpi = pi as FolderProjectItem;
                        if (fpi != null)
                        {
                            CollectFolderChildren(fpi, ref children);
                        }
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Get a collection of <see cref="Autodesk.ProcessPower.ReportCreatorUtils.Project.DrawingFileProjectItem"/>s for all the project parts: PnId and Piping.
        /// </summary>
        /// <returns>Collection of <see cref="Autodesk.ProcessPower.ReportCreatorUtils.Project.DrawingFileProjectItem"/>.</returns>
        public Collection<DrawingFileProjectItem> GetAllDrawingsCol()
        {
            // PnId drawings come first, then Piping drawings. Iso and Ortho drawings are not
            // included.
            Collection<DrawingFileProjectItem> children = GetDrawingsCol(PnId);
            Collection<DrawingFileProjectItem> pipingChildren = GetDrawingsCol(Piping);

            foreach (DrawingFileProjectItem dfpi in pipingChildren)
            {
                children.Add(dfpi);
            }

            return children;
        }

        /// <summary>
        /// Get project report files(element) for the given <paramref name="projectPartName"/> project part.
        /// </summary>
        /// <param name="projectPartName">Project part name.</param>
        /// <returns>Project report files</returns>
        public Collection<ReportFileProjectItem> GetProjectReports(string projectPartName)
        {
            ProjectPart p = GetProjectPart(projectPartName);
            if (p == null)
            {
                return null;
            }

            return p.GetProjectReports();
        }

        /// <summary>
        /// Get project report files(element) for the default project part (PnId).
        /// </summary>
        /// <returns>Project report files</returns>
        public Collection<ReportFileProjectItem> GetProjectReports()
        {
            return GetProjectReports(PnId);
        }

        /// <summary>
        /// Get custom views defined for the default project part.
        /// </summary>
        /// <returns>Custom views</returns>
        public Collection<CustomViewItem> GetCustomViews()
        {
            return GetCustomViews(PnId);
        }

        /// <summary>
        /// Get custom views defined for the project project part <paramref name="projectPartName"/>.
        /// </summary>
        /// <param name="projectPartName">Project part name.</param>
        /// <returns>Custom views</returns>
        public Collection<CustomViewItem> GetCustomViews(string projectPartName)
        {
            ProjectPart p = GetProjectPart(projectPartName);
            if (p == null)
            {
                return null;
            }

            return p.GetCustomViews();
        }

        /// <summary>
        /// Get all project properties set in the P&amp;ID database.
        /// </summary>
        /// <returns>ProjectProperties</returns>
        /// <exception cref="System.InvalidOperationException">If the required database tables does not exist.</exception>
        /// <exception cref="System.Data.Common.DbException">If a database error occur.</exception>
        /// <exception cref="System.ArgumentException">If the tables have invalid columns.</exception>
        public ProjectProperties GetProjectProperties()
        {
            return new ProjectProperties(PidDatabase);
        }

        /// <summary>
        /// Get all properties for the drawing <paramref name="dwgId"/> in the P&amp;ID database.
        /// </summary>
        /// <param name="dwgId">Drawing ID whose properties are needed.</param>
        /// <returns>DrawingProperties object.</returns>
        public DrawingProperties GetDrawingProperties(string dwgId)
        {
            return new DrawingProperties(PidDatabase, dwgId);
        }

        /// <summary>
        /// Drawing(sheet) display name to be shown in revision chart.
        /// </summary>
        /// <param name="dwgProjectItem">Drawing file (sheet) project element.</param>
        /// <returns>Drawing display name.</returns>
        public string GetDrawingDisplayName(DrawingFileProjectItem dwgProjectItem)
        {
            // Display name rules: on 2009 or older projects the name is the Title; on newer ones
            // it is "PnID-Title" when PnID is set. For example, PnID "P-101" and Title "Feed" give
            // "P-101-Feed". If the result is empty, the file name without extension is used.
            DrawingProperties dwgProp = new DrawingProperties(PidDatabase, dwgProjectItem.Id);
            string dispName; 
            string dispTitle = dwgProp.GetPropertyValue("Title");
            if (Autodesk.ProcessPower.ProjectManager.PnPProjectUtils.IsProjectVersion2009OrOlder(Version))
            {
                dispName = dispTitle;
            }
            else
            {
                string pidNum = dwgProp.GetPropertyValue("PnID");
                // If the Title is empty but PnID is set, this produces a name ending in "-", which
                // is not empty, so the file name fallback does not apply.
                dispName = string.IsNullOrEmpty(pidNum) ? dispTitle : string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}-{1}", pidNum, dispTitle);
            }

            if (string.IsNullOrEmpty(dispName))
            {
                dispName = Path.GetFileNameWithoutExtension(dwgProjectItem.ResolvedFileName);
            }

            return dispName;
        }

        /// <summary>
        /// Get the standard type from a given project standard string.
        /// </summary>
        /// <param name="std">Standard string.</param>
        /// <returns>Standard type</returns>
        public static StandardType GetStandardTypeFromString(string std)
        {
            // The checks are case-insensitive prefix checks in this fixed order, and anything
            // unmatched is Unknown. A null std throws NullReferenceException.
            if (std.StartsWith("ePIP_", StringComparison.InvariantCultureIgnoreCase))
            {
                return StandardType.PIP;
            }
            else if (std.StartsWith("eDIN_", StringComparison.InvariantCultureIgnoreCase))
            {
                return StandardType.DIN;
            }
            else if (std.StartsWith("eISO_", StringComparison.InvariantCultureIgnoreCase))
            {
                return StandardType.ISO;
            }
            else if (std.StartsWith("eISA_", StringComparison.InvariantCultureIgnoreCase))
            {
                return StandardType.ISA;
            }
            else if (std.StartsWith("eJIS_", StringComparison.InvariantCultureIgnoreCase))
            {
                return StandardType.JIS;
            }

            return StandardType.Unknown;
        }

        /// <summary>
        /// Get the PnID project part database object.
        /// </summary>
        public PlantDatabase PidDatabase
        {
            get { return m_pidDatabase; }
        }

        /// <summary>
        /// Get the Piping project part database object.
        /// </summary>
        public PlantDatabase PipingDatabase
        {
            // The Iso and Ortho properties below follow the same rule: null when the part is not
            // attached.
            get { return (m_pidDatabase != null ?  m_pidDatabase.GetAttachedPlantDatabase(Piping) : null); }
        }

        /// <summary>
        /// Get the Isometrics project part database object.
        /// </summary>
        public PlantDatabase IsoDatabase
        {
            get { return (m_pidDatabase != null ? m_pidDatabase.GetAttachedPlantDatabase(Iso) : null); }
        }

        /// <summary>
        /// Get the Orthographic project part database object.
        /// </summary>
        public PlantDatabase OrthoDatabase
        {
            get { return (m_pidDatabase != null ? m_pidDatabase.GetAttachedPlantDatabase(Ortho) : null); }
        }

        /// <summary>
        /// Get the path of the PnP project configuration file.
        /// </summary>
        public string FilePath
        {
            get { return m_projectFilePath; }
        }

        /// <summary>
        /// Project name.
        /// </summary>
        public string Name
        {
            // Name and Version re-run the XPath query on every access; a missing node gives an
            // empty string.
            get { return GetXmlNodeInnerText(ProjectNameXPath, 0); }
        }

        /// <summary>
        /// Project description.
        /// </summary>
        public string Description
        {
            get
            {
                ProjectPart p = GetProjectPart(PnId);
                if (p == null)
                {
                    return string.Empty;
                }

                return p.ProjectDescription;
            }
        }

        /// <summary>
        /// Project version.
        /// </summary>
        /// <seealso cref="VersionAsNumber"/>
        public string Version
        {
            get { return GetXmlNodeInnerText(ProjectVersionXPath, 0); }
        }

        /// <summary>
        /// Get the project version as a number.
        /// </summary>
        /// <seealso cref="Version"/>
        /// <value>null if the value cannot be converted to a numeric value
        /// </value>
        public int? VersionAsNumber
        {
            get
            {
                int intVersion;
                // An empty or non-integer version gives null. For example, "2009" gives 2009 and
                // "7.0" gives null.
                if (Int32.TryParse(Version, out intVersion))
                {
                    return intVersion;
                }

                return null;
            }
        }

        /// <summary>
        /// Get the number of project parts contained in the PnP project configuration file.
        /// </summary>
        public int ProjectPartsCount
        {
            get { return m_projectParts.Count; }
        }

        /// <summary>
        /// Project standard type.
        /// </summary>
        public StandardType ProjectStandard
        {
            get
            {
                ProjectPart p = GetProjectPart(PnId);
                if (p != null)
                {
                    return p.ProjectStandard;
                }

                return StandardType.Unknown;
            }
        }

        /// <summary>
        /// Matching is case-insensitive and returns the first match, so a duplicate part name after
        /// the first is never reachable by name.
        /// </summary>
        private ProjectPart GetProjectPart(string name)
        {
            foreach (ProjectPart p in m_projectParts)
            {
                if (p.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return p;
                }
            }

            return null;
        }

        private string GetXmlNodeInnerText(string xPath, int nodeIndex)
        {
            if (m_xmlDoc.DocumentElement != null)
            {
                XmlNodeList nodeList = m_xmlDoc.DocumentElement.SelectNodes(xPath);

                if (nodeList != null && nodeIndex >= 0 && nodeIndex < nodeList.Count)
                {
                    return nodeList[nodeIndex].InnerText;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Recurses into nested folders. The ref is not needed because only the collection's
        /// contents are changed.
        /// </summary>
        private static void CollectFolderChildren(FolderProjectItem folderItem, ref Collection<DrawingFileProjectItem> children)
        {
            if (folderItem != null)
            {
                foreach (ProjectItem pi in folderItem.ChildItems)
                {
                    DrawingFileProjectItem dfpi = pi as DrawingFileProjectItem;
                    if (dfpi != null)
                    {
                        children.Add(dfpi);
                    }
                    else
                    {
                        FolderProjectItem fpi = pi as FolderProjectItem;
                        if (fpi != null)
                        {
                            CollectFolderChildren(fpi, ref children);
                        }
                    }
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose resources.
        /// </summary>
        public void Dispose()
        {
            // Releases nothing; it only suppresses finalization. The databases are not closed
            // here.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
