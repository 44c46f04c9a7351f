/*
 * Upgrades a Plant project from the version matched by IsApplicable to the 2012 layout. The
 * migration framework calls it in stages. GetAffectedFiles lists the files to upgrade.
 * MigratePartXml moves drawing, folder and misc-file data from each part's project XML into that
 * part's data cache tables. MigrateDatabase adds or retags columns, tables and picklists in the
 * Piping and Ortho caches. MigrateProjectDrawing upgrades 3D drawings. Both database stages
 * collect a bUpdated flag and commit through AcceptChanges once at the end, so a step that writes
 * nothing to the cache never forces a commit.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Collections.Specialized;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.ProjectManager.Migration;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dProjectParts;

namespace Autodesk.ProcessPower.Migration
{
    using PnPProjectManager = Autodesk.ProcessPower.ProjectManager;

    /// <summary>
    /// Migration step for 2011-era projects; each override below answers one stage of the
    /// MigrationAdapter contract, and the private helpers do the per-table and per-node work.
    /// </summary>
    class Migrate2011to2012 : MigrationAdapter
    {
        public Migrate2011to2012()
        {
        }

        /// <summary>
        /// Accepts only the one source version string held in VERSION_4; every other version string
        /// makes this migration inapplicable.
        /// </summary>
        public override bool IsApplicable(string ver)
        {
            bool res = false;
            // Ordinal comparison, so the version text must match exactly, including case; a null
            // ver simply compares unequal rather than throwing.
            if (string.Compare(PnPProjectManager.Migration.PnPProjectMigrationHelper.VERSION_4, ver, StringComparison.Ordinal) == 0)
                res = true;
            return res;
        }

        /// <summary>
        /// Builds the ordered list of files the migration touches for every project part, adding
        /// entries to missingOptionalFiles through the drawing resolver where appropriate.
        /// </summary>
        public override StringCollection GetAffectedFiles(PlantProject prj, System.Collections.Specialized.StringCollection missingOptionalFiles)
        {
            StringCollection items = new StringCollection();
            foreach (Project p in prj.ProjectParts)
            {
                //Make sure to add xml documents first
                if (!String.IsNullOrEmpty(p.ProjectXmlFile))
                    items.Add(p.ProjectXmlFile);
                if (!String.IsNullOrEmpty(p.DataCacheFile))
                    items.Add(p.DataCacheFile);

                // P&ID parts also contribute their symbol and style cache, which is added without
                // a null or empty check, followed by their drawings; Piping parts contribute
                // drawings only, and any other part type contributes just its XML and data cache.
                if (p is PnIdProject)
                {
                    items.Add(p.SymbolAndStyleCacheFile);
                    UnknownMigrationVersions.GetResolvedDrawingFiles(items, missingOptionalFiles, p);
                }
                else if (p is PipingProject)
                {
                    UnknownMigrationVersions.GetResolvedDrawingFiles(items, missingOptionalFiles, p);
                }
            }
            return items;
        }
        /// <summary>
        /// No drawing editor is needed because MigrateProjectDrawing works on Database objects
        /// passed in by the caller.
        /// </summary>
        public override bool IsDrawingEditorRequired()
        {
            return false;
        }
        /// <summary>
        /// Runs the schema upgrades for the part's data cache file; strFileName is not used, and
        /// the method reports true even when nothing changed.
        /// </summary>
        public override bool MigrateDatabase(string strFileName, PnPProjectManager.Project prj)
        {
            bool bUpdated = false;

            if (prj is PipingProject)
            {
                if (MigratePipingDCF(prj))
                    bUpdated = true;
            }

            // Checked independently of the Piping test, so a part matching both types would get
            // both upgrades before the single commit below.
            if (prj is OrthoProject)
            {
                if (MigrateOrthoDCF(prj))
                    bUpdated = true;
            }

            // One AcceptChanges covers every change made by the helpers above; if neither helper
            // reports an update, the cache is left uncommitted.
            if (bUpdated)
                prj.DataLinksManager.GetPnPDatabase().AcceptChanges();

            // Always true: failures inside the helpers surface as exceptions rather than as a
            // false result.
            return true;
        }
        /// <summary>
        /// Moves per-part data out of the project XML. The Misc cache must exist before the
        /// database checks below, because MigrateFilesAndFolders writes through DataLinksManager.
        /// </summary>
        public override bool MigratePartXml(string strFileName, PnPProjectManager.Project resPrj)
        {
            bool bUpdated = false;

            // A Misc part may not have a data cache yet; CreateMiscDCF makes one, and a newly
            // created cache counts as a change needing commit.
            if (resPrj is MiscProject)
            {
                if (CreateMiscDCF(resPrj))
                    bUpdated = true;
            }

            // Without a data cache database there is nowhere to store drawings and folders, so the
            // XML stage stops here with false.
            if ((resPrj == null) || (resPrj.DataLinksManager == null) || (resPrj.DataLinksManager.GetPnPDatabase() == null))
                return false;

            // Folder rows, drawing paths and drawing properties are written into the cache and
            // then committed together below.
            if (MigrateFilesAndFolders(resPrj))
                bUpdated = true;

            if (bUpdated)
                resPrj.DataLinksManager.GetPnPDatabase().AcceptChanges();

            // For P&ID parts the old SubstitutionPalettes.xml is deleted if present; any I/O error
            // is swallowed so the migration continues.
            if (resPrj is PnIdProject)
            {
                try
                {
                    string fileName = System.IO.Path.Combine(resPrj.ProjectDirectory, "SubstitutionPalettes.xml");
                    if (File.Exists(fileName))
                        File.Delete(fileName);
                }
                catch
                {
                }
            }

            // Piping parts also have their iso styles processed for the "2012" target after the
            // cache has been committed.
            if (resPrj is PipingProject)
            {
                MigrateIsoStyles migr = new MigrateIsoStyles((PipingProject)resPrj);
                migr.ProcessIsoStyles("2012");
            }

            return true;
        }
        /// <summary>
        /// Only Piping parts need drawing conversion; a null project or any other part type reports
        /// success without touching the drawing, and pss is not used.
        /// </summary>
        public override bool MigrateProjectDrawing(Database target, Database pss, PnPProjectManager.Project prj)
        {
            if (prj == null)
                return true;

            bool res = true;
            // The result of Migrate3DDwg becomes the stage result, so a failed 3D conversion is
            // reported to the framework as false.
            if (prj is PipingProject)
                res = PnPInternalUtils.Utils.Migrate3DDwg(target);

            return res;
        }
        /// <summary>
        /// Style drawings and other files need no changes for this version step, so both stages
        /// report success immediately.
        /// </summary>
        public override bool MigrateProjectStylesDrawing(Database targetPss, Database sourcePss, PnPProjectManager.Project prj)
        {
            return true;
        }
        public override bool MigrateOther(string strFileName, PlantProject prj)
        {
            return true;
        }


        /// <summary>
        /// Creates Misc.dcf for a Misc part that lacks a cache, copying connection parameters from
        /// a sibling part's cache. Returns false when a cache file already exists, true after
        /// creating one.
        /// </summary>
        private bool CreateMiscDCF(PnPProjectManager.Project prj)
        {
            String strFileName = prj.DataCacheFile;
            String strPrjPath = prj.ProjectDirectory;
            // An existing cache file means this part was already set up, so nothing is created and
            // the caller sees no update.
            if (!String.IsNullOrEmpty(strFileName) && File.Exists(strFileName))
                return false;

            // The new cache always lives in the part's own project directory under the fixed name
            // Misc.dcf.
            strFileName = Path.Combine(strPrjPath, "Misc.dcf");

            PlantProject plantPrj = prj.OwnerPlantProject;
            if (plantPrj == null)
                throw new NullReferenceException(LocalResources.IDS_ERR_NO_PROJECT);

            // The P&ID part's cache is preferred as the template; the Piping part is the fallback,
            // and with neither present the method throws.
            PnPProjectManager.Project containerPrj = plantPrj.ProjectParts["PnId"];
            if (containerPrj == null)
                containerPrj = plantPrj.ProjectParts["Piping"];

            if (containerPrj == null)
                throw new NullReferenceException(LocalResources.IDS_ERR_NO_PROJECT);

            string strContainerDCF = containerPrj.DataCacheFile;

            // The template cache must exist on disk, since its creation parameters are read from
            // it; otherwise FileNotFoundException carries its path.
            if (!File.Exists(strContainerDCF))
            {
                String.Format(LocalResources.IDS_FILE_NOT_FOUND, strContainerDCF);
                throw new FileNotFoundException(strContainerDCF);
            }

            // Parameters are inherited from the container cache, then adjusted for this project
            // directory and the "Misc" part name before the manager is created.
            PnPDatabaseLink link = SqlDatabaseHelpers.InheritCachePartCreationParameters(strContainerDCF, strPrjPath);
            link = SqlDatabaseHelpers.AdjustCachePartsCreationParameters(link, strPrjPath, "Misc");

            DataLinksManager dlMgr = plantPrj.DataLinksManagers[strFileName];
            dlMgr = DataLinksManager.Create(strFileName, link);
            if (dlMgr == null)
                throw new NullReferenceException();

            // The link definition is written only if DataLinksManager.Create did not already
            // produce the file, so an existing file is never overwritten here.
            if (!File.Exists(strFileName))
            {
                link.ToXmlFile(strFileName, true);
            }

            bool res = true;
            // Registering the manager under the new file name lets later lookups by that path find
            // it; the part is then pointed at the file, saved and reloaded so its DataLinksManager
            // reflects the new cache.
            plantPrj.DataLinksManagers.Add(strFileName, dlMgr);

            prj.DataCacheFile = strFileName;
            prj.Save();
            prj.Reload();

            return res;
        }

        /// <summary>
        /// Walks the part's PnPDrawingFiles XML tree and copies its content into the data cache:
        /// folders become PnPDrawings rows, files update their drawing items and properties, and
        /// misc items are added to a Misc part. Returns true if anything was written.
        /// </summary>
        private bool MigrateFilesAndFolders(PnPProjectManager.Project prj)
        {
            bool bUpdated = false;

            if (prj.CreateAutoGenPropertiesTable())
                bUpdated = true;

            if (prj.CreateDrawingCustomPropertiesTable())
                bUpdated = true;

            // All folder rows go into the PnPDrawings table, which is fetched once and shared with
            // every CreateFolderInDcf call.
            PnPTable tblDrawings = prj.DataLinksManager.GetPnPDatabase().Tables["PnPDrawings"];
            List<XmlNode> nodes = new List<XmlNode>();
            // With no PnPDrawingFiles node, the queue starts empty, the loop never runs, and only
            // the two table-creation calls above can report an update.
            XmlNode rootFolder = prj.ProjectXmlDocument.SelectSingleNode("/Project/PnPDrawingFiles");
            if (rootFolder != null)
                nodes.Add(rootFolder);

            // Breadth-first walk: nodes acts as a queue, each Folder found is appended and
            // processed in a later pass, and the head is removed after all its children are
            // handled.
            while (nodes.Count > 0)
            {
                // The parent's id attribute links each child to its folder; on the root node it is
                // normally absent, which yields an empty string.
                XmlNode parentNode = nodes[0];
                foreach (XmlNode n in parentNode.ChildNodes)
                {
                    // Names compare case-insensitively; child nodes other than Folder, File and
                    // MiscItem, such as comments or text, are skipped.
                    if (String.Compare(n.Name, "Folder", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        bUpdated = true;
                        nodes.Add(n);
                        CreateFolderInDcf(prj, n, parentNode, tblDrawings);
                    }
                    else if (String.Compare(n.Name, "File", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The id is taken from the XML and reused below for autogen and custom
                        // properties even when no matching drawing item is found.
                        string strId = PnPProjectUtils.GetXmlAttributeValue(n, "id");
                        PnPProjectDrawing item = prj.GetProjectItem(strId) as PnPProjectDrawing;
                        if (item != null)
                        {
                            bUpdated = true;

                            // Files directly under the root have an empty parent id and keep their
                            // current parent; only files inside a folder are re-parented.
                            string strParentId = ((XmlElement)parentNode).GetAttribute("id");
                            if (!String.IsNullOrEmpty(strParentId))
                                prj.DataLinksManager.SetItemParent(item.Id, strParentId);

                            item.Title = n.SelectSingleNode("@Title") != null ? n.SelectSingleNode("@Title").InnerText : String.Empty;
                            string fileName = ((XmlElement)n).GetAttribute("fileName");
                            string relFileName = ((XmlElement)n).GetAttribute("relativeFileName");
                            string uncFileName = ((XmlElement)n).GetAttribute("uncFileName");

                            // Isometric drawings move into the new folder layout, and the
                            // rewritten paths are also written back into the project XML.
                            if (prj is IsoProject)
                            {
                                // Order matters. For example, C:\P\ISOGEN\Drawings\a.dwg first
                                // becomes C:\P\Isometric\Migrated Legacy Isos\Drawings\a.dwg, and
                                // the second replace turns that into ...\Migrated Legacy
                                // Isos\ProdIsos\Drawings\a.dwg.
                                fileName = Replace(fileName, @"\ISOGEN\", @"\Isometric\Migrated Legacy Isos\", StringComparison.CurrentCultureIgnoreCase);
                                fileName = Replace(fileName, @"\Drawings\", @"\ProdIsos\Drawings\", StringComparison.CurrentCultureIgnoreCase);
                                // The relative pattern has no leading backslash, so it matches a
                                // relative path that begins with ISOGEN\.
                                relFileName = Replace(relFileName, @"ISOGEN\", @"Isometric\Migrated Legacy Isos\", StringComparison.CurrentCultureIgnoreCase);
                                relFileName = Replace(relFileName, @"\Drawings\", @"\ProdIsos\Drawings\", StringComparison.CurrentCultureIgnoreCase);
                                PnPProjectUtils.SetXmlAttributeValue(prj.ProjectXmlDocument, n, "fileName", fileName);
                                PnPProjectUtils.SetXmlAttributeValue(prj.ProjectXmlDocument, n, "relativeFileName", relFileName);
                                
                            }

                            // If the solver can normalise the absolute path, its computed relative
                            // path replaces the one read from XML; otherwise the XML value is
                            // kept.
                            FileRelativePathSolver fileSolver = new FileRelativePathSolver(prj.ProjectDirectory, relFileName);
                            if (fileSolver.Normalize(fileName))
                                relFileName = fileSolver.RelativePath;

                            item.AbsoluteFileName = fileName;
                            item.RelativeFileName = relFileName;
                            item.UniversalFileName = uncFileName;
                            // Writes the updated title and all three file names back through the
                            // project so the drawing row in the cache reflects them.
                            prj.UpdateProjectDrawing(item, true);
                        }

                        // Autogen property nodes are converted by the project's own parser and
                        // stored as one list per drawing id; a File node without them leaves that
                        // drawing's autogen properties untouched.
                        XmlNodeList drwAutogenProps = n.SelectNodes("DrawingAutogen/DrawingAutogenItem");
                        if (drwAutogenProps != null && drwAutogenProps.Count > 0)
                        {
                            System.Collections.Generic.List<AutogenProperty> properties = new System.Collections.Generic.List<AutogenProperty>();
                            foreach (XmlNode propNode in drwAutogenProps)
                            {
                                AutogenProperty prop = prj.XmlNodeToAutogenProperty(propNode);
                                properties.Add(prop);
                            }

                            prj.SetDrawingAutogenProperties(strId, properties);
                            bUpdated = true;
                        }

                        // Custom properties follow the same pattern as autogen ones but are parsed
                        // locally by XmlNodeToDrawingCustomProperty.
                        XmlNodeList drwCompProps = n.SelectNodes("DrawingCustomProperties/DrawingCustomProperty");
                        if (drwCompProps != null && drwCompProps.Count > 0)
                        {
                            System.Collections.Generic.List<DrawingCustomProperty> properties = new System.Collections.Generic.List<DrawingCustomProperty>();
                            foreach (XmlNode propNode in drwCompProps)
                            {
                                DrawingCustomProperty prop = XmlNodeToDrawingCustomProperty(propNode);
                                properties.Add(prop);
                            }

                            prj.SetDrawingCustomProperties(strId, properties);
                            bUpdated = true;
                        }
                    }
                    else if (String.Compare(n.Name, "MiscItem", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        bUpdated = true;
                        // The cast assumes MiscItem nodes occur only in a Misc part's XML; in any
                        // other part type it would throw InvalidCastException.
                        MiscProject mPrj = (MiscProject)prj;
                        bool bDuplicate = false;

                        string strParentId = ((XmlElement)parentNode).GetAttribute("id");
                        string relFileName = ((XmlElement)n).GetAttribute("relativeFileName");
                        // The absolute name is resolved from the node against the project
                        // directory, while the relative name is passed as stored; bDuplicate is
                        // set by AddPnPMiscFile and not inspected here.
                        string filename = FileHelper.ResolveFileName(prj.ProjectDirectory, n);
                        mPrj.AddPnPMiscFile(filename, strParentId, relFileName, ref bDuplicate);
                    }
                }
                // Dequeue only after the children are processed, so folders appended during this
                // pass stay queued behind the current node.
                nodes.RemoveAt(0);
            }

            return bUpdated;
        }

        /// <summary>
        /// Replaces every non-overlapping occurrence of oldValue using the given comparison, which
        /// String.Replace could not do case-insensitively. oldValue must be non-empty, because an
        /// empty match never advances index.
        /// </summary>
        private string Replace(string str, string oldValue, string newValue, StringComparison comparison)
        {
            StringBuilder sb = new StringBuilder();

            int previousIndex = 0;
            // With no match, the loop is skipped and the whole input is copied unchanged by the
            // final Append.
            int index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(str.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                // Skips past the matched text. For example, with "C:\P\ISOGEN\a" and oldValue
                // "\ISOGEN\" found at 4, index becomes 12, so the next search and the trailing
                // copy start at "a".
                index += oldValue.Length;

                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }
            // Copies whatever follows the last match, or the whole string when nothing matched.
            sb.Append(str.Substring(previousIndex));

            return sb.ToString();
        }

        /// <summary>
        /// Reads propName, propValue and description attributes; any missing attribute becomes an
        /// empty string rather than null.
        /// </summary>
        private DrawingCustomProperty XmlNodeToDrawingCustomProperty(XmlNode node)
        {
            DrawingCustomProperty prop = new DrawingCustomProperty();

            prop.Name = node.SelectSingleNode("@propName") != null ? node.SelectSingleNode("@propName").InnerText : String.Empty;
            prop.Value = node.SelectSingleNode("@propValue") != null ? node.SelectSingleNode("@propValue").InnerText : String.Empty;
            prop.Description = node.SelectSingleNode("@description") != null ? node.SelectSingleNode("@description").InnerText : String.Empty;
            return prop;
        }

        /// <summary>
        /// Adds one FOLDER row to the drawings table for folder node n under parent pn, storing its
        /// directory paths and its template-file settings.
        /// </summary>
        private void CreateFolderInDcf(PnPProjectManager.Project prj, XmlNode n, XmlNode pn, PnPTable tbl)
        {
            PnPRow row = tbl.NewRow();
            // The folder keeps its XML id as its row guid, which is how File nodes inside it find
            // their parent through SetItemParent.
            row["PnPDrawingGuid"] = ((XmlElement)n).GetAttribute("id");
            row["PnPParentGuid"] = ((XmlElement)pn).GetAttribute("id");
            row["PnPType"] = "FOLDER";
            row["Dwg Name"] = ((XmlElement)n).GetAttribute("name");

            row["PnPUnc"] = ((XmlElement)n).GetAttribute("uncDirectoryName");

            string strAbsolute = ((XmlElement)n).GetAttribute("directoryName");

            string strRelative = ((XmlElement)n).GetAttribute("relativeDirectoryName");
            // Same normalisation rule as for files: a relative directory recomputed from the
            // absolute one wins over the stored value.
            DirectoryRelativePathSolver dirSolver = new DirectoryRelativePathSolver(prj.ProjectDirectory, strRelative);
            if (dirSolver.Normalize(strAbsolute))
                strRelative = dirSolver.RelativePath;

            row["Path"] = strAbsolute;
            row["PnPRelativePath"] = strRelative;

            // Missing or unparsable text leaves val false; TryParse accepts "true" or "True" but
            // not "1".
            string strVal = ((XmlElement)n).GetAttribute("PromptForTemplate");
            bool val = false;
            Boolean.TryParse(strVal, out val);
            row["PnPPromptForTemplate"] = val;
            row["PnPTemplateFileUnc"] = ((XmlElement)n).GetAttribute("uncFileName");

            // The template file paths reuse the same locals and go through the file solver, not
            // the directory solver.
            strAbsolute = ((XmlElement)n).GetAttribute("fileName");
            strRelative = ((XmlElement)n).GetAttribute("relativeFileName");
            FileRelativePathSolver fileSolver = new FileRelativePathSolver(prj.ProjectDirectory, strRelative);
            if (fileSolver.Normalize(strAbsolute))
                strRelative = fileSolver.RelativePath;

            row["PnPTemplateFile"] = strAbsolute;
            row["PnPTemplateFileRelative"] = strRelative;

            // The row is only added to the in-memory table; the caller's AcceptChanges commits it.
            tbl.Rows.Add(row);
        }

        /// <summary>
        /// Adds a Guid column to the Ortho part's 2D drawing moniker table and fills it by matching
        /// each stored drawing name against the Piping part's drawings.
        /// </summary>
        private static bool MigrateOrthoDCF(PnPProjectManager.Project resPrj)
        {
            bool bUpdated = false;
            PnPDatabase prjDb = resPrj.DataLinksManager.GetPnPDatabase();
            if (prjDb == null)
                return false;

            PnPTable dwg2dTable;
            if (TryGetTable(out dwg2dTable, prjDb, "PnPDwg2d_Moniker"))
            {
                string guidColumn = "Guid";
                // Rows are filled only when the column is newly added, so a table that already has
                // Guid is left untouched; a length of 40 is used for the guid text.
                if (SafeAddColumn(dwg2dTable, guidColumn, typeof(string), 40))
                {
                    bUpdated = true;
                    // Without a Piping part the new column stays empty, but the change is still
                    // reported so the schema change is committed.
                    Autodesk.ProcessPower.ProjectManager.Project prjPiping = resPrj.OwnerPlantProject.ProjectParts["Piping"];
                    if (prjPiping != null)
                    {
                        foreach (PnPRow row in dwg2dTable.Select())
                        {
                            // Rows with an empty Value cannot be matched and keep an empty Guid.
                            string value = (string)row["Value"];
                            if(string.IsNullOrEmpty(value))
                                continue;

                            // Matching tries the full file name first, then the name without
                            // extension, so "Area1.dwg" falls back to a drawing named "Area1";
                            // unmatched rows stay empty.
                            PnPProjectDrawing dwg = prjPiping.GetDwgFileByName(value);
                            if (dwg == null)
                                dwg = prjPiping.GetDwgByName(Path.GetFileNameWithoutExtension(value));

                            if (dwg != null)
                                row[guidColumn] = dwg.Guid;
                        }
                    }
                }
            }

            return bUpdated;
        }

        /// <summary>
        /// Applies the schema additions for Piping caches: new tracing, insulation, spool and unit
        /// columns, picklist bindings, weld numbers, structure columns, two new tables, the default
        /// picklists, and a valid units type. Tables absent from the cache are skipped.
        /// </summary>
        private static bool MigratePipingDCF(PnPProjectManager.Project resPrj)
        {
            bool bUpdated = false;
            PnPDatabase prjDb = resPrj.DataLinksManager.GetPnPDatabase();

            // Several blocks mark the cache updated just because the table exists, even if every
            // attribute already had the target value.
            if (prjDb.Tables.Contains("EngineeringItems"))
            {
                bUpdated = true;
                SafeSetColumnAttribute(
                    prjDb.Tables["EngineeringItems"],
                    "ContentIsoSymbolDefinition",
                    "ISHIDDEN",
                    "FALSE");
            }

            if (prjDb.Tables.Contains("PipeRunComponent"))
            {
                PnPTable piperuncomptable = prjDb.Tables["PipeRunComponent"];
                // Each column's attributes are set only when SafeAddColumn reports that it added
                // the column, so existing columns keep their current settings.
                if (SafeAddColumn(piperuncomptable, "TracingType", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    bUpdated = true;
                    SafeSetColumnAttribute(piperuncomptable, "TracingType", "VALUE", "");
                    SafeSetColumnAttribute(piperuncomptable, "TracingType", "PICKLISTNAME", "TracingTypes");
                    SafeSetColumnAttribute(piperuncomptable, "TracingType", "PICKLISTTYPE", "Regular");
                    SafeSetColumnAttribute(piperuncomptable, "TracingType", "TYPE", "PnPPickListType");
                    SafeSetColumnAttribute(piperuncomptable, "TracingType", "ISREMOVABLE", "FALSE");
                }
                if (SafeAddColumn(piperuncomptable, "TracingSpec", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    bUpdated = true;
                    SafeSetColumnAttribute(piperuncomptable, "TracingSpec", "ISREMOVABLE", "FALSE");
                }
                if (SafeAddColumn(piperuncomptable, "InsulationSpec", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    bUpdated = true;
                    SafeSetColumnAttribute(piperuncomptable, "InsulationSpec", "ISREMOVABLE", "FALSE");
                }
                if (SafeAddColumn(piperuncomptable, "SpoolNumber", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    bUpdated = true;
                    SafeSetColumnAttribute(piperuncomptable, "SpoolNumber", "ISREMOVABLE", "FALSE");
                }
                if (SafeAddColumn(piperuncomptable, "Unit", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    bUpdated = true;
                    SafeSetColumnAttribute(piperuncomptable, "Unit", "ISREMOVABLE", "FALSE");
                }
            }

            // The three existing insulation and service columns are bound to their picklists
            // unconditionally, before the new columns are added below.
            if (prjDb.Tables.Contains("Fasteners"))
            {
                PnPTable fastenerTable = prjDb.Tables["Fasteners"];
                bUpdated = true;
                SafeSetColumnAttribute(fastenerTable, "InsulationThickness", "VALUE", "");
                SafeSetColumnAttribute(fastenerTable, "InsulationThickness", "PICKLISTNAME", "InsulationThicknesses");
                SafeSetColumnAttribute(fastenerTable, "InsulationThickness", "PICKLISTTYPE", "Regular");
                SafeSetColumnAttribute(fastenerTable, "InsulationThickness", "TYPE", "PnPPickListType");

                SafeSetColumnAttribute(fastenerTable, "InsulationType", "VALUE", "");
                SafeSetColumnAttribute(fastenerTable, "InsulationType", "PICKLISTNAME", "InsulationTypes");
                SafeSetColumnAttribute(fastenerTable, "InsulationType", "PICKLISTTYPE", "Regular");
                SafeSetColumnAttribute(fastenerTable, "InsulationType", "TYPE", "PnPPickListType");

                SafeSetColumnAttribute(fastenerTable, "Service", "VALUE", "");
                SafeSetColumnAttribute(fastenerTable, "Service", "PICKLISTNAME", "Services");
                SafeSetColumnAttribute(fastenerTable, "Service", "PICKLISTTYPE", "Regular");
                SafeSetColumnAttribute(fastenerTable, "Service", "TYPE", "PnPPickListType");

                if (SafeAddColumn(fastenerTable, "TracingType", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    bUpdated = true;
                    SafeSetColumnAttribute(fastenerTable, "TracingType", "VALUE", "");
                    SafeSetColumnAttribute(fastenerTable, "TracingType", "PICKLISTNAME", "TracingTypes");
                    SafeSetColumnAttribute(fastenerTable, "TracingType", "PICKLISTTYPE", "Regular");
                    SafeSetColumnAttribute(fastenerTable, "TracingType", "TYPE", "PnPPickListType");
                    SafeSetColumnAttribute(fastenerTable, "TracingType", "ISREMOVABLE", "FALSE");
                }
                if (SafeAddColumn(fastenerTable, "TracingSpec", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    bUpdated = true;
                    SafeSetColumnAttribute(fastenerTable, "TracingSpec", "VALUE", "");
                    SafeSetColumnAttribute(fastenerTable, "TracingSpec", "ISREMOVABLE", "FALSE");
                }
                if (SafeAddColumn(fastenerTable, "InsulationSpec", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    bUpdated = true;
                    SafeSetColumnAttribute(fastenerTable, "InsulationSpec", "VALUE", "");
                    SafeSetColumnAttribute(fastenerTable, "InsulationSpec", "ISREMOVABLE", "FALSE");
                }
                if (SafeAddColumn(fastenerTable, "SpoolNumber", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    bUpdated = true;
                    SafeSetColumnAttribute(fastenerTable, "SpoolNumber", "ISREMOVABLE", "FALSE");
                }
                if (SafeAddColumn(fastenerTable, "Unit", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    bUpdated = true;
                    SafeSetColumnAttribute(fastenerTable, "Unit", "ISREMOVABLE", "FALSE");
                }
            }

            if (prjDb.Tables.Contains("P3dLineGroup"))
            {
                PnPTable linegrouptable = prjDb.Tables["P3dLineGroup"];
                if (SafeAddColumn(linegrouptable, "TracingType", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    bUpdated = true;
                    SafeSetColumnAttribute(linegrouptable, "TracingType", "VALUE", "");
                    SafeSetColumnAttribute(linegrouptable, "TracingType", "PICKLISTNAME", "TracingTypes");
                    SafeSetColumnAttribute(linegrouptable, "TracingType", "PICKLISTTYPE", "Regular");
                    SafeSetColumnAttribute(linegrouptable, "TracingType", "TYPE", "PnPPickListType");
                    SafeSetColumnAttribute(linegrouptable, "TracingType", "ISREMOVABLE", "FALSE");
                }
                if (SafeAddColumn(linegrouptable, "TracingSpec", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    bUpdated = true;
                    SafeSetColumnAttribute(linegrouptable, "TracingSpec", "ISREMOVABLE", "FALSE");
                }
                if (SafeAddColumn(linegrouptable, "InsulationSpec", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    bUpdated = true;
                    SafeSetColumnAttribute(linegrouptable, "InsulationSpec", "ISREMOVABLE", "FALSE");
                }
            }

            if (prjDb.Tables.Contains("Buttweld"))
            {
                bUpdated = true;
                PnPTable butttable = prjDb.Tables["Buttweld"];
                SafeSetColumnAttribute(butttable, "Shop_Field", "PICKLISTNAME", "WeldShopFieldTypes");

                // Integer columns pass -1 as the length, unlike the string columns, which use the
                // default string length.
                if (SafeAddColumn(butttable, "WeldNumber", typeof(int), -1))
                {
                    SafeSetColumnAttribute(butttable, "WeldNumber", "ISREMOVABLE", "FALSE");
                }
            }

            if (prjDb.Tables.Contains("Socketweld"))
            {
                bUpdated = true;
                PnPTable sockettable = prjDb.Tables["Socketweld"];
                SafeSetColumnAttribute(sockettable, "Shop_Field", "PICKLISTNAME", "WeldShopFieldTypes");

                if (SafeAddColumn(sockettable, "WeldNumber", typeof(int), -1))
                {
                    SafeSetColumnAttribute(sockettable, "WeldNumber", "ISREMOVABLE", "FALSE");
                }
            }

            if (prjDb.Tables.Contains("FusionWeld"))
            {
                bUpdated = true;
                PnPTable fustable = prjDb.Tables["FusionWeld"];
                SafeSetColumnAttribute(fustable, "Shop_Field", "PICKLISTNAME", "WeldShopFieldTypes");

                if (SafeAddColumn(fustable, "WeldNumber", typeof(int), -1))
                {
                    SafeSetColumnAttribute(fustable, "WeldNumber", "ISREMOVABLE", "FALSE");
                }
            }

            if (prjDb.Tables.Contains("TapWeld"))
            {
                bUpdated = true;
                PnPTable taptable = prjDb.Tables["TapWeld"];
                SafeSetColumnAttribute(taptable, "Shop_Field", "PICKLISTNAME", "WeldShopFieldTypes");

                if (SafeAddColumn(taptable, "WeldNumber", typeof(int), -1))
                {
                    SafeSetColumnAttribute(taptable, "WeldNumber", "ISREMOVABLE", "FALSE");
                }
            }

            if (prjDb.Tables.Contains("Elbow"))
            {
                bUpdated = true;
                PnPTable elbowtable = prjDb.Tables["Elbow"];

                SafeSetColumnAttribute(elbowtable, "CutbackAngle", "ISREADONLY", "TRUE");
            }

            if (prjDb.Tables.Contains("StructureMember"))
            {
                bUpdated = true;
                PnPTable structuretable = prjDb.Tables["StructureMember"];

                if (SafeAddColumn(structuretable, "MaterialStandard", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    SafeSetColumnAttribute(structuretable, "MaterialStandard", "ISREMOVABLE", "FALSE");
                }
            }

            if (prjDb.Tables.Contains("StructureAnchor"))
            {
                bUpdated = true;
                PnPTable structureAnchorTable = prjDb.Tables["StructureAnchor"];

                if (SafeAddColumn(structureAnchorTable, "MaterialStandard", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    SafeSetColumnAttribute(structureAnchorTable, "MaterialStandard", "ISREMOVABLE", "FALSE");
                }
            }


            if (prjDb.Tables.Contains("StructurePlate"))
            {
                bUpdated = true;
                PnPTable structureplatetable = prjDb.Tables["StructurePlate"];

                if (SafeAddColumn(structureplatetable, "MaterialStandard", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    SafeSetColumnAttribute(structureplatetable, "MaterialStandard", "ISREMOVABLE", "FALSE");
                }

                // Justification is added as a hidden, read-only, non-removable integer column.
                if (SafeAddColumn(structureplatetable, "Justification", typeof(int), -1))
                {
                    SafeSetColumnAttribute(structureplatetable, "Justification", "ISREADONLY", "TRUE");
                    SafeSetColumnAttribute(structureplatetable, "Justification", "ISREMOVABLE", "FALSE");
                    SafeSetColumnAttribute(structureplatetable, "Justification", "ISHIDDEN", "TRUE");
                }
            }

            // Both version columns are added with a 32-character limit, and their add results are
            // ignored.
            if (prjDb.Tables.Contains("RepositoryDescriptor"))
            {
                bUpdated = true;
                PnPTable td = prjDb.Tables["RepositoryDescriptor"];

                SafeAddColumn(td, "Version", typeof(string), 32);
                SafeAddColumn(td, "OriginalVersion", typeof(string), 32);
            }

            // SafeAddTable's result decides the update; StructureStep gets its Size column only
            // when the table was newly added here.
            if (SafeAddTable(prjDb, "ACP", "PipeRunComponent", false))
            {
                bUpdated = true;
            }

            if (SafeAddTable(prjDb, "StructureStep", "SteelStructure", false))
            {
                bUpdated = true;

                PnPTable structuretable = prjDb.Tables["StructureStep"];

                if (SafeAddColumn(structuretable, "Size", typeof(string), PnPDatabase.DefaultStringValueLength))
                {
                    SafeSetColumnAttribute(structuretable, "Size", "ISREMOVABLE", "FALSE");
                    SafeSetColumnAttribute(structuretable, "Size", "ISREADONLY", "TRUE");
                }
            }

            // The two default picklists are inserted only when both picklist tables exist, since
            // values reference their list by row id.
            if (prjDb.Tables.Contains("PnPPicklists") && prjDb.Tables.Contains("PnPPicklistValues"))
            {
                bUpdated = true;
                PnPTable picklistTable = prjDb.Tables["PnPPicklists"];
                PnPTable picklistValueTable = prjDb.Tables["PnPPicklistValues"];

                int rowId = -1;

                // After Rows.Add the RowId of the new picklist row is read and stamped into each
                // of its value rows as PicklistId.
                PnPRow newRow = picklistTable.NewRow();
                newRow["PicklistName"] = "TracingTypes";
                newRow["PicklistType"] = "Regular";
                newRow["IsReadOnly"] = false;
                picklistTable.Rows.Add(newRow);

                rowId = newRow.RowId;

                newRow = picklistValueTable.NewRow();
                newRow["PicklistValue"] = "STEAM";
                newRow["PicklistId"] = rowId;
                newRow["PicklistValueDescription"] = string.Empty;
                picklistValueTable.Rows.Add(newRow);

                newRow = picklistValueTable.NewRow();
                newRow["PicklistValue"] = "ELECTRIC";
                newRow["PicklistId"] = rowId;
                newRow["PicklistValueDescription"] = string.Empty;
                picklistValueTable.Rows.Add(newRow);

                newRow = picklistTable.NewRow();
                newRow["PicklistName"] = "WeldShopFieldTypes";
                newRow["PicklistType"] = "Regular";
                newRow["IsReadOnly"] = false;
                picklistTable.Rows.Add(newRow);

                rowId = newRow.RowId;

                newRow = picklistValueTable.NewRow();
                newRow["PicklistValue"] = "SHOP";
                newRow["PicklistId"] = rowId;
                newRow["PicklistValueDescription"] = string.Empty;
                picklistValueTable.Rows.Add(newRow);

                newRow = picklistValueTable.NewRow();
                newRow["PicklistValue"] = "FIELD";
                newRow["PicklistId"] = rowId;
                newRow["PicklistValueDescription"] = string.Empty;
                picklistValueTable.Rows.Add(newRow);

                newRow = picklistValueTable.NewRow();
                newRow["PicklistValue"] = "FIELD_FIT";
                newRow["PicklistId"] = rowId;
                newRow["PicklistValueDescription"] = string.Empty;
                picklistValueTable.Rows.Add(newRow);
            }

            // Only a Piping part whose stored units type fails validation is reset; a valid
            // setting is left as is.
            PipingProject piperes = (resPrj as PipingProject);
            if (piperes != null)
            {
                if (!PipingProject.ValidateUnitsType(piperes.ProjectUnitsType))
                {
                    ProjectUnitsType units = ProjectUnitsType.InchFeet;
                    PnIdProject pAndinPrj = resPrj.OwnerPlantProject.ProjectParts["PnId"] as PnIdProject;

                    if (pAndinPrj != null)
                    {
                        // InchFeet is the default; a P&ID part using the JIS, GB, KS or CNS
                        // standard switches the Piping part to millimetre and metre units, and a
                        // missing P&ID part keeps InchFeet.
                        switch (pAndinPrj.PnidStandard)
                        {
                            case PnidStandard.JIS:
                            case PnidStandard.GB:
                            case PnidStandard.KS:
                            case PnidStandard.CNS:
                                units = ProjectUnitsType.MilimeterMeter;
                                break;
                        }
                    }

                    piperes.ProjectUnitsType = units;
                    bUpdated = true;
                }
            }

            // The caller uses this flag to decide whether to call AcceptChanges on the cache.
            return bUpdated;
        }
    }
}
