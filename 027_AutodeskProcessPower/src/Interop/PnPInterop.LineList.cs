using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace Autodesk.ProcessPower.Interop
{
    /// <summary>
    /// What the P&amp;ID line list (063) asks of the two parts: the 3D line groups with their parts and connections,
    /// the assets along a P&amp;ID line segment, the 3D specs and sizes, and the dialogs the 3D placement reports through.
    /// Placing rows in 3D and zooming to them: PnPInterop.Placing.cs.
    /// </summary>
    public partial class PnPInterop
    {
        public delegate void CannotFindPartDelegate(string class3dDisplayName, string size, string spec);

        public delegate void EquipmentDialogDelegate(string pidClassDisplayName, string pidTag, string class3dDisplayName);

        private const string LineGroupPartRelationship = "P3dLineGroupPartRelationship";
        private const string PartConnectionRelationship = "P3dPartConnection";
        private const string SpecSheetsFolder = "Spec Sheets";

        private static CannotFindPartDelegate s_cannotFindPart;
        private static EquipmentDialogDelegate s_equipmentDialog;
        private static readonly PnPRowIdArray s_placedItems = new PnPRowIdArray();
        private static bool s_dlReactor;
        private static bool s_changed;

        public static void registerCannotFindPartDelegate(CannotFindPartDelegate handler)
        {
            s_cannotFindPart = handler;
        }

        public static void registerEquipmentDialogDelegate(EquipmentDialogDelegate handler)
        {
            s_equipmentDialog = handler;
        }

        public static int FindTaggedItemIn3d(string tag)
        {
            return FindTaggedItemIn3d(tag, string.Empty);
        }

        public static string Get3dClassName(int rowId)
        {
            DataLinksManager dlm = Get3dLinksManager();
            return dlm == null ? null : dlm.GetObjectClassname(rowId);
        }

        /// <summary>The parts of the 3D line group (its P3dLineGroupPartRelationship rows).</summary>
        public static PnPRowIdArray Get3dLineGroupPartIds(int lineGroupRowId)
        {
            DataLinksManager dlm = Get3dLinksManager();
            if (dlm == null || !dlm.GetPnPDatabase().RelationshipTypes.Contains(LineGroupPartRelationship))
                return null;
            return dlm.GetRelatedRowIds(LineGroupPartRelationship, "LineGroup", lineGroupRowId, "Part");
        }

        /// <summary>The 3D line group's parts as items; bNoConnectors leaves the connectors (P3dConnector) out.</summary>
        public static List<PnPInteropPIDDataItem> Get3dLineGroupParts(int lineGroupRowId, bool bNoConnectors)
        {
            List<PnPInteropPIDDataItem> parts = new List<PnPInteropPIDDataItem>();
            PnPRowIdArray ids = Get3dLineGroupPartIds(lineGroupRowId);
            if (ids == null)
                return parts;
            DataLinksManager dlm = Get3dLinksManager();
            foreach (int id in ids)
            {
                PnPInteropPIDDataItem part = Item3d(dlm, id);
                if (bNoConnectors && part.PartType == PnPInteropPIDDataItem.Type.P3D_CONNECTOR)
                    continue;
                parts.Add(part);
            }
            return parts;
        }

        /// <summary>The 3D line group the part belongs to; -1 for none.</summary>
        public static int Find3dLineGroup(int partRowId)
        {
            DataLinksManager dlm = Get3dLinksManager();
            if (dlm == null || !dlm.GetPnPDatabase().RelationshipTypes.Contains(LineGroupPartRelationship))
                return -1;
            return dlm.GetRelatedRowIds(LineGroupPartRelationship, "Part", partRowId, "LineGroup").DefaultIfEmpty(-1).First();
        }

        /// <summary>
        /// The connections of the 3D part's ports: each P3dPartConnection row joining it (as Part1 or Part2) to
        /// another part, the ports being the row's Port1/Port2 values.
        /// </summary>
        public static List<P3dConnection> Get3dConnections(int rowId)
        {
            List<P3dConnection> connections = new List<P3dConnection>();
            DataLinksManager dlm = Get3dLinksManager();
            PnPDatabase db = dlm == null ? null : dlm.GetPnPDatabase();
            if (db == null || !db.RelationshipTypes.Contains(PartConnectionRelationship))
                return connections;
            foreach (PnPRelationship relationship in db.RelationshipTypes[PartConnectionRelationship].SelectHasRowId(rowId))
            {
                bool first = relationship["Part1"] == rowId;
                connections.Add(new P3dConnection
                {
                    PortName = PropertyValue(relationship, first ? "Port1" : "Port2"),
                    ConnectedId = relationship[first ? "Part2" : "Part1"],
                    ConnectedPortName = PropertyValue(relationship, first ? "Port2" : "Port1")
                });
            }
            return connections;
        }

        /// <summary>The P&amp;ID nozzles the equipment owns.</summary>
        public static PnPRowIdArray FindPIDNozzles(int equipmentRowId)
        {
            DataLinksManager dlm = GetPIDLinksManager();
            if (dlm == null)
                return null;
            return new PnPRowIdArray(dlm.GetRelatedRowIds("AssetOwnership", "Owner", equipmentRowId, "Owned")
                .Where(id => IsKindOf(dlm.GetObjectClassname(id), "Nozzle", dlm)));
        }

        /// <summary>
        /// The assets met along the P&amp;ID line segment, in their order on it: the end objects (as START_OPC/END_OPC by
        /// the end they are at) and the inline assets (INLINE), each with the segment parameter where it sits.
        /// </summary>
        public static PnPInteropPIDDataItem[] GetPIDLineSegmentAssets(Transaction tr, int lineRowId, LineSegment lineSegment, int dwgId)
        {
            DataLinksManager dlm = GetPIDLinksManager();
            List<PnPInteropPIDDataItem> items = new List<PnPInteropPIDDataItem>();
            double middle = (lineSegment.StartParam + lineSegment.EndParam) / 2;
            foreach (LineObject lineObject in lineSegment.GetLineObjectCollection(null))
            {
                if (!(lineObject is InlineEntity) && !(lineObject is EndlineObject))
                    continue;
                ObjectId id = lineObject.ObjectId;
                int rowId = id.IsNull ? -1 : dlm.FindAcPpRowId(id);
                if (rowId <= 0)
                    continue;
                double param = ParameterAt(lineSegment, lineObject.Position);
                PnPInteropPIDDataItem item = ItemPID(dlm, rowId);
                item.DbId = id;
                item.DwgId = dwgId;
                item.StartParam = param;
                item.EndParam = param;
                if (lineObject is EndlineObject)
                    item.Position = param <= middle ? PnPInteropPIDDataItem.PositionOnLine.START_OPC : PnPInteropPIDDataItem.PositionOnLine.END_OPC;
                else
                    item.Position = PnPInteropPIDDataItem.PositionOnLine.INLINE;
                items.Add(item);
            }
            return items.OrderBy(item => item.StartParam).ToArray();
        }

        /// <summary>The names of the piping part's specs (its Spec Sheets .pspx files).</summary>
        public static StringCollection GetAll3dSpecs()
        {
            Project project = Get3dProject();
            if (project == null)
                return null;
            StringCollection specs = new StringCollection();
            string folder = Path.Combine(project.ProjectDirectory, SpecSheetsFolder);
            if (Directory.Exists(folder))
                specs.AddRange(Directory.GetFiles(folder, "*.pspx").Select(Path.GetFileNameWithoutExtension).ToArray());
            return specs;
        }

        /// <summary>The sizes the spec offers, smallest first; of one part type (className) when given.</summary>
        public static StringCollection Get3dSizesForSpec(string spec, string className)
        {
            Project project = Get3dProject();
            string file = project == null ? null : Path.Combine(project.ProjectDirectory, SpecSheetsFolder, spec + ".pspx");
            if (file == null || !File.Exists(file))
                return null;
            PartsRepository.Specification.PipePartSpecification specification = PartsRepository.Specification.PipePartSpecification.OpenSpecification(file);
            IEnumerable<PartsRepository.NominalDiameter> sizes = string.IsNullOrEmpty(className)
                ? specification.GetNominalSizes()
                : specification.SelectParts(className, null).Select(part => part.NominalDiameter).Distinct().OrderBy(size => size);
            StringCollection result = new StringCollection();
            foreach (PartsRepository.NominalDiameter size in sizes)
                if (!result.Contains(size.ToString()))
                    result.Add(size.ToString());
            return result;
        }

        /// <summary>Maps the P&amp;ID size to the 3D size in the interop mapping; bCommit writes the mapping file.</summary>
        public static void MapPIDSizeTo3dSize(string pidSize, string size3d, bool bCommit)
        {
            PnPInteropMapping mapping = PnPInteropMapping.GetInteropMapping();
            if (mapping == null)
                return;
            mapping.MapSize(pidSize, size3d);
            if (bCommit)
                mapping.CommitChanges();
        }

        /// <summary>
        /// The mapped P&amp;ID sizes and their 3D sizes, index-aligned: the metric ones (bMetric) or the imperial ones
        /// (written with an inch mark).
        /// </summary>
        public static void GetAllMappedPIDSizes(bool bMetric, StringCollection pidSizes, StringCollection sizes3d)
        {
            PnPInteropMapping mapping = PnPInteropMapping.GetInteropMapping();
            Common.PnPClassMap sizeMap = mapping == null ? null : mapping.GetSizeMap();
            if (sizeMap == null)
                return;
            foreach (Common.PnPPropertyPair pair in sizeMap.PropertyPairCollection)
            {
                string size = string.IsNullOrEmpty(pair.ExternalPropertyName) ? pair.Name : pair.ExternalPropertyName;
                if (size.Contains("\"") == bMetric)
                    continue;
                pidSizes.Add(pair.Name);
                sizes3d.Add(pair.ExternalPropertyName);
            }
        }

        /// <summary>Removes the P&amp;ID size from the size map; bCommit writes the mapping file.</summary>
        public static void UnMapPIDSize(string pidSize, bool bCommit)
        {
            PnPInteropMapping mapping = PnPInteropMapping.GetInteropMapping();
            if (mapping == null || !mapping.UnmapSize(pidSize))
                return;
            if (bCommit)
                mapping.CommitChanges();
        }

        /// <summary>Whether the drawing is a 3D model of the project's piping part (only those take 3D parts).</summary>
        public static bool DrawingCanAccept3dParts(Database db)
        {
            DataLinksManager dlm = Get3dLinksManager();
            return db != null && dlm != null && dlm.GetDrawingId(db) > 0;
        }

        /// <summary>The rows the last placement added in 3D (cleared by the next placement).</summary>
        public static PnPRowIdArray PlacedItems()
        {
            return new PnPRowIdArray(s_placedItems);
        }

        /// <summary>Watches the 3D part's rows: IsAnythingChanged tells once whether rows were added, changed or deleted since.</summary>
        public static void Add3dDLReactor()
        {
            DataLinksManager dlm = Get3dLinksManager();
            if (dlm == null || s_dlReactor)
                return;
            PnPDatabase db = dlm.GetPnPDatabase();
            db.OperationOccurred += OnRowChanged;
            s_dlReactor = true;
        }

        public static void Remove3dDLReactor()
        {
            DataLinksManager dlm = Get3dLinksManager();
            if (dlm != null && s_dlReactor)
            {
                PnPDatabase db = dlm.GetPnPDatabase();
                db.OperationOccurred -= OnRowChanged;
            }
            s_dlReactor = false;
        }

        public static void Clear3dDLReactor()
        {
            s_changed = false;
        }

        public static bool IsAnythingChanged()
        {
            bool changed = s_changed;
            s_changed = false;
            return changed;
        }

        /// <summary>Whether the active command is the piping route command (placing a part then continues the route).</summary>
        public static bool IsPipeRoutingActive()
        {
            return PnP3dSpecUI.PnP3dInsertPartsWhileRouting.IsPipeRoutingActive();
        }

        /// <summary>Whether an equipment command is running (the equipment module's flag, which its commands set).</summary>
        public static bool IsEquipmentCommandActive()
        {
            return PnP3dEquipment.UIWrapper.IsEquipmentCommandActive;
        }

        public static void Highlight3dItemByRowId(int rowId)
        {
            Highlight3dItemsByRowIds(new PnPRowIdArray { rowId });
        }

        public static void Highlight3dItemsByRowIds(PnPRowIdArray rowIds)
        {
            Unhighlight3dItems();
            foreach (ObjectId id in ObjectIds(rowIds))
            {
                s_highlighted.Add(id);
                SetHighlight(id, true);
            }
        }

        public static void Highlight3dItemByTag(string tag, string equipTag, int pidRowId)
        {
            int rowId = FindTaggedItemIn3d(tag, equipTag);
            if (rowId > 0)
                Highlight3dItemByRowId(rowId);
        }

        public static void Unhighlight3dItems()
        {
            foreach (ObjectId id in s_highlighted)
                SetHighlight(id, false);
            s_highlighted.Clear();
        }

        public static void ZoomTo3dItemByRowId(int rowId, bool bHighlight)
        {
            ZoomTo3dItemsByRowIds(new PnPRowIdArray { rowId }, bHighlight);
        }

        public static void ZoomTo3dItemByTag(string tag, string equipTag, int pidRowId, bool bHighlight)
        {
            int rowId = FindTaggedItemIn3d(tag, equipTag);
            if (rowId > 0)
                ZoomTo3dItemByRowId(rowId, bHighlight);
        }

        /// <summary>The preview image of the 3D class, a file of the piping part's Thumbnails folder; null when there is none.</summary>
        public static string GetThumbnail3dPreviewImage(string className)
        {
            Project project = Get3dProject();
            if (project == null || string.IsNullOrEmpty(className))
                return null;
            string file = Path.Combine(project.ProjectDirectory, "Thumbnails", className + ".png");
            return File.Exists(file) ? file : null;
        }

        private static readonly List<ObjectId> s_highlighted = new List<ObjectId>();

        private static void OnRowChanged(object sender, PnPOperationOccurredEventArgs e)
        {
            s_changed = true;
        }

        private static IEnumerable<ObjectId> ObjectIds(PnPRowIdArray rowIds)
        {
            DataLinksManager dlm = Get3dLinksManager();
            if (dlm == null || rowIds == null)
                yield break;
            foreach (int rowId in rowIds)
            {
                PpObjectIdArray ids = dlm.FindAcPpObjectIds(rowId);
                if (ids == null)
                    continue;
                foreach (PpObjectId pid in ids)
                {
                    ObjectId id = dlm.MakeAcDbObjectId(pid);
                    if (!id.IsNull)
                        yield return id;
                }
            }
        }

        private static void SetHighlight(ObjectId id, bool on)
        {
            using (Transaction tr = id.Database.TransactionManager.StartTransaction())
            {
                Entity entity = tr.GetObject(id, OpenMode.ForRead) as Entity;
                if (entity != null)
                {
                    if (on)
                        entity.Highlight();
                    else
                        entity.Unhighlight();
                }
                tr.Commit();
            }
        }

        /// <summary>The segment parameter (vertex i at i, straight between vertices) closest to the point.</summary>
        private static double ParameterAt(LineSegment lineSegment, Point3d point)
        {
            Point3dCollection vertices = lineSegment.Vertices;
            double best = 0, bestDistance = double.MaxValue;
            for (int i = 0; i + 1 < vertices.Count; i++)
            {
                Vector3d edge = vertices[i + 1] - vertices[i];
                double length2 = edge.DotProduct(edge);
                double t = length2 == 0 ? 0 : Math.Max(0, Math.Min(1, (point - vertices[i]).DotProduct(edge) / length2));
                double distance = (vertices[i] + edge * t).DistanceTo(point);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = i + t;
                }
            }
            return best;
        }

        private static string PropertyValue(PnPRelationship relationship, string name)
        {
            object value;
            return relationship.PropertyValues != null && relationship.PropertyValues.TryGetValue(name, out value) ? Convert.ToString(value) : string.Empty;
        }

        /// <summary>A P&amp;ID row as the line list shows it: kind by class, tag, size, spec, display name.</summary>
        private static PnPInteropPIDDataItem ItemPID(DataLinksManager dlm, int rowId)
        {
            PnPInteropPIDDataItem item = Item(dlm, rowId, string.Empty);
            string className = dlm.GetObjectClassname(rowId);
            item.ClassName = className;
            item.DisplayName = className;
            item.Size = Property(dlm, rowId, "Size");
            item.Spec = Property(dlm, rowId, "Spec");
            if (IsKindOf(className, "Nozzle", dlm))
            {
                item.PartType = PnPInteropPIDDataItem.Type.EQUIPMENT_NOZZLE;
                int owner = dlm.GetRelatedRowIds("AssetOwnership", "Owned", rowId, "Owner").DefaultIfEmpty(-1).First();
                item.RelatedRowId = owner;
                item.EquipTagValue = owner == -1 ? "?" : Property(dlm, owner, TagColumn);
            }
            else if (IsKindOf(className, "Equipment", dlm))
                item.PartType = PnPInteropPIDDataItem.Type.EQUIPMENT;
            else if (IsKindOf(className, "Lines", dlm) || IsKindOf(className, "PipeLines", dlm))
                item.PartType = PnPInteropPIDDataItem.Type.LINE;
            else
                item.PartType = PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT;
            return item;
        }

        /// <summary>A 3D row: a connector, a pipe (as a line), equipment, else a component; with tag, size and spec.</summary>
        private static PnPInteropPIDDataItem Item3d(DataLinksManager dlm, int rowId)
        {
            PnPInteropPIDDataItem item = Item(dlm, rowId, string.Empty);
            string className = dlm.GetObjectClassname(rowId);
            item.ClassName = className;
            item.DisplayName = className;
            item.Size = Property(dlm, rowId, "Size");
            item.Spec = Property(dlm, rowId, "Spec");
            if (string.Equals(className, "P3dConnector", StringComparison.Ordinal))
                item.PartType = PnPInteropPIDDataItem.Type.P3D_CONNECTOR;
            else if (string.Equals(className, "Pipe", StringComparison.Ordinal))
                item.PartType = PnPInteropPIDDataItem.Type.LINE;
            else if (IsKindOf(className, "Equipment", dlm))
                item.PartType = PnPInteropPIDDataItem.Type.EQUIPMENT;
            else
                item.PartType = PnPInteropPIDDataItem.Type.EQUIPMENT_COMPONENT;
            item.PortsCount = Math.Max(2, Get3dConnections(rowId).Select(c => c.PortName).Distinct().Count());
            return item;
        }
    }
}
