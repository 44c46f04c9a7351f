using System.Linq;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Generator
{
    /// <summary>
    /// Adds an end flange (the flange face drawn on a flanged end) at each flanged end (FL) of a pipe
    /// run component that is no flange itself, related axially collinear to the component.
    /// </summary>
    public class EndFlangeGenerator : IsoModelFilter
    {
        public EndFlangeGenerator(Controller controller) : base(controller)
        {
        }

        public override IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            using (new IsoTrace(this.Controller, System.Reflection.MethodBase.GetCurrentMethod()))
            {
                if (isomodel == null)
                    return null;
                foreach (IsoComponent flanged in isomodel.Components.Where(c => Util.IsFlangedPipeRunComponent(c.Model)).ToList())
                {
                    foreach (IsoPoint3d end in flanged.Model.ConnectionPoints.Where(Util.IsFlangeConnectionType).ToList())
                    {
                        var face = new EndFlange { ClassName = "END-FLANGE", Code = string.Empty, LayerName = flanged.Model.LayerName };
                        face.Start = new IsoPoint3d(Component.StartName, end.Point, end.Diameter, end.ConnectionType);
                        face.End = new IsoPoint3d(Component.EndName, end.Point, end.Diameter, end.ConnectionType);
                        face.CenterPoint = end.Point;
                        var iso = new IsoComponent(face);
                        if (flanged.Representation != null)
                            iso.Representation = face.Clone();
                        isomodel.Relate(RelationType.AxialCollinear, flanged, iso);
                    }
                }
                return isomodel;
            }
        }
    }
}
