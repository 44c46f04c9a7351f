/*
 * Brings a drawing's PnID graphic styles, annotation styles, tag formats, linetypes and
 * end-connection blocks up to date with a symbol-and-style cache database, then updates the
 * drawing's entities to match. ExecuteSyncStyles drives the run: it checks the drawing's
 * timestamp, snapshots its block table, has CopyStyles and CopyTags clone each same-named record
 * from the cache onto the existing one, and then walks model and paper space to rebind, restyle or
 * queue assets. CopyStyles leaves its findings in instance state that the entity pass reads later:
 * m_mapBtrIds, m_oldBtrIds and m_styleIdsToFromDyn. The first constructor turns on the project's
 * timestamp-check suppression and Dispose turns it back off if it was off before, so instances
 * belong in a using block. Layers are unlocked for the edits, and the collected ids are used to
 * lock them again.
 */
extern alias IsoAssembly;
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.InternalUtils.Legacy;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnIDServices;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Styles;
using Autodesk.ProcessPower.TagFormats;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public partial class SyncStyles : IDisposable
    {
        #region private variables

        /// <summary>
        /// Database the styles are cloned from. The first constructor takes it from
        /// Services.GetSymbolAndStyleCacheFile and the second from its caller. CopyLineTypes
        /// returns at once when it is null.
        /// </summary>
        private Database m_oCacheDatabase;
        /// <summary>
        /// Drawing being synchronized. Every clone targets it, and every entity pass walks its
        /// model and paper space.
        /// </summary>
        protected Database m_oDatabase;
        /// <summary>
        /// Maps an existing style's ObjectId to the block table record its assets should use after
        /// the sync. CopyStyles fills it when a cloned style brings a different block definition,
        /// or when a style is dynamic both before and after. ExecuteSyncStyles then reassigns asset
        /// blocks or re-applies dynamic styles for ids found here, and treats annotations whose
        /// style is not in it as legacy.
        /// </summary>
        protected System.Collections.Hashtable m_mapBtrIds;
        /// <summary>
        /// Snapshot of the drawing's block table record ids, taken before cloning and keyed and
        /// valued by the same id. CopyStyles removes an id the first time a cloned style points at
        /// it and redefines that block from the cache, so a block shared by several styles is
        /// redefined once per run. Hashtable.Add throws on a key already present, so the snapshot
        /// is meant to be taken once per instance.
        /// </summary>
        protected System.Collections.Hashtable m_oldBtrIds;
        /// <summary>
        /// Style ids whose dynamic-block status differs before and after the clone, with connectors
        /// left out. Assets using these styles are converted through convertAssetToOrFromDynamic
        /// instead of being restyled in place.
        /// </summary>
        private ObjectIdCollection m_styleIdsToFromDyn;
        /// <summary>
        /// Project that supplies the class tables and the end-code picklist. When it is null,
        /// CopyStyles and CopyEndCodes fall back to the "PnId" project part.
        /// </summary>
        protected Project m_oPrj;
        private bool m_bForceSyncStyles;
        /// <summary>
        /// Holds the project's SuppressTimestampChecks value as the first constructor found it. It
        /// defaults to true, so an instance made by the second constructor never changes the
        /// setting in Dispose.
        /// </summary>
        protected bool m_bSuppressTimestampChecks = true;

        #endregion

        #region inner enum

        /// <summary>
        /// Selects which cache dictionary WblockCloneStyle reads: kStyle gives PNP_STYLES,
        /// kAnnotation gives PNP_ANNOTATIONSTYLES, kTag gives PNP_TAGFORMAT and k3dAnnotation gives
        /// PNP_3DANNOTATIONSTYLES. CopyStyles also uses it to decide whether a redefined block gets
        /// annotation data, and it computes the dynamic flags only for kStyle.
        /// </summary>
        protected enum StyleType
        {
            kStyle,
            kAnnotation,
            kTag,
            k3dAnnotation,
            // the ortho annotations' styles are the 3D annotation styles
            OrthoAnnotation = k3dAnnotation
        }

        #endregion

        #region Dynamic Import

        /// <summary>
        /// Native entry point that converts one asset between its dynamic and non-dynamic form,
        /// addressed by the asset's old object pointer passed as a 64-bit integer.
        /// ExecuteSyncStyles calls it only after its main transaction has committed, and ignores
        /// the returned status.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("PnIDObjects.dbx", EntryPoint = "?convertAssetToOrFromDynamic@AcPpPnIDObjectsUtils@@YA?AW4ErrorStatus@Acad@@_J@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern int convertAssetToOrFromDynamic(
        long assetId);

        #endregion

        #region public variables

        /// <summary>
        /// When set, ExecuteSyncStyles holds a lock on this document for the whole run. When it is
        /// null, the run goes ahead without a lock.
        /// </summary>
        public Document Document { get; set; }

        /// <summary>
        /// Set to true to make ExecuteSyncStyles run even when IsDatabaseOutOfDate reports the
        /// drawing as current.
        /// </summary>
        public bool ForceSyncStyles
        {
            get { return m_bForceSyncStyles; }
            set { m_bForceSyncStyles = value; }
        }

        #endregion

        #region constructors and destructor

        /// <summary>
        /// Takes the cache database and the project from the running services; if there are no
        /// services, both stay null. If the project was not suppressing timestamp checks, it is
        /// switched to suppress them, and m_bSuppressTimestampChecks keeps false so Dispose can
        /// switch it back.
        /// </summary>
        public SyncStyles(Database oDatabase)
        {
            m_oDatabase = oDatabase;
            
            Services services = Services.GetServices();

            if (services != null)
            {
                m_oCacheDatabase = services.GetSymbolAndStyleCacheFile();
                m_oPrj = services.GetProjectPart();

                if (m_oPrj != null)
                {
                    // The original value is saved before it is changed, because Dispose reads this
                    // field to decide whether to restore it.
                    m_bSuppressTimestampChecks = m_oPrj.SuppressTimestampChecks;

                    if (!m_bSuppressTimestampChecks)
                    {
                        m_oPrj.SuppressTimestampChecks = true;
                    }
                }
            }

            m_mapBtrIds = new System.Collections.Hashtable();
            m_oldBtrIds = new System.Collections.Hashtable();
            m_styleIdsToFromDyn = new ObjectIdCollection();
        }

        /// <summary>
        /// Uses the given cache database and project and leaves the project's timestamp setting
        /// alone, so Dispose does nothing for an instance made this way.
        /// </summary>
        public SyncStyles(Database oDatabase, Database oCacheDatabase, Project prj)
        {
            m_oDatabase = oDatabase;
            m_oCacheDatabase = oCacheDatabase;
            m_mapBtrIds = new System.Collections.Hashtable();
            m_oldBtrIds = new System.Collections.Hashtable();
            m_styleIdsToFromDyn = new ObjectIdCollection();
            m_oPrj = prj;
        }

        /// <summary>
        /// Turns timestamp checking back on for the project the services report now, which need not
        /// be the m_oPrj object. It acts only when the first constructor turned suppression on.
        /// </summary>
        public void Dispose()
        {
            if (!m_bSuppressTimestampChecks) // Reset the setting if need to.
            {
                Services services = Services.GetServices();

                if (services != null)
                {
                    Project prj = services.GetProjectPart();

                    if (prj != null)
                    {
                        prj.SuppressTimestampChecks = false;
                    }
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Returns true when the drawing needs a sync, that is when its stored timestamp is
        /// missing, is not a whole number, or is lower than the cache file's last write time in UTC
        /// ticks. Returns false when the drawing has no PnP dictionary or the cache database is
        /// null. For example, a stored "100" against cache ticks of 200 gives true, and a stored
        /// "300" gives false.
        /// </summary>
        public bool IsDatabaseOutOfDate()
        {
            bool bTimeStampAvial = false;
            string sTimestamp = System.String.Empty;

            try
            {
                if (m_oDatabase == null)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NoDatabase);

                using (Transaction oTransaction = m_oDatabase.TransactionManager.StartTransaction())
                {
                    if (oTransaction == null)
                        throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NoActiveTransactions);
                    // The dictionary is opened only as a probe. If the drawing lacks it, the
                    // lookup throws, bTimeStampAvial stays false and the method reports the
                    // drawing as current.
                    GetPnPDictionary(m_oDatabase, oTransaction, OpenMode.ForRead);
                    bTimeStampAvial = true;
                    // The transaction is disposed without a commit, which is harmless because
                    // nothing is changed here.
                    sTimestamp = (new IsoAssembly::Autodesk.ProcessPower.Iso.PnPDrawingHintInfo(oTransaction, m_oDatabase).TimeStamp);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }

            if (!bTimeStampAvial)
            {
                return false;
            }

            long lDwgTimeStamp = 0;

            // An empty or unparsable timestamp counts as stale: "" or "abc" returns true without
            // the cache file being looked at.
            if (string.IsNullOrEmpty(sTimestamp) || Int64.TryParse(sTimestamp, out lDwgTimeStamp) == false)
            {
                return true;
            }

            long lCacheFileTimeStamp = 0;
            try
            {
                if (m_oCacheDatabase == null)
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NoDatabase);

                // The drawing's stored string is compared with this value as a raw tick count, so
                // both must be on the same scale.
                lCacheFileTimeStamp = System.IO.File.GetLastWriteTimeUtc(m_oCacheDatabase.Filename).Ticks;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception) 
            { 
                return false; 
            }

            //The problem with this method is that once you install PnId with a new Styles.dwg, the cached Styles.dwg will have a more recent
            //write time than the old drawing timestamps, so the logic only works if drawings were created after the initial install
            if (lDwgTimeStamp < lCacheFileTimeStamp)
            {
                return true;
            }            

            return false;
        }

        #region Update Existing Graphical Styles

        /// <summary>
        /// Refreshes only the graphic styles in PNP_STYLES from the cache, in one committed
        /// transaction, with no layer unlocking and no entity pass. Returns the drawing's
        /// PNP_STYLES dictionary id together with the entry names. On any exception the dictionary
        /// id comes back Null, and the names gathered before the failure are kept.
        /// </summary>
        public System.Tuple<Autodesk.AutoCAD.DatabaseServices.ObjectId, List<string>> UpdateExistingGraphicalStyles()
        {
            List<string> oNames = new List<string>();
            Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection oIds = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
            Autodesk.AutoCAD.DatabaseServices.ObjectId objStyles = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;

            try
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction oTransaction = m_oDatabase.TransactionManager.StartTransaction())
                {
                    // Get a list of style objids from this drawing.
                    GetStyles(oTransaction, "PNP_STYLES", ref objStyles, ref oIds, ref oNames);

                    // Capture a list of existing block table references so we can remove the orphans after cloning
                    Autodesk.AutoCAD.DatabaseServices.BlockTable oTable = (Autodesk.AutoCAD.DatabaseServices.BlockTable)oTransaction.GetObject(m_oDatabase.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                    // The snapshot is taken before CopyStyles so it can tell blocks that already
                    // existed from blocks the clone just added.
                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId objId in oTable)
                        m_oldBtrIds.Add(objId, objId);


                    // First copy the graphical styles from the given cache file
                    CopyStyles(oTransaction, oIds, objStyles, SyncStyles.StyleType.kStyle);

                    // Save all the changes
                    oTransaction.Commit();
                }
            }
            catch
            {
                // Resetting the id to Null is how the failure reaches the caller.
                oIds = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
                objStyles = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
            }
            return new System.Tuple<Autodesk.AutoCAD.DatabaseServices.ObjectId, List<string>>(objStyles, oNames);
        }

        #endregion

        #endregion

        #region private defintions

        /// <summary>
        /// Reads SYNCASSETSTYLEMODE as an int and returns 0 when the variable is missing or its
        /// value cannot be converted. The result goes straight to
        /// InternalUtility.ApplyStyleChanges.
        /// </summary>
        private static int GetSyncAssetStyleMode()
        {
            int nMode = 0;
            try
            {
                Variable oVariable = Autodesk.AutoCAD.Runtime.SystemObjects.Variables["SYNCASSETSTYLEMODE"];
                if (oVariable != null)
                    nMode = System.Convert.ToInt32(oVariable.Value);
            }
            catch 
            {
                
            }

            return nMode;
        }

        /// <summary>
        /// Runs the full sync. Returns true when nothing needed doing or every stage finished, and
        /// false when an AutoCAD exception reaches the outer try; in both cases layers are relocked
        /// and the document lock is released in finally. The order of steps matters: styles are
        /// cloned before the entity pass so that m_mapBtrIds and m_styleIdsToFromDyn are filled,
        /// tag formats come after styles, and the legacy annotation work and dynamic conversion run
        /// only after the main transaction commits. The timestamp is written last, so a failed run
        /// leaves the old one in place.
        /// </summary>
        public virtual bool ExecuteSyncStyles()
        {
            // ForceSyncStyles short-circuits the check, so IsDatabaseOutOfDate is not called when
            // a sync is forced.
            bool bHasTimestamp = m_bForceSyncStyles || IsDatabaseOutOfDate();

            if (!bHasTimestamp)
                return true;

            // The lock is held across both transactions, and is released and taken again between
            // the entity pass and the legacy annotation work.
            DocumentLock oDocumentLock = null;
            ObjectIdCollection lockedLayerIds = new ObjectIdCollection();

            try
            {
                if (Document != null)
                {
                   oDocumentLock = Document.LockDocument();
                }
                // Collects the ids of the layers it unlocks, so the finally block can lock exactly
                // those again.
                PnIDObjects.Utils.setLayerUnLock(m_oDatabase, lockedLayerIds);

                ObjectIdCollection objIdsStyle = new ObjectIdCollection();
                ObjectIdCollection objIdsAnnotationStyle = new ObjectIdCollection();
                ObjectIdCollection objIdsTag = new ObjectIdCollection();
                ObjectId objStyles = ObjectId.Null;//Dictionary that contains the style objids of this drawing
                ObjectId objAnnotationStyles = ObjectId.Null;//Dictionary that contains the annotation objids of this drawing
                ObjectId objTagFormat = ObjectId.Null;//Dictionary that contains the tagformat objids of this drawing

                // This session is just to capture references to the destination block table records before we clone, so we can remove orphans
                using (Transaction oTransaction = m_oDatabase.TransactionManager.StartTransaction())
                {
                    // Read-only pass: this transaction is never committed, and only the id lists
                    // and the block table snapshot outlive it. A missing sub-dictionary leaves its
                    // list empty and its dictionary id Null.
                    GetStyles(oTransaction, "PNP_STYLES", ref objStyles, ref objIdsStyle);
                    GetStyles(oTransaction, "PNP_ANNOTATIONSTYLES", ref objAnnotationStyles, ref objIdsAnnotationStyle);
                    GetTags(oTransaction, "PNP_TAGFORMAT", ref objTagFormat, ref objIdsTag);

                    // The snapshot must be taken before any cloning; see m_oldBtrIds.
                    BlockTable oTable = (BlockTable)oTransaction.GetObject(m_oDatabase.BlockTableId,OpenMode.ForRead);

                    foreach (ObjectId objId in oTable)
                        m_oldBtrIds.Add(objId, objId);
                }

               
                ObjectIdCollection oLegacyAnnotationIds = new ObjectIdCollection();
                ObjectIdCollection oNewAnnotationStyleIds = new ObjectIdCollection();
                ObjectIdCollection oAssetsWithChangedStyle = new ObjectIdCollection();

                using (Transaction oTransaction = m_oDatabase.TransactionManager.StartTransaction())
                {
                    // Bit 0x40 of SYNCSTYLESMODE turns reactor silencing off. A value of 65 gives
                    // 65 & 64 = 64, so the copies run with reactors active, while a value of 1
                    // gives 0 and they run silenced. A missing or unreadable variable leaves
                    // silencing on.
                    bool bProcessSilencePnIDReactors = true;
                    int nSyncStylesMode;

                    try
                    {
                        Autodesk.AutoCAD.Runtime.Variable syncStyleVariable = Autodesk.AutoCAD.Runtime.SystemObjects.Variables["SYNCSTYLESMODE"];

                        if (syncStyleVariable != null)
                        {
                            nSyncStylesMode = System.Convert.ToInt32(syncStyleVariable.Value);

                            if ((nSyncStylesMode & 0x0040) != 0)
                                bProcessSilencePnIDReactors = false;
                        }

                    }
                    catch { }
                    // A using statement accepts a null resource, so when silencing is off there is
                    // nothing to dispose.
                    using (SilencePnIDReactors oStylePnIDReactors = bProcessSilencePnIDReactors ? new SilencePnIDReactors() : null)
                    {
                        // Linetypes are copied first. CopyLineTypes opens its own transactions on
                        // both databases instead of using oTransaction.
                        CopyLineTypes();
                        // Copy Annotation styles, Graphic Styles and Tag Formats                        
                        CopyStyles(oTransaction, objIdsAnnotationStyle, objAnnotationStyles, SyncStyles.StyleType.kAnnotation);
                        // Graphic styles fill m_mapBtrIds and m_styleIdsToFromDyn, which the
                        // entity loop below reads.
                        CopyStyles(oTransaction, objIdsStyle, objStyles, SyncStyles.StyleType.kStyle);
                        CopyTags(oTransaction, objIdsTag, objTagFormat, SyncStyles.StyleType.kTag);//It is important that this comes after the CopyStyles, otherwise the tag records are erased in the model before they are cloned

                        // End-code blocks are redefined from the cache with no annotation style
                        // attached.
                        CopyEndCodes();                        
                    }

                    // A second unlock catches any layers that are locked after the copies. The new
                    // ids are merged into lockedLayerIds without duplicates, so the finally block
                    // works from one list.
                    ObjectIdCollection oStyleIdsToProcessPart2 = new ObjectIdCollection();
                    
                    // Unlock any layers that are locked now and remember them so they can be locked again
                    Autodesk.ProcessPower.PnIDObjects.Utils.setLayerUnLock(m_oDatabase, oStyleIdsToProcessPart2);

                    foreach (ObjectId id in oStyleIdsToProcessPart2)
                    {
                        if (!lockedLayerIds.Contains(id))
                            lockedLayerIds.Add(id);
                    }

                    // For any blocks that had styles changed lets process those styles now
                    BlockTable oTable = (BlockTable)oTransaction.GetObject(m_oDatabase.BlockTableId,OpenMode.ForRead);

                    // Only model and paper space are walked; entities inside other block
                    // definitions are not visited here.
                    string[] strBtrSpaceTypes = { BlockTableRecord.ModelSpace,
                                                 BlockTableRecord.PaperSpace };

                    foreach (string strBtrSpaceType in strBtrSpaceTypes)
                    {
                        BlockTableRecord oSpaceTableRecord = (BlockTableRecord)oTransaction.GetObject(oTable[strBtrSpaceType], OpenMode.ForRead);
                        foreach (ObjectId objId in oSpaceTableRecord)
                        {
                            try
                            {
                                // Each entity is handled in its own try, so a failure skips only
                                // that entity. At most one of the dynamic-asset, asset and
                                // annotation branches runs, and dynamic assets are tested first.
                                Entity oEntity = (Entity)oTransaction.GetObject(objId, OpenMode.ForRead);
                                Asset oAsset = oEntity as Asset;
                                LineSegment oLineSegment = oEntity as LineSegment;
                                DynamicAsset oDynamicAsset = oEntity as DynamicAsset;

                                if (oDynamicAsset != null)
                                {
                                    // An asset whose style changed dynamic status is queued for
                                    // conversion after the commit and is not touched now.
                                    if (m_styleIdsToFromDyn.Contains(oDynamicAsset.StyleId))
                                    {
                                        oAssetsWithChangedStyle.Add(objId);
                                    }
                                    else if (m_mapBtrIds.Contains(oDynamicAsset.StyleId))
                                    {
                                        // ReApplyStyle is bracketed by reading and restoring the
                                        // override flags, so overrides set on the single asset
                                        // survive the refresh.
                                        oDynamicAsset.UpgradeOpen();

                                        int styleOverrideFlags = Utils.getStyleOverrideFlags(oDynamicAsset);
                                        oDynamicAsset.ReApplyStyle();
                                        Utils.setStyleOverrideFlags(oDynamicAsset, styleOverrideFlags);//Keep the style override flags unchanged
                                    }
                                }
                                else if (oAsset != null)
                                {
                                    try
                                    {
                                        // A flow arrow with no style takes the FlowArrowStyleId of
                                        // its first line segment's style. Failures here are
                                        // ignored, and the asset then keeps its null style.
                                        if (oAsset.StyleId.IsNull && oAsset.Type == AssetType.FlowArrow)
                                        {
                                            ObjectIdCollection lines = oAsset.LineSegmentIds;

                                            if (lines.Count > 0)
                                            {
                                                LineSegment ln = (LineSegment)oTransaction.GetObject(lines[0], OpenMode.ForRead);
                                                LineStyle oLineStyle = (LineStyle)oTransaction.GetObject(ln.StyleID, OpenMode.ForRead);

                                                oAsset.UpgradeOpen();
                                                oAsset.StyleId = oLineStyle.FlowArrowStyleId;
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }                                    

                                    if (m_styleIdsToFromDyn.Contains(oAsset.StyleId))
                                    {
                                        oAssetsWithChangedStyle.Add(objId);
                                    }
                                    else if (m_mapBtrIds.Contains(oAsset.StyleId))
                                    {
                                        // If this item has a new BlockTableRecord we want to reassign it now
                                        oAsset.UpgradeOpen();
                                        // Uses the style-to-block mapping that CopyStyles filled.
                                        oAsset.BlockTableRecord = (ObjectId)m_mapBtrIds[oAsset.StyleId];
                                    }


                                    // Every asset that reaches this branch is left visible.
                                    if (!oAsset.Visible)
                                    {
                                        oAsset.UpgradeOpen();
                                        oAsset.Visible = true;
                                    }
                                }
                                else if (AnnotationUtil.isAnnotationType(objId))
                                {
                                    // Store all known legacy annotations, we will convert them later
                                    ObjectId oStyleId = AnnotationUtil.annotationStyleId(objId);

                                    // An annotation counts as legacy when it has a style that is
                                    // not in m_mapBtrIds. Its id and its style id are added to two
                                    // lists at the same index, so they can be paired up after the
                                    // commit.
                                    if (!(oStyleId.IsNull) && !m_mapBtrIds.Contains(oStyleId))
                                    {
                                        oLegacyAnnotationIds.Add(objId);
                                        oNewAnnotationStyleIds.Add(oStyleId);
                                    }
                                }

                                // The variable is read again for every entity in the walk.
                                int nAssetStyleMode = GetSyncAssetStyleMode();

                                if (oAsset != null)
                                {
                                    oAsset.UpgradeOpen();
                                    try
                                    {
                                        ObjectId oLayerId = ObjectId.Null;
                                        // Label assets use their style's class name when it is
                                        // set; otherwise the asset's own class name is used.
                                        string sClassName = oAsset.ClassName;
                                        if (oAsset.Type == AssetType.Labels)
                                        {
                                            AssetStyle oStyle = oTransaction.GetObject(oAsset.StyleId, OpenMode.ForRead) as AssetStyle;
                                            if (oStyle != null && !String.IsNullOrEmpty(oStyle.ClassName))
                                            {
                                                sClassName = oStyle.ClassName;
                                            }
                                        }
                                        // When the class's default graphic style exists and
                                        // differs from the asset's current style, its id is passed
                                        // as the second argument; otherwise ObjectId.Null is
                                        // passed. For example, an asset that already uses its
                                        // class's default style gets Null.
                                        ObjectId objIdGraphicStyleID = GetDefaultGraphicStyleIdForClass(sClassName);
                                        if (objIdGraphicStyleID != ObjectId.Null &&
                                            (oAsset.StyleId != objIdGraphicStyleID))
                                        {                            
                                            oLayerId = objIdGraphicStyleID;
                                        }

                                        // Refresh the appearance of the PnID Object to reflect its style.
                                        InternalUtility.ApplyStyleChanges(oAsset, oLayerId, nAssetStyleMode);
                                    }
                                    catch
                                    {
                                    }
                                }

                                // Line segments get the same refresh, with failures ignored. An
                                // entity that is neither an asset nor a line segment gets no
                                // restyle.
                                if (oLineSegment != null)
                                {
                                    try
                                    {
                                        oLineSegment.UpgradeOpen();
                                        // Refresh the appearance of the PnID Object to reflect its style.
                                        InternalUtility.ApplyStyleChanges(oLineSegment);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception) //if an entity is on a locked layer, IsAnnotation() throws an e 
                            {
                            }
                        }
                    }
                    // Committing here makes all clones and entity edits visible before the legacy
                    // annotations and dynamic conversions, which work outside this transaction.
                    oTransaction.Commit();
                }             

                // oDocumentLock is non-null only when Document was set, so Document can be locked
                // again here.
                if (oDocumentLock != null)
                {
                    oDocumentLock.Dispose();//Release the lock to make any changes in the legacy annotations so they display properly
                    oDocumentLock  = Document.LockDocument();                    
                }

                #region Handle the legacy annotations
                // Walks the two lists by index. A replacement that throws an AutoCAD exception is
                // skipped, and the rest still run.
                for (int i = 0; i < oLegacyAnnotationIds.Count; i++)
                {
                    try
                    {
                        AnnotationUtil.ReplaceAnnotationStyle(oLegacyAnnotationIds[i], oNewAnnotationStyleIds[i], false);
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                    }
                }

                // The return value is not checked; RefreshAnnotations always returns true.
                RefreshAnnotations();
                #endregion

                #region Convert assets and styles

                // Each queued asset is converted by its native id. A failure skips that asset, and
                // the remaining ones still run.
                for (int i = 0; i < oAssetsWithChangedStyle.Count; i++)
                {
                    try
                    {
                        convertAssetToOrFromDynamic(
                            oAssetsWithChangedStyle[i].OldIdPtr.ToInt64());
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                    }
                }

                // Refreshes every dynamic asset after conversion, unlocking and relocking layers
                // itself. Its false result is not checked here.
                RefreshDynamicAssets();

                #endregion

                // The timestamp is written only after every earlier stage has finished without an
                // AutoCAD exception reaching the outer try.
                using (Transaction oTransaction = m_oDatabase.TransactionManager.StartTransaction())
                {                    
                    UpdateTimeStamp(m_oDatabase, oTransaction);

                    oTransaction.Commit();
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                // The finally block still relocks the layers and releases the document lock.
                return false;
            }
            finally
            {
                // Relocks every layer that either unlock call above unlocked.
                Utils.setLayerLock(m_oDatabase, lockedLayerIds);

                if (oDocumentLock != null)
                {
                    oDocumentLock.Dispose();
                }
            }

            return true;
        }

        /// <summary>
        /// Prepares the same-named block in the given database to be replaced by a clone: it
        /// removes ACAD_ENHANCEDBLOCK from a dynamic block's extension dictionary, and removes and
        /// erases ACAD_SORTENTS. Returns false when the database is null, the name is empty, the
        /// block is absent or the block has no extension dictionary. Otherwise returns true, even
        /// when a removal failed. Every path commits its transaction.
        /// </summary>
        private bool CleanBlockDefForClone(string strBlockName, Database oDatabase)
        { 
            if (oDatabase == null || string.IsNullOrEmpty(strBlockName))
            {
                return false;
            }

            using (Transaction oTransaction = oDatabase.TransactionManager.StartTransaction())
            { 
                BlockTable oTable = (BlockTable)oTransaction.GetObject(oDatabase.BlockTableId, OpenMode.ForRead);
                if (oTable == null)
                {
                    oTransaction.Commit();

                    return false;
                }

                if (!oTable.Has(strBlockName))
                {
                    oTransaction.Commit();

                    return false;
                }

                BlockTableRecord oBtr = oTransaction.GetObject(oTable[strBlockName], OpenMode.ForRead) as BlockTableRecord;
                DBDictionary oDict = null;

                if (!oBtr.ExtensionDictionary.IsNull)
                { 
                    oDict = oTransaction.GetObject(oBtr.ExtensionDictionary, OpenMode.ForWrite) as DBDictionary;                
                }

                if (oBtr == null || oDict == null)
                {
                    oTransaction.Commit();

                    return false;
                }

                // A failed removal is swallowed so that the sort-table cleanup below still runs.
                if (oBtr.IsDynamicBlock)
                {                    
                    try
                    {
                        oDict.Remove("ACAD_ENHANCEDBLOCK");//Remove dynamic assets block parameters
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {

                    }
                }

                if (oDict.Contains("ACAD_SORTENTS"))
                {
                    try
                    {
                        // Removing the entry from the dictionary does not delete the object, so
                        // the returned object is erased explicitly.
                        ObjectId oId = oDict.Remove("ACAD_SORTENTS");

                        if (!oId.IsNull)
                        {
                            oTransaction.GetObject(oId, OpenMode.ForWrite).Erase();
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {

                    }
                }                

                oTransaction.Commit();
            }

            return true;
        }

        /// <summary>
        /// Redefines the drawing's block named strBlockName from the cache, overwriting it with
        /// DuplicateRecordCloning.Replace. Annotation styles on the cache block and on blocks
        /// nested in it are detached first and written back afterward, and the destination block is
        /// cleaned before cloning. When targetStyleId is not Null, the new definition gets that
        /// annotation style's data and its representations are refreshed. Failures of the separate
        /// steps are swallowed.
        /// </summary>
        private void CopyBlockDefinition(string strBlockName, ObjectId targetStyleId)
        { 

            using (Transaction oTransaction = m_oCacheDatabase.TransactionManager.StartTransaction())
            {
                BlockTable oTable = (BlockTable)oTransaction.GetObject(m_oCacheDatabase.BlockTableId, OpenMode.ForRead);
                ObjectId oBlockTemplateId = oTable[strBlockName];

                //capture any annotation styles that have been implicitley cloned as part of the annotation asset block reference
                Dictionary<ObjectId, ObjectId> blockDefsToAnnotationStyleMap = new Dictionary<ObjectId, ObjectId>();
                // The map records each block definition id with its original annotation style, so
                // the loop at the end can attach them again once the clone is done.
                ClearAnnotationStyleInBlock(oTransaction, oBlockTemplateId, ref blockDefsToAnnotationStyleMap);

                try
                {
                    //Remove the dynamic properties, but it doesn't work if a line is overlapped with the dynamic asset, 
                    //because the dynamic property is create by copying the previous one
                    CleanBlockDefForClone(strBlockName, m_oDatabase);
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {

                }

                // The mapping stays alive through the sort-table fixup and the annotation steps,
                // because both look up clone ids in it.
                using (IdMapping oIdMap = new IdMapping())
                {
                    oIdMap.DestinationDatabase = m_oDatabase;
                    ObjectIdCollection ids = new ObjectIdCollection();
                    ids.Add(oBlockTemplateId);

                    try
                    {
                        // Any exception from the clone is swallowed. The later lookups in oIdMap
                        // then fail inside their own try blocks.
                        m_oCacheDatabase.WblockCloneObjects(ids, m_oDatabase.BlockTableId, oIdMap
                                                            , DuplicateRecordCloning.Replace, false);
                    }
                    catch (System.Exception)
                    {
                    }

                    try
                    {
                        Autodesk.AutoCAD.DatabaseServices.DBObject oDBO = oTransaction.GetObject(oBlockTemplateId, OpenMode.ForRead);

                        if (!oDBO.ExtensionDictionary.IsNull) 
                        {
                            DBDictionary oDict = oTransaction.GetObject(oDBO.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;

                            if (oDict != null && oDict.Contains("ACAD_SORTENTS"))
                            {
                                ObjectId oIdSortEnts = oDict.GetAt("ACAD_SORTENTS");

                                // Acts only when the cache block's sort table was cloned and its
                                // clone is effectively erased. That copy is then opened and erased
                                // in a separate transaction on the drawing.
                                if (!oIdSortEnts.IsNull && oIdMap.Contains(oIdSortEnts))
                                {
                                    Autodesk.AutoCAD.DatabaseServices.IdPair oIdPair = oIdMap.Lookup(oIdSortEnts);

                                    if (!oIdPair.Value.IsNull)
                                    {
                                        if (oIdPair.Value.IsEffectivelyErased)//Sometimes the sortentstable is a bad object and gets erased because its owner doesn't include it 
                                        {
                                            using (Transaction oTransactionDest = m_oDatabase.TransactionManager.StartTransaction())
                                            {
                                                Autodesk.AutoCAD.DatabaseServices.DBObject oDBODest = oTransactionDest.GetObject(oIdPair.Value, OpenMode.ForWrite);

                                                if (oDBODest != null)
                                                {
                                                    oDBODest.Erase();
                                                }

                                                oTransactionDest.Commit();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {

                    }

                    // End-code blocks pass Null and skip this step; annotation styles pass the
                    // drawing's existing style id.
                    if (!targetStyleId.IsNull)
                    {
                        try
                        {
                            // Copy any annotation data as well (only from the standard annotation style)
                            Autodesk.AutoCAD.DatabaseServices.IdPair newPair = oIdMap.Lookup(oBlockTemplateId);
   
                            AnnotationUtil.addAnnotationDataToBlockDef(newPair.Value, targetStyleId);
                            AnnotationUtil.refreshRepresentations(newPair.Value);
                        }
                        catch
                        {
                        }
                    }


                    // If the implicit copy of the contained annotation block refs style refererenced the wrong menu annotation style then fix that now
                    foreach (KeyValuePair<ObjectId, ObjectId> keyValuePair in blockDefsToAnnotationStyleMap)
                    {
                        // Attaches again the styles that were detached before the clone, keyed by
                        // the cache block ids recorded in the map.
                        try
                        {
                            AnnotationUtil.addAnnotationDataToBlockDef(keyValuePair.Key, keyValuePair.Value);
                        }
                        catch 
                        { 
                        }
                    }

                }

                oTransaction.Commit();
            }
        }

        /// <summary>
        /// Walks a block definition and, recursively, the definitions of every block reference
        /// inside it. For each definition that carries an annotation style, it writes the block id
        /// and style id to blockStyleMap and sets the block's annotation data to Null. Errors at
        /// any level are swallowed, and the walk goes on with the next entity.
        /// </summary>
        private void ClearAnnotationStyleInBlock(Transaction oTransaction, ObjectId blockId, ref Dictionary<ObjectId, ObjectId> blockStyleMap)
        {
            try
            {
                ObjectId oStyleId = AnnotationUtil.getAnnotationStyleFromBlockDef(blockId);
                if (!oStyleId.IsNull)
                {
                    blockStyleMap[blockId] = oStyleId;
                    AnnotationUtil.addAnnotationDataToBlockDef(blockId, ObjectId.Null);
                }
            }
            catch { }

            try
            {
                BlockTableRecord oBlockTableRecord = oTransaction.GetObject(blockId, OpenMode.ForRead) as BlockTableRecord;
                foreach (ObjectId id in oBlockTableRecord)
                {
                    try 
                    { 
                        BlockReference oBlockReference = oTransaction.GetObject(id, OpenMode.ForRead) as BlockReference;
                        if (oBlockReference != null)
                        {
                            ClearAnnotationStyleInBlock(oTransaction, oBlockReference.BlockTableRecord, ref blockStyleMap);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Collects every entry of the named sub-dictionary under the PnP dictionary, with ids and
        /// keys in matching order. Unlike the four-argument overload, it neither opens the objects
        /// nor filters out erased ones. When the sub-dictionary is absent, both lists and
        /// objIdDictionary are left as passed in. The PnP dictionary itself must exist, or
        /// GetPnPDictionary throws.
        /// </summary>
        protected void GetStyles(Autodesk.AutoCAD.DatabaseServices.Transaction oTransaction, string strDictionaryName, ref ObjectId objIdDictionary, ref ObjectIdCollection objIds, ref List<string> styleNames)
        {
            DBDictionary oDictionary = GetPnPDictionary(m_oDatabase, oTransaction, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

            if (oDictionary.Contains(strDictionaryName))
            {
                objIdDictionary = oDictionary.GetAt(strDictionaryName);

                foreach (DBDictionaryEntry oEntry in (DBDictionary)oTransaction.GetObject(objIdDictionary, OpenMode.ForRead))
                {
                    objIds.Add(oEntry.Value);
                    styleNames.Add(oEntry.Key);
                }
            }
        }

        /// <summary>
        /// Same lookup as the overload above, but opens each entry as a Style, erased ones
        /// included, and keeps only those that are not erased. An entry that is not a Style makes
        /// the cast throw.
        /// </summary>
        protected void GetStyles(Autodesk.AutoCAD.DatabaseServices.Transaction oTransaction, string strDictionaryName, ref ObjectId objIdDictionary, ref ObjectIdCollection objIds)
        {
            DBDictionary oDictionary = GetPnPDictionary(m_oDatabase, oTransaction, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

            if (oDictionary.Contains(strDictionaryName))
            {
                objIdDictionary = oDictionary.GetAt(strDictionaryName);

                foreach (DBDictionaryEntry oEntry in (DBDictionary)oTransaction.GetObject(objIdDictionary, OpenMode.ForRead))
                {
                    Style oStyle = (Style)oTransaction.GetObject(oEntry.Value, OpenMode.ForRead, true);

                    if (!oStyle.IsErased)
                    {
                        objIds.Add(oStyle.ObjectId);
                    }
                }
            }
        }

        /// <summary>
        /// Tag-format counterpart of GetStyles: keeps the TagFormat entries of the sub-dictionary
        /// that are not erased.
        /// </summary>
        private void GetTags(Transaction oTransaction, string strDictionaryName, ref ObjectId objIdDictionary, ref ObjectIdCollection objIds)
        {
            DBDictionary oDictionary = GetPnPDictionary(m_oDatabase, oTransaction, OpenMode.ForRead);

            if (oDictionary.Contains(strDictionaryName))
            {
                objIdDictionary = oDictionary.GetAt(strDictionaryName);

                foreach (DBDictionaryEntry oEntry in (DBDictionary)oTransaction.GetObject(objIdDictionary, OpenMode.ForRead))
                {
                    TagFormat oTagFormat = (TagFormat)oTransaction.GetObject(oEntry.Value, OpenMode.ForRead, true);

                    if (!oTagFormat.IsErased)
                    {
                        objIds.Add(oTagFormat.ObjectId);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the class in the project's PnP database, reads that table's GraphicalStyleName
        /// attribute and resolves the name to a style id. Returns ObjectId.Null for an empty class
        /// name, a missing project, table or attribute, or any exception.
        /// </summary>
        private ObjectId GetDefaultGraphicStyleIdForClass(string className)
        {
            if (String.IsNullOrEmpty(className))
            {
                return ObjectId.Null;
            }
            ObjectId objIdGraphicStyleId = ObjectId.Null;
            try
            {
                PnPDatabase database = m_oPrj?.DataLinksManager?.GetPnPDatabase();
                if (database != null)
                {
                    if (database.Tables?.Contains(className) ?? false)
                    {
                        PnPTable oneTable = database.Tables[className];
                        if (oneTable != null)
                        {
                            string sNtgsName = oneTable.GetTableAttributeValue("GraphicalStyleName");
                            if (!string.IsNullOrEmpty(sNtgsName))
                            {
                                objIdGraphicStyleId = PnIDStyleUtils.GetStyleIdFromName(sNtgsName, false);
                            }
                        }
                    }
                }
            }
            catch { }
            return objIdGraphicStyleId;
        }

       /// <summary>
       /// Copies the linetypes that exist both in the cache file and in this drawing
       /// from the cache file into this drawing.
       /// </summary>
        public void CopyLineTypes()
        {
            // Both databases are needed, since names are compared across them and records are
            // cloned from one into the other.
            if (m_oDatabase == null || m_oCacheDatabase == null)
                return;

            // Despite its name, this list is filled with every linetype name in the cache
            // database.
            List<string> originalDestinationLinetypeNames = new List<string>();

            using (OpenCloseTransaction transaction = m_oCacheDatabase.TransactionManager
                                                                      .StartOpenCloseTransaction())
            {
                if (transaction.GetObject(m_oCacheDatabase.LinetypeTableId, OpenMode.ForRead)
                                                        as LinetypeTable is null)
                    return;

                foreach(var objId in transaction.GetObject(m_oCacheDatabase.LinetypeTableId,
                                                    OpenMode.ForRead) as LinetypeTable)
                {
                    LinetypeTableRecord ltableRecord = transaction.GetObject(objId, OpenMode.ForRead)
                                                                        as LinetypeTableRecord;
                    if (ltableRecord is not null)
                        originalDestinationLinetypeNames.Add(ltableRecord.Name);
                }

                transaction.Commit();
            }
                
            if(originalDestinationLinetypeNames is not null &&
                originalDestinationLinetypeNames.Count > 0)
            {
                // Holds the drawing's linetypes, other than ByBlock, ByLayer and Continuous, whose
                // names also appear in the cache. Only these are copied, so a linetype found only
                // in the cache is never added. For example, a drawing with DASHED and HIDDEN and a
                // cache with DASHED and CENTER copies only DASHED.
                List<string> cachedLinetypeNames = new List<string>();

                using (OpenCloseTransaction transaction = m_oDatabase.TransactionManager
                                                          .StartOpenCloseTransaction())
                {
                    if(transaction.GetObject(m_oDatabase.LinetypeTableId, OpenMode.ForRead)
                                                    as LinetypeTable is null)
                        return;

                    foreach (var objId in transaction.GetObject(m_oDatabase.LinetypeTableId,
                                                    OpenMode.ForRead) as LinetypeTable)
                    {
                        if(objId == m_oDatabase.ByBlockLinetype ||
                                        objId == m_oDatabase.ByLayerLinetype  ||
                                                objId == m_oDatabase.ContinuousLinetype)
                        {
                            continue;
                        }

                        try
                        {
                            LinetypeTableRecord ltableRecord = transaction.GetObject(objId, OpenMode.ForRead)
                                                                                as LinetypeTableRecord;

                            if (ltableRecord is not null && 
                                originalDestinationLinetypeNames.Contains(ltableRecord.Name))
                            {
                                cachedLinetypeNames.Add(ltableRecord.Name);
                            }
                        }
                        catch { }
                    }

                    transaction.Commit();
                }

                if(cachedLinetypeNames is not null && cachedLinetypeNames.Count > 0)
                {
                    CopyLinetypes(cachedLinetypeNames);
                }
                    
            }

            // Clones each named linetype from the cache with Replace, one name at a time, and then
            // toggles its shape scales. A failure for one name is swallowed, and the rest still
            // run.
            void CopyLinetypes(List<string> linetypeNames)
            {
                using (OpenCloseTransaction transaction = m_oCacheDatabase.TransactionManager
                                                          .StartOpenCloseTransaction())
                {
                    LinetypeTable linetypeTable = transaction.GetObject(m_oCacheDatabase.LinetypeTableId,
                                                                OpenMode.ForRead) as LinetypeTable;

                    if (linetypeTable is null)
                        return;
                    
                    linetypeNames.ForEach((string name) =>
                    {
                        try
                        {
                            // A name that is not in the cache's table is skipped.
                            if(!linetypeTable.Has(name))
                                return;

                            using (IdMapping oIdMap = new IdMapping())
                            {
                                oIdMap.DestinationDatabase = m_oDatabase;
                                ObjectIdCollection ids = new ObjectIdCollection();
                                ids.Add(linetypeTable[name]);

                                m_oCacheDatabase.WblockCloneObjects(ids, m_oDatabase.LinetypeTableId,
                                                        oIdMap, DuplicateRecordCloning.Replace, false);

                                // Toggle the shape scales so the shape pattern gets refreshed.
                                using (OpenCloseTransaction destTransaction = m_oDatabase.TransactionManager
                                                                         .StartOpenCloseTransaction())
                                {
                                    try
                                    {
                                        LinetypeTable ltable = destTransaction.GetObject(m_oDatabase.LinetypeTableId,
                                                                    OpenMode.ForRead) as LinetypeTable;

                                        LinetypeTableRecord ltableRecord = transaction
                                                  .GetObject(ltable[name], OpenMode.ForWrite) as LinetypeTableRecord;

                                        // For each dash that has a shape, the scale is set to
                                        // another value and then back. A scale of 0.5 goes to 1.0
                                        // and back to 0.5; a scale of 0 goes to 1 and back to 0,
                                        // because doubling 0 would change nothing.
                                        for (int i = 0; i < ltableRecord.NumDashes; i++)
                                        {
                                            if (!ltableRecord.ShapeStyleAt(i).IsNull)
                                            {
                                                double scale = ltableRecord.ShapeScaleAt(i);

                                                ltableRecord.SetShapeScaleAt(i, (scale == 0) ? 1d : (2d * scale));
                                                ltableRecord.SetShapeScaleAt(i, scale);
                                            }
                                        }
                                    }
                                    catch { }

                                    destTransaction.Commit();
                                }
                            }
                        }
                        catch { }
                    });

                    transaction.Commit();
                }
            }

        }

        /// <summary>
        /// For each end-connection picklist item, copies the block named by its description from
        /// the cache when the cache has that block, using CopyBlockDefinition with no annotation
        /// style. Does nothing when the project has no end-connection picklist.
        /// </summary>
        private void CopyEndCodes()
        {
            Project oPnIDProject;
            if (m_oPrj == null)
            {
                oPnIDProject = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("PnId");
            }
            else
            {
                oPnIDProject = m_oPrj;
            }

            // The picklist is read from m_oPrj, or from the "PnId" project part when m_oPrj is
            // null.
            if (oPnIDProject.Picklists.Contains(Autodesk.ProcessPower.ProjectManager.Project.PicklistEndConnection))
            {
                PnPPicklist oEndCodes = oPnIDProject.Picklists[Autodesk.ProcessPower.ProjectManager.Project.PicklistEndConnection];
                using (Autodesk.AutoCAD.DatabaseServices.Transaction oTransaction = m_oCacheDatabase.TransactionManager.StartTransaction())
                {
                    BlockTable btrTransactionTable = (BlockTable)oTransaction.GetObject(m_oCacheDatabase.BlockTableId, OpenMode.ForRead);

                    foreach (PnPPicklistItem item in oEndCodes)
                    {
                        string strBlkName = item.Description; // The block name is stored in Description.
                        if (!String.IsNullOrEmpty(strBlkName) && btrTransactionTable.Has(strBlkName))
                        {
                            CopyBlockDefinition(strBlkName, ObjectId.Null);
                        }
                    }

                    oTransaction.Commit();
                }
            }
        }

        /// <summary>
        /// Updates each existing style in objIds from the cache style of the same name. For each
        /// style it clones the cache style into objIdDict, assigns the clone's settings onto the
        /// existing style and removes the clone's dictionary entry. It also redefines a
        /// pre-existing block the clone points at, and records in m_mapBtrIds and
        /// m_styleIdsToFromDyn what ExecuteSyncStyles needs to update the assets. A style with no
        /// cache counterpart is left unchanged but still gets its dynamic-status check.
        /// </summary>
        protected void CopyStyles(Autodesk.AutoCAD.DatabaseServices.Transaction oTransaction, ObjectIdCollection objIds, ObjectId objIdDict, StyleType nType)
        {
            Project oPnIDProject;
            if (m_oPrj == null)
            {
                oPnIDProject = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("PnId");
            }
            else
            {
                oPnIDProject = m_oPrj;
            }

            PnPDatabase oPnPDatabase = oPnIDProject.DataLinksManager.GetPnPDatabase();
            foreach (ObjectId id in objIds)
            {
                bool bWasDynamicStyle = false, bIsDynamicStyle = false, bIsConnector = false;

                try
                {
                    // Dynamic status is checked only for graphic styles; for other types, or when
                    // the check throws, it stays false.
                    bWasDynamicStyle = nType == StyleType.kStyle && AssetStyle.StyleRequiresDynamicAsset(id); 
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {

                }

                Style oStyle = (Style)oTransaction.GetObject(id, OpenMode.ForWrite);//Style already exists in this file

                // Styles whose class is a kind of Connectors are kept out of the dynamic
                // conversion below.
                if (oPnPDatabase.Tables.Contains(oStyle.ClassName))
                {
                    bIsConnector = oPnPDatabase.Tables[oStyle.ClassName].IsKindOf("Connectors");
                }

                ObjectId objResults = WblockCloneStyle(oStyle.Name, objIdDict, nType);//Get the clone from the cache file

                if (!objResults.IsNull)
                {
                    Style oStyleClone = (Style)oTransaction.GetObject(objResults, OpenMode.ForWrite);//Clone from the cache file

                    // When the cache style has a different runtime type, the loop moves on to the
                    // next id at once, so nothing is assigned or recorded for this style.
                    if (oStyle.GetType() != oStyleClone.GetType())
                    {
                        continue; 
                    }

                    if (oStyle.BlockTableRecord != oStyleClone.BlockTableRecord)
                    {
                        // Remember the new BlockTableRecord so the assets can be reassigned later
                        if (!oStyleClone.BlockTableRecord.IsNull)
                            m_mapBtrIds.Add(id, oStyleClone.BlockTableRecord);
                    }

                    // Only blocks that existed before the sync are redefined, and each only once,
                    // because its id is removed from the snapshot here. Graphic styles redefine
                    // with no annotation style, annotation and 3D annotation styles pass the
                    // existing style id, and tag formats never reach this switch.
                    if (m_oldBtrIds.Contains(oStyleClone.BlockTableRecord))
                    {
                        m_oldBtrIds.Remove(oStyleClone.BlockTableRecord);

                        try
                        {
                            BlockTableRecord blockTableRecord = (BlockTableRecord)oTransaction.GetObject(oStyleClone.BlockTableRecord, OpenMode.ForRead);

                            switch (nType)
                            {
                                case StyleType.kStyle:
                                    CopyBlockDefinition(blockTableRecord.Name, ObjectId.Null);
                                    break;
                                case StyleType.kAnnotation:
                                case StyleType.k3dAnnotation:
                                    CopyBlockDefinition(blockTableRecord.Name, id);
                                    break;
                            }
                        }
                        catch
                        {
                        }
                    }
              
                    // Dispatches on the exact runtime type name, so a subclass with another name
                    // gets no Assign. Asset styles and line styles first fix up the dependent
                    // auto-nozzle or flow-arrow style that the clone brought along into objIdDict.
                    switch (oStyleClone.GetType().Name)
                    {
                        case "AssetStyle":
                            {
                                AssetStyle oAssetStyleClone = (AssetStyle)oStyleClone;
                                ObjectId objAutoStyle = (oAssetStyleClone).AutoNozzleStyleId;
                                if (!objAutoStyle.IsNull)
                                {
                                    //We need to fixup the autostyleid on any clones
                                    InternalUtility.FixImplicitlyClonedDependentStyle(
                                                        objAutoStyle, objIdDict, oStyleClone);
                                }

                                if ((oStyle as AssetStyle) != null)
                                {
                                    ((AssetStyle)oStyle).Assign(oAssetStyleClone);
                                }
                                break;
                            }
                        case "LineStyle":
                            {
                                LineStyle oLineStyleClone = (LineStyle)oStyleClone;
                                ObjectId objFlowArrow = (oLineStyleClone).FlowArrowStyleId;
                                if (!objFlowArrow.IsNull)
                                {
                                    //We need to fixup the flow arrow style id on any clones
                                    InternalUtility.FixImplicitlyClonedDependentStyle(
                                                   objFlowArrow, objIdDict, oStyleClone);
                                }

                                if ((oStyle as LineStyle) != null)
                                {
                                    ((LineStyle)oStyle).Assign(oLineStyleClone);
                                }
                                break;
                            }
                        case "AnnotationStyle":
                            {
                                ((AnnotationStyle)oStyle).Assign((AnnotationStyle)oStyleClone);
                                break;
                            }
                        case "OffPageConnectorStyle":
                            {
                                ((OffPageConnectorStyle)oStyle).Assign((OffPageConnectorStyle)oStyleClone);
                                break;
                            }
                        case "Style":
                            {
                                oStyle.Assign(oStyleClone);
                                break;
                            }
                    }


                    // Once its settings are on the existing style, the clone's entry is removed
                    // from the drawing's dictionary by name. A failure here is ignored.
                    try
                    {
                        DBDictionary oDictionary = (DBDictionary)oTransaction.GetObject(objIdDict, OpenMode.ForWrite);
                        oDictionary.Remove(oStyleClone.Name);
                    }
                    catch (System.Exception)
                    {
                    }
                }

                try
                {
                    // Read after Assign, so it reflects the block the style points at now.
                    bIsDynamicStyle = nType == StyleType.kStyle && Autodesk.ProcessPower.PnIDObjects.DynamicAsset.BlockRequiresDynamicAsset(oStyle.BlockTableRecord);
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {

                }

                // A change in either direction queues the style: false before and true after adds
                // the id, while true before and after does not.
                if (bWasDynamicStyle != bIsDynamicStyle && !bIsConnector)
                {
                    m_styleIdsToFromDyn.Add(id);
                }

                // If this is an "old" asset then we want to find its corresponding btr and add it to the map so the assets can be updated
                if (nType == StyleType.kStyle & bWasDynamicStyle & bIsDynamicStyle)
                {
                    // A style that is dynamic both before and after is mapped to its own current
                    // block, which makes ExecuteSyncStyles re-apply it to the dynamic assets that
                    // use it.
                    if (!m_mapBtrIds.ContainsKey(id))
                        m_mapBtrIds.Add(id, oStyle.BlockTableRecord);
                }
            }
        }

        /// <summary>
        /// For each tag format in objIds, clones the cache entry of the same name and copies its
        /// FormatString, Description and FlagValue onto the existing record. The clone's entry is
        /// then removed from the drawing's dictionary. A format with no cache counterpart is left
        /// unchanged, and exceptions are not caught here.
        /// </summary>
        private void CopyTags(Autodesk.AutoCAD.DatabaseServices.Transaction oTransaction, ObjectIdCollection objIds, ObjectId objIdDict, StyleType nType)
        {
            foreach (ObjectId id in objIds)
            {
                TagFormat oTagFormat = (TagFormat)oTransaction.GetObject(id, OpenMode.ForWrite);
                ObjectId objResults = WblockCloneStyle(oTagFormat.Name, objIdDict, nType);

                if (!objResults.IsNull)
                {
                    TagFormat oTagFormatClone = (TagFormat)oTransaction.GetObject(objResults, OpenMode.ForWrite);
                    // Only these three properties are taken from the clone; the existing record
                    // keeps its own id and name.
                    oTagFormat.FormatString = oTagFormatClone.FormatString;
                    oTagFormat.Description = oTagFormatClone.Description;
                    oTagFormat.FlagValue = oTagFormatClone.FlagValue;

                    DBDictionary oDict = (DBDictionary)oTransaction.GetObject(objIdDict,
                                                                              OpenMode.ForWrite, false);
                    oDict.Remove(oTagFormatClone.Name);
                }
            }
        }

        /// <summary>
        /// Clones the cache record named strName, from the dictionary chosen by nType, into the
        /// drawing dictionary objIdDict, and returns the clone's id from the mapping. Returns
        /// ObjectId.Null on any exception, including a name or dictionary missing from the cache.
        /// </summary>
        private ObjectId WblockCloneStyle(string strName, ObjectId objIdDict, StyleType nType)
        {
            ObjectId objResults = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;

            try
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction oTransaction =
                                                                    m_oCacheDatabase.TransactionManager.StartTransaction())
                {
                    ObjectId objIdChild = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
                    DBDictionary dict = GetPnPDictionary(m_oCacheDatabase, oTransaction, OpenMode.ForRead);

                    switch (nType)
                    {
                        case StyleType.kStyle:
                            objIdChild = dict.GetAt("PNP_STYLES");
                            break;
                        case StyleType.kAnnotation:
                            objIdChild = dict.GetAt("PNP_ANNOTATIONSTYLES");
                            break;
                        case StyleType.kTag:
                            objIdChild = dict.GetAt("PNP_TAGFORMAT");
                            break;
                        case StyleType.k3dAnnotation:
                            objIdChild = dict.GetAt("PNP_3DANNOTATIONSTYLES");
                            break;
                    }

                    ObjectId objIdStyle = ((DBDictionary)oTransaction.GetObject(objIdChild, OpenMode.ForRead)).GetAt(strName);

                    using (IdMapping oIdMap = new IdMapping())
                    {
                        Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection ids = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
                        ids.Add(objIdStyle);
                        // DuplicateRecordCloning.Ignore is used here, whereas blocks and linetypes
                        // are cloned with Replace.
                        m_oCacheDatabase.WblockCloneObjects(ids, objIdDict, oIdMap, Autodesk.AutoCAD.DatabaseServices.DuplicateRecordCloning.Ignore, false);
                        Autodesk.AutoCAD.DatabaseServices.IdPair pairResult = (Autodesk.AutoCAD.DatabaseServices.IdPair)oIdMap.Lookup(objIdStyle);
                        objResults = pairResult.Value;
                    }
                }
            }
            catch { }

            return objResults;
        }

        /// <summary>
        /// Returns the Autodesk_PNP entry of the named objects dictionary, opened in the requested
        /// mode. A database without that entry makes GetAt throw, and IsDatabaseOutOfDate treats
        /// that throw as a drawing with no PnP data.
        /// </summary>
        private static DBDictionary GetPnPDictionary(Database oDatabase, Transaction oTransaction, OpenMode nMode)
        {
            DBDictionary oTaskAppDict = null;
            oTaskAppDict =
                (DBDictionary)oTransaction.GetObject(oDatabase.NamedObjectsDictionaryId, OpenMode.ForRead);
            return (DBDictionary)oTransaction.GetObject(oTaskAppDict.GetAt("Autodesk_PNP"), nMode);
        }

        /// <summary>
        /// Unlocks layers, calls Refresh on every dynamic asset in model and paper space in one
        /// committed transaction, and then relocks the same layers. On an AutoCAD exception it
        /// relocks and returns false; one failing asset ends the whole walk, and the uncommitted
        /// transaction discards the refreshes made so far.
        /// </summary>
        public bool RefreshDynamicAssets()
        {
            ObjectIdCollection lockedLayerIds = new ObjectIdCollection();

            try
            {
                PnIDObjects.Utils.setLayerUnLock(m_oDatabase, lockedLayerIds);

                using (Transaction oTransaction = m_oDatabase.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable = (BlockTable)oTransaction.GetObject(m_oDatabase.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord modelSpace = (BlockTableRecord)oTransaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    BlockTableRecord paperSpace = (BlockTableRecord)oTransaction.GetObject(blockTable[BlockTableRecord.PaperSpace], OpenMode.ForRead);

                    BlockTableRecordEnumerator btre = modelSpace.GetEnumerator();
                    while (btre.MoveNext())
                    {
                        DBObject dbObject = oTransaction.GetObject(btre.Current, OpenMode.ForRead);

                        if (dbObject is DynamicAsset)
                        {
                            DynamicAsset dynAsset = (DynamicAsset)dbObject;

                            dynAsset.UpgradeOpen();
                            dynAsset.Refresh();
                        }
                    }
                    btre.Dispose();

                    btre = paperSpace.GetEnumerator();
                    while (btre.MoveNext())
                    {
                        DBObject dbObject = oTransaction.GetObject(btre.Current, OpenMode.ForRead);

                        if (dbObject is DynamicAsset)
                        {
                            DynamicAsset dynAsset = (DynamicAsset)dbObject;

                            dynAsset.UpgradeOpen();
                            dynAsset.Refresh();
                        }
                    }
                    btre.Dispose();

                    oTransaction.Commit();
                }

                PnIDObjects.Utils.setLayerLock(m_oDatabase, lockedLayerIds);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                PnIDObjects.Utils.setLayerLock(m_oDatabase, lockedLayerIds);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Refreshes every annotation in model and paper space and commits, always returning true.
        /// An AutoCAD exception stops the walk, and the transaction is disposed without a commit,
        /// discarding the edits made so far. Layers are not unlocked here.
        /// </summary>
        public virtual bool RefreshAnnotations()
        {            
            try
            {
                using (Transaction oTransaction = m_oDatabase.TransactionManager.StartTransaction())
                {
                    BlockTable oBtrTable = (BlockTable)oTransaction.GetObject(m_oDatabase.BlockTableId, OpenMode.ForRead);

                    BlockTableRecord oBtrModelSpace = (BlockTableRecord)oTransaction.GetObject(oBtrTable[BlockTableRecord.ModelSpace],
                                                                                               OpenMode.ForRead);
                    BlockTableRecord oBtrPaperSpace = (BlockTableRecord)oTransaction.GetObject(oBtrTable[BlockTableRecord.PaperSpace],
                                                                                               OpenMode.ForRead);
               
                    using (BlockTableRecordEnumerator oBtre = oBtrModelSpace.GetEnumerator())
                    {
                        while (oBtre.MoveNext())
                        {
                            if (AnnotationUtils.IsAnnotation(oBtre.Current))
                            {
                                RefreshAnnotation(oTransaction, oBtre.Current);
                            }
                        }
                    }
                
                    using (BlockTableRecordEnumerator oBtrePaperSpace = oBtrPaperSpace.GetEnumerator())
                    {
                        while (oBtrePaperSpace.MoveNext())
                        {
                            if (AnnotationUtils.IsAnnotation(oBtrePaperSpace.Current))
                            {
                                RefreshAnnotation(oTransaction, oBtrePaperSpace.Current);
                            }
                        }
                    }
                
                    oTransaction.Commit();
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception) //if an entity is on a locked layer, IsAnnotation() throws an e 
            {
            }

            return true;
        }

        /// <summary>
        /// Calls AnnotationUtils.Refresh, then assigns the entity's own layer back to it, which
        /// opens it for write and marks it modified.
        /// </summary>
        private void RefreshAnnotation(Transaction oTransaction, ObjectId objId)
        {
            AnnotationUtils.Refresh(objId);
  
            Entity oEntityAnnotation = (Entity)oTransaction.GetObject(objId, OpenMode.ForWrite);//Sets the layer to regen the annotation.

            oEntityAnnotation.LayerId = oEntityAnnotation.LayerId;
        }

        /// <summary>
        /// Works like RefreshDynamicAssets, but re-applies each dynamic asset's style while keeping
        /// its style override flags. Failures for a single asset are swallowed, so one bad asset
        /// does not stop the walk.
        /// </summary>
        public bool RefreshOPCForMigration()
        {
            ObjectIdCollection lockedLayerIds = new ObjectIdCollection();

            try
            {
                PnIDObjects.Utils.setLayerUnLock(m_oDatabase, lockedLayerIds);

                using (Transaction oTransaction = m_oDatabase.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable = (BlockTable)oTransaction.GetObject(m_oDatabase.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord modelSpace = (BlockTableRecord)oTransaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    BlockTableRecord paperSpace = (BlockTableRecord)oTransaction.GetObject(blockTable[BlockTableRecord.PaperSpace], OpenMode.ForRead);

                    BlockTableRecordEnumerator btre = modelSpace.GetEnumerator();

                    while (btre.MoveNext())
                    {
                        DBObject dbObject = oTransaction.GetObject(btre.Current, OpenMode.ForRead);

                        if (dbObject is DynamicAsset)
                        {
                            DynamicAsset dynAsset = (DynamicAsset)dbObject;

                            try
                            {
                                dynAsset.UpgradeOpen();

                                int styleOverrideFlags = Utils.getStyleOverrideFlags(dynAsset);
                                dynAsset.ReApplyStyle();
                                Utils.setStyleOverrideFlags(dynAsset, styleOverrideFlags);
                            }
                            catch
                            { }
                        }
                    }

                    btre.Dispose();
                    btre = paperSpace.GetEnumerator();

                    while (btre.MoveNext())
                    {
                        DBObject dbObject = oTransaction.GetObject(btre.Current, OpenMode.ForRead);

                        if (dbObject is DynamicAsset)
                        {
                            DynamicAsset dynAsset = (DynamicAsset)dbObject;

                            try
                            {
                                dynAsset.UpgradeOpen();
                                int styleOverrideFlags = Utils.getStyleOverrideFlags(dynAsset);
                                dynAsset.ReApplyStyle();
                                Utils.setStyleOverrideFlags(dynAsset, styleOverrideFlags);
                            }
                            catch
                            { }
                        }
                    }

                    btre.Dispose();
                    oTransaction.Commit();
                }

                PnIDObjects.Utils.setLayerLock(m_oDatabase, lockedLayerIds);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                PnIDObjects.Utils.setLayerLock(m_oDatabase, lockedLayerIds);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlocks layers, runs Utils.UpdateLineGaps on the model and paper space block ids inside
        /// a committed transaction, and then relocks. On an AutoCAD exception it relocks and
        /// returns false.
        /// </summary>
        public bool RefreshLineGaps()
        {
            ObjectIdCollection lockedLayerIds = new ObjectIdCollection();

            try
            {
                PnIDObjects.Utils.setLayerUnLock(m_oDatabase, lockedLayerIds);

                using (Transaction oTransaction = m_oDatabase.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable = (BlockTable)oTransaction.GetObject(m_oDatabase.BlockTableId, OpenMode.ForRead);

                    Utils.UpdateLineGaps(blockTable[BlockTableRecord.ModelSpace]);
                    Utils.UpdateLineGaps(blockTable[BlockTableRecord.PaperSpace]);

                    oTransaction.Commit();
                }

                PnIDObjects.Utils.setLayerLock(m_oDatabase, lockedLayerIds);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                PnIDObjects.Utils.setLayerLock(m_oDatabase, lockedLayerIds);

                return false;
            }

            return true;
        }
        #endregion
    }
}
