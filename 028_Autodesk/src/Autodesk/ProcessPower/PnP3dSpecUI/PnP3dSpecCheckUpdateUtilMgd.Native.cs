using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PlantInstance;
using CadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using PipePart = Autodesk.ProcessPower.PnP3dObjects.Part;
using PipePort = Autodesk.ProcessPower.PnP3dObjects.Port;
using PlantPipe = Autodesk.ProcessPower.PnP3dObjects.Pipe;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    /// <summary>The spec part a native wrapper points at (the piping module's object; no field is read here).</summary>
    internal struct AcPp3dSpecPart
    {
    }

    /// <summary>A native object id: its first 8 bytes are the object's pointer.</summary>
    internal struct AcDbObjectId
    {
        public long m_id;
    }

    internal partial class AcPp3dSpecPartMgdSharedPtr
    {
        private unsafe void ReleaseNativePart()
        {
            m_nativePtr = null;
            m_bDetached = true;
        }
    }

    /// <summary>
    /// The piping module's native calls: the current spec (the piping UI settings' CurrentSpec, as a
    /// null-terminated string the caller copies), pending input (a command in progress in the active document)
    /// and whether a pipe is being routed (the routing command is in progress).
    /// </summary>
    internal static unsafe class NativeMethods
    {
        private const string RouteCommand = "PLANTPIPEADD";
        private static char[] s_currentSpec = new char[1];
        private static GCHandle s_pinned;

        public static char* AcPp3dGetCurrentSpec()
        {
            string spec = new UISettings().CurrentSpec ?? string.Empty;
            if (s_currentSpec.Length <= spec.Length)
            {
                if (s_pinned.IsAllocated)
                    s_pinned.Free();
                s_currentSpec = new char[spec.Length + 1];
            }
            spec.CopyTo(0, s_currentSpec, 0, spec.Length);
            s_currentSpec[spec.Length] = '\0';
            if (!s_pinned.IsAllocated)
                s_pinned = GCHandle.Alloc(s_currentSpec, GCHandleType.Pinned);
            return (char*)s_pinned.AddrOfPinnedObject();
        }

        public static bool acedIsInputPending()
        {
            return !CadApp.IsQuiescent;
        }

        public static bool AcPp3dIsPipeRoutingActive()
        {
            Document doc = CadApp.DocumentManager.MdiActiveDocument;
            return doc != null && string.Equals(doc.CommandInProgress, RouteCommand, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The spec check and insert calls of the piping module: a spec of the current project by name; the graphic
    /// check of the active drawing's parts of a spec (their shape parameters, ContentGeometryParamDefinition,
    /// against those of the spec part their SpecRecordId names); inserting spec parts and pipes as 3D parts.
    /// </summary>
    public sealed partial class PnP3dSpecCheckUpdateUtilMgd
    {
        private const string GraphicProperty = "ContentGeometryParamDefinition";

        /// <summary>The current project's spec of that name (a trailing .pspx is allowed); null when it has none.</summary>
        public static PipePartSpecification GetSpec(string specName)
        {
            PipingProject piping = PlantApplication.CurrentProject == null ? null : PlantApplication.CurrentProject.ProjectParts["Piping"] as PipingProject;
            string name = Path.GetFileNameWithoutExtension(specName ?? string.Empty);
            if (piping == null || !piping.SpecExists(name))
                return null;
            return PipePartSpecification.OpenSpecification(piping.GetSpecFileName(name));
        }

        /// <summary>
        /// Adds to the results each part of the active drawing, of the spec, whose shape parameters differ from its
        /// spec part's (one entry per part family). False when there is no drawing or piping data.
        /// </summary>
        public static bool CheckGraphicProperties(ref Dictionary<PnP3dSpecCheckKey, PnP3dSpecCheckValue> results, string specName, PipePartSpecification spec)
        {
            Document doc = CadApp.DocumentManager.MdiActiveDocument;
            DataLinksManager dlm = Get3dLinksManager();
            if (doc == null || dlm == null || spec == null)
                return false;
            StringCollection names = new StringCollection { "Spec", "SpecRecordId", "PartFamilyId", GraphicProperty };
            foreach (int rowId in dlm.SelectAcPpRowIds(doc.Database))
            {
                if (!dlm.HasProperty(rowId, "SpecRecordId") || !dlm.HasProperty(rowId, GraphicProperty))
                    continue;
                StringCollection values = dlm.GetProperties(rowId, names, false);
                int recordId;
                if (!string.Equals(values[0], Path.GetFileNameWithoutExtension(specName), StringComparison.OrdinalIgnoreCase) || !int.TryParse(values[1], out recordId))
                    continue;
                Part specPart = spec.FindPart(recordId);
                if (specPart == null || !specPart.PropertyNames.Contains(GraphicProperty) || Convert.ToString(specPart[GraphicProperty]) == values[3])
                    continue;
                foreach (PpObjectId ppId in dlm.FindAcPpObjectIds(rowId))
                    UpdateCheckResults(ref results, values[2], specName, spec.Description, LongDescType.FromSpec, new PnP3dSpecCheckValueItem(dlm.MakeAcDbObjectId(ppId)), true);
            }
            return true;
        }

        /// <summary>Writes the spec part's shape parameters into the drawing part's row.</summary>
        public static void UpdateParts(PnP3dSpecCheckValueItem item)
        {
            DataLinksManager dlm = Get3dLinksManager();
            int rowId = dlm == null ? -1 : dlm.FindAcPpRowId(item.PartObjectId);
            if (rowId < 0)
                return;
            StringCollection values = dlm.GetProperties(rowId, new StringCollection { "Spec", "SpecRecordId" }, false);
            int recordId;
            using (PipePartSpecification spec = GetSpec(values[0]))
            {
                Part specPart = spec != null && int.TryParse(values[1], out recordId) ? spec.FindPart(recordId) : null;
                if (specPart != null)
                    dlm.SetProperties(rowId, new StringCollection { GraphicProperty }, new StringCollection { Convert.ToString(specPart[GraphicProperty]) });
            }
        }

        public static void InsertInModel(string specName, string partType, string partFamilyId, string size, string guid)
        {
            PipePartSpecification spec = GetSpec(specName);
            Part part = spec == null ? null : FindSpecPart(spec, partType, partFamilyId, size, guid);
            if (part != null)
                InsertInModel(part);
        }

        /// <summary>
        /// Places the spec part as an inline part at a point the user picks: port S1 there, S2 the spec part's Length
        /// on. At a free port of a part S1 lines up against that port, its direction reversed (RoutingHelper's
        /// align matrix), so the part runs on from a pipe's end; on a pipe's run it goes into the pipe, along it, the
        /// pipe cut at the part's ends (CutPipe); elsewhere it runs along X.
        /// </summary>
        public static void InsertInModel(Part part)
        {
            Editor ed = CadApp.DocumentManager.MdiActiveDocument.Editor;
            PromptPointResult point = ed.GetPoint("\nSpecify insertion point: ");
            if (point.Status != PromptStatus.OK)
                return;
            double length = part.PropertyNames.Contains("Length") ? Convert.ToDouble(part["Length"] ?? 0.0) : 0;
            PipePort meets = FreePortAt(point.Value);
            PlantPipe run = meets == null ? PipeRunAt(point.Value, length) : null;
            if (run != null)
            {
                Point3d end = point.Value + (run.EndPoint - run.StartPoint).GetNormal() * length;
                CutPipe(run, point.Value, end);
                AddPart(new Autodesk.ProcessPower.PnP3dObjects.PipeInlineAsset(), part, point.Value, end);
                return;
            }
            Matrix3d align = meets == null ? Matrix3d.Identity : Autodesk.ProcessPower.PnP3dPipeRouting.RoutingHelper.CalculateAlignMatrix(
                new PipePort("S1", point.Value, Vector3d.XAxis.Negate()), null, meets, null);
            AddPart(new Autodesk.ProcessPower.PnP3dObjects.PipeInlineAsset(), part, point.Value, (point.Value + Vector3d.XAxis * length).TransformBy(align));
        }

        /// <summary>A pipe of the current space whose run holds the point and the point the length on, short of its ends; null when there is none.</summary>
        private static PlantPipe PipeRunAt(Point3d point, double length)
        {
            const double tolerance = Autodesk.ProcessPower.PnP3dEquipment.UIWrapper.ConnectTolerance;
            Database db = CadApp.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead))
                {
                    PlantPipe pipe = tr.GetObject(id, OpenMode.ForRead) as PlantPipe;
                    if (pipe == null || pipe.StartPoint.DistanceTo(pipe.EndPoint) <= tolerance)
                        continue;
                    Point3d end = point + (pipe.EndPoint - pipe.StartPoint).GetNormal() * length;
                    if (new[] { point, end }.All(p => pipe.GetClosestPointTo(p).DistanceTo(p) <= tolerance
                        && p.DistanceTo(pipe.StartPoint) > tolerance && p.DistanceTo(pipe.EndPoint) > tolerance))
                        return pipe;
                }
            }
            return null;
        }

        /// <summary>
        /// Cuts the pipe for a part from start to end along it: the pipe ends at start; a copy of it runs from end to its
        /// end and takes the joints there. The copy gets a row of the pipe's class with its size, spec and spec part, and
        /// joins the pipe's line groups. It is appended before the part, so the part stays the last part appended.
        /// </summary>
        private static void CutPipe(PlantPipe run, Point3d start, Point3d end)
        {
            Database db = run.Database;
            PlantPipe rest;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                PlantPipe pipe = (PlantPipe)tr.GetObject(run.ObjectId, OpenMode.ForWrite);
                rest = (PlantPipe)pipe.Clone();
                rest.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, PipePart.ConnectionsApplication));
                Autodesk.ProcessPower.PnP3dObjects.PortCollection ports = pipe.GetPorts(), restPorts = rest.GetPorts();
                restPorts[0].Position = end;
                rest.SetPorts(restPorts);
                rest.Position = end;
                string endPort = ports[ports.Count - 1].Name;
                ports[ports.Count - 1].Position = start;
                pipe.SetPorts(ports);
                ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(rest);
                tr.AddNewlyCreatedDBObject(rest, true);
                foreach (Autodesk.ProcessPower.PnP3dObjects.PartConnection joint in pipe.GetConnections().Where(c => c.Port == endPort))
                {
                    PipePart other = (PipePart)tr.GetObject(joint.OtherPartId, OpenMode.ForWrite);
                    pipe.Disconnect(other);
                    rest.Connect(endPort, other, joint.OtherPort);
                }
                tr.Commit();
            }
            DataLinksManager dlm = Get3dLinksManager();
            int rowId = dlm == null ? -1 : dlm.FindAcPpRowId(run.ObjectId);
            if (rowId <= 0)
                return;
            StringCollection names = new StringCollection { "Size", "Spec", "PartFamilyId", "SpecRecordId" };
            int restRow = dlm.CreateLinkSetProperties(rest.ObjectId, dlm.GetObjectClassname(rowId), names, dlm.GetProperties(rowId, names, false));
            foreach (int group in dlm.GetRelatedRowIds(LineGroupPartRelationship, "Part", rowId, "LineGroup"))
                dlm.Relate(LineGroupPartRelationship, "LineGroup", group, "Part", restRow);
        }

        private const string LineGroupPartRelationship = "P3dLineGroupPartRelationship";

        /// <summary>A port at the point, of a part in the current space, that is not joined yet; null when there is none.</summary>
        private static PipePort FreePortAt(Point3d point)
        {
            Database db = CadApp.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead))
                {
                    PipePart other = tr.GetObject(id, OpenMode.ForRead) as PipePart;
                    PipePort port = other == null ? null : other.GetPorts().FirstOrDefault(p => p.Position.DistanceTo(point) <= Autodesk.ProcessPower.PnP3dEquipment.UIWrapper.ConnectTolerance
                        && !other.GetConnections().Any(c => c.Port == p.Name));
                    if (port != null)
                        return port;
                }
            }
            return null;
        }

        /// <summary>Routes a pipe of the spec part that the text names: its guid, else its size.</summary>
        public static void InsertPipeInModel(string specName, string sizeOrGuid)
        {
            Guid guid;
            PipePartSpecification spec = GetSpec(specName);
            if (spec == null)
                return;
            Part pipe = Guid.TryParse(sizeOrGuid, out guid) ? spec.FindPart(guid) : FindSpecPart(spec, "Pipe", null, sizeOrGuid, null);
            if (pipe != null)
                RoutePipe(pipe);
        }

        /// <summary>Routes a pipe of the spec's pipe part of that size and family between two picked points.</summary>
        public static void InsertPipeInModelByFamilyId(string specName, string size, string familyId)
        {
            PipePartSpecification spec = GetSpec(specName);
            Part pipe = spec == null ? null : FindSpecPart(spec, "Pipe", familyId, size, null);
            if (pipe != null)
                RoutePipe(pipe);
        }

        private static Part FindSpecPart(PipePartSpecification spec, string partType, string partFamilyId, string size, string guid)
        {
            Guid partGuid;
            if (!string.IsNullOrEmpty(guid) && Guid.TryParse(guid, out partGuid))
                return spec.FindPart(partGuid);
            NominalDiameter nd = NominalDiameter.FromDisplayString(null, size);
            foreach (Part part in string.IsNullOrEmpty(partFamilyId) ? spec.SelectParts(partType, nd) : spec.SelectPartByFamilyGuidNominalDiameter(partType, partFamilyId, nd))
                return part;
            return null;
        }

        private static void RoutePipe(Part pipe)
        {
            Editor ed = CadApp.DocumentManager.MdiActiveDocument.Editor;
            PromptPointResult start = ed.GetPoint("\nSpecify start point: ");
            if (start.Status != PromptStatus.OK)
                return;
            PromptPointResult end = ed.GetPoint("\nSpecify end point: ");
            if (end.Status != PromptStatus.OK)
                return;
            AddPart(new Autodesk.ProcessPower.PnP3dObjects.Pipe(), pipe, start.Value, end.Value);
        }

        /// <summary>
        /// Adds the part between its ports S1 and S2, joins them to the free part ends they meet (as 188 joins equipment
        /// nozzles) and, in a drawing of the piping part, gives it its row in its class's table with the spec, size and
        /// part family (113 links it once).
        /// </summary>
        private static void AddPart(PipePart entity, Part specPart, Point3d start, Point3d end)
        {
            Database db = CadApp.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                entity.SetDatabaseDefaults(db);
                entity.PartType = specPart.PartType;
                entity.Size = specPart.NominalDiameter.ToDisplayString();
                entity.Position = start;
                Vector3d direction = start.IsEqualTo(end) ? Vector3d.XAxis : (end - start).GetNormal();
                Autodesk.ProcessPower.PnP3dObjects.PortCollection ports = new Autodesk.ProcessPower.PnP3dObjects.PortCollection();
                ports.Add(new Autodesk.ProcessPower.PnP3dObjects.Port("S1", start, direction.Negate()));
                ports.Add(new Autodesk.ProcessPower.PnP3dObjects.Port("S2", end, direction));
                entity.SetPorts(ports);
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                space.AppendEntity(entity);
                tr.AddNewlyCreatedDBObject(entity, true);
                Autodesk.ProcessPower.PnP3dEquipment.UIWrapper.ConnectNozzlesToPipes(tr, entity);
                tr.Commit();
            }
            DataLinksManager dlm = Get3dLinksManager();
            if (dlm != null && dlm.GetDrawingId(db) > 0 && dlm.GetPnPDatabase().Tables.Contains(specPart.PartType))
                dlm.CreateLinkSetProperties(entity.ObjectId, specPart.PartType, new StringCollection { "Size", "Spec", "PartFamilyId", "SpecRecordId" },
                    new StringCollection { entity.Size, specPart.Repository.Name, specPart.PartFamilyID, specPart.RowId.ToString() });
        }
    }

    public partial class PnP3dInsertPartsWhileRouting
    {
        /// <summary>Places a fitting while a pipe is routed; true when the routing goes on.</summary>
        public static bool InsertFittingWhileRouting(Part part)
        {
            PnP3dSpecCheckUpdateUtilMgd.InsertInModel(part);
            return IsPipeRoutingActive();
        }

        public static bool InsertFittingWhileRouting(string specName, string partType, string partFamilyId, string size, string guid)
        {
            PnP3dSpecCheckUpdateUtilMgd.InsertInModel(specName, partType, partFamilyId, size, guid);
            return IsPipeRoutingActive();
        }

        public static bool InsertPipeWhileRouting(string specName, string partFamilyId, string size, string guid)
        {
            if (string.IsNullOrEmpty(guid))
                PnP3dSpecCheckUpdateUtilMgd.InsertPipeInModelByFamilyId(specName, size, partFamilyId);
            else
                PnP3dSpecCheckUpdateUtilMgd.InsertPipeInModel(specName, guid);
            return IsPipeRoutingActive();
        }
    }
}
