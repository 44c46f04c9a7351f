using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.Interop
{
    public partial class PnP3dInteropValidate
    {
        private const string TagColumn = "Tag";

        /// <summary>
        /// Groups the rows by the drawing their objects lie in (drawings outside dwgIds left out; none given means all):
        /// drawing name to row ids. A row with objects in two drawings is in both.
        /// </summary>
        public static Dictionary<string, PnPRowIdArray> SortErrorsByDrawing(PnPRowIdArray rowIds, DataLinksManager pLm, List<int> dwgIds, bool bPiping, Dictionary<int, string> drawingNames)
        {
            if (drawingNames == null)
                drawingNames = new Dictionary<int, string>();
            Dictionary<string, PnPRowIdArray> retVal = new Dictionary<string, PnPRowIdArray>();
            foreach (int rowId in rowIds)
            {
                foreach (int dwgId in ObjectsInDrawings(rowId, pLm, dwgIds).Select(id => id.DwgId).Distinct())
                {
                    string name;
                    if (!drawingNames.TryGetValue(dwgId, out name))
                    {
                        name = DrawingNameFromGuid(pLm.GetDrawingGuid(dwgId), pLm);
                        drawingNames[dwgId] = name;
                    }
                    PnPRowIdArray ids;
                    if (!retVal.TryGetValue(name, out ids))
                    {
                        ids = new PnPRowIdArray();
                        retVal.Add(name, ids);
                    }
                    if (!ids.Contains(rowId))
                        ids.AddLast(rowId);
                }
            }
            return retVal;
        }

        /// <summary>The name of the drawing the row's first object lies in; null when it has none.</summary>
        public static string DrawingNameFromRowId(int rowId, DataLinksManager pLm)
        {
            PpObjectId id = pLm.FindAcPpObjectIds(rowId).FirstOrDefault();
            return id == null ? null : DrawingNameFromGuid(pLm.GetDrawingGuid(id.DwgId), pLm);
        }

        /// <summary>
        /// Whether the row lies in one of the drawings (none given means all); a nozzle without objects of its own
        /// lies where its equipment does.
        /// </summary>
        internal static bool BelongsToSelectedDrawings(int rowId, string className, List<int> dwgIds, DataLinksManager pLm)
        {
            if (dwgIds == null)
                return true;
            if (ObjectsInDrawings(rowId, pLm, dwgIds).Any())
                return true;
            if (!PnP3dInterop.IsKindOf(className, "Nozzle", pLm) || pLm.FindAcPpObjectIds(rowId).Count > 0)
                return false;
            return pLm.GetRelatedRowIds("AssetOwnership", "Owned", rowId, "Owner").Any(owner => ObjectsInDrawings(owner, pLm, dwgIds).Any());
        }

        /// <summary>The row's objects that lie in the drawings (none given means all).</summary>
        internal static IEnumerable<PpObjectId> ObjectsInDrawings(int rowId, DataLinksManager pLm, List<int> dwgIds)
        {
            return pLm.FindAcPpObjectIds(rowId).Where(id => dwgIds == null || dwgIds.Contains(id.DwgId));
        }

        /// <summary>
        /// The tags of every tagged row (a nozzle's decorated with its equipment's tag); equipmentTags gets, at the same
        /// index, the nozzle's equipment tag or an empty string.
        /// </summary>
        internal static StringCollection GetAllTagsCommon(DataLinksManager pLm, StringCollection equipmentTags, bool b3d)
        {
            StringCollection tags = new StringCollection();
            string nozzleClass = b3d ? "Nozzle" : "Nozzles";
            foreach (int rowId in TaggedRowIds(pLm))
            {
                string tag = GetTagByRowIdCommon(rowId, pLm, b3d);
                if (String.IsNullOrEmpty(tag))
                    continue;
                tags.Add(tag);
                equipmentTags.Add(PnP3dInterop.IsKindOf(pLm.GetObjectClassname(rowId), nozzleClass, pLm) ? GetEquipmentTagForNozzle(rowId, pLm) ?? "?" : string.Empty);
            }
            return tags;
        }

        /// <summary>
        /// The line group of a line, or of the line an inline asset sits on; -1 when there is none.
        /// </summary>
        internal static int LineGroupRowId(int rowId, bool b3d)
        {
            DataLinksManager pLm = b3d ? PnP3dInterop.Get3dLinksManager() : PnP3dInterop.GetPIDLinksManager();
            PnPRowIdArray lines = new PnPRowIdArray();
            lines.AddLast(rowId);
            foreach (int line in pLm.GetRelatedRowIds("LineInlineAsset", "Asset", rowId, "Line"))
                lines.AddLast(line);
            foreach (int line in lines)
            {
                PnPRowIdArray groups = pLm.GetRelatedRowIds("PipeLineGroupRelationship", "PipeLine", line, "PipeLineGroup");
                if (groups.Count > 0)
                    return groups.First.Value;
            }
            return -1;
        }

        /// <summary>
        /// The rows whose tag (a nozzle's decorated with its equipment's) another row carries too, with that tag.
        /// Rows not yet tagged and tags marked invalid ("?") are not compared.
        /// </summary>
        internal static List<KeyValuePair<int, string>> DuplicatedTags(DataLinksManager pLm, bool b3d)
        {
            return TaggedRowIds(pLm)
                .Select(rowId => new KeyValuePair<int, string>(rowId, GetTagByRowIdCommon(rowId, pLm, b3d)))
                .Where(item => !String.IsNullOrEmpty(item.Value) && !item.Value.Contains('?'))
                .GroupBy(item => item.Value, StringComparer.Ordinal)
                .Where(group => group.Count() > 1)
                .SelectMany(group => group)
                .ToList();
        }

        /// <summary>
        /// The 3D inline items (kind of "InlineAsset") in the drawings whose tag no P&amp;ID item carries; untagged and
        /// unnamed ("?") items are skipped. Null on any exception.
        /// </summary>
        internal static PnPRowIdArray Unmatched3dInlines(List<int> dwgIds)
        {
            PnPRowIdArray retVal = null;
            try
            {
                retVal = new PnPRowIdArray();
                DataLinksManager linksManager3d = PnP3dInterop.Get3dLinksManager();
                foreach (int rowId in TaggedRowIds(linksManager3d))
                {
                    string className = linksManager3d.GetObjectClassname(rowId);
                    if (!PnP3dInterop.IsKindOf(className, "InlineAsset", linksManager3d) || !BelongsToSelectedDrawings(rowId, className, dwgIds, linksManager3d))
                        continue;
                    string tag = GetTagByRowIdCommon(rowId, linksManager3d, true);
                    if (String.IsNullOrEmpty(tag) || tag.Contains('?') || sp_pidTags.Contains(tag))
                        continue;
                    retVal.AddLast(rowId);
                }
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }

        /// <summary>
        /// Maps each 3D row id to its P&amp;ID row id when the tagged item is on both sides but lies on line groups of
        /// different tags. Null on any exception.
        /// </summary>
        internal static Dictionary<int, int> MismatchedLines(List<int> dwgIds)
        {
            Dictionary<int, int> retVal = null;
            try
            {
                retVal = new Dictionary<int, int>();
                DataLinksManager linksManager3d = PnP3dInterop.Get3dLinksManager();
                foreach (string tag in sp_modelTags)
                {
                    if (tag.Contains('?') || !sp_pidTags.Contains(tag))
                        continue;
                    string equipTag = sp_pidEquipTags[sp_pidTags.IndexOf(tag)];
                    string realTag = String.IsNullOrEmpty(equipTag) ? tag : ExtractNozzleTag(tag, equipTag);
                    int pidRowId = PnP3dInterop.FindTaggedItemInPID(realTag, equipTag);
                    int modelRowId = PnP3dInterop.FindTaggedItemIn3d(realTag, equipTag);
                    if (modelRowId == -1 || retVal.ContainsKey(modelRowId)
                        || !BelongsToSelectedDrawings(modelRowId, linksManager3d.GetObjectClassname(modelRowId), dwgIds, linksManager3d))
                        continue;
                    if (String.Compare(LineGroupTag(modelRowId, true), LineGroupTag(pidRowId, false)) != 0)
                        retVal.Add(modelRowId, pidRowId);
                }
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }

        /// <summary>The rows of every class that has a tag.</summary>
        private static IEnumerable<int> TaggedRowIds(DataLinksManager pLm)
        {
            foreach (PnPTable table in pLm.GetPnPDatabase().Tables.Where(t => t.Columns.Contains(TagColumn)))
            {
                foreach (PnPRow row in table.Select())
                    yield return row.RowId;
            }
        }
    }
}
