/*
 * Static helpers for a command that imports PCF piping files into the active Plant 3D drawing.
 * They cover file picking, culture-independent number parsing and line group records in the
 * project's piping database. Other helpers create layers and uniquely named blocks, and read part
 * ports to find the closest pair between two parts. Most helpers reach the active document
 * database or the current project's "Piping" part on each call, so a drawing and a project must be
 * open. Wildcard and file helpers expand a path such as "C:\\pcf\\*.pcf" into matching files.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dDataLinks;
using Autodesk.ProcessPower.P3dProjectParts;

namespace PCFIn
{
    /// <summary>
    /// Stateless holder of static helpers; each call looks up the active document or current
    /// project again instead of caching them.
    /// </summary>
    public class Utils
    {
        // 'Invariant' means shared for 'any culture'
        public static bool TryParseInvariant(string s, out double result)
        {
            // Float style with the invariant culture makes "1.5" parse as 1.5 under any user
            // locale, while "1,5" fails because thousands separators are not allowed; on failure
            // result is 0.
            return Double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }

        public static bool TryParseInvariant(string s, out int result)
        {
            // Integer style allows surrounding whitespace and a leading sign, so " -12 " gives
            // -12; decimals such as "3.0" fail and leave result at 0.
            return Int32.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        public static string GetFileForOpen(Editor editor, string message, string filter)
        {
            PromptOpenFileOptions pfo = new PromptOpenFileOptions(message);
            pfo.Filter = filter;
            PromptFileNameResult fileNameRes = editor.GetFileNameForOpen(pfo);
            // A cancelled or failed prompt yields null so callers can tell it apart from a chosen
            // path.
            if (fileNameRes.Status != PromptStatus.OK)
            {
                return null;
            }

            return fileNameRes.StringResult;
        }

        public static string[] GetMultipleFilesForOpen(Editor editor, string message, string filter, string extension)
        {
            // In command-line mode only one file can be prompted for, so the result is a
            // one-element array whose element is null if that prompt was cancelled.
            if (editor.UseCommandLineInterface)
            {
                string file = GetFileForOpen(editor, message, filter);
                return new string[1] { file };
            }
            else
            {
                OpenFileDialog openFileDialog = new OpenFileDialog(message, null, extension, message, OpenFileDialog.OpenFileDialogFlags.AllowMultiple);
                if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    // Dialog mode returns null on cancel rather than an empty array, so callers
                    // must check for null in both modes.
                    return null;
                }
                return openFileDialog.GetFilenames();
            }
        }

        public static StringCollection SelectPCFFiles()
        {
            // Restricts the shared multi-select dialog to the "pcf" extension with the PCF dialog
            // title.
            return SelectFiles(Resource.SelectPCFDlgTitle, "Pick PCF Files", "pcf");
        }

        public static StringCollection SelectFiles(string title, string dialogName, string extension)
        {
            // allow multiple
            OpenFileDialog.OpenFileDialogFlags flg = OpenFileDialog.OpenFileDialogFlags.AllowMultiple | OpenFileDialog.OpenFileDialogFlags.ShowPreview;
            
            // Preview plus multi-select flags; an empty initial path leaves the starting folder to
            // the dialog.
            OpenFileDialog openFileDialog = new OpenFileDialog(title, string.Empty, extension, dialogName, flg);
            StringCollection ret = new StringCollection();

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                foreach (string filename in openFileDialog.GetFilenames())
                {
                    // Names returned by the dialog that no longer exist on disk are dropped
                    // silently, so the result may be shorter than the selection or empty.
                    if (File.Exists(filename))
                    {
                        ret.Add(filename);
                    }
                }
                // ArrayList.Adapter wraps the StringCollection as an IList so it can be sorted in
                // place with the default string comparer, giving callers files in name order.
                System.Collections.ArrayList.Adapter(ret).Sort();
            }
            return ret;
        }

        // Get PnP 3d project
        public static Project P3dProject
        {
            get
            {
                Project project = null;
                // Any exception, e.g. no current project or no "Piping" project part, is swallowed
                // and the getter returns null; callers such as GetDataLinksManager check for that.
                try
                {
                    project = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"];
                }
                catch (System.Exception)
                {
                }
                return project;
            }
        }

        /// <summary>
        /// Creates a new unassigned line group with properties get from template.
        /// </summary>
        /// <param name="dlm"></param>
        /// <returns>
        /// Line group unique identifier if succeeded, RowId of LineGroup record. -1 if failed.
        /// </returns>
        public static int CreateUnassignedLineGroup(DataLinksManager dlm)
        {
            PnPDatabase db = dlm.GetPnPDatabase();
            PnPTable linegroupTable = db.Tables["P3dLineGroup"];
            // Without the "P3dLineGroup" table no row can be made, so -1 signals failure to
            // FindOrCreateLineGroup.
            if (linegroupTable == null)
            {
                return -1;
            }

            // now add the line group record
            db.StartTransaction();
            // The row is created inside the transaction, and the transaction is committed only
            // after the row has been added to the table.
            PnPRow linegroupRow = linegroupTable.NewRow();

            // copy the data from linegroup template
            foreach (PnPColumn prop in linegroupTable.AllColumns)
            {
                // Each column's "value" attribute is the template default; columns with an empty
                // or missing default keep whatever NewRow gave them.
                string val = linegroupTable.GetColumnAttribute(prop.Name, "value");
                if (!String.IsNullOrEmpty(val))
                {
                    linegroupRow[prop] = val;
                }
            }

            linegroupTable.Rows.Add(linegroupRow);
            db.CommitTransaction();
            // RowId is read after the commit, when the added row has its identifier; this number
            // is what FindLineGroup and ModifyLineGroup take as groupId.
            return linegroupRow.RowId;
        }

        /// <summary>
        /// Modify a line group integer property value.
        /// </summary>
        /// <param name="dlm"></param>
        /// <param name="groupId">The rowId of line group to be modified.</param>
        /// <param name="property">The property to be modified.</param>
        /// <param name="tag">The value to be set.</param>
        /// <returns>
        /// True if succeeded, False is failed.
        /// </returns>
        public static bool ModifyLineGroup(DataLinksManager dlm, int groupId, string property, string tag)
        {
            PnPDatabase db = dlm.GetPnPDatabase();
            PnPTable linegroupTable = db.Tables["P3dLineGroup"];
            if (linegroupTable == null)
            {
                return false;
            }

            // Rows.Find looks the row up by RowId; an unknown id returns false before any
            // transaction is started.
            PnPRow linegroupRow = linegroupTable.Rows.Find(groupId);
            if (linegroupRow == null)
            {
                return false;
            }

            db.StartTransaction();
            // The column is addressed by name, so property must match a P3dLineGroup column name.
            linegroupRow[property] = tag;
            db.CommitTransaction();
            return true;
        }

        /// <summary>
        /// Modify a line group properties from dictionary.
        /// </summary>
        /// <param name="dlm"></param>
        /// <param name="groupId">The rowId of line group to be modified.</param>
        /// <param name="data">The dictionary containing the properties and their values.</param>
        /// <returns>
        /// True if succeeded, False is failed.
        /// </returns>
        public static bool ModifyLineGroup(DataLinksManager dlm, int groupId, Dictionary<string, string> data)
        {
            PnPDatabase db = dlm.GetPnPDatabase();
            PnPTable linegroupTable = db.Tables["P3dLineGroup"];
            if (linegroupTable == null)
            {
                return false;
            }

            PnPRow linegroupRow = linegroupTable.Rows.Find(groupId);
            if (linegroupRow == null)
            {
                return false;
            }

            db.StartTransaction();
            foreach (KeyValuePair<string, string> pair in data)
            {
                // Null values are skipped so the row keeps its current value;
                // FindOrCreateLineGroup relies on this to leave template defaults in place for
                // blank attributes.
                if (pair.Value != null)
                {
                    linegroupRow[pair.Key] = pair.Value;
                }
            }
            db.CommitTransaction();
            return true;
        }

        /// <summary>
        /// Find LineGroup RowId by Tag.
        /// </summary>
        /// <param name="dlm"></param>
        /// <param name="tag">the tag of line group</param>
        /// <returns>
        /// line group unique identifier(RowId of LineGroup record) if succeeded, -1 is failed.
        /// </returns>
        public static int FindLineGroup(DataLinksManager dlm, string tag)
        {
            PnPDatabase db = dlm.GetPnPDatabase();
            PnPTable linegroupTable = db.Tables["P3dLineGroup"];
            if (linegroupTable == null)
            {
                return -1;
            }

            // Single quotes are doubled so the tag stays one literal; A'B becomes Tag='A''B', and
            // a null tag becomes Tag=''.
            string filter = "Tag='" + (tag ?? string.Empty).Replace("'", "''") + "'";
            PnPRow[] res = linegroupTable.Select(filter);
            if (res != null && res.Length > 0)
            {
                // If several rows share the tag, the first row returned by Select wins.
                return res[0].RowId;
            }
            return -1;
        }

        /// <summary>
        /// Find an existing LineGroup by its number.
        /// Create a new LineGroup and set its number to the given value when there is not found.
        /// </summary>
        /// <param name="dlm"></param>
        /// <param name="tag">the tag of line group</param>
        /// <param name="model">PCF Model</param>
        /// <returns>
        /// line group unique identifier(RowId of LineGroup record) if succeeded, -1 if failed.
        /// </returns>
        public static int FindOrCreateLineGroup(DataLinksManager dlm, string tag, Autodesk.ProcessPower.PCFIn.PCFModel model)
        {
            // Treats empty text or the word "null" in any letter case as no value, so "NULL" from
            // a PCF attribute becomes null and is then skipped by ModifyLineGroup.
            string ValueOrNull(string str)
            {
                if (string.IsNullOrEmpty(str) || string.Compare(str, "null", StringComparison.OrdinalIgnoreCase) == 0)
                    return null;
                return str;
            }
            int groupId = -1;
            // An empty tag gives a fresh line group holding only template defaults; Number and Tag
            // are left unset, so each such call creates a separate group.
            if (string.IsNullOrEmpty(tag))
            {
                groupId = CreateUnassignedLineGroup(dlm);
                return groupId;
            }

            // Reusing an existing group by tag keeps repeated imports of the same line on one line
            // group instead of making duplicates.
            groupId = FindLineGroup(dlm, tag);
            if (groupId != -1)
            {
                return groupId;
            }

            groupId = CreateUnassignedLineGroup(dlm);
            // Number and Tag both get the tag; tracing and insulation specs come from the PCF
            // model's header attributes, e.g. TRACING-SPEC "NULL" is dropped and the template
            // value stays.
            Dictionary<string, string> data = new Dictionary<string, string>
            {
                { "Number", tag },
                { "Tag", tag },
                { "TracingSpec", ValueOrNull(model.Attributes["TRACING-SPEC"]) },
                { "InsulationSpec", ValueOrNull(model.Attributes["INSULATION-SPEC"]) },
            };

            // The return value of the update is not checked; the id from CreateUnassignedLineGroup
            // is returned as is.
            ModifyLineGroup(dlm, groupId, data);
            return groupId;
        }

        // Get Data links manager
        public static DataLinksManager GetDataLinksManager()
        {
            Project project = P3dProject;
            DataLinksManager dlm = null;
            // Null when there is no current piping project.
            if(project != null)
            {
                dlm = project.DataLinksManager;
            }
            return dlm;
        }
        
        public static PipingObjectAdder CreatePipingObjectAdder()
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            // Wraps the project's generic data links manager in the 3D-specific manager the adder
            // needs; the adder writes into the active document's database.
            DataLinksManager3d m_DataLinkMgr = DataLinksManager3d.Get3dManager(Utils.GetDataLinksManager());
            return new PipingObjectAdder(m_DataLinkMgr, db);
        }

        public static ObjectId GetSpecPartSymbolId(SpecPart specPart, Units units)
        {
            if (specPart == null)
            {
                // No spec part means no symbol, signalled by ObjectId.Null rather than an
                // exception.
                return ObjectId.Null;
            }

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            ObjectId symbolId = ObjectId.Null;
            try
            {
                // The content manager is disposed right after the lookup; any exception in
                // GetSymbol is swallowed and leaves symbolId as ObjectId.Null.
                using (ContentManager content = ContentManager.GetContentManager())
                {
                    symbolId = content.GetSymbol(specPart, db, units);
                }
            }
            catch (System.Exception)
            {
            }

            return symbolId;
        }
        public static double GetAssetPartLength(SpecPart specPart, Part part)
        {
            if ( specPart == null || part == null)
            {
                return 0;
            }

            // Only piping ports are read; the first one supplies the units the length is scaled
            // from, so a part without piping ports yields 0.
            PortCollection portCollection = part.GetPorts(PortType.ePiping);
            if (portCollection.Count == 0)
            {
                return 0;
            }

            string definition = specPart.Definition;
            if (string.IsNullOrEmpty(definition))
            {
                return 0;
            }

            double length = 0.0;
            char[] separator = new char[]{','};
            // The definition is a comma-separated list of NAME=VALUE words.
            string[] words = definition.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            if (definition.Length == 0)
            {
                return 0;
            }
            
            foreach (string word in words)
            {
                // The first word starting with an uppercase "L" supplies the length; e.g.
                // "D=100,L=50.5" gives 50.5. A word with no "=" is parsed whole, fails and leaves
                // length 0.
                if (word.StartsWith("L", StringComparison.Ordinal))
                {
                    TryParseInvariant(word.Substring(word.IndexOf("=", StringComparison.Ordinal) + 1).Trim(), out length);
                    break;
                }
            }

            // Scale converts from the first port's nominal diameter units to the project length
            // unit, so a length given in inches is returned in project units.
            double scale = NominalDiameter.GetScale(portCollection[0].NominalDiameter.EUnits, CurrentProjectLengthUnit);
            return length * scale;
        }

        public static bool IsTwoPortsOverlapped(Part part)
        {
            if (part == null)
                return false;

            PortCollection portCollection = part.GetPorts(PortType.ePiping);
            // True only for exactly two piping ports at the same position, i.e. a part with zero
            // length between its ends.
            if(2 == portCollection.Count && portCollection[0].Position == portCollection[1].Position)
            {
                return true;
            }
            return false;
        }

        public static bool IsTwoPortsOverlappedFlange(Part flange)
        {
            if (flange == null)
                return false;
            PartSizeProperties flangeSzProps = flange.PartSizeProperties;
            // The Type comparison ignores letter case, so "Flange" and "FLANGE" both count; other
            // part types return false without reading ports.
            if (flangeSzProps != null && !string.IsNullOrEmpty(flangeSzProps.Type) && flangeSzProps.Type.ToLower() == "flange")
            {
                return IsTwoPortsOverlapped(flange);
            }
           
            return false;
        }

        public static Units CurrentProjectLengthUnit
        {
            get
            {
                PipingProject project = (PipingProject)P3dProject;
                if (project != null)
                {
                    // Both international unit systems, FPS and metric, map to eStandard; US
                    // customary maps to eImperial; anything else or no project gives eUnknown.
                    if (project.ProjectUnitsType == ProjectUnitsType.eIntlFPS ||
                          project.ProjectUnitsType == ProjectUnitsType.eIntlMetric)
                    {
                        return Units.eStandard;
                    }
                    else if (project.ProjectUnitsType == ProjectUnitsType.eUSCustomary)
                    {
                        return Units.eImperial;
                    }
                }
                return Units.eUnknown;
            }
        }

        public static string GetPlant3DModelsDirectory()
        {
            Project project = P3dProject;
            if (project != null)
            {
                return project.ProjectDwgDirectory;
            }
            // Empty string, not null, when there is no project.
            return string.Empty;
        }
        
        /// <summary>
        /// Find a layer by name, create a new layer if not exist.
        /// </summary>
        /// <param name="layerName">layer name</param>
        /// <returns>ObjectId of the layer</returns>
        public static ObjectId FindOrCreateLayer(string layerName)
        {
            ObjectId layerId = ObjectId.Null;

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
            {
                // The layer table is opened for read and upgraded only when a layer has to be
                // added.
                LayerTable layerTable = trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                if (!layerTable.Has(layerName))
                {
                    using (LayerTableRecord layerRecord = new LayerTableRecord())
                    {
                        // Only a newly created layer is made red; an existing layer keeps its own
                        // color.
                        layerRecord.Color = Color.FromColor(System.Drawing.Color.Red);        
                        layerRecord.Name = layerName;
                        layerTable.UpgradeOpen();
                        layerTable.Add(layerRecord);
                        // Registering the new record with the transaction lets the commit finish
                        // it in the database.
                        trans.AddNewlyCreatedDBObject(layerRecord, true);
                        layerId = layerRecord.Id;
                    }
                }
                else
                {
                    LayerTableRecord layerRecord = trans.GetObject(layerTable[layerName], OpenMode.ForRead) as LayerTableRecord;
                    if (layerRecord != null)
                    {
                        layerId = layerRecord.Id;
                    }
                }

                // Commit runs on both paths, so the lookup and the possible new layer end
                // together.
                trans.Commit();
            }

            return layerId;
        }

        /// <summary>
        /// Find an unique block name, create a new block if not exist.
        /// </summary>
        /// <param name="blockName">block name</param>
        /// <returns>the block name</returns>
        public static ObjectId FindOrCreateBlock(string blockName)
        {
            ObjectId blockId = ObjectId.Null;

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
            {
                BlockTable blockTable = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Suffixes are always added to the original name, so if "B" and "B-1" exist the
                // result is "B-2", not "B-1-1".
                string oldBlockName = blockName;
                int i = 1;
                while(blockTable.Has(blockName))
                {
                    blockName = oldBlockName + "-" + i.ToString();
                    ++i;
                }

                // Unlike FindOrCreateLayer, a new block is always created; an existing name is
                // never reused, only made unique.
                using (BlockTableRecord blockRecord = new BlockTableRecord())
                {
                    blockRecord.Name = blockName;
                    blockTable.UpgradeOpen();
                    blockTable.Add(blockRecord);
                    trans.AddNewlyCreatedDBObject(blockRecord, true);
                    blockId = blockRecord.Id;
                }
                trans.Commit();
            }

            return blockId;
        }

        public static Part GetPartFromId(ObjectId partId)
        {
            Part part = null;
            using (Transaction trans = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartOpenCloseTransaction())
            {
                // The "as" cast gives null when the id is not a Part.
                part = trans.GetObject(partId, OpenMode.ForRead) as Part;
                trans.Commit();
            }
            return part;
        }

        /// <summary>
        /// Get the port position and end type
        /// </summary>
        /// <param name="partId">the part object Id</param>
        /// <returns>List of PartPort struct, empty list if failed</returns>
        public static List<PartPort> GetPartPortsFromId(ObjectId partId)
        {
            List<PartPort> ports = new List<PartPort>();
            using (Transaction trans = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartOpenCloseTransaction())
            {
                Part part = trans.GetObject(partId, OpenMode.ForRead) as Part;
                if (part != null)
                {
                    PortCollection portCol = part.GetPorts(PortType.ePiping);
                    PartSizeProperties partSize = part.PartSizeProperties;
                    if (partSize != null)
                    {
                        StringCollection partPortNames = partSize.PortNames;
                        // Ports are paired with port names by index, so if the counts differ no
                        // ports are returned.
                        if (partPortNames.Count == portCol.Count)
                        {
                            for (int i = 0; i < partPortNames.Count; ++i)
                            {
                                PartPort port = default(PartPort);
                                port.position = portCol[i].Position;
                                // The end condition comes from the size properties of the port
                                // with the same index, while the position comes from the port
                                // collection.
                                port.endType = partSize.Port(partPortNames[i]).EndCondition;
                                ports.Add(port);
                            }
                        }
                    }
                    trans.Commit();
                }
                // The list is empty when the id is not a Part, has no size properties or the
                // counts disagree.
                return ports;
            }
        }

        /// <summary>
        /// Get the connect ports of two parts by distance of ports
        /// </summary>
        /// <param name="srcId">the ObjectId of the source part</param>
        /// <param name="targetId">the target ObjectId</param>
        /// <param name="srcPort">the source part port pos and endtype, undefined if failed</param>
        /// <param name="targetPort">the target port pos and endtype, undefined if failed</param>
        /// <returns>True if succeeded, False if one of the parts is invalid</returns>
        public static bool GetConnectPorts(ObjectId srcId, ObjectId targetId, out PartPort srcPort, out PartPort targetPort)
        {
            // Both outputs get default values first so they are set even when the method returns
            // false.
            srcPort = new PartPort();
            targetPort = new PartPort();

            // An empty port list for either part ends the search with false.
            List<PartPort> srcPorts = GetPartPortsFromId(srcId);
            if (srcPorts == null || srcPorts.Count == 0)
            {
                return false;
            }

            List<PartPort> targetPorts = GetPartPortsFromId(targetId);
            if (targetPorts == null || targetPorts.Count == 0)
            {
                return false;
            }

            // Each source/target pair is stored as a one-entry dictionary key with its distance;
            // every key is a new object, so no two keys collide.
            Dictionary<Dictionary<PartPort, PartPort>, double> Diff = new Dictionary<Dictionary<PartPort,PartPort>,double>();
            foreach (PartPort sPort in srcPorts)
            {
                Point3d sPos = sPort.position;
                foreach (PartPort tPort in targetPorts)
                {
                    Point3d tPos = tPort.position;
                    var distance = sPos.DistanceTo(tPos);
                    var ports = new Dictionary<PartPort, PartPort>();
                    ports.Add(sPort, tPort);
                    
                    Diff.Add(ports, distance);
                }
            }

            // Sorting by distance brings the closest pair to the front; e.g. source ports at
            // (0,0,0) and (10,0,0) with target ports at (10,0,0) and (20,0,0) give distances 10,
            // 20, 0 and 10, so the pair at distance 0 is chosen.
            Diff = Diff.OrderBy(o => o.Value).ToDictionary(o => o.Key, o => o.Value);

            if (Diff.Count > 0)
            {
                // The first key's single entry holds the source port as key and the target port as
                // value.
                srcPort = Diff.Keys.ElementAt(0).Keys.ElementAt(0);
                targetPort = Diff.Keys.ElementAt(0).Values.ElementAt(0);
            }
            // With both lists non-empty there is always at least one pair, so true always comes
            // with a chosen pair.
            return true;
        }

        public static void PrintMessage(string message)
        {
            // Newlines before and after keep the message on its own line on the command line.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                "\n{0}\n", message);
        }
        public static void PrintDebugMessage(string message)
        {
        }

        #region Dump files on disk with wildcard chars
        private static bool CheckFilter(string sFilterText, string sInputText, bool bIgnoreCase)
        {
            // The wildcard pattern is anchored at both ends, so "*.pcf" does not match
            // "a.pcf.bak".
            if ((bIgnoreCase ? new Wildcard(sFilterText, RegexOptions.IgnoreCase) : new Wildcard(sFilterText)).IsMatch(sInputText))
                return true;
            return false;
        }

        // This method does not search in sub-directories.
        public static StringCollection GetFilesWithWildcardsCheck(string dirPath, string sFilterText)
        {
            var matches = new StringCollection();

            if (Directory.Exists(dirPath))
            {
                foreach (string sFilename in Directory.GetFiles(dirPath))
                {
                    //trim filename
                    int iPos = sFilename.LastIndexOf("\\", StringComparison.Ordinal);
                    // Only the file name after the last backslash is tested against the filter;
                    // the full path is what gets added.
                    string sFilenameOnly = sFilename.Substring(iPos + 1);

                    // Matching ignores case, so "*.pcf" also finds "LINE.PCF".
                    if (CheckFilter(sFilterText, sFilenameOnly, true))
                    {
                        matches.Add(sFilename);
                    }
                }
            }
            return matches;
        }

        public static StringCollection GetMatchedFileEntries(string filePath)
        {
            var matchedFilePaths = new StringCollection();

            // Use Wildcard chars
            if (filePath.Contains("?") || filePath.Contains("*"))
            {
                //filename contains wildcard chars
                string dirPath = System.IO.Path.GetDirectoryName(filePath);

                // Wildcards in the directory part make the directory missing, so such paths give
                // an empty result.
                if (!string.IsNullOrEmpty(dirPath) && Directory.Exists(dirPath))
                {
                    //split filename and ext
                    int iPos = filePath.LastIndexOf("\\", StringComparison.Ordinal);
                    // The filter is the last path segment, e.g. "C:\\pcf\\line?.pcf" gives
                    // directory "C:\\pcf" and filter "line?.pcf".
                    string sFilter = filePath.Substring(iPos + 1);

                    //get all the files match filter
                    matchedFilePaths  = Utils.GetFilesWithWildcardsCheck(dirPath, sFilter);
                }
            }
            else if (File.Exists(filePath))
            {
                // A plain path is returned only if the file exists; otherwise the result is empty.
                matchedFilePaths.Add(filePath);
            }
            return matchedFilePaths;
        }
        #endregion
    }

    #region Matching Wild Chars string
    /// <summary>
    /// A Regex built from a file wildcard pattern, where * means any run of characters and ? means
    /// exactly one.
    /// </summary>
    class Wildcard : Regex
    {
        public Wildcard(string pattern)
            : base(WildcardToRegex(pattern))
        {
        }

        public Wildcard(string pattern, RegexOptions options)
            : base(WildcardToRegex(pattern), options)
        {
        }

        public static string WildcardToRegex(string pattern)
        {
            // Regex.Escape turns * and ? into \* and \? and escapes dots, which are then replaced;
            // "line?.pcf" becomes ^line.\.pcf$.
            return "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
        }
    }
    #endregion

    #region HelpHookup
    class HelpHookup
    {
        /// <summary>
        /// Topic ids passed to InvokeHelp for the PCF-to-pipe dialog and its settings dialog.
        /// </summary>
        public const string P3D_TOPIC_ID_PCF_TO_PIPE_DIALOG = "PcfToPipeDialog";
        public const string P3D_TOPIC_ID_PCF_TO_PIPE_SETTING = "PcfToPipeSettingsDialog";

        public static void InvokeHelp(string topicID)
        {
            // A null topic shows no help.
            if (null == topicID)
                return;
            // The topic id is turned into a help URL and opened with no parent control.
            System.Windows.Forms.Help.ShowHelp(null, Autodesk.ProcessPower.Common.RegUtils.GetWBHUrl(topicID));
        }
    }
    #endregion
}
