/*
 * Finds which specs the active P&ID drawing uses and which of them need an update. GetSpecsInUse
 * collects the distinct, non-empty Spec values of the drawing's linked rows. GetSpecsNeedUpdate
 * compares each spec file's last write time with the per-spec times that ReadSyncTimes reads from
 * the drawing's named objects dictionary.
 */
namespace Autodesk.ProcessPower.PnIDSpecUI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.ProcessPower.DataLinks;
    using Autodesk.ProcessPower.DataObjects;
    using Autodesk.ProcessPower.P3dProjectParts;

    using Acad = Autodesk.AutoCAD.ApplicationServices.Core;

    /// <summary>
    /// The spec check of a P&amp;ID drawing: the specs in use are the Spec values of the drawing's
    /// linked rows; a spec needs an update when its file in the project changed after the time
    /// last synchronized into the drawing.
    /// </summary>
    public class PnIDSpecChecker : PnPSpecChecker
    {
        public const string SpecProperty = "Spec";

        public override bool GetSpecsInUse(out StringCollection usedSpecs)
        {
            // The collection is created before the early return, so callers get an empty, non-null
            // collection even when false comes back.
            usedSpecs = new StringCollection();
            DataLinksManager dlm = PnPSpecUIHelper.PnIdDataLinksManager;
            Database db = Acad.Application.DocumentManager.MdiActiveDocument?.Database;
            if (dlm == null || db == null)
            {
                return false;
            }
            // Only this one property is requested, so index 0 of each answer is the row's Spec
            // value.
            StringCollection properties = new StringCollection { SpecProperty };
            foreach (int rowId in dlm.SelectAcPpRowIds(db))
            {
                string spec = dlm.GetProperties(rowId, properties, false)[0];
                // Rows with an empty Spec are skipped, and a spec already listed is not added
                // again. Contains compares case-sensitively, so two names that differ only in case
                // are both kept.
                if (spec.Length != 0 && !usedSpecs.Contains(spec))
                {
                    usedSpecs.Add(spec);
                }
            }
            // Also false when rows exist but none of them carries a spec.
            return usedSpecs.Count != 0;
        }

        public override Dictionary<string, bool> GetSpecsNeedUpdate(StringCollection usedSpecs)
        {
            Dictionary<string, bool> needUpdate = new Dictionary<string, bool>();
            PipingProject piping = PnPSpecUIHelper.PipingProjectPart;
            Dictionary<string, long> syncTimes = ReadSyncTimes(Acad.Application.DocumentManager.MdiActiveDocument.Database);
            foreach (string spec in usedSpecs)
            {
                // Specs missing from the project, or every spec when there is no piping part, are
                // left out of the result rather than mapped to false.
                if (piping == null || !piping.SpecExists(spec))
                {
                    continue;
                }
                long synced;
                // A spec with no stored time always counts as needing an update. Otherwise the
                // file's UTC last-write ticks must be strictly greater than the stored ticks, so
                // equal ticks mean up to date.
                if (!syncTimes.TryGetValue(spec, out synced) || System.IO.File.GetLastWriteTimeUtc(piping.GetSpecFileName(spec)).Ticks > synced)
                {
                    // Only true entries are written, so the dictionary lists just the specs to
                    // update.
                    needUpdate[spec] = true;
                }
            }
            return needUpdate;
        }

        /// <summary>The sync times PipingProject.UpdateDwgSpecSyncTimes keeps in the drawing, by spec name.</summary>
        private static Dictionary<string, long> ReadSyncTimes(Database db)
        {
            // Keys ignore case, so a stored name matches a used spec that differs only in case.
            Dictionary<string, long> times = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                // Without this entry the map stays empty, and every used spec that exists in the
                // project is reported as needing an update.
                if (nod.Contains(PipingProject.SpecSyncTimesKey))
                {
                    Xrecord record = (Xrecord)tr.GetObject(nod.GetAt(PipingProject.SpecSyncTimesKey), OpenMode.ForRead);
                    // The record is read as a flat sequence of name and ticks pairs; a null Data
                    // counts as no pairs.
                    TypedValue[] values = record.Data == null ? new TypedValue[0] : record.Data.AsArray();
                    // Stepping by two while a partner value exists drops a trailing unpaired
                    // value. With 5 values, pairs (0,1) and (2,3) are read and value 4 is ignored.
                    // A repeated name keeps its last ticks.
                    for (int i = 0; i + 1 < values.Length; i += 2)
                    {
                        times[Convert.ToString(values[i].Value)] = Convert.ToInt64(values[i + 1].Value);
                    }
                }
                // The transaction only read objects; committing ends it normally.
                tr.Commit();
            }
            return times;
        }
    }
}
