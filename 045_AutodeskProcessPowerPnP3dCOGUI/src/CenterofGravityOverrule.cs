using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnP3dCOGUI
{
    /// <summary>
    /// The CoG name overrule: a centre-of-gravity snapshot draws as itself and, beside its cross, its name "COG".
    /// Registered by the workspace frame for the CenterOfGravity class with a custom filter.
    /// </summary>
    public class CenterofGravityOverrule : DrawableOverrule
    {
        public const string CoGName = "COG";

        public override bool IsApplicable(RXObject overruledSubject)
        {
            return overruledSubject is PnP3dObjects.CenterOfGravity;
        }

        public override bool WorldDraw(Drawable drawable, WorldDraw wd)
        {
            bool done = base.WorldDraw(drawable, wd);
            PnP3dObjects.CenterOfGravity cog = drawable as PnP3dObjects.CenterOfGravity;
            if (cog != null)
                wd.Geometry.Text(cog.Position + new Vector3d(1, 1, 0), Vector3d.ZAxis, Vector3d.XAxis, 1, 1, 0, CoGName);
            return done;
        }
    }
}
