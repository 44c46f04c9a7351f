/*
 * Keeps a set of snapshot center-of-gravity object ids stored in the drawing, and reads them back.
 * It also supplies a red layer for those objects, moves an entity to the top of the draw order and
 * shows the validation dialog. UpdateCOGId changes the shared Commands.SnapshotCoGIds collection
 * and then writes the whole collection into the Snapshot Xrecord of SnapshotDictionary, under the
 * named objects dictionary, as soft pointer ids. GetExistingSnapshotIds reads that same Xrecord
 * back. Each database method runs its own transaction and aborts it on any exception without
 * reporting the error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnP3dProjectParts;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dCOGUI
{
    public class Utils
    {
        /// <summary>
        /// These names tie the write path in UpdateCOGIdsInNOD to the read path in
        /// GetExistingSnapshotIds; renaming the dictionary or key means ids stored earlier are no
        /// longer found.
        /// </summary>
        private const string SNAPSHOTCOGLAYERNAME = "SnapshotCOG";
        private const string SNAPSHOTNODDIC = "SnapshotDictionary";
        private const string SNAPSHOTKEYNAME = "Snapshot";

        /// <summary>
        /// Returns the id of the SnapshotCOG layer, creating the layer in red (255,0,0) if the
        /// table lacks it. If an exception occurs before an id is assigned, the transaction is
        /// aborted and ObjectId.Null is returned.
        /// </summary>
        public static ObjectId GetLayerId(Database db)
        {
            ObjectId objResId = ObjectId.Null;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // The table is opened for write up front because the missing-layer branch adds
                    // a record to it.
                    LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
                    if(lt.Has(SNAPSHOTCOGLAYERNAME))
                    {
                        objResId = lt[SNAPSHOTCOGLAYERNAME];
                    }
                    else
                    {
                        LayerTableRecord ltr = new LayerTableRecord();
                        ltr.Name = SNAPSHOTCOGLAYERNAME;

                        Autodesk.AutoCAD.Colors.Color c = Autodesk.AutoCAD.Colors.Color.FromRgb(255, 0, 0);
                        ltr.Color = c;

                        lt.Add(ltr);
                        // The new record must be registered with the transaction after Add so that
                        // it is committed; its ObjectId is read only after that.
                        tr.AddNewlyCreatedDBObject(ltr, true);
                        objResId = ltr.ObjectId;
                    }

                    tr.Commit();
                }
                catch
                { tr.Abort(); }
            }

            return objResId;
        }

        /// <summary>
        /// Uses the caller's transaction and does not commit it. A null id, a missing draw order
        /// table and a failing MoveToTop all leave the draw order unchanged without an error.
        /// </summary>
        public static void BringObjectToFront(ObjectId objId, Transaction tr, BlockTableRecord modelBtr)
        {
            if (objId.IsNull)
                return;

            DrawOrderTable dot = tr.GetObject(modelBtr.DrawOrderTableId, OpenMode.ForWrite) as DrawOrderTable;
            if (null == dot)
                return;

            ObjectIdCollection enSameDepth = new ObjectIdCollection(new ObjectId[] { objId });

            try
            {
                dot.MoveToTop(enSameDepth);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Replaces the stored ids with cogIds. On first use it creates SnapshotDictionary and its
        /// Snapshot Xrecord. Null ids are skipped, so a collection of three ids with one null
        /// stores two entries, and an empty collection clears the Xrecord.
        /// </summary>
        public static void UpdateCOGIdsInNOD(Database db, ObjectIdCollection cogIds)
        {
            if (null == db || null == cogIds)
                return;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    DBDictionary nod = tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite) as DBDictionary;

                    DBDictionary coGIdDictionary = null;
                    if (!nod.Contains(SNAPSHOTNODDIC))
                    {
                        coGIdDictionary = new DBDictionary();
                        nod.SetAt(SNAPSHOTNODDIC, coGIdDictionary);
                        tr.AddNewlyCreatedDBObject(coGIdDictionary, true);
                    }
                    else
                    {
                        coGIdDictionary = tr.GetObject(nod.GetAt(SNAPSHOTNODDIC), OpenMode.ForWrite) as DBDictionary;
                    }

                    Xrecord xr = null;
                    if (!coGIdDictionary.Contains(SNAPSHOTKEYNAME))
                    {
                        xr = new Xrecord();
                        coGIdDictionary.SetAt(SNAPSHOTKEYNAME, xr);
                        tr.AddNewlyCreatedDBObject(xr, true);
                    }
                    else
                    {
                        xr = tr.GetObject(coGIdDictionary.GetAt(SNAPSHOTKEYNAME), OpenMode.ForWrite) as Xrecord;
                    }

                    if (null != xr)
                    {
                        // Soft pointers reference the entities without owning them;
                        // GetExistingSnapshotIds filters on this same type code.
                        short objIdTypeCode = Convert.ToInt16(DxfCode.SoftPointerId);
                        ResultBuffer rb = new ResultBuffer();
                        foreach (ObjectId id in cogIds)
                        {
                            if(!id.IsNull)
                                rb.Add(new TypedValue(objIdTypeCode, id));
                        }

                        // A new buffer is assigned, so the previous content is replaced rather
                        // than appended to.
                        xr.Data = rb;
                    }

                    tr.Commit();
                }
                catch
                { tr.Abort(); }
            }
        }


        /// <summary>
        /// Returns null for a null document or database, or when the Xrecord holds no values. It
        /// returns an empty collection when the dictionary is absent, and otherwise the non-null
        /// soft pointer ids in stored order.
        /// </summary>
        public static ObjectIdCollection GetExistingSnapshotIds(Document doc)
        {
            if (null == doc)
                return null;

            Database db = doc.Database;
            if (null == db)
                return null;

            ObjectIdCollection resIds = new ObjectIdCollection();
            // An open-close transaction is enough here because objects are only read.
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    DBDictionary nod = tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;

                    DBDictionary coGIdDictionary = null;
                    if (nod.Contains(SNAPSHOTNODDIC))
                    {
                        coGIdDictionary = tr.GetObject(nod.GetAt(SNAPSHOTNODDIC), OpenMode.ForRead) as DBDictionary;
                        if (null != coGIdDictionary)
                        {
                            // GetAt throws when the Snapshot key is missing; the catch block then
                            // aborts, and the empty collection is returned.
                            Xrecord xr = tr.GetObject(coGIdDictionary.GetAt(SNAPSHOTKEYNAME), OpenMode.ForRead) as Xrecord;
                            if (null != xr)
                            {
                                TypedValue[] tvs = xr.Data.AsArray();
                                if (tvs == null || tvs.Length == 0)
                                {
                                    tr.Abort();
                                    return null;
                                }

                                foreach (TypedValue tv in tvs)
                                {
                                    if (tv.TypeCode == (int)DxfCode.SoftPointerId)
                                    {
                                        ObjectId resId = (ObjectId)tv.Value;
                                        if (!resId.IsNull)
                                            resIds.Add(resId);
                                    }
                                }
                            }
                        }
                    }

                    tr.Commit();
                }
                catch 
                {
                    tr.Abort();
                }
            }

            return resIds;
        }

        /// <summary>
        /// Adds cogId to, or removes it from, the shared Commands.SnapshotCoGIds, creating the
        /// collection on first use. It then rewrites the whole collection to the drawing, so the
        /// drawing holds the same ids as memory once the write commits.
        /// </summary>
        public static void UpdateCOGId(ObjectId cogId, bool bAdd, Database db)
        {
            if (cogId.IsNull || null == db)
                return;

            if (null == Commands.SnapshotCoGIds)
            {
                Commands.SnapshotCoGIds = new ObjectIdCollection();
            }

            if (bAdd)
            {
                Commands.SnapshotCoGIds.Add(cogId);
            }
            else
            {
                Commands.SnapshotCoGIds.Remove(cogId);
            }

            // When the last id is removed the count is zero and UpdateCOGIdsInNOD clears the
            // stored ids in the Xrecord.
            UpdateCOGIdsInNOD(db, Commands.SnapshotCoGIds);
        }

        /// <summary>
        /// Hands the three id sets to the dialog returned by GetInstance. It calls
        /// showValidationIssues before the dialog is shown, then shows it modelessly, so the
        /// drawing stays usable while it is open.
        /// </summary>
        public static void acppShowCenterOfGravityValidationDlg(ObjectIdCollection missingWeightIds, ObjectIdCollection editedIds, ObjectIdCollection missingLinearWeightIds)
        {
            CenterOfGravityValidationDlg dlg = CenterOfGravityValidationDlg.GetInstance();

            if (dlg != null)
            {
                dlg.MISSINGWEIGHTIDS = missingWeightIds;
                dlg.EDITEDIDS = editedIds;
                dlg.MISSINGLINEARWEIGHTIDS = missingLinearWeightIds;

                dlg.showValidationIssues();

                Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(dlg);
            }
        }
    }
}
