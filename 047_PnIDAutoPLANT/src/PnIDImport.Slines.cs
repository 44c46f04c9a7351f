/*
 * Converts the Line, Polyline and Polyline2d entities of an imported pipe run into P&ID slines,
 * reads a line tag from text annotations, groups sline segments, and joins free sline ends to
 * nearby slines or assets. ConvertToSline turns each entity into a flat polyline with
 * ReadSlineEntity and hands the list, with the flow arrows collected by GetFlowArrows, to
 * Helper.MergeLines. It then creates one sline per merged point list with CreateSline and returns
 * their row ids, the same kind of id list that GroupSlines and UpdateLineTags take. ConnectSlines
 * works over every sline in the active drawing: it finds ends with nothing attached, looks along
 * each end's tangent for another sline or asset within Helper.DistTolerance using GetClosestPoint,
 * moves the end onto it and asks LineUtil to connect. All methods share
 * PlantPnIDProject.DataLinksManager, and most open objects in short open-close transactions on the
 * active document's database.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using AcCm = Autodesk.AutoCAD.Colors;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ObjectsUtil;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PnPAutoPLANT;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnID3dObjectsAdapter;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnIDProject;
using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.PnPDataObjects;
using Autodesk.ProcessPower.Utility;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnPCommonGUIUtil;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Acad = Autodesk.AutoCAD.ApplicationServices.Application;


namespace PnID_AutoPLANT
{
   public partial class PnIDImport
    {
        #region ReadLineAnnotation
        /// <summary>
        /// Tries each text annotation of the entity against the tag format of the row's class. At
        /// the first text that tokenizes into at least one field, it writes the TargetObject fields
        /// onto the row, stores the whole text as the row's Tag and returns the PipeLineGroup Tag
        /// value found. A null result means no annotation, no tag format, or no text matched.
        /// </summary>
        public string ReadLineAnnotationTag(int rowId, AutoPlantEntity ent, Section.ClassDsc dsc, Section sec)
        {
            // An entity without annotations has nothing to parse, so the format lookups below are
            // skipped entirely.
            if (ent.AnnotationIds.Count == 0)
            {
                return null;
            }

            DataLinksManager dlm = PlantPnIDProject.DataLinksManager;
            // The tag format is looked up per row through the DataLinksManager. An empty format
            // means the class has no tag, so there is nothing to tokenize against.
            string sFormatString = (string)TagUtil.GetTagFormat(dlm, rowId);
            if (string.IsNullOrEmpty(sFormatString))
            {
                return null;
            }
                
            //
            // PnPCommonGUIUtil.StyleUtil has function getTagFormatString. However the returned string has
            // TgClass="<class name>" TgProp="<property name>"
            // in it. So it won't work.
            // Need to strip off TgClass, TgProp since we read the template first and set property to the class first.
            // Note: need to do this check once - not for each line since the template is only one.
            string sFormat = StyleUtil.getTagFormatString(sFormatString);
            if (string.IsNullOrEmpty(sFormat))
            {
                return null;
            }

            // Checking the runtime class before opening means only DBText and its subclasses are
            // read; MText and any other annotation types are skipped without a transaction.
            foreach (ObjectId id in ent.AnnotationIds)
            {
                if (!id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(DBText))))
                {
                    continue;
                }

                // Each annotation gets its own open-close transaction on its own database. The
                // finally block commits it on every path out of the try, including the continue
                // and return statements inside.
                using (Transaction tr = id.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    try
                    {
                        DBText text = tr.GetObject(id, OpenMode.ForRead) as DBText;
                        if (text == null)
                        {
                            continue;
                        }

                        string sTxt = text.TextString;
                        if (string.IsNullOrEmpty(sTxt))
                        {
                            continue;
                        }

                        FormatToolsUtil util = new FormatToolsUtil();
                        // TokenizeValueAgainstFormatString splits the text into fields following
                        // the format. The first text that yields any fields ends the search,
                        // because the method returns inside this block, so later annotations are
                        // never examined. For example, if the first text yields no fields and the
                        // second does, only the second is used.
                        FormatField[] ff = util.TokenizeValueAgainstFormatString(sFormat, sTxt, true, rowId, dlm);
                        if (ff != null && ff.Count() > 0)
                        {
                            string sSourceTag = null;

                            StringCollection colProps = new StringCollection();
                            StringCollection colValues = new StringCollection();
                            foreach (FormatField f in ff)
                            {
                                // Only fields taken from the tag and holding a value are used.
                                // TargetObject fields are queued for the row itself, with props
                                // and values added in step so their indexes pair up. A
                                // PipeLineGroup Tag field becomes the return value; if several
                                // appear, the last one wins. Any other category is ignored.
                                if (f.meSource == FormatSource.Tag && !string.IsNullOrEmpty(f.msValue))
                                {
                                    // TargetObject
                                    if (string.Compare(f.msClassOrCategory, "TargetObject", StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        colProps.Add(f.msPropertyName);
                                        colValues.Add(f.msValue);
                                    }
                                    else if (string.Compare(f.msClassOrCategory, "PipeLineGroup", StringComparison.OrdinalIgnoreCase) == 0 &&
                                             string.Compare(f.msPropertyName, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        sSourceTag = f.msValue;
                                    }
                                }
                            }

                            // A failure writing the TargetObject properties is swallowed so the
                            // Tag write below still happens.
                            if (colProps.Count > 0)
                            {
                                // set the tag found
                                try
                                {
                                    dlm.SetProperties(rowId, colProps, colValues);
                                }
                                catch
                                { }
                            }

                            try
                            {
                                // The same collections are reused, so they are cleared first;
                                // otherwise the TargetObject properties would be sent again along
                                // with Tag.
                                colProps.Clear();
                                colValues.Clear();

                                colProps.Add("Tag");
                                colValues.Add(sTxt);
                                dlm.SetProperties(rowId, colProps, colValues);
                            }
                            catch
                            { }

                            // The method returns here even when no PipeLineGroup field was found,
                            // so a matched text with no group tag yields null and still stops the
                            // search.
                            return sSourceTag;
                        }
                    }
                    catch
                    { }
                    finally
                    {
                        tr.Commit();
                    }
                }  // TRANS
            }   // for each txt

            // Reached only when no DBText annotation produced any fields.
            return null;
        }
        #endregion

        #region ConvertToSline
        /// <summary>
        /// Convert AutoCAD Line or PolyLine entities into a collection of sline based on given sline style.
        /// </summary>
        /// <param name="styleName">Sline style to use for the new slines</param>
        /// <param name="className">Class of the new slines</param>
        /// <param name="pipeRunEntityIds">Entities to be converted</param>
        public List<int> ConvertToSline(string styleName, string className, ObjectIdCollection pipeRunEntityIds, AutoPlantEntity apePipeRun, AutoPlantEntity apeRunTermStart, AutoPlantEntity apeRunTermEnd, Dictionary<ObjectId, FlowArrowInfo> dictFlowArrows, ObjectIdCollection convertedEnts)
        {
            // Returns null when no entity ids are given, otherwise the row ids of the slines
            // created, which may be empty. If anything throws, the ids created before the failure
            // are still returned.
            List<int> resultIds = new List<int>();
            try
            {
                if (pipeRunEntityIds == null || pipeRunEntityIds.Count == 0) return null;

                // Holds only the ids that ReadSlineEntity could turn into a polyline. Its first id
                // later serves as the graphic template, and all of them are reported through
                // convertedEnts.
                ObjectIdCollection convert_entityIds = new ObjectIdCollection();
                List<Polyline> polylines = new List<Polyline>();
                // The entities are read through the active document's database, so the ids are
                // expected to belong to it.
                using (Transaction tr = Acad.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    foreach (ObjectId pra_entityId in pipeRunEntityIds)
                    {
                        if (ReadSlineEntity(tr, pra_entityId, polylines))
                        {
                            convert_entityIds.Add(pra_entityId);
                        }
                    }
                    tr.Commit();
                }

                // The flat polylines and flow arrows go to Helper.MergeLines, which returns one
                // point list per sline to create. The polyline list is passed by reference.
                List<Point3dCollection> joinedLines = Helper.MergeLines(ref polylines, dictFlowArrows, true, true);

                if (joinedLines.Count > 0)
                {
                    // Write to the drawing
                    for (int i = 0; i < joinedLines.Count; i++)
                    {
                        Point3dCollection pc = joinedLines[i];
                        if (dictFlowArrows != null)
                        {
                            // Flow direction is applied per merged point list, which is passed by
                            // reference, before the sline is built from it.
                            Helper.UpdateFlowDirection(ref pc, dictFlowArrows);
                        }

                        PpObjectId ppid = PpObjectId.Null;
                        // Every sline section takes the first readable entity as the template for
                        // its graphic properties and, if the style must be created, for the new
                        // style as well.
                        int sid = CreateSline(pc, styleName, Acad.DocumentManager.MdiActiveDocument.Database, out ppid, convert_entityIds[0], className);
                        if (sid != -1)
                        {
                            WriteLog(string.Format("SUCCESS: PipeRun {0}: SLINE section created.", apePipeRun.AtLinkId), -1);

                            resultIds.Add(sid);
                            // The first section created becomes the pipe run's own PpId, and every
                            // section, including that first one, is appended to DependentPpIds.
                            // For example, three merged lines give PpId = first section and three
                            // dependent ids.
                            if (apePipeRun.PpId.IsNull)
                            {
                                apePipeRun.PpId = ppid;
                            }

                            apePipeRun.DependentPpIds.AddLast(ppid);
                        }
                        else
                        {
                            WriteLog(string.Format("Error: PipeRun {0}: Unable to create a section of SLINE.", apePipeRun.AtLinkId), -1);
                        }
                    }

                    // Source entities are reported as converted whenever at least one merged line
                    // existed, whether or not each CreateSline call succeeded.
                    foreach (ObjectId oid in convert_entityIds)
                    {
                        convertedEnts.Add(oid);
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return resultIds;
        }

        /// <summary>
        /// Returns null when the mapping has no FlowArrows section. Otherwise it maps each given
        /// block reference whose class is found in that section to its insertion point and
        /// rotation. Ids that are not block references, or that throw, get no entry.
        /// </summary>
        public Dictionary<ObjectId, FlowArrowInfo> GetFlowArrows(Database db, ObjectIdCollection blkrefIds)
        {
            Section secFlowArrow = null;
            if (!Mapping.Sections.TryGetValue("FlowArrows", out secFlowArrow))
            {
                return null;
            }

            Dictionary<ObjectId, FlowArrowInfo> arrows = new Dictionary<ObjectId, FlowArrowInfo>();
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                foreach (ObjectId id in blkrefIds)
                {
                    try
                    {
                        // A throwaway AutoPlantEntity carrying only the object id lets
                        // FindClassInMap test the block against the FlowArrows section.
                        AutoPlantEntity ape = new AutoPlantEntity();
                        ape.ObjectId = id;
                        ape.EntityIds.Add(id);
                        Section.ClassDsc depDsc = FindClassInMap(ape, secFlowArrow, false);
                        if (depDsc == null)
                        {
                            continue;
                        }

                        BlockReference blkRef = tr.GetObject(id, OpenMode.ForRead, false) as BlockReference;
                        if (blkRef != null)
                        {
                            // A duplicate id in the input makes Add throw; the catch below skips
                            // it, so the first entry is kept.
                            arrows.Add(id, new FlowArrowInfo(blkRef.Position, blkRef.Rotation));
                        }
                    }
                    catch 
                    { }
                }
                tr.Commit();
            }

            return arrows;
        }

        /// <summary>
        /// ReadSlineEntity. 
        /// </summary>
        private bool ReadSlineEntity(Transaction tr, ObjectId pipeRunEntityId, List<Polyline> polylineList)
        {
            // True only when the entity is a Line, Polyline or Polyline2d and was read without an
            // exception. A polyline is appended to the list only on that path, as the last step of
            // each branch.
            bool readSlineResult = true;

            try
            {
                using (DBObject dbObj = tr.GetObject(pipeRunEntityId, OpenMode.ForRead, false))
                {
                    if (dbObj != null && dbObj is Line)
                    {
                        Line autocadLine = dbObj as Line;

                        // The copy is a new in-memory polyline that keeps only X and Y, with zero
                        // bulge and width. For example, a Line from (0,0,5) to (10,0,5) becomes
                        // the two-vertex polyline (0,0)-(10,0).
                        Polyline newPolyline = new Polyline();
                        newPolyline.AddVertexAt(0, new Point2d(autocadLine.StartPoint.X, autocadLine.StartPoint.Y), 0, 0, 0);
                        // The start point is stored first and the end point second, so a
                        // converted Line runs start to end.
                        newPolyline.AddVertexAt(1, new Point2d(autocadLine.EndPoint.X, autocadLine.EndPoint.Y), 0, 0, 0);
                        polylineList.Add(newPolyline);
                    }
                    else if (dbObj != null && dbObj is Polyline)
                    {
                        Polyline autocapPolyline = dbObj as Polyline;

                        Polyline newPolyline = new Polyline();
                        for (int v = 0; v < autocapPolyline.NumberOfVertices; v++)
                        {
                            // Every vertex gets bulge 0, so arc segments of the source become
                            // straight chords, and Z is dropped.
                            newPolyline.AddVertexAt(v, new Point2d(autocapPolyline.GetPoint3dAt(v).X, autocapPolyline.GetPoint3dAt(v).Y), 0, 0, 0);
                        }
                        // A closed polyline gets its first vertex repeated at the end so the
                        // closing segment survives as open geometry. For example, a closed square
                        // with 4 vertices becomes 5 vertices ending back at the start. A closed
                        // polyline with two or fewer vertices is copied without the extra point.
                        if (autocapPolyline.Closed && autocapPolyline.NumberOfVertices > 2)
                        {
                            newPolyline.AddVertexAt(autocapPolyline.NumberOfVertices, new Point2d(autocapPolyline.GetPoint3dAt(0).X, autocapPolyline.GetPoint3dAt(0).Y), 0, 0, 0);
                        }

                        polylineList.Add(newPolyline);
                    }
                    else if (dbObj != null && dbObj is Autodesk.AutoCAD.DatabaseServices.Polyline2d)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Polyline2d autocapPolyline = dbObj as Autodesk.AutoCAD.DatabaseServices.Polyline2d;

                        Polyline newPolyline = new Polyline();
                        int i = 0;
                        // Enumerating a Polyline2d yields its vertex ids. Spline control vertices
                        // are skipped, so only points on the curve are kept, and i counts only
                        // kept vertices so the new indexes stay contiguous.
                        foreach (ObjectId id in autocapPolyline)
                        {
                            Vertex2d v = (Vertex2d)tr.GetObject(id, OpenMode.ForRead);
                            if (v.VertexType != Vertex2dType.SplineControlVertex)
                            {
                                newPolyline.AddVertexAt(i, new Point2d(v.Position.X, v.Position.Y), 0, 0, 0);
                                i++;
                            }
                        }
                        // Here i is the number of kept vertices, and the closing point is taken
                        // from the polyline's StartPoint.
                        if (autocapPolyline.Closed && i > 2)
                        {
                            newPolyline.AddVertexAt(i, new Point2d(autocapPolyline.StartPoint.X, autocapPolyline.StartPoint.Y), 0, 0, 0);
                        }

                        polylineList.Add(newPolyline);
                    }
                    else
                    {
                        readSlineResult = false;
                    }
                }
            }
            catch
            {
                readSlineResult = false;
            }

            return readSlineResult;
        }

        /// <summary>
        /// CreateSline. Create a SLINE with specified sline style, copying graphic properties from a template entity.
        /// </summary>
        /// <param name="points"></param>
        /// <param name="sStyleName"></param>
        /// <param name="db"></param>
        /// <param name="ppId"></param>
        /// <param name="sourceTemplate"></param>
        /// <param name="className"></param>
        /// <returns></returns>
        public int CreateSline(Point3dCollection points, string sStyleName, Database db, out PpObjectId ppId, ObjectId sourceTemplate, string className)
        {
            // A sid of -1 with a null ppId is the failure result; every early return below gives
            // it back unchanged.
            ppId = PpObjectId.Null;
            int sid = -1;

            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    // The adder works against the given database and is disposed at the end of
                    // this using block.
                    using (LineSegmentAdder adder = new LineSegmentAdder(db, true))
                    {
                        // NO MERGING!
                        adder.MergeGroups = false;
                        adder.MergeLines = false;

                        LineSegment segment = new LineSegment();
                        ObjectId styleId = ObjectId.Null;

                        try
                        {
                            // An exception from the style lookup is treated like "not found",
                            // which leads to creating the style from the class name and template.
                            styleId = PnIDStyleUtils.GetStyleIdFromName(sStyleName, false);
                        }
                        catch
                        { }

                        if (styleId == ObjectId.Null)
                        {
                            styleId = CreateSlineStyle(db, sStyleName, className, sourceTemplate);
                        }
                        if (styleId == ObjectId.Null)
                        {
                            WriteLog(string.Format("Error: can't create sline style {0}", sStyleName), -1);
                            // Returning here, or at the vertex check below, leaves the
                            // transaction's using block before the Commit call further down.
                            return sid;
                        }

                        segment.StyleID = styleId;

                        for (int ptIndex = 0; ptIndex < points.Count; ptIndex++)
                            segment.AddVertexAt(ptIndex, points[ptIndex]);

                        // An empty or one-point collection cannot form a segment, so no sline is
                        // added and -1 is returned.
                        if (segment.Vertices.Count < 2)
                        {
                            return sid;
                        }

                        // Copy graphic properties
                        try
                        {
                            // A null template skips the copy. Copy failures are ignored, so the
                            // sline is still created with only its style's settings.
                            if (!sourceTemplate.IsNull)
                            {
                                Entity pipeLineTemplate = tr.GetObject(sourceTemplate, OpenMode.ForRead, false) as Entity;
                                CopyProperties(segment, pipeLineTemplate);
                            }
                        }
                        catch { }

                        // The id returned by the adder is the row id handed back to callers. The
                        // segment is then registered with the transaction so it is committed with
                        // it.
                        sid = adder.Add(segment, -1);
                        tr.AddNewlyCreatedDBObject(segment, true);

                        // The PpObjectId is built from the segment's ObjectId, which exists only
                        // once the segment has been added to the database above.
                        ppId = PlantPnIDProject.DataLinksManager.MakeAcPpObjectId(segment.ObjectId);

                    }

                }
                catch
                {
                }

                // Any exception above leaves sid at its last value; if it fails after Add, sid
                // already holds the row id while ppId is still null.
                tr.Commit();
            }



            return sid;
        }

        public int GroupSlines(List<int> lineSegmentIds, int existGroupId)
        {
            // -1 means no target group yet; the group of the first valid segment then becomes the
            // target. For example, ids [-1, 5, 7] with existGroupId -1 make the group of 5 the
            // target, and 7's group is merged into it. The result is -1 if every id is -1 or every
            // lookup throws.
            int groupId = existGroupId;

            DataLinksManager dlm = PlantPnIDProject.DataLinksManager;
            // Merge needs the active drawing's id from the DataLinksManager.
            int did = dlm.GetDrawingId(Acad.DocumentManager.MdiActiveDocument.Database);

            using (LineGroupManager groupMgr = new LineGroupManager(PlantPnIDProject.DataLinksManager))
            {
                foreach (Int32 segid in lineSegmentIds)
                {
                    if (segid == -1)
                    {
                        continue;
                    }

                    try
                    {
                        if (groupId == -1)
                        {
                            // Assign an existing ID as the target.
                            groupId = groupMgr.GroupId(segid);
                            continue;
                        }

                        Int32 grp2 = groupMgr.GroupId(segid);

                        // Merge into the target.
                        groupMgr.Merge((Int64)did, groupId, grp2);
                        // The group that was merged away is removed from the data links.
                        dlm.RemoveItem(grp2);
                    }
                    catch
                    { }
                }
            }

            return groupId;
        }

        #region UpdateLineTags: Database underlying will get update after just one pass.  The 2nd pass we only get the new string which causes error
        /// <summary>
        /// For every valid segment, writes "test" into Comment and then writes the previous value
        /// back, so Comment ends up as it was while the row has been written twice.
        /// </summary>
        public void UpdateLineTags(List<Int32> lineSegmentIds)
        {
            DataLinksManager dlm = PlantPnIDProject.DataLinksManager;
            StringCollection colProps = new StringCollection();
            StringCollection colValues = new StringCollection();
            // props and values are parallel collections, so the single entry "test" pairs with
            // "Comment".
            colProps.Add("Comment");
            colValues.Add("test");
            try
            {
                foreach (Int32 segid in lineSegmentIds)
                {
                    if (segid == -1)
                    {
                        continue;
                    }
                    try
                    {
                        // The current value is read first so the second SetProperties call below
                        // can put it back.
                        StringCollection oldValues = dlm.GetProperties(segid, colProps, true);
                        // set new tag
                        dlm.SetProperties(segid, colProps, colValues);

                        // set back the old tag - this is supposed to update database only
                        dlm.SetProperties(segid, colProps, oldValues);
                    }
                    catch
                    { }
                }
            }
            catch
            { }
        }
        #endregion

        #region ConnectSlines

        /// <summary>
        /// For every sline in the drawing, collects the ends that have nothing attached, then tries
        /// to join each one first to another sline and, failing that, to an asset in a small window
        /// around the end. It logs each attempt and returns early if the drawing has no slines.
        /// </summary>
        public void ConnectSlines()
        {
            DataLinksManager dlm = PlantPnIDProject.DataLinksManager;

            Database db = Acad.DocumentManager.MdiActiveDocument.Database;
            Editor ed = Acad.DocumentManager.MdiActiveDocument.Editor;

            WriteLog("Connecting SLINE end points...", 1);

            ObjectIdCollection lineSegmentIds = new ObjectIdCollection();
            // FetchLineSegments fills the collection passed by reference with the drawing's sline
            // ids.
            FetchLineSegments(ref lineSegmentIds, db);

            if (lineSegmentIds == null || lineSegmentIds.Count == 0)
            {
                WriteLog(string.Format("No SLINEs found in the drawing. No SLINE-SLINE connections made."), -1);
                return;
            }
            else
            {
                // get a list of free end points before sline-sline connections are made.
                foreach (ObjectId lsegid in lineSegmentIds)
                {
                    // This id of the current sline is used below to query its recorded start and
                    // end assets.
                    PpObjectId csegid = dlm.MakeAcPpObjectId(lsegid);

                    Point3dCollection points = null;
                    List<Vector3d> dirs = null;
                    List<bool> startEnds = null;
                    // Collects every line object attached to this sline; these are excluded later
                    // when looking for assets to connect.
                    ObjectIdCollection lineobjids = new ObjectIdCollection();

                    using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                    {
                        try
                        {
                            LineSegment ls = tr.GetObject(lsegid, OpenMode.ForRead, false) as LineSegment;
                            bool startOccupied = false, endOccupied = false;
                            Point3d linestart = ls.StartPoint;
                            Point3d lineend = ls.EndPoint;

                            // Connecting means it has an asset coincident with sline endpoints.
                            // A sline freepoint is a sline endpoint not on top of any asset/other sline.
                            LineObjectCollection loc = ls.GetLineObjectCollection(null);

                            // 2014.06.26   In some case, loc is null.
                            if (loc != null)
                            {
                                // Every attached line object is collected, but only EndlineObject
                                // entries decide whether an end is occupied.
                                foreach (LineObject lo in loc)
                                {
                                    lineobjids.Add(lo.ObjectId);
                                    if (lo is EndlineObject)
                                    {
                                        DBObject dbObj = tr.GetObject(lo.ObjectId, OpenMode.ForRead);
                                        if (dbObj is LineSegment)
                                        {
                                            LineSegment ls2 = dbObj as LineSegment;
                                            if (!startOccupied)
                                            {
                                                // An end counts as occupied when another attached
                                                // sline passes within Helper.m_Tol of it. The false
                                                // argument means only the sline's real extent is
                                                // tested, not an extension of it.
                                                Point3d closestPoint = ls2.GetClosestPointTo(linestart, false);
                                                if (closestPoint.IsEqualTo(linestart, Helper.m_Tol))
                                                {
                                                    startOccupied = true;
                                                }

                                            }
                                            if (!endOccupied)
                                            {
                                                Point3d closestPoint = ls2.GetClosestPointTo(lineend, false);
                                                if (closestPoint.IsEqualTo(lineend, Helper.m_Tol))
                                                {
                                                    endOccupied = true;
                                                }
                                            }
                                        }
                                        else if (dbObj is Asset)
                                        {
                                            // Guard against asset-end cases
                                            PpObjectId pid = dlm.MakeAcPpObjectId(lo.ObjectId);
                                            // An asset occupies an end only if the data links
                                            // record it as this line's start asset (or, below, end
                                            // asset); its position is not compared.
                                            if (!startOccupied && dlm.GetRelatedAcPpObjectIds("LineStartAsset", "Line", csegid, "Asset").Contains(pid))
                                            {
                                                startOccupied = true;
                                            }
                                            if (!endOccupied && dlm.GetRelatedAcPpObjectIds("LineEndAsset", "Line", csegid, "Asset").Contains(pid))
                                            {
                                                endOccupied = true;
                                            }
                                        }
                                    }
                                }
                            }

                            // points, dirs and startEnds are parallel lists: entry i holds a free
                            // end, the tangent there, and whether it is the start. For example, a
                            // free start with an occupied end gives a single entry (start,
                            // tangent, true). With both ends occupied, points stays null and the
                            // sline is skipped.
                            if (!startOccupied || !endOccupied)
                            {
                                points = new Point3dCollection();
                                dirs = new List<Vector3d>();
                                startEnds = new List<bool>();

                                if (!startOccupied)
                                {
                                    points.Add(linestart);
                                    // The first derivative at the end point gives the curve's
                                    // tangent there. GetClosestPoint uses it to build an unbounded
                                    // construction line through the end.
                                    dirs.Add(ls.GetFirstDerivative(linestart));
                                    startEnds.Add(true);
                                }
                                if (!endOccupied)
                                {
                                    points.Add(lineend);
                                    dirs.Add(ls.GetFirstDerivative(lineend));
                                    startEnds.Add(false);
                                }
                            }
                        }
                        catch
                        { }

                        tr.Commit();
                    }

                    // given start/end point, middle pt and end pt direction, find any sline end point
                    if (points != null)
                    {
                        for (int i = 0; i < points.Count; i++)
                        {
                            Point3d ptToExtend = points[i];
                            bool connected = false;

                            // Other slines are tried in the order they were fetched, and the first
                            // one the tangent line meets within tolerance is taken.
                            foreach (ObjectId nextSegId in lineSegmentIds)
                            {
                                if (lsegid.Equals(nextSegId))
                                    continue;   // Don’t compare to self.

                                bool foundOne = false;

                                using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                                {
                                    try
                                    {
                                        LineSegment lineSubjectAsLineSegment = (LineSegment)tr.GetObject(nextSegId, OpenMode.ForRead);
                                        Point3d extendPt;
                                        // With the tolerance flag set, an intersection counts only
                                        // if it is within Helper.DistTolerance of the free end.
                                        // For example, with the end at (10,0), tangent along X,
                                        // and a vertical sline at x = 10.3, the hit (10.3,0) is
                                        // 0.3 away and is accepted only if DistTolerance is at
                                        // least 0.3.
                                        if (GetClosestPoint(lineSubjectAsLineSegment, ptToExtend, dirs[i], out extendPt, true))
                                        {
                                            // Assume the earliest extension position is OK
                                            if (extendPt != ptToExtend)  // Only bother  if have to extend away...
                                            {
                                                LineSegment currSegAsLineSegment = (LineSegment)tr.GetObject(lsegid, OpenMode.ForWrite);

                                                if (startEnds[i])
                                                {
                                                    // The start end is vertex 0 and the finish end is
                                                    // the last vertex, Vertices.Count - 1.
                                                    currSegAsLineSegment.SetPointAt(0, extendPt);
                                                }
                                                else
                                                {
                                                    currSegAsLineSegment.SetPointAt(currSegAsLineSegment.Vertices.Count - 1, extendPt);
                                                }
                                            }
                                            foundOne = true;
                                        }
                                    }
                                    catch
                                    { }

                                    // Committing here stores the moved vertex before the
                                    // connection call below runs outside this transaction.
                                    tr.Commit();
                                }

                                if (foundOne)
                                {
                                    // connect the lines
                                    try
                                    {
                                        // startEnds[i] tells LineUtil which end of the current
                                        // sline to join. The loop stops after the first candidate
                                        // whether the connection succeeds or fails; on failure
                                        // connected stays false, so the asset search below runs.
                                        LineUtil.ConnectLineWithLine(lsegid, nextSegId, startEnds[i]);
                                        connected = true;
                                        WriteLog(string.Format("Connection between {0} - {1} successfully created.", lsegid.Handle, nextSegId.Handle), -1);
                                        break;
                                    }
                                    catch
                                    {
                                        WriteLog(string.Format("Connection between {0} - {1} creation failed.", lsegid.Handle, nextSegId.Handle), -1);
                                        break;
                                    }
                                }
                            }  // next line segment loop

                            // either 1) didn't find line to connect to or 2) found line(s) to connect to but failed to connect

                            if (!connected)
                            {
                                // if endpoint is still not connected to any other lines, look for assets to connect to
                                Point3d pt1 = new Point3d(ptToExtend.X - Helper.DistTolerance, ptToExtend.Y - Helper.DistTolerance, ptToExtend.Z);
                                Point3d pt2 = new Point3d(ptToExtend.X + Helper.DistTolerance, ptToExtend.Y + Helper.DistTolerance, ptToExtend.Z);

                                PromptSelectionResult pr = ed.SelectCrossingWindow(pt1, pt2);
                                if (pr.Status == PromptStatus.OK)
                                {
                                    SelectionSet ss = pr.Value;
                                    if (ss != null && ss.Count > 0)
                                    {
                                        foreach (ObjectId objId in ss.GetObjectIds())
                                        {
                                            // make sure the selected entities are not slines or within the connected sline entities
                                            if (!objId.Equals(lsegid) && !lineobjids.Contains(objId))
                                            {
                                                // The class is checked before opening, so only
                                                // assets are tested against the tangent line.
                                                if (objId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Asset))))
                                                {
                                                    bool foundOne2 = false;
                                                    using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                                                    {
                                                        try
                                                        {
                                                            Asset a = tr.GetObject(objId, OpenMode.ForRead, false) as Asset;
                                                            Point3d extendPt;
                                                            if (GetClosestPoint(a, ptToExtend, dirs[i], out extendPt, true))
                                                            {
                                                                // Assume the earliest extension position is OK
                                                                if (extendPt != ptToExtend)  // Only bother  if have to extend away...
                                                                {
                                                                    LineSegment currSegAsLineSegment = (LineSegment)tr.GetObject(lsegid, OpenMode.ForWrite);

                                                                    if (startEnds[i])
                                                                    {
                                                                        currSegAsLineSegment.SetPointAt(0, extendPt);
                                                                    }
                                                                    else
                                                                    {
                                                                        currSegAsLineSegment.SetPointAt(currSegAsLineSegment.Vertices.Count - 1, extendPt);
                                                                    }
                                                                }
                                                                foundOne2 = true;
                                                            }
                                                        }
                                                        catch
                                                        { }

                                                        tr.Commit();
                                                    }

                                                    if (foundOne2)
                                                    {
                                                        // connect the lines
                                                        try
                                                        {
                                                            // Unlike the sline case, no end flag is passed here.
                                                            // On failure the loop continues with the next asset
                                                            // in the selection; after a success it stops.
                                                            LineUtil.ConnectLineWithAsset(lsegid, objId);
                                                            connected = true;
                                                            WriteLog(string.Format("Connection between {0} - {1} successfully created.", lsegid.Handle, objId.Handle), -1);
                                                        }
                                                        catch
                                                        {
                                                            WriteLog(string.Format("Connection between {0} - {1} creation failed.", lsegid.Handle, objId.Handle), -1);
                                                        }
                                                    }

                                                    if (connected)
                                                        break; // connection made, stop checking assets
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }   // next point
                    }
                }    // next line pipe id
            }
        }


        /// <summary>
        /// GetClosestPoint. 
        /// </summary>
        private bool GetClosestPoint(Entity ent, Point3d pt, Vector3d dir, out Point3d clPt, bool bWithinTol)
        {
            clPt = Point3d.Origin;
            bool bRetVal = false;

            try
            {
                // Using Xline to get intersection point.
                using (Xline line = new Xline())
                {
                    line.BasePoint = pt;
                    line.UnitDir = dir;

                    Point3dCollection pointCol = new Point3dCollection();
                    // OnBothOperands keeps only points on the entity's actual extent; the
                    // construction line itself has no ends, so hits on either side of pt are
                    // found.
                    line.IntersectWith(ent, Intersect.OnBothOperands, pointCol, new System.IntPtr(0), new System.IntPtr(0));

                    // Calculate distance array for intersection with X. Use closest only
                    double dist = -1;
                    foreach (Point3d intersectionPoint in pointCol)
                    {
                        double intDist = intersectionPoint.DistanceTo(pt);
                        if (dist < 0 || intDist < dist)
                        {
                            clPt = intersectionPoint;
                            dist = intDist;
                        }
                    }

                    if (dist >= 0)
                    {
                        if (!bWithinTol || dist <= Helper.DistTolerance)
                        {
                            bRetVal = true;
                        }
                    }
                }
            }
            catch { }

            return bRetVal;
        }

        /// <summary>
        /// GetClosestPoint. 
        /// </summary>
        private bool GetClosestPoint(Entity ent, Point3d pt, out Point3d clPt, bool bWithinTol)
        {
            clPt = Point3d.Origin;
            bool bRetVal = false;

            try
            {
                Point3dCollection pointCol = new Point3dCollection();
                // Passing pt as both the pick point and the last point asks for the entity points
                // nearest pt in the identity coordinate system.
                ent.GetOsnapPoints(ObjectSnapModes.ModeNear, 0, pt, pt, Matrix3d.Identity, pointCol, new Autodesk.AutoCAD.Geometry.IntegerCollection());

                double dist = -1;
                foreach (Point3d intersectionPoint in pointCol)
                {
                    double intDist = intersectionPoint.DistanceTo(pt);
                    if (dist < 0 || intDist < dist)
                    {
                        clPt = intersectionPoint;
                        dist = intDist;
                    }
                }

                if (dist >= 0)
                {
                    if (!bWithinTol || dist <= Helper.DistTolerance)
                    {
                        bRetVal = true;
                    }
                }
            }
            catch { }

            return bRetVal;
        }
        #endregion
        #endregion
    }
}
