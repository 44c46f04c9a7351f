/*
 * Two ObjectOverrules keep the shared state in Commands in step with the erasing and unerasing of
 * drawing objects (Erase called with erasing false brings an object back). Both accept every
 * object in IsApplicable and tell objects apart only by comparing ids with what Commands holds. On
 * erase they take the matching draw area, no-draw area, table area, north arrow or table out of
 * Commands and keep it in a private field. On an unerase with the same id they put it back. Each
 * overrule is skipped when its ISOUIUtils flag is off, and base.Erase runs after the bookkeeping
 * in every case.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// Tracks area entities: the draw area, no-draw areas and table areas.
    /// </summary>
    public class IsoHatchOverrule : ObjectOverrule
    {
        /// <summary>
        /// Erased areas kept for a possible unerase, one list per kind; an entry leaves its list
        /// once it is restored.
        /// </summary>
        private List<AreaData> lastDeletedDrawArea = new List<AreaData>();
        private List<AreaData> deletedNoDrawAreas = new List<AreaData>();
        private List<AreaData> lastDeletedTableArea = new List<AreaData>();
        public override bool IsApplicable(RXObject overruledSubject)
        {
            return true;
        }

        public override void Erase(DBObject dbObject, bool erasing)
        {
            if (!ISOUIUtils.IsHatchEraseOverruleEnabled)
            {
                base.Erase(dbObject, erasing);
                return;
            }

            var id = ((Autodesk.AutoCAD.GraphicsInterface.Drawable)dbObject).Id;

            // When erasing is false the object is coming back. The stashes are searched in this
            // order: draw area, table area, then no-draw area. The first match wins.
            if (!erasing)
            {
                if (id != ObjectId.Null)
                {
                    AreaData area;

                    if (IsUnDeletingArea(id, lastDeletedDrawArea, out area))
                    {
                        Commands.DrawArea = area;
                        Commands.m_doesDrawAreaExist = true;
                        Commands.NotifyRibbon(true);
                        lastDeletedDrawArea.Remove(area);
                    }
                    else if (IsUnDeletingArea(id, lastDeletedTableArea, out area))
                    {
                        TableArea tableArea = new TableArea();
                        tableArea.TableAreaData = area;
                        Commands.TableAreas.Add(tableArea);
                        lastDeletedTableArea.Remove(area);
                    }
                    else
                    {
                        // Null when no no-draw area is stashed; entries with a null id are never
                        // collected.
                        var ids = GetErasedNoDrawAreaIds(deletedNoDrawAreas);

                        if (ids != null)
                        {
                            if (ids.Count > 0)
                            {
                                if (ids.Contains(id))
                                {
                                    AreaData areaData = GetErasedNodrawAreaFromId(id, deletedNoDrawAreas);
                                    // ids.Contains has already confirmed the entry exists; the
                                    // null-id check only keeps an empty AreaData out of Commands.
                                    if (areaData.m_AreaId != ObjectId.Null)
                                    {
                                        Commands.NoDrawAreas.Add(areaData);
                                    }

                                    deletedNoDrawAreas.Remove(areaData);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (id != ObjectId.Null)
                {
                    // The current draw area is stashed before Commands.DrawArea is replaced with
                    // an empty AreaData, because the replacement would lose its data. The ribbon
                    // is then told the area is gone and table updating is switched on.
                    if (id == Commands.DrawArea.m_AreaId)
                    {
                        ISOUIUtils.DeleteExistedDrawArea(true);
                        lastDeletedDrawArea.Add(Commands.DrawArea);
                        Commands.DrawArea = new AreaData();
                        Commands.m_doesDrawAreaExist = false;
                        Commands.NotifyRibbon(false);
                        ISOUIUtils.IsUpdatingTables = true;
                    }
                    else
                    {
                        AreaData nodrawArea;

                        if (IsDeletingNoDrawArea(id, out nodrawArea))
                        {
                            AreaData nodrawData = nodrawArea;
                            Commands.NoDrawAreas.Remove(nodrawArea);
                            deletedNoDrawAreas.Add(nodrawData);
                        }
                        else if (ISOUIUtils.GetAllTableAreaIds().Contains(id))
                        {
                            TableArea table = ISOUIUtils.GetTableAreaFromId(id);

                            if (table != null)
                            {
                                ISOUIUtils.DeleteAllTables(true, table);
                                Commands.TableAreas.Remove(table);
                                lastDeletedTableArea.Add(table.TableAreaData);
                            }
                        }
                    }
                }
            }

            base.Erase(dbObject, erasing);
        }

        /// <summary>
        /// Finds the entry in Commands.NoDrawAreas with this id. When none matches, the out value
        /// is a new AreaData and the method returns false.
        /// </summary>
        private bool IsDeletingNoDrawArea(ObjectId id, out AreaData nodrawArea)
        {
            nodrawArea = new AreaData();

            if (Commands.NoDrawAreas != null && Commands.NoDrawAreas.Count > 0)
            {
                foreach (AreaData nodraw in Commands.NoDrawAreas)
                {
                    if (id == nodraw.m_AreaId)
                    {
                        nodrawArea = nodraw;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same lookup over a stash list; the first entry with the id wins.
        /// </summary>
        private bool IsUnDeletingArea(ObjectId id, List<AreaData> datas, out AreaData area)
        {
            area = new AreaData();

            if (datas != null && datas.Count > 0)
            {
                foreach (AreaData data in datas)
                {
                    if (id == data.m_AreaId)
                    {
                        area = data;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the non-null ids of the stashed entries, or returns null when the list is null
        /// or empty.
        /// </summary>
        private ObjectIdCollection GetErasedNoDrawAreaIds(List<AreaData> datas)
        {
            ObjectIdCollection ids = new ObjectIdCollection();

            if (datas == null || datas.Count <= 0)
            {
                return null;
            }

            foreach (AreaData data in datas)
            {
                if (data.m_AreaId != ObjectId.Null)
                {
                    ids.Add(data.m_AreaId);
                }
            }

            return ids;
        }

        /// <summary>
        /// Returns a new AreaData when no entry has the id.
        /// </summary>
        private AreaData GetErasedNodrawAreaFromId(ObjectId id, List<AreaData> datas)
        {
            foreach (AreaData data in datas)
            {
                if (data.m_AreaId == id)
                {
                    return data;
                }
            }

            return new AreaData();
        }
    }

    /// <summary>
    /// Tracks block references: the north arrow and individual tables inside table areas.
    /// </summary>
    public class IsoBlockRefereceEraseOverrule : ObjectOverrule
    {
        /// <summary>
        /// Only the most recently erased north arrow is kept; a second erase overwrites it.
        /// </summary>
        private NorthArrowData lastDeletedNAData = new NorthArrowData();
        /// <summary>
        /// Erased tables, each stored with the area and position needed to reinsert it.
        /// </summary>
        private List<EraseTableData> erasedTableDatas = new List<EraseTableData>();
        public override bool IsApplicable(RXObject overruledSubject)
        {
            return true;
        }

        public override void Erase(DBObject dbObject, bool erasing)
        {
            if (!ISOUIUtils.IsBlockReferenceEraseOverruleEnabled)
            {
                base.Erase(dbObject, erasing);
                return;
            }

            var id = ((Autodesk.AutoCAD.GraphicsInterface.Drawable)dbObject).Id;

            if (!erasing)
            {
                if (id != ObjectId.Null)
                {
                    if (id == lastDeletedNAData.NorthArrowId)
                    {
                        Commands.NAData = lastDeletedNAData;
                        Commands.m_doesNorthArrowExist = true;
                    }
                    else if (erasedTableDatas.Count > 0)
                    {
                        ObjectIdCollection ids = GetErasedTableIds(erasedTableDatas);

                        if (ids != null && ids.Count > 0)
                        {
                            if (ids.Contains(id))
                            {
                                // The table goes back into its saved area at its saved index, so
                                // with tables [A, B, C] an erased B at index 1 returns between A
                                // and C. The area in Commands with the same area id is then
                                // replaced by the saved instance, which ends up at the end of
                                // TableAreas.
                                EraseTableData erasedData = GetErasedDataFromId(id, erasedTableDatas);
                                erasedData.tableArea.TableDatas.Insert(erasedData.Index, erasedData.TableData);
                                ISOUIUtils.UpdateTablesAndArea(erasedData, false);

                                TableArea toBeReplaced = ISOUIUtils.GetTableAreaFromId(erasedData.tableArea.TableAreaData.m_AreaId);
                                if (toBeReplaced != null)
                                {
                                    Commands.TableAreas.Remove(toBeReplaced);
                                    Commands.TableAreas.Add(erasedData.tableArea);
                                }

                                erasedTableDatas.Remove(erasedData);
                                ISOUIUtils.UpdateXDataOfTableArea(erasedData.tableArea);
                                ISOUIUtils.OnTableAdded(erasedData.TableData.TableType);
                            }
                        }
                    }
                }
            }
            else
            {
                if (id != ObjectId.Null)
                {
                    if (id == Commands.NAData.NorthArrowId)
                    {
                        lastDeletedNAData = Commands.NAData;
                        Commands.NAData = new NorthArrowData();
                        Commands.m_doesNorthArrowExist = false;
                    }
                    else
                    {
                        TableData tableData;
                        int index;
                        TableArea tableArea = null;

                        // Everything tied to the table's place is captured before it is removed:
                        // its index, and the position of the next table unless it was the last.
                        // With [A, B, C] and B erased, Index is 1 and NextTablePosition is C's
                        // position. UpdateTablesAndArea runs while B is still in the list.
                        if (IsDeletingTable(id, out tableData, out index, out tableArea))
                        {
                            EraseTableData erasedData;
                            erasedData = new EraseTableData();
                            erasedData.TableData = new TableData(tableData);
                            erasedData.Index = index;
                            erasedData.tableArea = tableArea;
                            if (index != tableArea.TableDatas.Count - 1)
                            {
                                erasedData.NextTablePosition = tableArea.TableDatas[index + 1].Position;
                            }
                            ISOUIUtils.UpdateTablesAndArea(erasedData, true);
                            tableArea.TableDatas.Remove(tableData);
                            erasedTableDatas.Add(erasedData);

                            ISOUIUtils.UpdateXDataOfTableArea(tableArea);
                            ISOUIUtils.OnTableDeleted(tableData.TableType);
                        }
                    }
                }
            }

            base.Erase(dbObject, erasing);
        }

        /// <summary>
        /// Reports a match when GetTableDataFromId returns an index of 0 or more; the owning area
        /// comes from the same call.
        /// </summary>
        private bool IsDeletingTable(ObjectId id, out TableData tableData, out int index, out TableArea tableArea)
        {
            index = -1;
            tableData = new TableData();
            tableArea = null;
            tableData = ISOUIUtils.GetTableDataFromId(id, out index, out tableArea);
            if (index > -1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ids of the stashed tables, skipping null ones; returns null for a null or empty list.
        /// </summary>
        private ObjectIdCollection GetErasedTableIds(List<EraseTableData> datas)
        {
            ObjectIdCollection ids = new ObjectIdCollection();

            if (datas == null || datas.Count <= 0)
            {
                return null;
            }

            foreach (EraseTableData data in datas)
            {
                if (data.TableData.TableId != ObjectId.Null)
                {
                    ids.Add(data.TableData.TableId);
                }
            }

            return ids;
        }

        /// <summary>
        /// Returns a new EraseTableData when nothing matches; Erase calls this only after the id
        /// was found among the stashed ids.
        /// </summary>
        private EraseTableData GetErasedDataFromId(ObjectId id, List<EraseTableData> datas)
        {
            foreach (EraseTableData data in datas)
            {
                if (data.TableData.TableId == id)
                {
                    return data;
                }
            }

            return new EraseTableData();
        }
    }
}
