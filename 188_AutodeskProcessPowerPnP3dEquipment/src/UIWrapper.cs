using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.PnP3dObjects;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dEquipment
{
    /// <summary>The plant commands' prompts around the 3D objects: attaching supports to parts and detaching them.</summary>
    public static partial class UIWrapper
    {
        /// <summary>
        /// Asks for the parts to attach the support to and connects its port S1 to each (other supports and
        /// objects that are no plant parts are passed over). False when nothing was attached.
        /// </summary>
        public static bool pipeSupportAttachEntities(string prompt, ObjectId supportId)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionOptions options = new PromptSelectionOptions();
            options.MessageForAdding = "\n" + prompt;
            PromptSelectionResult selection = ed.GetSelection(options);
            if (selection.Status != PromptStatus.OK)
                return false;
            using (Transaction tr = supportId.Database.TransactionManager.StartTransaction())
            {
                List<ObjectId> parts = selection.Value.GetObjectIds()
                    .Where(id => tr.GetObject(id, OpenMode.ForRead) is Part && !(tr.GetObject(id, OpenMode.ForRead) is Support)).ToList();
                if (parts.Count == 0)
                {
                    ed.WriteMessage("\nNo piping selected to attach the support to.");
                    return false;
                }
                Support support = (Support)tr.GetObject(supportId, OpenMode.ForWrite);
                foreach (ObjectId id in parts)
                    support.Connect("S1", (Part)tr.GetObject(id, OpenMode.ForWrite), string.Empty);
                tr.Commit();
                ed.WriteMessage("\nPipe support {0} attached to {1} part(s).", supportId.Handle, parts.Count);
                return true;
            }
        }

        /// <summary>Drops every connection of the support; false when it was attached to nothing.</summary>
        public static bool pipeSupportDetachEntities(ObjectId supportId)
        {
            bool detached = false;
            using (Transaction tr = supportId.Database.TransactionManager.StartTransaction())
            {
                Support support = (Support)tr.GetObject(supportId, OpenMode.ForWrite);
                foreach (PartConnection connection in support.GetConnections())
                    detached |= support.Disconnect((Part)tr.GetObject(connection.OtherPartId, OpenMode.ForWrite));
                tr.Commit();
            }
            return detached;
        }
    }
}
