using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PnP3dSpecUI;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using PlantPart = Autodesk.ProcessPower.PnP3dObjects.Part;
using SpecPart = Autodesk.ProcessPower.PartsRepository.Part;

namespace Autodesk.ProcessPower.Interop
{
    /// <summary>
    /// Placing the line list's rows in the 3D model, as the piping module does: a pipe or part is taken from the spec and
    /// inserted through the piping module's spec insertion (028), by the command the line list waits for
    /// (INTEROPPLACEPIPE, INTEROPPLACEPART, INTERNALPLANTPLACEHOLDERCUSTOMPARTINSERT; inserted at once while a pipe is
    /// routed); the new part gets a row of its 3D class with the P&amp;ID row's tag and mapped properties and the spec
    /// part's size, spec and family, and joins the 3D line group of the row's line group. Equipment and nozzles go to the
    /// equipment module's commands (011, through UIWrapper); zooming is the host's (073).
    /// </summary>
    public partial class PnPInterop
    {
        private const string SpecPartGuidColumn = "SpecPartGuid";

        /// <summary>What a placement puts in: the P&amp;ID row, the 3D class (with subtype) or the spec part's guid, the 3D sizes and spec.</summary>
        private sealed class Placement
        {
            public int RowId;
            public string PipingClass;
            public string SubType;
            public string Size;
            public string EndSize;
            public string Spec;
            public string Guid;
            public bool IsPipe;
            public bool IsCustomPart;
        }

        private static Placement s_pending;

        /// <summary>Zooms the current view to the parts' extents (and highlights them when asked).</summary>
        public static void ZoomTo3dItemsByRowIds(PnPRowIdArray rowIds, bool bHighlight)
        {
            DataLinksManager dlm = Get3dLinksManager();
            if (dlm == null || rowIds == null)
                return;
            PpObjectIdArray ids = new PpObjectIdArray();
            foreach (int rowId in rowIds)
                foreach (PpObjectId id in dlm.FindAcPpObjectIds(rowId) ?? new PpObjectIdArray())
                    ids.AddLast(id);
            CommonUIUtils.acppZoomToEntities(ids, Get3dProject());
            if (bHighlight)
                Highlight3dItemsByRowIds(rowIds);
        }

        /// <summary>Whether a nozzle can be added to the equipment: it was placed from a type whose nozzles aren't fixed (not parametric).</summary>
        public static bool CanAddNozzle(ObjectId equipment)
        {
            EquipmentType type = UIWrapper.retrieveFromInstance(equipment);
            return type != null && !type.IsParametricEquipment();
        }

        /// <summary>Starts the nozzle command on the equipment with the P&amp;ID nozzle's tag and mapped properties.</summary>
        public static void AddNozzle(ObjectId equipment, PnPInteropPIDDataItem nozzle)
        {
            UIWrapper.CurrentEquipmentId = equipment;
            UIWrapper.NozzlePropertyOverwrites = MappedValues(nozzle.RowId);
            Execute("PLANTNOZZLEADD");
        }

        /// <summary>Starts the nozzle editor on the equipment's nozzle (its index among the nozzles, from 0).</summary>
        public static void EditNozzle(ObjectId equipment, int nozzleIndex, PnPInteropPIDDataItem nozzle)
        {
            UIWrapper.CurrentEquipmentId = equipment;
            UIWrapper.m_currentPortIndex = nozzleIndex;
            UIWrapper.NozzlePropertyOverwrites = MappedValues(nozzle.RowId);
            Execute("PLANTNOZZLEEDIT");
        }

        /// <summary>The place (from 1) of the equipment's port of that name among its ports; -1 when it has none.</summary>
        public static int Find3dNozzleIndexByPortName(ObjectId equipment, string portName)
        {
            using (Transaction tr = equipment.Database.TransactionManager.StartOpenCloseTransaction())
            {
                PlantPart part = tr.GetObject(equipment, OpenMode.ForRead) as PlantPart;
                int index = part == null ? -1 : part.GetPorts().FindIndex(port => port.Name == portName);
                return index < 0 ? -1 : index + 1;
            }
        }

        /// <summary>
        /// Creates the P&amp;ID equipment in 3D through the equipment module's create dialog, given the 3D classes the
        /// P&amp;ID class maps to, the mapped properties and each nozzle's (by port number); the new equipment gets its row.
        /// When no equipment type of those classes exists the equipment dialog tells so. False when nothing was placed.
        /// </summary>
        public static bool PlaceEquipment(PnPInteropPIDDataItem equipment)
        {
            s_placedItems.Clear();
            PnPInteropMapping mapping = PnPInteropMapping.GetInteropMapping();
            StringCollection classes = mapping == null ? new StringCollection() : mapping.GetFirstMapped3dClasses(equipment.ClassName);
            UIWrapper.initialize();
            if (UIWrapper.equipmentUICommands == null || !classes.Cast<string>().Any(c => UIWrapper.m_EquipmentHelper.NewImportedProjectEquipment(c) != null))
            {
                s_equipmentDialog?.Invoke(equipment.DisplayName, equipment.TagValue, classes.Count == 0 ? string.Empty : classes[0]);
                return false;
            }
            Dictionary<int, Dictionary<string, string>> nozzles = new Dictionary<int, Dictionary<string, string>>();
            PnPRowIdArray pidNozzles = FindPIDNozzles(equipment.RowId) ?? new PnPRowIdArray();
            int port = 1;
            foreach (int nozzle in pidNozzles)
                nozzles[port++] = MappedValues(nozzle);
            ObjectId id = (ObjectId)UIWrapper.equipmentUICommands.InvokeMember("eqCreateUIFromLineList", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static,
                null, null, new object[] { classes, MappedValues(equipment.RowId), nozzles });
            if (id.IsNull)
                return false;
            Link(id, equipment.RowId, UIWrapper.retrieveFromInstance(id).PartType, null, null);
            return true;
        }

        /// <summary>Offers the custom parts for a P&amp;ID item no 3D class is mapped to; the one chosen stands in for it.</summary>
        public static void ShowCustomParts(PnPInteropPIDDataItem item)
        {
            Start("INTERNALPLANTPLACEHOLDERCUSTOMPARTINSERT", new Placement { RowId = item.RowId, Size = Get3dEquivalentSize(item.Size), IsCustomPart = true });
        }

        public static void PlacePipe(int rowId, string size, string spec)
        {
            Start("INTEROPPLACEPIPE", new Placement { RowId = rowId, Size = size, Spec = spec, IsPipe = true });
        }

        public static void PlacePipeWhileRouting(int rowId, string size, string spec)
        {
            Place(new Placement { RowId = rowId, Size = size, Spec = spec, IsPipe = true }, true);
        }

        public static void PlacePipeWithGuidWhileRouting(int rowId, string size, string spec, string pipingClassGuid)
        {
            Place(new Placement { RowId = rowId, Size = size, Spec = spec, Guid = pipingClassGuid, IsPipe = true }, true);
        }

        /// <summary>Places a part of the 3D class and subtype (of the P&amp;ID row's spec part guid when no class is given).</summary>
        public static void PlacePart(int rowId, string pipingClass, string subType, string size, string spec, string endSize)
        {
            Start("INTEROPPLACEPART", new Placement { RowId = rowId, PipingClass = pipingClass, SubType = subType, Size = size, Spec = spec, EndSize = endSize });
        }

        public static void PlacePartWhileRouting(int rowId, string pipingClass, string subType, string size, string spec, string endSize)
        {
            Place(new Placement { RowId = rowId, PipingClass = pipingClass, SubType = subType, Size = size, Spec = spec, EndSize = endSize }, true);
        }

        public static void PlacePartWithGuidWhileRouting(int rowId, string size, string spec, string pipingClassGuid)
        {
            Place(new Placement { RowId = rowId, Size = size, Spec = spec, Guid = pipingClassGuid }, true);
        }

        [CommandMethod("INTEROPPLACEPIPE")]
        public static void InteropPlacePipe()
        {
            PlacePending();
        }

        [CommandMethod("INTEROPPLACEPART")]
        public static void InteropPlacePart()
        {
            PlacePending();
        }

        [CommandMethod("INTERNALPLANTPLACEHOLDERCUSTOMPARTINSERT")]
        public static void PlaceholderCustomPartInsert()
        {
            PlacePending();
        }

        private static void PlacePending()
        {
            Placement placement = s_pending;
            s_pending = null;
            if (placement != null)
                Place(placement, false);
        }

        /// <summary>Keeps the placement for its command and starts that; while a pipe is routed, places it at once.</summary>
        private static void Start(string command, Placement placement)
        {
            if (IsPipeRoutingActive())
            {
                Place(placement, true);
                return;
            }
            s_pending = placement;
            Execute(command);
        }

        private static void Execute(string command)
        {
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(command + " ", true, false, false);
        }

        /// <summary>
        /// Finds the spec part and inserts it through the piping module (routing on, bWhileRouting); the new part is
        /// linked to a row and becomes the placed item. A part the spec lacks is reported through the registered delegate.
        /// </summary>
        private static void Place(Placement placement, bool bWhileRouting)
        {
            s_placedItems.Clear();
            if (placement.IsCustomPart)
                placement.Spec = GetAll3dSpecs()?.Cast<string>().FirstOrDefault(s => s.IndexOf("CustomParts", StringComparison.OrdinalIgnoreCase) >= 0);
            string guid = placement.Guid;
            if (string.IsNullOrEmpty(guid) && !placement.IsPipe && string.IsNullOrEmpty(placement.PipingClass) && !placement.IsCustomPart)
                guid = Property(GetPIDLinksManager(), placement.RowId, SpecPartGuidColumn);
            string class3d = placement.IsPipe ? "Pipe" : placement.PipingClass;
            using (PipePartSpecification spec = PnP3dSpecCheckUpdateUtilMgd.GetSpec(placement.Spec))
            {
                SpecPart part = spec == null ? null : placement.IsCustomPart ? ChooseCustomPart(spec, placement.Size) : FindSpecPart(spec, placement, guid, class3d);
                if (part == null)
                {
                    if (!placement.IsCustomPart)
                        s_cannotFindPart?.Invoke(class3d ?? string.Empty, placement.Size, placement.Spec);
                    return;
                }
                ObjectId id = Appended(() =>
                {
                    if (placement.IsPipe && bWhileRouting)
                        PnP3dInsertPartsWhileRouting.InsertPipeWhileRouting(placement.Spec, null, placement.Size, part.PartGuid);
                    else if (placement.IsPipe)
                        PnP3dSpecCheckUpdateUtilMgd.InsertPipeInModel(placement.Spec, part.PartGuid);
                    else if (bWhileRouting)
                        PnP3dInsertPartsWhileRouting.InsertFittingWhileRouting(part);
                    else
                        PnP3dSpecCheckUpdateUtilMgd.InsertInModel(part);
                });
                if (!id.IsNull)
                    Link(id, placement.RowId, string.IsNullOrEmpty(class3d) ? part.PartType : class3d, part, placement.Spec);
            }
        }

        /// <summary>The spec part: by guid; else of the class, size and subtype (and with a port of the end size, when given).</summary>
        private static SpecPart FindSpecPart(PipePartSpecification spec, Placement placement, string guid, string class3d)
        {
            Guid partGuid;
            if (Guid.TryParse(guid, out partGuid))
                return spec.FindPart(partGuid);
            if (string.IsNullOrEmpty(class3d))
                return null;
            NominalDiameter size = NominalDiameter.FromDisplayString(null, placement.Size);
            bool anyEnd = string.IsNullOrEmpty(placement.EndSize);
            NominalDiameter endSize = anyEnd ? size : NominalDiameter.FromDisplayString(null, placement.EndSize);
            return spec.SelectParts(class3d, size).FirstOrDefault(part =>
                (string.IsNullOrEmpty(placement.SubType) || SubTypeOf(part) == placement.SubType)
                && (anyEnd || part.Ports.Any(port => port.NominalDiameter.CompareTo(endSize) == 0)));
        }

        /// <summary>A part's subtype as the mapping names it: a valve's body type and alignment, else its PartSubType.</summary>
        private static string SubTypeOf(SpecPart part)
        {
            Func<string, string> text = name => part.PropertyNames.Contains(name) ? Convert.ToString(part[name]) : string.Empty;
            return part.PropertyNames.Contains("ValveBodyType")
                ? PnPInteropMapping.BuildValveSubtype(text("ValveBodyType"), text("ValveAlignment"), true)
                : text("PartSubType");
        }

        /// <summary>Asks which of the custom parts spec's parts (of the size, when it has some) stands in; null when cancelled.</summary>
        private static SpecPart ChooseCustomPart(PipePartSpecification spec, string size)
        {
            List<SpecPart> parts = spec.SelectParts(EngineeringItemsClass, (string)null).ToList();
            NominalDiameter nd = NominalDiameter.FromDisplayString(null, size ?? string.Empty);
            if (parts.Any(p => p.NominalDiameter.CompareTo(nd) == 0))
                parts = parts.Where(p => p.NominalDiameter.CompareTo(nd) == 0).ToList();
            if (parts.Count == 0)
                return null;
            PromptKeywordOptions options = new PromptKeywordOptions("\nSelect custom part");
            for (int i = 0; i < parts.Count; i++)
                options.Keywords.Add((i + 1) + "." + Convert.ToString(parts[i]["PartFamilyLongDesc"]).Replace(" ", string.Empty));
            PromptResult result = Application.DocumentManager.MdiActiveDocument.Editor.GetKeywords(options);
            if (result.Status != PromptStatus.OK)
                return null;
            return parts[int.Parse(result.StringResult.Substring(0, result.StringResult.IndexOf('.'))) - 1];
        }

        private const string EngineeringItemsClass = "EngineeringItems";

        /// <summary>The plant part the insertion appends to the active drawing; ObjectId.Null when it appends none.</summary>
        private static ObjectId Appended(Action insert)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            ObjectId added = ObjectId.Null;
            ObjectEventHandler handler = (sender, e) =>
            {
                if (e.DBObject is PlantPart)
                    added = e.DBObject.ObjectId;
            };
            db.ObjectAppended += handler;
            try
            {
                insert();
            }
            finally
            {
                db.ObjectAppended -= handler;
            }
            return added;
        }

        /// <summary>
        /// Links the placed object to a new row of the 3D class: the P&amp;ID row's mapped properties and tag, the spec part's
        /// size, spec, family and record; it becomes the placed item and joins the line group of the P&amp;ID row's line.
        /// </summary>
        private static void Link(ObjectId id, int pidRowId, string class3d, SpecPart specPart, string specName)
        {
            DataLinksManager dlm = Get3dLinksManager();
            if (dlm == null || string.IsNullOrEmpty(class3d) || !dlm.GetPnPDatabase().Tables.Contains(class3d))
                return;
            Dictionary<string, string> values = MappedValues(pidRowId);
            if (specPart != null)
            {
                values["Size"] = specPart.NominalDiameter.ToDisplayString();
                values["Spec"] = specName;
                values["PartFamilyId"] = specPart.PartFamilyID;
                values["SpecRecordId"] = specPart.RowId.ToString();
            }
            StringCollection names = new StringCollection();
            names.AddRange(values.Keys.ToArray());
            StringCollection texts = new StringCollection();
            texts.AddRange(values.Values.ToArray());
            int rowId = dlm.CreateLinkSetProperties(id, class3d, names, texts);
            s_placedItems.Add(rowId);
            JoinLineGroup(pidRowId, rowId, id);
        }

        /// <summary>The P&amp;ID row's tag and mapped properties, by their 3D names.</summary>
        private static Dictionary<string, string> MappedValues(int pidRowId)
        {
            DataLinksManager pid = GetPIDLinksManager();
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            StringCollection pidProperties = new StringCollection(), properties3d = new StringCollection();
            PnPInteropMapping mapping = PnPInteropMapping.GetInteropMapping();
            if (mapping != null)
                mapping.GetMappedProperties(pid.GetObjectClassname(pidRowId), pidProperties, properties3d);
            for (int i = 0; i < pidProperties.Count; i++)
                if (!string.IsNullOrEmpty(properties3d[i]) && pid.HasProperty(pidRowId, pidProperties[i]))
                    values[properties3d[i]] = Property(pid, pidRowId, pidProperties[i]);
            values[TagColumn] = Property(pid, pidRowId, TagColumn);
            return values;
        }

        /// <summary>
        /// Puts the part in the 3D line group of the P&amp;ID line group its row lies on (the line itself, or the line an
        /// inline asset sits on); the group is made when the model has none of that tag. The part takes the line number.
        /// </summary>
        private static void JoinLineGroup(int pidRowId, int rowId, ObjectId id)
        {
            DataLinksManager pid = GetPIDLinksManager(), dlm = Get3dLinksManager();
            PnPDatabase db = dlm.GetPnPDatabase();
            int line = pid.GetRelatedRowIds("PipeLineGroupRelationship", "PipeLine", pidRowId, "PipeLineGroup").Count > 0 ? pidRowId
                : pid.GetRelatedRowIds("LineInlineAsset", "Asset", pidRowId, "Line").DefaultIfEmpty(-1).First();
            int group = line <= 0 ? -1 : pid.GetRelatedRowIds("PipeLineGroupRelationship", "PipeLine", line, "PipeLineGroup").DefaultIfEmpty(-1).First();
            string tag = group <= 0 ? null : Property(pid, group, TagColumn);
            if (string.IsNullOrEmpty(tag) || !db.RelationshipTypes.Contains(LineGroupPartRelationship))
                return;
            PnPTable groups = db.Tables[db.RelationshipTypes[LineGroupPartRelationship].RoleTypes["LineGroup"].ClassName];
            PnPRow row = groups.Select().FirstOrDefault(r => !r.IsNull(TagColumn) && Convert.ToString(r[TagColumn]) == tag);
            if (row == null)
            {
                row = groups.NewRow();
                row[TagColumn] = tag;
                groups.Rows.Add(row);
                db.AcceptChanges();
            }
            dlm.Relate(LineGroupPartRelationship, "LineGroup", row.RowId, "Part", rowId);
            using (Transaction tr = id.Database.TransactionManager.StartTransaction())
            {
                ((PlantPart)tr.GetObject(id, OpenMode.ForWrite)).LineNumberTag = tag;
                tr.Commit();
            }
        }
    }
}
