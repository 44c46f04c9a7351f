/*
 * Imports P&ID data into a plant project. The constructor opens a log and loads lookup tables from
 * XML files in the project data directory: key tags per link table and link id, tag type to table
 * file, the tag registry and run connections. CreateValidateSchema walks the sections of Mapping.
 * It checks annotation styles, creates or checks tag formats in the symbol-and-style drawing,
 * creates classes, saves that drawing and then reads acquisition definitions. ConvertPIDDrawings
 * copies each source drawing into the project, registers it, opens it and converts it under a
 * document lock. Mapping must be set before either call, and Finish saves pending style changes
 * and closes the log.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Configuration;
using Autodesk.ProcessPower.ProjectManager.Acquisition;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.Constants;
using Autodesk.ProcessPower.TagFormats;
namespace PnID_AutoPLANT
{
    public partial class PnIDImport
    {
        public Project PlantPnIDProject { get; set; }
        public string ProjDataDir { get; set; }
        public string SchemaDataDir { get; set; }
        public string PnIDDwgDir { get; set; }
        /// <summary>
        /// Must be assigned before CreateValidateSchema or ConvertPIDDrawings: when null, the first
        /// returns without doing anything and the second reports an error and returns false.
        /// </summary>
        public ClassPropertiesMapping Mapping { get; set; }

        /// <summary>
        /// Cached symbol-and-style database. It is null until PSSDatabase is first read, and null
        /// again after a successful save, so the next access fetches it from the project again.
        /// </summary>
        Database m_PSS;
        public Database PSSDatabase
        {
            get
            {
                if (m_PSS == null)
                {
                    m_PSS = PlantPnIDProject.SymbolAndStyleDwg;
                }
                return m_PSS;
            }
        }
        /// <summary>
        /// Set when a new tag format is posted to the style drawing; SavePSS writes the drawing
        /// only while this is true.
        /// </summary>
        public bool PSSModified { get; set; }
        public void SavePSS()
        {
            // Nothing is written if the drawing was never loaded or nothing changed. If the save
            // throws, the flag stays true and the database stays cached, so a later call such as
            // Finish tries again.
            if (PSSModified && m_PSS != null)
            {
                try
                {
                    // Saves over the drawing's own file in the newest drawing format.
                    m_PSS.SaveAs(m_PSS.Filename, DwgVersion.Newest);
                    PSSModified = false;
                    // Dropping the reference makes PSSDatabase load a fresh copy on its next use.
                    m_PSS = null;
                }
                catch (System.Exception ex)
                {
                    WriteLog(string.Format("Error: failed to save {0}: {1}", m_PSS.Filename, ex.Message), 1);
                }
            }
        }

        public string LogFileName { get; set; }
        LogFile m_Log;

        /// <summary>
        /// Outer key is the LINK_TAB value and inner key is LINK_ID; each entry holds the key tag
        /// and its tag type from key_link.xml.
        /// </summary>
        Dictionary<string, Dictionary<string, PnIDImport.KeyTag>> m_KeyTagMap;
        /// <summary>
        /// Tag type to XML file name, seeded from REBISTABLEMAP.xml and extended by
        /// GetXmlForTagType with the files it picks.
        /// </summary>
        Dictionary<string, string> m_TagTypeMap;
        /// <summary>
        /// Tables already read, keyed by file name. A null entry records a file that failed to
        /// read, so it is not read again.
        /// </summary>
        Dictionary<string, DataTable> m_XmlMap;
        /// <summary>
        /// Indexed by KEYTAG, because it is read with bIndex set.
        /// </summary>
        DataTable m_TagRegXml;
        DataTable m_RunConnXml;
        /// <summary>
        /// Target object property to the drawing property it is acquired from; filled by
        /// ReadAcquisitions.
        /// </summary>
        Dictionary<PnPObjectProperty, PnPDrawingProperty> m_DwgAcquisitions;
        /// <summary>
        /// Current value of each source drawing property for the active drawing;
        /// InitDwgAcquisitions replaces it per drawing.
        /// </summary>
        Dictionary<PnPDrawingProperty, string> m_DwgAcquisitionValues;

        public PnIDImport(Project pidProject, string projDataDir, string schemaDir, string pidDwgDir)
        {
            PlantPnIDProject = pidProject;
            ProjDataDir = projDataDir;
            SchemaDataDir = schemaDir;
            PnIDDwgDir = pidDwgDir;
            Mapping = null;
            m_PSS = null;
            PSSModified = false;

            LogFileName = Path.Combine(PlantPnIDProject.ProjectDwgDirectory, @"PnID_AutoPLANTImport.log");
            // The log must exist before any ReadXml call below, because ReadXml reports read
            // failures through WriteLog.
            m_Log = new LogFile(LogFileName);

            WriteLog("------------------------------------------------------------------------------", 0);
            WriteLog(string.Format("Starting import at time {0} on {1}", DateTime.Now.ToLongTimeString(), DateTime.Now.ToShortDateString()), 0);

            m_KeyTagMap = new Dictionary<string, Dictionary<string, KeyTag>>();
            // The outer catch leaves the map empty if the file or a column is missing.
            try
            {
                DataTable xmlTable = ReadXml("key_link.xml", false);
                if (xmlTable != null)
                {
                    foreach (DataRow row in xmlTable.Rows)
                    {
                        // Each row has its own catch. A second row with the same LINK_ID in the
                        // same LINK_TAB makes Add throw, so that row is skipped and the first one
                        // is kept.
                        try
                        {
                            string tab = row["LINK_TAB"].ToString();
                            string linkId = row["LINK_ID"].ToString();
                            string keyTag = row["KEYTAG"].ToString();
                            string tagType = row["TAG_TYPE"].ToString();
                            // Only the table, link id and key tag are required; TAG_TYPE may be
                            // empty.
                            if (!string.IsNullOrEmpty(tab) && !string.IsNullOrEmpty(linkId) && !string.IsNullOrEmpty(keyTag))
                            {
                                Dictionary<string, KeyTag> linkId2KeyTagMap = null;
                                if (!m_KeyTagMap.TryGetValue(tab, out linkId2KeyTagMap))
                                {
                                    linkId2KeyTagMap = new Dictionary<string, KeyTag>();
                                    m_KeyTagMap.Add(tab, linkId2KeyTagMap);
                                }
                                linkId2KeyTagMap.Add(linkId, new KeyTag(keyTag, tagType));
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }

            m_TagTypeMap = new Dictionary<string, string>();
            try
            {
                DataTable xmlTable = ReadXml("REBISTABLEMAP.xml", false);
                if (xmlTable != null)
                {
                    foreach (DataRow row in xmlTable.Rows)
                    {
                        try
                        {
                            string tagType = row["TAGTYPE"].ToString();
                            string tableName = row["TABLENAME"].ToString();
                            if (!string.IsNullOrEmpty(tagType))
                            {
                                // A bare table name gets the XML extension: "EQUIP" becomes
                                // "EQUIP.xml". An empty name is stored as it is, so
                                // GetXmlForTagType falls back to its built-in rules for that tag
                                // type.
                                if (!string.IsNullOrEmpty(tableName) && !Path.HasExtension(tableName))
                                {
                                    tableName = Path.ChangeExtension(tableName, ".xml");
                                }
                                // The indexer is used instead of Add, so a later row for the same
                                // tag type replaces an earlier one.
                                m_TagTypeMap[tagType] = tableName;
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }

            m_XmlMap = new Dictionary<string, DataTable>();

            // The tag registry is keyed by KEYTAG so rows can be looked up by key. Duplicate
            // KEYTAG values make setting the key throw inside ReadXml, which then logs an error
            // and returns null.
            m_TagRegXml = ReadXml("tag_reg.xml", true);
            m_RunConnXml = ReadXml("run_conn.xml", false);
        }

        public void Finish()
        {
            // The style drawing is saved before the log is closed, so any failure during that save
            // is logged.
            SavePSS();
            m_Log.CloseLog();
        }

        /// <summary>
        /// A level of -1 indents one step deeper than the last explicit level and leaves that level
        /// unchanged. An explicit level becomes the new current level. Example: WriteLog("a", 1)
        /// followed by WriteLog("b") writes "b" on a new line indented by eight spaces. Each
        /// message goes both to the log file and to the command line of the active document, so an
        /// open document is required.
        /// </summary>
        public void WriteLog(string msg, int messageLevel = -1)
        {
            if (messageLevel == -1)
            {
                messageLevel = m_Log.MessageLevel + 1;
            }
            else
            {
                m_Log.MessageLevel = messageLevel;
            }
            string tabs = "\n";
            for (int i = 0; i < messageLevel; i++)
            {
                tabs += @"    ";
            }
            string message = string.Format("{0}{1}", tabs, msg);
            m_Log.WriteLog(message);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(message);
        }

        #region xml_utils
        /// <summary>
        /// Returns null when no data directory is set, or when opening, parsing or indexing fails;
        /// failures are logged one level deeper. Only the table built from elements named "row" is
        /// returned. If the file has no such elements, the result is null and no error is logged.
        /// </summary>
        public DataTable ReadXml(string name, bool bIndex)
        {
            if (string.IsNullOrEmpty(ProjDataDir))
            {
                return null;
            }
            FileStream fs = null;
            try
            {
                // Opening with FileShare.ReadWrite lets the file be read while another process has
                // it open for writing.
                fs = new FileStream(Path.Combine(ProjDataDir, name), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                DataSet ds = new DataSet();
                ds.ReadXml(fs);
                DataTable dt = ds.Tables["row"];
                // When bIndex is set, KEYTAG becomes the primary key, which allows lookups with
                // Rows.Find.
                if (dt != null && bIndex)
                {
                    DataColumn[] keys = new DataColumn[1];
                    keys[0] = dt.Columns["KEYTAG"];
                    dt.PrimaryKey = keys;
                }
                return dt;
            }
            catch (System.Exception)
            {
                WriteLog(string.Format("Error: failed to read {0}", name));
                return null;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Resolves the XML table for a record. The tag type map is tried first, then built-in
        /// rules on the link table, then the file is read once and cached. Because the result is
        /// stored under the tag type alone, later calls with the same tag type reuse it whatever
        /// link table they pass. The tag type comparisons ignore case, but the map itself is
        /// case-sensitive.
        /// </summary>
        public DataTable GetXmlForTagType(string linkTab, string tagType)
        {
            string xmlName = null;
            if (!string.IsNullOrEmpty(tagType))
            {
                m_TagTypeMap.TryGetValue(tagType, out xmlName);
            }
            if (string.IsNullOrEmpty(xmlName))
            {
                if (!string.IsNullOrEmpty(linkTab))
                {
                    // Example: EQP_LNK with AT_MOTOR gives motor.xml, and EQP_LNK with any other
                    // tag type gives equip.xml.
                    if (string.Compare(linkTab, "EQP_LNK", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (string.Compare(tagType, "AT_MOTOR", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            xmlName = "motor.xml";
                        }
                        else
                        {
                            xmlName = "equip.xml";
                        }
                    }
                    else if (string.Compare(linkTab, "PROC_LNK", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (string.Compare(tagType, "AT_PROCESS", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            xmlName = "process.xml";
                        }
                        else
                        {
                            xmlName = "pipe_run.xml";
                        }
                    }
                    else if (string.Compare(linkTab, "PID_LNK", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (string.Compare(tagType, "AT_PID_NOZZLE", StringComparison.OrdinalIgnoreCase) == 0 
                                || string.Compare(tagType, "AT_PID_RUNTERM", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            xmlName = "nozzle.xml";
                        }
                        else if (string.Compare(tagType, "AT_TIEIN", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            xmlName = "tie_in.xml";
                        }
                        else if (string.Compare(tagType, "AT_SPEC_ITEM", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            xmlName = "spec_itm.xml";
                        }
                        else if (string.Compare(tagType, "AT_PID_REDUCER", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            xmlName = null;
                        }
                    }
                    else if (string.Compare(linkTab, "VAL_LNK", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        xmlName = "valve.xml";
                    }
                    else if (string.Compare(linkTab, "INST_LNK", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        xmlName = "instr.xml";
                    }
                    else if (string.Compare(linkTab, "PID_TLNK", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        xmlName = "pid_tofr.xml";
                    }
                }
                // Storing a null result here does not prevent the rules from running again,
                // because an empty name falls through to them on the next call.
                if (!string.IsNullOrEmpty(tagType))
                {
                    m_TagTypeMap[tagType] = xmlName;
                }
            }
            if (!string.IsNullOrEmpty(xmlName))
            {
                DataTable xmlTable = null;
                // A null table is cached as well, so a file that failed to read is not read again.
                if (!m_XmlMap.TryGetValue(xmlName, out xmlTable))
                {
                    xmlTable = ReadXml(xmlName, true);
                    m_XmlMap[xmlName] = xmlTable;
                }
                return xmlTable;
            }
            return null;
        }
        #endregion

        #region schema_creation
        /// <summary>
        /// Does nothing without a mapping. The Helper tolerance is derived only after DistTolerance
        /// is set. In each section, annotation styles and tag formats are checked before classes,
        /// because a check can rename or clear a class's style and tag format references. A class
        /// name seen in an earlier section is skipped, so the first definition wins. Classes with
        /// an empty name are skipped.
        /// </summary>
        public void CreateValidateSchema()
        {
            if (Mapping == null)
            {
                return;
            }
            Helper.MaximumInlineAssetWidth = Mapping.MaximumInlineAssetWidth;
            Helper.DistTolerance = Mapping.DistTolerance;
            Helper.m_Tol = Helper.SetupTolerance();

            Dictionary<string, bool> classNames = new Dictionary<string, bool>();
            foreach (KeyValuePair<string, Section> secPair in Mapping.Sections)
            {
                foreach (Section.AnnoDsc anno in secPair.Value.AnnotationStyles)
                {
                    ValidateAnnotation(secPair.Value, anno);
                }

                foreach (Section.TagDsc tag in secPair.Value.TagFormats)
                {
                    CreateValidateTagFormat(secPair.Value, tag);
                }

                foreach (Section.ClassDsc cls in secPair.Value.Classes)
                {
                    if (!string.IsNullOrEmpty(cls.Name) && !classNames.Keys.Contains(cls.Name))
                    {
                        if (!string.IsNullOrEmpty(cls.GraphicalStyle))
                        {
                            string gs = cls.GraphicalStyle;
                            MakeValidName(ref gs);
                            if (gs != cls.GraphicalStyle)
                            {
                                WriteLog(string.Format("Warning: Graphical Style {0} in section {1} has been repaired to {2}", 
                                    cls.GraphicalStyle, secPair.Value.Name, gs), 1);
                                cls.GraphicalStyle = gs;
                            }
                        }
                        CreateValidateClass(cls, secPair.Value.Properties, cls.GraphicalStyle, cls.TagFormat, cls.AnnotationStyle);
                        classNames[cls.Name] = true;
                    }
                }
            }
            // Saving here persists the tag formats created above before acquisitions are read.
            SavePSS();

            ReadAcquisitions();
        }

        /// <summary>
        /// An empty name fails at once. Otherwise the name is repaired, and classes in the same
        /// section that named the old style (ignoring case) are moved to the repaired name. A style
        /// without a class or block is reported, all its failures are logged, and the classes that
        /// use it have their annotation style cleared. Returns whether the style passed.
        /// </summary>
        public bool ValidateAnnotation(Section sec, Section.AnnoDsc anno)
        {
            if (string.IsNullOrEmpty(anno.Name))
            {
                WriteLog(string.Format("Error: empty Annotation Style name in section {0}", sec.Name), 1);
                return false;
            }

            string validName = anno.Name;
            MakeValidName(ref validName);
            if (validName != anno.Name)
            {
                foreach (Section.ClassDsc cls in sec.Classes)
                {
                    if (string.Compare(cls.AnnotationStyle, anno.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        cls.AnnotationStyle = validName;
                    }
                }
                WriteLog(string.Format("Warning: Annotation Style {0} in section {1} has been repaired to {2}", anno.Name, sec.Name, validName), 1);
                anno.Name = validName;
            }

            bool bPass = true;
            if (string.IsNullOrEmpty(anno.Class))
            {
                WriteLog(string.Format("Error: empty Class in Annotation Style {0} in section {1}", anno.Name, sec.Name), 1);
                bPass = false;
            }
            if (string.IsNullOrEmpty(anno.Block))
            {
                WriteLog(string.Format("Error: empty Block in Annotation Style {0} in section {1}", anno.Name, sec.Name), 1);
                bPass = false;
            }
            if (!bPass)
            {
                // Matching on the repaired name still finds the classes, because they were renamed
                // above.
                foreach (Section.ClassDsc cls in sec.Classes)
                {
                    if (string.Compare(cls.AnnotationStyle, anno.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        cls.AnnotationStyle = null;
                    }
                }
            }
            return bPass;
        }

        /// <summary>
        /// Repairs the name the same way ValidateAnnotation does. It then requires the style
        /// drawing and a non-empty class and format string. An existing format passes only if its
        /// class and format string match the mapping, ignoring case; a mismatch is reported and the
        /// format is left unchanged. A missing format is created. Any failure clears this format
        /// from the classes in the section. Returns whether it passed.
        /// </summary>
        public bool CreateValidateTagFormat(Section sec, Section.TagDsc tag)
        {
            if (string.IsNullOrEmpty(tag.Name))
            {
                WriteLog(string.Format("Error: empty Tag Format name in section {0}", sec.Name), 1);
                return false;
            }

            string validName = tag.Name;
            MakeValidName(ref validName);
            if (validName != tag.Name)
            {
                foreach (Section.ClassDsc cls in sec.Classes)
                {
                    if (string.Compare(cls.TagFormat, tag.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        cls.TagFormat = validName;
                    }
                }
                WriteLog(string.Format("Warning: Tag Format {0} in section {1} has been repaired to {2}", tag.Name, sec.Name, validName), 1);
                tag.Name = validName;
            }


            if (PSSDatabase == null)
            {
                WriteLog(string.Format("Error: failed to create tag format {0}. Can't access PSS.dwg", tag.Name), 1);
                return false;
            }

            bool bPass = true;
            Database curWorkingDb = HostApplicationServices.WorkingDatabase;
            try
            {
                if (string.IsNullOrEmpty(tag.Class))
                {
                    WriteLog(string.Format("Error: empty Class in Tag Format {0} in section {1}", tag.Name, sec.Name), 1);
                    bPass = false;
                }
                if (string.IsNullOrEmpty(tag.FormatString))
                {
                    WriteLog(string.Format("Error: empty FormatString in Tag Format {0} in section {1}", tag.Name, sec.Name), 1);
                    bPass = false;
                }
                if (bPass)
                {
                    // The lookup and posting below run while the style drawing is the working
                    // database; the finally block restores the previous one, even after an
                    // exception.
                    HostApplicationServices.WorkingDatabase = PSSDatabase;
                    ObjectId tfId = FindTagFormat(tag.Name);
                    if (!tfId.IsNull)
                    {
                        using (Transaction tr = tfId.Database.TransactionManager.StartOpenCloseTransaction())
                        {
                            try
                            {
                                TagFormat tf = tr.GetObject(tfId, OpenMode.ForRead) as TagFormat;
                                if (string.Compare(tf.ClassName, tag.Class, StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    WriteLog(string.Format("Error: existing tag format {0} belongs to class {1} different to class {2} specified in the mapping file ", tag.Name, tf.ClassName, tag.Class), 1);
                                    bPass = false;
                                }
                                if (string.Compare(tf.FormatString, tag.FormatString, StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    WriteLog(string.Format("Error: existing tag format {0} has format string {1} different to the string {2} specified in the mapping file ", tag.Name, tf.FormatString, tag.FormatString), 1);
                                    bPass = false;
                                }
                            }
                            catch
                            {
                                WriteLog(string.Format("Error: failed to open tag format {0}", tag.Name), 1);
                                bPass = false;
                            }
                            // The transaction only reads, and it is committed even when opening
                            // the format failed.
                            tr.Commit();
                        }
                    }
                    else
                    {
                        using (TagFormat tf = new TagFormat())
                        {
                            tf.ClassName = tag.Class;
                            tf.Description = @"AutoPlant tag format";
                            tf.FormatString = tag.FormatString;
                            tf.PostTagFormatToDb(tag.Name);
                            WriteLog(string.Format("Created new tag format {0} for class {1}", tag.Name, tag.Class), 1);
                            // Marks the style drawing as changed, so SavePSS writes the new
                            // format.
                            PSSModified = true;
                        }
                    }
                }
            }
            catch 
            {
                WriteLog(string.Format("Error: failed to create tag format {0}", tag.Name), 1);
                bPass = false; 
            }
            finally
            {
                HostApplicationServices.WorkingDatabase = curWorkingDb;
            }

            if (!bPass)
            {
                foreach (Section.ClassDsc cls in sec.Classes)
                {
                    if (string.Compare(cls.TagFormat, tag.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        cls.TagFormat = null;
                    }
                }
            }
            return bPass;
        }

        /// <summary>
        /// Any exception during the lookup is returned as ObjectId.Null, which makes
        /// CreateValidateTagFormat try to create the format.
        /// </summary>
        public ObjectId FindTagFormat(string name)
        {
            try
            {
                return InternalUtility.getTagFormatIdByName(name);
            }
            catch
            {
                return ObjectId.Null;
            }
        }
        #endregion

        #region acquisitions
        /// <summary>
        /// Rebuilds both maps from scratch. Only definitions whose source is a drawing property and
        /// that are not initialize-only are kept. Their values start as null until
        /// InitDwgAcquisitions fills them. When two definitions share a target, the later one wins.
        /// Errors are swallowed, which can leave the maps partly filled.
        /// </summary>
        public void ReadAcquisitions()
        {
            try
            {
                m_DwgAcquisitions = new Dictionary<PnPObjectProperty, PnPDrawingProperty>();
                m_DwgAcquisitionValues = new Dictionary<PnPDrawingProperty, string>();
                List<PnPAcquisitionDefinition> acqDefs = PlantPnIDProject.GetAcquisitionDefinitions();
                if (acqDefs != null)
                {
                    foreach (PnPAcquisitionDefinition acqDef in acqDefs)
                    {
                        if (!acqDef.InitializeOnly && acqDef.SourceProperty is PnPDrawingProperty)
                        {
                            m_DwgAcquisitions[acqDef.TargetProperty] = acqDef.SourceProperty as PnPDrawingProperty;
                            m_DwgAcquisitionValues[acqDef.SourceProperty as PnPDrawingProperty] = null;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Must run after ReadAcquisitions, which creates the keys it iterates. For the active
        /// drawing, it reads each source property. A read that fails is stored as null, so values
        /// from a previous drawing never carry over. The dictionary is replaced as a whole rather
        /// than changed while it is being enumerated.
        /// </summary>
        public void InitDwgAcquisitions()
        {
            try
            {
                int drawingId = PlantPnIDProject.DataLinksManager.GetDrawingId(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
                PnPProjectDrawing dwgfile = PlantPnIDProject.GetDwgFile(drawingId);
                Dictionary<PnPDrawingProperty, string> newValues = new Dictionary<PnPDrawingProperty, string>();
                string val;
                foreach (KeyValuePair<PnPDrawingProperty, string> pair in m_DwgAcquisitionValues)
                {
                    if (PlantPnIDProject.GetDrawingPropertyValue(dwgfile, pair.Key.CategoryName, pair.Key.PropertyName, out val)) 
                    {
                        newValues[pair.Key] = val;
                    }
                    else
                    {
                        newValues[pair.Key] = null;
                    }
                }
                m_DwgAcquisitionValues = newValues;
            }
            catch { }
        }
        #endregion

        #region convert_drawings
        /// <summary>
        /// Converts only the .dwg files directly in PnIDDwgDir, not those in subfolders. A failure
        /// in one drawing marks the run as failed but the loop goes on to the next file. A missing
        /// mapping or a directory error is shown as exception text and returns false.
        /// </summary>
        public bool ConvertPIDDrawings()
        {
            try
            {
                if (Mapping == null)
                {
                    throw new System.Exception(@"Mapping file isn't specified");
                }
                string projectDwgDir = PlantPnIDProject.ProjectDwgDirectory;
                bool bPass = true;
                Dictionary<string, string> compiled = new Dictionary<string, string>();
                foreach (string e in Directory.EnumerateFiles(PnIDDwgDir))
                {
                    if (string.Compare(Path.GetExtension(e), @".dwg", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        try
                        {
                            int count = 0;
                            string dwgPath = Path.Combine(projectDwgDir, Path.GetFileName(e));
                            // Avoids overwriting a project drawing. If plant.dwg already exists
                            // the copy becomes plant(1).dwg, then plant(2).dwg, always numbered
                            // from the source file name.
                            while (File.Exists(dwgPath))
                            {
                                count++;
                                string fileName = string.Format(@"{0}({1}).dwg", Path.GetFileNameWithoutExtension(e), count);
                                dwgPath = Path.Combine(projectDwgDir, fileName);
                            }
                            WriteLog(string.Format(@"Copying {0} to {1} ...", e, dwgPath), 0);
                            File.Copy(e, dwgPath);

                            bool bIsExisting = false, bIsPIDDrawing = false;
                            // The drawing is registered under its file name without extension,
                            // which includes any "(n)" suffix added above.
                            PlantPnIDProject.AddPnPDrawingFile(dwgPath, string.Empty, Path.GetFileNameWithoutExtension(dwgPath), out bIsExisting, out bIsPIDDrawing);
                            compiled.Add(e, dwgPath);
                            Document doc = Autodesk.AutoCAD.ApplicationServices.DocumentCollectionExtension.Open(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager, dwgPath, false);
                            // The opened drawing is made the active document before conversion;
                            // WriteLog and InitDwgAcquisitions both work on the active document.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = doc;
                            // The document is locked while ConvertPIDDwg runs, and released before
                            // the drawing is closed and saved.
                            using (DocumentLock docLock = doc.LockDocument())
                            {
                                if (!ConvertPIDDwg())
                                {
                                    bPass = false;
                                }
                            }
                            Autodesk.AutoCAD.ApplicationServices.DocumentExtension.CloseAndSave(doc, dwgPath);

                        }
                        catch (System.Exception)
                        {
                            bPass = false;
                        }
                    }
                }
                // One summary message covers all the drawings that failed, including those that
                // failed while copying or opening.
                if (!bPass)
                {
                    MessageBox.Show(Resource.IDS_ERR_SOME_DWGS_FAILED_TO_CONVERT, Resource.DLG_ERR_TITLE);
                }
                return bPass;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            return false;
        }
        #endregion
    }
}
