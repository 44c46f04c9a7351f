/*
 * Draws tool strips with the image margin and item text areas widened by a fixed number of pixels,
 * chosen from the horizontal scale factor. Each widened area also has its left edge moved right by
 * half the extra width.
 */
using System.Drawing;
using System.Windows.Forms;


namespace Autodesk.ProcessPower.PnPProjectSetup
{
	internal class PnPToolStripRenderer : ToolStripProfessionalRenderer
	{
		private double m_factorX = 1.0;
		private double m_factorY = 1.0;

		public PnPToolStripRenderer(double factorX, double factorY)  
        {
			this.m_factorX = factorX;
			this.m_factorY = factorY;
		}

        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
			Rectangle rect = e.AffectedBounds;
			int deltaWidth = GetDeltaWidth();
			int width = rect.Width + deltaWidth;
			int locationX = rect.Location.X + deltaWidth / 2;
			Rectangle newRect = new Rectangle(new Point(locationX, rect.Location.Y), new Size(width, rect.Height));
			ToolStripRenderEventArgs newE = new ToolStripRenderEventArgs(e.Graphics, e.ToolStrip, newRect, e.BackColor);
			base.OnRenderImageMargin(newE);
		}

		protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
		{
			// Every item drawn is set to show its image before its text.
			e.Item.TextImageRelation = TextImageRelation.ImageBeforeText;
			int deltaWidth= GetDeltaWidth();
			Rectangle rectangle = e.TextRectangle;
			int width = rectangle.Width + deltaWidth;
			int locationX = rectangle.Location.X + deltaWidth / 2;
			e.TextRectangle = new Rectangle(new Point(locationX, rectangle.Location.Y), new Size(width, rectangle.Height));
			base.OnRenderItemText(e);
		}

		/// <summary>
		/// Maps the X factor to extra pixels: above 1.4 and below 1.9 gives 8, above 1.9 and below
		/// 2.9 gives 16, above 2.9 gives 24, and anything else gives 0. Example: a factor of 1.5
		/// gives 8, so a text rectangle at X 20 with width 100 becomes X 24 with width 108.
		/// </summary>
		private int GetDeltaWidth()
		{
			int deltaWidth = 0;
			if (m_factorX > 1.4 && m_factorX < 1.9)
			{
				deltaWidth = 8;
			}
			else if (m_factorX > 1.9 && m_factorX < 2.9)
			{
				deltaWidth = 16;
			}
			else if (m_factorX > 2.9)
			{
				deltaWidth = 24;
			}
			return deltaWidth;
		}
	}
}
