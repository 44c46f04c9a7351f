using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnP3dObjects;

namespace Autodesk.ProcessPower.AcPp3dObjectsUtils
{
    /// <summary>What a picked object is, as the plant commands ask it.</summary>
    public static class Runtime
    {
        /// <summary>The named objects dictionary entry (an Xrecord of line numbers, code 1) of the locked lines.</summary>
        public const string LockedLinesKey = "AcPp3dLockedLines";

        public static bool IsPnP3dSupport(ObjectId id)
        {
            if (id.IsNull)
                return false;
            using (Transaction tr = id.Database.TransactionManager.StartOpenCloseTransaction())
                return tr.GetObject(id, OpenMode.ForRead) is Support;
        }

        /// <summary>
        /// Whether the part is on a locked line: its own line number, or (for a part without one, as a support)
        /// the line of a part it is connected to, is listed among the drawing's locked lines.
        /// </summary>
        public static bool IsPartOnLockedLine(ObjectId id)
        {
            using (Transaction tr = id.Database.TransactionManager.StartOpenCloseTransaction())
            {
                Part part = tr.GetObject(id, OpenMode.ForRead) as Part;
                DBDictionary nod = (DBDictionary)tr.GetObject(id.Database.NamedObjectsDictionaryId, OpenMode.ForRead);
                if (part == null || !nod.Contains(LockedLinesKey))
                    return false;
                List<string> locked = new List<string>();
                foreach (TypedValue value in ((Xrecord)tr.GetObject(nod.GetAt(LockedLinesKey), OpenMode.ForRead)).Data.AsArray())
                    locked.Add(value.Value as string);
                List<string> lines = new List<string> { part.LineNumberTag };
                if (string.IsNullOrEmpty(part.LineNumberTag))
                    foreach (PartConnection connection in part.GetConnections())
                        lines.Add(((Part)tr.GetObject(connection.OtherPartId, OpenMode.ForRead)).LineNumberTag);
                return lines.Exists(line => !string.IsNullOrEmpty(line) && locked.Contains(line));
            }
        }
    }
}
