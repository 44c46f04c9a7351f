// Stand-in for the CAD host's WinForms helpers (Autodesk.AutoCAD.Windows.AutomationDataGridView, Visuals, and the
// Autodesk.Windows.Forms scaling extensions and grid cells/columns): plain WinForms behaviour, no DPI scaling.
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    public class AutomationDataGridView : DataGridView { }

    public static class Visuals
    {
        public static Icon ApplicationIcon => SystemIcons.Application;
    }
}

namespace Autodesk.Windows.Forms
{
    /// <summary>DPI scaling hooks of the host's forms; at 96 dpi, as here, they leave sizes as they are.</summary>
    public static class ScalingExtensions
    {
        public static void EnableAutoScale(this ImageList imageList, Control owner) { }
        public static void EnableAutoScaleImage(this ButtonBase button, Control owner) { }
        public static void EnableAutoScaleColumnWidth(this DataGridView grid, Control owner) { }
        public static void ScaleColumnWidth(this DataGridView grid, Control owner) { }
        public static void ScaleColumnWidth(this DataGridViewColumn column, Control owner) { }
        public static void OnScaleControl(this Control control, SizeF factor) { }
        public static void EnableDefaultAutoScale(this ContainerControl control, AutoScaleMode mode) => control.AutoScaleMode = mode;
        public static void EnableDefaultAutoScale(this ContainerControl control, AutoScaleMode mode, bool scaleFonts) => control.AutoScaleMode = mode;
        public static void EnableDefaultAutoScale(this ContainerControl control) => control.AutoScaleMode = AutoScaleMode.Font;
        public static void EnableAutoScaleImage(this PictureBox pictureBox, Control owner) { }
    }

    /// <summary>Keeps a grid's scroll position across a rebind: taken on creation, put back on Dispose.</summary>
    public sealed class RestoreScrollPosForDataGridView : IDisposable
    {
        private readonly DataGridView m_grid;
        private readonly int m_firstRow;
        private readonly int m_horizontalOffset;

        public RestoreScrollPosForDataGridView(DataGridView grid)
        {
            m_grid = grid;
            m_firstRow = grid.FirstDisplayedScrollingRowIndex;
            m_horizontalOffset = grid.HorizontalScrollingOffset;
        }

        public void Dispose()
        {
            if (m_firstRow >= 0 && m_firstRow < m_grid.Rows.Count)
                m_grid.FirstDisplayedScrollingRowIndex = m_firstRow;
            m_grid.HorizontalScrollingOffset = m_horizontalOffset;
        }
    }

    /// <summary>A header cell that shows its text followed by named images.</summary>
    public class TextAndMultiImageHeaderCell : DataGridViewColumnHeaderCell
    {
        private readonly List<KeyValuePair<string, Image>> m_images = new List<KeyValuePair<string, Image>>();

        public IEnumerable<string> ImageNames => m_images.Select(i => i.Key);

        public void AddImage(string name, Image image)
        {
            if (!m_images.Any(i => i.Key == name))
                m_images.Add(new KeyValuePair<string, Image>(name, image));
        }

        public void RemoveImage(string name) => m_images.RemoveAll(i => i.Key == name);

        public bool HasImage(string name) => m_images.Any(i => i.Key == name);

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState,
            object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            int x = cellBounds.Right - 2;
            foreach (var image in m_images.Where(i => i.Value != null))
            {
                x -= image.Value.Width;
                graphics.DrawImage(image.Value, x, cellBounds.Top + (cellBounds.Height - image.Value.Height) / 2);
            }
        }
    }

    /// <summary>A text column whose header can carry images.</summary>
    public class TextAndImageColumn : DataGridViewTextBoxColumn
    {
        public TextAndImageColumn() { HeaderCell = new TextAndMultiImageHeaderCell(); }
    }
}

namespace Autodesk.AutoCAD.Setup.WinDataGridView
{
    /// <summary>Names the grid helpers' namespace; its helpers live in Autodesk.Windows.Forms here.</summary>
    internal static class NamespaceMarker { }
}
