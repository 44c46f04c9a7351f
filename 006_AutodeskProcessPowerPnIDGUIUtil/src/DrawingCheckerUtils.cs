/*
 * Scans a drawing's model space and paper space for annotations whose text size is checked, draws
 * revision-cloud polylines around the ones reported, and later erases those clouds or refreshes
 * annotations. CheckAnnotations visits every entity and passes it to CheckAnnotation. That method
 * handles plain annotations directly and, for dynamic assets, the first annotation block reference
 * inside the asset's block definition. DrawRevisionClouds turns each resulting AnnotationCheckInfo
 * into a cloud via CreateCloud and GetExpansionVector, places it on the REVCLOUD layer, and writes
 * the new id back into the record's RevCloudId. EraseRevisionClouds later erases those ids through
 * the list held in Commands.AnnotationCheckInfos. Cloud sizes and line thickness depend on the
 * project units reported by GetPnIdProjectUnitsType, and the outcome of cancelling a scan is kept
 * in the static m_bCancel.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Collections.Generic;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnIDGUIUtil.Properties;
using Autodesk.ProcessPower.ProjectManager;
using AP = Autodesk.AutoCAD.ApplicationServices;
using APC = Autodesk.AutoCAD.ApplicationServices.Core;
using AEI = Autodesk.AutoCAD.EditorInput;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public partial class DrawingCheckerUtils
    {
        // Revision cloud layer name
        private const string RevisionCloudLayerName = "REVCLOUD";
        // Revision cloud line thickness for imperial and metric
        private const double LineThickness_Imperial = 0.02;
        /// <summary>
        /// Both values are assigned to Polyline.Thickness in DrawRevisionClouds; the metric one is
        /// used only when the project reports pum_Metric, otherwise the imperial one.
        /// </summary>
        private const double LineThickness_Metric = 1.0;
        // imperial text must be at least 3/32" tall, so make sure minimum length of revision cloud is 3.0 / 32.0
        // metric text must at least 2.5mm tall, so make sure the minimum length of revision cloud is 2.5
        private const double MinimumLength_Imperial = 3.0 / 32.0;
        /// <summary>
        /// These minimums serve twice in CreateCloud: as the padding for a side of zero length and
        /// as the threshold below which the whole cloud is scaled up.
        /// </summary>
        private const double MinimumLength_Metric = 2.5;
        // True if cancel button is pressed and we have to bail out.
        public static bool m_bCancel = false;

        /// <summary>
        /// Check annotations to see if any of the text sizes are out of range.
        /// </summary>
        /// <param name="db"></param>
        public static List<AnnotationCheckInfo> CheckAnnotations(Database db)
        {
            // A null database yields null rather than an empty list, so callers can tell "no
            // drawing" apart from "nothing found".
            if (db == null)
                return null;

            // Stays the returned list even if the scan is cancelled or an AutoCAD exception aborts
            // it, so callers may receive a partial result.
            List<AnnotationCheckInfo> infos = new List<AnnotationCheckInfo>();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Both enumerators are declared outside the try so the finally block can dispose
                // whichever of them was actually created.
                BlockTableRecordEnumerator btrEnumerator = null;
                BlockTableRecordEnumerator btrEnumerator_PaperSpace = null;
                try
                {
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btrMS = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                    BlockTableRecord btrPS = tr.GetObject(bt[BlockTableRecord.PaperSpace], OpenMode.ForRead) as BlockTableRecord;
                    btrEnumerator = btrMS.GetEnumerator();
                    AnnotationCheckInfo info = null;

                    // The dialog is modeless so this loop keeps running; a cancel is detected only
                    // by polling its DialogResult between entities.
                    DWGCheckerProgressDlg progressDlg = new DWGCheckerProgressDlg();
                    AP.Application.ShowModelessDialog(null, progressDlg);
                    // A first pass counts all entities so progress can be shown as count of total,
                    // e.g. 120 model-space plus 30 paper-space entities give totalCount 150, and
                    // the bar runs 1..150 across both loops.
                    int totalCount = 0;
                    int count = 0;
                    while (btrEnumerator.MoveNext())
                    {
                        totalCount++;
                    }
                    btrEnumerator_PaperSpace = btrPS.GetEnumerator();
                    while (btrEnumerator_PaperSpace.MoveNext())
                    {
                        totalCount++;
                    }
                    // Reset rewinds both enumerators after the counting pass; without it the
                    // checking loops below would start at the end and visit nothing.
                    btrEnumerator.Reset();
                    btrEnumerator_PaperSpace.Reset();
                    bool cancel = false;
                    if (progressDlg.DialogResult == System.Windows.Forms.DialogResult.Cancel)
                    {
                        cancel = true;
                    }
                    if (cancel == false)
                    {
                        while (btrEnumerator.MoveNext())
                        {
                            // Pumping window messages lets the dialog repaint and lets a click on
                            // its cancel button set DialogResult; without this the check below
                            // could not see the click while the loop runs.
                            System.Windows.Forms.Application.DoEvents();
                            if (progressDlg.DialogResult == System.Windows.Forms.DialogResult.Cancel)
                            {
                                cancel = true;
                                break;
                            }

                            // Records whose AnnotationId is Null, or a null result, are not kept,
                            // so non-annotation entities fall out here.
                            info = CheckAnnotation(btrEnumerator.Current, tr);
                            count++;
                            progressDlg.updateProgress(Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_DWG_CHECKER_PROGRESS_ANNOTATION, count, totalCount);

                            if (info != null && info.AnnotationId != ObjectId.Null)
                            {
                                infos.Add(info);
                            }
                        }
                        // Paper space is scanned only when the model-space loop finished without a
                        // cancel.
                        if (cancel == false)
                        {
                            while (btrEnumerator_PaperSpace.MoveNext())
                            {
                                System.Windows.Forms.Application.DoEvents();
                                if (progressDlg.DialogResult == System.Windows.Forms.DialogResult.Cancel)
                                {
                                    cancel = true;
                                    break;
                                }

                                info = CheckAnnotation(btrEnumerator_PaperSpace.Current, tr);
                                count++;
                                progressDlg.updateProgress(Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_DWG_CHECKER_PROGRESS_ANNOTATION, count, totalCount);

                                if (info != null && info.AnnotationId != ObjectId.Null)
                                {
                                    // Only paper-space hits are marked here, so DrawRevisionClouds
                                    // appends their clouds to paper space; model-space hits keep
                                    // the SpaceType that CheckAnnotation gave them.
                                    info.SpaceType = AnnotationSpaceType.PaperSpace;
                                    infos.Add(info);
                                }
                            }

                        }
                    }
                    // Published for other code to read; if an AutoCAD exception is caught first,
                    // the previous value stays in place.
                    m_bCancel = cancel;
                    tr.Commit();
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                    // Only AutoCAD runtime exceptions are caught; others propagate after the
                    // enumerators are disposed in finally.
                    tr.Abort();
                }
                finally
                {
                    if (null != btrEnumerator)
                    {
                        btrEnumerator.Dispose();
                    }
                    if (null != btrEnumerator_PaperSpace)
                    {
                        btrEnumerator_PaperSpace.Dispose();
                    }
                }
            }
            return infos;
        }

        /// <summary>
        /// Draw revision clouds around the specified annotations.
        /// </summary>
        /// <param name="infos">List of the annotations that the revision clouds are drawn around.
        ///  The revision cloud objectId is returned through the infos parameter.</param>
        public static void DrawRevisionClouds(List<AnnotationCheckInfo> infos)
        {
            // Nothing is drawn for a null or empty list, and no RevCloudId is changed.
            if (infos == null || infos.Count <= 0)
                return;

            // Clouds go into the active document, so the list must describe that drawing.
            AP.Document doc = APC.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            Database db = doc.Database;
            if (db == null)
                return;

            // The document lock is needed to write the database when this runs outside a command
            // context, such as from a modeless dialog.
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        foreach (AnnotationCheckInfo info in infos)
                        {

                            ObjectId annotationId = info.AnnotationId;
                            if (annotationId == ObjectId.Null)
                                continue;

                            Entity entity = tr.GetObject(annotationId, OpenMode.ForRead) as Entity;
                            Extents3d extents = new Extents3d();
                            // Only text and block references get a cloud; any other entity type is
                            // skipped and its record keeps its current RevCloudId.
                            if (entity is DBText || entity is BlockReference)
                            {
                                // For text and block reference
                                extents = entity.GeometricExtents;
                                // TransformMat is set by CheckAnnotation for annotations found
                                // inside a dynamic asset; it maps extents from the block
                                // definition to where the asset is placed.
                                if (info.TransformMat != Matrix3d.Identity)
                                {
                                    extents.TransformBy(info.TransformMat);
                                }
                                // CreateCloud returns null when the extents are degenerate in both
                                // directions, in which case no cloud is made.
                                Polyline rc = CreateCloud(extents);
                                if (null != rc)
                                {
                                    rc.SetDatabaseDefaults(db);
                                    // Looked up once per cloud; the first call may create the
                                    // layer, and later calls in the same transaction then find it
                                    // by name.
                                    ObjectId layerId = GetCloudLayerId(tr, db);
                                    if (layerId != ObjectId.Null)
                                    {
                                        rc.LayerId = layerId;
                                    }
                                    else
                                    {
                                        // Color index 1 is red, which keeps the cloud visible when
                                        // the layer could not be obtained.
                                        rc.ColorIndex = 1;
                                    }
                                    double imperialLineThickness = LineThickness_Imperial;
                                    if (GetPnIdProjectUnitsType() == ProjectUnitsType.pum_Metric)
                                    {
                                        imperialLineThickness = LineThickness_Metric;
                                    }
                                    rc.Thickness = imperialLineThickness;

                                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                                    if (null != bt)
                                    {
                                        BlockTableRecord btr = null;
                                        BlockTableRecord btr_PaperSpace = null;
                                        ObjectId retId = ObjectId.Null;
                                        // A cloud is appended only for ModelSpace or PaperSpace
                                        // records; for any other SpaceType retId stays Null and
                                        // RevCloudId is left as it was.
                                        if (info.SpaceType == AnnotationSpaceType.ModelSpace)
                                        {
                                            btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                                            if (null != btr)
                                            {
                                                retId = btr.AppendEntity(rc);
                                                tr.AddNewlyCreatedDBObject(rc, true);
                                            }
                                        }
                                        else if(info.SpaceType == AnnotationSpaceType.PaperSpace)
                                        {
                                            btr_PaperSpace = tr.GetObject(bt[BlockTableRecord.PaperSpace], OpenMode.ForWrite) as BlockTableRecord;
                                            if (null != btr_PaperSpace)
                                            {
                                                retId = btr_PaperSpace.AppendEntity(rc);
                                                tr.AddNewlyCreatedDBObject(rc, true);
                                            }
                                        }
                                        if (retId != ObjectId.Null)
                                        {
                                            // Storing the id in the caller's record is what lets
                                            // EraseRevisionClouds and AddCloudToSelectionSet find
                                            // this cloud later.
                                            info.RevCloudId = retId;
                                        }
                                    }
                                }
                            }
                        }
                        // All clouds are committed together; any exception in the loop aborts the
                        // transaction, so none of them stay in the drawing.
                        tr.Commit();
                    }
                    catch
                    {
                        tr.Abort();
                    }
                }
            }
        }

        /// <summary>
        /// Erase the previously drawn revision clouds.
        /// </summary>
        public static bool EraseRevisionClouds()
        {
            AP.Document doc = APC.Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
                return false;

            Database db = doc.Database;
            if (null == db)
                return false;

            // Works from the shared list in Commands, not a parameter, so it erases whatever
            // RevCloudId values DrawRevisionClouds wrote into that list.
            List<AnnotationCheckInfo> infos = Commands.AnnotationCheckInfos;
            if (infos == null || infos.Count <= 0)
                return false;

            bool bRet = false;

            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        foreach (AnnotationCheckInfo info in infos)
                        {
                            ObjectId annotationId = info.RevCloudId;
                            if (annotationId == ObjectId.Null)
                                continue;

                            // Opened for write because Erase modifies the object; ids that do not
                            // resolve to an Entity are skipped.
                            Entity entity = tr.GetObject(annotationId, OpenMode.ForWrite) as Entity;
                            if (null == entity)
                                continue;

                            entity.Erase();
                        }
                        // Reports true once the loop finishes without an exception, even when no
                        // record had a cloud to erase.
                        bRet = true;
                        tr.Commit();
                    }
                    catch
                    {
                        tr.Abort();
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Update the annotations after insertion point is changed.
        /// This will also update assets overrides and do a drawing cleanup so
        /// that overrides on objects no longer used are deleted.
        /// </summary>
        /// <returns></returns>
        public static bool UpdateAnnotations()
        {
            AP.Document doc = APC.Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
                return false;

            Database db = doc.Database;
            if (null == db)
                return false;

            bool bRet = false;

            try
            {
                SyncStyles syncStyles = new SyncStyles(db);
                // Both refreshes always run, even if the first returns false; the method returns
                // true only when both succeed, and any exception yields false.
                bool bRes1 = syncStyles.RefreshAnnotations();

                bool bRes2 = syncStyles.RefreshDynamicAssets();

                if (bRes1 && bRes2)
                {
                    bRet = true;
                }
            }
            catch
            {
            }

            return bRet;
        }

        /// <summary>
        /// Add the revision cloud object to the selection set, so zoom out or zoom in command will move cursor to the
        /// revision cloud.
        /// </summary>
        /// <param name="cloudId"></param>
        public static void AddCloudToSelectionSet(ObjectId cloudId)
        {
            if (cloudId == ObjectId.Null)
                return;

            AP.Document doc = APC.Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
                return;

            AEI.Editor editor = doc.Editor;
            if (editor == null)
                return;

            // Making the cloud the implied (pickfirst) selection is how later zoom commands find
            // it.
            editor.SetImpliedSelection(new ObjectId[] { cloudId });
        }

        /// <summary>
        /// Create a drawing visibility cloud around an extent.
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        private static Polyline CreateCloud(Extents3d ext)
        {
            Point3d ptMin = ext.MinPoint;
            Point3d ptMax = ext.MaxPoint;

            // Abs keeps both sizes non-negative whatever order the corners are in.
            double height = Math.Abs(ptMin.Y - ptMax.Y);
            double width = Math.Abs(ptMin.X - ptMax.X);

            double minimumLength = MinimumLength_Imperial;
            if (GetPnIdProjectUnitsType() == ProjectUnitsType.pum_Metric)
            {
                minimumLength = MinimumLength_Metric;
            }

            // A point-like extent, under 1.0e-4 in both directions, has no shape to enclose, so
            // null is returned.
            if (width < 1.0e-4 && height < 1.0e-4)
                return null;

            // A zero-width extent is widened to minimumLength centred on the original X, e.g.
            // imperial 3/32 = 0.09375, adding 0.046875 on each side; the same applies to height
            // below.
            if (width < 1.0e-4)
            {
                width = minimumLength;
                ext = new Extents3d(new Point3d(ptMin.X - width / 2.0, ptMin.Y, ptMin.Z),
                                    new Point3d(ptMax.X + width / 2.0, ptMax.Y, ptMax.Z));
            }
            else if (height < 1.0e-4)
            {
                height = minimumLength;
                ext = new Extents3d(new Point3d(ptMin.X, ptMin.Y - height / 2.0, ptMin.Z),
                                    new Point3d(ptMax.X, ptMax.Y + height / 2.0, ptMax.Z));
            }

            // Number of arcs along x direction
            int arcCountX = 5;
            // Number of arcs along y direction
            int arcCountY = 5;

            // Make the shorter side expand to make the extent a square
            if (width < height)
            {
                // The shorter side is padded so it holds a whole number of arcs as long as those
                // on the longer side, e.g. width 0.09375 and height 2: arc length 2/5 = 0.4, width
                // < 0.4 so arcCountX becomes 2 and each side grows by 0.353125, making the width
                // 0.8.
                Vector3d vec = new Vector3d(GetExpansionVector(width, height, ref arcCountX, ref arcCountY), 0.0, 0.0);
                ext.ExpandBy(vec);
                ext.ExpandBy(vec.Negate());
            }

            if (height < width)
            {
                // Same padding along Y, e.g. width 1.0 and height 0.3: arc length 0.2, arcCountY =
                // ceil(0.3/0.2) = 2, each side grows by (0.4 - 0.3)/2 = 0.05, giving height 0.4.
                // With equal sides neither branch runs and both counts stay 5.
                Vector3d vec = new Vector3d(0.0, GetExpansionVector(height, width, ref arcCountY, ref arcCountX), 0.0);
                ext.ExpandBy(vec);
                ext.ExpandBy(vec.Negate());
            }

            // Scale to make sure the text is large enough
            double scale = 1.1;
            // These tests use width and height from before the padding; when both are below the
            // minimum, the smaller side is scaled up to it, e.g. metric 1.0 by 0.5 gives scale
            // 2.5/0.5 = 5. Otherwise the default 1.1 leaves a 10 percent margin.
            if (width < minimumLength && height < minimumLength)
            {
                if (width < height)
                {
                    scale = minimumLength / width;
                }
                else
                {
                    scale = minimumLength / height;
                }
            }
            else if (width < minimumLength)
            {
                scale = minimumLength / width;
            }
            else if (height < minimumLength)
            {
                scale = minimumLength / height;
            }
             
            // Scaling is about the centre of the padded extents in X and Y, with Z 0, so the cloud
            // grows evenly on all sides.
            Matrix3d mat = Matrix3d.Scaling(scale, new Point3d((ext.MinPoint.X + ext.MaxPoint.X) / 2.0, (ext.MinPoint.Y + ext.MaxPoint.Y) / 2.0, 0.0));
            ext.TransformBy(mat);

            // Start creating a polyline as the cloud
            Polyline pl = new Polyline();
            Point2dCollection extPts = new Point2dCollection();
            // The rectangle's corners are listed counterclockwise from the lower-left, repeating
            // the first point so the four borders below are consecutive.
            extPts.Add(new Point2d(ext.MinPoint.X, ext.MinPoint.Y));
            extPts.Add(new Point2d(ext.MaxPoint.X, ext.MinPoint.Y));
            extPts.Add(new Point2d(ext.MaxPoint.X, ext.MaxPoint.Y));
            extPts.Add(new Point2d(ext.MinPoint.X, ext.MaxPoint.Y));
            extPts.Add(new Point2d(ext.MinPoint.X, ext.MinPoint.Y));

            List<LineSegment2d> borders = new List<LineSegment2d>();
            borders.Add(new LineSegment2d(extPts[0], extPts[1]));
            borders.Add(new LineSegment2d(extPts[1], extPts[2]));
            borders.Add(new LineSegment2d(extPts[2], extPts[3]));
            borders.Add(new LineSegment2d(extPts[3], extPts[4]));

            // A polyline bulge is the tangent of a quarter of the arc's included angle, so each
            // arc spans 81 degrees; being positive, the arcs turn counterclockwise and so bulge
            // outward on this counterclockwise outline.
            double arcBulge = Math.Tan(81.0 / 4.0 / 180.0 * Math.PI);
            int vertexCount = pl.NumberOfVertices;
            if (vertexCount > 0)
            {
                for (int i = 0; i < vertexCount; i++)
                {
                    pl.RemoveVertexAt(i);
                }
                pl.SetPointAt(0, borders[0].StartPoint);
            }
            else
            {
                pl.AddVertexAt(0, borders[0].StartPoint, arcBulge, -1.0, -1.0);
            }
            for (int i = 0; i < 4; i++)
            {
                Point2d[] samplePoints = null;
                // Borders 0 and 2 are horizontal and use arcCountX; borders 1 and 3 are vertical
                // and use arcCountY.
                if (i == 0 || i == 2)
                {
                    // GetSamplePoints returns the requested number of evenly spaced points
                    // including both ends, so arcCount + 1 points give arcCount chords, each drawn
                    // as an arc by the bulge.
                    samplePoints = borders[i].GetSamplePoints(arcCountX + 1);
                }
                else
                {
                    samplePoints = borders[i].GetSamplePoints(arcCountY + 1);
                }
                if (samplePoints != null && samplePoints.Length != 0)
                {
                    for (int j = 0; j < samplePoints.Length; j++)
                    {
                        pl.AddVertexAt(pl.NumberOfVertices, samplePoints[j], arcBulge, -1.0, -1.0);
                    }
                }
            }
            // A last vertex back at the start point closes the outline.
            pl.AddVertexAt(pl.NumberOfVertices, borders[0].StartPoint, arcBulge, -1.0, -1.0);
            return pl;
        }

        /// <summary>
        /// Based on two side lengths (len1 and len2), calculate the arcs on each side (numOfArcs1 and numOfArcs2)
        /// and expansion vector.
        /// </summary>
        /// <param name="len1">One side length</param>
        /// <param name="len2">The other side length</param>
        /// <param name="numOfArcs1">The number of arcs on the side of len1</param>
        /// <param name="numOfArcs2">The number of arcs on the side of len2</param>
        /// <returns></returns>
        private static double GetExpansionVector(double len1, double len2, ref int numOfArcs1, ref int numOfArcs2)
        {
            // Returning 0 for a tiny longer side or zero arcs avoids dividing by zero and leaves
            // the extents unpadded.
            if (len2 < 1.0e-4 || numOfArcs2 == 0)
                return 0.0;

            // The longer side sets the target arc length, e.g. 2.0 with 5 arcs gives 0.4.
            double arcLength = len2 / numOfArcs2;
            // A side shorter than one arc gets 2 arcs; the padding per side is the arc length
            // minus half the side, so the padded side is exactly two arc lengths.
            if (len1 < arcLength)
            {
                arcLength -= len1 / 2.0;
                numOfArcs1 = 2;
            }
            else
            {
                // Otherwise the side is rounded up to whole arcs and half the shortfall is
                // returned, because the caller expands the extents by this amount in both
                // directions.
                numOfArcs1 = (int)Math.Ceiling(len1 / arcLength);
                arcLength = (arcLength * numOfArcs1 - len1) / 2.0;
            }
            return arcLength;
        }


        /// <summary>
        /// Get the revision cloud layer objectId, create if it does not exists.
        /// </summary>
        /// <param name="tr"></param>
        /// <param name="db"></param>
        /// <returns>The revision cloud layer objectId</returns>
        private static ObjectId GetCloudLayerId(Transaction tr, Database db)
        {
            if (null == tr || null == db)
                return ObjectId.Null;

            ObjectId layerId = ObjectId.Null;
            try
            {
                // Opened for write because the layer may have to be added.
                using (LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite))
                {
                    if (lt.Has(RevisionCloudLayerName))
                    {
                        layerId = lt[RevisionCloudLayerName];
                    }
                    else
                    {
                        // A missing layer is created in red and registered with the transaction so
                        // it is committed along with the clouds.
                        LayerTableRecord ltr = new LayerTableRecord();
                        ltr.Name = RevisionCloudLayerName;
                        lt.Add(ltr);
                        ltr.Color = Color.FromRgb(255, 0, 0);
                        tr.AddNewlyCreatedDBObject(ltr, true);
                        layerId = ltr.ObjectId;
                    }
                }
            }
            catch
            {
            }
            // Any failure leaves layerId Null, which makes the caller color the cloud directly
            // instead.
            return layerId;
        }

        /// <summary>
        /// Check annotaiton 
        /// </summary>
        /// <param name="annotationId"></param>
        /// <param name="tr"></param>
        /// <returns></returns>
        private static AnnotationCheckInfo CheckAnnotation(ObjectId annotationId, Transaction tr)
        {
            // A null id or transaction returns null, which the scan loop treats as nothing found.
            if (annotationId == ObjectId.Null || null == tr)
                return null;
            AnnotationCheckInfo retInfo = new AnnotationCheckInfo();
            
            // Entities recognised as annotations are checked directly; everything else is only
            // checked if it is a dynamic asset.
            if (AnnotationUtils.IsAnnotation(annotationId) == true)
            {
                retInfo = PnIDAnnotationUtils.CheckAnnotation (annotationId);
            }
            else
            {
                // Check for asset overrides on annotations.
                DBObject dbObj = tr.GetObject(annotationId, OpenMode.ForRead);
                if (dbObj is DynamicAsset)
                {
                    DynamicAsset dynAsset = (DynamicAsset)dbObj;
                    // For an asset, the check is run on the first annotation block reference
                    // inside the asset's block definition.
                    ObjectId rootId = GetNestedBlockTableRecordId(dynAsset.BlockTableRecord, tr);
                    if (rootId != ObjectId.Null)
                    {
                        retInfo = PnIDAnnotationUtils.CheckAnnotation(rootId);
                        if (retInfo != null)
                        {
                            // The asset's block transform is kept so the cloud can be moved from
                            // definition coordinates to the asset's placement, and TargetId
                            // records the asset itself.
                            retInfo.TransformMat = dynAsset.BlockTransform;
                            retInfo.TargetId = annotationId;
                        }
                    }
                }
            }
            // For an entity that is neither kind, a freshly constructed record is returned, and
            // the caller keeps it only if its AnnotationId is not Null.
            return retInfo;
        }

        /// <summary>
        /// Get the block table record object id of the annotation in the previous nested block layer.
        /// </summary>
        /// <param name="blockTableRecordId"></param>
        /// <param name="tr"></param>
        /// <returns></returns>
        private static ObjectId GetNestedBlockTableRecordId(ObjectId blockTableRecordId, Transaction tr)
        {
            if (blockTableRecordId == ObjectId.Null)
            {
                return ObjectId.Null;
            }

            // An id that does not resolve to a block table record yields Null.
            BlockTableRecord btr = tr.GetObject(blockTableRecordId, OpenMode.ForRead) as BlockTableRecord;
            if (null == btr)
            {
                return ObjectId.Null;
            }

            ObjectId ret = ObjectId.Null;
            BlockTableRecordEnumerator nestedBtrEnumerator = null;
            try
            {
                nestedBtrEnumerator = btr.GetEnumerator();
                // Walks the definition's entities in order and stops at the first block reference
                // that is an annotation, so any later ones are not reported.
                while (nestedBtrEnumerator.MoveNext())
                {
                    Entity ent = tr.GetObject(nestedBtrEnumerator.Current, OpenMode.ForRead) as Entity;
                    if (null != ent && ent is BlockReference && AnnotationUtils.IsAnnotation(ent as BlockReference))
                    {
                        // The value returned is the id of that block reference inside the
                        // definition, not of a block table record.
                        ret = nestedBtrEnumerator.Current;
                        break;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (null != nestedBtrEnumerator)
                {
                    nestedBtrEnumerator.Dispose();
                }
            }
            return ret;
        }

        /// <summary>
        /// Get the Pnid project Units Type, value will be Imperial or Metric.
        /// </summary>
        /// <returns>Metric or Imperial</returns>
        private static ProjectUnitsType GetPnIdProjectUnitsType()
        {
            // This default is returned when no project part is found or the standard matches
            // neither list; callers test only for pum_Metric, so such a result is treated as
            // imperial.
            ProjectUnitsType retType = default(ProjectUnitsType);

            PnIdProject pnidProj = PlantApplication.ProjectPart("PnId") as PnIdProject;
            if (pnidProj == null)
            {
                return retType;
            }
            // These four standards are treated as metric.
            if (pnidProj.PnidStandard == PnidStandard.pds_BS_JIS_Metric || pnidProj.PnidStandard == PnidStandard.pds_ISO_JIS_Metric
                    || pnidProj.PnidStandard == PnidStandard.pds_BS_7_Metric || pnidProj.PnidStandard == PnidStandard.pds_ISO_7_Metric)
            {
                retType = ProjectUnitsType.pum_Metric;
            }
            else if (pnidProj.PnidStandard == PnidStandard.pds_BS_7_Imperial || pnidProj.PnidStandard == PnidStandard.pds_ISO_7_Imperial)
            {
                retType = ProjectUnitsType.pum_Imperial;
            }
            return retType;
        }
    }

}
