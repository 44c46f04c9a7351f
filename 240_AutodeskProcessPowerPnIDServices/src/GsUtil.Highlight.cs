using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.GraphicsSystem;

namespace Autodesk.ProcessPower.PnIDServices
{
    /// <summary>
    /// Highlights in a preview's view: an entity added to the view under a handle (the caller's key), removed again
    /// by that handle. The style is the one the host draws it with.
    /// </summary>
    public static partial class GsUtil
    {
        private static readonly Dictionary<View, Dictionary<long, Drawable>> s_highlights = new Dictionary<View, Dictionary<long, Drawable>>();

        public static void acppGSFHighlight(Model model, Entity entity, long handle, HighlightStyle style, View view, bool bSubEntity, bool bSelected)
        {
            if (view == null || entity == null)
                return;
            Dictionary<long, Drawable> highlights;
            if (!s_highlights.TryGetValue(view, out highlights))
                s_highlights[view] = highlights = new Dictionary<long, Drawable>();
            acppGSFUnhighlight(model, handle, view);
            highlights[handle] = entity;
            view.Add(entity, model);
        }

        public static void acppGSFUnhighlight(Model model, long handle, View view)
        {
            Dictionary<long, Drawable> highlights;
            Drawable drawable;
            if (view != null && s_highlights.TryGetValue(view, out highlights) && highlights.TryGetValue(handle, out drawable))
            {
                view.Erase(drawable);
                highlights.Remove(handle);
            }
        }
    }

    /// <summary>Makes a database the working database for its lifetime and gives the previous one back when disposed.</summary>
    public sealed class OverrideEffectiveDb : System.IDisposable
    {
        private readonly Database m_previous;

        public OverrideEffectiveDb(Database effective, Database previous)
        {
            m_previous = previous;
            if (effective != null)
                HostApplicationServices.WorkingDatabase = effective;
        }

        public void Dispose()
        {
            HostApplicationServices.WorkingDatabase = m_previous;
        }
    }
}
