/*
 * Renders a block as a line preview: drawn strings are filtered to line records, their end points'
 * X and Y are read, and the lines are scaled uniformly and drawn centered into a new bitmap whose
 * GDI handle is returned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsSystem;

namespace Autodesk.ProcessPower.HiPPI
{
	public static partial class ImageUtils
	{
		/// <summary>
		/// Groups 1–4 capture only each end's X and Y; Z is skipped, projecting lines onto XY.
		/// </summary>
		private static readonly Regex s_line = new Regex(@"line \(([-\d.Ee]+),([-\d.Ee]+),[-\d.Ee]+\)-\(([-\d.Ee]+),([-\d.Ee]+),[-\d.Ee]+\)");

		/// <summary>
		/// The block drawn into a bitmap of the size (its lines, scaled to fit with a margin, black on white, or white on
		/// black when bDark), as a GDI bitmap handle; zero for an empty block.
		/// </summary>
		public static IntPtr GetBlockRenderedImage(ObjectId blockId, int width, int height, bool bDark)
		{
			var lines = new List<PointF[]>();
			foreach (string drawn in DisplayList.Draw(blockId.Database, blockId))
			{
				Match m = s_line.Match(drawn);
				if (m.Success)
					lines.Add(new[] { new PointF(F(m, 1), F(m, 2)), new PointF(F(m, 3), F(m, 4)) });
			}
			if (lines.Count == 0)
				return IntPtr.Zero;
			float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
			foreach (PointF[] line in lines)
				foreach (PointF p in line)
				{
					minX = Math.Min(minX, p.X); maxX = Math.Max(maxX, p.X);
					minY = Math.Min(minY, p.Y); maxY = Math.Max(maxY, p.Y);
				}
			// Fills 90% of the tighter axis; the 1e-6 floor avoids dividing by zero. E.g. 100×50
			// px, span 20×5: min(5, 10)=5, scale 4.5.
			float scale = 0.9f * Math.Min(width / Math.Max(maxX - minX, 1e-6f), height / Math.Max(maxY - minY, 1e-6f));
			using (var bitmap = new Bitmap(width, height))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (var pen = new Pen(bDark ? Color.White : Color.Black))
			{
				g.Clear(bDark ? Color.Black : Color.White);
				foreach (PointF[] line in lines)
					g.DrawLine(pen, X(line[0]), Y(line[0]), X(line[1]), Y(line[1]));
				// The handle is a separate GDI object that outlives the disposed Bitmap; the
				// caller must delete it.
				return bitmap.GetHbitmap();
			}

			float X(PointF p) => width / 2f + (p.X - (minX + maxX) / 2) * scale;
			// Subtracted because bitmap rows grow downward.
			float Y(PointF p) => height / 2f - (p.Y - (minY + maxY) / 2) * scale;
		}

		private static float F(Match m, int group) => float.Parse(m.Groups[group].Value, CultureInfo.InvariantCulture);
	}
}
