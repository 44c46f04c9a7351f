/*
 * Reconciles pipe line group rows when a drawing's blob database is merged into the project
 * database. The constructor hooks the project's DataLinksManager.BlobMerging event and Dispose
 * unhooks it, so the handler runs for every merge until Dispose is called. On each merge the
 * handler pairs blob rows with project rows of the P3dLineGroup table that have the same Tag,
 * compares a fixed list of properties, asks the user when any differ, and then maps every paired
 * blob row onto its project row, with or without value overrides taken from the blob row.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;

using AcApDocManager = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.ProcessPower.P3dProjectParts;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI
    {
    internal class PipingDrawingBlobMerger : IDisposable
        {
        private PipingProject m_prj;
        private string m_dwgName;
        /// <summary>
        /// With a null project nothing is subscribed and both fields stay null, so Dispose then
        /// does nothing.
        /// </summary>
        public PipingDrawingBlobMerger(PipingProject prj, string dwgname)
            {
            if (prj != null)
                {
                prj.DataLinksManager.BlobMerging += new BlobMergingEventHandler(DataLinksManager_PipingBlobMerging);
                m_prj = prj;
                m_dwgName = dwgname;
                }
            }
        public virtual void Dispose()
            {
            if (m_prj != null)
                {
                // A new delegate built from the same instance and method compares equal to the one
                // added, so this removes the subscription.
                m_prj.DataLinksManager.BlobMerging -= new BlobMergingEventHandler(DataLinksManager_PipingBlobMerging);
                m_prj = null;
                m_dwgName = null;
                }
            }
        /// <summary>
        /// Maps blob row ids to project row ids, stops at the first pair whose tracked properties
        /// differ, shows the dialog only in that case, and adds a MergeTarget for every pair. With
        /// no matching tags the mapping is empty and nothing is added. Any exception is swallowed
        /// and e.Cancel still receives cancelMerge, so a failure before the dialog lets the merge
        /// go ahead with whatever entries were already added.
        /// </summary>
        private void DataLinksManager_PipingBlobMerging(Object sender, DrawingBlobMergeEventArgs e)
            {
            bool cancelMerge = false;
            try
                {
                PnPDatabase mastdb = m_prj.DataLinksManager.GetPnPDatabase();
                Dictionary<int, int> P3dLineGroupnameChangeList = CreatePipelineMapping(e.BlobDatabase, mastdb);
                bool noconflicts = true;
                // Pairs whose row is missing from either database are skipped and leave
                // noconflicts as it was.
                foreach (KeyValuePair<int, int> p3dLineGroupp in P3dLineGroupnameChangeList)
                    {
                    PnPRow blobrow = e.BlobDatabase.GetRow(p3dLineGroupp.Key);
                    if (blobrow != null)
                        {
                        PnPRow masterrow = mastdb.GetRow(p3dLineGroupp.Value);
                        if (masterrow != null)
                            {
                            noconflicts = PipeLineRowsSame(blobrow, masterrow);
                            if (!noconflicts)
                                break;
                            }
                        }
                    }
                Document dwg = AcApDocManager.DocumentManager.MdiActiveDocument;
                bool forceMasterData = false;
                if (!noconflicts)
                    {
                    TaskDialogs.TaskDialogResult rslt = TaskDialogs.TaskDialogResult.Cancel;
                    rslt = TaskDialogs.ShowLineNumberPropDifferentDialog(null, m_dwgName);
                    // Cancel aborts the whole merge, Second makes every pair carry the blob row's
                    // values as overrides, and any other answer maps the pairs without overrides.
                    if (rslt == TaskDialogs.TaskDialogResult.Cancel)
                        {
                        cancelMerge = true;
                        }
                    else if (rslt == TaskDialogs.TaskDialogResult.Second)
                        {
                        forceMasterData = true;
                        }
                    }
                if (!cancelMerge)
                    {
                    foreach (KeyValuePair<int, int> p3dLineGroupp in P3dLineGroupnameChangeList)
                        {
                        MergeTarget target = new MergeTarget(p3dLineGroupp.Value);
                        if (forceMasterData)
                            {
                            PnPRow blobrow = e.BlobDatabase.GetRow(p3dLineGroupp.Key);
                            CreatePropertyOverrides(blobrow, target);
                            }
                        e.AddMapEntry(p3dLineGroupp.Key, target);
                        }
                    }
                }
            catch (System.Exception)
                {
                }
            e.Cancel = cancelMerge;
            }

        /// <summary>
        /// Returns blob RowId to project RowId. Example: blob row 7 tagged L-100 and project row 42
        /// with the same tag give {7: 42}. When several project rows share a tag, the last one
        /// selected wins for that blob row.
        /// </summary>
        Dictionary<int, int> CreatePipelineMapping(PnPDatabase blobdb, PnPDatabase masterdb)
            {
            Dictionary<int, int> p3dLineGroupEntryNameIds = new Dictionary<int, int>();
            string filter = null;
            Dictionary<string, PnPRow> tagHT = CollectBlobTags(blobdb, out filter);
            if (tagHT == null || tagHT.Count == 0 || string.IsNullOrEmpty(filter))
                {
                return p3dLineGroupEntryNameIds;
                }
            PnPTable p3dLineGroupEntryNameTable = masterdb.Tables[s_pipeline];
            PnPRow[] p3dLineGroupRows = p3dLineGroupEntryNameTable.Select(filter);
            foreach (PnPRow p3dLineGroupRow in p3dLineGroupRows)
                {
                string tag = Convert.ToString(p3dLineGroupRow[s_tagprop]);
                int masterRowId = p3dLineGroupRow.RowId;
                PnPRow blobRow = null;
                if (tagHT.TryGetValue(tag, out blobRow))
                    {
                    p3dLineGroupEntryNameIds[blobRow.RowId] = masterRowId;
                    }
                }
            return p3dLineGroupEntryNameIds;
            }

        /// <summary>
        /// Builds both a tag lookup and a filter of the form Tag in (literal, literal...), quoting
        /// each tag with PnPDatabase.ToSQLLiteral. The filter is never null on return and reads Tag
        /// in () when no tag is valid, so callers must check the lookup's count first. A tag found
        /// on several blob rows keeps the last row in the lookup but appears once per row in the
        /// filter.
        /// </summary>
        Dictionary<string, PnPRow> CollectBlobTags(PnPDatabase blobdb, out string filter)
            {
            Dictionary<string, PnPRow> tagHT = new Dictionary<string, PnPRow>();
            PnPTable p3dLineGroupEntryNameTable = blobdb.Tables[s_pipeline];
            PnPRow[] p3dLineGroupRows = p3dLineGroupEntryNameTable.Select(string.Format("{0} is not null and {1} <> ''", s_tagprop, s_tagprop));
            StringBuilder sb = new StringBuilder(1024);
            int count = 0;
            sb.Append(string.Format("{0} in (", s_tagprop));
            filter = null;
            foreach (PnPRow p3dLineGroupRow in p3dLineGroupRows)
                {
                string tag = Convert.ToString(p3dLineGroupRow[s_tagprop]);
                if (IsValidTag(tag))
                    {
                    if (count > 0)
                        sb.Append(",");
                    sb.Append(PnPDatabase.ToSQLLiteral(tag));
                    tagHT[tag] = p3dLineGroupRow;
                    count += 1;
                    }
                }
            sb.Append(")");
            filter = sb.ToString();
            return tagHT;
            }

        /// <summary>
        /// Compares each tracked property with the project table column's Compare. A property that
        /// throws, for example a column absent from either side, is skipped and counts as equal, so
        /// rows with no comparable properties are reported as the same.
        /// </summary>
        bool PipeLineRowsSame(PnPRow blobrow, PnPRow masterrow)
            {
            PnPTable masterTable = masterrow.Table;
            bool same = true;
            foreach (string fname in s_props)
                {
                try
                    {
                    PnPColumn col = masterTable.AllColumns[fname];
                    object blobobj = blobrow[fname];
                    object masterobj = masterrow[fname];
                    int nxDiff = col.Compare(blobobj, masterobj);
                    if (nxDiff != 0)
                        {
                        same = false;
                        break;
                        }
                    }
                catch
                    {
                    }
                }
            return same;
            }

        /// <summary>
        /// Copies each tracked property's blob value into the target as an override; a property
        /// that throws is skipped while the rest are still copied.
        /// </summary>
        void CreatePropertyOverrides(PnPRow blobrow, MergeTarget target)
            {
            if (blobrow == null)
                {
                return;
                }
            foreach (string fname in s_props)
                {
                try
                    {
                    object blobobj = blobrow[fname];
                    target.AddValueOverride(fname, blobobj);
                    }
                catch
                    {
                    }
                }
            return;
            }

        /// <summary>
        /// Empty tags and tags containing a question mark are left out of the matching entirely.
        /// </summary>
        bool IsValidTag(string tag)
            {
            if (string.IsNullOrEmpty(tag))
                {
                return false;
                }
            if (tag.Contains("?"))
                {
                return false;
                }
            return true;
            }

        private static string s_tagprop = "Tag";
        private static string s_pipeline = "P3dLineGroup";
        /// <summary>
        /// The same list drives both the conflict check and the overrides, so a property added here
        /// is both compared and copied.
        /// </summary>
        private static string[] s_props = new string[] 
        {
            "Service",
            "NominalSize",
            "NominalSpec",
            "InsulationThickness",
            "InsulationType",
            "Description",
            "Comment",
            "Locked",
            "LockedBy",
            "LockedTimestamp"
        };
        }
    }
