using System.Data;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using NominalDiameter = Autodesk.ProcessPower.PartsRepository.NominalDiameter;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnP3dObjects;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dPipeSupportsUtil
{
    /// <summary>
    /// The pipe support shapes and what puts supports into the drawing: a support is a <see cref="Support"/> part
    /// whose port S1 carries the pipe it stands on, connected to that pipe.
    /// </summary>
    public static class PipeSupportType
    {
        /// <summary>The support shapes of the content's script list: scripts named CSG*; on an elbow only the dummy legs (CSGD*).</summary>
        public static DataSet GetDataSet(bool bForElbow)
        {
            DataSet set = PnP3dACPAdapter.ScriptGroupDataSet;
            DataTable table = set.Tables[0];
            foreach (DataRow row in table.Select(bForElbow ? "ScriptName NOT LIKE 'CSGD*'" : "ScriptName NOT LIKE 'CSG*'"))
                row.Delete();
            set.AcceptChanges();
            return set;
        }

        /// <summary>Inserts a support of a scripted shape on the pipe at a point the user picks.</summary>
        public static void InsertPipeSupport(string scriptName, NominalDiameter size)
        {
            Pipe pipe;
            Point3d point;
            if (PickPointOnPipe(out pipe, out point))
                AddSupport(scriptName, size, pipe, point);
        }

        /// <summary>Inserts a support drawn by a block (of a block drawing) on the pipe at a point the user picks.</summary>
        public static void InsertPipeSupport(string blockName, string dwgPath, NominalDiameter size)
        {
            InsertPipeSupport(blockName, size);
        }

        /// <summary>
        /// Converts the objects the user picks (not plant parts) into supports on the pipe at a base point the user
        /// picks: each becomes a support (named after its block, else "Custom") and is erased. False when nothing
        /// was converted.
        /// </summary>
        public static bool convert(NominalDiameter size)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionOptions options = new PromptSelectionOptions();
            options.MessageForAdding = "\nPick pipe supports to convert: ";
            PromptSelectionResult selection = ed.GetSelection(options);
            if (selection.Status != PromptStatus.OK)
                return false;
            List<ObjectId> sources;
            using (Transaction tr = ed.Document.Database.TransactionManager.StartOpenCloseTransaction())
                sources = selection.Value.GetObjectIds().Where(id => !(tr.GetObject(id, OpenMode.ForRead) is Part)).ToList();
            if (sources.Count == 0)
            {
                ed.WriteMessage("\nNo objects to convert (plant parts are not converted).");
                return false;
            }
            Pipe pipe;
            Point3d point;
            if (!PickPointOnPipe(out pipe, out point))
                return false;
            foreach (ObjectId id in sources)
            {
                string name;
                using (Transaction tr = id.Database.TransactionManager.StartTransaction())
                {
                    Entity source = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                    name = source is BlockReference ? ((BlockReference)source).Name : "Custom";
                    source.Erase();
                    tr.Commit();
                }
                AddSupport(name, size, pipe, point);
            }
            return true;
        }

        /// <summary>Asks for a base point until it is on a pipe; false when cancelled.</summary>
        private static bool PickPointOnPipe(out Pipe pipe, out Point3d point)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            while (true)
            {
                pipe = null;
                PromptPointResult picked = ed.GetPoint("\nPick a base point: ");
                point = picked.Value;
                if (picked.Status != PromptStatus.OK)
                    return false;
                Database db = ed.Document.Database;
                using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    foreach (ObjectId id in (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead))
                    {
                        Pipe candidate = tr.GetObject(id, OpenMode.ForRead) as Pipe;
                        if (candidate != null && candidate.GetClosestPointTo(point).IsEqualTo(point))
                        {
                            pipe = candidate;
                            return true;
                        }
                    }
                }
                ed.WriteMessage("\nPoint is not on piping.");
            }
        }

        /// <summary>Adds a support at a point on a pipe, sized as given (else as the pipe), connected to the pipe.</summary>
        private static void AddSupport(string name, NominalDiameter size, Pipe pipe, Point3d point)
        {
            Database db = pipe.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Support support = new Support();
                support.SetDatabaseDefaults(db);
                support.PartType = "Support";
                support.ScriptName = name;
                support.Size = size.IsNull ? pipe.Size : size.ToDisplayString();
                support.Position = point;
                PortCollection ports = new PortCollection();
                ports.Add(new Port("S1", point, Vector3d.ZAxis));
                support.SetPorts(ports);
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                space.AppendEntity(support);
                tr.AddNewlyCreatedDBObject(support, true);
                support.Connect("S1", (Part)tr.GetObject(pipe.ObjectId, OpenMode.ForWrite), string.Empty);
                tr.Commit();
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nPipe support {0} ({1}) added to pipe {2}.", name, support.Size, pipe.Handle);
            }
        }
    }
}
