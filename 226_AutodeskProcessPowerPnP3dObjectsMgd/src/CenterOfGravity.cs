using System.Collections.Specialized;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    /// <summary>State of a centre-of-gravity snapshot.</summary>
    public enum CenterOfGravityType
    {
        PLACED,
        UPTODATE,
        PRE_PR_VALIDATION_FAILED
    }

    /// <summary>
    /// A centre-of-gravity snapshot of plant parts: their total weight and the weighted mean of their centres (a
    /// pipe's middle, another part's position), drawn as a cross there. Weights are the parts' rows in the piping
    /// project: "Weight", for a pipe "LinearWeight" times its length.
    /// </summary>
    public class CenterOfGravity : Entity
    {
        public ObjectIdCollection Parts { get; } = new ObjectIdCollection();
        public double Weight { get; private set; }
        public Point3d Position { get; private set; }
        public CenterOfGravityType Status { get; set; } = CenterOfGravityType.PLACED;
        public ObjectIdCollection MissingWeightIds { get; set; } = new ObjectIdCollection();
        public ObjectIdCollection EditedIds { get; set; } = new ObjectIdCollection();
        public ObjectIdCollection MissingLinearWeightIds { get; set; } = new ObjectIdCollection();

        /// <summary>Adds the plant parts among the ids (others are passed over); with recalculate the weight and position follow.</summary>
        public void AddParts(ObjectIdCollection ids, bool recalculate)
        {
            foreach (ObjectId id in ids)
                if (!Parts.Contains(id) && !id.IsNull && id.GetObject(OpenMode.ForRead) is Part)
                    Parts.Add(id);
            if (!recalculate)
                return;
            double weight = 0;
            Vector3d moment = new Vector3d();
            foreach (ObjectId id in Parts)
            {
                Part part = (Part)id.GetObject(OpenMode.ForRead);
                double partWeight;
                if (!TryGetWeight(part, out partWeight))
                    continue;
                Point3d centre = part is Pipe pipe ? pipe.StartPoint + (pipe.EndPoint - pipe.StartPoint) / 2 : part.Position;
                weight += partWeight;
                moment += centre.GetAsVector() * partWeight;
            }
            Weight = weight;
            Position = weight == 0 ? Point3d.Origin : Point3d.Origin + moment / weight;
        }

        /// <summary>The part's weight from its project row; false when it has none or not above zero.</summary>
        public static bool TryGetWeight(Part part, out double weight)
        {
            weight = 0;
            Project piping = PlantApplication.ProjectPart("Piping");
            if (piping == null || piping.DataLinksManager == null)
                return false;
            StringCollection values = piping.DataLinksManager.GetProperties(part.ObjectId, new StringCollection { part is Pipe ? "LinearWeight" : "Weight" }, false);
            if (values.Count == 0 || !double.TryParse(values[0], NumberStyles.Float, CultureInfo.CurrentCulture, out weight))
                return false;
            if (part is Pipe pipe)
                weight *= pipe.StartPoint.DistanceTo(pipe.EndPoint);
            return weight > 0;
        }

        protected override bool SubWorldDraw(WorldDraw wd)
        {
            foreach (Vector3d axis in new[] { Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis })
                wd.Geometry.WorldLine(Position - axis, Position + axis);
            return true;
        }
    }
}
