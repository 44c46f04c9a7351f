/*
 * Keeps the in-memory table area records (TableArea objects holding TableData lists, reached
 * through Commands.TableAreas) in step with the area hatches and Table entities in the drawing.
 * Lookup helpers map ObjectIds to TableData records and collect table ids. Layout helpers compute
 * table positions and the height the stacked tables take up. The two update entry points react to
 * a user edit of an area hatch or a table: each runs under a document lock with undo recording
 * off, in one transaction aborted on any exception, and re-creates hatches or tables so the stored
 * ids are replaced by the new ones. Erase overrule flags are switched off around these internal
 * erases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using TableDirection = Autodesk.ProcessPower.Iso.Data.TableDirection;
using TableType = Autodesk.ProcessPower.Iso.Data.TableType;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class ISOUIUtils
    {
        #region Tables

        #region The Methods Are Used To Update All The TableReferences

        /// <summary>
        /// Returns where a table should be placed, starting from its stored internal position,
        /// which other code in this file treats as the table's upper edge. For top-to-bottom flow
        /// (Under) that point is used as is. For the other flow it is lowered by the table's
        /// current height, e.g. internal (5, 50, 0) with height 12 gives (5, 38, 0), the lower
        /// edge.
        /// </summary>
        static private Point3d GetUpdatedTablePosition(TableData info, Table table)
        {
            Point3d res = Point3d.Origin;

            TableDirection direction = GetTableDirection(table.FlowDirection);

            Point3d position = info.InternalPosition;

            double height = table.Height;
            if (direction == TableDirection.Under)
            {
                res = position;
            }
            else
            {
                res = new Point3d(position.X, position.Y - height, position.Z);
            }

            return res;
        }

        /// <summary>
        /// Builds the move that takes the first table's internal position onto this table's, e.g.
        /// first at (0, 100, 0) and this one at (0, 70, 0) gives a displacement of (0, -30, 0). If
        /// either record is null it returns the identity matrix, so a caller can pass a missing
        /// first table without checking.
        /// </summary>
        static private Matrix3d GetTableDisplacementMatrix(TableData info, TableData firstTableData, Transaction tr)
        {
            if (firstTableData == null || info == null)
            {
                return Matrix3d.Identity;
            }
            double tableHeight = firstTableData.Height;
            TableDirection tableDirection = firstTableData.Direction;
            Point3d tableInternalPosition = firstTableData.InternalPosition;

            return Matrix3d.Displacement(info.InternalPosition - tableInternalPosition);
        }

        #endregion The Methods Are Used To Update All The TableReferences
        #region Delete Overruling
        /// <summary>
        /// Erases the hatch with the given id in its own transaction; a null id returns at once. If
        /// the id does not open as a Hatch, the method returns inside the using block without
        /// committing, so the transaction is disposed and nothing changes. Any exception is
        /// swallowed after aborting.
        /// </summary>
        public static void DeleteTableArea(Database db, ObjectId id)
        {
            if (id == ObjectId.Null)
                return;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    Hatch hatch = tr.GetObject(id, OpenMode.ForWrite) as Hatch;
                    if (hatch == null)
                    {
                        return;
                    }
                    hatch.Erase(true);
                    tr.Commit();
                }
                catch
                {
                    tr.Abort();
                }
            }
        }
        #endregion Delete Overruling
        #region API Methods
        #region The Methods Are Used To Update All The TableReferences

        /// <summary>
        /// Measures the vertical space the area's tables take, counted from the area edge the
        /// tables are drawn from. For Under flow it is the distance from the area's top to the
        /// lower edge of the last record, e.g. area top 100 and last table at Y 40 with height 15
        /// gives |25 - 100| = 75. Otherwise it is the distance from the area's bottom to the first
        /// record's internal Y, e.g. 80 and 10 give 70. The result depends on list order, since
        /// only the last or only the first record is read; a null or empty list gives 0.
        /// </summary>
        public static double GetSummaryHeightOfTables(TableArea tbArea, TableDirection direction)
        {
            List<TableData> datas = tbArea.TableDatas;
            if (datas == null || datas.Count <= 0)
                return 0;

            int lastTableIndex = datas.Count;
            double height = 0.0;
            if (direction == TableDirection.Under)/// Draw from Top To Bottom
            {
                TableData lastTableData = datas[lastTableIndex - 1];
                double lastTableLowerYPosition = lastTableData.InternalPosition.Y - lastTableData.Height;
                AreaData areaData = tbArea.TableAreaData;
                double areaUpperYPosition = areaData.m_AreaRec.UpperLeft.Y;
                height = Math.Abs(lastTableLowerYPosition - areaUpperYPosition);
            }
            else///Draw from Bot To Top
            {
                Point3d firstTableInternalPosition = datas[0].InternalPosition;
                AreaData areaData = tbArea.TableAreaData;
                double areaLowerYPosition = areaData.m_AreaRec.LowerLeft.Y;
                height = Math.Abs(firstTableInternalPosition.Y - areaLowerYPosition);
            }
            return height;
        }

        /// <summary>
        /// Erases every table entity the area references, in one transaction, skipping null ids and
        /// ids that do not open as a Table. When isOverrulling is false, the area's TableData list
        /// is also emptied, so the area no longer tracks any table. When it is true, the records
        /// are kept and only the entities go. Nothing happens without an active document.
        /// </summary>
        public static void DeleteAllTables(bool isOverrulling, TableArea tableArea)
        {
            List<TableData> datas = tableArea.TableDatas;
            if (datas == null || datas.Count <= 0)
            {
                return;
            }
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    ObjectIdCollection tableIds = new ObjectIdCollection();
                    ObjectId tableId = ObjectId.Null;
                    foreach (TableData info in datas)
                    {
                        tableId = info.TableId;
                        if (tableId != ObjectId.Null)
                        {
                            tableIds.Add(tableId);
                        }
                    }
                    foreach (ObjectId id in tableIds)
                    {
                        Table table = tr.GetObject(id, OpenMode.ForWrite) as Table;
                        if (table == null)
                        {
                            continue;
                        }
                        table.Erase(true);
                    }
                    if (!isOverrulling)
                    {
                        datas.Clear();
                    }
                    tr.Commit();
                }
                catch
                {
                    tr.Abort();
                }
            }
        }

        /// <summary>
        /// Collects the table ids of every area in Commands.TableAreas and skips null ids. Two
        /// empty results differ: the method returns null when there are no areas at all, but an
        /// empty collection when areas exist and none holds a table id, so callers must test for
        /// both.
        /// </summary>
        public static ObjectIdCollection GetTableIds()
        {
            ObjectIdCollection res = new ObjectIdCollection();

            List<TableArea> areas = Commands.TableAreas;
            if (areas == null || areas.Count <= 0)
                return null;

            foreach (var area in areas)
            {
                List<TableData> datas = area.TableDatas;
                if (datas == null || datas.Count <= 0)
                {
                    continue;
                }

                ObjectId id = ObjectId.Null;
                foreach (TableData info in datas)
                {
                    id = info.TableId;
                    if (id != ObjectId.Null)
                    {
                        res.Add(id);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Same collection for a single area. Here a null area or an empty TableData list both give
        /// null rather than an empty collection, and ids equal to ObjectId.Null are left out.
        /// </summary>
        public static ObjectIdCollection GetTableIds(TableArea area)
        {
            if (area == null)
                return null;

            List<TableData> datas = area.TableDatas;
            if (datas == null || datas.Count <= 0)
            {
                return null;
            }

            ObjectIdCollection res = new ObjectIdCollection();
            ObjectId id = ObjectId.Null;
            foreach (TableData info in datas)
            {
                if (info.TableId != ObjectId.Null)
                {
                    res.Add(info.TableId);
                }
            }

            return res;
        }

        /// <summary>
        /// Scans one area's records in order and returns the first whose TableId equals id, or null
        /// for a null area, an empty list or no match. The update methods below replace a record's
        /// TableId with a clone's id, so a lookup has to use the id that is current at that moment.
        /// </summary>
        public static TableData GetTableDataFromId(ObjectId id, TableArea area)
        {
            if (area == null)
                return null;

            List<TableData> datas = area.TableDatas;
            if (datas == null || datas.Count <= 0)
            {
                return null;
            }

            foreach (TableData data in datas)
            {
                if (data.TableId == id)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches every area for the record of a table id and reports its list index and owning
        /// area through the out parameters. When nothing matches, index stays -1 and the area stays
        /// null, but the return value is a new empty TableData rather than null, so callers must
        /// test index, as UpdateWhenTableIsModified does. The break only leaves the inner loop, so
        /// later areas are still scanned, and a match there would overwrite the out values.
        /// </summary>
        public static TableData GetTableDataFromId(ObjectId id, out int index, out TableArea resTableArea)
        {
            index = -1;
            resTableArea = null;
            TableData resInfo = new TableData();
            List<TableArea> areas = Commands.TableAreas;
            if (areas != null && areas.Count > 0)
            {
                foreach (TableArea area in areas)
                {
                    List<TableData> datas = area.TableDatas;
                    if (datas != null && datas.Count > 0)
                    {
                        foreach (TableData info in datas)
                        {
                            if (info.TableId == id)
                            {
                                index = datas.IndexOf(info);
                                resInfo = info;
                                resTableArea = area;
                                break;
                            }
                        }
                    }
                }
            }
            return resInfo;
        }
        #endregion The Methods Are Used To Update All The TableReferences
        #region The Methods Are Used For TableAreaData Handler
        /// <summary>
        /// Returns each distinct TableType in the order it first appears, e.g. records typed [A, B,
        /// A] give [A, B]. A null or empty list gives null.
        /// </summary>
        public static List<TableType> GetAllTableTypes(List<TableData> datas)
        {
            if (datas == null || datas.Count <= 0)
                return null;

            List<TableType> resultList = new List<TableType>();

            foreach (TableData data in datas)
            {
                if (!resultList.Contains(data.TableType))
                {
                    resultList.Add(data.TableType);
                }
            }
            return resultList;
        }

        /// <summary>
        /// Groups the records by type: one TableInfo per distinct type, in first-appearance order,
        /// whose Tables list holds that type's records in their original order. For example, [A1,
        /// B1, A2] gives an A info with [A1, A2] and a B info with [B1]. Null or empty input
        /// returns null, and only Tables is filled on each TableInfo.
        /// </summary>
        public static List<TableInfo> GetAllTableInfo(List<TableData> datas)
        {
            if (datas == null || datas.Count <= 0)
                return null;

            List<TableInfo> infos = new List<TableInfo>();

            GetAllTableTypes(datas)?.ForEach(type =>
            {
                TableInfo info = new TableInfo();
                List<TableData> tables = new List<TableData>();
                datas.Where(d=>d.TableType == type).ToList()?.ForEach(data => 
                {
                    tables.Add(data);
                });

                info.Tables = tables;

                infos.Add(info);
            });

            return infos;
        }
        #endregion The Methods Are Used For TableAreaData Handler
        #region The Methods Are Used For External Updating
        /// <summary>
        /// Re-fits an area and its tables after the user edits the area's hatch. The new hatch
        /// extents are compared with the stored rectangle. If both top and bottom moved, the edit
        /// counts as a move and every table gets the same offset. Otherwise it counts as a resize,
        /// clamped so the area still covers all tables, and the tables are lined up on the new left
        /// edge. The hatch is then re-created, each table is set to the new width and replaced by a
        /// clone, and the records and xdata are refreshed. Finally the new hatch is selected unless
        /// IsUpdatingTables is set.
        /// </summary>
        public static void UpdateWhenTableAreaIsModified(ObjectId modifiedTableAreaId)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            Database db = doc.Database;
            // Undo recording stays off for the whole update and is switched back on only after the
            // lock is released, so the internal erase and re-create steps are not recorded for
            // undo.
            db.DisableUndoRecording(true);
            ObjectId newHatchId = ObjectId.Null;
            using (DocumentLock docLock = doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // The area is found from the hatch id. Its index is passed on as the
                        // format index when the hatch and the tables' extension dictionaries are
                        // re-created.
                        TableArea area = GetTableAreaFromId(modifiedTableAreaId);
                        int formatIndex = area.index;
                        Hatch hatch = tr.GetObject(modifiedTableAreaId, OpenMode.ForWrite) as Hatch;
                        if (hatch != null)
                        {
                            Extents3d geometricExtents = hatch.GeometricExtents;
                            AreaData areaData = new AreaData();
                            // The working rectangle starts as the bounding box of the edited
                            // hatch. originWidth below is the width of this edited box, and every
                            // table is later set to that width.
                            areaData.m_AreaRec = CreateRectangle(geometricExtents.MaxPoint, geometricExtents.MinPoint);
                            areaData.m_AreaId = modifiedTableAreaId;

                            Point3d upLeft = areaData.m_AreaRec.UpperLeft;
                            Point3d lowLeft = areaData.m_AreaRec.LowerLeft;
                            double originWidth = areaData.Width;
                            double upLeftX = upLeft.X;
                            double lowLeftY = lowLeft.Y;
                            double upLeftY = upLeft.Y;

                            // The stored rectangle still holds the corners from before the edit;
                            // the move-or-resize test compares against these.
                            Point3d originUpperLeft = area.TableAreaData.m_AreaRec.UpperLeft;
                            double originUpperY = originUpperLeft.Y;
                            double originLowerY = area.TableAreaData.m_AreaRec.LowerLeft.Y;

                            Point3d newRecUpperLeft = upLeft;
                            Point3d newRecLowerRight = areaData.m_AreaRec.LowerRight;

                            Matrix3d displaceMatrix = Matrix3d.Identity;
                            List<TableData> datas = area.TableDatas;
                            if (datas != null && datas.Count > 0)
                            {
                                TableData firstTableData = datas[0];
                                TableData lastTableData = datas[datas.Count - 1];
                                double firstTableUpperInternalY = firstTableData.InternalPosition.Y;
                                double lastTableLowerInternalY = lastTableData.InternalPosition.Y - lastTableData.Height;
                                // When both the top and bottom Y changed, the whole area moved, so
                                // the offset is new upper-left minus old upper-left: old (0, 100)
                                // and new (20, 80) give (20, -20) for every table. Dragging only
                                // one edge leaves one Y unchanged and leads to the clamping
                                // branch.
                                if (originUpperY != upLeftY && originLowerY != lowLeftY)
                                {
                                    displaceMatrix = Matrix3d.Displacement(upLeft - originUpperLeft);
                                }
                                else
                                {
                                    // Clamping keeps the area around its tables. With tables
                                    // spanning Y 90 down to 30, dragging the top to 80 puts it
                                    // back at 90, and dragging the bottom to 40 puts it back at
                                    // 30. The lower-right X is rebuilt as the left edge plus the
                                    // edited width.
                                    if (upLeftY < firstTableUpperInternalY)
                                    {
                                        newRecUpperLeft = new Point3d(upLeftX, firstTableUpperInternalY, 0.0);
                                    }
                                    if (lowLeftY > lastTableLowerInternalY)
                                    {
                                        newRecLowerRight = new Point3d(upLeftX + originWidth, lastTableLowerInternalY, 0.0);
                                    }
                                }
                            }
                            areaData.m_AreaRec = CreateRectangle(newRecUpperLeft, newRecLowerRight);

                            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                            if (bt != null)
                            {
                                BlockTableRecord modelSpace = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                                if (modelSpace != null)
                                {
                                    Point3dCollection verPts = SetVetextPts(areaData.m_AreaRec);
                                    // The erase overrule flag is off only for this one erase,
                                    // because the hatch is replaced by a new one straight after;
                                    // the flag is switched on again at once.
                                    IsHatchEraseOverruleEnabled = false;
                                    hatch.Erase(true);
                                    IsHatchEraseOverruleEnabled = true;
                                    // AppendTableAreaToDB creates the replacement hatch from the
                                    // rectangle's vertices. If it returns a null id, the area data
                                    // keeps the id set above and newHatchId stays null.
                                    ObjectId newAreaId = ISOUIUtils.AppendTableAreaToDB(db, verPts, formatIndex);
                                    if (newAreaId != ObjectId.Null)
                                    {
                                        areaData.m_AreaId = newAreaId;
                                        newHatchId = newAreaId;
                                    }
                                    area.TableAreaData = areaData;
                                    // Ids are fetched before the loop, so each lookup below uses a
                                    // table's old id even after another record's TableId has been
                                    // replaced by its clone's id.
                                    ObjectIdCollection tableIds = GetTableIds(area);
                                    if (tableIds != null && tableIds.Count > 0)
                                    {
                                        foreach (ObjectId id in tableIds)
                                        {
                                            Table newTable = tr.GetObject(id, OpenMode.ForWrite) as Table;
                                            if (newTable == null)
                                            {
                                                continue;
                                            }
                                            Point3d tableLoc = newTable.Position;
                                            Point3d tableNewLoc = Point3d.Origin;
                                            // The identity matrix marks a resize: the table keeps
                                            // its Y and moves to the area's left edge. Otherwise
                                            // it gets the same offset as the area.
                                            if (displaceMatrix == Matrix3d.Identity)
                                            {
                                                tableNewLoc = new Point3d(upLeftX, tableLoc.Y, tableLoc.Z);
                                            }
                                            else
                                            {
                                                tableNewLoc = tableLoc.TransformBy(displaceMatrix);
                                            }
                                            // A computed position exactly at the origin is not
                                            // applied, and the table stays where it was.
                                            if (tableNewLoc != Point3d.Origin)
                                            {
                                                newTable.Position = tableNewLoc;
                                            }
                                            newTable.Width = originWidth;

                                            ///Update TableArea
                                            Table newBlockRef = newTable.Clone() as Table;
                                            // Each table is replaced by a clone appended to model
                                            // space, given an extension dictionary with the area's
                                            // format index, and recorded in its TableData in place
                                            // of the original. The original is then erased with
                                            // the block reference erase overrule flag off.
                                            ObjectId newBlockId = ObjectId.Null;
                                            if (newBlockRef != null)
                                            {
                                                newBlockId = modelSpace.AppendEntity(newBlockRef);
                                                tr.AddNewlyCreatedDBObject(newBlockRef, true);
                                                ISOUIUtils.CreateExtensionDictionary(newBlockRef, formatIndex, tr);
                                                TableData tableNewInfo = ISOUIUtils.GetTableDataFromId(id, area);
                                                tableNewInfo.Position = newBlockRef.Position;
                                                tableNewInfo.TableId = newBlockId;
                                                IsBlockReferenceEraseOverruleEnabled = false;
                                                newTable.Erase(true);
                                                IsBlockReferenceEraseOverruleEnabled = true;
                                            }
                                        }
                                    }
                                    // Called after every record holds the new hatch and table ids,
                                    // so the area's xdata is refreshed from the updated state.
                                    ISOUIUtils.UpdateXDataOfTableArea(area);
                                }
                            }
                        }
                        // This call sits outside the hatch check, so the records are re-sequenced
                        // even when the id did not open as a Hatch.
                        UpdateTableSequenceInTableDatas(area);
                        tr.Commit();
                    }
                    catch
                    {
                        tr.Abort();
                    }
                }
            }
            db.DisableUndoRecording(false);
            // After the lock is released, the new hatch is selected for the user. When
            // IsUpdatingTables is set, selection is skipped and the flag is reset, so the flag
            // suppresses selection for one call only.
            if (IsUpdatingTables == false)
                AddObjectToSelectionSet(newHatchId, doc);
            else
                IsUpdatingTables = false;
        }

        /// <summary>
        /// Reacts to an edit of one tracked table. A move is accepted only vertically and only
        /// while the table stays inside its area. A width change is reverted to the area width. A
        /// height change shifts the neighbouring tables in the flow direction, and when the stack
        /// no longer fits, the area hatch is rebuilt taller and every table is re-created as a
        /// clone. A changed position takes priority, so size changes are not examined in the same
        /// call. Afterwards the area drawing is refreshed when ISOAREAVISIBILITY is below 1.
        /// </summary>
        public static void UpdateWhenTableIsModified(ObjectId oldTableId)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            Database db = doc.Database;
            db.DisableUndoRecording(true);
            using (DocumentLock docLock = doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        Table newTable = tr.GetObject(oldTableId, OpenMode.ForWrite) as Table;
                        if (newTable != null)
                        {
                            int tableIndex;
                            TableArea refTableArea = null;
                            TableData refInfo = ISOUIUtils.GetTableDataFromId(oldTableId, out tableIndex, out refTableArea);
                            // A table not found in any area is left alone. Undo recording is
                            // switched back on here because this return skips the end of the
                            // method, including the visibility refresh. Leaving the using blocks
                            // disposes the uncommitted transaction and releases the lock.
                            if (tableIndex == -1)
                            {
                                db.DisableUndoRecording(false);
                                return;
                            }
                            AreaData areaData = refTableArea.TableAreaData;
                            double areaLowerInternalY = areaData.m_AreaRec.LowerLeft.Y;

                            TableDirection direction = GetTableDirection(newTable.FlowDirection);

                            int formatIndex = refTableArea.index;

                            #region Prepare Some Datas
                            Point3d newTableLoc = newTable.Position;
                            Point3d newTableUpperLeft = GetTableUpperLeftPoint(newTable);
                            double newTableWidth = newTable.Width;
                            double newTableHeight = newTable.Height;
                            // The lower Y is the upper-left Y minus the current height, e.g. 60 -
                            // 15 = 45. It is used to check the table's bottom against the area's
                            // bottom.
                            double newTableLowerY = newTableUpperLeft.Y - newTableHeight;
                            Point3d oldTableLoc = refInfo.Position;
                            Point3d oldTableInternalPosition = refInfo.InternalPosition;
                            double oldAreaWidth = areaData.Width;
                            double oldTableHeight = refInfo.Height;
                            #endregion Prepare Some Datas
                            #region 1) Position Modified
                            // The edited position is compared with the stored Position, not with
                            // InternalPosition.
                            if (newTableLoc != oldTableLoc)/// Reposition
                            {
                                // The move is rejected when the new position falls outside the
                                // area rectangle or the table's bottom would go below the area's
                                // bottom. For example, with the area bottom at 10, a table of
                                // height 15 whose top is dropped at Y 20 would end at 5, so it
                                // snaps back.
                                if (!ISOUIUtils.IsPointInRectangle(newTableLoc, refTableArea.TableAreaData.m_AreaRec) ||
                                    newTableLowerY < areaLowerInternalY)///Return To Old Position
                                {
                                    newTable.Position = oldTableLoc;
                                }
                                else ///OK In Rectangle
                                {
                                    // An accepted move keeps the old X and takes only the new Y,
                                    // so the tables stay in one column. The stored Position is
                                    // updated before re-sequencing so the new Y is used.
                                    Point3d tempPos = new Point3d(oldTableLoc.X, newTableLoc.Y, 0.0);
                                    newTable.Position = tempPos;
                                    refInfo.Position = tempPos;
                                    ISOUIUtils.UpdateTableSequenceInTableDatas(refTableArea);
                                }
                            }
                            #endregion 1) Position Modified
                            #region 2) Width Or Height Modification
                            else if (newTableHeight != oldTableHeight || newTableWidth != oldAreaWidth)
                            {
                                // Table width is tied to the area width, so any width edit is
                                // reverted.
                                if (newTableWidth != oldAreaWidth)
                                {
                                    newTable.Width = oldAreaWidth;
                                }
                                if (newTableHeight != oldTableHeight)
                                {
                                    // For Under flow the edited table's top stays put, so only the
                                    // tables after it shift, by oldHeight - newHeight: growing
                                    // from 20 to 25 gives (0, -5, 0), moving each later table down
                                    // 5. Only the stored positions change here; the entities are
                                    // moved further down.
                                    refInfo.Height = newTable.Height;
                                    List<TableData> datas = refTableArea.TableDatas;
                                    if (direction == TableDirection.Under)
                                    {
                                        Point3d newPoint = new Point3d(oldTableInternalPosition.X, oldTableInternalPosition.Y - oldTableHeight, 0.0);
                                        Matrix3d displaceMatrix = Matrix3d.Displacement(new Point3d(oldTableInternalPosition.X, oldTableInternalPosition.Y - newTableHeight, 0.0) - newPoint);

                                        int tableCount = datas.Count;
                                        ///Modify All The Table Positions Under This Table
                                        for (int tableIndex1 = tableIndex + 1; tableIndex1 < datas.Count; tableIndex1++)
                                        {
                                            Point3d tableInternalPos = datas[tableIndex1].Position;
                                            Point3d resInternalPos = tableInternalPos.TransformBy(displaceMatrix);
                                            datas[tableIndex1].Position = resInternalPos;
                                        }
                                    }
                                    else
                                    {
                                        // For the other flow, the tables before it in the list are
                                        // shifted by the offset between the table's new upper-left
                                        // corner and its stored internal position, X included. For
                                        // example, an upper-left moving from Y 50 to 55 gives (0,
                                        // 5, 0).
                                        Matrix3d displaceMatrix = Matrix3d.Displacement(newTableUpperLeft - oldTableInternalPosition);

                                        int tableCount = datas.Count;
                                        ///Modify All The Table Under position
                                        for (int tableIndex1 = 0; tableIndex1 < tableIndex; tableIndex1++)
                                        {
                                            Point3d tableInternalPos = datas[tableIndex1].Position;
                                            Point3d resInternalPos = tableInternalPos.TransformBy(displaceMatrix);
                                            datas[tableIndex1].Position = resInternalPos;
                                        }
                                    }

                                    // The area only grows. When the recomputed stack height
                                    // exceeds the area's height, the hatch is rebuilt; otherwise
                                    // the area keeps its size and only the tables are moved.
                                    double newSummaryHeight = GetSummaryHeightOfTables(refTableArea, direction);
                                    if (newSummaryHeight > areaData.Height)///Update The Whole Table Area
                                    {
                                        Hatch hatch = tr.GetObject(areaData.m_AreaId, OpenMode.ForWrite) as Hatch;
                                        if (hatch != null)
                                        {
                                            IsHatchEraseOverruleEnabled = false;
                                            hatch.Erase(true);
                                            IsHatchEraseOverruleEnabled = true;
                                            Rectangle3d newRec;
                                            // Under flow keeps the area's top edge and extends it
                                            // down: upper-left (0, 100), width 50 and a summary
                                            // height of 80 give lower-right (50, 20). The other
                                            // flow keeps the lower-right corner and extends up by
                                            // the same height.
                                            if (direction == TableDirection.Under)
                                            {
                                                Point3d leftUpper = areaData.m_AreaRec.UpperLeft;
                                                Point3d rightLower = new Point3d(leftUpper.X + oldAreaWidth, leftUpper.Y - newSummaryHeight, leftUpper.Z);
                                                newRec = CreateRectangle(leftUpper, rightLower);
                                            }
                                            else
                                            {
                                                Point3d lowerRight = areaData.m_AreaRec.LowerRight;
                                                newRec = CreateRectangle(
                                                    new Point3d(lowerRight.X - oldAreaWidth, lowerRight.Y + newSummaryHeight, lowerRight.Z),
                                                    lowerRight);
                                            }
                                            Point3dCollection verPts = SetVetextPts(newRec);
                                            ObjectId newAreaId = AppendTableAreaToDB(db, verPts, formatIndex);
                                            if (newAreaId != ObjectId.Null)
                                            {
                                                areaData.m_AreaId = newAreaId;
                                            }

                                            areaData.m_AreaRec = newRec;
                                            refTableArea.TableAreaData = areaData;
                                            ObjectIdCollection tableIds = GetTableIds(refTableArea);
                                            if (tableIds != null && tableIds.Count > 0)
                                            {
                                                foreach (ObjectId id in tableIds)
                                                {
                                                    Table tempTable = tr.GetObject(id, OpenMode.ForWrite) as Table;
                                                    // Each table is placed at its stored position and
                                                    // then replaced by a clone, as in the area update.
                                                    // Here the original is erased before its clone is
                                                    // appended.
                                                    Point3d newPos = GetTablePositionFromId(id, datas);
                                                    tempTable.Position = newPos;

                                                    ///Update TableArea
                                                    Table temp = tempTable.Clone() as Table;
                                                    ObjectId newTableId = ObjectId.Null;
                                                    if (temp != null)
                                                    {
                                                        IsBlockReferenceEraseOverruleEnabled = false;
                                                        tempTable.Erase(true);
                                                        IsBlockReferenceEraseOverruleEnabled = true;
                                                        BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForWrite, false) as BlockTable;
                                                        if (bt != null)
                                                        {
                                                            newTableId = (tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord).AppendEntity(temp);
                                                            tr.AddNewlyCreatedDBObject(temp, true);
                                                            ISOUIUtils.CreateExtensionDictionary(temp, formatIndex, tr);
                                                            TableData tableInfo = ISOUIUtils.GetTableDataFromId(id, refTableArea);
                                                            tableInfo.Position = temp.Position;
                                                            tableInfo.TableId = newTableId;
                                                        }
                                                    }
                                                }
                                            }
                                            // Called after every record of the area holds its
                                            // clone's id, so the xdata reflects the replaced
                                            // tables and the new hatch.
                                            ISOUIUtils.UpdateXDataOfTableArea(refTableArea);
                                        }
                                    }
                                    else///Just Update All Of The Tables
                                    {
                                        /////Modify All The Table Positions Under/Near Top This Table
                                        if (direction == TableDirection.Under)
                                        {
                                            // Without a rebuild, only the tables whose stored
                                            // positions were shifted are moved: those after the
                                            // edited one for Under flow, and those before it
                                            // otherwise.
                                            for (int tableIndex1 = tableIndex + 1; tableIndex1 < datas.Count; tableIndex1++)
                                            {
                                                TableData info = datas[tableIndex1];
                                                Table refTable = tr.GetObject(info.TableId, OpenMode.ForWrite) as Table;
                                                if (refTable != null)
                                                {
                                                    refTable.Position = info.Position;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            for (int tableIndex1 = 0; tableIndex1 < tableIndex; tableIndex1++)
                                            {
                                                TableData info = datas[tableIndex1];
                                                Table refTable = tr.GetObject(info.TableId, OpenMode.ForWrite) as Table;
                                                if (refTable != null)
                                                {
                                                    refTable.Position = info.Position;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion 2) Width Or Height Modification
                        }
                        tr.Commit();
                    }
                    catch
                    {
                        tr.Abort();
                    }
                }
            }
            // After the transaction, the area drawing is updated when the ISOAREAVISIBILITY system
            // variable, read as a short, is below 1.
            if ((short)Application.UIBindings.SystemVariables["ISOAREAVISIBILITY"].Value < 1)
            {
                ISOUIUtils.UpdateDrawAreaWithVisibility(false);
            }
            db.DisableUndoRecording(false);
        }

        #endregion
        #endregion API Methods
        #endregion Tables
    }
}
