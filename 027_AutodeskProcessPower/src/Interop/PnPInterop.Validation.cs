using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Autodesk.ProcessPower.Interop
{
    /// <summary>
    /// A P&amp;ID row as the interop validation sees it: its row id, its tag and, for a nozzle, the tag of
    /// the equipment owning it (empty otherwise).
    /// </summary>
    public partial class PnPInteropPIDDataItem
    {
        public int RowId { get; set; }

        public string TagValue { get; set; }

        public string EquipTagValue { get; set; }
    }

    /// <summary>
    /// The P&amp;ID and 3D rows the interop validation (090, which names this class PnP3dInterop) compares:
    /// classes, tagged items, line groups with their lines and the assets on them, sizes and specs.
    /// </summary>
    public partial class PnPInterop
    {
        private const string TagColumn = "Tag";

        public static string GetPIDClassName(int rowId)
        {
            DataLinksManager dlm = GetPIDLinksManager();
            return dlm == null ? null : dlm.GetObjectClassname(rowId);
        }

        /// <summary>Whether the class is the base class or derives from it.</summary>
        public static bool IsKindOf(string className, string baseClassName, DataLinksManager dlm)
        {
            PnPDatabase db = dlm.GetPnPDatabase();
            return !string.IsNullOrEmpty(className) && db.Tables.Contains(className) && db.Tables[className].IsKindOf(baseClassName);
        }

        /// <summary>The P&amp;ID part's classes (its tables but the PnP system tables) with their display names.</summary>
        public static void GetAllPIDClassNames(StringCollection classNames, StringCollection displayNames)
        {
            GetAllClassNames(GetPIDProject(), AppStringTableReader.StringTableType.PID_CLASS_USER_NAME, classNames, displayNames);
        }

        public static void GetAll3dClassNames(StringCollection classNames, StringCollection displayNames)
        {
            GetAllClassNames(Get3dProject(), AppStringTableReader.StringTableType.BASIC_USER_CLASS_NAME, classNames, displayNames);
        }

        /// <summary>The 3D class's properties (its columns) with their display names.</summary>
        public static void Get3dPropertiesForClass(string className, StringCollection propertyNames, StringCollection displayNames)
        {
            Project project = Get3dProject();
            PnPDatabase db = project == null ? null : project.DataLinksManager.GetPnPDatabase();
            if (db == null || !db.Tables.Contains(className))
                return;
            AppStringTableReader reader = project.OwnerPlantProject.GetStringTableReader();
            foreach (PnPColumn column in db.Tables[className].AllColumns)
            {
                string displayName = column.Name;
                reader.FindLocalizedString(AppStringTableReader.StringTableType.BASIC_USER_CLASS_NAME, className, column.Name, ref displayName);
                propertyNames.Add(column.Name);
                displayNames.Add(displayName);
            }
        }

        /// <summary>
        /// The P&amp;ID row carrying the tag; for a nozzle (equipTag not empty) the one owned by the equipment with
        /// that tag. -1 when there is none.
        /// </summary>
        public static int FindTaggedItemInPID(string tag, string equipTag)
        {
            return FindTaggedItem(GetPIDLinksManager(), tag, equipTag);
        }

        public static int FindTaggedItemIn3d(string tag, string equipTag)
        {
            return FindTaggedItem(Get3dLinksManager(), tag, equipTag);
        }

        /// <summary>The guids and names (without extension) of the P&amp;ID part's drawings.</summary>
        public static void GetPIDDrawingNames(StringCollection drawingGuids, StringCollection drawingNames)
        {
            PnPDatabase db = GetPIDLinksManager().GetPnPDatabase();
            if (!db.Tables.Contains(DataLinksManager.DrawingsTable))
                return;
            foreach (PnPRow row in db.Tables[DataLinksManager.DrawingsTable].Select())
            {
                drawingGuids.Add(Convert.ToString(row[DataLinksManager.DrawingGuidColumn]));
                drawingNames.Add(System.IO.Path.GetFileNameWithoutExtension(Convert.ToString(row[DataLinksManager.DrawingNameColumn])));
            }
        }

        /// <summary>The line groups of the lines that lie in the drawing.</summary>
        public static PnPInteropPIDDataItem[] GetPIDLineGroups(string drawingGuid)
        {
            DataLinksManager dlm = GetPIDLinksManager();
            List<int> groups = new List<int>();
            foreach (int lineId in dlm.SelectAcPpRowIds(dlm.GetDrawingId(drawingGuid)))
            {
                groups.AddRange(dlm.GetRelatedRowIds("PipeLineGroupRelationship", "PipeLine", lineId, "PipeLineGroup"));
            }
            return groups.Distinct().Select(id => Item(dlm, id, string.Empty)).ToArray();
        }

        /// <summary>The lines of the line group that lie in the drawing.</summary>
        public static PnPInteropPIDDataItem[] GetPIDLineGroupSegments(int lineGroupRowId, string drawingGuid)
        {
            DataLinksManager dlm = GetPIDLinksManager();
            PnPRowIdArray inDrawing = dlm.SelectAcPpRowIds(dlm.GetDrawingId(drawingGuid));
            return dlm.GetRelatedRowIds("PipeLineGroupRelationship", "PipeLineGroup", lineGroupRowId, "PipeLine")
                .Where(id => inDrawing.Contains(id)).Select(id => Item(dlm, id, string.Empty)).ToArray();
        }

        /// <summary>The inline assets (bInline) and nozzles (bNozzles) on the line, a nozzle with its equipment's tag.</summary>
        public static PnPInteropPIDDataItem[] GetPIDLineSegmentAssets(int lineRowId, bool bInline, bool bNozzles)
        {
            DataLinksManager dlm = GetPIDLinksManager();
            List<PnPInteropPIDDataItem> items = new List<PnPInteropPIDDataItem>();
            if (bInline)
                items.AddRange(dlm.GetRelatedRowIds("LineInlineAsset", "Line", lineRowId, "Asset").Select(id => Item(dlm, id, string.Empty)));
            if (bNozzles)
            {
                foreach (int id in dlm.GetRelatedRowIds("LineNozzle", "Line", lineRowId, "Nozzle"))
                {
                    int owner = dlm.GetRelatedRowIds("AssetOwnership", "Owned", id, "Owner").DefaultIfEmpty(-1).First();
                    items.Add(Item(dlm, id, owner == -1 ? "?" : Property(dlm, owner, TagColumn)));
                }
            }
            return items.ToArray();
        }

        /// <summary>The P&amp;ID row's size as written ("Size"); nd gets its nominal diameter ("NominalDiameter", else the size).</summary>
        public static string GetPIDSize(int rowId, out string nd)
        {
            DataLinksManager dlm = GetPIDLinksManager();
            string size = Property(dlm, rowId, "Size");
            nd = Property(dlm, rowId, "NominalDiameter");
            if (string.IsNullOrEmpty(nd))
                nd = size;
            return size;
        }

        public static string GetPIDSpec(int rowId)
        {
            return Property(GetPIDLinksManager(), rowId, "Spec");
        }

        public static string Get3dNominalDiameter(int rowId)
        {
            return Property(Get3dLinksManager(), rowId, "Size");
        }

        public static string Get3dSpec(int rowId)
        {
            return Property(Get3dLinksManager(), rowId, "Spec");
        }

        /// <summary>The 3D size a P&amp;ID size stands for: its entry in the interop size map, else the same size.</summary>
        public static string Get3dEquivalentSize(string pidSize)
        {
            PnPInteropMapping mapping = pidSize == null ? null : PnPInteropMapping.GetInteropMapping();
            string mapped = mapping == null ? null : mapping.Mapped3dSize(pidSize.Trim());
            return string.IsNullOrEmpty(mapped) ? (pidSize == null ? null : pidSize.Trim()) : mapped;
        }

        private static void GetAllClassNames(Project project, AppStringTableReader.StringTableType table, StringCollection classNames, StringCollection displayNames)
        {
            if (project == null)
                return;
            AppStringTableReader reader = project.OwnerPlantProject.GetStringTableReader();
            foreach (PnPTable pnpTable in project.DataLinksManager.GetPnPDatabase().Tables)
            {
                if (pnpTable.Name.StartsWith("PnP", StringComparison.Ordinal))
                    continue;
                string displayName = pnpTable.Name;
                if (!reader.FindLocalizedString(table, pnpTable.Name, ref displayName) || string.IsNullOrEmpty(displayName))
                    displayName = pnpTable.Name;
                classNames.Add(pnpTable.Name);
                displayNames.Add(displayName);
            }
        }

        private static int FindTaggedItem(DataLinksManager dlm, string tag, string equipTag)
        {
            if (dlm == null || string.IsNullOrEmpty(tag))
                return -1;
            foreach (PnPTable table in dlm.GetPnPDatabase().Tables.Where(t => t.Columns.Contains(TagColumn)))
            {
                foreach (PnPRow row in table.Select())
                {
                    if (row.IsNull(TagColumn) || Convert.ToString(row[TagColumn]) != tag)
                        continue;
                    if (string.IsNullOrEmpty(equipTag)
                        || dlm.GetRelatedRowIds("AssetOwnership", "Owned", row.RowId, "Owner").Any(owner => Property(dlm, owner, TagColumn) == equipTag))
                        return row.RowId;
                }
            }
            return -1;
        }

        private static PnPInteropPIDDataItem Item(DataLinksManager dlm, int rowId, string equipTag)
        {
            return new PnPInteropPIDDataItem { RowId = rowId, TagValue = Property(dlm, rowId, TagColumn), EquipTagValue = equipTag };
        }

        private static string Property(DataLinksManager dlm, int rowId, string property)
        {
            StringCollection values = dlm.GetProperties(rowId, new StringCollection { property }, true);
            return values.Count > 0 ? values[0] : string.Empty;
        }
    }
}
