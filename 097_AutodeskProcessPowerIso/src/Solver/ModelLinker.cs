using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// Puts the drawings a pipeline was split into in the order its run goes through them (each next
    /// drawing meeting one before it at a cut) and tells which drawing holds each component.
    /// </summary>
    public class ModelLinker
    {
        private readonly List<IsoModel> _models;
        private readonly ILogger _log;

        public ModelLinker(List<IsoModel> models, ILogger log)
        {
            _models = models ?? new List<IsoModel>();
            _log = log;
            CompInModelMappingDict = new Dictionary<long, IsoModel>();
        }

        /// <summary>
        /// The drawing each component (by id) is in.
        /// </summary>
        public Dictionary<long, IsoModel> CompInModelMappingDict { get; private set; }

        public List<IsoModel> LinkModels()
        {
            var linked = new List<IsoModel>();
            var left = new List<IsoModel>(_models);
            while (left.Count > 0)
            {
                // The next drawing: one meeting a drawing already placed, else the first left.
                IsoModel next = left.FirstOrDefault(m => linked.Any(l => Meet(l, m))) ?? left[0];
                left.Remove(next);
                linked.Add(next);
            }
            CompInModelMappingDict.Clear();
            foreach (IsoModel model in linked)
                foreach (IsoComponent component in model.Components)
                    CompInModelMappingDict[component.Id] = model;
            _log?.MessageFormat(LogLevel.INFO, "Linked {0} drawings", linked.Count);
            return linked;
        }

        private static bool Meet(IsoModel a, IsoModel b)
        {
            List<Point3d> points = Ends(a).ToList();
            return Ends(b).Any(p => points.Any(q => q.IsEqualTo(p)));
        }

        private static IEnumerable<Point3d> Ends(IsoModel model) =>
            model.Components.Where(c => c.Model is PipeRunComponent).SelectMany(c => c.Model.GetConnectionPoints());
    }
}
