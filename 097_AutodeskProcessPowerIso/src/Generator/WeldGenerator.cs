/*
 * Puts a weld fitting into each butt-weld joint that has none. For every Connect relation between
 * two non-weld components whose joined points both have a BW connection type, a weld is added at
 * the source point unless a weld already starts there. The weld takes that point's diameter and
 * the source's layer, and the direct joint is replaced by source to weld start and weld end to
 * target. The model is changed in place and returned, and null gives null.
 */
using System.Linq;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Generator
{
    /// <summary>
    /// Adds the welds a PCF leaves out: where two components meet with butt-weld ends (BW) and no
    /// weld lies at the point, a weld is put between them.
    /// </summary>
    public class WeldGenerator : IsoModelFilter
    {
        public const string ButtWeld = "BW";

        public WeldGenerator(Controller controller) : base(controller)
        {
        }

        public override IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            using (new IsoTrace(this.Controller, System.Reflection.MethodBase.GetCurrentMethod()))
            {
                if (isomodel == null)
                    return null;
                // The joints are copied to a list first because the loop removes and adds
                // relations while it runs.
                var joints = isomodel.FindRelations(RelationType.Connect).OfType<Connection<IsoComponent>>()
                    .Where(c => !Util.IsWeld(c.Source.Model) && !Util.IsWeld(c.Target.Model)).ToList();
                foreach (Connection<IsoComponent> joint in joints)
                {
                    IsoPoint3d a = PointOf(joint.Source.Model, joint.SourcePointName), b = PointOf(joint.Target.Model, joint.TargetPointName);
                    if (!IsButtWeld(a) || !IsButtWeld(b))
                        continue;
                    // A weld already starting at the point means the PCF gave one, so none is
                    // added twice.
                    if (isomodel.Components.Any(c => Util.IsWeld(c.Model) && c.Model.Start.Point.IsEqualTo(a.Point)))
                        continue;

                    var weld = new Fitting { ClassName = "WELD", Code = string.Empty };
                    weld.Start = new IsoPoint3d(Component.StartName, a.Point, a.Diameter, ButtWeld);
                    weld.End = new IsoPoint3d(Component.EndName, a.Point, a.Diameter, ButtWeld);
                    weld.CenterPoint = a.Point;
                    weld.LayerName = joint.Source.Model.LayerName;
                    var iso = new IsoComponent(weld);
                    // The weld is given a drawn copy only when the source component has one.
                    if (joint.Source.Representation != null)
                        iso.Representation = weld.Clone();
                    isomodel.Add(iso);

                    // The new relations keep the type of the joint they replace.
                    RelationType type = joint.Type;
                    isomodel.Unrelate(type, joint.Source, joint.Target);
                    isomodel.Relate(type, joint.Source, iso, joint.SourcePointName, Component.StartName);
                    isomodel.Relate(type, iso, joint.Target, Component.EndName, joint.TargetPointName);
                }
                return isomodel;
            }
        }

        private static IsoPoint3d PointOf(Component component, string name) =>
            component.ConnectionPoints.FirstOrDefault(p => p.Name == name);

        /// <summary>
        /// The type is trimmed and compared ignoring case, so " bw" counts, while a null type
        /// counts as empty and never matches.
        /// </summary>
        private static bool IsButtWeld(IsoPoint3d point) =>
            string.Equals((point.ConnectionType ?? string.Empty).Trim(), ButtWeld, System.StringComparison.OrdinalIgnoreCase);
    }
}
