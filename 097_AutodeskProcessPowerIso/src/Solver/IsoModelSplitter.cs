using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// Splits a pipeline into drawings by its spools, or at the break points the model gives.
    /// </summary>
    public class IsoModelSplitter
    {
        private readonly Controller _controller;

        public IsoModelSplitter(Controller controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Cuts the model at the break points; success tells whether a cut was made.
        /// </summary>
        public IEnumerable<IsoModel> ModelBasedSplit(IsoModel model, IEnumerable<Point3d> breakPoints, ref bool success)
        {
            IEnumerable<IsoModel> parts = new BasicIsoModelSplitter(_controller ?? model.Controller).Split(model, breakPoints ?? Enumerable.Empty<Point3d>());
            success = parts != null;
            return parts ?? new[] { model };
        }

        /// <summary>
        /// One drawing per spool the splitter finds.
        /// </summary>
        public static IEnumerable<IsoModel> SplitOnSpoolBoundaries(IsoModel model)
        {
            Spools spools = new SpoolSplitter(model.Controller).IdentifySpools(model, model.Controller?.Config?.Settings?.Split, false);
            return spools == null ? null : Partition(model, spools);
        }

        /// <summary>
        /// One drawing per spool number the components carry (in the configured spool attribute).
        /// </summary>
        public static IEnumerable<IsoModel> SplitOnSpoolBySpoolName(IsoModel model)
        {
            string name = model.Controller?.Config?.Settings?.Split?.Spool?.SpoolNameFormat?.SpoolNumber?.Name;
            if (string.IsNullOrEmpty(name))
                name = SpoolSplitter.SpoolAttribute;
            var spools = new Spools();
            spools.AddRange(model.Components.Where(c => c.Model is PipeRunComponent && !string.IsNullOrEmpty(c.Model.Attributes[name]))
                .GroupBy(c => c.Model.Attributes[name]).Select(g => g.ToList()));
            return spools.Count == 0 ? null : Partition(model, spools);
        }

        /// <summary>
        /// A model for each spool, the components outside every spool (erection items, annotations)
        /// going with the first spool they are joined or related to.
        /// </summary>
        private static List<IsoModel> Partition(IsoModel model, Spools spools)
        {
            var part = new Dictionary<IsoComponent, int>();
            for (int i = 0; i < spools.Count; i++)
                foreach (IsoComponent c in spools[i])
                    part[c] = i;
            bool added = true;
            while (added)
            {
                added = false;
                foreach (IsoComponent c in model.Components.Where(c => !part.ContainsKey(c)).ToList())
                {
                    IsoComponent next = model.FindRelated(RelationType.All & ~RelationType.BRANCH, c).FirstOrDefault(part.ContainsKey);
                    if (next == null)
                        continue;
                    part[c] = part[next];
                    added = true;
                }
            }

            var models = spools.Select(s => new IsoModel(model.Controller)
            {
                LineNumber = model.LineNumber,
                FileName = model.FileName,
                DrawingName = model.DrawingName,
                Units = model.Units,
                GlobalAttributes = new AttributeDictionary(model.GlobalAttributes),
                PipelienReferenceAttributes = new AttributeDictionary(model.PipelienReferenceAttributes),
                Materials = model.Materials,
                IsSplitModel = true,
                Spool = true
            }).ToList();
            foreach (var pair in part)
                models[pair.Value].Add(pair.Key);
            foreach (Relation<IsoComponent> relation in model.Relations)
                if (part.TryGetValue(relation.Source, out int a) && part.TryGetValue(relation.Target, out int b) && a == b)
                    models[a].AddRelation(relation);
            return models;
        }
    }
}
