/*
 * Converts AutoPLANT drawing objects into Plant P&ID objects: offpage connectors, plain blocks,
 * flow arrows and signal lines. Each Convert method looks up its own section in the mapping and
 * creates assets through CreateAsset. It then links each new object to the process or signal lines
 * converted earlier, whose entities carry LinePpIds and KeyTag values. Each Convert method returns
 * the sum of its failed conversions and its failed connections. ConnectAssetLeaders relies on the
 * PpId stored on each entity by these conversions. CalculateTag and FindExistingPart build and
 * look up tags from an entity's mapped properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDGUIUtil;
using pnpcd = Autodesk.ProcessPower.PnPCommonDbx;

namespace PnID_AutoPLANT
{
    public partial class PnIDImport
    {
        #region Public Methods

        /// <summary>
        /// Handles each connector in four steps: create the asset, write its mapped properties,
        /// attach it to the process line named by RUN_ID, and pair it with another connector named
        /// by MATCH_KEY. Any step that fails adds to the returned tally, and the remaining steps
        /// still run.
        /// </summary>
        public int ConvertOffpageConnectors(ICollection<AutoPlantEntity> offpageList, ICollection<AutoPlantEntity> lineList, ObjectIdCollection convertedEnts)
        {
            int converted = 0;
            int notConverted = 0;
            // Collects failures that happen after an asset exists: the counts returned by
            // SetProperties and CreateAnnotations, plus each line or connector link that could not
            // be made.
            int unconnectedConvertors = 0;
            Database database = Application.DocumentManager.MdiActiveDocument.Database;
            DataLinksManager dlmgr = PlantPnIDProject.DataLinksManager;
            PnPDatabase plantDb = dlmgr.GetPnPDatabase();
            // A single manager serves every MATCH_KEY pairing in the loop below.
            OffpageConnectionManager manager = new OffpageConnectionManager(dlmgr);

            Section secMapping = null;
            if (!Mapping.Sections.TryGetValue("Connectors", out secMapping))
            {
                WriteLog("Error: Connectors section is missing in the mapping. Can't convert offpage connectors.", 1);
                // A missing section stops the whole pass and reports one failure, so the caller
                // still sees a nonzero result.
                return 1;
            }
            WriteLog("Converting offpage connectors...", 1);

            foreach (AutoPlantEntity ent in offpageList)
            {
                try
                {
                    const PartType partType = PartType.OffpageConnector;
                    Section.ClassDsc classMapping = FindClassInMap(ent, secMapping, true);
                    if (classMapping == null)
                    {
                        ++notConverted;
                        continue;
                    }

                    ObjectId srcAssetId = ObjectId.Null;
                    PpObjectId pnpPpId = PpObjectId.Null;
                    bool isPart;
                    if (!CreateAsset(database, classMapping, secMapping, ent, partType,
                        out srcAssetId, out pnpPpId, convertedEnts, false, out isPart))
                    {
                        ++notConverted;
                        continue;
                    }
                    // Stores the new P&ID id on the source entity; ConnectAssetLeaders later
                    // resolves the asset from this PpId.
                    ent.PpId = pnpPpId;
                    ++converted;

                    unconnectedConvertors += SetProperties(pnpPpId, ent, secMapping.Properties, classMapping.ExtraProperties, isPart);

                    string keyTag = null;
                    // RUN_ID is matched against a converted line's KeyTag. Only the first line
                    // with that KeyTag is tried. Its segment ids are tried in order until one
                    // connection succeeds, and exceptions from failed attempts are discarded.
                    if (ent.Properties.TryGetValue("RUN_ID", out keyTag))
                    {
                        bool bRunAttached = false;
                        foreach (AutoPlantEntity line in lineList)
                        {
                            if (line.KeyTag != keyTag)
                                continue;
                            if (line.LinePpIds != null && line.LinePpIds.Count > 0)
                            {
                                foreach (PpObjectId ppidLine in line.LinePpIds)
                                {
                                    try
                                    {
                                        LineUtil.ConnectLineWithAsset(dlmgr.MakeAcDbObjectId(ppidLine, database), dlmgr.MakeAcDbObjectId(pnpPpId, database));
                                        bRunAttached = true;
                                    }
                                    catch { }
                                    if (bRunAttached)
                                        break;
                                }
                            }
                            // Stops at the first matching line even if it has no segment ids,
                            // which leaves bRunAttached false and logs the error below.
                            break;
                        }
                        // Logs and counts one failure when no line has the matching KeyTag or when
                        // every connection attempt threw.
                        if (!bRunAttached)
                        {
                            WriteLog(string.Format("Error: failed to connect offpage connector to process line with KeyTag={0}"
                                , keyTag), -1);
                            ++unconnectedConvertors;
                        }
                    }

                    // Offpage connectors connect together

                    // See if there is an offpage connector with MATCH_KEY value
                    // in OFFPAGE_CONNECTOR table.
                    if (ent.Properties.TryGetValue("MATCH_KEY", out keyTag))
                    {
                        PpObjectId offPageConnector = PpObjectId.Null;
                        try
                        {
                            // Single quotes in the key are doubled so the value stays one literal
                            // in the filter. For example, O'B becomes KEYTAG='O''B'. Only the
                            // first matching row is used.
                            PnPRow[] pnpRows = plantDb.Tables["OffPageConnector"].Select("KEYTAG='" + (keyTag ?? string.Empty).Replace("'", "''") + "'");
                            if (pnpRows != null && pnpRows.Count() > 0)
                            {
                                // connect current asset with this connector
                                PpObjectIdArray pnpIds = dlmgr.FindAcPpObjectIds(pnpRows[0].RowId);
                                // A table row can map to several drawing objects; the first one is
                                // taken as the partner connector.
                                if (pnpIds.Count > 0)
                                    offPageConnector = pnpIds.First.Value;
                            }
                        }
                        catch { }
                        // If no row or drawing object was found, or the lookup threw, nothing is
                        // logged or counted. Only a failed Connect call counts as a failure.
                        if (!offPageConnector.IsNull)
                        {
                            bool bConnected = false;
                            try
                            {
                                manager.Connect(pnpPpId, offPageConnector);
                                bConnected = true;
                            }
                            catch { }
                            if (!bConnected)
                            {
                                WriteLog(string.Format("Error: failed to connect offpage connector to another connector with KeyTag={0}"
                                    , keyTag), -1);
                                ++unconnectedConvertors;
                            }
                        }
                    }

                    // Adds the connector's own source object to its annotation ids before
                    // CreateAnnotations runs; the Contains check keeps it from being listed twice.
                    if (!ent.ObjectId.IsNull && !ent.AnnotationIds.Contains(ent.ObjectId))
                    {
                        ent.AnnotationIds.Add(ent.ObjectId);
                    }
                    // Any exception in the per-entity block ends work on that entity silently, and
                    // counters that were already incremented stay as they are.
                    unconnectedConvertors += CreateAnnotations(
                        classMapping, secMapping, ent, partType, srcAssetId, convertedEnts);
                }
                catch { }
            }

            WriteLog(string.Format("Converted {0} offpage connectors.", converted),
                1);
            if (notConverted > 0)
            {
                WriteLog(string.Format("Error: failed to convert {0} offpage connectors.", notConverted),
                    1);
            }
            // The result is the number of connectors that were never created plus the failed
            // links. Zero means everything was created and connected.
            return notConverted + unconnectedConvertors;
        }

        /// <summary>
        /// Converts unlinked blocks from the "Blocks" section. Each one becomes an in-line asset,
        /// and ConnectInlineAsset then tries to attach it to a process or signal line.
        /// </summary>
        public int ConvertBlocks(ObjectIdCollection ids, ICollection<AutoPlantEntity> lineList, ICollection<AutoPlantEntity> signalLineList, ObjectIdCollection convertedEnts)
        {
            int converted = 0;
            int notConverted = 0;
            int unconnectedConvertors = 0;
            DataLinksManager dlmgr = PlantPnIDProject.DataLinksManager;

            Section secMapping = null;
            if (!Mapping.Sections.TryGetValue("Blocks", out secMapping))
            {
                WriteLog("Error: Blocks section is missing in the mapping. Blocks without links won't be converted.", 1);
                return 1;
            }

            WriteLog("Converting blocks...", 1);

            foreach (ObjectId objId in ids)
            {
                // Builds a bare wrapper around the block id, with no source properties. The id is
                // also placed in EntityIds, so the mapping lookup and CreateAsset work from the
                // drawing object alone.
                AutoPlantEntity ent = new AutoPlantEntity();
                ent.ObjectId = objId;
                ent.EntityIds.Add(objId);
                Section.ClassDsc classMapping = FindClassInMap(ent, secMapping, false);
                // Blocks that match no class in the mapping are skipped and are not counted as
                // failures.
                if (classMapping != null)
                {
                    ObjectId srcAssetId = ObjectId.Null;
                    PpObjectId pnpPpId = PpObjectId.Null;
                    bool isPart;
                    // The asset is created in the block's own database, which is not necessarily
                    // the active document's.
                    if (!CreateAsset(objId.Database, classMapping, secMapping, ent, PartType.Asset,
                        out srcAssetId, out pnpPpId, convertedEnts, false, out isPart))
                    {
                        ++notConverted;
                        continue;
                    }
                    ent.PpId = pnpPpId;
                    ++converted;

                    // This block is the in-line asset. See if it's connected to any of the lines
                    if (!ConnectInlineAsset(ent, null, lineList, signalLineList, srcAssetId.Database, dlmgr))
                    {
                        // Unlike flow arrows, a block that stays unconnected is kept. It is
                        // counted as converted and also adds one to the returned failure tally.
                        ++unconnectedConvertors;
                    }
                }
            }

            WriteLog(string.Format("Converted {0} blocks.", converted),
                1);
            if (notConverted > 0)
            {
                WriteLog(string.Format("Error: failed to convert {0} blocks.", notConverted),
                    1);
            }
            return notConverted + unconnectedConvertors;
        }

        /// <summary>
        /// Converts flow-arrow blocks the same way as ConvertBlocks. The difference is that an
        /// arrow which attaches to no line is erased again and is not counted as converted.
        /// </summary>
        public int ConvertFlowArrows(Dictionary<ObjectId, FlowArrowInfo> dictFlowArrows, ICollection<AutoPlantEntity> lineList, ICollection<AutoPlantEntity> signalLineList, ObjectIdCollection convertedEnts)
        {
            int converted = 0;
            int notConverted = 0;
            int unconnectedConvertors = 0;
            DataLinksManager dlmgr = PlantPnIDProject.DataLinksManager;

            Section secMapping = null;
            if (!Mapping.Sections.TryGetValue("FlowArrows", out secMapping))
            {
                WriteLog("Error: Blocks section is missing in the mapping. Blocks without links won't be converted.", 1);
                return 1;
            }

            WriteLog("Converting flow-arrows...", 1);

            foreach (KeyValuePair<ObjectId, FlowArrowInfo> pair in dictFlowArrows)
            {
                AutoPlantEntity ent = new AutoPlantEntity();
                ent.ObjectId = pair.Key;
                ent.EntityIds.Add(pair.Key);
                Section.ClassDsc classMapping = FindClassInMap(ent, secMapping, false);
                if (classMapping != null)
                {
                    ObjectId srcAssetId = ObjectId.Null;
                    PpObjectId pnpPpId = PpObjectId.Null;
                    Database dwg = pair.Key.Database;
                    if (!CreateAsset(dwg, classMapping, secMapping, ent, PartType.Asset,
                        out srcAssetId, out pnpPpId, convertedEnts, false, out bool _))
                    {
                        ++notConverted;
                        continue;
                    }
                    ent.PpId = pnpPpId;

                    // This block is the in-line asset. See if it's connected to any of the lines
                    if (!ConnectInlineAsset(ent, null, lineList, signalLineList, dwg, dlmgr))
                    {
                        // skip if it's not connected
                        WriteLog("Warning: unconnected Flow Arrow. Erasing...", -1);
                        // Removes the source id from the converted set, then erases the newly
                        // created asset. An arrow that attaches to no line is therefore rolled
                        // back.
                        convertedEnts.Remove(pair.Key);
                        using (Transaction trans = dwg.TransactionManager.StartOpenCloseTransaction())
                        {
                            try
                            {
                                DBObject asset = trans.GetObject(srcAssetId, OpenMode.ForWrite);
                                asset.Erase();
                            }
                            catch { }
                            // The transaction is committed even when erasing threw, so a failed
                            // erase leaves the asset in place without further notice.
                            trans.Commit();
                        }
                        continue;
                    }
                    // A flow arrow is counted only once it has been connected. Erased arrows add
                    // to neither counter, so they do not affect the returned value.
                    converted++;
                }
            }

            WriteLog(string.Format("Converted {0} flow arrows.", converted),
                1);
            if (notConverted > 0)
            {
                WriteLog(string.Format("Error: failed to convert {0} flow arrow blocks.", notConverted),
                    1);
            }
            return notConverted + unconnectedConvertors;
        }

        /// <summary>
        /// Collects signal-line geometry into one entity per mapped class, and then converts each
        /// group with ConvertToSline. Groups that are converted are appended to signalLineList,
        /// where ConvertBlocks and ConvertFlowArrows can find them.
        /// </summary>
        public int ConvertSignalLines(ObjectIdCollection ids, ObjectIdCollection convertedEnts
            , ICollection<AutoPlantEntity> signalLineList
            , Dictionary<ObjectId, FlowArrowInfo> dictFlowArrows)
        {
            int converted = 0;
            int notConverted = 0;
            int unconnectedConvertors = 0;

            Section secMapping = null;
            if (!Mapping.Sections.TryGetValue("SignalLines", out secMapping))
            {
                WriteLog("Error: SignalLines section is missing in the mapping. Signal lines won't be converted.", 1);
                return 1;
            }

            WriteLog("Converting signal lines...", 1);

            // sort them by classes
            Dictionary<Section.ClassDsc, AutoPlantEntity> dictLinesByClass = new Dictionary<Section.ClassDsc, AutoPlantEntity>();

            foreach (ObjectId id in ids)
            {
                AutoPlantEntity ent = new AutoPlantEntity();
                ent.ObjectId = id;
                // The temporary entity carries only the object id, so the class is chosen from the
                // drawing object itself.
                Section.ClassDsc dscClassMap = FindClassInMap(ent, secMapping, false);
                if (dscClassMap == null)
                {
                    continue;
                }

                RXClass klass = id.ObjectClass;
                // Lightweight polylines and old-style 2D polylines store bulges differently, so
                // each needs its own check below. Other curve types are not checked for arcs.
                bool isPolyline = klass.IsDerivedFrom(RXObject.GetClass(typeof(Polyline)));
                bool isPolyline2d = klass.IsDerivedFrom(RXObject.GetClass(typeof(Polyline2d)));
                bool isArc = false;
                if (isPolyline || isPolyline2d)
                {
                    // Check bulges. They are not supported currently as signal lines
                    using (Transaction trans = id.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        try
                        {
                            DBObject dbo = trans.GetObject(id, OpenMode.ForRead);
                            if (isPolyline)
                            {
                                Polyline pline = dbo as Polyline;
                                // A nonzero bulge on any vertex means that segment is an arc, and
                                // one arc is enough to reject the whole polyline.
                                for (int i = 0; i < pline.NumberOfVertices; ++i)
                                {
                                    if (pline.GetBulgeAt(i) != 0)
                                    {
                                        isArc = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // The vertices of an old-style 2D polyline are separate database
                                // objects, so each one is opened to read its bulge.
                                foreach (ObjectId vid in dbo as Polyline2d)
                                {
                                    Vertex2d v = (Vertex2d)trans.GetObject(vid, OpenMode.ForRead);
                                    if (v.Bulge != 0.0)
                                    {
                                        isArc = true;
                                        break;
                                    }
                                }
                            }
                        }
                        catch { }
                        finally
                        {
                            trans.Commit();
                        }
                    }
                }

                if (isArc)
                {
                    // Polylines that contain arcs are dropped silently and are not counted as
                    // failures.
                    continue; // skip arcs
                }

                AutoPlantEntity masterEnt = null;
                if (dictLinesByClass.TryGetValue(dscClassMap, out masterEnt))
                {
                    masterEnt.EntityIds.Add(id);
                }
                else
                {
                    // The first entity found for a class becomes the group's master and gets the
                    // run tag type. Later ids only add their object id to it.
                    ent.TagType = "AT_PIPERUN";
                    ent.EntityIds.Add(id);
                    dictLinesByClass.Add(dscClassMap, ent);
                }
            }

            foreach (KeyValuePair<Section.ClassDsc, AutoPlantEntity> pair in dictLinesByClass)
            {
                Section.ClassDsc dscClassMap = pair.Key;
                AutoPlantEntity ent = pair.Value;
                string psName = dscClassMap.GraphicalStyle;
                string tagFormatName, placementName;
                // An empty graphical style in the mapping falls back to the styles defined for the
                // class. The tag format and placement names returned with it are not used here.
                if (string.IsNullOrEmpty(psName))
                    GetStylesFromClass(dscClassMap.Name, out psName,
                        out tagFormatName, out placementName);
                List<int> lines = ConvertToSline(psName, dscClassMap.Name,
                    ent.EntityIds, ent, null, null, dictFlowArrows, convertedEnts);
                if (lines == null || lines.Count == 0)
                {
                    // A failed group counts every source object in it, while a success counts the
                    // lines produced. For example, three polylines that yield two lines add 2 to
                    // converted, but if they fail they add 3 to notConverted.
                    notConverted += ent.EntityIds.Count;
                    continue;
                }

                converted += lines.Count;
                signalLineList.Add(ent);
            }

            WriteLog(string.Format("Converted {0} signal lines.", converted),
                1);
            if (notConverted > 0)
            {
                WriteLog(string.Format("Error: failed to convert {0} signal lines.", notConverted),
                    1);
            }
            // unconnectedConvertors is never raised in this method, so the result counts only
            // failed source objects.
            return notConverted + unconnectedConvertors;
        }


        /// <summary>
        /// Assigning a result buffer that holds only a registered application name removes that
        /// application's extended data. Xdata stored under other application names stays on the
        /// object.
        /// </summary>
        public void RemoveXdata(ObjectId id)
        {
            if (id.IsNull)
                return;
            using (Transaction trans = id.Database.TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    DBObject dbo = trans.GetObject(id, OpenMode.ForWrite);
                    ResultBuffer rb = new ResultBuffer();
                    rb.Add(new TypedValue((Int32)DxfCode.ExtendedDataRegAppName, "PE_URL"));
                    // Failures such as an erased object or a missing registered application are
                    // ignored. The transaction is still committed, so the call never throws.
                    dbo.XData = rb;
                }
                catch { }
                trans.Commit();
            }
        }

        /// <summary>
        /// Copies layer, linetype, color and the other display settings so converted geometry looks
        /// like its source. The target must already be open for write. An exception stops the copy
        /// at that point, and values assigned before it remain.
        /// </summary>
        public void CopyProperties(Entity targetEnt, Entity sourceEnt)
        {
            try
            {
                targetEnt.Color = sourceEnt.Color;
                targetEnt.LayerId = sourceEnt.LayerId;
                targetEnt.LinetypeId = sourceEnt.LinetypeId;
                targetEnt.LinetypeScale = sourceEnt.LinetypeScale;
                targetEnt.LineWeight = sourceEnt.LineWeight;
                targetEnt.MaterialId = sourceEnt.MaterialId;
                targetEnt.Transparency = sourceEnt.Transparency;
                targetEnt.PlotStyleNameId = sourceEnt.PlotStyleNameId;
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// For each entity with a leader, finds the nearest asset or line segment near the leader's
        /// end point and draws a P&amp;ID leader from the entity's asset to that point. Entities
        /// without a PpId-backed asset or without a nearby target are skipped.
        /// </summary>
        public void ConnectAssetLeaders(ICollection<AutoPlantEntity> entList, ObjectIdCollection convertedEnts)
        {
            DataLinksManager dlmgr = PlantPnIDProject.DataLinksManager;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            foreach (AutoPlantEntity ent in entList)
            {
                if (!ent.HasLeader)
                    continue;

                // Relies on the PpId set during conversion; the object id is resolved without
                // naming a database.
                ObjectId asset = dlmgr.MakeAcDbObjectId(ent.PpId);
                Point3d leaderPt = ent.LeaderPoint;
                double tolerance = Helper.DistTolerance;
                // Spec items get a wider search radius: one third of the longest straight leader
                // line, if that beats the default. For example, a leader of length 9 gives a
                // tolerance of 3 when DistTolerance is smaller.
                if (string.Compare(ent.TagType, "AT_SPEC_ITEM", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    foreach (ObjectId id in ent.LeaderIds)
                    {
                        if (id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Line))))
                        {
                            using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
                            {
                                try
                                {
                                    Line line = trans.GetObject(id, OpenMode.ForRead) as Line;
                                    double newTolerance = line.Length / 3;
                                    if (newTolerance > tolerance)
                                        tolerance = newTolerance;
                                }
                                catch { }
                                trans.Commit();
                            }
                        }
                    }
                }

                // The crossing window is a square of side twice the tolerance around the leader
                // point, so a tolerance of 3 at (10,10) spans (7,7) to (13,13).
                Point3d ptLowerLeft = new Point3d(leaderPt.X - tolerance, leaderPt.Y - tolerance, leaderPt.Z);
                Point3d ptUpperRight = new Point3d(leaderPt.X + tolerance, leaderPt.Y + tolerance, leaderPt.Z);

                // The selection runs through the active document's editor, so it finds objects in
                // that document only.
                PromptSelectionResult selRes = ed.SelectCrossingWindow(ptLowerLeft, ptUpperRight);
                if (selRes.Status != PromptStatus.OK)
                    continue;

                SelectionSet ss = selRes.Value;
                if (ss == null || ss.Count == 0)
                    continue;

                ObjectId[] ids = ss.GetObjectIds();
                double minDist = 0;
                ObjectId nearestId = ObjectId.Null;
                Point3d connPt = Point3d.Origin;

                using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
                {
                    foreach (ObjectId id in ids)
                    {
                        // Skips the entity's own asset and its old leader geometry, so the leader
                        // cannot attach to itself.
                        if (id == asset || ent.LeaderIds.Contains(id))
                            continue;
                        if (!(id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Asset))) ||
                               id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(LineSegment)))))
                            continue;
                        try
                        {
                            Entity ent2 = trans.GetObject(id, OpenMode.ForRead) as Entity;
                            Point3d nearestPoint;
                            if (!GetClosestPoint(ent2, leaderPt, out nearestPoint, false))
                                continue;
                            double dist = leaderPt.DistanceTo(nearestPoint);
                            // The window is square, so its corners reach beyond the tolerance;
                            // this check keeps only targets within a circle of that radius.
                            if (dist > tolerance)
                                continue;
                            // The null check covers the first candidate, since minDist starts at
                            // zero and would otherwise reject every distance.
                            if (nearestId.IsNull || dist < minDist)
                            {
                                nearestId = id;
                                minDist = dist;
                                connPt = nearestPoint;
                            }
                        }
                        catch { }
                    }
                    trans.Commit();
                }

                if (!nearestId.IsNull)
                {
                    try
                    {
                        // connect
                        AssetUtil.CreateLeaderLine(asset, connPt);
                        WriteLog(string.Format("Connection between {0} - {1} successfully created."
                            , asset.Handle, nearestId.Handle), -1);

                        // Old leader geometry is marked as converted only when the new leader was
                        // created.
                        foreach (ObjectId id in ent.LeaderIds)
                            convertedEnts.Add(id);
                    }
                    catch
                    {
                        WriteLog(string.Format("Connection between {0} - {1} creation failed."
                                , asset.Handle, nearestId.Handle), -1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the tag for an entity. It is either its mapped Tag value as found, or a value
        /// built from the tag format with mapped property values filled in. It returns null when a
        /// required value is missing, empty or of an unsupported kind.
        /// </summary>
        public string CalculateTag(string tagFormatName, AutoPlantEntity ent, Section.PropertiesMapping secMapping, Section.PropertiesMapping dscMapping)
        {
            Dictionary<string, string> srcTexts = ent.Properties;
            Dictionary<string, string> srcTexts2 = ent.AnnoProperties;

            Dictionary<string, string> mapTexts = new Dictionary<string, string>();
            Dictionary<string, string> tagParts = new Dictionary<string, string>();

            string tagValue = null;
            string tagAttr = null;

            foreach (KeyValuePair<string, string> pair in srcTexts)
            {
                string pnpPropName = null;
                // Only source properties named in the section mapping or the class mapping take
                // part. The section mapping is tried first.
                if (!((secMapping != null && secMapping.TryGetValue(pair.Key, out pnpPropName)) ||
                   (dscMapping != null && dscMapping.TryGetValue(pair.Key, out pnpPropName))))
                {
                    continue;
                }

                // An empty mapped name means the source property name is used unchanged as the
                // P&ID name.
                string mapAttrName = string.IsNullOrEmpty(pnpPropName) ? pair.Key : pnpPropName;
                if (string.Compare(mapAttrName, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    tagValue = pair.Value;
                    tagAttr = pair.Key;
                }
                else
                {
                    mapTexts[mapAttrName] = pair.Value;
                    // tagParts keeps the values whose mapped name also appears among the
                    // annotation properties. Those values override parts parsed out of an existing
                    // tag.
                    if (srcTexts2.ContainsKey(mapAttrName))
                        tagParts[mapAttrName] = pair.Value;
                }
            }

            // The source tag is returned as it is when its source attribute is also an annotation
            // property, or when there are no annotation properties at all. In every other case the
            // tag is rebuilt from the format.
            if (!string.IsNullOrEmpty(tagValue))
            {
                if (srcTexts2.ContainsKey(tagAttr))
                    return tagValue;
                if (srcTexts2.Count == 0)
                    return tagValue;
            }

            // Generate tag automatically
            // 1. Calculate format string
            try
            {
                string formatString =
                   StyleUtil.getTagFormatString(tagFormatName);
                if (string.IsNullOrEmpty(formatString))
                    return null; // missing tag format

                // tokenize
                pnpcd.FormatToolsUtil frmt = new pnpcd.FormatToolsUtil();
                pnpcd.FormatField[] formatFields = null;
                if (!string.IsNullOrEmpty(tagValue))
                {
                    // try checking if we can apply the format to the tag value
                    try
                    {
                        // Tokenizing against the existing tag pre-fills each field with the
                        // matching part of that tag. If the tag does not fit the format, this
                        // throws or yields nothing, and the plain tokenization below is used.
                        formatFields = frmt.TokenizeValueAgainstFormatString(formatString, tagValue, ObjectId.Null, true);
                    }
                    catch { }
                }
                if (formatFields == null || formatFields.Count() == 0)
                    formatFields = frmt.Tokenize(formatString);
                if (formatFields == null || formatFields.Count() == 0)
                    return null;

                // replace parts with ones from the real block
                foreach (pnpcd.FormatField field in formatFields)
                {
                    // Date and line-number fields cannot be filled from the entity, so no tag is
                    // produced. Property fields are processed below, and any other field is kept
                    // unchanged.
                    switch (field.meSource)
                    {
                        case pnpcd.FormatSource.FormatSource_Date:
                        case pnpcd.FormatSource.FormatSource_LinerNumber:
                            return null;
                        case pnpcd.FormatSource.FormatSource_Property:
                            break;
                        default:
                            continue;
                    }
                    // Only properties of the tagged object itself can be filled; any other class
                    // or category makes the tag impossible to build.
                    if (string.Compare(field.msClassOrCategory, "TargetObject", StringComparison.OrdinalIgnoreCase) != 0)
                        return null;

                    // We need to set values ONLY if there is no some value in the TAG
                    if (!string.IsNullOrEmpty(field.msValue))
                    {
                        string newValue = null;
                        if (tagParts.TryGetValue(field.msPropertyName, out newValue))
                        {
                            if (!string.IsNullOrEmpty(newValue))
                                field.msValue = newValue; // set the value taken from the real tag
                        }
                    }
                    else if (!mapTexts.TryGetValue(field.msPropertyName, out field.msValue))
                        return null;
                    if (string.IsNullOrEmpty(field.msValue))
                        return null; // ignore empty strings
                }

                // 2. Compile tag name using the format string
                tagValue = string.Empty;
                // Each field contributes its value and then its delimiter. For example, values P
                // and 101 with delimiters - and empty give P-101 when formatting leaves the values
                // unchanged.
                foreach (pnpcd.FormatField field in formatFields)
                {
                    if (field.meSource == pnpcd.FormatSource.FormatSource_Property)
                        tagValue += frmt.FormatString(field.msFormatCharacters, field.msValue);
                    else
                        tagValue += field.msValue;
                    tagValue += field.msDelimiter;
                }

                return tagValue;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the row id of the first row in the class table whose TAG equals tag, or whose
        /// KEYTAG equals the entity's key tag when no tag is given. It returns -1 when there is no
        /// class name, nothing to search by, no match, or the query throws, for example on an
        /// unknown table name.
        /// </summary>
        public int FindExistingPart(string className, AutoPlantEntity ent, string tag = null)
        {
            int res = -1;
            if (!string.IsNullOrEmpty(className))
            {
                try
                {
                    string filter = null;
                    if (!string.IsNullOrEmpty(tag))
                        filter = "TAG='" + tag.Replace("'", "''") + "'";
                    else if (!string.IsNullOrEmpty(ent.KeyTag))
                        // search by key tag
                        filter = "KEYTAG='" + ent.KeyTag.Replace("'", "''") + "'";
                    if (filter != null)
                    {
                        PnPRow[] rows = PlantPnIDProject.DataLinksManager
                            .GetPnPDatabase().Tables[className].Select(filter);
                        if (rows != null && rows.Length != 0)
                            res = rows[0].RowId;
                    }
                }
                catch { }
            }
            return res;
        }
        #endregion Public Methods

        #region Internal Types

        public enum BlockType
        {
            Unknown = 0,
            Angle2 = 1,
            Angle3 = 2,
            Angle4 = 3,
        }

        /// <summary>
        /// Tells CreateAsset what kind of object to create. The conversions here pass
        /// OffpageConnector for connectors and Asset for blocks and flow arrows.
        /// </summary>
        public enum PartType
        {
            Asset = 0,
            Equipment = 1,
            Line = 2,
            Nozzle = 3,
            Valve = 4,
            Instrument = 5,
            OffpageConnector = 6,
            ControlValve = 7,
            ReliefValve = 8,
            Actuator = 9,
            Reducer = 10,
            Tiein = 11,
            SpecItem = 12
        }
        /// <summary>
        /// Pairs a key tag value with the type it belongs to.
        /// </summary>
        public class KeyTag
        {
            public KeyTag(string value, string type)
            {
                Value = value;
                Type = type;
            }
            public string Value {
                get;
                set;
            }
            public string Type {
                get;
                set;
            }
        }
        #endregion Internal Types
    }
}
