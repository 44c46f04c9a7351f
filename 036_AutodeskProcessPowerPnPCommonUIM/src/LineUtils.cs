/*
 * Collects the assets attached to a pipeline through data-link relationships, either as drawing
 * object ids or as database row ids, and tests classes against the class hierarchy of the PnP
 * database. Both GetInLineAssetIds overloads query three relationships from the line's side:
 * inline assets, the start asset and the end asset. Start and end assets are dropped when their
 * class is a kind of Equipment, through FilterOutEquipmentIds or IsEquipment, and both of those
 * rest on IsKindOfClass. HasSpecPartProperty applies the same hierarchy test against the PipeLines
 * and InLineAssets classes.
 */
using Autodesk.ProcessPower.DataLinks;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", 
        "SA1300:ElementMustBeginWithUpperCaseLetter", 
        Justification = "pnp style")]
    public class LineUtils
    {
        #region Variables
        // databaselink roles
        private const string RoleAsset = "Asset";              // role name of line asset
        private const string RoleLine = "Line";                // role name of line part
        private const string RoleLineInlineAsset = "LineInlineAsset"; // role name of inline asset
        private const string RoleLineStartAsset = "LineStartAsset";  // role name of line start equipment
        private const string RoleLineEndAsset = "LineEndAsset";   // role name of line end equipment

        /// <summary>
        /// Base class name passed to IsKindOfClass, so any class table that is a kind of it counts
        /// as equipment.
        /// </summary>
        private const string EquipmentTableName = "Equipment";
        #endregion

        #region Private Functions
        /// <summary>
        /// add ids in airLink list to ObjectId list
        /// </summary>
        /// <param name="assetPpIds"></param>
        /// <param name="ids"></param>
        /// <param name="dlMgr"></param>
        private static void AddIdsToList(PpObjectIdArray assetPpIds, 
            ObjectIdCollection ids, 
            DataLinksManager dlMgr)
        {
            if (assetPpIds == null || assetPpIds.Count <= 0 || dlMgr == null)
                return;

            foreach (PpObjectId ppId in assetPpIds)
            {
                // Ids that map to a null or invalid ObjectId are skipped, and an id already in the
                // collection is not added twice, so the three relationship queries in
                // GetInLineAssetIds can overlap without producing duplicates.
                ObjectId objId = dlMgr.MakeAcDbObjectId(ppId);
                if (objId.IsNull == false &&
                    objId.IsValid == true &&
                    ids.Contains(objId) == false)
                    ids.Add(objId);
            }
        }
        #endregion

        #region APIs
        /// <summary>
        /// get all inline asset objectids of given pipeline
        /// </summary>
        /// <param name="dlMgr"></param>
        /// <param name="lineId"></param>
        /// <returns></returns>
        public static ObjectIdCollection GetInLineAssetIds(DataLinksManager dlMgr, ObjectId lineId)
        {
            // Returns null, not an empty collection, for a null or invalid line id or a missing
            // manager.
            if (lineId.IsNull || !lineId.IsValid || dlMgr == null)
                return null;

            PpObjectId ppId = dlMgr.MakeAcPpObjectId(lineId);

            ObjectIdCollection ids = new ObjectIdCollection(); // id collection will be returned

            // Any exception from a query ends collection silently, so the result holds only the
            // ids gathered before the failure, e.g. the inline assets but not the start asset.
            try
            {
                // insline assets
                AddIdsToList(dlMgr.GetRelatedAcPpObjectIds(LineUtils.RoleLineInlineAsset,
                    LineUtils.RoleLine, ppId, LineUtils.RoleAsset),
                    ids,
                    dlMgr);

                // start asset
                PpObjectIdArray linkedIds =
                    dlMgr.GetRelatedAcPpObjectIds(LineUtils.RoleLineStartAsset,
                    LineUtils.RoleLine,
                    ppId, LineUtils.RoleAsset);
                // Equipment ids are removed from the array in place before conversion, so an
                // equipment start asset is not reported with the inline assets.
                FilterOutEquipmentIds(linkedIds, dlMgr);
                AddIdsToList(linkedIds, ids, dlMgr);

                // end asset couldn't be Equipment class
                linkedIds = dlMgr.GetRelatedAcPpObjectIds(LineUtils.RoleLineEndAsset,
                    LineUtils.RoleLine, ppId, LineUtils.RoleAsset);
                FilterOutEquipmentIds(linkedIds, dlMgr);

                AddIdsToList(linkedIds, ids, dlMgr);
            }
            catch
            {
            }

            return ids;
        }

        /// <summary>
        /// get all inline asset rowids of given pipeline
        /// </summary>
        /// <param name="dlMgr"></param>
        /// <param name="lineId"></param>
        /// <returns></returns>
        public static List<int> GetInLineAssetIds(DataLinksManager dlMgr, int lineId)
        {
            // -1 is treated as no row; it and a missing manager both give null instead of a list.
            if (lineId == -1 || dlMgr == null)
                return null;

            List<int> assetRowIds = new List<int>();
            try
            {
                // Inline row ids are added exactly as returned, with no duplicate check and no
                // equipment filter. Only the start and end lists below are filtered.
                LinkedList<int> rowIds = dlMgr.GetRelatedRowIds(LineUtils.RoleLineInlineAsset,
                    LineUtils.RoleLine, lineId, LineUtils.RoleAsset);
                foreach (int id in rowIds)
                {
                    assetRowIds.Add(id);
                }

                rowIds = dlMgr.GetRelatedRowIds(LineUtils.RoleLineStartAsset,
                    LineUtils.RoleLine, lineId, LineUtils.RoleAsset);
                foreach (int id in rowIds)
                {
                    // must not be E class
                    if (!IsEquipment(id, dlMgr))
                        assetRowIds.Add(id);
                }

                rowIds = dlMgr.GetRelatedRowIds(LineUtils.RoleLineEndAsset,
                    LineUtils.RoleLine, lineId, LineUtils.RoleAsset);
                foreach (int id in rowIds)
                {
                    // must not be E class
                    if (!IsEquipment(id, dlMgr))
                        assetRowIds.Add(id);
                }
            }
            catch
            {
            }

            return assetRowIds;
        }

        /// <summary>
        /// filter out all Equipment object ids
        /// </summary>
        /// <param name="assetIds"></param>
        /// <param name="dlMgr"></param>
        private static void FilterOutEquipmentIds(PpObjectIdArray assetIds, DataLinksManager dlMgr)
        {
            // Matches are gathered into a second array and removed afterwards, since removing from
            // assetIds inside the foreach over it would invalidate its enumerator.
            if (assetIds == null || assetIds.Count <= 0 || dlMgr == null)
                return;

            PpObjectIdArray equipments = new PpObjectIdArray();
            foreach (PpObjectId id in assetIds)
            {
                if (LineUtils.IsEquipment(id, dlMgr))
                    equipments.AddLast(id);
            }
            foreach (PpObjectId equId in equipments)
                assetIds.Remove(equId);
        }

        /// <summary>
        /// True only when the object's class name is known and its table is a kind of Equipment. A
        /// null id, a missing manager or an empty class name gives false.
        /// </summary>
        public static bool IsEquipment(PpObjectId ppId, DataLinksManager dlMgr)
        {
            if (ppId.IsNull || dlMgr == null)
                return false;

            string strName = dlMgr.GetObjectClassname(ppId);
            if (string.IsNullOrEmpty(strName))
                return false;
            if (IsKindOfClass(dlMgr, strName, EquipmentTableName))
                return true;

            return false;
        }

        /// <summary>
        /// Row-id form of the check above; -1 is treated as no row and gives false.
        /// </summary>
        public static bool IsEquipment(int rowId, DataLinksManager dlMgr)
        {
            if (rowId == -1 || dlMgr == null)
                return false;

            string strName = dlMgr.GetObjectClassname(rowId);
            if (string.IsNullOrEmpty(strName))
                return false;
            if (IsKindOfClass(dlMgr, strName, EquipmentTableName))
                return true;

            return false;
        }

        /// <summary>
        /// Asks the table named strClassName whether it is a kind of strBaseClassName; the class
        /// name has to name a table in the PnP database.
        /// </summary>
        public static bool IsKindOfClass(DataLinksManager dlMgr, string strClassName, string strBaseClassName)
        {
            if (dlMgr == null)
                return false;
            var db = dlMgr.GetPnPDatabase();
            if (dlMgr == null)
                return false;
            if (db.Tables[strClassName].IsKindOf(strBaseClassName))
                return true;

            return false;
        }

        /// <summary>
        /// True when the class table is a kind of PipeLines or InLineAssets. A null manager or an
        /// empty name gives false.
        /// </summary>
        public static bool HasSpecPartProperty(DataLinksManager dlMgr, string strClassName)
        {
            if (dlMgr == null || string.IsNullOrEmpty(strClassName))
                return false;
            var db = dlMgr.GetPnPDatabase();
            if (dlMgr == null)
                return false;
            var tbl = db.Tables[strClassName];
            if (tbl.IsKindOf("PipeLines") || tbl.IsKindOf("InLineAssets"))
                return true;

            return false;
        }

        /// <summary>
        /// Resolves the row's class name first and then applies the name-based check; -1 gives
        /// false.
        /// </summary>
        public static bool HasSpecPartProperty(DataLinksManager dlMgr, int rowId)
        {
            if (dlMgr == null || rowId == -1)
                return false;
            var strClassName = dlMgr.GetObjectClassname(rowId);
            return HasSpecPartProperty(dlMgr, strClassName);
        }
        #endregion
    }
}
