/*
 * A menu item that paints itself with the AutoCAD palette theme colours on top of the base
 * rendering. OnPaint fills the background, overlays the hover colour when the item is Selected,
 * then draws an icon, the text and, when the item has children, an arrow bitmap at its right edge.
 * Icons and the arrow come from HiPPiUtils.GetBitmap, with a DARK or LIGHT name chosen by the
 * theme's IsDark flag.
 */
using System.Windows.Forms;
using System.Drawing;

using Autodesk.Windows;
using Autodesk.Windows.Palettes;
using Autodesk.ProcessPower.HiPPI;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public class PnPThemeToolStripMenuItem : ToolStripMenuItem
    {
        string m_ImageName = string.Empty;
        public PnPThemeToolStripMenuItem()
            : base()
        { 
        }

        public PnPThemeToolStripMenuItem(string text)
            :base(text)
        {
        }

        /// <summary>
        /// Suffix of a themed bitmap name: a value V loads RCDATA_ICO_DARK_V or RCDATA_ICO_LIGHT_V.
        /// An empty value means the Image property is drawn as is.
        /// </summary>
        public string ImageName
        {
            get
            {
                return m_ImageName;
            }
            set
            {
                m_ImageName = value;
            }
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            PaletteTheme theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
            // Icons are drawn 5 px in from the left and at the top of the item.
            int imageWidthOffset = 5;
            Rectangle rect = e.ClipRectangle;
            using (SolidBrush backgroundBr = new SolidBrush(PnPCommonUtilClass.FromMediaColor(theme.MenuBackgroundColor)))
            {
                using (SolidBrush selectedBr = new SolidBrush(PnPCommonUtilClass.FromMediaColor(theme.MenuItemHoverBackgroundTopColor)))
                {
                    // Disabled items take the theme's disabled text colour.
                    using (SolidBrush textBr = this.Enabled ? new SolidBrush(PnPCommonUtilClass.FromMediaColor(theme.MenuTextColor)) : new SolidBrush(PnPCommonUtilClass.FromMediaColor(theme.ControlDisabledTextColor)))
                    {
                        // Filled first, over everything base.OnPaint drew, so the base look does
                        // not show through.
                        e.Graphics.FillRectangle(backgroundBr, e.ClipRectangle);
                        if (this.Selected)
                        {
                            e.Graphics.FillRectangle(selectedBr, e.ClipRectangle);
                        }
                        // The themed bitmap is drawn only when Image is also set, so ImageName
                        // alone shows no icon.
                        if (this.Image != null)
                        {
                            if (ImageName != string.Empty)
                            {
                                Image img;
                                if (Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme.IsDark)
                                {
                                    img = HiPPiUtils.GetBitmap(string.Format("RCDATA_ICO_DARK_{0}", ImageName));
                                }
                                else
                                {
                                    img = HiPPiUtils.GetBitmap(string.Format("RCDATA_ICO_LIGHT_{0}", ImageName));
                                }


                                e.Graphics.DrawImage(img, imageWidthOffset, 0, img.Width, img.Height);
                            }
                            else
                            {
                                e.Graphics.DrawImage(Image, imageWidthOffset, 0, Image.Width, Image.Height);
                            }
                        }
                        // Text starts after an icon column as wide as the item is tall: for a 200
                        // x 22 area it gets x = 27, width 200 - 22 - 5 = 173 and height 22.
                        rect = new Rectangle(imageWidthOffset + e.ClipRectangle.Height, 0, e.ClipRectangle.Width - e.ClipRectangle.Height - imageWidthOffset, e.ClipRectangle.Height);
                        e.Graphics.DrawString(this.Text, this.Font, textBr, (RectangleF)rect,
                        StringFormat.GenericDefault);

                        // Draw inner arrow if there are dropdown items
                        if (DropDownItems.Count > 0)
                        {
                            Image img;
                            if (theme.IsDark)
                            {
                                img = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_NEXT_16");
                            }
                            else
                            {
                                img = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_NEXT_16");
                            }
                            // Placed flush with the right edge and the top of the painted area.
                            Rectangle imageRect = new Rectangle(e.ClipRectangle.Width - img.Width, 0, img.Width, img.Height);
                            e.Graphics.DrawImage(img, imageRect);
                        }
                        return;
                    }
                }
            }
        }
    }
}
