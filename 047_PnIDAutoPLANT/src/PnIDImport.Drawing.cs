/*
 * Converts AutoPLANT P&ID objects in the active AutoCAD drawing into Plant P&ID parts.
 * ConvertPIDDwg scans model space and uses ReadXdata to sort every object that carries xdata into
 * a dictionary keyed by link table and then by link Id. Block references and lines that carry no
 * xdata are kept in separate lists. The records are then cleaned up by Substitute,
 * UpdatePropertiesFromXml and FixValidateProcessLines, and passed to per-category converters in a
 * fixed order. Those converters share the obsoleteEntities collection, the Mapping and the
 * m_KeyTagMap state, and the collected source objects are erased in a last transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using CommonUIUtils = Autodesk.ProcessPower.PnPCommonUiUtils.CommonUIUtils;
using DataColumn = System.Data.DataColumn;
using DataRow = System.Data.DataRow;
using DataTable = System.Data.DataTable;
using Exception = System.Exception;
using MessageBox = System.Windows.Forms.MessageBox;
using PpObjectId = Autodesk.ProcessPower.DataLinks.PpObjectId;

namespace PnID_AutoPLANT
{
    public partial class PnIDImport
    {
        /// <summary>
        /// Returns true only when the whole pass reaches its end. Any exception that escapes,
        /// including a missing Mapping, is shown in a message box with the full exception text,
        /// logged, and turns the result into false. Failures on single entities are caught locally
        /// or counted in errCount, so they never fail the pass.
        /// </summary>
        public bool ConvertPIDDwg()
        {
            try
            {
                // Every converter below looks up sections in Mapping. Throwing here sends control
                // to the outer catch, so nothing in the drawing is touched.
                if (Mapping == null)
                {
                    throw new Exception(@"Mapping file isn't specified");
                }
                var acActiveDoc = Application.DocumentManager.MdiActiveDocument;
                var acCurDb = acActiveDoc.Database;

                var editor = acActiveDoc.Editor;

                WriteLog(string.Format(@"Converting {0} ...", acActiveDoc.Name), 0);
                InitDwgAcquisitions();

                // A failure to set this system variable is ignored, so conversion goes on with the
                // current setting.
                try
                {
                    Application.SetSystemVariable("WipeoutFrame", 0);
                }
                catch { } 

                // Filled by ReadXdata: the outer key is the record's Tab (a link table name such
                // as "PROC_LNK"), the inner key is its Id, or a negative number for a duplicate
                // Id.
                var tableEntList = new Dictionary<string, Dictionary<string, AutoPlantEntity>>();
                // Block references without xdata; used later for flow arrows and generic block
                // conversion.
                ObjectIdCollection blkEntList = new ObjectIdCollection();
                // Lines, lightweight polylines and 2D polylines without xdata; these become signal
                // lines. Other curve types are not collected.
                ObjectIdCollection lineEntList = new ObjectIdCollection();
                var flowArrows = new Dictionary<ObjectId, FlowArrowInfo>();
                var linkAssets = new ObjectIdCollection();
                var errCount = 0;

                // Open-close transaction used only for reading. New records from later phases are
                // added to tableEntList before it commits.
                using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = acCurDb.TransactionManager.StartOpenCloseTransaction())
                {
                    BlockTable blkt = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

                    foreach (ObjectId entId in (trans.GetObject(blkt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord))
                    {
                        try
                        {
                            // DBPoint objects are skipped before they are opened. This same code
                            // appends DBPoints in FixValidateProcessLines and ConvertEquipments.
                            if (entId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.DBPoint))))
                                continue;

                            DBObject obj =
                                trans.GetObject(entId, OpenMode.ForRead);

                            bool bHasXdata;
                            // ReadXdata both stores a tagged object and reports whether it had
                            // xdata. Only objects without xdata are sorted into the block or line
                            // lists, so a tagged block never appears in blkEntList.
                            ReadXdata(obj, tableEntList, out bHasXdata);
                            if (!bHasXdata)
                            {
                                RXClass objClass = entId.ObjectClass;
                                if (objClass.IsDerivedFrom(RXObject.GetClass(typeof(BlockReference))))
                                {
                                    blkEntList.Add(entId);
                                }
                                else if (objClass.IsDerivedFrom(RXObject.GetClass(typeof(Line))) ||
                                    objClass.IsDerivedFrom(RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Polyline))) ||
                                    objClass.IsDerivedFrom(RXObject.GetClass(typeof(Polyline2d))))
                                {
                                    lineEntList.Add(entId);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    var obsLinksForErase = new ObjectIdCollection();
                    // Maps a connected object to the record that has claimed it. Several records
                    // that lack their own object and point at the same connected object then
                    // collapse into one record.
                    var newLines = new Dictionary<ObjectId, AutoPlantEntity>();

                    // Second pass: it resolves records that have no ObjectId of their own by
                    // attaching them to an object they are connected to.
                    foreach (KeyValuePair<string, Dictionary<string, AutoPlantEntity>> pair in tableEntList)
                    {
                        StringCollection removeList = new StringCollection();
                        foreach (KeyValuePair<string, AutoPlantEntity> p in pair.Value)
                        {
                            var entId = p.Value.ObjectId;
                            if (entId.IsNull)
                            {
                                // A record with no entities, no bubble and no attribute has
                                // nothing to convert and is dropped. Removal waits for removeList
                                // because a dictionary cannot change while it is being enumerated.
                                if ((p.Value.EntityIds.Count == 0) &&
                                    (p.Value.BubbleId.IsNull) &&
                                    (p.Value.AttributeId().IsNull))
                                {
                                    removeList.Add(p.Key);
                                    continue;
                                }

                                ObjectId aid = ObjectId.Null;
                                // Picks the first connected id that is still valid and not erased.
                                // If none qualifies, the record is kept unchanged.
                                foreach (ObjectId id in p.Value.ConnectedIds)
                                {
                                    if (id.IsValid && !id.IsErased)
                                    {
                                        aid = id;
                                        break;
                                    }
                                }

                                if (!aid.IsNull)
                                {
                                    AutoPlantEntity apEnt = null;
                                    // Example: records A and B both list connected object X. A
                                    // comes first, reads X's xdata, merges it and registers
                                    // newLines[X] = A. When B arrives, it is merged into A and
                                    // removed.
                                    if (newLines.TryGetValue(aid, out apEnt))
                                    {
                                        apEnt.Merge(p.Value);

                                        removeList.Add(p.Key);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            bool bHasXData;
                                            // Reads the connected object's own xdata and merges it
                                            // into the current record. The current record, not the
                                            // one read from X, is the one kept under newLines.
                                            apEnt = AutoPlantEntity.ReadXdata(trans.GetObject(aid, OpenMode.ForRead),
                                                                          out bHasXData);
                                            if (apEnt != null)
                                            {
                                                p.Value.Merge(apEnt);

                                                newLines[aid] = p.Value;

                                                // Objects connected to X are queued so their xdata
                                                // is read after this loop. Adding them to
                                                // tableEntList now would change a dictionary under
                                                // enumeration.
                                                foreach (ObjectId id in apEnt.ConnectedIds)
                                                {
                                                    if (id.IsValid && !id.IsErased && !linkAssets.Contains(id))
                                                    {
                                                        linkAssets.Add(id);
                                                    }
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }

                            }
                        }
                        foreach (string text in removeList)
                        {
                            pair.Value.Remove(text);
                        }
                    }

                    // Queued objects go through ReadXdata like model-space objects, so a duplicate
                    // Id is merged or stored under a negative key by its rules.
                    foreach (ObjectId entId in linkAssets)
                    {
                        try
                        {
                            DBObject obj =
                                trans.GetObject(entId, OpenMode.ForRead);

                            bool bHasXdata;
                            ReadXdata(obj, tableEntList, out bHasXdata);
                        }
                        catch
                        {
                        }
                    }

                    trans.Commit();
                }

                // Flow arrows are taken only from the untagged block references, after the scan
                // transaction has closed.
                flowArrows = GetFlowArrows(acCurDb, blkEntList);

                // In a layout (TileMode off) with a model-space viewport current (CVPORT not 1),
                // paper space is entered first, so the zoom runs from paper space before model
                // space is entered again.
                if (!acCurDb.TileMode && Convert.ToInt32(Application.GetSystemVariable("CVPORT")) != 1)
                {
                    CommonUIUtils.acedPspace();
                }

                Autodesk.AutoCAD.Internal.Utils.ZoomAuto(1, 0, 0, 0, 0);

                CommonUIUtils.acedMspace();

                var obsoleteEntities = new ObjectIdCollection();

                // These are live Values views of the inner dictionaries. Records that Substitute,
                // UpdatePropertiesFromXml or FixValidateProcessLines later add or remove show up
                // in them. A null view means the table was absent, and that category is skipped.
                ICollection<AutoPlantEntity> equipments = null;
                if (tableEntList.ContainsKey("EQP_LNK"))
                {
                    equipments = tableEntList["EQP_LNK"].Values;
                }
                ICollection<AutoPlantEntity> lines = null;
                if (tableEntList.ContainsKey("PROC_LNK"))
                {
                    lines = tableEntList["PROC_LNK"].Values;
                }
                ICollection<AutoPlantEntity> links = null;
                if (tableEntList.ContainsKey("PID_LNK"))
                {
                    links = tableEntList["PID_LNK"].Values;
                }
                ICollection<AutoPlantEntity> valves = null;
                if (tableEntList.ContainsKey("VAL_LNK"))
                {
                    valves = tableEntList["VAL_LNK"].Values;
                }
                ICollection<AutoPlantEntity> instruments = null;
                if (tableEntList.ContainsKey("INST_LNK"))
                {
                    instruments = tableEntList["INST_LNK"].Values;
                }
                ICollection<AutoPlantEntity> offpages = null;
                if (tableEntList.ContainsKey("PID_TLNK"))
                {
                    offpages = tableEntList["PID_TLNK"].Values;
                }

                if (equipments != null)
                {
                    // Equipment substitution runs before properties are applied, so records it
                    // removes never receive key_link data.
                    Substitute(tableEntList["EQP_LNK"], "EQP_LNK", obsoleteEntities);
                }

                // Applies key_link data to every table. Passing a null default table lets
                // GetXmlForTagType choose the source table per tag type. Records missing from the
                // map may be removed here when their section asks to skip broken links.
                if ((m_KeyTagMap != null) && (m_KeyTagMap.Count > 0))
                {
                    foreach (KeyValuePair<string, Dictionary<string, AutoPlantEntity>> pair in tableEntList)
                    {
                        UpdatePropertiesFromXml(pair.Value, pair.Key, null);
                    }
                }

                if (tableEntList.ContainsKey("PROC_LNK"))
                {
                    Dictionary<string, AutoPlantEntity> procEntList = tableEntList["PROC_LNK"];
                    // Process lines created by FixValidateProcessLines have no properties yet, so
                    // the whole PROC_LNK table is updated again, but only when new lines were
                    // added.
                    if (FixValidateProcessLines(procEntList, "PROC_LNK"))
                    {
                        UpdatePropertiesFromXml(procEntList, "PROC_LNK", null);
                    }
                }

                // The order of the converters matters. Equipment comes before process lines, and
                // process lines come before links, instruments, valves and off-page connectors,
                // which all receive lines. ConvertSignalLines fills signalLinks before
                // instruments, valves and blocks use it.
                if (equipments != null)
                {
                    errCount += ConvertEquipments(equipments, obsoleteEntities);
                }

                // ConnectCorners is on while process lines convert and off for signal lines. It is
                // switched on again for all later steps and left on when the method ends.
                Helper.ConnectCorners = true;
                if (lines != null)
                {
                    errCount += ConvertProcessLines(lines, links, obsoleteEntities, blkEntList, flowArrows);
                }
                Helper.ConnectCorners = false;

                var signalLinks = new List<AutoPlantEntity>();
                if (lineEntList.Count > 0)
                {
                    errCount += ConvertSignalLines(lineEntList, obsoleteEntities, signalLinks, flowArrows);
                }

                Helper.ConnectCorners = true;

                if (links != null)
                {
                    errCount += ConvertLinks(links, equipments, lines, obsoleteEntities);
                }

                if (instruments != null)
                {
                    errCount += ConvertInstruments(instruments, lines, signalLinks,
                        obsoleteEntities, blkEntList, flowArrows);
                }

                if (valves != null)
                {
                    // Valves are updated a second time with m_RunConnXml as the fixed source
                    // table, so their rows come from it and not from GetXmlForTagType.
                    UpdatePropertiesFromXml(tableEntList["VAL_LNK"], "VAL_LNK", m_RunConnXml);
                    errCount += ConvertValves(valves, lines, signalLinks, obsoleteEntities);
                }

                if (offpages != null)
                {
                    errCount += ConvertOffpageConnectors(offpages, lines, obsoleteEntities);
                }

                if (blkEntList.Count > 0)
                {
                    errCount += ConvertBlocks(blkEntList, lines, signalLinks, obsoleteEntities);
                }

                // Flow arrow conversion is also gated on blkEntList being non-empty, since
                // flowArrows was built from that list.
                if (blkEntList.Count > 0)
                {
                    errCount += ConvertFlowArrows(flowArrows, lines, signalLinks, obsoleteEntities);
                }

                editor.Regen();

                ConnectSlines();

                // Leaders are connected only after all parts exist, so a leader can find its
                // target part.
                if (links != null)
                {
                    WriteLog(@"Connecting Asset leaders...", 1);
                    ConnectAssetLeaders(links, obsoleteEntities);
                }

                if (instruments != null)
                {
                    WriteLog(@"Connecting Instrument leaders...", 1);
                    ConnectAssetLeaders(instruments, obsoleteEntities);
                }

                // Erasing is held until the end so every converter can still read the source
                // objects. A failure to open or erase any one id is ignored, and the rest are
                // still erased.
                using (Transaction trans = acCurDb.TransactionManager.StartOpenCloseTransaction())
                {
                    foreach (ObjectId id in obsoleteEntities)
                    {
                        try
                        {
                            DBObject obj = trans.GetObject(id, OpenMode.ForWrite);
                            obj.Erase();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    trans.Commit();
                }
                // errCount also includes the warning counts that the converters add to their error
                // counts.
                WriteLog(string.Format(@"Convertion finished with {0} errors", errCount), 0);

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                WriteLog("Convertion failed.", 0);
            }
            return false;
        }

        /// <summary>
        /// Sorts a tagged object's record into tableEntList by Tab and then by Id. A new table gets
        /// a new inner dictionary. A new Id is added as it is. With an existing Id, if both records
        /// own an ObjectId, the new one goes under the first free negative key "-1", "-2", and so
        /// on; otherwise it is merged into the existing record. Example: if "12" and "-1" exist and
        /// another "12" with its own object arrives, it is stored as "-2". When
        /// AutoPlantEntity.ReadXdata returns null, nothing is stored.
        /// </summary>
        public void ReadXdata(DBObject obj, Dictionary<string, Dictionary<string, AutoPlantEntity>> tableEntList, out bool bHasXdata)
        {
            var apEnt = AutoPlantEntity.ReadXdata(obj, out bHasXdata);
            if (apEnt != null)
            {
                Dictionary<string, AutoPlantEntity> apEntList = null;
                if (!tableEntList.TryGetValue(apEnt.Tab, out apEntList))
                {
                    apEntList = new Dictionary<string, AutoPlantEntity>();
                    tableEntList.Add(apEnt.Tab, apEntList);
                    apEntList.Add(apEnt.Id, apEnt);
                }
                else
                {
                    AutoPlantEntity xent = null;
                    if (apEntList.TryGetValue(apEnt.Id, out xent))
                    {
                        if (!xent.ObjectId.IsNull && !apEnt.ObjectId.IsNull)
                        {
                            int id = -1;
                            while (true)
                            {
                                var nid = id.ToString();
                                if (!apEntList.ContainsKey(nid))
                                {
                                    apEntList.Add(nid, apEnt);
                                    break;
                                }
                                else
                                {
                                    id--;
                                }
                            }
                        }
                        else
                            xent.Merge(apEnt);
                    }
                    else
                    {
                        apEntList.Add(apEnt.Id, apEnt);
                    }
                }
            }
        }

        /// <summary>
        /// Groups non-process PROC_LNK records (segments) under process-line records and creates
        /// new process lines where none exist. Returns true if any line was added to lineList. Any
        /// exception ends the method quietly, and it then returns whether a line had been added
        /// before the failure.
        /// </summary>
        public bool FixValidateProcessLines(Dictionary<string, AutoPlantEntity> lineList, string tblName)
        {
            var res = false;
            Dictionary<string, KeyTag> tagMap = null;
            if (m_KeyTagMap != null)
            {
                m_KeyTagMap.TryGetValue(tblName, out tagMap);
            }
            
            try
            {
                // First pass: collects the object ids already owned by process-line records, and
                // those records by KeyTag, so the segments they hold are not grouped again.
                Dictionary<ObjectId, bool> usedIds = new Dictionary<ObjectId, bool>();
                Dictionary<string, AutoPlantEntity> existProcLines = new Dictionary<string, AutoPlantEntity>();
                foreach (AutoPlantEntity apenti in lineList.Values)
                {
                    if (string.Compare(apenti.TagType, Helper.AT_PROCESS, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        foreach (ObjectId id in apenti.EntityIds)
                        {
                            usedIds[id] = true;
                        }
                        if (!string.IsNullOrEmpty(apenti.KeyTag))
                        {
                            existProcLines[apenti.KeyTag] = apenti;
                        }
                    }
                }

                Dictionary<string, AutoPlantEntity> subLines = new Dictionary<string, AutoPlantEntity>();
                var sublineCount = 0;
                foreach (AutoPlantEntity apenti in lineList.Values)
                {
                    if (string.Compare(apenti.TagType, Helper.AT_PROCESS, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        // A segment with no object gets a new DBPoint in model space of the
                        // working database. Its ObjectId is what the process line will reference.
                        // If creation fails, the id stays null and the segment is skipped below.
                        if (apenti.ObjectId.IsNull)
                        {
                            Database db = HostApplicationServices.WorkingDatabase;
                            using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
                            {
                                try
                                {
                                    BlockTable blkt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                                    BlockTableRecord model = trans.GetObject(blkt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                                    DBPoint newPoint = new DBPoint();
                                    apenti.ObjectId = model.AppendEntity(newPoint);
                                    trans.AddNewlyCreatedDBObject(newPoint, true);
                                }
                                catch
                                {
                                }
                                trans.Commit();
                            }
                        }

                        if (!apenti.ObjectId.IsNull)
                        {
                            if (!usedIds.ContainsKey(apenti.ObjectId))
                            {
                                bool newBarkingLine = false;

                                string lineId = null;
                                // A segment with LINE_ID joins the existing process line with that
                                // KeyTag, or else a line created earlier in this call for the same
                                // LINE_ID. Failing both, it starts a new line keyed by LINE_ID.
                                if (apenti.Properties.TryGetValue("LINE_ID", out lineId))
                                {
                                    AutoPlantEntity processLine = null;
                                    if (existProcLines.TryGetValue(lineId, out processLine))
                                    {
                                        if (processLine != null)
                                        {
                                            processLine.EntityIds.Add(apenti.ObjectId);
                                        }
                                    }
                                    else
                                    {
                                        if (subLines.TryGetValue(lineId, out processLine))
                                        {
                                            if (processLine != null)
                                            {
                                                processLine.EntityIds.Add(apenti.ObjectId);
                                            }
                                        }
                                        else
                                            newBarkingLine = true;
                                    }
                                }
                                else
                                {
                                    // Without LINE_ID, each segment becomes its own line under a
                                    // negative id that is not yet a key in lineList. Example: if
                                    // "-1" is taken, sublineCount steps from 0 to -1 and then -2,
                                    // and "-2" is used. The counter keeps falling for later
                                    // segments.
                                    newBarkingLine = true;
                                    do
                                    {
                                        --sublineCount;
                                        lineId = sublineCount.ToString();
                                    } while (lineList.ContainsKey(lineId));
                                }

                                if (newBarkingLine)
                                {
                                    //create the new process line
                                    AutoPlantEntity newProcessLine =
                                        new AutoPlantEntity
                                    {
                                        KeyTag = lineId,
                                        TagType = Helper.AT_PROCESS,
                                        LinkTab = tblName,
                                        AtLinkTab = tblName
                                    };

                                    newProcessLine.EntityIds.Add(apenti.ObjectId);

                                    subLines[lineId] = newProcessLine;
                                }
                            }

                        }
                    }
                } 

                foreach (KeyValuePair<string, AutoPlantEntity> item in subLines)
                {
                    AutoPlantEntity apent = item.Value;
                    string linkId = item.Key;

                    // Uses the key of the first key_link entry whose type and value match the new
                    // line. An entry with an empty key stops the search and keeps the LINE_ID or
                    // negative id.
                    if (tagMap != null)
                    {
                        foreach (KeyValuePair<string, KeyTag> pair in tagMap)
                        {
                            if (pair.Value.Type == apent.TagType &&
                                pair.Value.Value == apent.KeyTag)
                            {
                                if (string.IsNullOrEmpty(pair.Key))
                                {
                                    break;
                                }
                                linkId = pair.Key;
                                break;
                            }
                        }
                    }

                    apent.AtLinkId = linkId;
                    apent.LinkId = linkId;
                    
                    // Stores the line under linkId, replacing any record already under that key.
                    // This happens after the enumeration of lineList has finished.
                    lineList[linkId] = apent;
                    res = true;
                }
            }
            catch
            {
            }

            return (res);
        }

        /// <summary>
        /// For equipment records that have no object, no annotations, a single block-reference
        /// entity and no key_link entry, this looks for another record in the same table that has
        /// its own object and a single block reference at the same position within Helper.m_Tol. On
        /// the first match, the other record's block is queued in convertedEnts for erasure and
        /// replaced by this record's block, and this record is dropped.
        /// </summary>
        public void Substitute(Dictionary<string, AutoPlantEntity> entList, string tblName, ObjectIdCollection convertedEnts)
        {
            Dictionary<string, KeyTag> tagMap = null;
            if (m_KeyTagMap != null)
            {
                m_KeyTagMap.TryGetValue(tblName, out tagMap);
            }

            var removeList = new StringCollection();
            foreach (KeyValuePair<string, AutoPlantEntity> pair in entList)
            {
                AutoPlantEntity apEnt = pair.Value;
                if (apEnt.ObjectId.IsNull &&
                    (apEnt.AnnotationIds.Count == 0) &&
                    (apEnt.EntityIds.Count == 1))
                {
                    if (apEnt.EntityIds[0].ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference))))
                    {
                        KeyTag keyTagInfo = null;
                        if ((tagMap == null) || (!tagMap.TryGetValue(apEnt.Id, out keyTagInfo)))
                        {
                            var pt = Point3d.Origin;
                            using (Transaction trans = apEnt.EntityIds[0].Database.TransactionManager.StartOpenCloseTransaction())
                            {
                                try
                                {
                                    pt = (trans.GetObject(apEnt.EntityIds[0],
                                        OpenMode.ForRead) as BlockReference).Position;
                                }
                                catch
                                {
                                }
                                trans.Commit();
                            }

                            foreach (KeyValuePair<string, AutoPlantEntity> pair1 in entList)
                            {
                                AutoPlantEntity apEnt1 = pair1.Value;
                                // Reference comparison skips the record being tested, so it cannot
                                // match its own block.
                                if ((object)apEnt1 == (object)apEnt) continue;
                                if (!apEnt1.ObjectId.IsNull &&
                                    (apEnt1.EntityIds.Count == 1))
                                {
                                    if (apEnt1.EntityIds[0].ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference))))
                                    {
                                        Point3d pt1 = Point3d.Origin;
                                        using (Transaction trans = apEnt1.EntityIds[0].Database.TransactionManager.StartOpenCloseTransaction())
                                        {
                                            try
                                            {
                                                pt1 = (trans.GetObject(apEnt1.EntityIds[0],
                                                    OpenMode.ForRead) as BlockReference).Position;
                                            }
                                            catch
                                            {
                                            }
                                            trans.Commit();
                                        }
                                        if (pt.IsEqualTo(pt1, Helper.m_Tol))
                                        {
                                            removeList.Add(pair.Key);
                                            convertedEnts.Add(apEnt1.EntityIds[0]);
                                            apEnt1.EntityIds[0] = apEnt.EntityIds[0];
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            foreach (string text in removeList)
            {
                entList.Remove(text);
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted DataTable.Select literal, for
        /// example P'1 becomes P''1. Null stays null, and string.Format then writes an empty
        /// literal.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Copies key_link data onto each record of one table. It does nothing when m_KeyTagMap has
        /// no entry for the table. defaultTable, when given, is the only per-tag source table;
        /// otherwise GetXmlForTagType chooses one. Records missing from the map are logged and, if
        /// their section sets SkipPartWithBrokenLink, removed from entList.
        /// </summary>
        public void UpdatePropertiesFromXml(Dictionary<string, AutoPlantEntity> entList, string tblName, DataTable defaultTable)
        {
            Dictionary<string, KeyTag> tagMap = null;
            if (m_KeyTagMap == null || !m_KeyTagMap.TryGetValue(tblName, out tagMap))
            {
                return;
            }

            var skipBrokenLink = false;

            string keyTagName = null;

            // Maps the link table name to its section in the mapping. Only that section's
            // SkipPartWithBrokenLink flag is read. An unknown table leaves the flag off.
            if (string.Compare(tblName, "EQP_LNK", StringComparison.OrdinalIgnoreCase) == 0)
            {
                keyTagName = "Equipment";
            }
            else if (string.Compare(tblName, "VAL_LNK", StringComparison.OrdinalIgnoreCase) == 0)
            {
                keyTagName = "HandValves";
            }
            else if (string.Compare(tblName, "PID_LNK", StringComparison.OrdinalIgnoreCase) == 0)
            {
                keyTagName = "Links";
            }
            else if (string.Compare(tblName, "PID_TLNK", StringComparison.OrdinalIgnoreCase) == 0)
            {
                keyTagName = "Connectors";
            }
            else if (string.Compare(tblName, "INST_LNK", StringComparison.OrdinalIgnoreCase) == 0)
            {
                keyTagName = "Instrumentation";
            }
            else if (string.Compare(tblName, "PROC_LNK", StringComparison.OrdinalIgnoreCase) == 0)
            {
                keyTagName = "PipeLineGroups";
            }

            if (keyTagName != null)
            {
                Section sect = null;
                if (Mapping.Sections.TryGetValue(keyTagName, out sect))
                {
                    skipBrokenLink = sect.SkipPartWithBrokenLink;
                }
            }

            var removeList = new StringCollection();
            foreach (KeyValuePair<string, AutoPlantEntity> pair in entList)
            {
                AutoPlantEntity apEnt = pair.Value;
                try
                {
                    KeyTag keyTagInfo = null;
                    if (tagMap.TryGetValue(apEnt.Id, out keyTagInfo))
                    {
                        // The map wins: a differing KeyTag is logged and then overwritten, and
                        // TagType always comes from the map.
                        if ((apEnt.KeyTag != null) && (apEnt.KeyTag != keyTagInfo.Value))
                        {
                            WriteLog(string.Format("Warning: keytag={0} for link_tab={1},linkId={2} is different to keytag={3} in key_link.xml", (string)apEnt.KeyTag, (string)tblName, (string)apEnt.Id, (string)keyTagInfo.Value), -1);
                        }
                        apEnt.KeyTag = keyTagInfo.Value;
                        apEnt.TagType = keyTagInfo.Type;

                        DataTable tb = defaultTable;
                        if (tb == null)
                        {
                            tb = GetXmlForTagType(tblName, keyTagInfo.Type);
                        }

                        try
                        {
                            if (tb != null)
                            {
                                // Only the first row matching the key tag is used. Each column is
                                // copied as a string, so an empty (DBNull) cell becomes an empty
                                // string.
                                DataRow[] rows = tb.Select(string.Format(@"KEYTAG='{0}'", EscapeFilterValue(keyTagInfo.Value)));
                                if ((rows != null) && (rows.Length > 0))
                                {
                                    DataRow row = rows[0];
                                    foreach (DataColumn col in tb.Columns)
                                    {
                                        string name = col.ColumnName;

                                        string val = row[col].ToString();

                                        apEnt.Properties[name] = val;
                                    }
                                }
                                else
                                {
                                    // The KeyTag in this message has already been replaced by the
                                    // map value.
                                    WriteLog(string.Format("Warning: keytag={0} for link_tab={1},linkId={2} is missing in the {3}", (string)apEnt.KeyTag, (string)tblName, (string)apEnt.Id, (string)tb.TableName), -1);
                                }
                            }

                        }
                        catch
                        {
                        }

                        try
                        {
                            // Tag registry rows are applied after the per-type table, so a column
                            // present in both ends with the registry value. Only the first row
                            // whose TAG_TYPE matches, ignoring case, is copied.
                            if ((m_TagRegXml != null) && m_TagRegXml.Columns.Contains("TAG_TYPE"))
                            {
                                DataRow[] rows = m_TagRegXml.Select(string.Format(@"KEYTAG='{0}'", EscapeFilterValue(keyTagInfo.Value)));
                                foreach (DataRow row in rows)
                                {
                                    if (string.Compare(row["TAG_TYPE"].ToString(), apEnt.TagType, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        foreach (DataColumn col in m_TagRegXml.Columns)
                                        {
                                            string name = col.ColumnName;

                                            string val = row[col].ToString();

                                            apEnt.Properties[name] = val;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        catch {}
                    }
                    else
                    {
                        if (skipBrokenLink)
                        {
                            WriteLog(string.Format("Warning: missing info for link_tab={0},linkId={1} in key_link.xml. Part is skipped", tblName, apEnt.Id), -1);
                            removeList.Add(pair.Key);
                        }
                        else
                            WriteLog(string.Format("Warning: missing info for link_tab={0},linkId={1} in key_link.xml", tblName, apEnt.Id), -1);
                    }

                } catch {}
            }
            
            foreach (string text in removeList)
            {
                entList.Remove(text);
            }
        }

        /// <summary>
        /// Turns every equipment record into a Plant equipment part. Returns the sum of errors and
        /// warnings, or 1 when the mapping has no Equipment section. A record is counted as an
        /// error and skipped if no class is found for it, if it lacks attributes while the section
        /// requires them, if it has neither geometry nor attributes, or if CreateAsset fails.
        /// </summary>
        public int ConvertEquipments(ICollection<AutoPlantEntity> entList, ObjectIdCollection convertedEnts)
        {
            var partCount = 0;
            var errCount = 0;
            var warnCount = 0;

            Database currentDb = Application.DocumentManager.MdiActiveDocument.Database;
            Section sect = null;
            
            if (!Mapping.Sections.TryGetValue("Equipment", out sect))
            {
                WriteLog("Error: Equipment section is missing in the mapping. Can't convert equipments.",1);
                return 1;
            }

            WriteLog("Converting equipments...", 1);

            foreach (AutoPlantEntity apEnt in entList)
            {
                WriteLog(string.Format("Equipment {0}: Attempting to convert...", apEnt.AtLinkId), 2);

                var classDsc = FindClassInMap(apEnt, sect, true);

                if (classDsc == null)
                {
                    errCount++;
                    continue;
                }

                var attrId = apEnt.AttributeId();

                if (sect.SkipPartWithoutAttributes && attrId.IsNull)
                {
                    WriteLog(string.Format("Error: skipped equipment without attributes KeyTag={0}, LinkId={1}",
                                       apEnt.KeyTag, apEnt.Id), -1);
                    errCount++;
                    continue;
                }

                // Equipment with attributes but no geometry gets a DBPoint at the attribute
                // block's position, copying its entity properties, as its only entity. If creating
                // the point fails, CreateAsset is still tried with no entities.
                if (apEnt.EntityIds.Count == 0)
                {
                    if (attrId.IsNull)
                    {
                        WriteLog(string.Format("Error: skipped equipment without geometry KeyTag={0}, LinkId={1}",
                                           apEnt.KeyTag, apEnt.Id), -1);
                        errCount++;
                        continue;
                    }
                    // add fake entity
                    ObjectId newPointId = ObjectId.Null;
                    using (Transaction trans = attrId.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        try
                        {
                            var attrRef = trans.GetObject(attrId, OpenMode.ForRead) as BlockReference;
                            var blkt = trans.GetObject(attrId.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                            var model = trans.GetObject(blkt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                            DBPoint newPoint = new DBPoint(attrRef.Position);
                            newPoint.SetPropertiesFrom(attrRef);
                            newPointId = model.AppendEntity(newPoint);
                            trans.AddNewlyCreatedDBObject(newPoint, true);
                        }
                        catch { }
                        
                        trans.Commit();
                    }
                    
                    if (!newPointId.IsNull)
                    {
                        apEnt.EntityIds.Add(newPointId);
                    }
                }
                
                {
                    ObjectId partId = ObjectId.Null;
                    PpObjectId ppId = PpObjectId.Null;
                    bool connected;
                    if (!CreateAsset(currentDb, classDsc, sect, apEnt, PartType.Equipment, out partId, out ppId, convertedEnts, true, out connected))
                    {
                        errCount++;
                        continue;
                    }

                    // The Plant id is kept on the record for later steps. Warnings from setting
                    // properties and annotations are counted but do not stop the part.
                    apEnt.PpId = ppId;

                    partCount++;

                    warnCount += SetProperties(ppId, apEnt, sect.Properties, classDsc.ExtraProperties, connected);

                    warnCount += CreateAnnotations(classDsc, sect, apEnt, PartType.Equipment, partId, convertedEnts);
                }
            }

            WriteLog(string.Format("Converted {0} equipments.", partCount), 1);

            if (errCount > 0)
            {
                WriteLog(string.Format("Error: failed to convert {0} equipments.", errCount), 1);
            }

            return (errCount + warnCount);
        }
    }
}
