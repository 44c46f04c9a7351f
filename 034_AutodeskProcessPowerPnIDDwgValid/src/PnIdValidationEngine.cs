/*
 * Checks one P&ID drawing for modelling errors: reducer sizes and orientation, annotations placed
 * away from their targets, open line ends, size and spec mismatches, unresolved off-page
 * connectors, assets that only appear connected, and conflicting flow directions. Each validate or
 * check method takes row ids from the project's DataLinksManager and maps them to ObjectIds in
 * m_oDatabase. It reads geometry inside short transactions and adds one DrawingError per problem
 * to the validation manager, after renaming it with GetAlternateDisplayName. GetOPCFlowDirection
 * briefly points m_oDatabase at another drawing. validateBlindFlange reads the flange list that
 * validateAssetsWithAttachmentPointsConnections fills, so that one must run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;    // For 3d point coordinates
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Colors;      // For color object shared across PnID objects
using Autodesk.AutoCAD.EditorInput; // For entities in AutoCAD editor like PromptEntityOptions
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.Styles;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.Validation;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.InternalUtils.Legacy;
using JoinType = Autodesk.ProcessPower.Styles.JoinType;


#pragma warning disable CS0169
namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    /// <summary>
    /// The PnID validation enigne operates on a given drawing to verify the existence of
    /// erroneous objects and connections (in case of pnid, the lines and inline assets).
    /// </summary>
    partial class PnIdValidationEngine
    {
        #region Private members

        /// <summary>
        /// Null when the owning project is not loaded. GetDataLinksManager returns it unchanged,
        /// and most checks call it with no null test, so they need a loaded project.
        /// IsLineStartAsset and IsLineEndAsset are the exceptions: they treat null as "no
        /// relation".
        /// </summary>
        DataLinksManager m_dlm = null;              // set to null if the owning project is not loaded
        /// <summary>
        /// Drawing that all ObjectId conversions, transactions and error GUIDs use.
        /// GetOPCFlowDirection points it at another drawing for the length of one lookup and then
        /// puts the original back.
        /// </summary>
        Database m_oDatabase;                       // The drawing database
        /// <summary>
        /// Project drawing found from the database's fingerprint GUID. Its owner project supplies
        /// the annotation offset distance and the DataLinksManager that GetAlternateDisplayName
        /// uses.
        /// </summary>
        PnPProjectDrawing m_ppdwg;
        /// <summary>
        /// Rule sent to the manager with each progress notification.
        /// </summary>
        IAcPpDrawingValidationRule m_rule;
        /// <summary>
        /// Manager that receives progress text and collects every error this engine adds.
        /// </summary>
        AcPpValidationManager m_vmgr;

        /// <summary>
        /// Relationship and role names for DataLinksManager lookups. A line is related to the asset
        /// at its start through LineStartAsset and to the asset at its end through LineEndAsset;
        /// either side can be queried by swapping the Line and Asset roles.
        /// </summary>
        static String R_LineStartAsset = "LineStartAsset";          //from DataLinks.dataLinksSchema 
        static String R_LineEndAsset = "LineEndAsset";              //from DataLinks.dataLinksSchema 
        static String R_PipeLineGroup = "PipeLineGroupRelationship";//from DataLinks.dataLinksSchema 
        static String Role_Line = "Line";
        static String Role_Asset = "Asset";
        static String Role_PipeLineGroup = "PipeLineGroup";         //From DataLinks.dataLinksSchema
        static String Role_PipeLine = "PipeLine";                   //From DataLinks.dataLinksSchema

        /// <summary>
        /// Bit flags for GetRelatedEndAssetsForLine. The values are powers of two so they can be
        /// OR-ed together, and when the ForAll bit is set the other two bits are not looked at.
        /// </summary>
        enum CheckEndAssetSizeMismatch
        {
            eCheckEndAssetSizeMismatchForAll = 1,
            eCheckEndAssetSizeMismatchForInlineAssets = 2,
            eCheckEndAssetSizeMismatchForInlineInstruments = 4
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Finds the project drawing from the database's fingerprint GUID and keeps the
        /// DataLinksManager only if the owning project is loaded. The rule must be an
        /// AcPpValidationRule, because its OwnerManager is where progress and errors go. Any other
        /// rule type makes the as cast give null, and reading OwnerManager then throws.
        /// </summary>
        public PnIdValidationEngine(Database dwg, IAcPpDrawingValidationRule rule)
        {
            m_ppdwg = ValidationUtils.GetProjectDrawingFromDrawingGuid(dwg.FingerprintGuid);
            Project owner = ((PnPProjectItem)m_ppdwg).OwnerProject;
            if (owner != null && owner.Isloaded())
                m_dlm = owner.DataLinksManager;
            else m_dlm = null;
            m_oDatabase = dwg;
            m_rule = rule;
            AcPpValidationRule parentrule = rule as AcPpValidationRule;
            m_vmgr = parentrule.OwnerManager;
        }

        /// <summary>
        /// Checks each Reducers row of this drawing that has a line at both ends. bCheckNoReducing
        /// reports reducers whose two sizes equal each other and both lines. bCheckWrongFlipped
        /// reports reducers whose sizes match their lines when Utils.checkLineReducerConnection
        /// returns true for their geometry.
        /// </summary>
        internal void validateReducer(bool bCheckWrongFlipped, bool bCheckNoReducing)
        {
            DataLinksManager DLM = GetDataLinksManager();
            TransactionManager oTransMan = m_oDatabase.TransactionManager;

            // get the project database
            PnPDatabase DBPNID = DLM.GetPnPDatabase();
            // iteratte through all Reducers in the Reducers table
            foreach (int nReducerRowId in DLM.SelectAcPpRowIds(m_oDatabase, "Reducers"))
            {
                // A row can map to several drawing objects, but only the first one is used. Rows
                // with no object in this drawing, or with a null or invalid ObjectId, are skipped.
                PpObjectIdArray ppReducerIdArray = DLM.FindAcPpObjectIds(nReducerRowId);//From..FindAcDbObjectIds
                if (ppReducerIdArray.Count == 0)
                    continue;
                PpObjectId ppReducerId = ppReducerIdArray.First.Value;
                ObjectId acReducerId = DLM.MakeAcDbObjectId(ppReducerId, m_oDatabase);
                if (acReducerId.IsNull || !acReducerId.IsValid)
                    continue;
                DrawingRuleItemNotify(CurrentValidationStatusText(acReducerId));

                //Find out  the size of line connected at the reducer start and reducer end.
                //And compare the size with the reducer's size . 

                PnPRowIdArray endLineConnectedAtReducerStartRowIdArray = DLM.GetRelatedRowIds(R_LineStartAsset,
                                                                                               Role_Asset,
                                                                                               nReducerRowId,
                                                                                               Role_Line);
                // The array above holds lines whose LineStartAsset is the reducer; this one holds
                // lines whose LineEndAsset is the reducer. A reducer missing either kind of line
                // is not checked.
                PnPRowIdArray startLineConnectedAtReducerEndRowIdArray = DLM.GetRelatedRowIds(R_LineEndAsset,
                                                                                               Role_Asset,
                                                                                               nReducerRowId,
                                                                                               Role_Line);
                // If the reducer doesn't have two lines connected, we won't
                // review it for errors. So exit the iteration early.
                if (endLineConnectedAtReducerStartRowIdArray.Count == 0 ||
                    startLineConnectedAtReducerEndRowIdArray.Count == 0)
                    continue;

                // Note: Use of First.Value here makes the assumption that there will only be
                // one related line in each set. This means that we aren't checking for the
                // error of adding another line to an already-connected reducer.
                int nLineIdStartAtReducerEnd = startLineConnectedAtReducerEndRowIdArray.First.Value;
                int nLineIdEndAtReducerStart = endLineConnectedAtReducerStartRowIdArray.First.Value;

                // Use the rowIds to get the PnPRow objects.
                PnPRow rowReducer = DBPNID.GetRow(nReducerRowId);
                // rowLineAtReducerEndStart is the line that ends at the reducer;
                // rowLineAtReducerStartEnd is the line that starts at it.
                PnPRow rowLineAtReducerEndStart = DBPNID.GetRow(nLineIdStartAtReducerEnd);
                PnPRow rowLineAtReducerStartEnd = DBPNID.GetRow(nLineIdEndAtReducerStart);

                bool bConnectEndToEnd = false;
                bool bNonReducing = false;
                // A DBNull size becomes an empty string, so a size missing on both the reducer and
                // the line counts as a match.
                string reducerSize1 = rowReducer["Size"] is DBNull ? String.Empty : (string)rowReducer["Size"];
                string reducerSize2 = rowReducer["Size2"] is DBNull ? String.Empty : (string)rowReducer["Size2"];
                string lineAtReducerEndStartSize1 = rowLineAtReducerEndStart["Size"] is DBNull ? String.Empty : (string)rowLineAtReducerEndStart["Size"];
                string lineAtReducerStartEndSize1 = rowLineAtReducerStartEnd["Size"] is DBNull ? String.Empty : (string)rowLineAtReducerStartEnd["Size"];
                // End to end means the line ending at the reducer has the reducer's Size and the
                // line starting at it has Size2. Example: a 6/4 reducer with a 6 line ending there
                // and a 4 line starting there gives true. If the starting line were 6, the result
                // is false and both checks below are skipped.
                if ((reducerSize1 == lineAtReducerEndStartSize1) && (reducerSize2 == lineAtReducerStartEndSize1))
                    bConnectEndToEnd = true;
                // A reducer that matches both lines but has Size equal to Size2 does not reduce.
                // Example: a 4/4 reducer between two 4 lines.
                if (bConnectEndToEnd && (reducerSize1 == reducerSize2))
                    bNonReducing = true;

                if (bNonReducing && bCheckNoReducing)
                {
                    DrawingErrorNonReducingReducer derror = new DrawingErrorNonReducingReducer(GetDrawingGuid());
                    derror.ObjectId = ppReducerId;
                    derror.DisplayName = GetAlternateDisplayName(derror);
                    ErrorsAdd(derror);
                }
                // The flip test runs only for a real size change that matched both lines. It
                // passes the reducer's attachment points, the end point of the line ending at the
                // reducer and the start point of the line starting at it to
                // checkLineReducerConnection. A true result is reported as
                // DrawingErrorFlippedReducer.
                if (bCheckWrongFlipped && bConnectEndToEnd)
                {
                    if (!bNonReducing)
                    {
                        PpObjectId ppLineAtReducerEnd = ValidationUtils.GetPpObjectIdFromRowid(DLM, nLineIdStartAtReducerEnd, m_oDatabase);
                        PpObjectId ppLineAtReducerStart = ValidationUtils.GetPpObjectIdFromRowid(DLM, nLineIdEndAtReducerStart, m_oDatabase);

                        // Both lines must resolve to valid objects in this drawing before their
                        // geometry is read.
                        if (!ppLineAtReducerEnd.IsNull && !ppLineAtReducerStart.IsNull)
                        {
                            ObjectId acLineAtReducerEnd = DLM.MakeAcDbObjectId(ppLineAtReducerEnd, m_oDatabase);
                            ObjectId acLineAtReducerStart = DLM.MakeAcDbObjectId(ppLineAtReducerStart, m_oDatabase);
                            if (!acLineAtReducerEnd.IsNull && acLineAtReducerEnd.IsValid
                                && !acLineAtReducerStart.IsNull && acLineAtReducerStart.IsValid)
                            {
                                using (Transaction trans = oTransMan.StartTransaction())
                                {
                                    Point3dCollection attachmentPoints = ((Asset)trans.GetObject(acReducerId, OpenMode.ForRead)).AttachmentPoints;
                                    Point3d endPtLineAtReducerEnd = (trans.GetObject(acLineAtReducerEnd, OpenMode.ForRead) as LineSegment).EndPoint;
                                    Point3d startPtLineAtReducerStart = (trans.GetObject(acLineAtReducerStart, OpenMode.ForRead) as LineSegment).StartPoint;

                                    if (Autodesk.ProcessPower.PnIDObjects.Utils.checkLineReducerConnection(attachmentPoints, startPtLineAtReducerStart, endPtLineAtReducerEnd, acLineAtReducerStart, acLineAtReducerEnd))
                                    {
                                        DrawingErrorFlippedReducer derror = new DrawingErrorFlippedReducer(GetDrawingGuid());
                                        derror.ObjectId = ppReducerId;
                                        derror.DisplayName = GetAlternateDisplayName(derror);
                                        ErrorsAdd(derror);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Reports P&amp;ID annotations whose target no longer resolves, and annotations farther
        /// from their target than the project's AnnotationOffsetDistance. Both cases use
        /// DrawingErrorOrphanedAnnotation.
        /// </summary>
        internal void validateAnnotations()
        {
            //Find annotations that are orphaned or pointing to the origin.
            float offsetDistance = (((PnPProjectItem)m_ppdwg).OwnerProject).AnnotationOffsetDistance;
            DataLinksManager DLM = GetDataLinksManager();

            // Walks every entity in model space. Each one triggers a progress notification with
            // empty text before its type is tested.
            using (Transaction trans = m_oDatabase.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(m_oDatabase.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)
                    trans.GetObject(bt["*Model_Space"], OpenMode.ForRead);
                BlockTableRecordEnumerator it = btr.GetEnumerator();

                while (it.MoveNext())
                {
                    DrawingRuleItemNotify(String.Empty);

                    Entity ent = (Entity)trans.GetObject(it.Current, OpenMode.ForRead);

                    if (!AnnotationUtil.isPnIDAnnotationType(ent)) continue;

                    PnIDAnnotation Annotation = new PnIDAnnotation(ent.ObjectId);

                    // Free-standing annotations are skipped when they have no target or a valid
                    // one. A free-standing annotation whose target is invalid still falls through
                    // and is reported as orphaned below.
                    if (Annotation.FreeStanding && (Annotation.TargetId.IsNull || ValidationUtils.IsValidEntity(Annotation.TargetId)))
                        continue;

                    ObjectId targetId = Annotation.TargetId;
                    // First case: orphaned annotation, but we're not going to be
                    // able to confirm this with IsErased() within AutoCAD 2011.
                    if (!ValidationUtils.IsValidEntity(targetId))
                    {
                        DrawingErrorOrphanedAnnotation derror = new DrawingErrorOrphanedAnnotation(GetDrawingGuid());
                        derror.DisplayName = Autodesk.ProcessPower.PnIDObjects.Utils.GetEntityDisplayName(ent);
                        derror.ObjectId = DLM.MakeAcPpObjectId(it.Current);
                        derror.DisplayName = GetAlternateDisplayName(derror);
                        ErrorsAdd(derror);
                        continue;
                    }
                    Extents3d extentsAnno;
                    // GeometricExtents throws for degenerate geometry. DegenerateSolid skips just
                    // this annotation; any other error is rethrown and ends the whole scan.
                    try
                    {
                        extentsAnno = ent.GeometricExtents;
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception e)
                    {
                        if (e.ErrorStatus == ErrorStatus.DegenerateSolid)
                            continue; //Degenerate solid for zero length line
                        throw;
                    }

                    Entity ownerEntity = (Entity)trans.GetObject(targetId, OpenMode.ForRead);

                    // Second case: near orgin or point to the origin 
                    Extents3d ownerEntityBounds = ownerEntity.GeometricExtents;
                    // The four corners of the annotation's extents, all at the extents' maximum Z,
                    // make a box. Its edges are tested against a circle around the target.
                    Point3d topleft = new Point3d(extentsAnno.MinPoint.X, extentsAnno.MaxPoint.Y,
                                                  extentsAnno.MaxPoint.Z);
                    Point3d bottomleft = new Point3d(extentsAnno.MinPoint.X, extentsAnno.MinPoint.Y,
                                                  extentsAnno.MaxPoint.Z);
                    Point3d topright = extentsAnno.MaxPoint;
                    Point3d bottomright = new Point3d(extentsAnno.MaxPoint.X, extentsAnno.MinPoint.Y,
                                                  extentsAnno.MaxPoint.Z);
                    bool bIsHidden = true;

                    // Offset regions to check against.
                    List<Line> boxLines = new List<Line>();
                    boxLines.Add(new Line(bottomleft, bottomright));
                    boxLines.Add(new Line(bottomright, topright));
                    boxLines.Add(new Line(topright, topleft));
                    boxLines.Add(new Line(topleft, bottomleft));

                    // The anchor starts at the centre of the target's extents. For a line target
                    // it moves to the point on the line closest to the annotation's centre, so a
                    // label beside a long pipe is measured from the nearest part of the pipe and
                    // not from its middle.
                    Point3d anchorPoint = new Point3d((ownerEntityBounds.MinPoint.X + ownerEntityBounds.MaxPoint.X) / 2,
                                                      (ownerEntityBounds.MinPoint.Y + ownerEntityBounds.MaxPoint.Y) / 2,
                                                      extentsAnno.MaxPoint.Z);
                    LineSegment targetLine = ownerEntity as LineSegment;
                    if (targetLine != null)
                    {
                        // Adding MinPoint as a vector to MaxPoint and halving gives the midpoint
                        // of the extents.
                        Point3d center = (extentsAnno.MaxPoint + extentsAnno.MinPoint.GetAsVector()) / 2;
                        anchorPoint = targetLine.GetClosestPointTo(center, false);
                    }

                    // A circle of radius AnnotationOffsetDistance around the anchor, in the XY
                    // plane, marks how far the annotation may sit from its target.
                    Circle ownerArea = new Circle(anchorPoint,
                        new Vector3d(0, 0, 1),
                        offsetDistance);

                    // If any box edge crosses the circle, part of the annotation is within the
                    // offset distance. Example: offset 5, anchor (0,0) and a box from (3,-1) to
                    // (8,1): the left edge at x=3 crosses the circle, so the annotation is not
                    // hidden.
                    foreach (Line line in boxLines)
                    {
                        Point3dCollection intersections = new Point3dCollection();
                        intersections.Clear();
                        line.IntersectWith(ownerArea, Intersect.OnBothOperands, intersections, System.IntPtr.Zero, System.IntPtr.Zero);
                        if (intersections.Count != 0)
                        {
                            bIsHidden = false;
                            break;
                        }
                    }

                    // check again against origin
                    if (bIsHidden)
                    {
                        // A box lying wholly inside the circle crosses no edge, so the box centre
                        // is also measured against the anchor. Example: offset 10, anchor (0,0)
                        // and a box from (-1,-1) to (1,1) give a centre distance of 0, which is
                        // within 10, so it is not hidden.
                        Point3d originPt = new Point3d((extentsAnno.MinPoint.X + extentsAnno.MaxPoint.X) / 2,
                                                       (extentsAnno.MinPoint.Y + extentsAnno.MaxPoint.Y) / 2,
                                                        0.0);

                        if (originPt.DistanceTo(anchorPoint) <= offsetDistance)
                        {
                            bIsHidden = false;
                        }
                    }

                    if (bIsHidden)
                    {
                        // A hidden annotation gets the same error type as an orphan, plus the
                        // distance from the anchor to its extents and the target as an issue
                        // object.
                        DrawingErrorOrphanedAnnotation derror = new DrawingErrorOrphanedAnnotation(GetDrawingGuid());
                        derror.DisplayName = Autodesk.ProcessPower.PnIDObjects.Utils.GetEntityDisplayName(ent);
                        derror.ObjectId = DLM.MakeAcPpObjectId(it.Current);
                        derror.OffsetToTarget = ValidationUtils.GetDistOfPtAndExtent(anchorPoint, extentsAnno);
                        derror.IssueObjectIds.AddLast(DLM.MakeAcPpObjectId(targetId));
                        derror.DisplayName = GetAlternateDisplayName(derror);
                        ErrorsAdd(derror);
                    }
                }
                it.Dispose();
                btr.Dispose();
                bt.Dispose();
            }
        }

        /// <summary>
        /// Reports each open end of each pipe line and signal line segment. Each end gets its own
        /// DrawingErrorLineNotTerminated, which holds the segment and the end's coordinates.
        /// </summary>
        internal void validateLineTerminations()
        {
            DataLinksManager DLM = GetDataLinksManager();
            PnPRowIdArray rowIds = GetLineSegmentRowIds();
            foreach (int nLineRowId in rowIds)
            {
                DrawingRuleItemNotify(String.Empty);
                // One line row can map to several segments in the drawing, and each segment is
                // checked on its own.
                LinkedList<PpObjectId> ppLineIdArray = ValidationUtils.GetAllPpObjectIdsFromRowId(DLM, nLineRowId, m_oDatabase);
                foreach (PpObjectId ppLineId in ppLineIdArray)
                {
                    ObjectId acLineId = DLM.MakeAcDbObjectId(ppLineId, m_oDatabase);
                    if (ppLineId.IsNull || acLineId.IsNull)
                        return;

                    List<Point3d> ptError = null;
                    DrawingRuleItemNotify(CurrentValidationStatusText(acLineId));
                    // On false, ptError lists the open ends, start first, so a segment open at
                    // both ends gives two errors.
                    if (!isLineTerminated(acLineId, out ptError))
                    {
                        if (ptError != null)
                        {
                            foreach (Point3d pt in ptError)
                            {
                                DrawingErrorLineNotTerminated derror = new DrawingErrorLineNotTerminated(GetDrawingGuid());
                                // DisplayName starts as the line's class name.
                                // GetAlternateDisplayName replaces it with the tag or the
                                // unlabeled-class text when properties can be read.
                                derror.DisplayName = DLM.GetObjectClassname(nLineRowId);
                                derror.ObjectId = ppLineId;
                                derror.Point = pt;
                                derror.DisplayName = GetAlternateDisplayName(derror);
                                ErrorsAdd(derror);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares each line's Size and Spec with those of its inline assets, nozzles, and inline
        /// start and end assets, and adds one error per mismatching value. Returns false at once if
        /// both flags are off, and true once the scan has run.
        /// </summary>
        internal bool searchForSizeAndSpecMismatches(bool bCheckSize, bool bCheckSpec)
        {
            DataLinksManager DLM = GetDataLinksManager();
            PnPRowIdArray rowIds = GetLineSegmentRowIds();

            if (!bCheckSize && !bCheckSpec)
                return false;

            foreach (int nLineRowId in rowIds)
            {
                DrawingRuleItemNotify(String.Empty);

                PnPDatabase pnpDb = DLM.GetPnPDatabase();
                PnPRow pnpRow1 = pnpDb.GetRow(nLineRowId);

                PpObjectId ppLineId = ValidationUtils.GetPpObjectIdFromRowid(DLM, nLineRowId, m_oDatabase);
                ObjectId acLineId = DLM.MakeAcDbObjectId(ppLineId, m_oDatabase);
                if (ppLineId.IsNull || acLineId.IsNull)
                    return false;

                // Lines whose table lacks either a Size or a Spec column are skipped completely.
                if (pnpRow1.Table.AllColumns.Contains("Size") &&
                    pnpRow1.Table.AllColumns.Contains("Spec"))
                {
                    // A DBNull becomes an empty string, so an empty value on the line only matches
                    // an empty or null value on the asset.
                    string lineSize = pnpRow1["Size"] is DBNull ? String.Empty : (string)pnpRow1["Size"];
                    string lineSpec = pnpRow1["Spec"] is DBNull ? String.Empty : (string)pnpRow1["Spec"];

                    // Obtain end connected assets
                    PnPRowIdArray endConnectedAssetRowIds = GetRelatedAssetsForLineMismatchCheck(nLineRowId);

                    // The line's start assets are fetched so that reducers and relief valves at
                    // the start of the line are compared by their second size.
                    PnPRowIdArray rowIdLineStartAsset = DLM.GetRelatedRowIds(R_LineStartAsset, Role_Line, nLineRowId, Role_Asset);
                    DLM.GetRelatedRowIds(R_LineEndAsset,
                                                                               Role_Line,
                                                                               nLineRowId,
                                                                               Role_Asset);

                    foreach (int nAssetRowId in endConnectedAssetRowIds)
                    {
                        PpObjectId ppAssetId = ValidationUtils.GetPpObjectIdFromRowid(DLM, nAssetRowId, m_oDatabase);
                        ObjectId acAssetId = DLM.MakeAcDbObjectId(ppAssetId, m_oDatabase);
                        if (ppAssetId.IsNull || acAssetId.IsNull)
                            return false;

                        // The asset's class table decides which size column and which error type
                        // apply.
                        string strClassName = DLM.GetObjectClassname(nAssetRowId);
                        bool bIsReducer = pnpDb.Tables[strClassName].IsKindOf("Reducers");
                        bool bIsReliefValve = pnpDb.Tables[strClassName].IsKindOf("ReliefValves");
                        bool bStartBreaking = false;
                        if (rowIdLineStartAsset.Contains(nAssetRowId))
                            bStartBreaking = true;

                        DrawingRuleItemNotify(CurrentValidationStatusText(acAssetId));
                        PnPRow pnpRow2 = pnpDb.GetRow(nAssetRowId);
                        bool bNoSize = false;
                        bool bNoSpec = false;
                        string strAssetSize = string.Empty;
                        string strAssetSpec = string.Empty;
                        if (pnpRow2.Table.AllColumns.Contains("Size"))
                        {
                            // When the line starts at a reducer or relief valve, the asset's Size2
                            // is compared; otherwise its Size is. Example: a 6/4 reducer that is
                            // the start asset of a 4 line compares 4 with 4 and reports nothing.
                            if (((bIsReducer) || (bIsReliefValve)) && bStartBreaking)
                                strAssetSize = pnpRow2["Size2"] is DBNull ? String.Empty : (string)pnpRow2["Size2"];
                            else
                                strAssetSize = pnpRow2["Size"] is DBNull ? String.Empty : (string)pnpRow2["Size"];

                        }
                        else bNoSize = true;
                        if (pnpRow2.Table.AllColumns.Contains("Spec"))
                            strAssetSpec = pnpRow2["Spec"] is DBNull ? String.Empty : (string)pnpRow2["Spec"];
                        else bNoSpec = true;
                        String guid = GetDrawingGuid();
                        // An asset table with no Size column is never compared. A DBNull size
                        // compares as empty, so a 4 line next to an asset with no size value is
                        // reported.
                        if (bCheckSize && (lineSize != strAssetSize) && !bNoSize)
                        {
                            DrawingError derror = null;
                            // Reducers get their own size error class and break spec error class;
                            // all other assets get the basic ones.
                            if (bIsReducer)
                                derror = new DrawingErrorSizeMismatchReducer(guid);
                            else
                                derror = new DrawingErrorSizeMismatchBasic(guid);
                            derror.AssetSize = strAssetSize;
                            derror.LineSize = lineSize;
                            derror.DisplayName = strClassName;
                            derror.ObjectId = ppAssetId;
                            // The line is stored as an issue object. Because ObjectId is set,
                            // GetAlternateDisplayName names only the asset.
                            derror.IssueObjectIds.AddLast(ppLineId);
                            derror.DisplayName = GetAlternateDisplayName(derror);
                            ErrorsAdd(derror);
                        }

                        if (bCheckSpec && (lineSpec != strAssetSpec) && !bNoSpec)
                        {
                            DrawingError derror = null;
                            if (bIsReducer)
                                derror = new DrawingErrorSpecMismatchBreak(guid);
                            else
                                derror = new DrawingErrorSpecMismatchBasic(guid);
                            derror.AssetSpec = strAssetSpec;
                            derror.LineSpec = lineSpec;
                            derror.DisplayName = strClassName;
                            derror.ObjectId = ppAssetId;
                            derror.IssueObjectIds.AddLast(ppLineId);
                            derror.DisplayName = GetAlternateDisplayName(derror);
                            ErrorsAdd(derror);
                        }
                    }
                }
            }

            return true;
        }

        #endregion

        #region Private Members
        /// <summary>
        /// Returns true when end-line objects cover both ends of the segment. On false, point lists
        /// the open end points, start first. Objects that are not LineSegments count as terminated.
        /// </summary>
        private bool isLineTerminated(ObjectId objId, out List<Point3d> point)
        {
            point = null;
            DataLinksManager DLM = GetDataLinksManager();
            using (Transaction trans = m_oDatabase.TransactionManager.StartTransaction())
            {
                LineSegment ln = trans.GetObject(objId, OpenMode.ForRead) as LineSegment;
                if (ln == null)
                    return true;
                PpObjectId ppLineObjId = DLM.MakeAcPpObjectId(objId);
                LineObjectCollection lnobjCollection = ln.GetLineObjectCollection(null);
                int nEndLine = 0;
                bool bStartLine = false;
                bool bEndLine = false;
                EndlineObject startLineObject = null;
                EndlineObject endLineObject = null;

                // The first end-line object found is taken as the start and the last one after it
                // as the end; where they actually sit is not checked here.
                foreach (LineObject lnobject in lnobjCollection)
                {
                    if (lnobject is EndlineObject)
                        nEndLine++;
                    if (nEndLine == 1 && lnobject is EndlineObject)
                        startLineObject = lnobject as EndlineObject;
                    else if (lnobject is EndlineObject)
                        endLineObject = lnobject as EndlineObject;
                }
                // Two or more end-line objects count as both ends being terminated.
                bStartLine = (startLineObject != null);
                bEndLine = (endLineObject != null);

                // With exactly one end-line object, decide which end of this line it really
                // covers. The defaults set above mark it as the start.
                if (nEndLine == 1 && startLineObject != null)
                {
                    PpObjectId ppEndAssetObjId = DLM.MakeAcPpObjectId(startLineObject.ObjectId);

                    DBObject dbObject = trans.GetObject(startLineObject.ObjectId, OpenMode.ForRead);
                    if (dbObject == null)
                        return true;

                    // If that object is another line, whichever end point of this line lies within
                    // 0.1 of it is the terminated end.
                    if (dbObject is LineSegment)
                    {
                        LineSegment tmpLine = dbObject as LineSegment;
                        if (ValidationUtils.IsPointOnLineSegment(tmpLine, ln.StartPoint, 0.1))
                        {
                            bStartLine = true;
                            bEndLine = false;
                        }
                        else if (ValidationUtils.IsPointOnLineSegment(tmpLine, ln.EndPoint, 0.1))
                        {
                            bStartLine = false;
                            bEndLine = true;
                        }
                    }
                    // If it is an asset, an attachment point that lies on this line and sits on
                    // one of its ends marks that end as terminated. An asset with no attachment
                    // points falls back to the LineStartAsset and LineEndAsset relations, and the
                    // end relation wins if both match. If no test matches, the defaults stay:
                    // start terminated, end open.
                    if (dbObject is Asset)
                    {
                        //Seach wether the asset has this attachment points or not.
                        List<PointData> pdInformation = GetAttachmentPointsFromAsset(ppEndAssetObjId, false);
                        if (pdInformation.Count > 0)
                        {
                            foreach (PointData pd in pdInformation)
                            {
                                if (ValidationUtils.IsPointOnLineSegment(ln, pd.Point, 0.1))
                                {
                                    if (ValidationUtils.FuzzyPointEqualTo(pd.Point, ln.StartPoint))
                                    {
                                        bStartLine = true;
                                        bEndLine = false;
                                    }
                                    else if (ValidationUtils.FuzzyPointEqualTo(pd.Point, ln.EndPoint))
                                    {
                                        bStartLine = false;
                                        bEndLine = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (DLM.GetRelatedAcPpObjectIds(R_LineStartAsset, Role_Line, ppLineObjId, Role_Asset).Contains(ppEndAssetObjId))
                            {
                                bStartLine = true;
                                bEndLine = false;
                            }
                            if (DLM.GetRelatedAcPpObjectIds(R_LineEndAsset, Role_Line, ppLineObjId, Role_Asset).Contains(ppEndAssetObjId))
                            {
                                bStartLine = false;
                                bEndLine = true;
                            }
                        }
                    }
                }

                // Open ends are returned as points. Example: a line with no end-line objects
                // returns false with its start point and then its end point.
                if (!bStartLine || !bEndLine)
                {
                    point = new List<Point3d>();
                    if (!bStartLine)
                        point.Add(ln.StartPoint);
                    if (!bEndLine)
                        point.Add(ln.EndPoint);
                }
                return (bStartLine && bEndLine);
            }// transact
        }




        /// <summary>
        /// Reports each off-page connector object that isOffpageResolved rejects. Every object of
        /// each Connectors row in this drawing is checked.
        /// </summary>
        internal void offpageResolve()
        {
            DataLinksManager DLM = GetDataLinksManager();
            foreach (int nOffpageRowId in DLM.SelectAcPpRowIds(m_oDatabase, "Connectors"))
            {
                DrawingRuleItemNotify(String.Empty);

                PpObjectIdArray ppObjIdArray = DLM.FindAcPpObjectIds(nOffpageRowId);//From..FindAcDbObjectIds
                foreach (PpObjectId ppObjId in ppObjIdArray)
                {
                    DrawingRuleItemNotify(CurrentValidationStatusText(DLM.MakeAcDbObjectId(ppObjId, m_oDatabase)));
                    if (!isOffpageResolved(ppObjId))
                    {
                        DrawingErrorUnresolvedOffPageConnector derror = new DrawingErrorUnresolvedOffPageConnector(GetDrawingGuid());
                        derror.ObjectId = ppObjId;
                        derror.DisplayName = GetAlternateDisplayName(derror);
                        ErrorsAdd(derror);
                    }
                }

            }
        }

        /// <summary>
        /// A connector is resolved when it has a line attached, it is paired with another
        /// connector, and both connectors give the same pipeline group line number.
        /// </summary>
        private bool isOffpageResolved(PpObjectId ppObjId)
        {
            DataLinksManager DLM = GetDataLinksManager();
            PpObjectIdArray ppLineObjIdArray = DLM.GetRelatedAcPpObjectIds("LineOffPageConnector", "OffPageConnector", ppObjId, "Line");//LineOffPageConnectorRelationship
            if (ppLineObjIdArray.Count == 0)
                return false;

            // The partner can be stored in either role of ConnectorsRelationship, so both
            // directions are queried.
            PpObjectIdArray ppOffpageObjIdArray1 = DLM.GetRelatedAcPpObjectIds("ConnectorsRelationship", "Connector1", ppObjId, "Connector2");//ConnectorsRelationship
            PpObjectIdArray ppOffpageObjIdArray2 = DLM.GetRelatedAcPpObjectIds("ConnectorsRelationship", "Connector2", ppObjId, "Connector1");
            PpObjectId ppOffpageObjId = new PpObjectId();

            if (ppOffpageObjIdArray1.Count == 0 && ppOffpageObjIdArray2.Count == 0)
                return false;

            // If several partners exist, the loop keeps the last one. Partners found in the
            // Connector1 role take precedence over the other query.
            if (ppOffpageObjIdArray1.Count > 0)
            {
                foreach (PpObjectId oppId in ppOffpageObjIdArray1)
                {
                    ppOffpageObjId = oppId;
                }
            }
            else
                if (ppOffpageObjIdArray2.Count > 0)
                {
                    foreach (PpObjectId ppOffpageObjId1 in ppOffpageObjIdArray2)
                    {
                        ppOffpageObjId = ppOffpageObjId1;
                    }
                }

            // Line numbers are compared by ordinal rules, so "L-100" and "l-100" differ.
            // GetLineGroupNumber returns an empty string when it finds no number, and two empty
            // strings compare equal.
            String strLineGroup1 = GetLineGroupNumber(ppObjId);
            String strLineGroup2 = GetLineGroupNumber(ppOffpageObjId);
            if (String.Compare(strLineGroup1, strLineGroup2, StringComparison.Ordinal) != 0)
                return false;
            return true;
        }

        /// <summary>
        /// Finds the flow direction at which connector ppOPCId meets line ppLineId, even when the
        /// connector is in another drawing. That drawing is taken from the project's loaded
        /// drawings or read from disk. m_oDatabase points at it for the lookup and is then
        /// restored. Returns kUnknown when the drawing or the line cannot be found.
        /// </summary>
        private PointData.FlowDirection GetOPCFlowDirection(PpObjectId ppLineId, PpObjectId ppOPCId)
        {
            PointData.FlowDirection pdf = PointData.FlowDirection.kUnknown;
            DataLinksManager DLM = GetDataLinksManager();
            Database oDatabase = null;
            Database oDatabaseOrig = m_oDatabase;
            bool bUnloadDb = false;

            // A non-empty drawing GUID means the project knows the drawing. GetDrawing can still
            // throw when the drawing is not open, and that is treated as not loaded.
            if (!String.IsNullOrEmpty(DLM.GetDrawingGuid(ppOPCId.DwgId)))
            {
                // possibly already loaded...
                try
                {
                    oDatabase = DLM.GetDrawing(ppOPCId.DwgId);
                    // Pointing m_oDatabase at this drawing makes MakeAcDbObjectId, the transaction
                    // and GetAttachmentPointsFromAsset below work on the connector's drawing.
                    if (oDatabase != null)
                        m_oDatabase = oDatabase;
                }
                catch
                {
                    // Meaning drawing's actually not loaded
                    oDatabase = null;
                }
            }

            if (null == oDatabase)
            {
                String strDwgFile = String.Empty;
                // Otherwise the file path is looked up. A missing path returns kUnknown before
                // anything has been changed.
                ValidationUtils.GetDWGPath(ppOPCId.DwgId.ToString(), ref strDwgFile);
                if (String.IsNullOrEmpty(strDwgFile))
                    return pdf;
                if (File.Exists(strDwgFile))
                {
                    // The file is read into a database with no document, opened for read with
                    // shared read, and enlisted with the DataLinksManager so ids resolve in it.
                    // bUnloadDb records that it must be unenlisted afterwards.
                    oDatabase = new Database(false, true);
                    try
                    {
                        oDatabase.ReadDwgFile(strDwgFile, FileOpenMode.OpenForReadAndReadShare, true, null);

                        // If the drawing is not enlisted with the projectdburn,
                        // the oDatabase will be automatically delete when Project terminates.
                        DLM.EnlistDrawing(oDatabase, true);

                        bUnloadDb = true;
                        m_oDatabase = oDatabase;
                    }
                    catch
                    { } //okay to skip it
                }
            }

            // If the line is not found in the chosen drawing, any enlistment is undone and
            // m_oDatabase is restored before kUnknown is returned.
            ObjectId acObjId = DLM.MakeAcDbObjectId(ppLineId, m_oDatabase);
            if (acObjId.IsNull || !acObjId.IsValid)
            {
                if (bUnloadDb)
                    DLM.UnenlistDrawing(oDatabase);
                m_oDatabase = oDatabaseOrig;
                return pdf;
            }

            using (Transaction trans = m_oDatabase.TransactionManager.StartTransaction())
            {
                try
                {
                    Entity ent = trans.GetObject(acObjId, OpenMode.ForRead) as Entity;

                    if (ent is LineSegment)
                    {
                        LineSegment line = ent as LineSegment;

                        // false leaves out owned assets' points, so only the connector's own
                        // points and any leader anchor are tested.
                        List<PointData> pdInformation = GetAttachmentPointsFromAsset(ppOPCId, false);
                        if (pdInformation.Count > 0)
                        {
                            foreach (PointData pd in pdInformation)
                            {
                                if (ValidationUtils.IsPointOnLineSegment(line, pd.Point, 0.1))
                                {
                                    // An attachment point on the line with no direction of its own
                                    // takes one from where it touches the line: at the line's
                                    // start flow leaves the connector (kOut), and at its end flow
                                    // enters (kIn). A point with a set direction keeps it. If
                                    // several points match, the last one wins.
                                    if (pd.Direction == PointData.FlowDirection.kUnknown)
                                    {
                                        if (ValidationUtils.FuzzyPointEqualTo(pd.Point, line.StartPoint))
                                            pdf = PointData.FlowDirection.kOut;
                                        else if (ValidationUtils.FuzzyPointEqualTo(pd.Point, line.EndPoint))
                                            pdf = PointData.FlowDirection.kIn;
                                    }
                                    else
                                        pdf = pd.Direction;
                                }
                            }
                        }
                    }
                    // Commit and Abort only end the read transaction. An exception in the lookup
                    // is swallowed and leaves kUnknown or the value found so far.
                    trans.Commit();
                }
                catch
                {
                    trans.Abort();
                }
            }

            // The side-loaded drawing is unenlisted and m_oDatabase restored, so later checks work
            // on the validated drawing again.
            if (bUnloadDb)
            {
                DLM.UnenlistDrawing(oDatabase);
            }
            m_oDatabase = oDatabaseOrig;
            return pdf;
        }

        /// <summary>
        /// Returns the first id in the array that belongs to drawing dwgId, or PpObjectId.Null if
        /// none does.
        /// </summary>
        private PpObjectId GetPpObjectIdWithDwgId(PpObjectIdArray pArr, int dwgId)
        {
            PpObjectId ppObjIdToReturn = PpObjectId.Null;
            foreach (PpObjectId ppObjId in pArr)
            {
                if (ppObjId.DwgId == dwgId)
                {
                    ppObjIdToReturn = ppObjId;
                    break;
                }
            }
            return ppObjIdToReturn;
        }

        /// <summary>
        /// Returns the LineNumber of the pipeline group that holds the line attached to the
        /// connector, searched in the connector's own drawing. Empty when the id is null, no line
        /// is attached, or no group holds the line.
        /// </summary>
        private String GetLineGroupNumber(PpObjectId ppOffpageId)
        {
            DataLinksManager DLM = GetDataLinksManager();
            String LineGroupNumber = "";

            if (ppOffpageId.IsNull)
                return LineGroupNumber;

            PpObjectIdArray ppOPCLineIdArray = DLM.GetRelatedAcPpObjectIds("LineOffPageConnector", "OffPageConnector", ppOffpageId, "Line");

            if (ppOPCLineIdArray.Count == 0)
                return LineGroupNumber;

            // The relation can return segments from several drawings, so the line in the
            // connector's own drawing is chosen.
            PpObjectId ppOPCLineObjId = GetPpObjectIdWithDwgId(ppOPCLineIdArray, ppOffpageId.DwgId);
            if (ppOPCLineObjId.IsNull)
                return LineGroupNumber;

            // Every PipeLineGroup row of that drawing is tried. A group whose object in that
            // drawing relates to the line through PipeLineGroupRelationship supplies the number,
            // and if several match, the last one wins.
            foreach (int rowIdOfPipeLineGroup in DLM.SelectAcPpRowIds(ppOffpageId.DwgId, "PipeLineGroup"))
            {
                // Here we use other matching object (for DwgId) to find the correct line id in our
                // two target drawings.
                PpObjectIdArray ppPipelineGroupObjIdArray = DLM.FindAcPpObjectIds(rowIdOfPipeLineGroup);//From..FindAcDbObjectIds
                PpObjectId matchObjId = GetPpObjectIdWithDwgId(ppPipelineGroupObjIdArray, ppOffpageId.DwgId);
                if (matchObjId.IsNull)
                    continue;
                PpObjectIdArray pipelineIdArr = DLM.GetRelatedAcPpObjectIds(R_PipeLineGroup, Role_PipeLineGroup, matchObjId, Role_PipeLine);
                if (pipelineIdArr.Contains(ppOPCLineObjId))
                {
                    // final step - get the line number
                    StringCollection tmpSortedPropertyList = new StringCollection();
                    StringCollection propertyList = new StringCollection();
                    tmpSortedPropertyList.Add("LineNumber");
                    // Only LineNumber is requested, and the first result is taken as its value.
                    StringCollection sPropertyResults = DLM.GetProperties(matchObjId, tmpSortedPropertyList, true);

                    LineGroupNumber = sPropertyResults[0];
                }
            }
            return LineGroupNumber;
        }

        /// <summary>
        /// Row ids of this drawing's pipe lines and then its signal lines, copied into one new
        /// array.
        /// </summary>
        private PnPRowIdArray GetLineSegmentRowIds()
        {
            DataLinksManager DLM = GetDataLinksManager();
            // Iterate through both pnid tables lines and signal lines
            PnPRowIdArray nLineRowIds = DLM.SelectAcPpRowIds(m_oDatabase, "PipeLines");// From SelectAcDbRowIds
            PnPRowIdArray nSignalLineRowIds = DLM.SelectAcPpRowIds(m_oDatabase, "SignalLines");


            PnPRowIdArray rowIds = new PnPRowIdArray();
            foreach (int i in nLineRowIds)
            {
                rowIds.AddLast(i);
            }
            foreach (int i in nSignalLineRowIds)
            {
                rowIds.AddLast(i);
            }
            return rowIds;
        }

        /// <summary>
        /// Collects the attachment points of every asset the given asset owns through
        /// AssetOwnership. An asset that owns nothing gives an empty collection, and both callers
        /// use only the count.
        /// </summary>
        private Point3dCollection GetRelatedAttachmentPointsForAsset(PpObjectId oAssetObjId)
        {
            Point3dCollection attachmentPoints = new Point3dCollection();
            TransactionManager oTransMan = m_oDatabase.TransactionManager;

            DataLinksManager DLM = GetDataLinksManager();
            int nAssetRowId = DLM.FindAcPpRowId(oAssetObjId);
            PnPRowIdArray nAssetRowids = DLM.GetRelatedRowIds("AssetOwnership", "Owner", nAssetRowId, "Owned");

            //for each owned asset
            foreach (int nOwnedAssetRowId in nAssetRowids)
            {
                PpObjectId ppOwnedAssetObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, nOwnedAssetRowId, m_oDatabase);
                ObjectId acOwnedAssetObjId = DLM.MakeAcDbObjectId(ppOwnedAssetObjId, m_oDatabase);
                using (Transaction trans = oTransMan.StartTransaction())
                {
                    Asset asset = (Asset)trans.GetObject(acOwnedAssetObjId, OpenMode.ForRead);
                    Point3dCollection tmpAttchmtPoints = asset.AttachmentPoints;
                    foreach (Point3d pt3d in tmpAttchmtPoints)
                    {
                        attachmentPoints.Add(pt3d);
                    }
                }
            }
            return attachmentPoints;
        }

        /// <summary>
        /// Returns the lines the asset holds in LineSegmentIds. When bPipeLineOnly is set, they are
        /// filtered to lines whose table is a kind of PipeLines, with duplicates removed.
        /// </summary>
        private ObjectIdCollection GetRelatedLinesForAsset(int nAssetRowId, bool bPipeLineOnly)
        {
            ObjectIdCollection objIdCollection = new ObjectIdCollection();
            DataLinksManager DLM = GetDataLinksManager();
            PnPDatabase pnpDb = DLM.GetPnPDatabase();
            TransactionManager oTransMan = m_oDatabase.TransactionManager;

            using (Transaction trans = oTransMan.StartTransaction())
            {
                PpObjectId ppAssetObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, nAssetRowId, m_oDatabase);
                ObjectId acAssetObjId = DLM.MakeAcDbObjectId(ppAssetObjId, m_oDatabase);
                Asset asset = (Asset)trans.GetObject(acAssetObjId, OpenMode.ForRead);

                // Returning inside the using block still disposes the transaction.
                if (asset.LineSegmentIds.Count == 0)
                    return objIdCollection;

                if (bPipeLineOnly)
                {
                    foreach (ObjectId lnId in asset.LineSegmentIds)
                    {
                        string lnClassName = (trans.GetObject(lnId, OpenMode.ForRead) as LineSegment).ClassName;
                        // The line's class name is the key to its table in the project database.
                        if (pnpDb.Tables[lnClassName].IsKindOf("PipeLines") &&
                            !objIdCollection.Contains(lnId))
                            objIdCollection.Add(lnId);
                    }
                }
                else
                {
                    // Without filtering, the asset's own LineSegmentIds collection is returned,
                    // and it can hold signal lines as well as pipe lines.
                    objIdCollection = asset.LineSegmentIds;
                }
            }//Transact
            return objIdCollection;
        }

        private PnPRowIdArray GetRelatedLinesForBreaker(int nAssetRowId)
        {
            DataLinksManager DLM = GetDataLinksManager();
            // Lines related to a line breaker or pin through SegmentBreak.
            return DLM.GetRelatedRowIds("SegmentBreak", "Break", nAssetRowId, "Line");
        }

        private PnPRowIdArray GetRelatedLinesForConnector(int nAssetRowId)
        {
            DataLinksManager DLM = GetDataLinksManager();
            // Lines attached to an off-page connector through LineOffPageConnector.
            return DLM.GetRelatedRowIds("LineOffPageConnector", "OffPageConnector", nAssetRowId, "Line");
        }
        private PnPRowIdArray GetRelatedInlineAssetsForLine(int nLineRowId)//Line has to have line segmnet
        {
            DataLinksManager DLM = GetDataLinksManager();
            PnPDatabase DBPNID = DLM.GetPnPDatabase();
            // Assets sitting inline on the line through LineInlineAsset.
            return DLM.GetRelatedRowIds("LineInlineAsset", "Line", nLineRowId, "Asset");
        }
        private PnPRowIdArray GetRelatedNozzleAssetsForLine(int nLineRowId)//Line has to have line segmnet
        {
            DataLinksManager DLM = GetDataLinksManager();
            PnPDatabase DBPNID = DLM.GetPnPDatabase();
            // Nozzles related to the line through LineNozzle.
            return DLM.GetRelatedRowIds("LineNozzle", "Line", nLineRowId, "Nozzle");
        }
        private bool IsLineStartAsset(int nLineRowId, int nAssetId)
        {
            // The null-conditional call makes a missing DataLinksManager mean "not the start
            // asset".
            PnPRowIdArray rowIdLineStartAsset = GetDataLinksManager()?.GetRelatedRowIds(R_LineStartAsset, Role_Line, nLineRowId, Role_Asset);
            if (rowIdLineStartAsset != null && rowIdLineStartAsset.Contains(nAssetId))
                return true;
            return false;
        }
        private bool IsLineEndAsset(int nLineRowId, int nAssetId)
        {
            PnPRowIdArray rowIdLineEndAsset = GetDataLinksManager()?.GetRelatedRowIds(R_LineEndAsset, Role_Line, nLineRowId, Role_Asset);
            if (rowIdLineEndAsset != null && rowIdLineEndAsset.Contains(nAssetId))
                return true;
            return false;
        }
        /// <summary>
        /// Start and end assets of a line, kept or dropped by checkMismatchFlag. An asset at both
        /// ends appears once.
        /// </summary>
        private PnPRowIdArray GetRelatedEndAssetsForLine(int nLineRowId, int checkMismatchFlag)
        {
            DataLinksManager DLM = GetDataLinksManager();

            PnPRowIdArray rowIdLineStartAsset = DLM.GetRelatedRowIds(R_LineStartAsset,
                                                                       Role_Line,
                                                                       nLineRowId, Role_Asset);
            PnPRowIdArray rowIdLineEndAsset = DLM.GetRelatedRowIds(R_LineEndAsset,
                                                                       Role_Line,
                                                                       nLineRowId, Role_Asset);
            PnPRowIdArray oAssetRowIds = new PnPRowIdArray();

            GetRelatedEndAssetsForLine(rowIdLineStartAsset, checkMismatchFlag, oAssetRowIds);
            GetRelatedEndAssetsForLine(rowIdLineEndAsset, checkMismatchFlag, oAssetRowIds);
            return oAssetRowIds;
        }

        private void GetRelatedEndAssetsForLine(PnPRowIdArray oRelatedAssetRowIds, int checkMismatchFlag, PnPRowIdArray oAssetRowIds)
        {
            DataLinksManager DLM = GetDataLinksManager();
            PnPDatabase pnpDb = DLM.GetPnPDatabase();

            foreach (int nAssetRowId in oRelatedAssetRowIds)
            {
                string strClassName = DLM.GetObjectClassname(nAssetRowId);
                bool bIsInlineAsset = pnpDb.Tables[strClassName].IsKindOf("InlineAssets");
                bool bIsInlineInstrument = pnpDb.Tables[strClassName].IsKindOf("InlineInstruments");
                // With the ForAll bit set, every asset is added whatever its kind. Otherwise an
                // asset is added only when its table kind matches a set flag. Example: a flag of 6
                // (InlineAssets | InlineInstruments) keeps an asset whose table is a kind of
                // InlineAssets and drops one that is neither.
                if ((checkMismatchFlag & (int)CheckEndAssetSizeMismatch.eCheckEndAssetSizeMismatchForAll) != 0)
                {
                    if (!oAssetRowIds.Contains(nAssetRowId))
                        oAssetRowIds.AddLast(nAssetRowId);
                }
                else if (((checkMismatchFlag & (int)CheckEndAssetSizeMismatch.eCheckEndAssetSizeMismatchForInlineAssets) != 0) && bIsInlineAsset
                         || ((checkMismatchFlag & (int)CheckEndAssetSizeMismatch.eCheckEndAssetSizeMismatchForInlineInstruments) != 0) && bIsInlineInstrument)
                {
                    if (!oAssetRowIds.Contains(nAssetRowId))
                        oAssetRowIds.AddLast(nAssetRowId);
                }
            }
        }

        /// <summary>
        /// Builds the set of assets for the size and spec check: inline assets, then nozzles, then
        /// start and end assets that are inline assets or inline instruments. Each later group
        /// skips ids already present.
        /// </summary>
        private PnPRowIdArray GetRelatedAssetsForLineMismatchCheck(int nLineRowId)
        {
            PnPRowIdArray oRelatedInlineAssetRowIds = GetRelatedInlineAssetsForLine(nLineRowId);
            PnPRowIdArray oRelatedNozzleAssetRowIds = GetRelatedNozzleAssetsForLine(nLineRowId);
            PnPRowIdArray assetsToCheck = GetRelatedEndAssetsForLine(nLineRowId, (int)(CheckEndAssetSizeMismatch.eCheckEndAssetSizeMismatchForInlineAssets | CheckEndAssetSizeMismatch.eCheckEndAssetSizeMismatchForInlineInstruments));
            PnPRowIdArray relatedAssetRowIds = new PnPRowIdArray();

            // Add the inline assets
            foreach (int nAssetRowId in oRelatedInlineAssetRowIds)
                relatedAssetRowIds.AddLast(nAssetRowId);
            // Add the nozzle assets
            foreach (int nAssetRowId in oRelatedNozzleAssetRowIds)
            {
                if (relatedAssetRowIds.Contains(nAssetRowId))
                    continue;
                relatedAssetRowIds.AddLast(nAssetRowId);	// check for duplication and add
            }
            // Add the end assets
            foreach (int nAssetRowId in assetsToCheck)
            {
                if (relatedAssetRowIds.Contains(nAssetRowId))
                    continue;
                relatedAssetRowIds.AddLast(nAssetRowId);	// check for duplication and add
            }
            return relatedAssetRowIds;
        }

        /// <summary>
        /// Row ids of each model-space asset that has attachment points of its own or through owned
        /// assets. GetAssetsWithoutAttachmentPoints tests the opposite condition, so each asset
        /// lands in exactly one of the two lists.
        /// </summary>
        private PnPRowIdArray GetAssetsWithAttachmentPoints()
        {
            DataLinksManager DLM = GetDataLinksManager();
            TransactionManager oTransMan = m_oDatabase.TransactionManager;
            PnPRowIdArray rowIds = new PnPRowIdArray();

            using (Transaction trans = oTransMan.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(m_oDatabase.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)
                    trans.GetObject(bt["*Model_Space"], OpenMode.ForRead);
                BlockTableRecordEnumerator it = btr.GetEnumerator();

                while (it.MoveNext())
                {
                    DBObject ent = trans.GetObject(it.Current, OpenMode.ForRead);
                    if (ent is Asset)
                    {
                        Point3dCollection attachmentPoints = (ent as Asset).AttachmentPoints;
                        // Owned assets' points count too, so an owner with no points of its own
                        // that owns an asset with points is included.
                        int iCount = GetRelatedAttachmentPointsForAsset(DLM.MakeAcPpObjectId(ent.Id)).Count; //ent.Id = (ObjectId)it.Current

                        if (attachmentPoints.Count != 0 || iCount != 0)
                        {
                            PpObjectId ppObjId = DLM.MakeAcPpObjectId(it.Current);
                            int nRowId = DLM.FindAcPpRowId(ppObjId);
                            rowIds.AddLast(nRowId);
                        }
                    }
                }
                it.Dispose();
                btr.Dispose();
                bt.Dispose();
            }
            return rowIds;
        }


        /// <summary>
        /// Row ids of model-space assets with no attachment points of their own and none through
        /// owned assets.
        /// </summary>
        private PnPRowIdArray GetAssetsWithoutAttachmentPoints()
        {
            DataLinksManager DLM = GetDataLinksManager();
            TransactionManager oTransMan = m_oDatabase.TransactionManager;
            PnPRowIdArray rowIds = new PnPRowIdArray();

            using (Transaction trans = oTransMan.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(m_oDatabase.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)
                    trans.GetObject(bt["*Model_Space"], OpenMode.ForRead);
                BlockTableRecordEnumerator it = btr.GetEnumerator();

                while (it.MoveNext())
                {
                    DBObject ent = trans.GetObject(it.Current, OpenMode.ForRead);
                    if (ent is Asset)
                    {
                        Point3dCollection attachmentPoints = (ent as Asset).AttachmentPoints;
                        int iCount = GetRelatedAttachmentPointsForAsset(DLM.MakeAcPpObjectId(ent.Id)).Count; //ent.Id = (ObjectId)it.Current
                        if (attachmentPoints.Count == 0 && iCount == 0)
                        {
                            PpObjectId ppObjId = DLM.MakeAcPpObjectId(it.Current);
                            int nRowId = DLM.FindAcPpRowId(ppObjId);
                            rowIds.AddLast(nRowId);
                        }
                    }
                }
                it.Dispose();
                btr.Dispose();
                bt.Dispose();
            }
            return rowIds;
        }

        /// <summary>
        /// Adds DrawingErrorApparentConnection for an asset with an attachment point that touches
        /// none of its lines, and returns true only then. For equipment and nozzles, a point
        /// resting on a blind flange also counts as connected, and that flange's row id is recorded
        /// in connectedBlindFlangeRowIds.
        /// </summary>
        internal bool validateOrdinaryAssetConnection(int nAssetRowId, bool bEquipOrNozzle, PnPRowIdArray connectedBlindFlangeRowIds)
        {
            DataLinksManager DLM = GetDataLinksManager();
            TransactionManager oTransMan = m_oDatabase.TransactionManager;
            // Get Connection Point Coordinates
            PpObjectId ppAssetObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, nAssetRowId, m_oDatabase);
            // The points include the leader anchor and owned assets' points.
            List<PointData> pdInformation = GetAttachmentPointsFromAsset(ppAssetObjId, false, true);
            bool bIsConnected = true;
            using (Transaction trans = oTransMan.StartTransaction())
            {
                ObjectId acAssetObjId = DLM.MakeAcDbObjectId(ppAssetObjId, m_oDatabase);
                Asset asset = (trans.GetObject(acAssetObjId, OpenMode.ForRead) as Asset);
                if (asset != null)
                {
                    AssetStyle assetStyle = (trans.GetObject(asset.StyleId, OpenMode.ForRead) as AssetStyle);
                    if (assetStyle != null)
                    {
                        // Assets whose style JoinType is NoJoin are skipped with no error.
                        if (assetStyle.JoinType == JoinType.NoJoin)
                            return false;
                    }
                }

                // Lines are taken unfiltered, so a signal line can also satisfy a point.
                ObjectIdCollection objIdCollection = GetRelatedLinesForAsset(nAssetRowId, false);

                foreach (PointData pd in pdInformation)
                {
                    bool bFoundAttachedLineAttachmentPt = false;
                    // A point passes when it lies within 0.1 of any line the asset holds.
                    foreach (ObjectId oid in objIdCollection)
                    {
                        if (ValidationUtils.IsPointOnLineSegment((trans.GetObject(oid, OpenMode.ForRead) as LineSegment), pd.Point, 0.1))
                        {
                            bFoundAttachedLineAttachmentPt = true;
                            break;
                        }
                    }
                    // For equipment and nozzles, the drawing's blind flanges are searched for each
                    // point. A flange whose first attachment point matches the point by
                    // FuzzyPointEqualTo connects it, and the first such flange ends the search.
                    if (bEquipOrNozzle)
                    {
                        PnPRowIdArray blindFlangeRowIds = GetBlindFlangeRowIds();
                        foreach (int rowid in blindFlangeRowIds)
                        {
                            PpObjectId ppBlindFlangeObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, rowid, m_oDatabase);
                            ObjectId acBlindFlangeObjId = DLM.MakeAcDbObjectId(ppBlindFlangeObjId, m_oDatabase);
                            Asset BlindFlange = (trans.GetObject(acBlindFlangeObjId, OpenMode.ForRead) as Asset);
                            if (BlindFlange != null)
                            {
                                Point3d blindConnectionPoint = BlindFlange.AttachmentPoints[0];
                                Point3d currentConnectionPoint = pd.Point;

                                if (ValidationUtils.FuzzyPointEqualTo(blindConnectionPoint, currentConnectionPoint))
                                {
                                    bFoundAttachedLineAttachmentPt = true;

                                    // Each flange is recorded once. The list lets
                                    // validateBlindFlange accept flanges that sit on equipment or
                                    // nozzles with no pipe.
                                    if (connectedBlindFlangeRowIds.Contains(rowid))
                                        break; // Stop if we found this blindflange in the list
                                    connectedBlindFlangeRowIds.AddFirst(rowid);
                                    break;
                                }
                            }
                        }
                    }
                    // One unmatched point fails the asset. An asset with no attachment points
                    // passes.
                    bIsConnected &= bFoundAttachedLineAttachmentPt;
                }

                if (!bIsConnected)
                {
                    DrawingErrorApparentConnection derror = new DrawingErrorApparentConnection(GetDrawingGuid());
                    derror.ObjectId = ppAssetObjId;
                    derror.DisplayName = GetAlternateDisplayName(derror);
                    ErrorsAdd(derror);
                    return true;
                }
            }// transact
            return false;
        }

        /// <summary>
        /// Reports a line breaker or pin whose attachment points are not crossed by enough lines
        /// related through SegmentBreak. Only the asset's own points and leader anchor are used.
        /// </summary>
        internal void validateBreakerConnection(int nAssetRowId, bool bPin)
        {
            DataLinksManager DLM = GetDataLinksManager();
            TransactionManager oTransMan = m_oDatabase.TransactionManager;

            // Get Connection Point Coordinates
            PpObjectId ppAssetObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, nAssetRowId, m_oDatabase);
            List<PointData> pdInformation = GetAttachmentPointsFromAsset(ppAssetObjId, false, false);

            // Breakers need at least two SegmentBreak lines; pins need one.
            int nCount = 2;
            if (bPin)
                nCount = 1;

            using (Transaction trans = oTransMan.StartTransaction())
            {
                bool bFoundAttachedLineAttachmentPt = false;

                PnPRowIdArray objIdCollection = GetRelatedLinesForBreaker(nAssetRowId);

                // For each point, the flag is set true only when enough lines exist, and cleared
                // if any of them misses the point. So the result comes from the last point
                // checked. Example: a pin with one line through its point passes; a breaker with
                // one line fails because the count test never sets the flag.
                foreach (PointData pd in pdInformation)
                {
                    if (objIdCollection.Count >= nCount) // Breaker
                    {
                        bFoundAttachedLineAttachmentPt = true;

                        foreach (int nRowId in objIdCollection)
                        {
                            PpObjectId ppObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, nRowId, m_oDatabase);
                            ObjectId acObjId = DLM.MakeAcDbObjectId(ppObjId, m_oDatabase);
                            if (!ValidationUtils.IsPointOnLineSegment(trans.GetObject(acObjId, OpenMode.ForRead) as LineSegment, pd.Point, 0.1))
                            {
                                bFoundAttachedLineAttachmentPt = false;
                                break;
                            }
                        }
                    }
                }

                if (!bFoundAttachedLineAttachmentPt)
                {
                    DrawingErrorApparentConnection derror = new DrawingErrorApparentConnection(GetDrawingGuid());
                    derror.ObjectId = ppAssetObjId;
                    derror.DisplayName = GetAlternateDisplayName(derror);
                    ErrorsAdd(derror);
                }
            }//transaction
        }

        /// <summary>
        /// An off-page connector passes when at least one of its own attachment points lies within
        /// 0.1 of a line related through LineOffPageConnector. No points, or no related lines,
        /// means an error.
        /// </summary>
        internal void validateConnectorConnection(int nAssetRowId)
        {
            DataLinksManager DLM = GetDataLinksManager();
            TransactionManager oTransMan = m_oDatabase.TransactionManager;

            // Get Connection Point Coordinates
            PpObjectId ppAssetObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, nAssetRowId, m_oDatabase);
            List<PointData> pdInformation = GetAttachmentPointsFromAsset(ppAssetObjId, false, false);

            using (Transaction trans = oTransMan.StartTransaction())
            {
                bool bFoundAttachedLineAttachmentPt = false;

                PnPRowIdArray objIdCollection = GetRelatedLinesForConnector(nAssetRowId);

                foreach (PointData pd in pdInformation)
                {
                    foreach (int nRowId in objIdCollection)
                    {
                        PpObjectId ppObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, nRowId, m_oDatabase);
                        ObjectId acObjId = DLM.MakeAcDbObjectId(ppObjId, m_oDatabase);
                        if (ValidationUtils.IsPointOnLineSegment(trans.GetObject(acObjId, OpenMode.ForRead) as LineSegment, pd.Point, 0.1))
                        {
                            bFoundAttachedLineAttachmentPt = true;
                            break;
                        }
                    }
                    if (bFoundAttachedLineAttachmentPt)
                        break;
                }

                if (!bFoundAttachedLineAttachmentPt)
                {
                    DrawingErrorApparentConnection derror = new DrawingErrorApparentConnection(GetDrawingGuid());
                    derror.ObjectId = ppAssetObjId;
                    derror.DisplayName = GetAlternateDisplayName(derror);
                    ErrorsAdd(derror);
                }
            }//Transact
        }
        /// <summary>
        /// Passes when any attachment point, owned ones included, lies within 0.1 of a related line
        /// whose table is a kind of SignalLines or PipeLines. One hit is enough.
        /// </summary>
        internal void validateOrdinaryInstrumentConnection(int nAssetRowId)
        {
            DataLinksManager DLM = GetDataLinksManager();
            PnPDatabase pnpDb = DLM.GetPnPDatabase();


            // Get Connection Point Coordinates
            PpObjectId ppAssetObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, nAssetRowId, m_oDatabase);
            List<PointData> pdInformation = GetAttachmentPointsFromAsset(ppAssetObjId, false, true);

            using (Transaction trans = m_oDatabase.TransactionManager.StartTransaction())
            {
                ObjectIdCollection objIdCollection = GetRelatedLinesForAsset(nAssetRowId, false);
                bool bFoundAttachedLineAttachmentPt = false;
                foreach (PointData pd in pdInformation)
                {
                    foreach (ObjectId objId in objIdCollection)
                    {
                        LineSegment ln = (trans.GetObject(objId, OpenMode.ForRead) as LineSegment);

                        string strClassName = ln.ClassName;

                        if ((pnpDb.Tables[strClassName].IsKindOf("SignalLines") || pnpDb.Tables[strClassName].IsKindOf("PipeLines")) &&
                            ValidationUtils.IsPointOnLineSegment(ln, pd.Point, 0.1))
                        {
                            bFoundAttachedLineAttachmentPt = true;
                            break;
                        }
                    }
                    if (bFoundAttachedLineAttachmentPt)
                        break;
                }
                if (!bFoundAttachedLineAttachmentPt)
                {
                    DrawingErrorApparentConnection derror = new DrawingErrorApparentConnection(GetDrawingGuid());
                    derror.ObjectId = ppAssetObjId;
                    derror.DisplayName = GetAlternateDisplayName(derror);
                    ErrorsAdd(derror);
                }
            }//Transaction
        }

        /// <summary>
        /// Control valves follow the ordinary asset rule without the blind flange handling. The
        /// error is added inside that call, so its return value is not needed here.
        /// </summary>
        internal void ValidateControlValveConnection(int nControlValveRowId, PnPRowIdArray connectedBlindFlangeRowIds)
        {
            validateOrdinaryAssetConnection(nControlValveRowId, false, connectedBlindFlangeRowIds);
        }

        /// <summary>
        /// Unlike ordinary instruments, every attachment point must lie on some related line. The
        /// first point that does not adds one error and ends the check.
        /// </summary>
        internal void validateReliefValvesConnection(int nAssetRowId)
        {
            DataLinksManager DLM = GetDataLinksManager();
            TransactionManager oTransMan = m_oDatabase.TransactionManager;

            // Get Connection Point Coordinates
            PpObjectId ppAssetObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, nAssetRowId, m_oDatabase);
            List<PointData> pdInformation = GetAttachmentPointsFromAsset(ppAssetObjId, false, true);

            using (Transaction trans = oTransMan.StartTransaction())
            {
                ObjectIdCollection objIdCollection = GetRelatedLinesForAsset(nAssetRowId, false);
                foreach (PointData pd in pdInformation)
                {
                    bool bFoundAttachedLineAttachmentPt = false;

                    foreach (ObjectId oid in objIdCollection)
                    {
                        if (ValidationUtils.IsPointOnLineSegment(trans.GetObject(oid, OpenMode.ForRead) as LineSegment, pd.Point, 0.1))
                        {
                            bFoundAttachedLineAttachmentPt = true;
                            break;
                        }
                    }

                    if (!bFoundAttachedLineAttachmentPt)
                    {
                        DrawingErrorApparentConnection derror = new DrawingErrorApparentConnection(GetDrawingGuid());
                        derror.ObjectId = ppAssetObjId;
                        derror.DisplayName = GetAlternateDisplayName(derror);
                        ErrorsAdd(derror);
                        break;
                    }
                }
            }//Transaction
        }

        /// <summary>
        /// Checks each model-space asset with attachment points, choosing the connection rule by
        /// table kind. Blind flanges found touching equipment or nozzles are added to
        /// connectedBlindFlangeRowIds for validateBlindFlange.
        /// </summary>
        internal void validateAssetsWithAttachmentPointsConnections(PnPRowIdArray connectedBlindFlangeRowIds)
        {
            DataLinksManager DLM = GetDataLinksManager();
            PnPDatabase DBPNID = DLM.GetPnPDatabase();
            foreach (int rowId in GetAssetsWithAttachmentPoints())
            {
                PpObjectId ppObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, rowId, m_oDatabase);
                DrawingRuleItemNotify(CurrentValidationStatusText(DLM.MakeAcDbObjectId(ppObjId, m_oDatabase)));
                string strClassName = DLM.GetObjectClassname(rowId);
                // Each flag asks whether the asset's class table is a kind of the named table.
                bool bIsBreaker = DBPNID.Tables[strClassName].IsKindOf("LineBreakers");
                bool bIsPin = DBPNID.Tables[strClassName].IsKindOf("Pins");
                bool bIsConnector = DBPNID.Tables[strClassName].IsKindOf("Connectors");
                bool bIsInstrument = DBPNID.Tables[strClassName].IsKindOf("Instrumentation");
                bool bIsReliefValve = DBPNID.Tables[strClassName].IsKindOf("ReliefValves");
                bool bIsControlValve = DBPNID.Tables[strClassName].IsKindOf("ControlValve");
                bool bIsActuator = DBPNID.Tables[strClassName].IsKindOf("Actuators");
                bool bIsBlindFlange = DBPNID.Tables[strClassName].IsKindOf("BlindFlange");
                bool bIsEquipOrNozzle = DBPNID.Tables[strClassName].IsKindOf("Equipment") || DBPNID.Tables[strClassName].IsKindOf("Nozzles");

                // The branch order decides overlaps: an asset that counts as both breaker and
                // connector is handled as a breaker, and a control valve that is also a relief
                // valve is handled as a control valve.
                if (bIsBreaker)
                {
                    validateBreakerConnection(rowId, bIsPin);
                }
                else if (bIsConnector)
                {
                    validateConnectorConnection(rowId);
                }
                else if (bIsInstrument)
                {
                    if (bIsControlValve)
                    {
                        ValidateControlValveConnection(rowId, connectedBlindFlangeRowIds);
                    }
                    else
                    {
                        if (bIsReliefValve)
                        {
                            validateReliefValvesConnection(rowId);
                        }
                        else
                        {
                            validateOrdinaryInstrumentConnection(rowId);
                        }
                    }
                }
                else
                {
                    // Actuators and blind flanges are not checked here; validateBlindFlange covers
                    // blind flanges.
                    if (bIsActuator || bIsBlindFlange)
                        continue;
                    else
                        validateOrdinaryAssetConnection(rowId, bIsEquipOrNozzle, connectedBlindFlangeRowIds);
                }
            }
        }


        /// <summary>
        /// Reports blind flanges that are attached to no pipeline and not recorded in
        /// connectedBlindFlangeRowIds. For flanges on equipment or nozzles to pass,
        /// validateAssetsWithAttachmentPointsConnections must have filled that list first.
        /// </summary>
        internal void validateBlindFlange(PnPRowIdArray connectedBlindFlangeRowIds)
        {
            // Find the flanges in the drawing
            DataLinksManager DLM = GetDataLinksManager();
            PnPDatabase DBPNID = DLM.GetPnPDatabase();

            foreach (int rowid in GetBlindFlangeRowIds())
            {
                // Are they connected to pipelines?
                PnPRowIdArray assoclines1 = DLM.GetRelatedRowIds("LineStartAsset", "Asset", rowid, "Line");
                PnPRowIdArray assoclines2 = DLM.GetRelatedRowIds("LineEndAsset", "Asset", rowid, "Line");

                // Only pipelines count: lines related through LineStartAsset or LineEndAsset whose
                // table is a kind of PipeLines. Signal lines are ignored.
                PnPRowIdArray actualLines = new PnPRowIdArray();
                foreach (int lineid in assoclines1)
                {
                    string strClassName = DLM.GetObjectClassname(lineid);
                    bool bIsPipeline = DBPNID.Tables[strClassName].IsKindOf("PipeLines");
                    if (bIsPipeline)
                        actualLines.AddLast(lineid);
                }
                foreach (int lineid in assoclines2)
                {
                    string strClassName = DLM.GetObjectClassname(lineid);
                    bool bIsPipeline = DBPNID.Tables[strClassName].IsKindOf("PipeLines");
                    if (bIsPipeline)
                        actualLines.AddLast(lineid);
                }

                // are they connected to other blind flanges?

                // no to both? Then return an error
                if (actualLines.Count <= 0 && !connectedBlindFlangeRowIds.Contains(rowid))
                {
                    // A flange with no pipeline that was not found on equipment or a nozzle is
                    // reported.
                    PpObjectId ppAssetObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, rowid, m_oDatabase);
                    DrawingErrorApparentConnection derror = new DrawingErrorApparentConnection(GetDrawingGuid());
                    derror.ObjectId = ppAssetObjId;
                    derror.DisplayName = GetAlternateDisplayName(derror);
                    ErrorsAdd(derror);
                }
            }
        }

        private PnPRowIdArray GetBlindFlangeRowIds()
        {
            DataLinksManager DLM = GetDataLinksManager();
            // Row ids of every BlindFlange row in this drawing.
            return DLM.SelectAcPpRowIds(m_oDatabase, "BlindFlange"); // From SelectAcDbRowIds
        }

        /// <summary>
        /// Reports a gap symbol that is neither placed on its own attached line nor named by any
        /// InlineGap on the drawing's lines.
        /// </summary>
        internal void validateGapSymbolAsset(int nAssetRowId)
        {
            DataLinksManager DLM = GetDataLinksManager();
            TransactionManager oTransMan = m_oDatabase.TransactionManager;

            // Get Connection Point Coordinates
            PpObjectId ppAssetObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, nAssetRowId, m_oDatabase);
            ObjectId acObjId = DLM.MakeAcDbObjectId(ppAssetObjId, m_oDatabase);
            if (acObjId.IsNull)
                return;
            // Starts as an error and is cleared when a link to a line is found. If the object is
            // not an Asset, the flag stays set and an error is reported.
            bool bFoundAttachedLinesGapSymbol = true;

            PnPRowIdArray lineSegmentRowIds = GetLineSegmentRowIds();

            using (Transaction trans = oTransMan.StartTransaction())
            {
                Asset gapSymbolAsset = trans.GetObject(acObjId, OpenMode.ForRead) as Asset;
                if (gapSymbolAsset != null)
                {
                    // An asset attached to lines passes when its position lies within 0.1 of its
                    // first line.
                    if (gapSymbolAsset.LineSegmentIds.Count > 0)
                    {
                        LineSegment objLine = trans.GetObject(gapSymbolAsset.LineSegmentIds[0], OpenMode.ForRead) as LineSegment;
                        if (objLine != null && ValidationUtils.IsPointOnLineSegment(objLine, gapSymbolAsset.Position, 0.1))
                        {
                            bFoundAttachedLinesGapSymbol = false;
                        }
                    }
                    else
                    {
                        // A gap symbol with no attached lines passes when any line's InlineGap
                        // object names it as either of its two gap symbols. Every line segment of
                        // the drawing is scanned.
                        foreach (int nlineRowId in lineSegmentRowIds)
                        {
                            PpObjectId ppLineId = ValidationUtils.GetPpObjectIdFromRowid(DLM, nlineRowId, m_oDatabase);
                            ObjectId acLineId = DLM.MakeAcDbObjectId(ppLineId, m_oDatabase);
                            LineSegment ln = trans.GetObject(acLineId, OpenMode.ForRead) as LineSegment;
                            if (ln != null)
                            {
                                InlineGapLineSegmentLineObjectFilter filter = new InlineGapLineSegmentLineObjectFilter();
                                foreach (LineObject lnObject in ln.GetLineObjectCollection(filter))
                                {
                                    InlineGap gapSymbol = lnObject as InlineGap;
                                    if (gapSymbol == null)
                                        continue;
                                    if (gapSymbol.GapSymbol1Id == acObjId ||
                                        gapSymbol.GapSymbol2Id == acObjId)
                                    {
                                        bFoundAttachedLinesGapSymbol = false;
                                    }
                                }
                            }//if not null
                        }
                    }
                }//if not null
            }//Transact

            if (bFoundAttachedLinesGapSymbol)
            {
                DrawingErrorApparentConnection derror = new DrawingErrorApparentConnection(GetDrawingGuid());
                derror.ObjectId = ppAssetObjId;
                derror.DisplayName = GetAlternateDisplayName(derror);
                ErrorsAdd(derror);
            }
        }

        /// <summary>
        /// Checks model-space assets with no attachment points, where connection cannot be tested
        /// by points. Gap symbols go to validateGapSymbolAsset, and the rest are judged by how many
        /// related lines they have.
        /// </summary>
        internal void validateAssetsWithoutAttachmentPointsConnections()
        {
            DataLinksManager DLM = GetDataLinksManager();
            PnPDatabase DBPNID = DLM.GetPnPDatabase();
            foreach (int rowId in GetAssetsWithoutAttachmentPoints())
            {
                PpObjectId ppObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, rowId, m_oDatabase);
                DrawingRuleItemNotify(CurrentValidationStatusText(DLM.MakeAcDbObjectId(ppObjId, m_oDatabase)));

                // The continue inside the using block skips NoJoin assets and still disposes the
                // transaction.
                using (Transaction trans = m_oDatabase.TransactionManager.StartTransaction())
                {
                    ObjectId acObjId = DLM.MakeAcDbObjectId(ppObjId, m_oDatabase);
                    Asset ent = trans.GetObject(acObjId, OpenMode.ForRead) as Asset;
                    if (ent != null) // To avoid casting errors for non-assets
                    {
                        AssetStyle assetStyle = (trans.GetObject(ent.StyleId, OpenMode.ForRead) as AssetStyle);
                        if (assetStyle != null)
                        {
                            if (assetStyle.JoinType == JoinType.NoJoin)
                                continue;
                        }
                    }
                }
                string strClassName = DLM.GetObjectClassname(rowId);
                bool bIsGap = DBPNID.Tables[strClassName].IsKindOf("Gap");
                bool bIsInlineInstrument = DBPNID.Tables[strClassName].IsKindOf("InlineInstruments");
                // Both the full line list and the pipeline-only list are taken, so their
                // difference counts the lines that are not pipelines.
                ObjectIdCollection objIdCollection = GetRelatedLinesForAsset(rowId, false);
                ObjectIdCollection objIdCollectionPipeLine = GetRelatedLinesForAsset(rowId, true);
                bool bError = false;
                if (bIsGap)
                {
                    validateGapSymbolAsset(rowId);
                }
                else
                {
                    // Inline instruments need at least one related line that is not a pipeline.
                    // Example: two related lines, both pipelines, give 2 - 2 = 0 and an error; one
                    // pipeline plus one signal line gives 1 and passes. Other assets need at least
                    // one pipeline.
                    if (bIsInlineInstrument)
                    {
                        if (objIdCollection.Count - objIdCollectionPipeLine.Count <= 0)
                            bError = true;
                    }
                    else if (objIdCollectionPipeLine.Count == 0)
                        bError = true;

                    if (bError)
                    {
                        DrawingErrorApparentConnection derror = new DrawingErrorApparentConnection(GetDrawingGuid());
                        derror.ObjectId = ppObjId;
                        derror.DisplayName = GetAlternateDisplayName(derror);
                        ErrorsAdd(derror);
                    }
                }
            }
        }

        /// <summary>
        /// For each asset with two or more attachment points, works out the flow direction of the
        /// line at each point. It reports DrawingErrorFlowDirectionConflict when all connected
        /// points carry flow the same way, or when a directed asset's lines run against its
        /// declared in and out points.
        /// </summary>
        internal void checkAssetFlowDirections()
        {
            DataLinksManager DLM = GetDataLinksManager();
            PnPDatabase DBPNID = DLM.GetPnPDatabase();
            foreach (int rowId in GetAssetsWithAttachmentPoints())
            {
                DrawingRuleItemNotify(String.Empty);

                // Only pipelines are used for the directions and for the issue objects.
                ObjectIdCollection objIdCollection = GetRelatedLinesForAsset(rowId, true);

                PpObjectId ppObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, rowId, m_oDatabase);
                PnPRow row = DBPNID.GetRow(rowId);
                bool bHasFlowDirection = false;

                // Asset does not need to have flow direction for reducers and breakers.
                // In this case, the block's attachment point is used as the flow direction.
                String hasFlowDirection = row.Table.GetTableAttributeValue("HasFlowDirection");
                // The table attribute must read "true", in any letter case, for the asset to be
                // treated as directed. A directed asset must have exactly two attachment points,
                // or GetAttachmentPointsFromAsset throws.
                if (!String.IsNullOrEmpty(hasFlowDirection) && hasFlowDirection.Equals("true", StringComparison.OrdinalIgnoreCase))
                    bHasFlowDirection = true;
                else bHasFlowDirection = false;

                DrawingRuleItemNotify(CurrentValidationStatusText(DLM.MakeAcDbObjectId(ppObjId, m_oDatabase)));
                List<PointData> lstPD = GetAttachmentPointsFromAsset(ppObjId, bHasFlowDirection);
                // Assets with fewer than two points cannot show a conflict and are skipped.
                if (lstPD.Count >= 2)
                {
                    TransactionManager oTransMan = m_oDatabase.TransactionManager;

                    //Disables asset flow check on DOPC element
                    using (OpenCloseTransaction ot = oTransMan.StartOpenCloseTransaction())
                    {
                        // Dynamic off-page connectors are not checked.
                        bool isDynOPC = ot.GetObject(DLM.MakeAcDbObjectId(ppObjId, m_oDatabase), OpenMode.ForRead) is DynamicOffPage;
                        ot.Commit();
                        if (isDynOPC)
                        {
                            // If it is a DOPC, then move to the next one
                            continue;
                        }
                    }

                    // Get direction of connected lines. Before getting points of
                    // interest, we need to know whether the asset owns any lines.
                    List<PointData.FlowDirection> lnPoints = new List<PointData.FlowDirection>();
                    string strClassName = DLM.GetObjectClassname(rowId);
                    // Equipment directions come only from relations. A line whose start asset is
                    // the equipment gives kOut, a line whose end asset is the equipment gives kIn,
                    // and other lines add nothing. The list is then padded with kUnknown up to the
                    // number of points, so its entries follow line order, not point order.
                    if (DBPNID.Tables[strClassName].IsKindOf("Equipment"))
                    {
                        foreach (ObjectId oid in objIdCollection)
                        {
                            int nLineRowId = DLM.FindAcPpRowId(oid);
                            if (IsLineStartAsset(nLineRowId, rowId))
                                lnPoints.Add(PointData.FlowDirection.kOut);
                            else if (IsLineEndAsset(nLineRowId, rowId))
                                lnPoints.Add(PointData.FlowDirection.kIn);
                        }
                        // Fill in the rest of the direction list with unknowns
                        if (lnPoints.Count < lstPD.Count)
                        {
                            for (int i = lnPoints.Count; i < lstPD.Count; i++)
                                lnPoints.Add(PointData.FlowDirection.kUnknown);
                        }
                    }
                    else
                    {
                        // Calculate the line mating tolerance.
                        // Default is 0.1 units.
                        double lineMatingTolerance = 0.1;
                        double closePointDistance = -1d;

                        // Finds the smallest distance between any two attachment points.
                        for (int i = 0; i < lstPD.Count; i++)
                        {
                            for (int j = i + 1; j < lstPD.Count; j++)
                            {
                                double distance = lstPD[i].Point.DistanceTo(lstPD[j].Point);
                                if (closePointDistance < 0.0 || distance < closePointDistance)
                                {
                                    closePointDistance = distance;
                                }
                            }
                        }

                        // Check that the mating tolerance is less than the closest attachment points.
                        // If not, then 0.1 * mating tolerance must be < the minimum distance between attachment points.
                        if (closePointDistance > 0.0 && closePointDistance < lineMatingTolerance)
                        {
                            // Shrinks the mating tolerance when attachment points are closer than
                            // 0.1, so a line near one point cannot match its neighbour. Example:
                            // points 0.05 apart give 0.1 * 0.05 = 0.005.
                            lineMatingTolerance = 0.1 * closePointDistance;
                        }

                        // Get flow direction of each point
                        ObjectId objLineId = ObjectId.Null;
                        // objLineId remembers the last line matched by the fallback below and
                        // carries over to later points, so the end point tests skip that line for
                        // them.
                        for (int nPoint = 0; nPoint < lstPD.Count; nPoint++)
                        {
                            lnPoints.Add(PointData.FlowDirection.kUnknown);
                            PointData pd = lstPD[nPoint];
                            foreach (ObjectId oid in objIdCollection)
                            {
                                bool bInLine = false;
                                int nLineRowId = DLM.FindAcPpRowId(oid);
                                // A line the asset sits inline on is not classified by its end
                                // points, since the asset lies along it.
                                if (GetRelatedInlineAssetsForLine(nLineRowId).Contains(rowId))
                                    bInLine = true;
                                using (OpenCloseTransaction ot = oTransMan.StartOpenCloseTransaction())
                                {
                                    LineSegment ln = (ot.GetObject(oid, OpenMode.ForRead) as LineSegment);
                                    // A line starting at the point carries flow out of the asset
                                    // (kOut); a line ending there carries flow in (kIn). A point
                                    // that only lies on the line takes its direction from the
                                    // start or end asset relation. Later lines in the collection
                                    // can overwrite the value.
                                    if (!bInLine && objLineId != oid)
                                    {
                                        // For this to be ambiguous, we're assuming
                                        // that the flags were not set properly when creating
                                        // the dwg. Before we just checked for midpoint connections
                                        // but here we'll check for just any line point.
                                        if (ValidationUtils.FuzzyPointEqualTo(ln.StartPoint, pd.Point))
                                            lnPoints[nPoint] = PointData.FlowDirection.kOut;
                                        else if (ValidationUtils.FuzzyPointEqualTo(ln.EndPoint, pd.Point))
                                            lnPoints[nPoint] = PointData.FlowDirection.kIn;
                                        else if (ValidationUtils.IsPointOnLineSegment(ln, pd.Point, lineMatingTolerance))
                                        {
                                            if (IsLineStartAsset(nLineRowId, rowId))
                                                lnPoints[nPoint] = PointData.FlowDirection.kOut;
                                            else if (IsLineEndAsset(nLineRowId, rowId))
                                                lnPoints[nPoint] = PointData.FlowDirection.kIn;
                                        }
                                    }
                                    // If the direction is still unknown, it follows the order of
                                    // the attachment points along the line. The first attachment
                                    // point met when walking the line's vertices from its start is
                                    // kIn, and any other point on the line is kOut. Example:
                                    // points at x=2 and x=5 on a line from x=0 give kIn at 2 and
                                    // kOut at 5.
                                    if (lnPoints[nPoint] == PointData.FlowDirection.kUnknown)
                                    {
                                        if (ValidationUtils.IsPointOnLineSegment(ln, pd.Point, lineMatingTolerance))
                                        {
                                            objLineId = oid;
                                            if (ValidationUtils.FuzzyPointEqualTo(GetFirstAttachmentPointOnLine(ln, lstPD, lineMatingTolerance), pd.Point))
                                            {
                                                lnPoints[nPoint] = PointData.FlowDirection.kIn;
                                            }
                                            else
                                            {
                                                lnPoints[nPoint] = PointData.FlowDirection.kOut;
                                            }
                                        }
                                    }
                                    ot.Commit();
                                }
                            }
                        }
                    }

                    // Check conflicts
                    bool bDisplayConflict = false;

                    // connectedPointCount counts known directions. bDisplayConflict becomes true
                    // as soon as two known directions differ, and unknowns between them are
                    // ignored. Example: kIn, kUnknown, kOut sets it; kIn, kIn does not.
                    List<PointData.FlowDirection> validPoints = new List<PointData.FlowDirection>();
                    PointData.FlowDirection previousDirection = PointData.FlowDirection.kUnknown;
                    int connectedPointCount = 0;

                    foreach (PointData.FlowDirection direction in lnPoints)
                    {
                        if (direction != PointData.FlowDirection.kUnknown)
                            connectedPointCount++;
                        if ((direction != previousDirection) &&
                            (previousDirection != PointData.FlowDirection.kUnknown) &&
                            (direction != PointData.FlowDirection.kUnknown))
                        {
                            bDisplayConflict = true;
                            break;
                        }
                        if (direction != PointData.FlowDirection.kUnknown)
                            previousDirection = direction;
                    }
                    // Check if this asset has flow direction or+and is a redcuer
                    bool isReducer = DBPNID.Tables[strClassName].IsKindOf("Reducers");

                    bool bReducerIsFlipped = false;
                    // For directed assets that are not reducers, the known directions at the first
                    // two points are compared with the declared ones (kIn for the first, kOut for
                    // the second). Any mismatch sets bReducerIsFlipped.
                    if (bHasFlowDirection == true && isReducer == false)
                    {
                        bool checkFirstItem = false;
                        bool checkSecondItem = false;

                        if (lnPoints[0] != PointData.FlowDirection.kUnknown)
                        {
                            if (lnPoints[0] != lstPD[0].Direction)
                            {
                                checkFirstItem = true;
                            }
                        }
                        if (lnPoints[1] != PointData.FlowDirection.kUnknown)
                        {
                            if (lnPoints[1] != lstPD[1].Direction)
                            {
                                checkSecondItem = true;
                            }
                        }

                        bReducerIsFlipped = checkFirstItem || checkSecondItem || false;
                    }

                    // Handle conflicts
                    if (((connectedPointCount > 1) && !bDisplayConflict) || (bReducerIsFlipped == true))
                    {
                        // An error is added when two or more points are connected and every known
                        // direction agrees (for example both kIn, so flow only enters), or when a
                        // directed asset is flipped. Every related pipeline is listed as an issue
                        // object.
                        DrawingErrorFlowDirectionConflict derror = new DrawingErrorFlowDirectionConflict(GetDrawingGuid());
                        derror.ObjectId = ppObjId;
                        foreach (ObjectId objId in objIdCollection)
                            derror.IssueObjectIds.AddLast(DLM.MakeAcPpObjectId(objId));
                        derror.DisplayName = GetAlternateDisplayName(derror);
                        ErrorsAdd(derror);
                    }
                }
            }
        }


        /// <summary>
        /// Returns the attachment point that comes first along the line: the closest to the start
        /// of the first segment holding any point. Returns Point3d.Origin if no point lies on the
        /// line.
        /// </summary>
        private Point3d GetFirstAttachmentPointOnLine(LineSegment oLine, List<PointData> oAttachmentPointList, double equalPoint)
        {
            // The tolerance uses equalPoint as its point-equality value, which IsOn uses for the
            // segment test.
            Tolerance tolerance = new Tolerance(1.0e-12, equalPoint);
            Point3dCollection pnts = oLine.Vertices;
            double lowestDistance = -1.0d;
            Point3d patternPt = Point3d.Origin;
            // Segments are walked from the first vertex, and the first segment holding any
            // attachment point ends the walk.
            for (int i = 1; i < pnts.Count; i++)
            {
                Point3dCollection ptCollection = new Point3dCollection();
                ptCollection.Add(pnts[i - 1]);
                ptCollection.Add(pnts[i]);
                int foundPt = 0;
                foreach (PointData pd in oAttachmentPointList)
                {
                    if (new PolylineCurve3d(ptCollection).IsOn(pd.Point, tolerance))
                    {
                        foundPt++;
                        // Among the points on that segment, the one closest to the segment's first
                        // vertex wins. Example: for segment (0,0)-(10,0) with points at (7,0) and
                        // (3,0), (3,0) is returned.
                        double distance = pd.Point.DistanceTo(ptCollection[0]);
                        if ((distance < lowestDistance) || (lowestDistance == -1.0d))
                        {
                            lowestDistance = distance;
                            patternPt = pd.Point;
                        }
                    }
                }
                if (foundPt > 0)
                    break;
            }
            return patternPt;
        }

        /// <summary>
        /// Runs predicate on each asset owned through AssetOwnership, opened in the caller's
        /// transaction, and stops at the first false. Returns true when every call returned true or
        /// there are no owned assets.
        /// </summary>
        private bool ForEachOwnedAsset(Transaction trans, PpObjectId ownerPpObjId, OpenMode ownedOpenMode, Predicate<Asset> predicate)
        {
            bool allOwnedPredicateTrue = true;
            DataLinksManager DLM = GetDataLinksManager();
            int rowId = DLM.FindAcPpRowId(ownerPpObjId);
            foreach (int ownedRowId in DLM.GetRelatedRowIds("AssetOwnership", "Owner", rowId, "Owned"))
            {
                PpObjectId ownedPpObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, ownedRowId, m_oDatabase);
                ObjectId ownedAcObjId = DLM.MakeAcDbObjectId(ownedPpObjId, m_oDatabase);
                Asset ownedAsset = trans.GetObject(ownedAcObjId, ownedOpenMode) as Asset;

                allOwnedPredicateTrue = predicate(ownedAsset);
                if (!allOwnedPredicateTrue)
                    break;
            }
            return allOwnedPredicateTrue;
        }

        /// <summary>
        /// The default overload includes owned assets' points.
        /// </summary>
        private List<PointData> GetAttachmentPointsFromAsset(PpObjectId oAssetObjId, bool bHasFlowDirection)
        {
            return GetAttachmentPointsFromAsset(oAssetObjId, bHasFlowDirection, true);
        }

        /// <summary>
        /// Lists an asset's connection points as PointData in a fixed order: the leader anchor,
        /// then owned assets' points, then the owner's remaining points. Directed assets are
        /// labelled in and out, and all others are kUnknown.
        /// </summary>
        private List<PointData> GetAttachmentPointsFromAsset(PpObjectId oAssetObjId, bool bHasFlowDirection, bool bGetRelatedPoints)
        {
            ObjectId acObjId = GetDataLinksManager().MakeAcDbObjectId(oAssetObjId, m_oDatabase);
            TransactionManager oTransMan = m_oDatabase.TransactionManager;
            List<PointData> pdList = new List<PointData>();

            using (Transaction trans = oTransMan.StartTransaction())
            {
                Asset asset = (Asset)trans.GetObject(acObjId, OpenMode.ForRead);
                Point3dCollection oAttachmentPoints = new Point3dCollection();
                Point3dCollection ownerAvailablePoints = asset.AttachmentPoints;

                // A leader anchor point, when present, comes first in the list.
                if (asset.HasLeaderLine)
                {
                    oAttachmentPoints.Add(asset.GetLeaderLineAnchorPoint());
                }

                if (bGetRelatedPoints)
                {
                    // Each owned asset with attachment points replaces the owner's point at the
                    // owned asset's position with its own points. Example: owner points A and B,
                    // and an owned asset placed at B with points C and D, give C, D, A after any
                    // leader anchor.
                    ForEachOwnedAsset(trans, oAssetObjId, OpenMode.ForRead, delegate(Asset ownedAsset)
                    {
                        Point3dCollection ownedAssetAvailablePoints = ownedAsset.AttachmentPoints;
                        if (ownedAssetAvailablePoints.Count == 0)
                            return true;

                        Point3d ownedAssetPosition = ownedAsset.Position;
                        int ownerPointIndex = ownerAvailablePoints.IndexOf(ownedAssetPosition);
                        if (ownerPointIndex >= 0)
                            ownerAvailablePoints.RemoveAt(ownerPointIndex);

                        foreach (Point3d ownedPoint in ownedAssetAvailablePoints)
                        {
                            oAttachmentPoints.Add(ownedPoint);
                        }
                        return true; // keep looking
                    });
                }

                foreach (Point3d oPoint in ownerAvailablePoints)
                {
                    oAttachmentPoints.Add(oPoint);
                }

                // A directed asset must end up with exactly two points: the first is labelled kIn
                // and the second kOut.
                if (bHasFlowDirection)
                {
                    if (oAttachmentPoints.Count != 2) // There should be 2 endpoints if it has a direction
                        throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.IllegalEntityType);

                    pdList.Add(new PointData(oAttachmentPoints[0], PointData.FlowDirection.kIn, oAssetObjId));
                    pdList.Add(new PointData(oAttachmentPoints[1], PointData.FlowDirection.kOut, oAssetObjId));
                }
                else
                {
                    foreach (Point3d pnt3d in oAttachmentPoints)
                    {
                        pdList.Add(new PointData(pnt3d, PointData.FlowDirection.kUnknown, oAssetObjId));
                    }
                }
            }
            return pdList;
        }

        /// <summary>
        /// Collects direction-tagged points from every pipe line and signal line, groups them by
        /// location as dictionary keys, and passes each group map to DisplayFlowDirectionConflicts.
        /// </summary>
        internal void checkLineFlowDirections()
        {
            DataLinksManager DLM = GetDataLinksManager();
            PnPRowIdArray rowIds = GetLineSegmentRowIds();
            PnPDatabase DBPNID = DLM.GetPnPDatabase();

            // All point data with flow direction is put into the following dictionaries
            // The key is the location, and the value is a list of point data at that
            // location, that participate in any flow issue observed there. Keeping
            // these lists separate makes note of how many flow items are grouped at
            // the same point.
            Dictionary<Point3d, LinkedList<PointData>> pointsSignal = new Dictionary<Point3d, LinkedList<PointData>>();
            Dictionary<Point3d, LinkedList<PointData>> pointsPipeLine = new Dictionary<Point3d, LinkedList<PointData>>();

            foreach (int rowId in rowIds)
            {
                PpObjectId ppObjId = ValidationUtils.GetPpObjectIdFromRowid(DLM, rowId, m_oDatabase);
                ObjectId acLineId = DLM.MakeAcDbObjectId(ppObjId, m_oDatabase);
                DrawingRuleItemNotify(CurrentValidationStatusText(acLineId));
                using (Transaction trans = m_oDatabase.TransactionManager.StartTransaction())
                {
                    LineSegment ln = trans.GetObject(acLineId, OpenMode.ForRead) as LineSegment;
                    string strClassName = ln.ClassName;
                    // Any line whose table is not a kind of SignalLines is grouped with pipelines,
                    // so pipe lines and signal lines are never compared with each other.
                    bool bIsPipeLine = DBPNID.Tables[strClassName].IsKindOf("SignalLines") ? false : true;
                    //Keep the end asset of the line away from detection.
                    foreach (PointData pd in GetPointsOfInterest(ln, ppObjId))
                    {
                        // Each location's list gathers entries from every line that has a point
                        // there, in line scan order.
                        LinkedList<PointData> pdlist = null;
                        if (!bIsPipeLine)
                        {
                            if (!pointsSignal.ContainsKey(pd.Point))
                            {
                                pdlist = new LinkedList<PointData>();
                                pointsSignal[pd.Point] = pdlist;
                            }
                            else
                            {
                                pdlist = pointsSignal[pd.Point];
                            }
                            pdlist.AddLast(pd);
                        }
                        else
                        {
                            if (!pointsPipeLine.ContainsKey(pd.Point))
                            {
                                pdlist = new LinkedList<PointData>();
                                pointsPipeLine[pd.Point] = pdlist;
                            }
                            else
                            {
                                pdlist = pointsPipeLine[pd.Point];
                            }
                            pdlist.AddLast(pd);
                        }
                    }
                }
            }//foreach row id (pipeline/signalline)
            // Pipelines are reported before signal lines.
            DisplayFlowDirectionConflicts(pointsPipeLine);
            DisplayFlowDirectionConflicts(pointsSignal);
        }

        /// <summary>
        /// Reports an off-page connector whose flow direction equals that of its partner connector,
        /// since paired connectors should see opposite directions.
        /// </summary>
        internal void checkOffPageConnectorFlowDirections()
        {
            DataLinksManager DLM = GetDataLinksManager();
            foreach (int nOffpageRowId in DLM.SelectAcPpRowIds(m_oDatabase, "Connectors"))
            {
                DrawingRuleItemNotify(String.Empty);

                PpObjectIdArray ppObjIdArray = DLM.FindAcPpObjectIds(nOffpageRowId);//From..FindAcDbObjectIds
                foreach (PpObjectId ppObjId in ppObjIdArray)
                {

                    DrawingRuleItemNotify(CurrentValidationStatusText(DLM.MakeAcDbObjectId(ppObjId, m_oDatabase)));
                    PpObjectIdArray ppLineObjIdArray = DLM.GetRelatedAcPpObjectIds("LineOffPageConnector", "OffPageConnector", ppObjId, "Line");//LineOffPageConnectorRelationship
                    if (ppLineObjIdArray.Count == 0)
                        continue;

                    //Check the other connector this one is connected to.
                    //If this one is attached to the flow out then the other one should have flow in.
                    PpObjectIdArray ppOffpageObjIdArray1 = DLM.GetRelatedAcPpObjectIds("ConnectorsRelationship", "Connector1", ppObjId, "Connector2");//ConnectorsRelationship
                    PpObjectIdArray ppOffpageObjIdArray2 = DLM.GetRelatedAcPpObjectIds("ConnectorsRelationship", "Connector2", ppObjId, "Connector1");
                    PpObjectId ppOffpageObjId = new PpObjectId();

                    if (ppOffpageObjIdArray1.Count == 0 && ppOffpageObjIdArray2.Count == 0)
                        continue;

                    // As in isOffpageResolved, the last partner found is used, and the Connector1
                    // role takes precedence.
                    if (ppOffpageObjIdArray1.Count > 0)
                    {
                        foreach (PpObjectId oppId in ppOffpageObjIdArray1)
                        {
                            PpObjectId ppOffpageObjId1 = oppId;
                            ppOffpageObjId = ppOffpageObjId1;
                        }
                    }
                    else
                        if (ppOffpageObjIdArray2.Count > 0)
                        {
                            foreach (PpObjectId ppOffpageObjId1 in ppOffpageObjIdArray2)
                            {
                                ppOffpageObjId = ppOffpageObjId1;
                            }
                        }

                    // Only the first related line of each connector is used.
                    PointData.FlowDirection pdf1 = GetOPCFlowDirection(ppLineObjIdArray.First.Value, ppObjId);

                    //Getting flow direction for the other connected connector
                    PointData.FlowDirection pdf2 = PointData.FlowDirection.kUnknown;
                    PpObjectIdArray ppLineObjIdArray1 = DLM.GetRelatedAcPpObjectIds("LineOffPageConnector", "OffPageConnector", ppOffpageObjId, "Line");
                    if (ppLineObjIdArray1.Count > 0)
                    {
                        pdf2 = GetOPCFlowDirection(ppLineObjIdArray1.First.Value, ppOffpageObjId);
                    }


                    // Equal directions, for example both kOut, are reported on this connector. A
                    // pair inside this drawing is visited from both sides and can give two errors.
                    if (pdf1 == pdf2)
                    {
                        DrawingErrorFlowDirectionConflict derror = new DrawingErrorFlowDirectionConflict(GetDrawingGuid());
                        derror.ObjectId = ppObjId;
                        derror.DisplayName = GetAlternateDisplayName(derror);
                        ErrorsAdd(derror);
                    }
                }
            }
        }

        /// <summary>
        /// Reports a location when more than one entry meets there and no two neighbouring entries
        /// differ in direction. Example: two lines both ending at P give kIn, kIn and an error
        /// naming both lines; one line ending and one starting at P give kIn, kOut and no error.
        /// </summary>
        internal void DisplayFlowDirectionConflicts(Dictionary<Point3d, LinkedList<PointData>> oPointsOfInterest)
        {
            foreach (KeyValuePair<Point3d, LinkedList<PointData>> kvp in oPointsOfInterest)
            {
                bool bConflict = false;
                PointData.FlowDirection previousDirection = PointData.FlowDirection.kUnknown;
                foreach (PointData pd in kvp.Value)
                {
                    if ((pd.Direction != previousDirection) &&
                        (previousDirection != PointData.FlowDirection.kUnknown))
                    {
                        bConflict = true;
                        break;
                    }// if conflict exists
                    previousDirection = pd.Direction;
                } // foreach - Flow direction 

                if (!bConflict && (kvp.Value.Count > 1))
                {
                    DrawingErrorFlowDirectionConflict derror = new DrawingErrorFlowDirectionConflict(GetDrawingGuid());
                    derror.Point = kvp.Key;
                    foreach (PointData ppd in kvp.Value)
                    {
                        derror.IssueObjectIds.AddLast(ppd.ObjectId);
                    }
                    derror.DisplayName = GetAlternateDisplayName(derror);
                    ErrorsAdd(derror);
                }
            }
        }

        /// <summary>
        /// Returns the line's start point tagged kOut and its end point tagged kIn, plus extra
        /// points for ends that land on another line away from that line's own ends.
        /// </summary>
        private LinkedList<PointData> GetPointsOfInterest(LineSegment oLine, PpObjectId oPpObjId)
        {
            TransactionManager oTransMan = m_oDatabase.TransactionManager;
            LinkedList<PointData> llPoints = new LinkedList<PointData>();

            PointData pd = null;

            // The endpoints of all LineSegments must be taken into account.
            pd = new PointData(oLine.StartPoint,
                               PointData.FlowDirection.kOut,
                               oPpObjId);
            llPoints.AddLast(pd);

            pd = new PointData(oLine.EndPoint,
                               PointData.FlowDirection.kIn,
                               oPpObjId);
            llPoints.AddLast(pd);

            // Filter to only include endlines; we don't want to follow all midline
            // attachments which would go through line breakers and other inline
            // assets. For this reason we do not use GetAssetsFromLine method.
            EndlineLineSegmentLineObjectFilter filter = new EndlineLineSegmentLineObjectFilter();
            LineObjectCollection collection = oLine.GetLineObjectCollection(filter);
            using (Transaction trans = oTransMan.StartTransaction())
            {
                foreach (LineObject line in collection)
                {
                    LineSegment currentLine = trans.GetObject(line.ObjectId, OpenMode.ForRead) as LineSegment;
                    // If the end-line object at this end is a line that neither starts nor ends
                    // here, this line meets its middle. Adding both kIn and kOut at the point
                    // makes sure the group there changes direction, so
                    // DisplayFlowDirectionConflicts does not report it.
                    if (line.Position == oLine.StartPoint)
                    {
                        if ((currentLine.StartPoint != oLine.StartPoint) && (currentLine.EndPoint != oLine.StartPoint))
                        {
                            pd = new PointData(oLine.StartPoint,
                                           PointData.FlowDirection.kIn,
                                           oPpObjId);
                            llPoints.AddLast(pd);

                            pd = new PointData(oLine.StartPoint,
                                           PointData.FlowDirection.kOut,
                                           oPpObjId);
                            llPoints.AddLast(pd);
                        }
                    }
                    else if (line.Position == oLine.EndPoint)
                    {
                        if ((currentLine.StartPoint != oLine.EndPoint) && (currentLine.EndPoint != oLine.EndPoint))
                        {
                            pd = new PointData(oLine.EndPoint,
                                           PointData.FlowDirection.kIn,
                                           oPpObjId);
                            llPoints.AddLast(pd);

                            pd = new PointData(oLine.EndPoint,
                                           PointData.FlowDirection.kOut,
                                           oPpObjId);
                            llPoints.AddLast(pd);
                        }
                    }
                }
            }
            return llPoints;
        }

        /// <summary>
        /// Builds the progress text for an entity: its localized class name, or its raw class name
        /// when there is no string table or no translation, formatted with its tag.
        /// </summary>
        private string CurrentValidationStatusText(ObjectId objId)
        {
            String text = String.Empty;

            PlantProject project = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject;
            // With no current project there is no string table reader, and raw class names are
            // used.
            Autodesk.ProcessPower.Common.AppStringTableReader StrRdr = project?.GetStringTableReader();

            Entity ent;
            using (Transaction tr = m_oDatabase.TransactionManager.StartTransaction())
            {
                ent = (Entity)tr.GetObject(objId, OpenMode.ForRead);
                Type type = ent.GetType();
                string strEntityType = String.Empty;
                // Only these exact runtime type names are matched, so any other entity type,
                // subclasses included, gives an empty string.
                switch (type.Name.ToLower())
                {
                    case "linesegment":
                        {
                            LineSegment ls = (LineSegment)ent;
                            string clsName = String.Empty;
                            if (StrRdr == null || !StrRdr.FindLocalizedString(Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.STT_Class, ls.ClassName, ref clsName) || string.IsNullOrEmpty(clsName))
                            {
                                clsName = ls.ClassName;
                            }
                            strEntityType = string.Format(LocalResources.IDS_PROCESS_DLG_CURRENT_STATUS_PROMPT_FOR_PNID, clsName, ls.TagValue);
                        }
                        break;
                    case "asset":
                        {
                            Asset asset = (Asset)ent;
                            string clsName = String.Empty;
                            if (StrRdr == null || !StrRdr.FindLocalizedString(Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.STT_Class, asset.ClassName, ref clsName) || string.IsNullOrEmpty(clsName))
                            {
                                clsName = asset.ClassName;
                            }
                            strEntityType = string.Format(LocalResources.IDS_PROCESS_DLG_CURRENT_STATUS_PROMPT_FOR_PNID, clsName, asset.TagValue);
                        }
                        break;
                    case "offpage":
                        {
                            OffPage offPage = (OffPage)ent;
                            string clsName = String.Empty;
                            if (StrRdr == null ||
                                !StrRdr.FindLocalizedString(Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.STT_Class, ((Asset)offPage).ClassName, ref clsName) ||
                                string.IsNullOrEmpty(clsName))
                            {
                                clsName = ((Asset)offPage).ClassName;
                            }
                            strEntityType = string.Format(LocalResources.IDS_PROCESS_DLG_CURRENT_STATUS_PROMPT_FOR_PNID, clsName, ((Asset)offPage).TagValue);
                        }
                        break;
                }//swtich
                text = strEntityType;
            }
            return text;
        }

        private void DrawingRuleItemNotify(String text)
        {
            // Progress goes to the manager together with this drawing and rule.
            m_vmgr.DrawingRuleItemNotify(m_oDatabase, m_rule, text);
        }

        private void ErrorsAdd(IAcPpDrawingValidationError error)
        {
            // Errors are collected by the manager, not by this engine.
            m_vmgr.Errors.Add(error);
        }

        private DataLinksManager GetDataLinksManager()
        {
            // Can return null; see m_dlm.
            return m_dlm;
        }

        private String GetDrawingGuid()
        {
            // Errors are stamped with the GUID of whatever drawing m_oDatabase points at when the
            // error is created.
            return m_oDatabase.FingerprintGuid;
        }

        /// <summary>
        /// Rebuilds an error's display name from the objects it concerns: the main ObjectId when
        /// set, otherwise all IssueObjectIds. Each object gives its tag when TagIsOkay accepts it,
        /// or else the unlabeled-class text with its class name, and the parts are joined with ",
        /// ". If nothing is found, the current DisplayName is kept.
        /// </summary>
        private String GetAlternateDisplayName(DrawingError de)
        {
            LinkedList<PpObjectId> errJigPockets = de.IssueObjectIds;
            PpObjectId errFirstJig = de.ObjectId;
            String displayName = de.DisplayName;

            LinkedList<PpObjectId> jigsToProcess = null;

            if (errFirstJig.IsNull)
            {
                jigsToProcess = new LinkedList<PpObjectId>(errJigPockets);
            }
            else
            {
                jigsToProcess = new LinkedList<PpObjectId>();
                jigsToProcess.AddLast(errFirstJig);
            }

            if (jigsToProcess.Count == 0)
                return displayName;

            StringCollection displayNameList = new StringCollection();

            // Properties are requested in this order, so the results are read as tag, PnP class
            // name and class name by index.
            StringCollection tagClassNameClassDescOrder = new StringCollection();
            tagClassNameClassDescOrder.Add("Tag");
            tagClassNameClassDescOrder.Add("PnPClassName");
            tagClassNameClassDescOrder.Add("ClassName");

            var projPlantProject = ((PnPProjectItem)m_ppdwg).OwnerProject;
            DataLinksManager DLM = projPlantProject.DataLinksManager;
            PlantProject oPlantProject = projPlantProject.OwnerPlantProject;
            foreach (PpObjectId jigID in jigsToProcess)
            {
                StringCollection valueResults = new StringCollection();
                try
                {
                    // Objects whose properties cannot be read are left out of the name.
                    valueResults = DLM.GetProperties(jigID, tagClassNameClassDescOrder, true);
                }
                catch (System.Exception)
                {
                    continue;
                }
                if (valueResults.Count >= 1)
                {
                    if (!String.IsNullOrEmpty(valueResults[0]) && TagIsOkay(valueResults[0]))
                    {
                        displayNameList.Add(valueResults[0]);
                    }
                    else if (valueResults.Count >= 2)
                    {
                        string className = string.Empty;
                        string actualClassName;
                        // The fallback prefers ClassName and uses PnPClassName when ClassName is
                        // empty, but the localized lookup below is keyed on PnPClassName.
                        if (valueResults.Count > 2 && !String.IsNullOrEmpty(valueResults[2]))
                            actualClassName = valueResults[2];
                        else
                            actualClassName = valueResults[1];

                        try
                        {
                            if (oPlantProject != null)
                            {
                                Autodesk.ProcessPower.Common.AppStringTableReader StrRdr = oPlantProject.GetStringTableReader();
                                StrRdr?.FindLocalizedString(Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.STT_Class, valueResults[1], ref className);
                            }
                        }
                        catch
                        {
                            // unsuccessful - just continue to the final else block
                        }
                        if (string.IsNullOrEmpty(className))
                        {
                            className = actualClassName;
                        }
                        displayNameList.Add(string.Format(LocalResources.IDS_UNLABELED_CLASS, className));
                    }
                }
            }

            // Replace the display name only if we get anything out of the lookup
            if (displayNameList.Count > 0)
            {
                // Example: two issue objects tagged "P-101" and "V-2" give "P-101, V-2".
                string[] displayNames = new string[displayNameList.Count];
                displayNameList.CopyTo(displayNames, 0);
                displayName = String.Join(", ", displayNames);
            }

            return displayName;
        }

        /// <summary>
        /// Accepts a tag unless every dash-separated part is a lone question mark. Example: "?-?"
        /// and "?" fail; "P-?" and "P-101" pass.
        /// </summary>
        static bool TagIsOkay(String value)
        {
            if (value == null) return false;
            String[] pieces = value.Split('-');
            if (pieces == null) return false;
            foreach (String piece in pieces)
            {
                if (piece != "?")
                    return true;
            }
            return false;
        }

        #endregion
    }
}
