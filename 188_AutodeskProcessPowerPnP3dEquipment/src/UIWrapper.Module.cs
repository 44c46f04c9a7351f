using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dObjects;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dEquipment
{
    /// <summary>
    /// What the piping module's equipment commands (028's Module1) ask: the equipment UI's commands, found by name
    /// (the equipment UI is loaded beside the piping module, which doesn't reference it), the shortcut-menu flag, and
    /// the selections of Convert, Attach and Detach. An object attached to an equipment carries xdata
    /// "AcPp3dEquipmentAttached" (1005 the equipment's handle).
    /// </summary>
    public static partial class UIWrapper
    {
        public const string EquipmentUIAssembly = "Autodesk.ProcessPower.PnP3dEquipmentUI";
        public const string EquipmentUICommands = "Autodesk.ProcessPower.PnP3dEquipmentUI.Commands";
        public const string AttachedApplication = "AcPp3dEquipmentAttached";

        /// <summary>The equipment UI's Commands class (011); null while it can't be loaded.</summary>
        public static Type equipmentUICommands;

        public static bool m_contextMenuCall;

        /// <summary>Finds the equipment UI's commands: among the loaded assemblies, else by loading the assembly by name.</summary>
        public static void initialize()
        {
            if (equipmentUICommands != null)
                return;
            equipmentUICommands = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(EquipmentUICommands, false)).FirstOrDefault(t => t != null);
            if (equipmentUICommands != null)
                return;
            try
            {
                equipmentUICommands = Assembly.Load(EquipmentUIAssembly).GetType(EquipmentUICommands, false);
            }
            catch (System.IO.IOException)
            {
            }
        }

        /// <summary>
        /// Asks for an object (not a plant part) and makes it an equipment: a type is chosen (by the project's classes on the
        /// command line, bCLI, else in the type dialog), the equipment is placed where the object stands and the object is
        /// attached to it. False when nothing was converted.
        /// </summary>
        public static bool selectEquipmentForConvert(bool bCLI)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptEntityResult pr = ed.GetEntity(new PromptEntityOptions("\nSelect object to convert to equipment"));
            if (pr.Status != PromptStatus.OK)
                return false;
            Point3d position;
            using (Transaction tr = pr.ObjectId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                Entity source = (Entity)tr.GetObject(pr.ObjectId, OpenMode.ForRead);
                if (source is Part)
                {
                    ed.WriteMessage("\nThe object is a plant part already.");
                    return false;
                }
                position = source is BlockReference ? ((BlockReference)source).Position : BottomCentre(source.GeometricExtents);
            }
            initialize();
            m_selectedType = null;
            equipmentUICommands?.InvokeMember(bCLI ? "eqSelectTypeCLI" : "eqSelectType", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, null);
            if (m_selectedType == null)
                return false;
            InsertAt(position);
            SetAttached(new[] { pr.ObjectId }, CurrentEquipmentId);
            return true;
        }

        /// <summary>Asks for an equipment, then for the objects to attach to it (plant parts are passed over); false when none was attached.</summary>
        public static bool selectEquipmentForAttach()
        {
            ObjectId equipment;
            List<ObjectId> objects;
            if (!SelectEquipmentAndObjects("\nSelect objects to attach", out equipment, out objects))
                return false;
            SetAttached(objects, equipment);
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n{0} object(s) attached to equipment {1}.", objects.Count, equipment.Handle);
            return objects.Count > 0;
        }

        /// <summary>Asks for an equipment, then for its attached objects to detach; false when none was detached.</summary>
        public static bool selectEquipmentForDetach()
        {
            ObjectId equipment;
            List<ObjectId> objects;
            if (!SelectEquipmentAndObjects("\nSelect objects to detach", out equipment, out objects))
                return false;
            objects = objects.Where(id => GetAttachedTo(id) == equipment).ToList();
            SetAttached(objects, ObjectId.Null);
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n{0} object(s) detached from equipment {1}.", objects.Count, equipment.Handle);
            return objects.Count > 0;
        }

        /// <summary>The equipment the object is attached to; ObjectId.Null when none.</summary>
        public static ObjectId GetAttachedTo(ObjectId id)
        {
            using (Transaction tr = id.Database.TransactionManager.StartOpenCloseTransaction())
            {
                ResultBuffer data = tr.GetObject(id, OpenMode.ForRead).GetXDataForApplication(AttachedApplication);
                TypedValue[] values = data == null ? new TypedValue[0] : data.AsArray();
                ObjectId equipment;
                return values.Length > 1 && id.Database.TryGetObjectId(new Handle(Convert.ToInt64((string)values[1].Value, 16)), out equipment) ? equipment : ObjectId.Null;
            }
        }

        private static Point3d BottomCentre(Extents3d extents)
        {
            return new Point3d((extents.MinPoint.X + extents.MaxPoint.X) / 2, (extents.MinPoint.Y + extents.MaxPoint.Y) / 2, extents.MinPoint.Z);
        }

        private static bool SelectEquipmentAndObjects(string prompt, out ObjectId equipment, out List<ObjectId> objects)
        {
            equipment = ObjectId.Null;
            objects = null;
            if (!selectEquipmentForModify())
                return false;
            equipment = CurrentEquipmentId;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult selection = ed.GetSelection(new PromptSelectionOptions { MessageForAdding = prompt });
            if (selection.Status != PromptStatus.OK)
                return false;
            using (Transaction tr = equipment.Database.TransactionManager.StartOpenCloseTransaction())
                objects = selection.Value.GetObjectIds().Where(id => !(tr.GetObject(id, OpenMode.ForRead) is Part)).ToList();
            return true;
        }

        /// <summary>Attaches the objects to the equipment (detaches them for ObjectId.Null).</summary>
        private static void SetAttached(IEnumerable<ObjectId> objects, ObjectId equipment)
        {
            foreach (ObjectId id in objects)
            {
                using (Transaction tr = id.Database.TransactionManager.StartTransaction())
                {
                    DBObject obj = tr.GetObject(id, OpenMode.ForWrite);
                    obj.XData = equipment.IsNull
                        ? new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, AttachedApplication))
                        : new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, AttachedApplication), new TypedValue((int)DxfCode.ExtendedDataHandle, equipment.Handle.ToString()));
                    tr.Commit();
                }
            }
        }
    }
}
