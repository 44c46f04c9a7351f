using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnIDObjects
{
    public partial class Utils
    {
        /// <summary>
        /// The name an entity is shown by: the class of the project row linked to it, else its own kind of entity
        /// (Line, Circle, ...).
        /// </summary>
        public static string GetEntityDisplayName(Entity ent)
        {
            string className = LinkedClassName(ent);
            return string.IsNullOrEmpty(className) ? ent.GetType().Name : className;
        }

        /// <summary>
        /// True when a reducer is joined the wrong way round: the line that runs into it comes from the side of its
        /// second attachment point and the line that leaves it goes off from the side of its first. The points given
        /// are the far ends of the two lines: the start of the line ending at the reducer and the end of the line
        /// starting at it.
        /// </summary>
        public static bool checkLineReducerConnection(Point3dCollection attachmentPoints, Point3d startPtLineAtReducerStart, Point3d endPtLineAtReducerEnd, ObjectId lineAtReducerStartId, ObjectId lineAtReducerEndId)
        {
            if (attachmentPoints == null || attachmentPoints.Count < 2)
                return false;
            Point3d first = attachmentPoints[0], second = attachmentPoints[1];
            return startPtLineAtReducerStart.DistanceTo(second) < startPtLineAtReducerStart.DistanceTo(first)
                && endPtLineAtReducerEnd.DistanceTo(first) < endPtLineAtReducerEnd.DistanceTo(second);
        }

        /// <summary>The class of the row of the P&amp;ID part linked to the entity; empty without part or link.</summary>
        internal static string LinkedClassName(Entity ent)
        {
            DataLinksManager dlm = PlantApplication.ProjectPart("PnId")?.DataLinksManager;
            return (dlm == null ? null : dlm.GetObjectClassname(ent.ObjectId)) ?? string.Empty;
        }

        /// <summary>The tag of the row of the P&amp;ID part linked to the entity; empty without part or link.</summary>
        internal static string LinkedTagValue(Entity ent)
        {
            DataLinksManager dlm = PlantApplication.ProjectPart("PnId")?.DataLinksManager;
            if (dlm == null || dlm.GetObjectClassname(ent.ObjectId) == null)
                return string.Empty;
            StringCollection values = dlm.GetProperties(ent.ObjectId, new StringCollection { "Tag" }, false);
            return values.Count == 0 ? string.Empty : values[0];
        }
    }
}
