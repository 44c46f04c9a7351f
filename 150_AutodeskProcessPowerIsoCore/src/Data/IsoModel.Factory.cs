using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Iso.Data
{
    public partial class IsoModel
    {
        private List<Point3d> _breakPoints;

        /// <summary>
        /// Where the drawing is to be split: the points of the model's ISO-SPLIT-POINT components,
        /// taken on first use; solvers remove the ones they have dealt with.
        /// </summary>
        /// <summary>
        /// The drawing entities the controller's entity factory makes for the component's model of
        /// that type; null without a factory or such a model.
        /// </summary>
        public IEnumerable<DrawingEntity> AsEntities(IsoComponent component, ModelType type)
        {
            Component model = component?[type];
            var factory = Controller?.EntityFactory as Core.IEntityFactory;
            return model == null || factory == null ? null : factory.AsEntities(model);
        }

        public List<Point3d> BreakPoints => _breakPoints ?? (_breakPoints = Components
            .Where(c => c.Model != null && c.Model.ClassName == "ISO-SPLIT-POINT")
            .Select(c => c.Model.Start.Point).ToList());
    }

    /// <summary>
    /// A component bent from the pipe itself, with its bend radius.
    /// </summary>
    public interface IBendComponent
    {
        double Radius { get; }
    }

    public partial class BendComponent : IBendComponent
    {
        /// <summary>
        /// The PCF BEND-RADIUS attribute; 0 when it has none.
        /// </summary>
        public double Radius
        {
            get
            {
                double radius = 0;
                Util.TryParseInvariant(Attributes?["BEND-RADIUS"], ref radius);
                return radius;
            }
        }
    }

    /// <summary>
    /// The connection points every component has (as against dynamic ones).
    /// </summary>
    public enum StaticPoints
    {
        Start,
        End
    }

    /// <summary>
    /// Compares numbers with the iso parts' tolerance.
    /// </summary>
    public sealed class DoubleComparer : IEqualityComparer<double>, IComparer<double>
    {
        public static DoubleComparer Default { get; } = new DoubleComparer();

        public bool Equals(double x, double y) => Util.FuzzyEqual(x, y);

        // Equal values must hash alike, so every value shares one hash.
        public int GetHashCode(double obj) => 0;

        public int Compare(double x, double y) => Util.FuzzyEqual(x, y) ? 0 : x.CompareTo(y);
    }
}
