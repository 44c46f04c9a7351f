/*
 * Keeps the table areas of an isometric drawing in step with the drawing database and with the
 * shared Commands.TableAreas list. It grows and rebuilds an area's hatch when its tables outgrow
 * it, moves, sorts and regenerates the tables inside each area, and finds areas by hatch id or by
 * index, creating a new area when an index is not found. Database changes run in transactions on
 * the active document, and exceptions raised inside those transactions abort them without being
 * rethrown. It also maps title-block attribute justification to resource strings and back, lists
 * and finds text styles, and reloads the title block's attribute definitions into the shared
 * Commands.AttributeList cache, numbering them with the lowest free id.
 */
using Table = Autodesk.AutoCAD.DatabaseServices.Table;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.DataProvider;
using Autodesk.ProcessPower.PnP3dISOManager;
using Autodesk.ProcessPower.PnP3dIsoUI.Properties;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Exception = System.Exception;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class ISOUIUtils
    {
        #region Methods

        #region TableArea and Tables (UI Only)

        /// <summary>
        /// Rebuilds an area after a table is placed. It reads the area's hatch extents, makes the
        /// rectangle taller if the tables now need more height, replaces the hatch with a new one,
        /// then replaces each table with a clone tagged with the area index. Finally it rewrites
        /// the area's xdata.
        /// </summary>
        public static void UpdateTableAreaWhenPlacingTable(TableArea tableArea, TableDirection tbDirection)
        {
            // A null area or an area with no hatch id yet leaves the drawing untouched; these
            // checks come before undo recording is turned off.
            if (null == tableArea) return;

            ObjectId oldId = tableArea.TableAreaData.m_AreaId;
            if (oldId == ObjectId.Null) return;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == doc) return;

            Database db = doc.Database;
            // Undo recording stays off for the whole rebuild. Because the catch below does not
            // rethrow, the call that turns it back on is still reached when the transaction
            // aborts.
            db.DisableUndoRecording(true);

            using (doc.LockDocument())
            {
                using (Transaction tran = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // The area index is passed both to the new hatch and to each cloned
                        // table's extension dictionary, so the replacement objects stay tied to
                        // the same area.
                        int index = tableArea.index;

                        Hatch hatch = tran.GetObject(oldId, OpenMode.ForWrite) as Hatch;
                        if (null != hatch)
                        {
                            Extents3d extents = hatch.GeometricExtents;

                            AreaData newData = new AreaData();
                            // The starting rectangle is the hatch's current bounding box, and the
                            // area id stays the old hatch id until a new hatch is created.
                            newData.m_AreaRec = CreateRectangle(extents.MaxPoint, extents.MinPoint);
                            newData.m_AreaId = oldId;

                            Point3dCollection points = new Point3dCollection();

                            BlockTable bt = tran.GetObject(db.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                            if (null != bt)
                            {
                                BlockTableRecord btr = tran.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                                if (null != btr)
                                {
                                    // The area only grows: if the tables need the same height or
                                    // less, the rectangle stays at the hatch's current size.
                                    double tableHeight = GetSummaryHeightOfTables(tableArea, tbDirection);
                                    if (tableHeight > newData.Height)
                                    {
                                        //Update the hatch rectangle.
                                        Point3d upperLeft = newData.m_AreaRec.UpperLeft;
                                        Point3d lowerRight = newData.m_AreaRec.LowerRight;
                                        double newWidth = newData.Width;

                                        Rectangle3d newRec;
                                        // DownLeft keeps the upper-left corner fixed and extends
                                        // downward. For example, an upper-left of (0,100), a width
                                        // of 50 and a table height of 80 give a lower-right of
                                        // (50,20).
                                        if (tbDirection == TableDirection.DownLeft)
                                        {
                                            Point3d origin = new Point3d(upperLeft.X + newWidth, upperLeft.Y - tableHeight, upperLeft.Z);
                                            newRec = CreateRectangle(upperLeft, origin);
                                        }
                                        else
                                        {
                                            // Other directions keep the lower-right corner fixed
                                            // and extend upward. For example, a lower-right of
                                            // (50,0), a width of 50 and a height of 80 give an
                                            // upper-left of (0,80).
                                            Point3d origin = new Point3d(lowerRight.X - newWidth, lowerRight.Y + tableHeight, lowerRight.Z);
                                            newRec = CreateRectangle(origin, lowerRight);
                                        }
                                        newData.m_AreaRec = newRec;
                                    }

                                    points = SetVetextPts(newData.m_AreaRec);

                                    // The shared hatch-erase overrule flag is off only while this
                                    // hatch is erased, and it is switched back on right after the
                                    // erase.
                                    IsHatchEraseOverruleEnabled = false;
                                    hatch.Erase(true);
                                    IsHatchEraseOverruleEnabled = true;

                                    // If no new hatch id comes back, the area keeps the old, now
                                    // erased, hatch id.
                                    ObjectId newHatchId = AppendTableAreaToDB(db, points, index);
                                    if (newHatchId != ObjectId.Null)
                                    {
                                        newData.m_AreaId = newHatchId;
                                    }

                                    tableArea.TableAreaData = newData;

                                    //Then the next step is to copy each table to keep the Xdata and layout attributes.
                                    ObjectIdCollection tableIds = GetTableIds(tableArea);
                                    if (null != tableIds && tableIds.Count > 0)
                                    {
                                        foreach (ObjectId id in tableIds)
                                        {
                                            Table oldTable = tran.GetObject(id, OpenMode.ForWrite) as Table;
                                            if (null == oldTable) continue;

                                            //Make clone one.
                                            Table newTable = oldTable.Clone() as Table;
                                            ObjectId newId = ObjectId.Null;

                                            if (null != newTable)
                                            {
                                                newId = btr.AppendEntity(newTable);
                                                tran.AddNewlyCreatedDBObject(newTable, true);

                                                CreateExtensionDictionary(newTable, index, tran);
                                                GetTableDataFromId(id, tableArea).TableId = newId;

                                                //Erase the old table.
                                                IsBlockReferenceEraseOverruleEnabled = false;
                                                oldTable.Erase(true);
                                                IsBlockReferenceEraseOverruleEnabled = true;
                                            }
                                        }
                                    }

                                    // The xdata is written after the hatch id and table ids have
                                    // been replaced, so it records the new objects.
                                    UpdateXDataOfTableArea(tableArea);
                                }
                            }
                        }

                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        tran.Abort();
                    }
                }
            }
            db.DisableUndoRecording(false);
        }

        /// <summary>
        /// Works out a table's top-left corner from its insertion point and flow direction. For
        /// DownRight, the position is on the bottom edge, so the table height is added to Y; for
        /// DownLeft, the position itself is returned. Any other direction gives the origin.
        /// </summary>
        private static Point3d GetTableUpperLeftPoint(Table table)
        {
            Point3d upperLeft = Point3d.Origin;

            Point3d pos = table.Position;

            TableDirection dir = GetTableDirection(table.FlowDirection);
            if (TableDirection.DownRight == dir)
            {
                upperLeft = new Point3d(pos.X, pos.Y + table.Height, pos.Z);
            }
            else if (TableDirection.DownLeft == dir)
            {
                upperLeft = pos;
            }

            return upperLeft;
        }

        public static void UpdateTableSequenceInTableDatas(TableArea tbArea)
        {
            // Sorts the area's own TableDatas list in place.
            UpdateTableSequenceInTableDatas(tbArea.TableDatas);
        }

        /// <summary>
        /// Bubble-sorts the list in place so that the highest InternalPosition.Y comes first. Only
        /// a strict less-than causes a swap, so tables at equal Y keep their order. The loop stops
        /// after a pass with no swaps. For example, Y values 10, 30, 20 become 30, 20, 10 after one
        /// pass, and the second pass makes no swap and ends the loop.
        /// </summary>
        public static void UpdateTableSequenceInTableDatas(List<TableData> datas)
        {
            if (null == datas || datas.Count <= 0) return;

            int i, j;
            bool isSorted = false;
            TableData swapData = null;
            // Each pass j pushes the lowest remaining entry to the end, so the inner loop can skip
            // the last j slots, which are already sorted.
            for (j = 1; j < datas.Count && !isSorted; j++)
            {
                isSorted = true;
                for (i = 0; i < datas.Count - j; i++)
                {
                    // Sort it in descending mode.
                    if (datas[i].InternalPosition.Y < datas[i + 1].InternalPosition.Y)
                    {
                        isSorted = false;
                        swapData = datas[i]; datas[i] = datas[i + 1]; datas[i + 1] = swapData;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the stored position of the first TableData whose id matches. A null id, an empty
        /// list or no match returns the origin.
        /// </summary>
        private static Point3d GetTablePositionFromId(ObjectId tableId, List<TableData> datas)
        {
            if (tableId == ObjectId.Null || null == datas || datas.Count <= 0)
            {
                return Point3d.Origin;
            }

            foreach (TableData data in datas)
            {
                if (data.TableId == tableId)
                {
                    return data.Position;
                }
            }

            return Point3d.Origin;
        }

        /// <summary>
        /// Moves every table after the given index by one displacement. When erasing, the later
        /// tables move from the next table's position back to the removed table's position.
        /// Otherwise they move the other way, making room at that index. Both the cached TableData
        /// positions and the drawing tables are updated.
        /// </summary>
        public static void UpdateTablesAndArea(EraseTableData data, bool erasing)
        {
            List<TableData> datas = data.tableArea.TableDatas;
            if (null == datas || datas.Count <= 0) return;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == doc) return;

            int index = data.Index;
            // When the index is the last table, no table follows it, so nothing moves.
            if (index == datas.Count - 1) return;

            using (Transaction tran = doc.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    Point3d oldPos, newPos;
                    if (erasing)
                    {
                        newPos = data.TableData.Position;
                        oldPos = data.NextTablePosition;
                    }
                    else
                    {
                        newPos = data.NextTablePosition;
                        oldPos = data.TableData.Position;
                    }
                    // Example when erasing: the removed table is at (0,100) and the next one is at
                    // (0,60). The displacement is (0,40), so a table at (0,60) moves to (0,100)
                    // and one at (0,20) moves to (0,60).
                    Matrix3d mat = Matrix3d.Displacement(newPos - oldPos);
                    for (int i = index + 1; i < datas.Count; i++)
                    {
                        Point3d newPoint = datas[i].Position;
                        Point3d finalPoint = newPoint.TransformBy(mat);

                        datas[i].Position = finalPoint;

                        // A missing or non-table object still gets its cached position updated;
                        // only the drawing object is skipped.
                        Table table = tran.GetObject(datas[i].TableId, OpenMode.ForWrite) as Table;
                        if (null != table)
                        {
                            table.Position = finalPoint;
                        }
                    }

                    tran.Commit();
                }
                catch (Exception ex)
                {
                    tran.Abort();
                }
            }
        }

        /// <summary>
        /// Collects the hatch id of each registered area, leaving out areas whose id is null. With
        /// no areas, the result is an empty collection, not null.
        /// </summary>
        public static ObjectIdCollection GetAllTableAreaIds()
        {
            ObjectIdCollection ids = new ObjectIdCollection();

            if (null != Commands.TableAreas && Commands.TableAreas.Count > 0)
            {
                ObjectId id = ObjectId.Null;
                foreach (TableArea tbArea in Commands.TableAreas)
                {
                    id = tbArea.TableAreaData.m_AreaId;
                    if (id != ObjectId.Null)
                    {
                        ids.Add(id);
                    }
                }
            }

            return ids;
        }

        /// <summary>
        /// Returns the first registered area whose hatch id equals the given id, or null if none
        /// matches.
        /// </summary>
        public static TableArea GetTableAreaFromId(ObjectId id)
        {
            TableArea result = null;

            if (null != Commands.TableAreas && Commands.TableAreas.Count > 0)
            {
                foreach (TableArea tbArea in Commands.TableAreas)
                {
                    if (id == tbArea.TableAreaData.m_AreaId)
                    {
                        result = tbArea;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the number of registered areas, or 0 when the list is null or empty. For
        /// example, three areas give 3.
        /// </summary>
        public static int GetTableAreaIndex()
        {
            int result = -1;

            List<TableArea> areas = Commands.TableAreas;
            if (null == areas || areas.Count <= 0)
            {
                result = 0;
            }
            else
            {
                result = areas.Count;
            }

            return result;
        }

        /// <summary>
        /// Get-or-create lookup by area index. An index of -1 returns null. An existing area with
        /// that index is returned as is. Otherwise a new area with that index and an empty
        /// TableDatas list is added to the shared list and returned.
        /// </summary>
        public static TableArea GetTableAreaFromIndex(int index)
        {
            if (-1 == index) return null;

            List<TableArea> areas = Commands.TableAreas;
            if (null != areas && areas.Count > 0)
            {
                foreach (TableArea tbArea in areas)
                {
                    if (tbArea.index == index)
                    {
                        return tbArea;
                    }
                }
            }

            // Sanity check: No TableAreas at all.
            if (null == areas)
            {
                // The new list is stored as the shared list, so the Add below goes through
                // Commands.TableAreas.
                areas = new List<TableArea>();
                Commands.TableAreas = areas;
            }

            TableArea result = new TableArea();
            result.index = index;

            // The list is set up here so callers can add table data to the new area straight away.
            if (result.TableDatas == null)
            {
                result.TableDatas = new System.Collections.Generic.List<TableData>();
            }

            Commands.TableAreas.Add(result);
            return result;
        }

        /// <summary>
        /// Regenerates the tables of every area. Within each area, the tables are grouped by
        /// GetAllTableInfo, and each group is regenerated from its first table's position. The
        /// first table of each later group is moved by the accumulated change in height of the
        /// groups before it.
        /// </summary>
        public static void UpdateTablesFromTemplate(bool forceGenerate=false)
        {
            // The shared flag is set before any of the early returns below.
            IsUpdatingTables = true;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == doc) return;

            Database database = doc.Database;
            if (null == database) return;

            //Firstly get all tables and assemble them.
            List<TableArea> tablesAreas = Commands.TableAreas;
            if (null == tablesAreas || tablesAreas.Count <= 0) return;

            using (doc.LockDocument())
            {
                using (Transaction tran = database.TransactionManager.StartTransaction())
                {
                    try
                    {
                        foreach (TableArea tbArea in tablesAreas)
                        {
                            List<TableData> tableDatas = tbArea.TableDatas;
                            if (null != tableDatas && tableDatas.Count > 0)
                            {
                                // The groups are built from the area's list before the list is
                                // cleared, so these two steps must stay in this order. If no
                                // groups come back, the area's list is still left empty.
                                List<TableInfo> allTableInfoes = GetAllTableInfo(tableDatas);

                                tableDatas.Clear();

                                // The height change is reset for each area, so one area's growth
                                // never moves the tables of another area.
                                double heightDelta = 0.0;

                                if (null == allTableInfoes) continue;

                                //Then add them in new way.
                                allTableInfoes.ForEach(info =>
                                {
                                    List<TableData> datas = info.Tables;
                                    // A group with no tables is skipped; returning from the lambda
                                    // moves on to the next group.
                                    if (null == datas || datas.Count <= 0) return;

                                    //Get and update the position of the table.
                                    TableData upperLeftTableData = datas[0];

                                    // The anchor moves down by the change for DownLeft and up for
                                    // other directions. For example, if earlier groups shrank by
                                    // 10, heightDelta is -10 and a DownLeft anchor at Y=50 moves
                                    // up to Y=60.
                                    if (heightDelta != 0.0)
                                    {
                                        if (TableDirection.DownLeft == upperLeftTableData.Direction)
                                        {
                                            upperLeftTableData.Position = new Point3d(upperLeftTableData.Position.X, upperLeftTableData.Position.Y - heightDelta, upperLeftTableData.Position.Z);
                                        }
                                        else
                                        {
                                            upperLeftTableData.Position = new Point3d(upperLeftTableData.Position.X, upperLeftTableData.Position.Y + heightDelta, upperLeftTableData.Position.Z);
                                        }
                                    }

                                    List<TableData> newTableDatas = new List<TableData>();
                                    // The change in height only builds up when generation
                                    // succeeds; a failed group leaves heightDelta unchanged for
                                    // the groups after it.
                                    if (GenerateTables(database, upperLeftTableData, tbArea, out newTableDatas, forceGenerate))
                                    {
                                        //Calculate newHeight and height for the heightDelta value.
                                        double height = 0.0;
                                        // The old height is the sum of the group's existing table
                                        // heights, and the new height is the sum of the
                                        // regenerated tables' heights.
                                        datas.ForEach(td =>
                                            {
                                                height += td.Height;
                                            });

                                        double newHeight = 0.0;
                                        if (null != newTableDatas)
                                        {
                                            newTableDatas.ForEach(ntd =>
                                            {
                                                newHeight += ntd.Height;
                                            });
                                        }

                                        // Both directions carry the signed change, so shrinking a
                                        // group moves the later groups back. Example: an old height
                                        // of 30 and a new height of 20 adds -10.
                                        if (TableDirection.DownRight == upperLeftTableData.Direction)
                                        {
                                            heightDelta += newHeight - height;
                                        }
                                        else
                                        {
                                            heightDelta += newHeight - height;
                                        }
                                    }
                                });
                            }
                        }

                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        tran.Abort();
                    }
                }
            }
        }

        #endregion

        #region UpdateTable

        /// <summary>
        /// Sends a table-type event to the handler for that type. Types not listed fall to the
        /// default case, which calls nothing.
        /// </summary>
        public static void OnTableAdded(TableType tableType)
        {
            switch (tableType)
            {
                case TableType.BOM:
                    BOM_Added();
                    break;
                case TableType.CutPieceList:
                    CutPieceList_Added();
                    break;
                case TableType.Spool:
                    SpoolList_Added();
                    break;
                case TableType.Weld:
                    WeldList_Added();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does the same dispatch as OnTableAdded, but for deletions.
        /// </summary>
        public static void OnTableDeleted(TableType tableType)
        {
            switch (tableType)
            {
                case TableType.BOM:
                    BOM_Deleted();
                    break;
                case TableType.CutPieceList:
                    CutPieceList_Deleted();
                    break;
                case TableType.Spool:
                    SpoolList_Deleted();
                    break;
                case TableType.Weld:
                    WeldList_Deleted();
                    break;
                default:
                    break;
            }
        }

        static void BOM_Added()
        {
            
        }

        static void CutPieceList_Added()
        {

        }

        static void WeldList_Added()
        {

        }

        static void SpoolList_Added()
        {

        }

        static void BOM_Deleted()
        {

        }

        static void CutPieceList_Deleted()
        {

        }

        static void WeldList_Deleted()
        {

        }

        static void SpoolList_Deleted()
        {

        }

        #endregion UpdateTable (UI Only)

        #region Attributes

        /// <summary>
        /// Returns the three justification names in the order BaseLeft, BaseCenter, BaseRight.
        /// These are the same resource strings that GetAttributeJustify and GetAttachmentPoint map
        /// to and from.
        /// </summary>
        public static StringCollection GetAllAttributeJustifies()
        {
            StringCollection justifies = new StringCollection();
            justifies.Add(Resources.IDS_ISO_JUSTIFY_BASELEFT);
            justifies.Add(Resources.IDS_ISO_JUSTIFY_BASECENTER);
            justifies.Add(Resources.IDS_ISO_JUSTIFY_BASERIGHT);
            return justifies;
        }

        /// <summary>
        /// Only the three Base attachment points have a name; any other attachment point gives an
        /// empty string.
        /// </summary>
        public static string GetAttributeJustify(AttachmentPoint pt)
        {
            string justify = String.Empty;

            switch (pt)
            {
                case AttachmentPoint.BaseLeft:
                    justify = Resources.IDS_ISO_JUSTIFY_BASELEFT;
                    break;
                case AttachmentPoint.BaseCenter:
                    justify = Resources.IDS_ISO_JUSTIFY_BASECENTER;
                    break;
                case AttachmentPoint.BaseRight:
                    justify = Resources.IDS_ISO_JUSTIFY_BASERIGHT;
                    break;
                default:
                    break;
            }

            return justify;
        }

        /// <summary>
        /// Turns a justification name back into an attachment point using an exact, case-sensitive
        /// comparison. A null, empty or unknown name gives BaseLeft, so an attachment point outside
        /// the three round-trips as BaseLeft.
        /// </summary>
        public static AttachmentPoint GetAttachmentPoint(string justify)
        {
            if (String.IsNullOrEmpty(justify))
            {
                return AttachmentPoint.BaseLeft;
            }

            AttachmentPoint ap = AttachmentPoint.BaseLeft;

            if (0 == String.Compare(justify, Resources.IDS_ISO_JUSTIFY_BASELEFT, StringComparison.Ordinal))
            {
                ap = AttachmentPoint.BaseLeft;
            }
            else if (0 == String.Compare(justify, Resources.IDS_ISO_JUSTIFY_BASECENTER, StringComparison.Ordinal))
            {
                ap = AttachmentPoint.BaseCenter;
            }
            else if (0 == String.Compare(justify, Resources.IDS_ISO_JUSTIFY_BASERIGHT, StringComparison.Ordinal))
            {
                ap = AttachmentPoint.BaseRight;
            }

            return ap;
        }

        /// <summary>
        /// Lists the names of the text styles in the active document's style table, in table order,
        /// skipping styles with an empty name. It returns null when there is no document or the
        /// table cannot be read.
        /// </summary>
        public static StringCollection GetAllTextStyles()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == doc) return null;

            StringCollection styles = null;

            Database db = doc.Database;
            if (null != db)
            {
                using (Transaction tran = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        TextStyleTable textStyleTable = tran.GetObject(db.TextStyleTableId, OpenMode.ForRead, false) as TextStyleTable;
                        if (null != textStyleTable)
                        {
                            styles = new StringCollection();

                            foreach (ObjectId styleId in textStyleTable)
                            {
                                TextStyleTableRecord textStyle = tran.GetObject(styleId, OpenMode.ForRead, false) as TextStyleTableRecord;
                                if (null != textStyle && !String.IsNullOrEmpty(textStyle.Name))
                                {
                                    styles.Add(textStyle.Name);
                                }
                            }
                        }

                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        tran.Abort();
                    }
                }
            }

            return styles;
        }

        /// <summary>
        /// Finds the first text style whose name matches while ignoring case. It returns a null id
        /// when there is no document or no match.
        /// </summary>
        public static ObjectId GetTextStyleId(string name)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == doc) return ObjectId.Null;

            ObjectId styleId = ObjectId.Null;

            Database db = doc.Database;
            if (null != db)
            {
                using (Transaction tran = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        TextStyleTable textStyleTable = tran.GetObject(db.TextStyleTableId, OpenMode.ForRead, false) as TextStyleTable;
                        if (null != textStyleTable)
                        {
                            foreach (ObjectId id in textStyleTable)
                            {
                                TextStyleTableRecord textStyle = tran.GetObject(id, OpenMode.ForRead, false) as TextStyleTableRecord;
                                if (null != textStyle && 0 == String.Compare(textStyle.Name, name, StringComparison.OrdinalIgnoreCase))
                                {
                                    styleId = id;
                                    break;
                                }
                            }
                        }

                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        tran.Abort();
                    }
                }
            }

            return styleId;
        }

        /// <summary>
        /// Returns the smallest positive number not already used by a prefixed attribute name. For
        /// example, existing numbers 1, 2 and 4 give 3. An empty cache gives 1.
        /// </summary>
        public static int GenerateAttributeId()
        {
            List<int> existedNums = GetAllNumbers();
            if (null == existedNums || existedNums.Count <= 0)
            {
                return 1;
            }

            // The search starts at 1, so the 0 that GetNumberFromName returns for an unreadable
            // suffix never blocks an id.
            for (int i = 1; i < Int32.MaxValue; i++)
            {
                if (!existedNums.Contains(i))
                {
                    return i;
                }
            }

            return 1;
        }

        /// <summary>
        /// Collects the numbers of cached attributes whose names begin with ISOATRPREFIX; the
        /// prefix check is case-sensitive. It returns null, not an empty list, when the cache is
        /// empty, and GenerateAttributeId handles that case.
        /// </summary>
        private static List<int> GetAllNumbers()
        {
            List<ATRData> datas = Commands.AttributeList;
            if (datas.Count <= 0) return null;

            List<int> existedNums = new List<int>();
            foreach (ATRData data in datas)
            {
                string name = data.Attribute;
                if (name.StartsWith(ISOATRPREFIX, StringComparison.Ordinal))
                {
                    existedNums.Add(GetNumberFromName(name));
                }
            }

            return existedNums;
        }

        /// <summary>
        /// Removes the prefix's length from the front of the name, trims the rest and parses it as
        /// an integer. For example, the prefix followed by " 12" gives 12. A suffix that is not a
        /// number gives 0, because TryParse sets the result to 0 when it fails.
        /// </summary>
        public static int GetNumberFromName(string name)
        {
            name = name.Remove(0, ISOATRPREFIX.Length).Trim();
            int result;
            Int32.TryParse(name, out result);

            return result;
        }

        /// <summary>
        /// Reloads the cache from the active document, and does nothing when no document is open.
        /// </summary>
        public static void ReadAttributesFromDwgToCache()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (null == doc) return;

            ReadAttributesFromDwgToCache(doc.Database);
        }

        /// <summary>
        /// Rebuilds Commands.AttributeList from the attribute definitions in the title block named
        /// by the iso settings. For each definition, the recorded property is used, or failing that
        /// the property derived from its tag. Definitions whose property ends up empty are skipped.
        /// </summary>
        public static void ReadAttributesFromDwgToCache(Database db)
        {
            if (null == db) return;

            SetupAtrsMapping();

            // The cache is cleared before reading, so a failure part way through leaves only the
            // entries added before the failure.
            if (Commands.AttributeList.Count > 0)
            {
                Commands.AttributeList.Clear();
            }

            using (Transaction tran = db.TransactionManager.StartTransaction())
            {
                // The enumerator is declared outside the try so that the finally block can dispose
                // of it on every path, including the early returns.
                BlockTableRecordEnumerator enumerator = null;
                try
                {
                    BlockTable bt = tran.GetObject(db.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                    if (null == bt) return;

                    //Get the title block definition.
                    BlockTableRecord btr = tran.GetObject(bt[PnPIsoSettingsAccess.IsoSettingsInteractor.TitleBlockSymbol],
                                                          OpenMode.ForRead) as BlockTableRecord;
                    if (null == btr) return;

                    //Get the enumerator of the title block.
                    enumerator = btr.GetEnumerator();

                    //Filter off the non attributes.
                    while (enumerator.MoveNext())
                    {
                        Entity entity = tran.GetObject(enumerator.Current, OpenMode.ForRead) as Entity;
                        if (null == entity)
                        {
                            continue;
                        }

                        if (entity is AttributeDefinition )
                        {
                            AttributeDefinition atr = entity as AttributeDefinition;

                            string property = String.Empty;
                            bool hasProperty = HasPropertyRecorded(atr,tran,out property);
                            if (!hasProperty)
                            {
                                property = GetAttributeProperty(atr.Tag);
                            }

                            //Only add attribute property or 'Attribute xxx'
                            //if either is empty then skip.
                            if (!String.IsNullOrEmpty(property))
                            {
                                // A property containing a dot becomes a property-bound entry with
                                // a generated id. Otherwise the text is kept as the attribute name
                                // and Property is left empty.
                                if (property.Contains("."))
                                {
                                    // GenerateAttributeId reads the same cache this loop is
                                    // filling, so the order in which entries are added can change
                                    // the numbers it returns.
                                    ATRData data = new ATRData(GenerateAttributeId());
                                    data.Property = property;
                                    data.DisplayName = atr.Tag;
                                    data.Height = atr.Height;
                                    data.Id = enumerator.Current;
                                    data.Position = atr.Position;
                                    data.Justify = atr.Justify;
                                    data.TextStyleId = atr.TextStyleId;
                                    Commands.AttributeList.Add(data);
                                }
                                else
                                {
                                    ATRData data = new ATRData();
                                    data.Attribute = property;
                                    data.Property = string.Empty;
                                    data.DisplayName = atr.Tag;
                                    data.Height = atr.Height;
                                    data.Id = enumerator.Current;
                                    data.Position = atr.Position;
                                    data.Justify = atr.Justify;
                                    data.TextStyleId = atr.TextStyleId;
                                    Commands.AttributeList.Add(data);
                                }
                            }
                        }
                    }

                    tran.Commit();
                }
                catch
                {
                    // Any failure aborts the transaction and is not rethrown.
                    tran.Abort();
                }
                finally
                {
                    if (null != enumerator)
                    {
                        enumerator.Dispose();
                    }
                }
            }
        }

        #endregion Attributes

        #endregion Methods
    }
}
