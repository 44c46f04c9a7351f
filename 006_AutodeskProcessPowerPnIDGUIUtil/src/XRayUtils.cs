/*
 * Colors the line segments and assets of P&ID drawings by the current painter style, and removes
 * those colors again. It records a color and transparency for each object id with
 * PnIdDrawingOverrule, then marks the object's graphics as modified so it redraws. XRayEntities()
 * hooks up events, forgets which documents were painted, loads the style into m_painterStyleInfo
 * and paints the active document. When painting, lines are done first, together with their inline
 * assets, and the remaining assets are done one by one. Data link changes are queued as row ids
 * and repainted on the next Idle event. Document activation either paints a document or strips its
 * colors, depending on painter mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;

using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnIDOverrule;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>
    /// Everything that holds state here is static, so one painter style, one event setup and one
    /// list of painted documents serve every open document in the session.
    /// </summary>
    public class XRayUtils
    {
        public XRayUtils()
        { 
        }

        #region var

        /// <summary>
        /// Keeps AddEvents from subscribing AcadApp_Idle twice; RemoveEvents resets it.
        /// </summary>
        private static bool m_idleEventAdded = false;
        /// <summary>
        /// True while the data link, painter-style and pipe-spec handlers count as attached to the
        /// project. AddEvents or project open sets it; RemoveEvents or project close clears it.
        /// </summary>
        private static bool m_prjEventAdded = false;
        /// <summary>
        /// Covers the document-activated and project open/close handlers. AddEvents attaches them
        /// once, and nothing in this class detaches them.
        /// </summary>
        private static bool m_staticEventAdded=false;
        /// <summary>
        /// Documents already painted. XRayEntities(Document) skips any document in this list, and
        /// DeXRayEntities(Document) only clears documents that are in it.
        /// </summary>
        private static List<Document> m_xRayedDocs = new List<Document>();
        /// <summary>
        /// Row ids from Updated or Deleted data link events, stored without duplicates. The next
        /// Idle event handles them and then empties the list.
        /// </summary>
        private static List<int> m_toBeCheckedEntityRowIds = new List<int>();
        /// <summary>
        /// Snapshot of the current painter style. Null means painting is off: XRayEntities,
        /// XRayEntity and GetPainterColor all return early while it is null.
        /// </summary>
        private static PainterStyleInfo m_painterStyleInfo = null;
        /// <summary>
        /// When set, the next Idle event repaints the active drawing, or only reloads the style if
        /// no document is open, and then resets the flag.
        /// </summary>
        public static bool NeedRepaint = false;

        /// <summary>
        /// Role names for the data link relationship that ties a line to its inline assets;
        /// GetLineId queries it from the asset side.
        /// </summary>
        private const string RoleAsset = "Asset";
        private const string RoleLine = "Line";
        private const string RoleLineInlineAsset = "LineInlineAsset";
        private const string RoleLineStartAsset = "LineStartAsset";
        private const string RoleLineEndAsset = "LineEndAsset";

        /// <summary>
        /// Class names compared case-insensitively in AcadApp_Idle to spot row ids that belong to
        /// line groups.
        /// </summary>
        private const string PipeLineGroupTable = "PipeLineGroup";
        private const string SignalLineGroupTable = "SignalLineGroup";

        //for OffSpecPiping
        private const string RolePipeLineGroup = "PipeLineGroup";
        private const string RoleSignalLineGroup = "SignalLineGroup";
        private const string RolePipeLine = "PipeLine";
        private const string RoleSignalLine = "SignalLine";
        private const string PipeLineGroupRelationshipTable = "PipeLineGroupRelationship";
        private const string SignalLineGroupRelationshipTable = "SignalLineGroupRelationship";
        private const string EquipmentTableName = "Equipment";

        #endregion

        #region get entities

        /// <summary>
        /// Looks up the PnId project again on every access and yields null when the project is
        /// missing or not loaded, so callers must null-check each result.
        /// </summary>
        private static DataLinksManager DLMgr
        {
            get
            {
                Project project = PlantApplication.ProjectPart("PnId");
                if (project == null || !project.Isloaded()) return null;
                return project.DataLinksManager;
            }
        }

        /// <summary>
        /// Returns null for a null or invalid id, or when no project is loaded; otherwise the
        /// lookup is left to LineUtils.
        /// </summary>
        public static ObjectIdCollection GetInLineAssetIds(ObjectId lineId)
        {
            if (lineId.IsNull || !lineId.IsValid)
                return null;
            DataLinksManager dlMgr = DLMgr;
            if (dlMgr == null) return null;
            return LineUtils.GetInLineAssetIds(dlMgr, lineId);
        }

        /// <summary>
        /// Finds the line an asset sits on by following the inline-asset relationship from the
        /// asset's side. Only the first related line is used. ObjectId.Null comes back when there
        /// is no relation or the mapped id is null or invalid.
        /// </summary>
        public static ObjectId GetLineId(ObjectId assetId, DataLinksManager dlMgr)
        {
            if (assetId.IsNull || !assetId.IsValid || dlMgr == null)
                return ObjectId.Null;
            PpObjectId assetPpId = dlMgr.MakeAcPpObjectId(assetId);
            if (assetId.IsNull) return ObjectId.Null;
            PpObjectIdArray lineIds = dlMgr.GetRelatedAcPpObjectIds(RoleLineInlineAsset, RoleAsset, assetPpId, RoleLine);
            if (lineIds == null || lineIds.Count <= 0) return ObjectId.Null;
            PpObjectId lineId = lineIds.First.Value;
            ObjectId idLine = dlMgr.MakeAcDbObjectId(lineId);
            if (idLine.IsNull || !idLine.IsValid) return ObjectId.Null;
            return idLine;
        }

        #endregion

        #region get property

        /// <summary>
        /// Row-id overload; -1 means no row. One property is requested and the first returned value
        /// is the result. Any exception, including one from a null dlMgr, ends as null.
        /// </summary>
        public static string GetProperty(int id, DataLinksManager dlMgr, string strPropertyName)
        {
            if (id==-1)
                return null;

            try
            {
                StringCollection propNames = new StringCollection();
                propNames.Add(strPropertyName);
                StringCollection values = dlMgr.GetProperties(id, propNames, true);
                if (values == null || values.Count <= 0) return null;

                return values[0];  
            }
            catch { }
            return null;
        }


        /// <summary>
        /// ObjectId overload of the same single-property read. It returns null on a null id, a null
        /// manager, no values or any exception.
        /// </summary>
        public static string GetProperty(ObjectId id, DataLinksManager dlMgr, string strPropertyName)
        {
            if (id.IsNull || dlMgr == null) return null;

            try
            {
                StringCollection propNames = new StringCollection();
                propNames.Add(strPropertyName);
                StringCollection values = dlMgr.GetProperties(id, propNames, true);
                if (values == null || values.Count <= 0) return null;

                return values[0];
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the data link class name of the object, or null when the lookup throws.
        /// </summary>
        public static string GetClassName(ObjectId id, DataLinksManager dlMgr)
        {
            if (id.IsNull || dlMgr == null) return null;
            try
            {
                return dlMgr.GetObjectClassname(id);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Checks whether the class table holds a column named strPropertyName. The table belongs
        /// to the entity itself, or to its line group when bIsLineGroupProperty is set. For
        /// example, a line in group row 42 resolves the class of row 42, and that table's columns
        /// are searched.
        /// </summary>
        private static bool HasProperty(ObjectId id, string strPropertyName, bool bIsLineGroupProperty)
        {
            if (id.IsNull || !id.IsValid || string.IsNullOrEmpty(strPropertyName))
                return false;
            DataLinksManager dlMgr = DLMgr;
            if (dlMgr == null) return false;

            string strClassName = null;
            if (bIsLineGroupProperty)
            {
                try
                {
                    // The manager is disposed after use. A group id of -1 means the line is in no
                    // group, so the class name stays null and the result is false.
                    using (LineGroupManager lgMgr = new LineGroupManager())
                    {
                        int groupId = lgMgr.GroupId(id);
                        if (groupId != -1)
                            strClassName = dlMgr.GetObjectClassname(groupId);
                    }
                }
                catch { }
            }
            else
            {
                try
                {
                    strClassName = dlMgr.GetObjectClassname(id);
                }
                catch { }
            }
            if (string.IsNullOrEmpty(strClassName)) return false;

            PnPDatabase pnpDb = dlMgr.GetPnPDatabase();
            if (pnpDb == null) return false;
            // The table is found by class name, so this only works when the class name matches a
            // table name in the PnP database.
            PnPTable table = pnpDb.Tables[strClassName];
            if (table == null) return false;

            if (table.AllColumns.Contains(strPropertyName))
                return true;
            return false;
        }

        /// <summary>
        /// Reads the property value from the line group's row rather than from the entity's own
        /// row. It returns null when the entity has no group or anything throws.
        /// </summary>
        private static string GetLineGroupValue(ObjectId id, string strPropertyName)
        {
            if (id.IsNull || !id.IsValid || string.IsNullOrEmpty(strPropertyName))
                return null;

            try
            {
                int groupId = new LineGroupManager().GroupId(id);
                if (groupId == -1) return null;
                return GetProperty(groupId, DLMgr, strPropertyName);
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region check style

        /// <summary>
        /// init painter style infomation to xray
        /// </summary>
        public static void InitPainterStyleInfo()
        {
            // Cleared first so that any early return below leaves painting disabled rather than
            // keeping a stale style.
            m_painterStyleInfo = null;

            PnIdProject prj = PlantApplication.ProjectPart("PnId") as PnIdProject;
            if (prj == null || !prj.Isloaded())
                return;

            string strPainterStyleName = prj.GetCurrentPainterStyle();
            if (string.IsNullOrEmpty(strPainterStyleName)) return;
            // A style without a color-by property or without color settings leaves
            // m_painterStyleInfo null, so nothing gets painted.
            string strColorByProperty = prj.GetColorByProperty(strPainterStyleName);
            if (string.IsNullOrEmpty(strColorByProperty)) return;

            List<ColorSetting> settings = prj.GetColorSettings(strPainterStyleName, false, false);
            if (settings == null || settings.Count <= 0) return;

            // Stored exactly as the project returns it, without a check.
            string strPropertyTableName = prj.GetPropertyTableName(strPainterStyleName);

            m_painterStyleInfo = new PainterStyleInfo();
            m_painterStyleInfo.PainterStyleName = strPainterStyleName;
            m_painterStyleInfo.ColorByProperty = strColorByProperty;
            m_painterStyleInfo.ColorSettings = settings;
            m_painterStyleInfo.PropertyTableName = strPropertyTableName;
        }

        #endregion

        #region xray

        /// <summary>
        /// Opens the named space read-only and appends the ids of LineSegment and Asset entities to
        /// the given collections. Any exception aborts the transaction but keeps ids already added.
        /// A null collection is replaced by a local one, so the caller sees nothing from that call;
        /// GetEntityIds always passes non-null collections.
        /// </summary>
        private static void AddEntityIds(Database db, ObjectIdCollection lineIds, ObjectIdCollection assetIds, string strSpaceName)
        {
            if (null == db || string.IsNullOrEmpty(strSpaceName))
                return;

            if (lineIds == null)
                lineIds = new ObjectIdCollection();
            if (assetIds == null)
                assetIds = new ObjectIdCollection();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecordEnumerator enumerator = null;
                try
                {
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    if (bt == null)
                    {
                        tr.Abort();
                        return;
                    }
                    // A space name missing from the block table makes the indexer throw, and the
                    // catch below handles that.
                    BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(bt[strSpaceName], OpenMode.ForRead);
                    if (modelSpace == null)
                    {
                        tr.Abort();
                        return;
                    }

                    enumerator = modelSpace.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        ObjectId id = enumerator.Current;
                        Entity entity = tr.GetObject(id, OpenMode.ForRead) as Entity;
                        if (entity != null)
                        {
                            if (entity is LineSegment)
                                lineIds.Add(id);
                            if (entity is Asset)
                                assetIds.Add(id);
                        }
                    }

                    tr.Commit();                    
                }
                catch 
                {
                    tr.Abort();
                }
                finally
                {
                    if (enumerator != null)
                        enumerator.Dispose();
                }
            }
        }

        /// <summary>
        /// Gathers ids from model space and then paper space into the same two collections.
        /// </summary>
        private static void GetEntityIds(Database db, out ObjectIdCollection lineIds, out ObjectIdCollection assetIds) 
        {
            lineIds = new ObjectIdCollection();
            assetIds = new ObjectIdCollection();
            AddEntityIds(db, lineIds, assetIds, BlockTableRecord.ModelSpace);
            AddEntityIds(db, lineIds, assetIds, BlockTableRecord.PaperSpace);
        }

        /// <summary>
        /// Full repaint of the active document. The painted-document list and the overrule colors
        /// are cleared before painting, so stale colors disappear and the document is not skipped.
        /// The style is loaded before XRayEntities(doc) runs, because that method returns at once
        /// when the style is null.
        /// </summary>
        public static void XRayEntities()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null != doc)
            {
                AddEvents();
                m_xRayedDocs.Clear();
                PnIdDrawingOverrule.ClearColorList();

                InitPainterStyleInfo();
                XRayEntities(doc);
            }
        }

        /// <summary>
        /// Skips documents already painted and drawings that are not P&amp;ID drawings. The lock is
        /// held because painting opens entities for write.
        /// </summary>
        public static void XRayEntities(Document currentDoc)
        {
            if (null == currentDoc || m_painterStyleInfo == null || m_xRayedDocs.Contains(currentDoc))
                return;

            if (!CommonUIUtils.IsPnIdDrawing(currentDoc))
                return;

            // The document is recorded before painting. If the database is missing or painting
            // fails, it is not tried again until the list is cleared.
            m_xRayedDocs.Add(currentDoc);

            Database CurDb = currentDoc.Database;
            if (null == CurDb)
                return;

            using (DocumentLock loc = currentDoc.LockDocument())
            {
                XRayEntities(CurDb);
            }
        }

        /// <summary>
        /// Paints every line first, then the assets that line painting did not cover. Example:
        /// lines L1 and L2, asset A1 inline on L1, and a free asset A2. In group-property mode,
        /// painting L1 returns A1, which is then dropped from assetIds, so only A2 is painted on
        /// its own. Otherwise lines return no assets, and A1 and A2 are each colored by their own
        /// properties.
        /// </summary>
        public static void XRayEntities(Database db)
        {
            if (m_painterStyleInfo == null)
                return;
            DataLinksManager dlMgr = DLMgr;
            if (dlMgr == null)
                return;

            ObjectIdCollection lineIds = new ObjectIdCollection();
            ObjectIdCollection assetIds = new ObjectIdCollection();
            // The collections created above are replaced through the out parameters.
            GetEntityIds(db, out lineIds, out assetIds);

            ObjectIdCollection inLineAssetIds = new ObjectIdCollection();
            // Passed as bIsFromLine: inline assets follow their line's color only when the style
            // colors by a line-group property.
            bool bGroupProperty = m_painterStyleInfo.IsLineGroupProperty;

            if (lineIds.Count > 0)
                foreach (object idObj in lineIds)
                {
                    ObjectIdCollection ids = PaintLineWithInlineAssets((ObjectId)idObj, dlMgr, db, bGroupProperty);
                    if (ids != null && ids.Count > 0)
                    {
                        foreach (ObjectId id in ids)
                            inLineAssetIds.Add(id);
                    }
                }

            if (inLineAssetIds.Count > 0)
                foreach (ObjectId id in inLineAssetIds)
                {
                    if (assetIds.Contains(id))
                    {
                        assetIds.Remove(id);
                    }
                }

            if (assetIds.Count > 0)
                foreach (object idObj in assetIds)
                {
                    PaintAsset((ObjectId)idObj, dlMgr, db);
                }

        }

        /// <summary>
        /// Repaints every line of a changed line group. Lines in the given document are painted at
        /// once, with their inline assets. A line in another open document removes that document
        /// from m_xRayedDocs, so it is repainted when activated. Lines in drawings that are not
        /// open are skipped.
        /// </summary>
        private static void XRayLineGroupEntities(int groupRowId, DataLinksManager dlMgr, Document doc)
        {
            if (groupRowId == -1 || dlMgr == null || null == doc)
                return;

            Database db = doc.Database;
            if (null == db)
                return;

            PpObjectIdArray lineIds = new LineGroupManager().LinePpIds(groupRowId);	
            if( lineIds == null || lineIds.Count <= 0)
                return;

            foreach (PpObjectId lineId in lineIds)
            {           
                Document outDoc = FindDocument(lineId, dlMgr);
                if (null == outDoc)
                    continue;
                if (outDoc == doc)
                {
                    using (DocumentLock loc = doc.LockDocument())
                    {
                        // Passes true because a group value decides the line's color, and its
                        // inline assets should take the same color.
                        PaintLineWithInlineAssets(dlMgr.MakeAcDbObjectId(lineId), dlMgr, db, true);
                    }
                }
                else
                {
                    if (m_xRayedDocs.Contains(outDoc))
                        m_xRayedDocs.Remove(outDoc);
                }
            }
        }

        /// <summary>
        /// Matches the drawing id stored in the PpObjectId against the drawing id of each open
        /// document's database. It returns null for id -1 or when no open document matches.
        /// </summary>
        private static Document FindDocument(PpObjectId ppId, DataLinksManager dlMgr)
        {
            if (ppId.IsNull || dlMgr == null)
                return null;

            int drawingId = ppId.DwgId;
            if (drawingId == -1)
                return null;

            DocumentCollection dm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            if (dm == null || dm.Count <= 0)
                return null;
            foreach (Document doc in dm)
            {
                if (dlMgr.GetDrawingId(doc.Database) == drawingId)
                    return doc;
            }
            return null;
        }

        /// <summary>
        /// Repaints one entity after its data changed. A lock is taken only when the document is
        /// not already write-locked, and that lock is released in finally. Lines are painted along
        /// with their inline assets; assets go through PaintInlineAsset; other entity types are
        /// left alone. Exceptions are swallowed.
        /// </summary>
        private static void XRayEntity(Document doc, DataLinksManager dlMgr, ObjectId entityId)
        {
            if (null == doc || dlMgr == null || entityId.IsNull || !entityId.IsValid || m_painterStyleInfo==null)
                return;

            if (!CommonUIUtils.IsPnIdDrawing(doc))
                return;

            Database db = doc.Database;
            if (null == db)
                return;

            DocumentLock docLock = null;
            try
            {
                if (doc.LockMode() != DocumentLockMode.Write)
                {
                    docLock = doc.LockDocument();
                }
                // The painting methods open their own transactions, nested inside this one.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Entity entity = tr.GetObject(entityId, OpenMode.ForRead) as Entity;
                    if (null == entity)
                        return;

                    bool bGroupProperty = m_painterStyleInfo.IsLineGroupProperty;
                    if (entity is LineSegment)
                    {
                        PaintLineWithInlineAssets(entityId, dlMgr, db, bGroupProperty);                       
                    }
                    else if (entity is Asset)
                    {
                        PaintInlineAsset(entityId, dlMgr, db, bGroupProperty);
                    }
                                      
                    tr.Commit();
                }
            }
            catch { }
            finally
            {
                if (docLock != null)
                    docLock.Dispose();
            }
        }

        /// <summary>
        /// Records the color in the overrule's list under the object id. A null color removes the
        /// entry, so the object draws with its own color again. Only tr and obj are null-checked,
        /// and errors are swallowed.
        /// </summary>
        private static void StoreColor(Transaction tr, ObjectId id, DBObject obj, Color color, double dTransparency)
        {
            if (null == tr || null == obj)
                return;

            try
            {
                if (null != color)
                {
                    PaintColorInfo ci = new PaintColorInfo();
                    ci.PaintColor = color;
                    ci.Transparency = dTransparency;
                    PnIdDrawingOverrule.AddColor(id, ci);
                }
                else
                {
                    PnIdDrawingOverrule.RemoveColor(id);
                }
            }
            catch { }
        }

        /// <summary>
        /// In line-group mode, an asset takes the color of the line it sits on, found through
        /// GetLineId. With no line, the color is null and any stored color is removed. Otherwise
        /// the asset is colored by its own properties through PaintAsset.
        /// </summary>
        private static void PaintInlineAsset(ObjectId assetId, DataLinksManager dlMgr, Database db, bool bIsLineGroupProperty)
        {
            if (assetId.IsNull || !assetId.IsValid || dlMgr == null || null == db)
                return;

            if (bIsLineGroupProperty)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ObjectId idLine = GetLineId(assetId, dlMgr);
                    double dTransparency = 0;
                    Color color = GetPainterColor(idLine, dlMgr, out dTransparency);
                    // Returning from inside the using disposes the transaction without a commit.
                    Asset asset = tr.GetObject(assetId, OpenMode.ForWrite) as Asset;
                    if (null == asset)
                        return;

                    StoreColor(tr, assetId, asset, color, dTransparency);
                    // Makes the asset regenerate so the overrule draws it with the new color.
                    asset.RecordGraphicsModified(true);

                    tr.Commit();
                }     
            }
            else
            {
                PaintAsset(assetId, dlMgr, db);
            }
        }

        /// <summary>
        /// Colors one asset by its own properties, except PipeCrossGraph assets, which take the
        /// color of their owner asset. The asset is opened for write so its graphics can be marked
        /// modified.
        /// </summary>
        private static void PaintAsset(ObjectId assetId, DataLinksManager dlMgr, Database db)
        {
            if (assetId.IsNull || !assetId.IsValid || dlMgr == null || null == db)
                return;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                double dTransparency = 0;
                Asset asset = tr.GetObject(assetId, OpenMode.ForWrite) as Asset;
                if (null == asset)
                    return;
                
                ObjectId idParent = assetId;
                if (asset.Type == AssetType.PipeCrossGraph)
                {
                    idParent = asset.OwnerAssetId;
                }
                Color color = GetPainterColor(idParent, dlMgr, out dTransparency);

                StoreColor(tr, assetId, asset, color, dTransparency);
                asset.RecordGraphicsModified(true);

                tr.Commit();
            }   
        }

        //return inline assets
        private static ObjectIdCollection PaintLineWithInlineAssets(ObjectId lineId, DataLinksManager dlMgr, Database db, bool bIsFromLine)
        {
            // Works out the color once from the line and stores it for the line. When bIsFromLine
            // is set, each inline asset gets the same color in its own transaction. It returns the
            // ids of the assets painted: empty when bIsFromLine is false, and null for bad input
            // or an id that is not a LineSegment.
            if (lineId.IsNull || !lineId.IsValid || dlMgr == null || null == db )
                return null;

            double dTransparency = 0;
            // The color is worked out before the transaction. A null color clears any override, so
            // lines with no matching setting lose their old color.
            Color color = GetPainterColor(lineId, dlMgr, out dTransparency);
            ObjectIdCollection ids = new ObjectIdCollection();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LineSegment line = tr.GetObject(lineId, OpenMode.ForWrite) as LineSegment;
                if (null == line)
                {
                    tr.Abort();
                    return null;
                }

                StoreColor(tr, lineId, line, color, dTransparency);
                line.RecordGraphicsModified(true);

                tr.Commit();
            }

            if (bIsFromLine)
            {
                ObjectIdCollection inlineassetIds = GetInLineAssetIds(lineId);

                if (null != inlineassetIds && inlineassetIds.Count > 0)
                {
                    foreach (ObjectId idObj in inlineassetIds)
                    {
                        // Each asset has its own transaction, so an id that is not an Asset only
                        // skips itself; continue disposes that transaction without a commit.
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            Asset asset = tr.GetObject(idObj, OpenMode.ForWrite) as Asset;
                            if (null == asset)
                                continue;
                            
                            StoreColor(tr, idObj, asset, color, dTransparency);
                            asset.RecordGraphicsModified(true);

                            ids.Add(idObj);
                            tr.Commit();
                        }
                    }
                }
            }
            return ids;
        }

        /// <summary>
        /// Returns NoCheck when the id, the manager or the style is missing, or the project is not
        /// loaded; otherwise the project decides the spec status.
        /// </summary>
        private static OffSpecCheckingStatus IsOnSpec(ObjectId id, DataLinksManager dlMgr)
        {
            if (id.IsNull || dlMgr == null || m_painterStyleInfo == null)
                return OffSpecCheckingStatus.NoCheck;
            Project project = PlantApplication.ProjectPart("PnId");
            if (project == null || !project.Isloaded())
                return OffSpecCheckingStatus.NoCheck;

            return project.IsOnSpec(id, dlMgr);
        }

        /// <summary>
        /// Maps the entity to a property value and then to a color setting. Off-spec styles turn
        /// InSpec or OffSpec into the project's fixed values. Other styles read the property from
        /// the entity or its line group, and an empty value becomes ValueNotSetPropertyValue.
        /// Example: a value found in no setting falls back to the ValueNotMatchPropertyValue
        /// setting. If that is missing too, the result is null and the transparency stays 0.
        /// </summary>
        private static Color GetPainterColor(ObjectId id, DataLinksManager dlMgr, out double dTransparency)
        {
            dTransparency = 0;

            if (id.IsNull || dlMgr == null || m_painterStyleInfo==null)
                return null;

            string strPropValue = null;
            if (m_painterStyleInfo.IsOffSpecPipingStyle)
            { 
                OffSpecCheckingStatus status = IsOnSpec(id, dlMgr);
                // NoCheck leaves the entity uncolored.
                if (status == OffSpecCheckingStatus.NoCheck)
                    return null;

                if (status == OffSpecCheckingStatus.InSpec)
                    strPropValue = PnIdProject.OffSpecPipingStyleInSpec;
                else if (status == OffSpecCheckingStatus.OffSpec)
                    strPropValue = PnIdProject.OffSpecPipingStyleOffSpec;
            }
            else
            { 
                string strPropName = m_painterStyleInfo.ColorByProperty;
                bool bGroup = m_painterStyleInfo.IsLineGroupProperty;
                // A class with no such column gets no color at all, unlike a column whose value is
                // empty.
                if (!HasProperty(id, strPropName, bGroup))
                    return null;
                if (bGroup)
                    strPropValue = GetLineGroupValue(id, strPropName);
                else
                    strPropValue = GetProperty(id, dlMgr, strPropName);

                if (string.IsNullOrEmpty(strPropValue))
                    strPropValue = PnIdProject.ValueNotSetPropertyValue;
            }

            List<ColorSetting> settings = m_painterStyleInfo.ColorSettings;
            ColorSetting cs = FindColor(strPropValue, settings);
            if (cs == null)
            {
                strPropValue = PnIdProject.ValueNotMatchPropertyValue;
                cs = FindColor(strPropValue, settings);
            }
            if (cs == null)
            {
                return null;
            }
            Color c = cs.PropertyColor;
            dTransparency = cs.TransparenceyValue;
            return c;
        }

        /// <summary>
        /// Returns the first setting whose PropertyValue equals the value under ordinal
        /// case-insensitive comparison, so "steel" matches "STEEL". It returns null for an empty
        /// list or no match.
        /// </summary>
        private static ColorSetting FindColor(string strPropValue, List<ColorSetting> settings)
        {
            if (settings == null || settings.Count <= 0) return null;
            ColorSetting cs = null;
            foreach (ColorSetting cst in settings)
            {
                if (string.Compare(cst.PropertyValue, strPropValue, StringComparison.OrdinalIgnoreCase) == 0)
                { 
                    cs =cst;
                    break;
                }
            }
            return cs;
        }

        #endregion

        #region painter mode

        /// <summary>
        /// Painter mode is on only when the system variable reads exactly 1.
        /// </summary>
        public static bool IsPainterModeOn()
        {
            short value = Convert.ToInt16(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(PainterModeSysVarName));
            return value == 1;
        }

        const string PainterModeSysVarName = "PIDPAINTERMODE";

        /// <summary>
        /// Writes the system variable through SystemObjects.Variables. Any failure is swallowed and
        /// leaves the mode as it was.
        /// </summary>
        public static void SetPainterMode(short value)
        {
            try
            {
                Variable var = SystemObjects.Variables[PainterModeSysVarName];
                if (null != var)
                {
                    var.Value = value;
                }
            }
            catch { }
        }
       
        #endregion

        #region events

        /// <summary>
        /// Three handler groups, each guarded by its own flag, so repeated XRayEntities calls never
        /// subscribe twice. The project flag is set whether or not a project or manager was found.
        /// </summary>
        private static void AddEvents()
        {
            if (!m_prjEventAdded)
            {
                if (DLMgr != null)
                    DLMgr.DataLinkOperationOccurred += new DataLinkEventHandler(DlMgr_DataLinkOperationOccurred);
                PnIdProject prj = PlantApplication.ProjectPart("PnId") as PnIdProject;
                if (prj != null)
                {
                    prj.CurrentPainterStyleChanged += new CurrentPainterStyleChangedEventHandler(Prj_CurrentPainterStyleChanged);
                    prj.PipeSpecsModified += new PipeSpecsModifiedEventHandler(Prj_PipeSpecsModified);
                }

                m_prjEventAdded = true;
            }

            if (!m_idleEventAdded)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new EventHandler(AcadApp_Idle);
                m_idleEventAdded = true;
            }

            if (!m_staticEventAdded)
            { 
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += new DocumentCollectionEventHandler(DocumentManager_DocumentActivated);
                PlantApplication.CurrentProjectOpenedEvent += new PlantApplication.CurrentProjectOpenedEventHandler(PlantApplication_CurrentProjectOpenedEvent);
                PlantApplication.CurrentProjectToBeClosedEvent += new PlantApplication.CurrentProjectToBeClosedEventHandler(PlantApplication_CurrentProjectToBeClosedEvent);

                m_staticEventAdded = true;
            }         
        }

        /// <summary>
        /// Ignores UpdateSpec operations. Otherwise it repaints only when painter mode is on and
        /// the current style is the off-spec style, the only style whose colors depend on spec
        /// status.
        /// </summary>
        private static void Prj_PipeSpecsModified(object sender, PipeSpecsEventArgs args)
        {
            if (args.OpertionType == PipeSpecsOperation.UpdateSpec)
                return;

            PnIdProject prj = PlantApplication.ProjectPart("PnID") as PnIdProject;
            if (prj == null || !prj.Isloaded())
                return;
            if (!IsPainterModeOn())
                return;

            if (string.Compare(prj.GetCurrentPainterStyle(), PnIdProject.OffSpecPipingStyleName, StringComparison.Ordinal) == 0)
                XRayEntities();
        }

        /// <summary>
        /// Any style change triggers a full repaint of the active document, without checking
        /// painter mode.
        /// </summary>
        private static void Prj_CurrentPainterStyleChanged(object sender, PainterStyleEventArgs args)
        {
            XRayEntities();
        }

        /// <summary>
        /// Detaches the Idle and project handlers. Activation and project open/close handlers stay
        /// attached. Removal with a new delegate works because delegates with the same method and
        /// target compare equal.
        /// </summary>
        private static void RemoveEvents()
        {
            if (m_idleEventAdded)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= new EventHandler(AcadApp_Idle);
                m_idleEventAdded = false;
            }

            if (m_prjEventAdded)
            {
                if (DLMgr != null)
                    DLMgr.DataLinkOperationOccurred -= new DataLinkEventHandler(DlMgr_DataLinkOperationOccurred);

                PnIdProject prj = PlantApplication.ProjectPart("PnId") as PnIdProject;
                if (prj != null)
                {
                    prj.CurrentPainterStyleChanged -= new CurrentPainterStyleChangedEventHandler(Prj_CurrentPainterStyleChanged);
                    prj.PipeSpecsModified -= new PipeSpecsModifiedEventHandler(Prj_PipeSpecsModified);
                }
                
                m_prjEventAdded = false;
            }
        }

        /// <summary>
        /// Only queues the row id for the next Idle event. Only Updated and Deleted actions count,
        /// and only while the active document is a P&amp;ID drawing.
        /// </summary>
        private static void DlMgr_DataLinkOperationOccurred(object sender, DataLinkEventArgs e)
        {
            int id = e.RowId;
            if (id == -1)
                return;

            if (!CommonUIUtils.IsPnIdDrawing(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument))
                return;

            if (e.Action == DataLinkAction.Deleted || e.Action == DataLinkAction.Updated)
            {
                if (!m_toBeCheckedEntityRowIds.Contains(id))
                    m_toBeCheckedEntityRowIds.Add(id);
            }  
        }

        /// <summary>
        /// Handles an external repaint request. With no active document it only reloads the style,
        /// so a later paint uses it.
        /// </summary>
        private static void RepaintCurrentDrawing()
        {
            if (NeedRepaint)
            {
                if (HasDocument())
                    XRayEntities();
                else
                    InitPainterStyleInfo();

                NeedRepaint = false;
            }
        }

        private static bool HasDocument()
        {
            DocumentCollection dcMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            if (dcMgr != null && dcMgr.Count > 0 && dcMgr.MdiActiveDocument != null)
                return true;
            return false;
        }

        /// <summary>
        /// Handles a pending repaint first, then drains the queue against the active document. Line
        /// group rows repaint all their lines; other rows repaint the first object mapped to the
        /// row. Per-row exceptions are swallowed so one bad row does not stop the rest, and the
        /// queue is emptied afterwards either way.
        /// </summary>
        private static void AcadApp_Idle(object sender, EventArgs e)
        {
            RepaintCurrentDrawing();

            if (m_toBeCheckedEntityRowIds == null || m_toBeCheckedEntityRowIds.Count <= 0)
                return;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
                return;
            Project prj = PlantApplication.ProjectPart("PnId");
            if (prj == null || !prj.Isloaded())
                return;
            DataLinksManager dlMgr = prj.DataLinksManager;
            if (dlMgr == null)
                return;

            foreach (int id in m_toBeCheckedEntityRowIds)
            {
                if (id == -1)
                    continue;

                try
                {
                    string strClass = dlMgr.GetObjectClassname(id);
                    if (string.Compare(strClass, PipeLineGroupTable, StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(strClass, SignalLineGroupTable, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        XRayLineGroupEntities(id, dlMgr, doc);
                        continue;
                    }

                    // A row that maps to several objects has only its first one repainted.
                    PpObjectIdArray ids = dlMgr.FindAcPpObjectIds(id);
                    if (ids.Count <= 0)
                        continue;

                    ObjectId entityId = dlMgr.MakeAcDbObjectId(ids.First.Value);
                    if (entityId.IsNull || !entityId.IsValid)
                        continue;
                    XRayEntity(doc,dlMgr,entityId);                    
                }
                catch { }
            }
            m_toBeCheckedEntityRowIds.Clear();
        }

        /// <summary>
        /// Acts only when painter mode is on. It attaches the project handlers if they are not
        /// attached, creates a default painter style when the project has none, and loads the style
        /// info. Documents are painted later, on activation or through NeedRepaint.
        /// </summary>
        private static void PlantApplication_CurrentProjectOpenedEvent()
        {
            if (IsPainterModeOn())
            { 
                if (!m_prjEventAdded)
                {
                    if (DLMgr != null)
                        DLMgr.DataLinkOperationOccurred += new DataLinkEventHandler(DlMgr_DataLinkOperationOccurred);
                    PnIdProject prj = PlantApplication.ProjectPart("PnId") as PnIdProject;
                    if (prj != null)
                    {
                        prj.CurrentPainterStyleChanged += new CurrentPainterStyleChangedEventHandler(Prj_CurrentPainterStyleChanged);
                        prj.PipeSpecsModified += new PipeSpecsModifiedEventHandler(Prj_PipeSpecsModified);

                        List<PainterStyle> styles=prj.GetAllPainterStyles();
                        if (styles == null || styles.Count <= 0)
                            prj.CreateDefaultPainterStyle();                            
                    }
                    m_prjEventAdded = true;
                }
                InitPainterStyleInfo();
            }
        }

        /// <summary>
        /// Detaches the project handlers and drops the style, so later paint calls return early
        /// until a style is loaded again. m_xRayedDocs is left as it is.
        /// </summary>
        private static void PlantApplication_CurrentProjectToBeClosedEvent()
        {
            if (m_prjEventAdded)
            {
                if (DLMgr != null)
                    DLMgr.DataLinkOperationOccurred -= new DataLinkEventHandler(DlMgr_DataLinkOperationOccurred);
                PnIdProject prj = PlantApplication.ProjectPart("PnId") as PnIdProject;
                if (prj != null)
                {
                    prj.CurrentPainterStyleChanged -= new CurrentPainterStyleChangedEventHandler(Prj_CurrentPainterStyleChanged);
                    prj.PipeSpecsModified -= new PipeSpecsModifiedEventHandler(Prj_PipeSpecsModified);
                }
                m_prjEventAdded = false;
            }
            m_painterStyleInfo = null;
        }

        /// <summary>
        /// Paints the activated document when painter mode is on; XRayEntities skips it if it is
        /// already painted. Otherwise it strips colors from the document if it was painted.
        /// </summary>
        private static void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            Document doc = e.Document;
            if (null == doc)
                return;
            if (IsPainterModeOn())
                XRayEntities(doc);
            else
                DeXRayEntities(doc);
        }

        #endregion

        #region dexray

        /// <summary>
        /// For every entity in the named space, it removes the overrule color and marks the
        /// graphics modified so it redraws with its own color. Each entity is opened for write for
        /// that. Any exception aborts the transaction.
        /// </summary>
        private static void UpdateEntities(Database db, string strSpaceName)
        {
            if (null == db || string.IsNullOrEmpty(strSpaceName))
                return;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecordEnumerator enumerator = null;
                try
                {
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                    if (bt == null)
                    {
                        tr.Abort();
                        return;
                    }
                    BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(bt[strSpaceName], OpenMode.ForRead);
                    if (modelSpace == null)
                    {
                        tr.Abort();
                        return;
                    }

                    enumerator = modelSpace.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        Entity entity = tr.GetObject(enumerator.Current, OpenMode.ForWrite) as Entity;
                        if (entity != null)
                        {
                            PnIdDrawingOverrule.RemoveColor(enumerator.Current);
                            entity.RecordGraphicsModified(true);
                        }
                    }

                    tr.Commit();
                }
                catch 
                { 
                    tr.Abort();
                }
                finally
                {
                    if (enumerator != null)
                        enumerator.Dispose();
                }
            }
        }

        /// <summary>
        /// Clears model space and then paper space.
        /// </summary>
        public static void UpdateEntities(Database db)
        {
            if (null == db)
                return;

            UpdateEntities(db, BlockTableRecord.ModelSpace);
            UpdateEntities(db, BlockTableRecord.PaperSpace);
        }

        /// <summary>
        /// Acts only on documents recorded as painted. It clears them under a document lock, then
        /// drops them from the list.
        /// </summary>
        public static void DeXRayEntities(Document currentDoc)
        {
            if (null == currentDoc || !m_xRayedDocs.Contains(currentDoc))
                return;

            Database CurDb = currentDoc.Database;
            if (null == CurDb)
                return;

            using (DocumentLock loc = currentDoc.LockDocument())
            {
                UpdateEntities(CurDb);
            }
            m_xRayedDocs.Remove(currentDoc);
        }

        /// <summary>
        /// Turns painting off. It detaches the Idle and project handlers, clears every stored
        /// color, drops the style and then clears the active document. Other painted documents stay
        /// in m_xRayedDocs until they are activated with painter mode off, and that clears them.
        /// </summary>
        public static void DeXRayEntities()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                RemoveEvents();
                PnIdDrawingOverrule.ClearColorList();
                m_painterStyleInfo = null;

                DeXRayEntities(doc);
            }
        }

        #endregion
    }
}
