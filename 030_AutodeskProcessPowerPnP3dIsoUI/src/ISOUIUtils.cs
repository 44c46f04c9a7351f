/*
 * Maintains the draw area, the no-draw areas and the north arrow of an isometric drawing in the
 * active document. UpdateDrawArea and UpdateNoDrawArea erase an edited hatch and may append a
 * rectangular replacement built from a bounding box, returning its id and rectangle in an
 * AreaData. UpdateNoDrawAreas clips given areas to the draw area and appends the results to the
 * shared Commands.NoDrawAreas list, which UpdateNoDrawArea also reads during validation. The north
 * arrow block definition must first be cloned into the drawing by CopyNorthArrowBlockToDb, because
 * PlaceNorthArrow looks it up by name before dragging a reference into model space, tagging it
 * with a "NorthArrow" extension dictionary entry and recording it in Commands.NAData.
 * DoesNorthArrowExist finds the arrow again by that tag, UpdateNorthArrow and DeleteNorthArrow
 * change or erase it by id, and the direction helpers map between four diagonal vectors,
 * NorthArrowDirection values and the block's dynamic property value.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Resources;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;

using PnP3dDataLinkManager;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.IsoObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dIsoDraw;
using Autodesk.ProcessPower.AcPp3dObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.P3dIsometricParts;
using Autodesk.ProcessPower.PnP3dIsoDrawUI;
using Autodesk.ProcessPower.PnPIsoFilters;
using Autodesk.ProcessPower.PnPLogger;
using Autodesk.ProcessPower.PnPIsoCommon;
using Autodesk.ProcessPower.PnP3dIsoSymbolStyleEditor;
using Autodesk.ProcessPower.PnP3dObjects;


namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// ISO UI utils
    /// </summary>
    public partial class ISOUIUtils
    {
        #region Area jigging functions

        /// <summary>
        /// Updates the draw area, with height and width selected by the user
        /// </summary>
        /// <param name="drawAreaId"></param>
        /// <returns></returns>
        public static AreaData UpdateDrawArea(ObjectId drawAreaId)
        {
            // Returned as newly constructed when there is no active document, the block table,
            // model space or hatch cannot be opened, or an exception aborts the transaction; only
            // a completed replacement fills in the id and rectangle.
            AreaData data = new AreaData();
            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            if (null == curDoc)
                return data;

            Database db = curDoc.Database;
            // Undo recording stays off while the hatch is swapped for the new area element, so
            // these edits are not recorded for undo; it is switched back on only after the lock
            // and the transaction have both been released.
            db.DisableUndoRecording(true);
            // The document is locked for the whole read-erase-append sequence, and all database
            // work happens inside one transaction that is committed only if every step succeeds.
            using (DocumentLock docLock = curDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                        if (bt == null)
                            return data;

                        // Model space is opened for write even though the new element is appended
                        // by AppendAreaToDB, which receives only the database.
                        BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        if (btr == null)
                            return data;

                        var tmpDrawArea = Commands.DrawArea;

                        // The true argument lets the hatch be opened even when it is already
                        // erased.
                        Hatch drawAreaHatch = (Hatch)trans.GetObject(drawAreaId, OpenMode.ForWrite, true);
                        if (drawAreaHatch == null)
                            return data;

                        // The bounding box of the hatch, not its outline, defines the new area; a
                        // hatch whose extents run from (0,0) to (10,5) is rebuilt from those two
                        // corner points, so a non-rectangular hatch becomes its enclosing
                        // axis-aligned rectangle.
                        Extents3d areaExtents = drawAreaHatch.GeometricExtents;
                        Rectangle3d redefinedArea2 = CreateRectangle(areaExtents.MaxPoint, areaExtents.MinPoint);

                        // The rectangle's corners become the vertex collection that AppendAreaToDB
                        // turns into the replacement element.
                        Point3dCollection vertexes = SetVetextPts(redefinedArea2);

                        // The edited hatch is erased before the replacement is appended, so the
                        // drawing keeps a single draw area element.
                        drawAreaHatch.Erase(true);

                        ObjectId elementId = AppendAreaToDB(db, vertexes, AreaType.DrawArea);

                        // The new element's id and rectangle are handed back so the caller can
                        // track the replacement instead of the erased hatch.
                        data.m_AreaId = elementId;
                        data.m_AreaRec = redefinedArea2;

                        // Selecting the new element leaves the replacement selected in the editor
                        // after the update.
                        AddObjectToSelectionSet(elementId, curDoc);
                        btr.Dispose();
                        bt.Dispose();

                        trans.Commit();
                    }
                    catch
                    {
                        trans.Abort();
                    }
                }
            }
            db.DisableUndoRecording(false);

            return data;
        }

        /// <summary>
        /// Updates a no area with the given id.
        /// </summary>
        /// <param name="noDrawAreaId">No draw area id</param>
        /// <returns>extendes the argument, m_AreaRec is update with 
        /// corner points of the new no draw area, and m_AreaId is updated with
        /// the id of newly generated no draw area</returns>
        public static AreaData UpdateNoDrawArea(ObjectId noDrawAreaId)
        {
            // Stays as newly constructed unless the edited area merges with other no-draw areas
            // and a new element is appended; when the area is valid on its own, the hatch is only
            // erased and this empty result is returned.
            AreaData data = new AreaData();
            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            if (null == curDoc)
                return data;

            Database db = curDoc.Database;
            // Undo recording is suspended for the erase and append, and re-enabled after the lock
            // and transaction end.
            db.DisableUndoRecording(true);
            using (DocumentLock docLock = curDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        Hatch noDrawAreaHatch = (Hatch)trans.GetObject(noDrawAreaId, OpenMode.ForWrite);
                        if (noDrawAreaHatch == null)
                            return data;

                        // The hatch's bounding box is the candidate area passed to validation and,
                        // on a merge, to the region lookup.
                        Extents3d noDrawhatchExtents = noDrawAreaHatch.GeometricExtents;

                        // The stored entry for this hatch is looked up so it can be taken out of
                        // the shared list while the edited shape is validated.
                        AreaData currentAreaData = GetNoDrawAreaFromId(noDrawAreaId);

                        //
                        //we need to remove the currentAreaData from int NoDrawAreas before doing validation on whether inputed area intersects with other no draw areas, 
                        //otherwise inatersection status is always returned!!!
                        //
                        Commands.NoDrawAreas.Remove(currentAreaData);

                        //
                        //now validate on inputed area
                        //
                        AreaErrorStatus areaErrorStatus = CheckInputedNoArea(noDrawhatchExtents.MaxPoint, noDrawhatchExtents.MinPoint);

                        // The entry goes back into Commands.NoDrawAreas straight after validation,
                        // so other callers still see it in the list.
                        Commands.NoDrawAreas.Add(currentAreaData);

                        // A status of None or NotIntersectWithDrawArea only erases the hatch; any
                        // status not handled by either branch leaves the hatch in place, and the
                        // transaction still commits.
                        if ((areaErrorStatus == AreaErrorStatus.NotIntersectWithDrawArea) ||
                            (areaErrorStatus == AreaErrorStatus.None))
                        {
                            noDrawAreaHatch.Erase(true);
                        }
                        else if (areaErrorStatus == AreaErrorStatus.IntersectsWithOtherNoDrawArea)
                        {
                            //continue to Update No Draw Area, when it intersects with the other no draw areas 
                            //These no draw areas will be merged into one no draw area
                            //
                            noDrawAreaHatch.Erase(true);

                            // For a merge, the extents of the region obtained for the hatch's two
                            // corners give the rectangle of the combined no-draw area.
                            Extents3d extents = GetNoDrawAreaRegion(noDrawhatchExtents.MinPoint,
                                                        noDrawhatchExtents.MaxPoint).GeometricExtents;

                            Rectangle3d regionArea = CreateRectangle(extents.MinPoint, extents.MaxPoint);
                            Point3dCollection vertexes = SetVetextPts(regionArea);
                            ObjectId elementId = AppendAreaToDB(db, vertexes, AreaType.NoDrawArea);
                            // The result and the selection are set only when AppendAreaToDB
                            // returns a real id; otherwise the hatch is erased and the empty
                            // result is returned.
                            if (elementId != ObjectId.Null)
                            {
                                data.m_AreaId = elementId;
                                data.m_AreaRec = regionArea;
                                AddObjectToSelectionSet(elementId, curDoc);
                            }
                        }
                        trans.Commit();
                    }
                    catch
                    {
                        trans.Abort();
                    }
                }
            }
            db.DisableUndoRecording(false);
            return data;
        }

        /// <summary>
        /// Updates a list of nodraw areas with the new draw area
        /// </summary>
        /// <param name="areas"></param>
        public static void UpdateNoDrawAreas(List<AreaData> areas)
        {
            // Nothing happens when there is no active document; each area is clipped in the same
            // transaction, so an exception in any area aborts all appends made in this call.
            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            if (null == curDoc)
                return;

            Database db = curDoc.Database;
            db.DisableUndoRecording(true);
            using (DocumentLock docLock = curDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // Each input area is processed independently; the entries passed in are
                        // not removed from Commands.NoDrawAreas here, only new clipped entries are
                        // added.
                        foreach (AreaData area in areas)
                        {
                            // A fresh region of the current draw area is built on every pass
                            // because the boolean intersection below overwrites this region in
                            // place.
                            Region noDrawRegion = CreateRegion(Commands.DrawArea.m_AreaRec);
                            // A failed region skips only this area; areas already appended in this
                            // pass are kept and committed.
                            if (noDrawRegion == null)
                                continue;

                            // The region for the no-draw area is built from its lower-left and
                            // upper-right corners.
                            Region currentDrawRegion = CreateRegion(area.m_AreaRec.LowerLeft, area.m_AreaRec.UpperRight);
                            if (currentDrawRegion == null)
                                continue;

                            // keep only the part of the area that lies inside the draw area
                            noDrawRegion.BooleanOperation(BooleanOperationType.BoolIntersect, currentDrawRegion);

                            // A zero area means the no-draw area lies completely outside the draw
                            // area, so it is dropped; with a draw area from (0,0) to (100,100) and
                            // a no-draw area from (90,90) to (120,120), the intersection from
                            // (90,90) to (100,100) has area 100 and becomes the new element.
                            if (noDrawRegion != null && noDrawRegion.Area != 0.0)
                            {
                                // get area extents
                                Extents3d noDrawExtents = noDrawRegion.GeometricExtents;

                                // convert the region to polyline
                                Rectangle3d noDrawRectangle = CreateRectangle(noDrawExtents.MinPoint, noDrawExtents.MaxPoint);
                                // The intersection's bounding box is turned back into rectangle
                                // corners so the stored element is always axis-aligned.
                                Point3dCollection vertexes = SetVetextPts(noDrawRectangle);

                                ObjectId elementId = AppendAreaToDB(db, vertexes, AreaType.NoDrawArea);
                                if (elementId != ObjectId.Null)
                                {
                                    AreaData noDrawArea = new AreaData();
                                    noDrawArea.m_AreaId = elementId;
                                    noDrawArea.m_AreaRec = noDrawRectangle;
                                    // Only elements that were actually appended are recorded in
                                    // the shared no-draw list, together with the clipped
                                    // rectangle.
                                    Commands.NoDrawAreas.Add(noDrawArea);
                                }
                            }
                        }
                        trans.Commit();
                    }
                    catch
                    {
                        trans.Abort();
                    }
                }
            }
            db.DisableUndoRecording(false);
        }

        #endregion // Draw / NoDraw area jigging functions

        #region North arrow utilities


        /// <summary>
        /// This function copies "NorthArrow" autocad block from IsoSymbolStyles.dwg.
        /// </summary>
        /// <param name="targetDb"></param>
        /// <returns></returns>
        public static bool CopyNorthArrowBlockToDb(Database targetDb)
        {
            // Returns true when the target already has the block or after a successful clone, and
            // false when the symbol style drawing is missing, cannot be read or lacks the block.
            using (Transaction trans = targetDb.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(targetDb.BlockTableId, OpenMode.ForRead);

                // An existing "NorthArrow" definition is kept as it is; nothing is read or copied.
                if (bt.Has("NorthArrow"))
                {
                    return true;
                }

                // The source drawing is expected in the iso path returned by
                // PnPIsoFilePathsManager.
                String configPath = PnPIsoFilePathsManager.GetIsoPath() + "\\IsoSymbolStyles.dwg";

                if (!System.IO.File.Exists(configPath))
                    return false;


                // A side database without a default drawing and without a document is used only to
                // read the source file.
                using (Database nabDb = new Database(false, true))
                {
                    try
                    {
                        // Any read failure ends the copy with false, leaving the target untouched.
                        nabDb.ReadDwgFile(configPath, FileOpenMode.OpenForReadAndReadShare, true, null);
                    }
                    catch
                    {
                        return false;
                    }

                    // Only the block definition's id is collected; WblockCloneObjects brings along
                    // what that definition depends on.
                    ObjectIdCollection objectIds = new ObjectIdCollection();

                    using (Transaction trans1 = nabDb.TransactionManager.StartTransaction())
                    {
                        BlockTable bt1 = (BlockTable)trans1.GetObject(nabDb.BlockTableId, OpenMode.ForRead);

                        if (bt1.Has("NorthArrow"))
                        {
                            objectIds.Add(bt1["NorthArrow"]);
                        }
                        else
                        {
                            return false;
                        }

                        trans1.Commit();
                    }

                    // Undo recording is off only for the duration of the clone into the target
                    // database.
                    targetDb.DisableUndoRecording(true);
                    IdMapping mapping = new IdMapping();
                    // The definition is cloned with the target block table as owner, and
                    // DuplicateRecordCloning.Ignore keeps any record of the same name already in
                    // the target.
                    nabDb.WblockCloneObjects(objectIds, bt.Id, mapping, DuplicateRecordCloning.Ignore, false);
                    targetDb.DisableUndoRecording(false);

                    // The target transaction is committed only after the clone has run.
                    trans.Commit();
                    nabDb.Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// This function adds the north arrow block reference to model space. Sets the dynamic block property
        /// to direction. Sets the georeference information in the extension dictionary.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="direction"></param>
        public static void PlaceNorthArrow(Document doc, NorthArrowDirection direction)
        {
            // Holds the id of the appended reference; it stays null when the user cancels the
            // drag.
            ObjectId naBlkRefId = ObjectId.Null;
            using (DocumentLock docLock = doc.LockDocument())
            {
                using (Transaction trans = doc.TransactionManager.StartTransaction())
                {
                    try
                    {
                        Database db = doc.Database;
                        if (db == null)
                            return;

                        // Any exception from the lookups or the jig reaches the catch, which
                        // aborts the transaction so no reference is added.
                        BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForWrite, false);
                        if (bt == null)
                            return;

                        BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        if (null == btr)
                            return;


                        // The block definition must already be in this drawing;
                        // CopyNorthArrowBlockToDb is what puts it there.
                        ObjectId northArrowId = (ObjectId)bt["NorthArrow"];
                        if (northArrowId == ObjectId.Null)
                            return;


                        Point3d position = Point3d.Origin;
                        // This reference is never appended; it only serves as the preview that the
                        // jig drags, starting at the origin.
                        BlockReference newBlkRef = new BlockReference(position, northArrowId);

                        // The direction is applied to the preview so the dragged image already
                        // shows the chosen orientation.
                        UpdateNorthArrowDirction(newBlkRef, direction);

                        double scale = GetNorthArrowScaleFactor();

                        BlockJig blockJig = new BlockJig(newBlkRef, scale);
                        // If the drag is cancelled, nothing is appended and the transaction
                        // commits with no changes.
                        PromptResult result = doc.Editor.Drag(blockJig);
                        if (result.Status == PromptStatus.OK)
                        {
                            position = blockJig.InsertionPoint;
                            // A second reference is built at the picked point with the same scale
                            // and zero rotation for the database copy.
                            BlockReference newBlockRef = new BlockReference(position, northArrowId);
                            newBlockRef.ScaleFactors = new Scale3d(scale);
                            newBlockRef.Position = position;
                            newBlockRef.Rotation = 0;
                            // The reference is appended to model space first and then registered
                            // with the transaction, which commits it with the rest.
                            naBlkRefId = btr.AppendEntity(newBlockRef);
                            newBlockRef.SetDatabaseDefaults(db);
                            trans.AddNewlyCreatedDBObject(newBlockRef, true);

                            // The "NorthArrow" entry in the extension dictionary is what
                            // DoesNorthArrowExist searches for to find this reference later.
                            CreateExtensionDictionary(newBlockRef, trans);

                            if (naBlkRefId != ObjectId.Null)
                            {
                                // The direction is set again on the database-resident reference,
                                // since it was only set on the preview so far.
                                UpdateNorthArrowDirction(doc, trans, naBlkRefId, direction);

                                // The shared north arrow record keeps direction, id and scale;
                                // position and rotation are not stored here.
                                Commands.NAData = new NorthArrowData()
                                {
                                    Dirction = direction,
                                    NorthArrowId = naBlkRefId,
                                    ScaleFactors = new Scale3d(scale)
                                };
                                Commands.m_doesNorthArrowExist = true;
                            }
                        }
                        trans.Commit();
                    }
                    catch
                    {
                        trans.Abort();
                    }
                }
            }

        }

        /// <summary>
        /// Creates an exntension dictionary with the north arrow data.
        /// </summary>
        /// <param name="naBlockRef"></param>
        /// <param name="trans"></param>
        private static void CreateExtensionDictionary(BlockReference naBlockRef, Transaction trans)
        {
            // Attaches an Xrecord named "NorthArrow" to the reference's extension dictionary,
            // creating the dictionary first when the reference has none; the caller's transaction
            // owns the new objects.
            ObjectId extDictionaryId = naBlockRef.ExtensionDictionary;
            Xrecord xRecord = new Xrecord();
            if (extDictionaryId == ObjectId.Null)
            {
                naBlockRef.CreateExtensionDictionary();
                DBDictionary extDictionary = (DBDictionary)trans.GetObject(naBlockRef.ExtensionDictionary, OpenMode.ForWrite);
                // SetAt replaces any entry with the same key, so calling this twice leaves a
                // single "NorthArrow" entry.
                extDictionary.SetAt("NorthArrow", xRecord);
                trans.AddNewlyCreatedDBObject(xRecord, true);
            }
            else
            {
                DBDictionary extDictionary = (DBDictionary)trans.GetObject(naBlockRef.ExtensionDictionary, OpenMode.ForWrite);
                extDictionary.SetAt("NorthArrow", xRecord);
                trans.AddNewlyCreatedDBObject(xRecord, true);
            }

            // The Xrecord carries one string value; lookup depends only on the dictionary key, not
            // on this data.
            ResultBuffer rb = new ResultBuffer(                                 // The Xrecord's data
                new TypedValue(1000, "NorthArrow")
                );
            xRecord.Data = rb;
        }

        /// <summary>
        /// Gets the north arrow objects from the current document.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool DoesNorthArrowExist(out NorthArrowData data)
        {
            // Data stays null and the result false unless a model space block reference with a
            // "NorthArrow" extension dictionary entry is found.
            data = null;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return false;

            bool result = false;
            Database db = doc.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTableRecordEnumerator itor = null;
                try
                {
                    BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    if (bt == null)
                        return false;

                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    if (btr == null)
                        return false;

                    itor = btr.GetEnumerator();

                    // The scan does not stop at the first match, so with several tagged references
                    // the last one in model space order supplies data and Commands.LastDirection.
                    while (itor.MoveNext())
                    {
                        // The "as" cast yields null for entities that are not block references,
                        // and those are skipped.
                        BlockReference blkRef = trans.GetObject(itor.Current, OpenMode.ForRead) as BlockReference;

                        if (blkRef == null)
                            continue;

                        ObjectId extDictId = blkRef.ExtensionDictionary;
                        if (extDictId == ObjectId.Null)
                            continue;

                        DBDictionary extDictionary = (DBDictionary)trans.GetObject(extDictId, OpenMode.ForRead);
                        if (extDictionary == null)
                            continue;

                        if (extDictionary.Contains("NorthArrow"))
                        {
                            data = new NorthArrowData();
                            data.Position = blkRef.Position;
                            data.ScaleFactors = blkRef.ScaleFactors;
                            data.Rotation = blkRef.Rotation;
                            data.NorthArrowId = itor.Current;

                            DynamicBlockReferencePropertyCollection dBlockRefProps = blkRef.DynamicBlockReferencePropertyCollection;
                            if (dBlockRefProps != null && dBlockRefProps.Count > 0)
                            {
                                foreach (DynamicBlockReferenceProperty dBlockRefProp in dBlockRefProps)
                                {
                                    // The direction comes from the first dynamic property whose
                                    // name matches, compared without regard to case; if none
                                    // matches, data.Dirction keeps its default.
                                    if (string.Compare(dBlockRefProp.PropertyName, ISONORTHARROWPARAMETERNAME, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        string tmpDirection = dBlockRefProp.Value.ToString();
                                        data.Dirction = GetDirectionFromValue(tmpDirection);
                                        break;
                                    }
                                }
                            }
                            // The found direction is also stored as the last used direction for
                            // later commands.
                            Commands.LastDirection = data.Dirction;
                            result = true;
                        }
                    }
                    trans.Commit();
                }
                catch
                {
                    // On an exception the transaction is aborted, but data and result keep any
                    // match found before the failure.
                    trans.Abort();
                }
                finally
                {
                    // The model space enumerator is disposed in every case, including the early
                    // returns and exceptions.
                    if (itor != null && !itor.IsDisposed)
                    {
                        itor.Dispose();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the direction property of the north arrow block reference.
        /// </summary>
        public static void UpdateNorthArrowDirction(BlockReference naBr, NorthArrowDirection direction)
        {
            // Works on the reference object passed in without a transaction, so it can set the
            // direction on a preview reference before it is appended.
            DynamicBlockReferencePropertyCollection dBlockRefProps = naBr.DynamicBlockReferencePropertyCollection;
            if (dBlockRefProps != null && dBlockRefProps.Count > 0)
            {
                foreach (DynamicBlockReferenceProperty dBlockRefProp in dBlockRefProps)
                {
                    if (string.Compare(dBlockRefProp.PropertyName, ISONORTHARROWPARAMETERNAME, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        string tmpDirection = GetBlockValueFromDirection(direction);
                        // The value is written only when it differs, compared without regard to
                        // case, and only the first matching property is handled.
                        if (string.Compare(dBlockRefProp.Value.ToString(), tmpDirection, StringComparison.OrdinalIgnoreCase) == 0) // existing and new are same
                        {
                            break;
                        }
                        else // found and changed
                        {
                            dBlockRefProp.Value = tmpDirection;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This function updates the north arrow block ref.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        public static void UpdateNorthArrow(Database db, NorthArrowData data)
        {
            // Copies position, scale, rotation and direction from data onto the reference with
            // data.NorthArrowId, and makes it visible.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    if (bt == null)
                        return;

                    // If the id does not open as a block reference, blkRef is null, the next
                    // assignment throws, and the catch aborts the transaction.
                    BlockReference blkRef = trans.GetObject(data.NorthArrowId, OpenMode.ForWrite) as BlockReference;
                    blkRef.Position = data.Position;
                    blkRef.ScaleFactors = data.ScaleFactors;
                    blkRef.Rotation = data.Rotation;
                    blkRef.Visible = true;

                    DynamicBlockReferencePropertyCollection dBlockRefProps = blkRef.DynamicBlockReferencePropertyCollection;
                    if (dBlockRefProps == null || dBlockRefProps.Count <= 0)
                        return;

                    foreach (DynamicBlockReferenceProperty dBlockRefProp in dBlockRefProps)
                    {
                        if (string.Compare(dBlockRefProp.PropertyName, ISONORTHARROWPARAMETERNAME, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            string tmpDirection = GetBlockValueFromDirection(data.Dirction);
                            if (string.Compare(dBlockRefProp.Value.ToString(), tmpDirection, StringComparison.OrdinalIgnoreCase) == 0) // existing and new are same
                            {
                                break;
                            }
                            else // found and changed
                            {
                                dBlockRefProp.Value = tmpDirection;
                                break;
                            }
                        }
                    }
                    // Changes are committed only after the direction property has been checked.
                    trans.Commit();
                }
                catch
                {
                    trans.Abort();
                }
            }
        }

        /// <summary>
        /// This function gets the block direction value and updates the block/dwg.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="tr"></param>
        /// <param name="northArrowBlkRefId"></param>
        private static bool UpdateNorthArrowDirction(Document doc, Transaction tr, ObjectId northArrowBlkRefId, NorthArrowDirection direction)
        {
            // Uses the caller's transaction and does not commit; returns true when the direction
            // property was found, whether or not its value had to change, and false for a null id,
            // a non-block object or no matching property.
            if (northArrowBlkRefId == ObjectId.Null)
            {
                return false;
            }
            bool result = false;
            Database db = doc.Database;

            BlockReference naBr = tr.GetObject(northArrowBlkRefId, OpenMode.ForWrite) as BlockReference;

            if (naBr != null)
            {
                DynamicBlockReferencePropertyCollection dBlockRefProps = naBr.DynamicBlockReferencePropertyCollection;
                if (dBlockRefProps != null && dBlockRefProps.Count > 0)
                {
                    foreach (DynamicBlockReferenceProperty dBlockRefProp in dBlockRefProps)
                    {
                        if (string.Compare(dBlockRefProp.PropertyName, ISONORTHARROWPARAMETERNAME, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            string tmpDirection = GetBlockValueFromDirection(direction);
                            if (string.Compare(dBlockRefProp.Value.ToString(), tmpDirection, StringComparison.OrdinalIgnoreCase) != 0) // existing and new differ
                            {
                                dBlockRefProp.Value = tmpDirection;
                            }
                            result = true;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// This function returns the north arrow scale factor for the project units, 0.1 by default.
        /// </summary>
        /// <returns></returns>
        private static double GetNorthArrowScaleFactor()
        {
            // 0.10 is used for any units not listed below and whenever the piping project cannot
            // be read, since exceptions are swallowed; for example Centimeters gives 0.05, and
            // Feet or Inches give 1.0.
            double NASF = 0.10;
            try
            {
                P3dProjectParts.PipingProject pipingProj = PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"] as P3dProjectParts.PipingProject;
                if (pipingProj != null)
                {
                    switch (pipingProj.ProjectUnitsType)
                    {

                        case ProjectUnitsType.Centimeters:
                            {
                                NASF = 0.05;
                                break;
                            }
                        case ProjectUnitsType.Feet:
                            {
                                NASF = 1.0;
                                break;
                            }
                        case ProjectUnitsType.Inches:
                            {
                                NASF = 1.0;
                                break;
                            }
                    }
                }
            }
            catch
            {
            }
            return NASF;
        }
        #endregion //North arrow utilities

        #region Delete utilities
        /// <summary>
        /// This functions deletes north arrow from the current document.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>       
        public static void DeleteNorthArrow(Database db, ObjectId id)
        {
            // A null id is ignored; an id that does not open as a block reference is left alone
            // without committing.
            if (id == ObjectId.Null)
                return;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    BlockReference blkRef = trans.GetObject(id, OpenMode.ForWrite) as BlockReference;
                    if (blkRef == null)
                        return;

                    // Only the database object is erased; Commands.NAData and the existence flag
                    // are not changed here.
                    blkRef.Erase(true);
                    trans.Commit();
                }
                catch
                {
                    trans.Abort();
                }
            }
        }
        #endregion

        #region NorthArrow Direction utilities

        /// <summary>
        /// Maps the four diagonal vectors to corners: (1,-1,1) to UpperRight, (-1,-1,1) to
        /// UpperLeft, (1,1,1) to LowerRight and (-1,1,1) to LowerLeft; any other vector falls back
        /// to UpperLeft.
        /// </summary>
        public static NorthArrowDirection GetDirectionFromVector(Vector3d vector)
        {
            NorthArrowDirection direction;
            if (vector == (new Vector3d(1, -1, 1)))
            {
                direction = NorthArrowDirection.UpperRight;
            }
            else if (vector == (new Vector3d(-1, -1, 1)))
            {
                direction = NorthArrowDirection.UpperLeft;
            }
            else
                if (vector == (new Vector3d(1, 1, 1)))
                {
                    direction = NorthArrowDirection.LowerRight;
                }
                else
                    if (vector == (new Vector3d(-1, 1, 1)))
                    {
                        direction = NorthArrowDirection.LowerLeft;
                    }
                    else
                    {
                        direction = NorthArrowDirection.UpperLeft;
                    }
            return direction;
        }

        /// <summary>
        /// Inverse of GetDirectionFromVector; UpperLeft and any value not matched below give
        /// (-1,-1,1), so the two methods round-trip for all four corners.
        /// </summary>
        public static Vector3d GetVectorFromDirection(NorthArrowDirection direction)
        {
            Vector3d vector = new Vector3d(-1, -1, 1);
            switch (direction)
            {
                case NorthArrowDirection.UpperRight:
                    {
                        vector = new Vector3d(1, -1, 1);
                        break;
                    }
                case NorthArrowDirection.LowerLeft:
                    {
                        vector = new Vector3d(-1, 1, 1);
                        break;
                    }
                case NorthArrowDirection.LowerRight:
                    {
                        vector = new Vector3d(1, 1, 1);
                        break;
                    }
            }
            return vector;
        }

        /// <summary>
        /// Assumes that we have a View scheme for these directions. If we do not have view scheme for these directions then where do we 
        /// fetch this value from.
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static string GetBlockValueFromVector(Vector3d vector)
        {
            // Compares each scheme's three direction components with the vector using exact
            // equality and returns the first match's north arrow value; for (1,-1,1) a scheme
            // whose Direction is {1,-1,1} matches.
            Collection<IsoScheme> schemes = NorthArrowData.ViewSchemes;
            if ((schemes != null) && (schemes.Count > 0))
            {
                foreach (IsoScheme iso in schemes)
                {
                    double[] direction = iso.Direction;
                    if ((direction.Length == 3) &&
                        (direction[0] == vector.X) &&
                        (direction[1] == vector.Y) &&
                        (direction[2] == vector.Z))
                    {
                        return iso.NorthArrowDirection;
                    }
                }
            }
            // Null is returned when there are no schemes or none has a matching three-component
            // direction.
            return null;
        }
        #endregion // NorthArrow Direction utilities
    }
}
