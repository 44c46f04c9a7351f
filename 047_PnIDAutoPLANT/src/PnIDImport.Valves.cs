/*
 * Converts imported valve and link records (nozzles, reducers, tie-ins, spec items) into P&ID
 * assets in the active drawing, and wires them to line segments. ConvertValves first runs
 * FixValidateValve to split each record into one entity per body block, assigning actuators and
 * annotations to the nearest body. It then creates each asset, sets its properties, connects it
 * through ConnectValve and ConnectInlineAsset, and adds annotations. For control valves it also
 * creates a separate actuator asset. ConvertLinks follows the same create, property and annotation
 * sequence for link parts. Both return a count of failures plus errors, and every stage logs
 * through WriteLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices.Core;
using ADBX = Autodesk.AutoCAD.DatabaseServices;
using ACG = Autodesk.AutoCAD.Geometry;

using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnIDObjects;

#pragma warning disable CS1591
namespace PnID_AutoPLANT
{
    public partial class PnIDImport
    {
        /// <summary>
        /// Fills slineIds with the ids of every model-space entity whose runtime class derives from
        /// the P&amp;ID LineSegment. A null collection is replaced and an existing one is emptied,
        /// so the caller always gets only this scan's results.
        /// </summary>
        public void FetchLineSegments(ref ObjectIdCollection slineIds, Database db)
        {
            if (slineIds == null)
                slineIds = new ObjectIdCollection();
            slineIds.Clear();
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                // Both the block table and model space are opened read-only; the scan only reads
                // object classes and never changes the database.
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(
                    bt[BlockTableRecord.ModelSpace],
                    OpenMode.ForRead
                );

                // Search for a line segment
                foreach (ObjectId id in btr)
                {
                    try
                    {
                        // Class lookup can throw for some ids; the catch skips that id so one bad
                        // entry does not abort the whole scan.
                        if (id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Autodesk.ProcessPower.PnIDObjects.LineSegment))))
                            slineIds.Add(id);
                    }
                    catch
                    {
                        continue;
                    }
                }
                if (tr != null)
                    tr.Commit();
            }
        }

        /// <summary>
        /// Joins the line segment of apeSline to the one of apeSlineConn through LineUtil, with
        /// bFrom choosing the end. The return value only reports whether the connect call threw.
        /// The check that follows affects the log text but not the result.
        /// </summary>
        public bool ConnectSline(AutoPlantEntity apeSline, AutoPlantEntity apeSlineConn, bool bFrom, Database db, DataLinksManager dlm)
        {
            bool res = false;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                // Connect the lines
                try
                {
                    WriteLog(String.Format("Attempting connection between {0} - {1}", apeSline.AtLinkId, apeSlineConn.AtLinkId), -1);
                    // Both PpIds must already be set, which means the segments were created
                    // earlier in the import. MakeAcDbObjectId turns the data-link ids into drawing
                    // ObjectIds.
                    LineUtil.ConnectLineWithLine(
                        PlantPnIDProject.DataLinksManager.MakeAcDbObjectId(apeSline.PpId),
                        PlantPnIDProject.DataLinksManager.MakeAcDbObjectId(apeSlineConn.PpId),
                        bFrom);
                    res = true;
                }
                catch
                {
                    WriteLog(String.Format("Connection between {0} - {1} FAILURE.", apeSline.AtLinkId, apeSlineConn.AtLinkId), -1);
                    // The early return also leaves the transaction without a Commit; the using
                    // block still disposes it.
                    return res;
                }

                try
                {
                    LineSegment sline1 = tr.GetObject(PlantPnIDProject.DataLinksManager.MakeAcDbObjectId(apeSline.PpId), OpenMode.ForRead) as LineSegment;
                    LineSegment sline2 = tr.GetObject(PlantPnIDProject.DataLinksManager.MakeAcDbObjectId(apeSlineConn.PpId), OpenMode.ForRead) as LineSegment;
                    if (sline1 != null && sline2 != null)
                    {
                        bool bSuccess = false;
                        // Connection is confirmed by scanning the first segment's line-object
                        // collection for the second segment's ObjectId. A match logs SUCCESS and a
                        // miss logs FAILURE.
                        foreach (LineObject lo in sline1.GetLineObjectCollection(null))
                        {
                            if (lo.ObjectId == PlantPnIDProject.DataLinksManager.MakeAcDbObjectId(apeSlineConn.PpId))
                            {
                                bSuccess = true;
                                break;
                            }
                        }
                        if (bSuccess)
                        {
                            WriteLog(String.Format("Connection between {0} - {1} SUCCESS.", apeSline.AtLinkId, apeSlineConn.AtLinkId), -1);
                        }
                        else
                        {
                            WriteLog(String.Format("Connection between {0} - {1} FAILURE.", apeSline.AtLinkId, apeSlineConn.AtLinkId), -1);
                        }
                    }
                }
                catch 
                { 
                }
                if (tr != null)
                    tr.Commit();
            }
            return res;
        }

        /// <summary>
        /// Returns failed conversions plus accumulated errors, so 0 means everything converted
        /// cleanly. Returns 1 without converting anything if the HandValves mapping section is
        /// absent. The Actuators section is optional and may stay null.
        /// </summary>
        public int ConvertValves(ICollection<AutoPlantEntity> valveList, ICollection<AutoPlantEntity> lineList, ICollection<AutoPlantEntity> signalLineList, ObjectIdCollection convertedEnts)
        {
            int convertedNumber = 0;
            int convertedFail = 0;
            int errors = 0;
            Database db = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            DataLinksManager dlm = PlantPnIDProject.DataLinksManager;

            Section sectionValves = null;
            if(Mapping.Sections.TryGetValue("HandValves", out sectionValves) == false)
            {
                WriteLog("Error: HandValves section is missing in the mapping. Can't convert valves.", 1);
                return 1;
            }

            Section sectionActuators = null;
            // The result is ignored on purpose. A missing Actuators section just leaves
            // sectionActuators null for ExtractActuator and FixValidateValve.
            Mapping.Sections.TryGetValue("Actuators", out sectionActuators);

            WriteLog("Converting valves...", 1);
            foreach (AutoPlantEntity ent in valveList)
            {
                WriteLog(String.Format("Valve {0}: Attempting to convert...", ent.AtLinkId), 2);

                // FixValidateValve may split one source record into several valve entities, one
                // per body block. It can also add none when no body block exists, and then this
                // record produces no asset.
                List<AutoPlantEntity> cgValves = new List<AutoPlantEntity>();
                errors += FixValidateValve(ent, sectionActuators, cgValves);

                foreach(AutoPlantEntity valveEnt in cgValves)
                {
                    try
                    {
                        // With no mapped class the valve is counted as failed and skipped before
                        // any drawing change is made.
                        Section.ClassDsc aclass = FindClassInMap(valveEnt, sectionValves, true);
                        if (aclass == null)
                        {
                            convertedFail++;
                            continue;
                        }

                        PartType ptype = PartType.Valve;
                        Section.ClassDsc actuatorClass = null;
                        // ExtractActuator also reports the actuator's mapping class. The
                        // actuator's name decides the part type: ReliefValveActuator makes a
                        // relief valve whose actuator block is merged into the valve body. Any
                        // other actuator makes a control valve.
                        AutoPlantEntity actuatorEnt = ExtractActuator(valveEnt, sectionActuators, out actuatorClass);
                        if (actuatorEnt != null)
                        {
                            if (string.Compare(actuatorClass.Name, "ReliefValveActuator", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // Appending the actuator's first block id makes it part of the
                                // relief valve asset itself, rather than a separate actuator
                                // asset.
                                valveEnt.EntityIds.Add(actuatorEnt.EntityIds[0]);
                                ptype = PartType.ReliefValve;
                            }
                            else
                            {
                                ptype = PartType.ControlValve;
                                string VCODE;
                                // For control valves a non-empty VCODE overwrites VTYP, so the
                                // valve-type property mapping picks up the control code instead.
                                if (valveEnt.Properties.TryGetValue("VCODE", out VCODE) && !string.IsNullOrEmpty(VCODE))
                                {
                                    valveEnt.Properties["VTYP"] = VCODE;
                                }
                            }
                        }

                        ObjectId ent_id = ObjectId.Null;
                        PpObjectId pp_id = PpObjectId.Null;
                        bool renumber;

                        // CreateAsset yields both the drawing ObjectId and the data-link
                        // PpObjectId. It also reports through renumber whether the tag must be
                        // renumbered, which SetProperties and the actuator creation reuse below.
                        if (CreateAsset(db, aclass, sectionValves, valveEnt, ptype, out ent_id, out pp_id, convertedEnts, true, out renumber) == false)
                        {
                            WriteLog(String.Format("Valve {0}: Conversion FAILURE.", valveEnt.AtLinkId), 2);
                            convertedFail++;
                            continue;
                        }

                        // PpId must be stored before ConnectValve, because ConnectInlineAsset
                        // resolves the valve's drawing object from it.
                        valveEnt.PpId = pp_id;
                        ++convertedNumber;

                        // The order matters: properties are set after the asset exists, and
                        // annotations are created after connection. Connecting can move the valve
                        // onto a line, so annotations are then placed against its final position.
                        errors += SetProperties(pp_id, valveEnt, sectionValves.Properties, aclass.ExtraProperties, renumber);

                        // Connect it
                        if (!ConnectValve(valveEnt, lineList, signalLineList, db, dlm))
                        {
                            errors++;
                        }

                        // Create annotations now
                        errors += CreateAnnotations(aclass, sectionValves, valveEnt, ptype, ent_id, convertedEnts);

                        if (ptype == PartType.ControlValve)
                        {
                            PpObjectId actuator_pp_id = PpObjectId.Null;
                            ObjectId actuator_ent_id = ObjectId.Null;
                            // The valve's renumber result is passed in as the actuator's renumber
                            // flag and is then overwritten by the actuator's own result. Failure
                            // to create or to attach the actuator counts as an error, but the
                            // valve itself still counts as converted.
                            if (!CreateAsset(db, actuatorClass, sectionActuators, actuatorEnt, PartType.Actuator, out actuator_ent_id, out actuator_pp_id, convertedEnts, renumber, out renumber))
                            {
                                WriteLog(String.Format("Error: failed to create actuator for a valve with KeyTag={0}, LinkId={1}", valveEnt.KeyTag, valveEnt.Id), -1);
                                errors++;
                            }
                            else if (!ConnectActuator(ent_id, actuator_ent_id, aclass.Name))
                            {
                                WriteLog(String.Format("Error: failed to connect actuator to control valve with KeyTag={0}", valveEnt.KeyTag), -1);
                                errors++;
                            }
                        }

                        WriteLog(String.Format("Valve {0}: Conversion SUCCESS.", valveEnt.AtLinkId), 2);
                    }
                    catch
                    {
                        // Any exception skips this valve without a log entry or a failure count.
                        // If it happens after CreateAsset, the valve has already been counted as
                        // converted.
                        continue;
                    }
                }
            }
            WriteLog(String.Format("Converted {0} valves.", convertedNumber), 1);
            if (convertedFail > 0)
            {
                WriteLog(String.Format("Error: failed to convert {0} valves.", convertedFail), 1);
            }
            return convertedFail + errors;
        }

        /// <summary>
        /// Normalises one raw valve record into body entities appended to valves, and returns the
        /// number of problems found. Actuator blocks are pulled out first, then the remaining ids
        /// are split into body block references and other entities. One body keeps the original
        /// record; several bodies get one new record each, with actuators, annotations and
        /// leftovers assigned by distance.
        /// </summary>
        public int FixValidateValve(AutoPlantEntity ent, Section actSection, List<AutoPlantEntity> valves)
        {
            int errors = 0;
            ObjectIdCollection aids = new ObjectIdCollection();
            // The loop ends only when ExtractActuator returns null, so termination depends on each
            // call moving past the actuator it returned.
            while (true)
            {
                // Extract actuators
                Section.ClassDsc actuatorClass;
                AutoPlantEntity actuatorEnt = ExtractActuator(ent, actSection, out actuatorClass);
                if (actuatorEnt == null)
                    break;

                if (actuatorEnt.EntityIds.Count == 0)
                {
                    // Counted during query
                    errors++;
                    continue;
                }
                else if (actuatorEnt.EntityIds.Count == 1)
                {
                    // Only the first block id of each actuator is kept. An actuator with several
                    // block references is counted as an error and also reduced to its first id.
                    aids.Add(actuatorEnt.EntityIds[0]);
                }
                else
                {
                    // Multiple block references - counted during query
                    errors++;
                    aids.Add(actuatorEnt.EntityIds[0]);
                }
            }

            // Extract body and optional annotations into different lists
            ObjectIdCollection bids = new ObjectIdCollection();
            ObjectIdCollection other_ids = new ObjectIdCollection();
            foreach (ObjectId oid in ent.EntityIds)
            {
                // Any block reference in the record is treated as a valve body. Text, lines and
                // other entities are set aside in other_ids.
                if (oid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(BlockReference))))
                    bids.Add(oid);
                else
                    other_ids.Add(oid);
            }

            if (bids.Count == 0)
            {
                // Skip it, logging its parameters
                WriteLog(String.Format("Error: missing body block reference in a valve with KeyTag={0}, LinkId={1}", ent.KeyTag, ent.Id), -1);
                ++errors;
                // With no body block the record is not added to valves, so ConvertValves converts
                // nothing for it.
                return errors;
            }
            else if (bids.Count == 1)
            {
                // Validate it
                ent.ObjectId = bids[0];
                // EntityIds is replaced by the body list, so the body id comes first and any
                // actuator id appended below follows it. Non-block ids move to AnnotationIds
                // instead.
                ent.EntityIds = bids;
                valves.Add(ent);

                if (aids.Count == 0)
                {
                    // Nothing to do
                }
                else if (aids.Count == 1)
                {
                    // Just append the actuator part of this valve
                    ent.EntityIds.Add(aids[0]);
                }
                else
                {
                    // This is an error. Log it and use the first aids item
                    WriteLog(String.Format("Error: multiple actuators in a valve with KeyTag={0}, LinkId={1}. First one is used.", ent.KeyTag, ent.Id), -1);
                    ++errors;
                    ent.EntityIds.Add(aids[0]);
                }

                // Add the rest as annotations
                foreach (ObjectId oid in other_ids)
                {
                    ent.AnnotationIds.Add(oid);
                }
                return errors;
            }
            else // More than 1, split ent into subsets
            {
                // Generate new AutoPlantEntities, one for each valve body
                foreach (ObjectId oid in bids)
                {
                    // Each body becomes its own entity carrying the source's project, link and
                    // AtLink identifiers and its Properties. Its EntityIds starts with only the
                    // body id.
                    AutoPlantEntity e = new AutoPlantEntity();
                    {
                        e.ObjectId = oid;
                        e.ProjId = ent.ProjId;
                        e.LinkTab = ent.LinkTab;
                        e.LinkId = ent.LinkId;
                        e.AtLinkTab = ent.AtLinkTab;
                        e.AtLinkId = ent.AtLinkId;
                        e.Properties = ent.Properties;
                        // This becomes primary Id
                        e.EntityIds.Add(oid);
                        valves.Add(e);
                    }
                    using (Transaction tr = oid.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        try
                        {
                            BlockReference block = tr.GetObject(oid, OpenMode.ForRead) as BlockReference;
                            // LeaderPoint holds the body's insertion point and is the reference
                            // for every nearest-body search below. If the read fails, it stays at
                            // its default value.
                            e.LeaderPoint = block.Position;
                        }
                        catch
                        {
                        }
                        tr.Commit();
                    }
                }

                // Process actuators
                foreach (ObjectId oid in aids)
                {
                    using (Transaction tr = oid.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        try
                        {
                            BlockReference block = tr.GetObject(oid, OpenMode.ForRead) as BlockReference;
                            Point3d point = block.Position;
                            double minDist = 0;
                            AutoPlantEntity minEnt = null;

                            foreach (AutoPlantEntity bodyEnt in valves)
                            {
                                // Only bodies that have just their body id are considered, so each
                                // body receives at most one actuator. Once every body has one,
                                // further actuators log an error.
                                if (bodyEnt.EntityIds.Count == 1)
                                {
                                    // Example: an actuator at (10,0,0) with bodies at (0,0,0) and
                                    // (12,0,0) gives distances 10 and 2, so it goes to the second
                                    // body. On equal distances the earlier body in the list wins,
                                    // because the test uses strict less-than.
                                    double dist = point.DistanceTo(bodyEnt.LeaderPoint);
                                    if (minEnt == null || dist < minDist)
                                    {
                                        minEnt = bodyEnt;
                                        minDist = dist;
                                    }
                                }
                            }
                            if (minEnt == null)
                            {
                                WriteLog(String.Format("Error: too many acuators in a valve with KeyTag={0}, LinkId={1}. First one is used.", ent.KeyTag, ent.Id), -1);
                                ++errors;
                            }
                            else
                            {
                                // Assign this acuator to the closest valve
                                minEnt.EntityIds.Add(oid);
                            }
                        }
                        catch
                        {
                        }
                        tr.Commit();
                    }
                }

                // Process annotations
                foreach (ObjectId oid in ent.AnnotationIds)
                {
                    using (Transaction tr = oid.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        try
                        {
                            Entity e = tr.GetObject(oid, OpenMode.ForRead) as Entity;
                            Point3d point = new Point3d();
                            if (e is BlockReference)
                            {
                                point = (e as BlockReference).Position;
                            }
                            else
                            {
                                // Calculate extents 
                                Extents3d extents = new Extents3d();
                                if (CalculateExtents(e, ref extents) == false)
                                {
                                    errors++;
                                    // CalculateExtents failing means the entity's position is
                                    // unknown, so it is counted as an error and left unassigned.
                                    WriteLog(String.Format("Error: unrecognized annotion in a valve with KeyTag={0}, LinkId={1}. First one is used.", ent.KeyTag, ent.Id), -1);
                                    continue;
                                }
                                // Midpoint of the bounding box. For example, min (0,0,0) and max
                                // (4,2,0) give (2,1,0).
                                point = extents.MinPoint + 0.5 * (extents.MaxPoint - extents.MinPoint);
                            }
                            // Find the closest body
                            double minDist = 0;
                            AutoPlantEntity minEnt = null;
                            foreach (AutoPlantEntity bodyEnt in valves)
                            {
                                double dist = point.DistanceTo(bodyEnt.LeaderPoint);
                                if (minEnt == null || dist < minDist)
                                {
                                    minEnt = bodyEnt;
                                    minDist = dist;
                                }
                            }
                            if (minEnt == null)
                            {
                                errors++;
                                // Skip annotation
                            }
                            else
                            {
                                // Assign this annotation to the closest valve
                                minEnt.AnnotationIds.Add(oid);
                            }
                        }
                        catch
                        {
                        }
                        tr.Commit();
                    }
                }

                // Process other entities
                foreach (ObjectId oid in other_ids)
                {
                    using (Transaction tr = oid.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        try
                        {
                            Entity e = tr.GetObject(oid, OpenMode.ForRead) as Entity;
                            // Calculate extents 
                            Extents3d extents = new Extents3d();
                            if (CalculateExtents(e, ref extents) == false)
                            {
                                errors++;
                                continue;
                            }
                            Point3d point = extents.MinPoint + 0.5 * (extents.MaxPoint - extents.MinPoint);
                            // Find the closest body
                            double minDist = 0;
                            AutoPlantEntity minEnt = null;
                            foreach (AutoPlantEntity bodyEnt in valves)
                            {
                                double dist = point.DistanceTo(bodyEnt.LeaderPoint);
                                if (minEnt == null || dist < minDist)
                                {
                                    minEnt = bodyEnt;
                                    minDist = dist;
                                }
                            }
                            if (minEnt == null)
                            {
                                errors++;
                                // Skip annotation
                            }
                            else
                            {
                                // Assign this part to the closest valve
                                minEnt.AnnotationIds.Add(oid);
                            }
                        }
                        catch
                        {
                        }
                        tr.Commit();
                    }
                }
                return errors;
            }
        }

        /// <summary>
        /// Looks for a pipe line whose KeyTag equals the valve's RUN_ID property and passes it to
        /// ConnectInlineAsset as the preferred line. With no RUN_ID or no match, null is passed and
        /// only the fallback searches run.
        /// </summary>
        public bool ConnectValve(AutoPlantEntity valveEnt, ICollection<AutoPlantEntity> lineList, ICollection<AutoPlantEntity> signalLineList, Database db, DataLinksManager dlm)
        {
            // Fetch RUN_ID anf finid matching line
            AutoPlantEntity line = null;
            if (lineList != null && valveEnt.Properties.ContainsKey("RUN_ID"))
            {
                string RUN_ID = valveEnt.Properties["RUN_ID"];
                if (!string.IsNullOrEmpty(RUN_ID))
                {
                    foreach (AutoPlantEntity line1 in lineList)
                    {
                        // Only the first line with a matching KeyTag is used.
                        if (line1.KeyTag == RUN_ID)
                        {
                            line = line1;
                            break;
                        }
                    }
                }
            }
            bool bConnected = ConnectInlineAsset(valveEnt, line, lineList, signalLineList, db, dlm);
            if (!bConnected)
            {
                WriteLog(String.Format("Valve {0}: Error: No connections made or honored.", valveEnt.AtLinkId), -1);
            }
            return bConnected;
        }

        /// <summary>
        /// Returns true if the asset already sits on a line segment, or if it was snapped to a line
        /// and connected. The search order is: the preferred line, then every other line in
        /// lineList, then the signal lines. The first line with a usable closest point wins.
        /// </summary>
        public bool ConnectInlineAsset(AutoPlantEntity valveEnt, AutoPlantEntity line, ICollection<AutoPlantEntity> lineList, ICollection<AutoPlantEntity> signalLineList, Database db, DataLinksManager dlm)
        {
            bool bConnected = false;
            ObjectId valveId = dlm.MakeAcDbObjectId(valveEnt.PpId, db);
            ObjectId lineId = ObjectId.Null;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    Asset valve = tr.GetObject(valveId, OpenMode.ForRead) as Asset;
                    // An asset that already reports line segments is left untouched and no new
                    // connection is attempted.
                    if (valve.LineSegmentIds != null && valve.LineSegmentIds.Count > 0)
                    {
                        // Already connected
                        bConnected = true;
                    }
                    else
                    {
                        if (line != null)
                        {
                            // Connect valve to target line
                            lineId = ConnectValveToLine(tr, db, dlm, valve, line);
                        }

                        if (lineId.IsNull && lineList != null)
                        {
                            // Try to fetch a matching line
                            foreach (AutoPlantEntity line1 in lineList)
                            {
                                // The preferred line was already tried above, so it is skipped
                                // here.
                                if (line1 == line)
                                    continue;

                                lineId = ConnectValveToLine(tr, db, dlm, valve, line1);
                                if (!lineId.IsNull)
                                    break;
                            }
                        }

                        if (lineId.IsNull && signalLineList != null)
                        {
                            // Can't connect - at least, move it to the nearest signal line
                            foreach (AutoPlantEntity line1 in signalLineList)
                            {
                                lineId = ConnectValveToLine(tr, db, dlm, valve, line1);
                                if (!lineId.IsNull)
                                    break;
                            }
                        }

                    }
                }
                catch
                {
                }
                // Committing keeps any position change made by ConnectValveToLine before the
                // connection is made outside this transaction.
                tr.Commit();
            }
            // Connect it
            if (!bConnected && !lineId.IsNull)
            {
                try
                {
                    // The valve is attached to the segment that ConnectValveToLine returned.
                    // Exceptions leave bConnected false, which ConnectValve logs as an error.
                    LineUtil.ConnectLineWithAsset(lineId, valveId, AssetContext.AssetConnects);
                    bConnected = true;
                }
                catch
                {
                }
            }
            return bConnected;
        }
        /// <summary>
        /// Tries each segment of the line in LinePpIds order. At the first segment where
        /// GetClosestPoint succeeds, the asset is reopened for write, moved to that point, and the
        /// segment's ObjectId is returned. Returns ObjectId.Null if no segment qualifies or
        /// anything throws.
        /// </summary>
        public ObjectId ConnectValveToLine(Transaction tr, Database db, DataLinksManager dlm, Asset valve, AutoPlantEntity line)
        {
            try
            {
                foreach (PpObjectId pid in line.LinePpIds)
                {
                    ObjectId id = dlm.MakeAcDbObjectId(pid, db);
                    LineSegment LnSeg = tr.GetObject(id, OpenMode.ForRead) as LineSegment;
                    Point3d point;
                    if (GetClosestPoint(LnSeg, valve.Position, out point, true))
                    {
                        // Move it there
                        valve = tr.GetObject(valve.ObjectId, OpenMode.ForWrite) as Asset;
                        valve.Position = point;
                        return id;
                    }
                }
            }
            catch
            {
            }
            return ObjectId.Null;
        }

        /// <summary>
        /// Converts link-type parts into assets and returns failures plus errors. The part type is
        /// chosen from TagType: run terminators are skipped without being counted, nozzles,
        /// reducers, tie-ins and spec items get their own types, and anything else becomes a
        /// generic Asset. Returns 1 if the Links mapping section is missing.
        /// </summary>
        public int ConvertLinks(ICollection<AutoPlantEntity> entList, ICollection<AutoPlantEntity> eqpList, ICollection<AutoPlantEntity> lineList, ObjectIdCollection convertedEnts)
        {
            int convertedNumber = 0;
            int convertedFail = 0;
            int errors = 0;
            Database db = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            DataLinksManager dlm = PlantPnIDProject.DataLinksManager;

            Section sectionLinks = null;
            if (Mapping.Sections.TryGetValue("Links", out sectionLinks) == false)
            {
                WriteLog("Error: Links section is missing in the mapping. Can't convert nozzles.", 1);
                return 1;
            }
            WriteLog("Converting nozzles, reducers, tieins...", 1);
            foreach (AutoPlantEntity ent in entList)
            {
                // Fetch class name from the mapping table
                PartType ptype = PartType.Asset;
                if (string.Compare(ent.TagType, "AT_PID_RUNTERM", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    continue;
                }
                else if (string.Compare(ent.TagType, "AT_PID_NOZZLE", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    ptype = PartType.Nozzle;
                }
                else if (string.Compare(ent.TagType, "AT_PID_REDUCER", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    ptype = PartType.Reducer;
                }
                else if (string.Compare(ent.TagType, "AT_TIEIN", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    ptype = PartType.Tiein;
                }
                else if (string.Compare(ent.TagType, "AT_SPEC_ITEM", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    ptype = PartType.SpecItem;
                }

                Section.ClassDsc aclass = FindClassInMap(ent, sectionLinks, true);
                if (aclass == null)
                {
                    convertedFail++;
                    continue;
                }

                // Populate ent.EntityIds with all collected ids
                bool bodyFound = false;
                // Afterwards ObjectId holds a DBPoint or null, and the drawable body sits in
                // EntityIds. A non-point ObjectId is moved into EntityIds; a point ObjectId is
                // left in place.
                if (!ent.ObjectId.IsNull)
                {
                    // Discard DBPoints - they can't be converted
                    if (!ent.ObjectId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(DBPoint))))
                    {
                        if (!ent.EntityIds.Contains(ent.ObjectId))
                        {
                            ent.EntityIds.Add(ent.ObjectId);
                            // bodyFound becomes true only when the id was newly added. A body that
                            // was already in EntityIds leaves it false.
                            bodyFound = true;
                        }
                        ent.ObjectId = ObjectId.Null;
                    }
                }
                else
                {
                    // With no ObjectId, the first DBPoint in EntityIds is pulled out and stored as
                    // ObjectId, so it is not converted as part of the body.
                    ObjectId bodyId = ObjectId.Null;
                    foreach (ObjectId id in ent.EntityIds)
                    {
                        if (id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(DBPoint))))
                        {
                            bodyId = id;
                            break;
                        }
                    }
                    if (!bodyId.IsNull)
                    {
                        ent.EntityIds.Remove(bodyId);
                        ent.ObjectId = bodyId;
                    }
                }

                // When the mapping asks to skip parts without attributes, tie-ins and spec items
                // with no body found are counted as failures and skipped. Other part types
                // continue.
                if (!bodyFound && sectionLinks.SkipPartWithoutAttributes)
                {
                    if ((ptype == PartType.Tiein || ptype == PartType.SpecItem))
                    {
                        WriteLog(String.Format("Error: skipped part without a bubble KeyTag={0}, LinkId={1}", ent.KeyTag, ent.Id), -1);
                        convertedFail++;
                        continue;
                    }
                }

                // Create asset and retrieve 
                ObjectId ent_id = ObjectId.Null;
                PpObjectId pp_id = PpObjectId.Null;
                bool renumber;
                if (CreateAsset(db, aclass, sectionLinks, ent, ptype, out ent_id, out pp_id, convertedEnts, true, out renumber) == false)
                {
                    convertedFail++;
                    continue;
                }

                ent.PpId = pp_id;
                ++convertedNumber;

                // Set properties
                switch (ptype)
                {
                    case PartType.Nozzle:
                        // Nozzles and reducers go through their own connect routines, which
                        // receive the renumber flag. All other types only get their mapped
                        // properties set.
                        errors += ConnectNozzle(ent, sectionLinks, aclass, eqpList, lineList, renumber);
                        break;
                    case PartType.Reducer:
                        errors += ConnectReducer(ent, sectionLinks, aclass, lineList, renumber);
                        break;
                    default:
                        errors += SetProperties(ent.PpId, ent, sectionLinks.Properties, aclass.ExtraProperties, renumber);
                        break;
                }
                // Annotations are created for every converted part whatever its type, and their
                // error count is added.
                errors += CreateAnnotations(aclass, sectionLinks, ent, ptype, ent_id, convertedEnts);
            }
            WriteLog(String.Format("Converted {0} objects.", convertedNumber), 1);
            if (convertedFail > 0)
            {
                WriteLog(String.Format("Error: failed to convert {0} objects.", convertedFail), 1);
            }
            return convertedFail + errors;
        }
    }
}
#pragma warning restore CS1591
