using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// The spools of a pipeline, each the components made up in the shop as one piece.
    /// </summary>
    public class Spools : List<List<IsoComponent>>
    {
    }

    /// <summary>
    /// Finds a pipeline's spools: the pieces of its run joined in the shop. Erection items (valves and
    /// other parts flanged at every end, gaskets, bolts, field welds) and flanged joints part them.
    /// </summary>
    public class SpoolSplitter
    {
        /// <summary>
        /// The attribute a spool's number is written to when the configuration names none.
        /// </summary>
        public const string SpoolAttribute = "SPOOL-IDENTIFIER";

        private readonly Controller _controller;

        public SpoolSplitter(Controller controller)
        {
            _controller = controller;
        }

        public bool LogMessages { get; set; }

        /// <summary>
        /// The connectors (couplings) at the start and at the end of each pipe, by the pipe's id.
        /// </summary>
        public static Dictionary<long, Connector> PipeConnectorStartDic { get; } = new Dictionary<long, Connector>();

        public static Dictionary<long, Connector> PipeConnectorEndDic { get; } = new Dictionary<long, Connector>();

        public static bool IsErectionItem(Component component)
        {
            if (!(component is PipeRunComponent) || component.IsGasket() || component.IsBolt())
                return true;
            if (component.IsWeld())
                return (component.ClassName ?? string.Empty).IndexOf("FIELD", StringComparison.OrdinalIgnoreCase) >= 0;
            return !(component is Pipe) && component.ConnectionPoints.All(Util.IsFlangeConnectionType);
        }

        /// <summary>
        /// The spools, in the order of the components; none when the model has none. With
        /// assignNumbers each spool's components get its number (from 1) in the configured attribute.
        /// </summary>
        public Spools IdentifySpools(IsoModel model, IsoSplitConfig config, bool assignNumbers)
        {
            PipeConnectorStartDic.Clear();
            PipeConnectorEndDic.Clear();
            foreach (IsoComponent pipe in model.Components.Where(c => c.Model is Pipe))
            {
                foreach (Connection<IsoComponent> joint in model.FindConnections(pipe).Where(j => j.Target.Model is Connector))
                {
                    if (joint.SourcePointName == Component.StartName)
                        PipeConnectorStartDic[pipe.Id] = (Connector)joint.Target.Model;
                    else if (joint.SourcePointName == Component.EndName)
                        PipeConnectorEndDic[pipe.Id] = (Connector)joint.Target.Model;
                }
            }

            var spools = new Spools();
            var seen = new HashSet<IsoComponent>();
            foreach (IsoComponent start in model.Components.Where(c => !IsErectionItem(c.Model)))
            {
                if (!seen.Add(start))
                    continue;
                var spool = new List<IsoComponent>();
                var queue = new Queue<IsoComponent>(new[] { start });
                while (queue.Count > 0)
                {
                    IsoComponent c = queue.Dequeue();
                    spool.Add(c);
                    foreach (Connection<IsoComponent> joint in model.FindConnections(c))
                    {
                        if (IsErectionItem(joint.Target.Model) || FlangedJoint(joint) || !seen.Add(joint.Target))
                            continue;
                        queue.Enqueue(joint.Target);
                    }
                }
                spools.Add(spool);
            }
            if (spools.Count == 0)
            {
                if (LogMessages)
                    _controller?.Log?.GetLogger(GetType())?.MessageFormat(LogLevel.INFO, "No spools in {0}", model);
                return null;
            }

            if (assignNumbers)
            {
                string name = config?.Spool?.SpoolNameFormat?.SpoolNumber?.Name;
                if (string.IsNullOrEmpty(name))
                    name = SpoolAttribute;
                for (int i = 0; i < spools.Count; i++)
                    foreach (IsoComponent c in spools[i])
                        c.Model.Attributes[name] = (i + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return spools;
        }

        private static bool FlangedJoint(Connection<IsoComponent> joint)
        {
            IsoPoint3d a = joint.Source.Model.ConnectionPoints.FirstOrDefault(p => p.Name == joint.SourcePointName);
            IsoPoint3d b = joint.Target.Model.ConnectionPoints.FirstOrDefault(p => p.Name == joint.TargetPointName);
            return Util.IsFlangeConnectionType(a) && Util.IsFlangeConnectionType(b);
        }
    }
}
