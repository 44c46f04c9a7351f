// Stand-in for the CAD host's drawable objects and drawable overrules (Autodesk.AutoCAD.GraphicsInterface.Drawable /
// DrawableOverrule): the host draws an object by starting the chain of applicable drawable overrules, whose base
// calls reach the object's own drawing last.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract class Drawable : RXObject
    {
        protected Drawable() { }
        protected Drawable(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) { }

        public virtual ObjectId Id => ObjectId.Null;
        public virtual bool IsPersistent => !Id.IsNull;

        public bool WorldDraw(WorldDraw wd) =>
            OverruleChain.Start<DrawableOverrule, bool>(this, o => o.WorldDraw(this, wd), () => SubWorldDraw(wd));

        public void ViewportDraw(ViewportDraw vd) =>
            OverruleChain.Start<DrawableOverrule, bool>(this, o => { o.ViewportDraw(this, vd); return true; }, () => { SubViewportDraw(vd); return true; });

        public int SetAttributes(DrawableTraits traits) =>
            OverruleChain.Start<DrawableOverrule, int>(this, o => o.SetAttributes(this, traits), () => SubSetAttributes(traits));

        /// <summary>The object's own drawing; true means done, false asks for ViewportDraw.</summary>
        protected internal virtual bool SubWorldDraw(WorldDraw wd) => true;

        protected internal virtual void SubViewportDraw(ViewportDraw vd) { }

        protected internal virtual int SubSetAttributes(DrawableTraits traits) => 0;
    }

    public class DrawableOverrule : Overrule
    {
        public virtual bool WorldDraw(Drawable drawable, WorldDraw wd) =>
            OverruleChain.Next<DrawableOverrule, bool>(drawable, o => o.WorldDraw(drawable, wd), () => drawable.SubWorldDraw(wd));

        public virtual void ViewportDraw(Drawable drawable, ViewportDraw vd) =>
            OverruleChain.Next<DrawableOverrule, bool>(drawable, o => { o.ViewportDraw(drawable, vd); return true; }, () => { drawable.SubViewportDraw(vd); return true; });

        public virtual int SetAttributes(Drawable drawable, DrawableTraits traits) =>
            OverruleChain.Next<DrawableOverrule, int>(drawable, o => o.SetAttributes(drawable, traits), () => drawable.SubSetAttributes(traits));
    }
}
