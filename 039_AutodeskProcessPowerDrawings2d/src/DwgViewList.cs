using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.Drawings2d
{
    /// <summary>
    /// Keeps view/viewport pairs in one Xrecord stored under "DwgViewList" in the named objects
    /// dictionary, as a flat list of alternating name and viewport id values.
    /// </summary>
    class DwgViewList
    {
        public DwgViewList(Database dwg2dDb)
        {
            drawingDatabase = dwg2dDb;
        }

        /// <summary>
        /// Returns null when the entry is missing and create is false, and also when any exception
        /// is thrown, since the catch swallows it.
        /// </summary>
        public static DwgViewList GetViewList(Database dwg2dDb, bool create)
        {
            DwgViewList viewList = null;
            ObjectId namedObjectsDictionaryId = dwg2dDb.NamedObjectsDictionaryId;
            TransactionManager transMan = dwg2dDb.TransactionManager;
            Transaction tr = null;
            DBDictionary ndDict = null;

            try
            {
                tr = transMan.StartTransaction();
                ndDict = tr.GetObject(namedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;

                // Only the presence of the entry is checked here; its contents are read later
                // through GetXrecord on each query.
                if (ndDict.Contains(m_viewListName))
                {
                    viewList = new DwgViewList(dwg2dDb);
                }
                // Return a new viewList if the dictionary did not exist and
                // the caller specified 'create'.
                else if (create)
                {
                    viewList = new DwgViewList(dwg2dDb);
                    Xrecord newViewListXRec = new Xrecord();
                    // The named objects dictionary was opened for read, so it must be upgraded
                    // before SetAt can add the entry.
                    ndDict.UpgradeOpen();
                    ndDict.SetAt(m_viewListName, newViewListXRec);
                    tr.AddNewlyCreatedDBObject(newViewListXRec, true);
                    // Disposing after AddNewlyCreatedDBObject releases only the managed wrapper;
                    // the transaction still owns the new object until Commit.
                    newViewListXRec.Dispose();
                }

                // Without Commit the new Xrecord would be rolled back when the transaction is
                // disposed, leaving the dictionary without the entry.
                tr.Commit();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                if (ndDict != null) ndDict.Dispose();
                if (tr != null) tr.Dispose();
            }
            return viewList;
        }

        /// <summary>
        /// Returns the DBDictionaryID of the viewport associated with the specified
        /// view name or Autodesk.AutoCAD.DatabaseServices.ObjectId.Null if the view name
        /// doesn't exist. Uses a separate transaction for each call to this method.
        /// If you need to query data for more than 1 view, consider using 'NumViews' and
        /// 'GetView(index, ...)'
        /// </summary>
        public ObjectId get_Viewport(string viewName)
        {
            ObjectId foundViewport = ObjectId.Null;
            if (!string.IsNullOrEmpty(viewName))
            {
                Transaction tr = null;
                Xrecord viewListXRec = GetXrecord(OpenMode.ForRead, ref tr);
                if (viewListXRec != null)
                {
                    ResultBuffer rb = viewListXRec.Data;
                    if (null != rb)
                    {
                        TypedValue[] values = rb.AsArray();
                        uint count = (uint)values.Length;
                        // Entries are pairs, so the name sits at even positions and its viewport
                        // id at the next odd position; the first matching name wins.
                        for (uint i = 0; i < count; i += 2)
                        {
                            if (0 == viewName.CompareTo(values[i].Value))
                            {
                                foundViewport = (ObjectId)values[i + 1].Value;
                                break;
                            }
                        }
                        rb.Dispose();
                    }
                    viewListXRec.Dispose();
                }
                // GetXrecord can start the transaction through tr, and the caller has to complete
                // it.
                tr.Commit();
            }
            // Keeps this instance reachable until the query finishes, so it cannot be finalized
            // while the database is still in use.
            GC.KeepAlive(this);
            return foundViewport;
        }

        /// <summary>
        /// Returns the name of the view for a given viewport or null if that viewport
        /// doesn't exist in the view list.
        /// </summary>
        [IndexerName("ViewName")]
        public string this[ObjectId viewport]
        {
            get
            {
                string foundViewName = null;
                if (!viewport.IsNull)
                {
                    Transaction tr = null;
                    Xrecord viewListXRec = GetXrecord(OpenMode.ForRead, ref tr);
                    if (viewListXRec != null)
                    {
                        ResultBuffer rb = viewListXRec.Data;
                        if (null != rb)
                        {
                            TypedValue[] values = rb.AsArray();
                            uint count = (uint)values.Length;
                            for (uint i = 0; i < count; i += 2)
                            {
                                // The viewport id is compared at each odd position, and only the
                                // first pair with that viewport is returned.
                                if (viewport == (ObjectId)values[i + 1].Value)
                                {
                                    foundViewName = values[i].Value as string;
                                    break;
                                }
                            }
                            rb.Dispose();
                        }
                        viewListXRec.Dispose();
                    }
                    tr.Commit();
                }
                GC.KeepAlive(this);
                return foundViewName;
            }
        }

        /// <summary>
        /// Number of pairs, so an odd trailing value is not counted: 5 values give 5 &gt;&gt; 1 = 2
        /// views.
        /// </summary>
        public uint NumViews
        {
            get
            {
                uint retVal = 0;
                Transaction tr = null;
                Xrecord viewListXRec = GetXrecord(OpenMode.ForRead, ref tr);

                if (viewListXRec != null)
                {
                    if (null != viewListXRec.Data)
                        retVal = (uint)(viewListXRec.Data.AsArray().Length >> 1);
                    viewListXRec.Dispose();
                }
                tr.Commit();
                GC.KeepAlive(this);
                return retVal;
            }
        }

        /// <summary>
        /// Returns false and leaves null values when index is past the last pair; index 2 reads
        /// values 4 and 5.
        /// </summary>
        public bool GetView(uint index, ref string viewName, ref ObjectId viewportId)
        {
            // The out values are reset first so callers see null values whenever the method
            // returns false.
            viewName = null;
            viewportId = ObjectId.Null;
            bool rval = false;
            Transaction tr = null;
            Xrecord viewListXRec = GetXrecord(OpenMode.ForRead, ref tr);
            if (viewListXRec != null)
            {
                ResultBuffer rb = viewListXRec.Data;
                if (null != rb)
                {
                    TypedValue[] values = rb.AsArray();
                    if (index < (values.Length >> 1))
                    {
                        uint viewNameIndex = index << 1;
                        viewName = values[viewNameIndex].Value as string;
                        viewportId = (ObjectId)values[viewNameIndex + 1].Value;
                        rval = true;
                    }
                    rb.Dispose();
                }
                viewListXRec.Dispose();
            }
            tr.Commit();
            GC.KeepAlive(this);
            return rval;
        }

        /// <summary>
        /// Retrieves the view-list Xrecord. The caller must deallocate it with a call
        /// to "Dispose." This may return a null pointer if the view-list Xrecord does not
        /// exist and 'openMode' was not OpenMode.ForWrite.
        /// </summary>
        /// <param name="openMode">Either OpenMode.ForRead or OpenMode.ForWrite</param>
        /// <param name="transaction">A new short-term transaction is created if 'transaction'
        /// is null, otherwise Autodesk.AutoCAD.DatabaseServices.Database.TransactionManager.GetObject is
        /// called.
        /// If the transaction is made by this method, the caller must complete the transaction with
        /// a call to Autodesk.AutoCAD.DatabaseServices.Transaction.Commit. (It does not matter what the caller cast
        /// the transaction to - just cast it to Autodesk.AutoCAD.DatabaseServices.Transaction.)
        /// </param>
        /// <returns>An Xrecord object or null if the view-list Xrecord could not be opened or created.</returns>
        protected Xrecord GetXrecord(OpenMode openMode, ref Transaction transaction)
        {
            // drawingDatabase and the fixed entry name decide which Xrecord is opened; transaction
            // may be set here for the caller to commit.
            Xrecord xrec = Module1.GetXrecord(drawingDatabase, m_viewListName, openMode, ref transaction);
            GC.KeepAlive(this);
            return xrec;
        }

        protected Database drawingDatabase;
        protected static string m_viewListName = "DwgViewList";
    }
}
