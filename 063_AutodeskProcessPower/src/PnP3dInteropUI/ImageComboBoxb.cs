/*
 * A combo box that draws its own items, each an ImageComboBoxItem with text and an optional
 * preview image. In the open drop-down list every row shows the image at ImageSize, with the text
 * two pixels to its right and centered vertically; the edit portion and the closed box show only
 * the text at the row's corner. ImageSize also sets the height that OnMeasureItem gives every row,
 * so it should be set before items are added.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Autodesk.ProcessPower.PnP3dInteropUI
{
    public class ImageComboBox : ComboBox
    {
        int m_iItemHeight;
        Size m_sizeImage = Size.Empty;

        public ImageComboBox()
            : base()
        {
            // OwnerDrawVariable makes the control call OnMeasureItem for each item, which is how
            // the image height becomes the row height.
            this.DrawMode = DrawMode.OwnerDrawVariable;
            // Until ImageSize is set, rows keep the default item height.
            this.m_iItemHeight = this.ItemHeight;
        }

        public override string Text
        {
            get
            {
                if (this.SelectedIndex == -1)
                {
                    return string.Empty;
                }

                // Every item must be an ImageComboBoxItem; the cast throws for any other type.
                ImageComboBoxItem item = (ImageComboBoxItem)Items[this.SelectedIndex];
                if (item == null)
                {
                    return string.Empty;
                }
                return item.Text;
            }
        }

        public Size ImageSize
        {
            get
            {
                return m_sizeImage;
            }

            set
            {
                m_sizeImage = value;
                // Four pixels of padding: a 16-pixel-high image gives 20-pixel rows, with 2 pixels
                // above the image, which is drawn at Top + 2, and 2 below.
                m_iItemHeight = m_sizeImage.Height + 4;
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            e.DrawFocusRectangle();

            // draw text and preview image if the selected index is valid.
            if (e.Index > -1)
            {
                ImageComboBoxItem item = (ImageComboBoxItem)Items[e.Index];
                if (item == null)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(item.Text))
                {
                    int textX = e.Bounds.Left;
                    int textY = e.Bounds.Top;
                    // Image and text offset apply only to rows of the open list, not to the edit
                    // portion.
                    if (this.DroppedDown && e.State != DrawItemState.ComboBoxEdit)
                    {
                        int itemTextHeight = (int)e.Graphics.MeasureString(item.Text, this.Font).Height;
                        // Centers the text in the row: a 20-pixel row with 13-pixel text gives (20
                        // - 13) / 2 = 3 by integer division.
                        int centerAdj = (this.m_iItemHeight - itemTextHeight) / 2;

                        textX = e.Bounds.Left + m_sizeImage.Width + 2;
                        textY = e.Bounds.Top + centerAdj;
                    }

                    e.Graphics.DrawString(item.Text, e.Font, new SolidBrush(e.ForeColor), textX, textY);
                }

                // Items without an image still get the text offset, leaving a blank image-sized
                // gap.
                if (item.PreviewImage != null && DroppedDown && e.State != DrawItemState.ComboBoxEdit)
                {
                    e.Graphics.DrawImage(item.PreviewImage, e.Bounds.Left + 2,
                        e.Bounds.Top + 2, m_sizeImage.Width, m_sizeImage.Height);
                }
            }

            base.OnDrawItem(e);
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            // Every item gets the same height, taken from ImageSize or the default.
            e.ItemHeight = m_iItemHeight;
            base.OnMeasureItem(e);
        }
    }

    // the image combo box's item
    public class ImageComboBoxItem
    {
        private string m_strText;
        private Image m_imagePreview;

        public ImageComboBoxItem()
        {
            m_strText = string.Empty;
            m_imagePreview = null;
        }

        public ImageComboBoxItem(string text)
        {
            m_strText = text;
            m_imagePreview = null;
        }

        public ImageComboBoxItem(string text, Image image)
        {
            m_strText = text;
            m_imagePreview = image;
        }

        /// <summary>
        /// The combo box uses this for matching and display when no custom text is drawn.
        /// </summary>
        public override string ToString()
        {
            return m_strText;
        }

        public string Text
        {
            get
            {
                return m_strText;
            }

            set
            {
                m_strText = value;
            }
        }

        public Image PreviewImage
        {
            get
            {
                return m_imagePreview;
            }

            set
            {
                m_imagePreview = value;
            }
        }
    }
}
