/*
 * Turns instrument-related import entities into P&ID assets and links them to equipment and
 * process lines. ConvertInstruments walks the instrument list and creates an asset for each part
 * through FindClassInMap, CreateAsset, SetProperties and CreateAnnotations; for control valves it
 * uses ExtractActuator to split off and create an actuator. It reads the HasLeader and LeaderIds
 * values that FindLeader sets on an entity. FindLeader finds leader lines geometrically, records
 * them, and removes them from the entity's own geometry. ConnectNozzle and ConnectReducer set
 * properties first, then connect the already-created asset to its equipment or lines by key tag.
 * Each method counts failures and logs them through WriteLog.
 */
namespace PnID_AutoPLANT
{
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.ProcessPower.DataLinks;
    using Autodesk.ProcessPower.PnIDObjects;
    using Autodesk.ProcessPower.ProjectManager;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data;
    
    /// <summary>
    /// A class that implements the process of converting objects inside documents of 
    /// the PnID Working Area to PnID intelligent objects in a PnID project.
    /// </summary>
    public partial class PnIDImport
    {
        /// <summary>
        /// Gets cropping line segment and its lead.
        /// </summary>
        public void FindLeader(AutoPlantEntity ent, PartType partType)
        {
            // First pass: the position of the first block reference in the entity becomes the tag
            // origin. The break after it means later block references are never tried, even if
            // reading the first one failed.
            bool bFromTagFound = false;
            Point3d fromTag = new Point3d();
            foreach (ObjectId blkrefId in ent.EntityIds)
            {
                if (!blkrefId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(BlockReference))))
                    continue;

                using (Transaction trans = blkrefId.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    try
                    {
                        BlockReference blkRef = trans.GetObject(blkrefId, OpenMode.ForRead) as BlockReference;
                        fromTag = blkRef.Position;
                        bFromTagFound = true;
                    }
                    catch
                    { }

                    trans.Commit();
                }

                break;
            }

            // Without a reference point nothing can be measured, so the entity keeps all its ids
            // and HasLeader is left unchanged.
            if (!bFromTagFound)
                return;

            // Second pass: the extents of the polylines that enclose the tag point are merged into
            // moduleExtents. For tie-ins every polyline is merged, whether or not it encloses the
            // point.
            bool bLeaderFound = false;
            Extents3d moduleExtents = new Extents3d();
            foreach (ObjectId polylineId in ent.EntityIds)
            {
                if (!polylineId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Polyline2d))))
                    continue;

                using (Transaction trans = polylineId.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    try
                    {
                        Polyline2d polyline = trans.GetObject(polylineId, OpenMode.ForRead) as Polyline2d;
                        Extents3d polyExtents = polyline.GeometricExtents;
                        if (partType != PartType.Tiein) // skip this "module extents" logic
                        {
                            // The containment test uses only X and Y, with inclusive bounds; Z is
                            // ignored.
                            if (!(polyExtents.MinPoint.X <= fromTag.X && polyExtents.MaxPoint.X >= fromTag.X &&
                              polyExtents.MinPoint.Y <= fromTag.Y && polyExtents.MaxPoint.Y >= fromTag.Y))
                            {
                                continue;
                            }
                        }

                        // The first matching polyline seeds moduleExtents, and later matches only
                        // grow it.
                        if (bLeaderFound)
                            moduleExtents.AddExtents(polyExtents);
                        else
                            moduleExtents = polyExtents;
                        bLeaderFound = true;
                    }
                    catch
                    { }

                    trans.Commit();
                }
            }

            bool bOSBL = false;
            Point3d osblPoint = Point3d.Origin;
            ObjectIdCollection leaderIds = new ObjectIdCollection();
            // No enclosing polyline was found, so leader lines are found instead by how much the
            // overall bounding box shrinks when a line is left out.
            if (!bLeaderFound)
            {
                moduleExtents = new Extents3d();
                if (CalculateExtents(ent.EntityIds, ref moduleExtents, false))
                {
                    // This is the XY area of the bounding box of all the entity's geometry.
                    double oldArea = (moduleExtents.MaxPoint.X - moduleExtents.MinPoint.X) *
                        (moduleExtents.MaxPoint.Y - moduleExtents.MinPoint.Y);

                    // newIds starts as a copy of every id. Lines are taken out one at a time and
                    // stay out only if they count as leaders.
                    ObjectIdCollection newIds = new ObjectIdCollection();
                    foreach (ObjectId entId in ent.EntityIds)
                    {
                        newIds.Add(entId);
                    }

                    foreach (ObjectId entId in ent.EntityIds)
                    {
                        if (!entId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Line))))
                            continue;

                        newIds.Remove(entId);

                        Extents3d newExtents = new Extents3d();
                        if (!CalculateExtents(newIds, ref newExtents, false))
                        {
                            newIds.Add(entId);
                            continue;
                        }

                        double newArea = (newExtents.MaxPoint.X - newExtents.MinPoint.X) *
                            (newExtents.MaxPoint.Y - newExtents.MinPoint.Y);

                        // If leaving the line out keeps at least 80% of the area, the line belongs
                        // to the symbol body and is put back. Example: with oldArea 100, a result
                        // of 90 puts the line back, while 70 makes it a leader.
                        if (newArea >= oldArea * 0.8)
                        {
                            newIds.Add(entId);
                            continue;
                        }

                        leaderIds.Add(entId);
                        // Only the first leader line sets osblPoint. Later leader lines are still
                        // collected but do not move it.
                        if (!bOSBL)
                        {
                            bOSBL = true;
                            using (Transaction trans = entId.Database.TransactionManager.StartOpenCloseTransaction())
                            {
                                try
                                {
                                    Line objline = trans.GetObject(entId, OpenMode.ForRead) as Line;
                                    // The endpoint farther from the tag is taken. Example: if the
                                    // start is 1 unit from the tag and the end is 10, osblPoint is
                                    // the end point. On a tie, StartPoint is used.
                                    if (objline.StartPoint.DistanceTo(fromTag) < objline.EndPoint.DistanceTo(fromTag))
                                        osblPoint = objline.EndPoint;
                                    else
                                        osblPoint = objline.StartPoint;
                                }
                                catch
                                { }

                                trans.Commit();
                            }
                        }

                        // The next line is measured against the shrunk box, so each later removal
                        // is compared with the body left after the earlier leaders were taken out.
                        oldArea = newArea;
                    }
                }
            }
            else
            {
                // With module extents known, a line is a leader when its endpoint farther from the
                // tag lies outside the extents, widened on each side by 5% of the line's length.
                foreach (ObjectId entId in ent.EntityIds)
                {
                    if (!entId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Line))))
                        continue;

                    using (Transaction trans = entId.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        try
                        {
                            Line objline = trans.GetObject(entId, OpenMode.ForRead) as Line;
                            Point3d leaderPoint = objline.StartPoint;
                            // The farther endpoint is kept. On a tie, StartPoint stays.
                            if (leaderPoint.DistanceTo(fromTag) < objline.EndPoint.DistanceTo(fromTag))
                                leaderPoint = objline.EndPoint;

                            // Example: a line of length 20 gives toler 1. With extents from 0 to
                            // 10 in X, a leader point at X 10.5 counts as inside and one at 11.5
                            // counts as outside.
                            double toler = 0.05 * objline.Length;
                            if (moduleExtents.MinPoint.X - toler > leaderPoint.X ||
                                    moduleExtents.MaxPoint.X + toler < leaderPoint.X ||
                                    moduleExtents.MinPoint.Y - toler > leaderPoint.Y ||
                                    moduleExtents.MaxPoint.Y + toler < leaderPoint.Y)
                            {
                                // Among several leader lines, the endpoint farthest from the tag
                                // becomes the leader point.
                                if (bOSBL)
                                {
                                    if (leaderPoint.DistanceTo(fromTag) > osblPoint.DistanceTo(fromTag))
                                    {
                                        osblPoint = leaderPoint;
                                    }
                                }
                                else
                                {
                                    bOSBL = true;
                                    osblPoint = leaderPoint;
                                }
                                leaderIds.Add(entId);
                            }
                        }
                        catch
                        { }

                        trans.Commit();
                    }
                }
            }

            // No leader line was found, so the entity is left unchanged.
            if (!bOSBL)
                return;

            // Every polyline whose XY extents enclose the leader point is also counted as part of
            // the leader.
            foreach (ObjectId entId in ent.EntityIds)
            {
                if (!entId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Polyline2d))))
                    continue;

                using (Transaction trans = entId.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    try
                    {
                        Polyline2d polyline = trans.GetObject(entId, OpenMode.ForRead) as Polyline2d;
                        Extents3d polyExtents = polyline.GeometricExtents;
                        if (polyExtents.MinPoint.X <= osblPoint.X && polyExtents.MaxPoint.X >= osblPoint.X &&
                            polyExtents.MinPoint.Y <= osblPoint.Y && polyExtents.MaxPoint.Y >= osblPoint.Y)
                        {
                            leaderIds.Add(entId);
                        }
                    }
                    catch
                    { }

                    trans.Commit();
                }
            }

            // The results are recorded on the entity for ConvertInstruments, which later converts
            // LeaderIds as signal lines.
            ent.HasLeader = true;
            ent.LeaderPoint = osblPoint;
            ent.LeaderIds = leaderIds;

            // The ids are removed only after every pass, because the passes above enumerate
            // EntityIds. Afterwards the instrument's own geometry no longer holds the leader.
            foreach (ObjectId entId in leaderIds)
            {
                ent.EntityIds.Remove(entId);
            }
        }

        /// <summary>
        /// Connect nozzle to equipment/process line.
        /// </summary>
        /// <returns>Number of errors</returns>
        public int ConnectNozzle(AutoPlantEntity ent, Section sec, Section.ClassDsc dsc,
            ICollection<AutoPlantEntity> eqpList, ICollection<AutoPlantEntity> lineList, bool bExisting)
        {
            // The count returned is the errors from SetProperties plus one for each failed
            // equipment or process-line connection.
            int errCount = 0;
            Database pnidDb = Application.DocumentManager.MdiActiveDocument.Database;
            DataLinksManager dlm = PlantPnIDProject.DataLinksManager;

            AutoPlantEntity eqp = null;
            string eqpKeyTag = null;
            // The equipment is the first entry whose KeyTag equals the nozzle's NEQUIP value. A
            // null list or a missing NEQUIP leaves eqp null, and no equipment connection is tried.
            if (eqpList != null && ent.Properties.TryGetValue("NEQUIP", out eqpKeyTag))
            {
                foreach (AutoPlantEntity eqpEnt in eqpList)
                {
                    if (eqpEnt.KeyTag != eqpKeyTag)
                        continue;

                    eqp = eqpEnt;
                    break;
                }
            }

            if (eqp != null)
            {
                // copy nozzle props from equipment if they were not set on the nozzle
                Dictionary<string, string> copyProps = new Dictionary<string, string>();
                // Each nozzle property is filled from its equipment counterpart only when the
                // nozzle value is missing or empty and the equipment value is not empty. Example:
                // NTYP "" with ETYP "A" makes NTYP "A", while NTYP "B" is kept.
                copyProps["NTYP"] = "ETYP";
                copyProps["NNUM"] = "ENUM";
                copyProps["NMULTI"] = "EMULTI";
                foreach (KeyValuePair<string, string> item in copyProps)
                {
                    string val = null;
                    if (ent.Properties.TryGetValue(item.Key, out val))
                    {
                        if (!string.IsNullOrEmpty(val))
                        {
                            continue;
                        }
                    }

                    if (eqp.Properties.TryGetValue(item.Value, out val))
                    {
                        if (!string.IsNullOrEmpty(val))
                        {
                            ent.Properties[item.Key] = val;
                        }
                    }
                }
            }

            // Properties are written after the copy so that the copied values are included, and
            // before any connection is made.
            errCount += SetProperties(ent.PpId, ent, sec.Properties, dsc.ExtraProperties, bExisting);

            if (eqp != null)
            {
                bool bConnected = false;
                // The data links manager turns the nozzle's PpId into its drawing ObjectId, which
                // the connection utilities need.
                ObjectId nozzleId = dlm.MakeAcDbObjectId(ent.PpId, pnidDb);
                PpObjectId eqpPpId = eqp.PpId;
                // Equipment without a PpId is never connected, so bConnected stays false and an
                // error is logged below.
                if (!eqpPpId.IsNull)
                {
                    ObjectId eqpId = dlm.MakeAcDbObjectId(eqp.PpId, pnidDb);
                    try
                    {
                        // An exception from the connection counts as failure and leads to the
                        // move-and-retry path below.
                        AssetUtil.ConnectNozzleWithAsset(nozzleId, eqpId);
                        bConnected = true;
                    }
                    catch
                    { }

                    // move the nozzle if it's not connected with the equipment
                    if (!bConnected)
                    {
                        bool bNozzleMoved = false;
                        using (Transaction trans = pnidDb.TransactionManager.StartOpenCloseTransaction())
                        {
                            try
                            {
                                Asset nozzle = trans.GetObject(nozzleId, OpenMode.ForRead) as Asset;
                                Point3d nozzlePosition = nozzle.Position;
                                Asset eqpAsset = trans.GetObject(eqpId, OpenMode.ForRead) as Asset;
                                Point3d closest = new Point3d();
                                // The nozzle is moved only when GetClosestPoint reports success
                                // and the point differs from its current position.
                                if (GetClosestPoint(eqpAsset, nozzlePosition, out closest, true))
                                {
                                    if (closest != nozzlePosition)
                                    {
                                        // The nozzle is reopened for write because it was first
                                        // read only to get its position.
                                        nozzle = trans.GetObject(nozzleId, OpenMode.ForWrite) as Asset;
                                        nozzle.Position = closest;
                                        bNozzleMoved = true;

                                        // Line segments related to the nozzle through the
                                        // "LineNozzle" relationship follow the move. An end that
                                        // sat on the old nozzle position within Helper.m_Tol is
                                        // moved to the new point; a segment with neither end there
                                        // is detached from the nozzle.
                                        PpObjectIdArray lineSegmentPpIds = dlm.GetRelatedAcPpObjectIds(
                                            "LineNozzle", "Nozzle", ent.PpId, "Line");
                                        {
                                            if (lineSegmentPpIds != null)
                                            {

                                                foreach (PpObjectId lineSegmentPpId in lineSegmentPpIds)
                                                {
                                                    LineSegment lineSegment = trans.GetObject(
                                                        dlm.MakeAcDbObjectId(lineSegmentPpId, pnidDb),
                                                        OpenMode.ForWrite) as LineSegment;

                                                    if (nozzlePosition.IsEqualTo(lineSegment.StartPoint, Helper.m_Tol))
                                                    {
                                                        lineSegment.SetPointAt(0, closest);
                                                    }
                                                    else if (nozzlePosition.IsEqualTo(lineSegment.EndPoint, Helper.m_Tol))
                                                    {
                                                        // The last vertex has index Count - 1, which is the
                                                        // end point.
                                                        lineSegment.SetPointAt(lineSegment.Vertices.Count - 1, closest);
                                                    }
                                                    else
                                                    {
                                                        nozzle.RemoveLineSegmentId(dlm.MakeAcDbObjectId(
                                                            lineSegmentPpId, pnidDb));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            { }

                            // Commit is reached even after an exception in the try block, so any
                            // changes made before the failure are kept.
                            trans.Commit();
                        }

                        // The connection is retried only when the nozzle was actually moved.
                        if (bNozzleMoved)
                        {
                            try
                            {
                                AssetUtil.ConnectNozzleWithAsset(nozzleId, eqpId);
                                bConnected = true;
                            }
                            catch
                            { }
                        }
                    }
                }

                // Tag autogeneration runs only after a successful connection. Its failures are
                // swallowed and not counted as errors.
                if (bConnected)
                {
                    // try to autogenerate nozzle tag
                    try
                    {
                        string autogenerateString = null;
                        string formula = null;
                        // The property is written only when autogenerateNozzleTag returns a
                        // non-empty result and fills both output values.
                        if (!string.IsNullOrEmpty(InternalUtility.autogenerateNozzleTag(nozzleId,
                            ref autogenerateString, ref formula)))
                        {
                            if (!string.IsNullOrEmpty(autogenerateString) && formula != null)
                            {
                                // convert "NozzleClass.Property" to ProcessPower "Property"
                                string[] autogenerateParts = autogenerateString.Split('.');
                                // Example: "Nozzle.Tag" splits into two parts, so property "Tag"
                                // gets the formula as its value. A string with no dot or more than
                                // one dot is ignored.
                                if (autogenerateParts.Length == 2 && !string.IsNullOrEmpty(autogenerateParts[1]))
                                {
                                    StringCollection propNames = new StringCollection();
                                    StringCollection propValues = new StringCollection();
                                    propNames.Add(autogenerateParts[1]);
                                    propValues.Add(formula);
                                    dlm.SetProperties(ent.PpId, propNames, propValues);
                                }
                            }
                        }
                    }
                    catch
                    { }
                }
                else
                {
                    // This is reached when the equipment was found but both connection attempts
                    // failed, or when the equipment had no PpId.
                    WriteLog(string.Format("Error: failed to connect nozzle to equipment with KeyTag={0}",
                        eqpKeyTag), LogLevel.Error);
                    ++errCount;
                }
            }
            // The process line connection is independent of the equipment connection. The nozzle
            // is linked to the first segment of the matching line that accepts it.
            string pipeKeyTag = null;
            if (ent.Properties.TryGetValue("NLINE", out pipeKeyTag))
            {
                bool bConnected = false;

                foreach (AutoPlantEntity pipe in lineList)
                {
                    if (pipe.KeyTag != pipeKeyTag)
                        continue;

                    // A matching line without segments ends the search, and the error below is
                    // logged.
                    if (pipe.LinePpIds == null || pipe.LinePpIds.Count <= 0)
                        break;

                    foreach (PpObjectId linePpId in pipe.LinePpIds)
                    {
                        try
                        {
                            LineUtil.ConnectLineWithAsset(dlm.MakeAcDbObjectId(linePpId, pnidDb),
                                dlm.MakeAcDbObjectId(ent.PpId, pnidDb));
                            bConnected = true;
                        }
                        catch
                        { }

                        if (bConnected)
                            break;
                    }

                    // Only the first line whose KeyTag matches is considered.
                    break;
                }

                // The error is also logged when no line in lineList matches NLINE.
                if (!bConnected)
                {
                    WriteLog(string.Format("Error: failed to connect nozzle to process line with KeyTag={0}",
                        pipeKeyTag), LogLevel.Error);
                    ++errCount;
                }
            }

            return errCount;
        }

        /// <summary>
        /// Connect reducer to process lines.
        /// </summary>
        /// <returns>Number of errors</returns>
        public int ConnectReducer(AutoPlantEntity ent, Section sec, Section.ClassDsc dsc, ICollection<AutoPlantEntity> lineList, 
             bool bExisting)
        {
            int errCount = 0;
            Database pnidDb = Application.DocumentManager.MdiActiveDocument.Database;
            DataLinksManager dlm = PlantPnIDProject.DataLinksManager;

            // Properties are set before the connections, and their errors are added to the count.
            errCount += SetProperties(ent.PpId, ent, sec.Properties, dsc.ExtraProperties, bExisting);

            // runIds holds up to two RUN_ID values from the rows of m_RunConnXml whose KEYTAG
            // equals the reducer's key tag. Slots that are not filled stay null.
            string[] runIds = new string[2];
            int count = 0;
            if (m_RunConnXml != null && !string.IsNullOrEmpty(ent.KeyTag))
            {
                try
                {
                    // Single quotes are doubled for the DataTable filter syntax. Example: KeyTag
                    // O'B gives the filter KEYTAG='O''B'.
                    DataRow[] rows = m_RunConnXml.Select(string.Format("KEYTAG='{0}'", ent.KeyTag.Replace("'", "''")));
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            runIds[count++] = row["RUN_ID"].ToString();
                            // Reading stops after two rows because runIds has only two slots. An
                            // exception from Select is swallowed, leaving the slots filled so far.
                            if (count > 1)
                                break;
                        }
                    }
                }
                catch
                { }
            }

            // count is reused here to count successful matches; the search ends after two.
            count = 0;
            foreach (AutoPlantEntity pipe in lineList)
            {
                // Each line is compared against both run ids, and each match tries to connect the
                // reducer.
                for (int i = 0; i < 2; i++)
                {
                    if (pipe.KeyTag != runIds[i])
                        continue;

                    bool bConnected = false;
                    // A matched line without segments cannot be connected and is logged as an
                    // error below.
                    if (pipe.LinePpIds != null)
                    foreach (PpObjectId linePpId in pipe.LinePpIds)
                    {
                        try
                        {
                            LineUtil.ConnectLineWithAsset(dlm.MakeAcDbObjectId(linePpId, pnidDb),
                                dlm.MakeAcDbObjectId(ent.PpId, pnidDb));
                            bConnected = true;
                        }
                        catch
                        { }

                        if (bConnected)
                            break;
                    }

                    // One error is logged for each matched line that could not be connected.
                    if (!bConnected)
                    {
                        WriteLog(string.Format("Error: failed to connect reducer to process line with KeyTag={0}",
                            pipe.KeyTag), LogLevel.Error);
                        ++errCount;
                    }

                    ++count;
                    if (count > 1)
                        break;
                }
            }

            return errCount;
        }

        /// <summary>
        /// Convert instruments
        /// </summary>
        public int ConvertInstruments(ICollection<AutoPlantEntity> instList, ICollection<AutoPlantEntity> lineList,
            ICollection<AutoPlantEntity> signalLineList, ObjectIdCollection convertedEnts, ObjectIdCollection blkrefIds, 
            Dictionary<ObjectId, FlowArrowInfo> dictFlowArrows)
        {
            // instCount counts created assets, and errCount counts parts that failed mapping,
            // checks or creation. valveErrCount collects property, annotation, valve, actuator and
            // connection errors. The method returns the sum of the two error counts.
            int instCount = 0;
            int errCount = 0;
            int valveErrCount = 0;
            Database pnidDb = Application.DocumentManager.MdiActiveDocument.Database;
            DataLinksManager dlm = PlantPnIDProject.DataLinksManager;

            Section instSec = null;
            // Without this section nothing is converted, and 1 is returned as the error count.
            if (!Mapping.Sections.TryGetValue("Instrumentation", out instSec))
            {
                WriteLog("Error: Instrumentation section is missing in the mapping. Can't convert instruments.", LogLevel.Info);
                return 1;
            }

            Section actSec = null;
            // actSec may stay null. ExtractActuator then returns null, and every control valve
            // logs a missing actuator.
            Mapping.Sections.TryGetValue("Actuators", out actSec);

            WriteLog("Converting instruments...", LogLevel.Info);
            foreach (AutoPlantEntity inst in instList)
            {
                // partList holds what will be converted for this instrument: the instrument
                // itself, or for valves whatever FixValidateValve adds, possibly followed by the
                // valve itself turned into a bubble.
                List<AutoPlantEntity> partList = new List<AutoPlantEntity>();
                if (string.Compare(inst.TagType, "AT_CVALVE", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(inst.TagType, "AT_PSV", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // nInitialErrors holds partList.Count before the call. Equality afterwards
                    // means FixValidateValve added no parts.
                    int nInitialErrors = partList.Count;
                    valveErrCount += FixValidateValve(inst, actSec, partList);
                    if (nInitialErrors == partList.Count)
                    {
                        // If FixValidateValve added nothing and the valve has a bubble, the valve
                        // is converted as an instrument bubble. If it has no bubble either,
                        // nothing is converted for this valve.
                        ObjectId bubbleId = inst.BubbleId;
                        if (!bubbleId.IsNull)
                        {
                            // The other annotations join the geometry and the bubble becomes the
                            // main object. AnnotationIds is cleared, so the bubble is no longer an
                            // annotation either.
                            inst.TagType = "AT_INST_";
                            foreach (ObjectId annId in inst.AnnotationIds)
                            {
                                if (annId != inst.BubbleId) // Keep only the bubble as annotation
                                {
                                    inst.EntityIds.Add(annId);
                                }
                            }
                            inst.AnnotationIds.Clear();
                            inst.ObjectId = inst.BubbleId;
                            partList.Add(inst);
                        }
                    }
                }
                else
                {
                    partList.Add(inst);
                }

                foreach (AutoPlantEntity part in partList)
                {
                    // An exception skips the rest of this part silently, without adding to any
                    // count.
                    try
                    {
                        // A part with no class in the Instrumentation mapping is counted as an
                        // error and skipped.
                        Section.ClassDsc dsc = FindClassInMap(part, instSec, true);
                        if (dsc == null)
                        {
                            ++errCount;
                            continue;
                        }

                        // classify the instrument by tag type
                        PartType partType = PartType.Instrument;
                        Section.ClassDsc dscAct = null;
                        AutoPlantEntity actEnt = null;
                        // For a control valve whose actuator maps to ReliefValveActuator, the
                        // class is looked up again with tag type AT_PSV. If that class exists the
                        // part becomes a relief valve; otherwise the tag type is restored and it
                        // stays a control valve.
                        if (string.Compare(part.TagType, "AT_CVALVE", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            partType = PartType.ControlValve;
                            actEnt = ExtractActuator(part, actSec, out dscAct);
                            if (actEnt == null)
                            {
                                WriteLog(string.Format("Error: couldn't find actuator in control valve with KeyTag={0}, LinkId={1}",
                                    part.KeyTag, part.Id), LogLevel.Error);
                                ++valveErrCount;
                            }
                            else if (dscAct != null && string.Compare(dscAct.Name, "ReliefValveActuator",
                                StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                part.TagType = "AT_PSV";
                                Section.ClassDsc dscAct2 = FindClassInMap(part, instSec, true);
                                if (dscAct2 == null)
                                {
                                    part.TagType = "AT_CVALVE";
                                }
                                else
                                {
                                    // The actuator's first entity, the only one ExtractActuator
                                    // gives it, joins the valve's geometry. Because partType is
                                    // now ReliefValve, no separate actuator asset is created
                                    // below.
                                    part.EntityIds.Add(actEnt.EntityIds[0]);
                                    partType = PartType.ReliefValve;
                                    dsc = dscAct2;
                                }
                            }
                        }
                        else if (string.Compare(part.TagType, "AT_PSV", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            partType = PartType.ReliefValve;
                        }

                        // check if we should skip the instrument when the according to the map
                        // it contains no attributes. This should be set to true for hookup tags.
                        if (partType != PartType.Instrument)
                        {
                            // Valves are skipped when they have no attribute. Plain instruments
                            // are checked for a bubble ObjectId instead.
                            if (instSec.SkipPartWithoutAttributes && part.AttributeId().IsNull)
                            {
                                WriteLog(string.Format("Error: skipped instrument without attributes KeyTag={0}, LinkId={1}",
                                    part.KeyTag, part.Id), LogLevel.Error);
                                ++errCount;
                                continue;
                            }
                        }
                        else // bubbles
                        {
                            if (instSec.SkipPartWithoutAttributes && part.ObjectId.IsNull)
                            {
                                WriteLog(string.Format("Error: skipped instrument without a bubble KeyTag={0}, LinkId={1}",
                                    part.KeyTag, part.Id), LogLevel.Error);
                                ++errCount;
                                // The skipped instrument's entities are still passed to
                                // ConvertSignalLines before moving on.
                                ConvertSignalLines(part.EntityIds, convertedEnts, signalLineList, dictFlowArrows); 
                                continue;
                            }

                            // Detach block reference from the bubble
                            if (dsc.IsBubble)
                            {
                                // Block references are collected first and removed afterwards,
                                // because EntityIds cannot change while it is enumerated. They go
                                // to blkrefIds and lose their xdata.
                                ObjectIdCollection blkInBubbleIds = new ObjectIdCollection();
                                foreach (ObjectId entId in part.EntityIds)
                                {
                                    if (entId.ObjectClass.IsDerivedFrom(
                                        RXObject.GetClass(typeof(BlockReference))))
                                    {
                                        blkInBubbleIds.Add(entId);
                                    }
                                }

                                foreach (ObjectId blkInBubbleId in blkInBubbleIds)
                                {
                                    part.EntityIds.Remove(blkInBubbleId);
                                    blkrefIds.Add(blkInBubbleId);
                                    RemoveXdata(blkInBubbleId);
                                }

                                // The bubble is made part of the geometry when it was not already
                                // listed there.
                                if (!part.ObjectId.IsNull && !part.EntityIds.Contains(part.ObjectId)) // it was not marked as part of the instrument
                                    part.EntityIds.Add(part.ObjectId);
                            }
                        }

                        ObjectId partId = ObjectId.Null;
                        PpObjectId partPpId = PpObjectId.Null;
                        bool bExisting;
                        // On failure the part is counted as an error and nothing further is done
                        // for it, including its leader.
                        if (!CreateAsset(pnidDb, dsc, instSec, part, partType, out partId, out partPpId, 
                            convertedEnts, true, out bExisting))
                        {
                            ++errCount;
                            continue;
                        }
                        // The PpId is stored on the part for the valve connection and later use.
                        part.PpId = partPpId;
                        ++instCount;

                        // Property errors are added to valveErrCount for every part type, not only
                        // for valves.
                        valveErrCount += SetProperties(partPpId, part, instSec.Properties, dsc.ExtraProperties, bExisting);

                        // mark the bubble as a converted entity
                        if (!dsc.IsBubble)
                        {
                            // For classes that are not bubbles, the bubble is handled as an
                            // annotation of the asset.
                            if (!part.ObjectId.IsNull && !part.AnnotationIds.Contains(part.ObjectId))
                                part.AnnotationIds.Add(part.ObjectId); // add the bubble to the annotation ids
                        }
                        // Create instrument's annotations
                        valveErrCount += CreateAnnotations(dsc, instSec, part, partType, partId, convertedEnts);

                        // connect valves with process lines
                        if (partType == PartType.ControlValve || partType == PartType.ReliefValve)
                        {
                            // A valve that cannot be connected to its lines adds one error.
                            if (!ConnectValve(part, lineList, signalLineList, pnidDb, dlm))
                                ++valveErrCount;
                        }

                        // Create controlling valve's actuator and connect it to the valve
                        if (partType == PartType.ControlValve && actEnt != null)
                        {
                            PpObjectId actPpId = PpObjectId.Null;
                            ObjectId actId = ObjectId.Null;
                            // The actuator is created using the valve's bExisting value, and the
                            // out argument then overwrites bExisting. It is not read again for
                            // this part.
                            if (!CreateAsset(pnidDb, dscAct, actSec, actEnt, PartType.Actuator, out actId,
                                out actPpId, convertedEnts, bExisting ? true : false, out bExisting))
                            {
                                WriteLog(string.Format("Error: failed to create actuator for control valve with KeyTag={0}, LinkId={1}",
                                    part.KeyTag, part.Id), LogLevel.Error);
                                ++valveErrCount;
                            }
                            else if (!ConnectActuator(partId, actId, dsc.Name))
                            {
                                WriteLog(string.Format("Error: failed to connect actuator to control valve with KeyTag={0}",
                                    part.KeyTag), LogLevel.Error);
                                ++valveErrCount;
                            }
                        }
                        // Leader ids that ConvertSignalLines converts move to convertedEnts and
                        // leave LeaderIds. HasLeader is cleared only when none remain.
                        if (part.HasLeader)
                        {
                            ObjectIdCollection leaderIdConverted = new ObjectIdCollection();
                            ConvertSignalLines(part.LeaderIds, leaderIdConverted, signalLineList, dictFlowArrows);
                            foreach (ObjectId id in leaderIdConverted)
                            {
                                convertedEnts.Add(id);
                                part.LeaderIds.Remove(id);
                            }

                            if (part.LeaderIds.Count == 0)
                                part.HasLeader = false;
                        }
                    }
                    catch
                    { }
                }
            }

            // The log reports only errCount. The value returned also includes valveErrCount.
            WriteLog(string.Format("Converted {0} instruments.", instCount), LogLevel.Info);
            if (errCount > 0)
                WriteLog(string.Format("Error: failed to convert {0} instruments.", errCount), LogLevel.Info);

            return errCount + valveErrCount;
        }

        /// <summary>
        /// Extract actuator from instrument. The actuator entities are moved from the instrument to the actuator.
        /// </summary>
        /// <returns>The actuator entity, or null if none was found</returns>
        public AutoPlantEntity ExtractActuator(AutoPlantEntity ent, Section actSection, out Section.ClassDsc actDsc)
        {
            // actDsc is set again on each candidate, so it is null whenever the method returns
            // null.
            actDsc = null;
            if (actSection == null)
                return null;

            // The first pass scans EntityIds and the second AnnotationIds, so a match in the
            // geometry wins over one in the annotations.
            for (int i = 0; i < 2; ++i)
            {
                foreach (ObjectId tagId in i == 0 ? ent.EntityIds : ent.AnnotationIds)
                {
                    // Each id is tried as a one-object candidate that carries the instrument's
                    // properties for the mapping lookup.
                    AutoPlantEntity actEnt = new AutoPlantEntity();
                    actEnt.ObjectId = tagId;
                    actEnt.Properties = ent.Properties;

                    actDsc = FindClassInMap(actEnt, actSection, false);
                    if (actDsc != null)
                    {
                        // The tag is removed from both lists. Returning right away means the list
                        // being enumerated is not used again after it changes.
                        ent.EntityIds.Remove(tagId);
                        ent.AnnotationIds.Remove(tagId);
                        actEnt.EntityIds.Add(tagId);
                        // ObjectId is reset, so the actuator's tag is held only in its EntityIds.
                        actEnt.ObjectId = ObjectId.Null;
                        return actEnt;
                    }
                }
            }

            return null;
        }
    }
}
