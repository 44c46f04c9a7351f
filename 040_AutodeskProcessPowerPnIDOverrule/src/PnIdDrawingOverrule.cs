using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using AcRuntime = Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnIDOverrule
{
	/// <summary>
	/// Colour and transparency an entity is painted with (XRay painting); Transparency is the percentage of the
	/// project's colour settings (0 = opaque).
	/// </summary>
	public class PaintColorInfo
	{
		public Color PaintColor { get; set; }
		public double Transparency { get; set; }
	}

	/// <summary>
	/// Draws every entity in the colour list in its paint colour; other entities are left to their own drawing.
	/// </summary>
	public class PnIdDrawingOverrule : DrawableOverrule
	{
		private static readonly Dictionary<ObjectId, PaintColorInfo> m_colors = new Dictionary<ObjectId, PaintColorInfo>();

		public static void AddColor(ObjectId id, PaintColorInfo colorInfo)
		{
			lock (m_colors)
				m_colors[id] = colorInfo;
		}

		public static void RemoveColor(ObjectId id)
		{
			lock (m_colors)
				m_colors.Remove(id);
		}

		public static void ClearColorList()
		{
			lock (m_colors)
				m_colors.Clear();
		}

		private static PaintColorInfo GetColor(ObjectId id)
		{
			lock (m_colors)
				return m_colors.TryGetValue(id, out PaintColorInfo colorInfo) ? colorInfo : null;
		}

		/// <summary>
		/// With the custom filter set, the overrule runs only for entities that have a paint colour.
		/// </summary>
		public override bool IsApplicable(AcRuntime.RXObject overruledSubject)
		{
			Entity entity = overruledSubject as Entity;
			return entity != null && GetColor(entity.ObjectId)?.PaintColor != null;
		}

		public override bool WorldDraw(Drawable drawable, WorldDraw wd)
		{
			Entity entity = drawable as Entity;
			PaintColorInfo colorInfo = entity == null ? null : GetColor(entity.ObjectId);
			if (colorInfo != null && colorInfo.PaintColor != null)
			{
				wd.SubEntityTraits.TrueColor = colorInfo.PaintColor.EntityColor;
				if (colorInfo.Transparency > 0)
				{
					double opacity = Math.Max(0.0, Math.Min(100.0, 100.0 - colorInfo.Transparency)) / 100.0;
					wd.SubEntityTraits.Transparency = new Transparency((byte)Math.Round(255 * opacity));
				}
			}
			return base.WorldDraw(drawable, wd);
		}
	}
}
