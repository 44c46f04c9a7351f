using System;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.Drawings2d
{
    /// <summary>
    /// Business object for one row of the drawings table, owning the links to its view defs and its
    /// single settings row.
    /// </summary>
    internal class DwgSheetDef : BusinessObject, IDwgSheetDef
    {
        // Define the table schema
        internal static string m_DwgSheetDefTBLNAME = "PnPDrawings";
        // Column names
        internal static string m_DwgNameCOLNAME = "Dwg Name";
        internal static string m_DwgPathCOLNAME = "Path";
        internal static string m_DwgGuidCOLNAME = "PnPDrawingGuid";
        internal static string m_DwgTemplateNameCOLNAME = "DwgTemplateName";
        internal static string m_DwgVersion = "DwgVersion";

        // Relationship names
        internal static string m_SheetDefToViewDefsRELNAME = "PnPDwg2d_SheetDefToViewDefs";
        internal static string m_STV_o_SheetDefROLENAME = "STV_o_SheetDef";
        internal static string m_STV_d_ViewDefsROLENAME = "STV_d_ViewDefs";

        internal static string m_SheetDefToSettingsRELNAME = "PnPDwg2d_SheetDefToSettings";
        internal static string m_STS_o_SheetDefROLENAME = "STS_o_SheetDef";
        internal static string m_STS_d_SettingsROLENAME = "STS_d_Settings";

        // Collects the views
        internal DwgViewDefs m_dwgViewDefs;

        // Function required for nested object referencing.
        // Needs to be last in the inheritance tree.
        protected DwgSheetDef()
        {
        }

        public DwgSheetDef(DwgSheetDefs sheetDefs, PnPRow row)
        {
            // If initialisation throws, the finally block disposes the half-built object before
            // the exception propagates.
            bool failed = true;

            try
            {
                this.InitializeFromRow(sheetDefs, row);
                this.m_dwgViewDefs = new DwgViewDefs(this);
                failed = false;
            }
            finally
            {
                if (failed)
                {
                    base.Dispose(true);
                }
            }
        }

        public DwgSheetDef(DwgSheetDefs sheetDefs, string dwgName, string dwgTemplateName)
        {
            bool failed = true;
            try
            {
                // These are FYI only at the moment...
                this.NewRow(sheetDefs, this.GetOrCreateTable(sheetDefs.ProjectDatabase));
                this.DwgName = dwgName;
                this.DwgTemplateName = dwgTemplateName;
                // This must come last...
                this.m_dwgViewDefs = new DwgViewDefs(this);
                failed = false;
            }
            finally
            {
                if (failed)
                {
                    base.Dispose(true);
                }
            }
        }

        //////////////////// Table Schema Definition
        protected override string GetTableName()
        {
            return DwgSheetDef.m_DwgSheetDefTBLNAME;
        }

        protected override PnPTable CreateSchema(PnPDatabase db)
        {
            PnPTables tables = db.Tables;
            PnPTable defTable = tables[DwgSheetDef.m_DwgSheetDefTBLNAME];
            GC.KeepAlive(this);
            return defTable;
        }

        // Implementation of IComparable...
        public virtual int CompareTo(object obj)
        {
            int rslt;

            // Get the types
            Type otherType = typeof(DwgSheetDef);

            // Treat exact type mismatch as an exception...
            if (obj.GetType() != otherType)
            {
                throw new ArgumentException("object is not a SheetDef");
            }
            else
            {
                // OK, we have a candidate, is it good!#$%
                string objVal = (obj as DwgSheetDef).DwgName;
                // The argument's name is compared against this one, so ordering is reversed from
                // the usual this-versus-other; a null name on the argument throws.
                rslt = objVal.CompareTo(this.DwgName);
            }

            GC.KeepAlive(this);
            return rslt;
        }

        // One time creation of schema
        public static void CreateDatabaseSchema(PnPDatabase db)
        {
            PnPTables tables = db.Tables;
            PnPTable defTable = tables[DwgSheetDef.m_DwgSheetDefTBLNAME];
            // This is a place to create a default table and columns
            PnPColumns columns = defTable.Columns;

            // Check for existing
            string columnName = m_DwgTemplateNameCOLNAME;
            // Columns are added only when missing, so this can run again on an existing database
            // without error.
            if (false == columns.Contains(columnName))
            {
                BusinessObject.CreateStringSchema(defTable, m_DwgTemplateNameCOLNAME, 255);
            }

            // Check for existing
            columns = defTable.Columns;
            columnName = DwgSheetDef.m_DwgVersion;
            if (false == columns.Contains (columnName))
			{	BusinessObject.CreateInt32Schema (defTable, DwgSheetDef.m_DwgVersion);
			}

            // One sheet def to many view defs.
            BusinessObject.CreateRelationshipSchema(db,
                        DwgSheetDef.m_SheetDefToViewDefsRELNAME,
                        DwgSheetDef.m_STV_o_SheetDefROLENAME, RoleCardinality.rcONE,
                        DwgSheetDef.m_STV_d_ViewDefsROLENAME, RoleCardinality.rcMANY);

            // One sheet def to exactly one settings row.
            BusinessObject.CreateRelationshipSchema(db,
                        DwgSheetDef.m_SheetDefToSettingsRELNAME,
                        DwgSheetDef.m_STS_o_SheetDefROLENAME, RoleCardinality.rcONE,
                        DwgSheetDef.m_STS_d_SettingsROLENAME, RoleCardinality.rcONE);

            // View def schema is created last, after the relationships it belongs to.
            DwgViewDef.CreateDatabaseSchema(db);
        }

        ////////// Public interface
        public static string TableName
        {
            get
            {
                return DwgSheetDef.m_DwgSheetDefTBLNAME;
            }
        }

        // Probably should not allow for these to be set...
        // They will probably be specified by the projecdb and are stand alone limit...
        public virtual string DwgName
        {
            get
            {
                return this.GetStringProperty(m_DwgNameCOLNAME);
            }
            set
            {
                // Null or empty names are rejected with InvalidOperationException, not
                // ArgumentException.
                if (string.IsNullOrEmpty(value))
                {
                    throw new System.InvalidOperationException();
                }
                else
                {
                    this.SetStringProperty(m_DwgNameCOLNAME, value);
                }
            }
        }

        public virtual string DwgPath
        {
            get
            {
                return this.GetStringProperty(m_DwgPathCOLNAME);
            }
        }

        public virtual string DwgGuid
        {
            get
            {
                return this.GetStringProperty(m_DwgGuidCOLNAME);
            }
        }

        public virtual string DwgTemplateName
        {
            get
            {
                return this.GetStringProperty(m_DwgTemplateNameCOLNAME);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new System.InvalidOperationException();
                }
                else
                {
                    this.SetStringProperty(m_DwgTemplateNameCOLNAME, value);
                }
            }
        }

        public virtual IDwgSettings DwgSettings
        {
            get
            {
                DwgSettings rslt = null;
                PnPRow row = this.GetConnected(m_SheetDefToSettingsRELNAME,
                        m_STS_o_SheetDefROLENAME,
                        m_STS_d_SettingsROLENAME, 0);
                if (null != row)
                {
                    rslt = new DwgSettings(row);
                }
                return rslt;
            }
            set
            {
                BusinessObject boValue = value as BusinessObject;

                // A settings object that is not a BusinessObject, or has row id -1, throws
                // ArgumentException.
                if (null != boValue && -1 != boValue.GetRowId())
                {
                    PnPRow row = this.GetConnected(m_SheetDefToSettingsRELNAME,
                            m_STS_o_SheetDefROLENAME,
                            m_STS_d_SettingsROLENAME, 0);
                    // Any existing settings row is deleted before the new one is connected,
                    // keeping the one-to-one link.
                    if (null != row)
                    {
                        // There can only be one...
                        this.DeleteConnected(m_SheetDefToSettingsRELNAME,
                            m_STS_o_SheetDefROLENAME,
                            m_STS_d_SettingsROLENAME, row);
                    }

                    // Connect the current value
                    this.Connect(m_SheetDefToSettingsRELNAME,
                        m_STS_o_SheetDefROLENAME,
                        m_STS_d_SettingsROLENAME, boValue.GetRow());
                    GC.KeepAlive(this);
                }
                else
                {
                    throw new System.ArgumentException();
                }
            }
        }

        // Collection of view defs
        // These are the other pieces that make up the sheet.
        public virtual IDwgViewDefs DwgViewDefs
        {
            get
            {
                return this.m_dwgViewDefs;
            }
        }

        public virtual int DwgVersion
        {
            get
            {
                int nRslt = 0;
                // Databases whose table lacks the version column read as version 0; the setter
                // likewise does nothing there.
                if (null != this.ProjectDatabase && this.ProjectDatabase.Tables[DwgSheetDef.m_DwgSheetDefTBLNAME].Columns.Contains(DwgSheetDef.m_DwgVersion))
				{
					// A null column value also reads as 0.
					if (this.GetRow().IsNull(DwgSheetDef.m_DwgVersion))
					{
						return 0;
					}
					else
					{
						nRslt = this.GetInt32Property(DwgSheetDef.m_DwgVersion);
					}

                }

                GC.KeepAlive(this);
                return nRslt;
            }
            set
            {
                if (null != this.ProjectDatabase && this.ProjectDatabase.Tables[DwgSheetDef.m_DwgSheetDefTBLNAME].Columns.Contains(DwgSheetDef.m_DwgVersion))
                {
                    this.SetInt32Property(DwgSheetDef.m_DwgVersion, value);
                }
            }
        }

        public virtual void Erase()
        {
            // Now in this system the dwg settings are not part of a collection.
            IDwgSettings settings = this.DwgSettings;
            // Settings are unlinked before being erased so no link is left pointing at the deleted
            // row.
            if (null != settings)
            {
                this.DisconnectAll(m_SheetDefToSettingsRELNAME,
                    m_STS_o_SheetDefROLENAME, m_STS_d_SettingsROLENAME);
                settings.Erase();
            }

            // Force it to fixup the views
            IDwgViewDefs viewDefs = this.DwgViewDefs;
            // All view links are dropped before this row is deleted; the views themselves are not
            // erased here.
            this.DisconnectAll(m_SheetDefToViewDefsRELNAME,
                m_STV_o_SheetDefROLENAME, m_STV_d_ViewDefsROLENAME);
            this.Delete();
        }

        // DwgEdit 
        public void CollectRelatedRowIds(PnPRowIdArray rowids, bool bWithErased)
        {
            // When erased rows are wanted, ids from the sheet cache come first, ahead of the
            // current ids.
            if (bWithErased)
            {
                // May have erased ids as part of cache

                // First get cached ids (may include erased objects of this sheetdef)
                int iCacheId = this.GetRowId();
                PnPRowIdArray erasedSheetIds = this.SheetDefs.GetSheetCache(iCacheId);
                if (null != erasedSheetIds)
                {
                    PnPDatabase thisDb = this.SheetDefs.ProjectDatabase; //Outside of collection we don't have a sheetdefs, but we may still have a CBOProject and a database!
                    foreach (int rowId in erasedSheetIds)
                    { //Cached ids might no longer be deleted. e.g. dwgconverter never actually commits erases to db until save()...for dwg cache that is still current it needs to check ids of erased and non-erased items
                        // A cached id is kept only if that row is deleted; with no database every
                        // cached id is kept.
                        if (null == thisDb || thisDb.IsRowDeleted(rowId))
                        {   //this may be null for correctly cached deleted sheets
                            rowids.AddLast(rowId);
                        }
                    }
                }
            }

            //Collect the current Ids
            this.CollectRelatedRowIds(rowids);
        }

        // BEditor
        public override void CollectRelatedRowIds(PnPRowIdArray rowids)
        {
            DwgViewDefs defs = this.DwgViewDefs as DwgViewDefs;
            if (null != defs)
            {
                defs.CollectRelatedRowIds(rowids);
            }
            GC.KeepAlive(this);
        }

        public bool ConnectDwgViewDef(int rowId)
        {
            bool result = false;

            // Unknown row ids return false without connecting.
            PnPRow row = this.ProjectDatabase.GetRow(rowId);
            if (null != row)
            {
                result = this.Connect(m_SheetDefToViewDefsRELNAME,
                        m_STV_o_SheetDefROLENAME,
                        m_STV_d_ViewDefsROLENAME, row);
                GC.KeepAlive(this);
            }

            return result;
        }

        public bool DisconnectDwgViewDef(int rowId)
        {
            bool result = false;

            PnPRow row = this.ProjectDatabase.GetRow(rowId);
            if (null != row)
            {
                result = this.Disconnect(m_SheetDefToViewDefsRELNAME,
                        m_STV_o_SheetDefROLENAME,
                        m_STV_d_ViewDefsROLENAME, row);
                GC.KeepAlive(this);
            }

            return result;
        }

        public PnPRowIdArray ConnectedDwgViewDefs()
        {
            PnPRowIdArray iLst = new PnPRowIdArray();

            int[] theConnects = this.GetAllConnected(m_SheetDefToViewDefsRELNAME,
                    m_STV_o_SheetDefROLENAME,
                    m_STV_d_ViewDefsROLENAME);

            for (int i = 0; i < theConnects.Length; ++i)
            {
                iLst.AddLast(theConnects[i]);
            }

            GC.KeepAlive(this);
            return iLst;
        }

        public void CacheViewRelatedIds(IDwgViewDef viewDef)
        {
            // first cache all the ids (that way we have a 
            // valid list of changed rowids after the save)
            if (null != viewDef)
            {
                BusinessObject view = viewDef as BusinessObject;
                // Get the database specific id list
                int rowId = this.GetRowId();
                // With no cache entry for this sheet nothing is recorded.
                PnPRowIdArray rowids = this.SheetDefs.GetSheetCache(rowId);

                if (null != rowids)
                {
                    // Add in the disconnected object...
                    // does not erase the item itself
                    rowids.AddLast(view.GetRowId());
                    view.CollectRelatedRowIds(rowids);
                }
            }
            GC.KeepAlive(this);
        }

        public virtual void CacheDwgQueryRelatedIds(IDwgViewDef viewDef)
        {
            // first cache all the ids (that way we have a 
            // valid list of changed rowids after the save)
            if (null != viewDef)
            {
                BusinessObject viewqry = viewDef.DwgQuery as DwgQuery;
                // Get the database specific id list
                int rowId = this.GetRowId();
                PnPRowIdArray rowids = this.SheetDefs.GetSheetCache(rowId);
                
                // A view without a query, or one whose query is not a DwgQuery, adds nothing.
                if (null != rowids && null != viewqry)
                {
                    // Add in the disconnected object...
                    // does not erase the item itself from the dwg call
                    rowids.AddLast(viewqry.GetRowId());
					viewqry.CollectRelatedRowIds(rowids);
				}
            }
            GC.KeepAlive(this);
        }

        // Dwg Mapping. This function must be called prior to connecting/disconnecting
        // dwg views or making changes to dwg settings.
        public void ClearSheetIdsCache()
        {
            //Dwg Edit
            DwgSheetDefs defs = this.SheetDefs;
            int rowId = this.GetRowId();
            // Clears this sheet's cached ids so the cache only collects changes made after this
            // call.
            defs.ClearSheetCache(rowId);
            GC.KeepAlive(this);
        }
    }
}
