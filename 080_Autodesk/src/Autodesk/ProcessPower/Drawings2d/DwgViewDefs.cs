using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.Drawings2d
{
    /// <summary>
    /// Collection view over the view defs linked to one sheet def; it stores no items itself, and
    /// every call reads the current links from the database.
    /// </summary>
    internal class DwgViewDefs : IDwgViewDefs
    {
        protected DwgSheetDef m_dwgSheetDef;

        public DwgViewDefs(DwgSheetDef sheetDef)
        {
            m_dwgSheetDef = sheetDef;
        }

        // Class implements IEnumerable so that it can beiterated over using foreach.
        // The enumator is obtained by a call to GetEnumerator.
        public virtual System.Collections.Generic.IEnumerator<IDwgViewDef> GetEnumerator()
        {
            // Create the enumerator once by calling the AsArray function.
            return new DwgViewDefEnumerator(this.AsArray());
        }

        internal virtual System.Collections.IEnumerator
            GetEnumerator1()
        {
            return this.GetEnumerator();
        }

        // These members are not useful to call directly.
	    //
        // Enumerator object used by foreach methods !
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            // Call our typed GetEnumerator.
            return this.GetEnumerator1();
        }

        // Allow access to the items as an indexable array.
        // Called by the above iterator to produce a typed output.
        public virtual IDwgViewDef[] AsArray()
        {
            PnPTables tbls = this.ProjectDatabase.Tables;
            PnPTable defTable = tbls[DwgViewDef.m_DwgViewDefTBLNAME];

            // Starting off without a sheet def
            // This is because of how pnpDwg was setup
            // That is, before the sheet def was defined by the system the view def were
            // created. So, the sheet def needs to be loaded as creation of a sheet def
            // initializes the view defs...
            PnPRowIdArray rowids = this.m_dwgSheetDef.ConnectedDwgViewDefs();
            // An empty link list returns a zero-length array rather than null, so foreach over the
            // collection simply does nothing.
            if (rowids.Count == 0)
            {
                // Indicates link to instance was not established
                GC.KeepAlive(this);
                return new IDwgViewDef[0];
            }

            // Select is restricted to the linked row ids, so view defs belonging to other sheets
            // never appear here.
            PnPRow[] viewDefRows = defTable.Select(null, rowids);
            int viewDefsCount = viewDefRows.Length;
            // Array length follows the rows actually returned, which may be fewer than the linked
            // ids.
            IDwgViewDef[] viewDefs = new IDwgViewDef[viewDefsCount];
            for (int i = 0; i < viewDefRows.Length; ++i)
            {
                // Object is implemented as handle class
                // Caller owns it so will have to dispose explicitely.
                viewDefs[i] = new DwgViewDef(this.m_dwgSheetDef.SheetDefs, viewDefRows[i]);
            }

            // KeepAlive holds this wrapper until the database work above finishes, so it is not
            // collected mid-call.
            GC.KeepAlive(this);

            return viewDefs;
        }

        /// <summary>
        /// Add the specified dwgViewDef to the current object.
        /// </summary>
        /// <param name=viewDef></param>
        public virtual bool Add(IDwgViewDef viewDef)
        {
            bool bRslt = false;

            // A view whose name already exists on this sheet is refused and Add returns false, so
            // names stay unique within a sheet.
            if (null != viewDef && IsValid && !this.LookUpViewDef(viewDef))
            {
                // Base classes should be marked for managed support
                // In order to let the Reflection classes determine what it really is.
                BusinessObject viewDefObj = viewDef as BusinessObject;
                // The view must derive from BusinessObject; any other IDwgViewDef gives a null
                // here and GetRowId then throws.
                int rowId = viewDefObj.GetRowId();
                bRslt = this.m_dwgSheetDef.ConnectDwgViewDef(rowId);
            }

            GC.KeepAlive(this);

            return bRslt;
        }

        public virtual bool Remove(IDwgViewDef viewDef)
        {
            // Remove the specified IDwgViewDef from the collection of IDwgViewDefs.
            bool bRslt = false;
            // Removal matches by view name, not identity, so any view with a name already on this
            // sheet passes this check.
            if (this.LookUpViewDef(viewDef))
            {
                // Base classes should be marked for managed support
                // In order to let the Reflection classes determine what it really is.
                BusinessObject viewDefObj = viewDef as BusinessObject;
                // Ids are cached before the disconnect and erase, because afterwards the view's
                // related rows can no longer be reached through the links.
                m_dwgSheetDef.CacheViewRelatedIds(viewDef);
                int rowId = viewDefObj.GetRowId();
                bRslt = this.m_dwgSheetDef.DisconnectDwgViewDef(rowId);

                // Call interface member
                if (bRslt)
                {
                    viewDef.Erase();
                }
            }

            GC.KeepAlive(this);

            return bRslt;
        }

        public virtual bool Contains(IDwgViewDef viewDef)
        {
            // Call the internal function
            return this.LookUpViewDef(viewDef);
        }

        //////////////////////////////////////////////////////////////
        // Other public members
        public void CollectRelatedRowIds(PnPRowIdArray rowids)
        {
            // Iterate through connected items
            // Collect the rowids for the nested connected items
            IEnumerator<IDwgViewDef> enumerator = this.GetEnumerator();

            try
            {
                // Each view contributes its own row id first, then the ids of its nested items, so
                // the list is ordered parent-first.
                while (enumerator.MoveNext())
                {
                    IDwgViewDef defItem = enumerator.Current;
                    // Base classes should be marked for managed support
                    // In order to let the Reflection classes determine what it really is.
                    DwgViewDef viewDef = defItem as DwgViewDef;
                    // Does not need to be the actual type...
                    if (null != viewDef)
                    {
                        rowids.AddLast(viewDef.GetRowId());
                        viewDef.CollectRelatedRowIds(rowids);
                    }
                }
            }
            finally
            {
                // The enumerator is disposed even if collecting throws partway, leaving the ids
                // gathered so far in the caller's list.
                if (null != enumerator)
                {
                    enumerator.Dispose();
                }
            }
            GC.KeepAlive(this);
        }

        public PnPDatabase ProjectDatabase
        {
            get
            {
                PnPDatabase rslt = this.m_dwgSheetDef.ProjectDatabase;
                GC.KeepAlive(this);
                return rslt;
            }
        }

        public DwgSheetDef SheetDef
        {
            get
            {
                return this.m_dwgSheetDef;
            }
        }

        /// <summary>
        /// The internal implementation that checks if the view def is already in the collecion.
        /// </summary>
        /// <param name=viewDef>The IDwgViewDef to lookup in the collection of IDwgViewDefs.</param>
        protected bool LookUpViewDef(IDwgViewDef viewDef)
        {
            // Returns false for a null view or a collection with no sheet def, never throwing for
            // either.
            bool bRslt = false;
            // Get the connected sheets
            // This implementation expects that there is at least a single hit
            // Since the view cannot be added without the relationship being setup
            // Some relqations will have to be updated or saved.
            if (true == this.IsValid && null != viewDef)
            {
                PnPTables tbls = this.ProjectDatabase.Tables;
                PnPTable defTable = tbls[DwgViewDef.m_DwgViewDefTBLNAME];

                PnPRowIdArray rowids = this.m_dwgSheetDef.ConnectedDwgViewDefs();
                if (null != rowids && rowids.Count > 0)
                {
                    // Find the specified element by name
                    string defViewName = PnPDatabase.ToSQLLiteral(viewDef.ViewName);
                    // The name filter is combined with the linked ids, so the same name on another
                    // sheet does not count as a duplicate.
                    PnPRow[] rows = defTable.Select(string.Format("{0}={1}", DwgViewDef.m_ViewNameCOLNAME, defViewName), rowids);
                    if (rows != null && rows.Length > 0)
                    {
                        bRslt = true;
                    }
                }
            }

            GC.KeepAlive(this);

            return bRslt;
        }

        /// <summary>
        /// Returns true is the collection is defined
        /// </summary>
        protected bool IsValid
        {
            get
            {
                return (null != this.m_dwgSheetDef);
            }
        }
    }
}
