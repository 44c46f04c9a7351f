// Stand-in for the CAD host's internal utilities (Autodesk.AutoCAD.Internal.Utils): text measuring (each character
// 0.7 of the text height wide, as a plain font) and the cell data format dialog.
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Internal
{
    public static partial class Utils
    {
        public static Point2d GetTextExtents(ObjectId textStyleId, string text, double height)
        {
            // Both branches give 1.0, so the style never changes the width. Five characters at
            // height 2 measure 5 × 2 × 0.7 = 7 by 2, whereas the host measures with the style's
            // font.
            double widthFactor = textStyleId.Object is TextStyleTableRecord style && style.TextSize > 0 ? 1.0 : 1.0;
            return new Point2d((text ?? string.Empty).Length * height * 0.7 * widthFactor, height);
        }

        /// <summary>Asks for a data type and a format string; the unit type stays as given.</summary>
        public static DialogResult InvokeDataTypeDialog(DataType dataType, UnitType unitType, string format, DataType[] disabledTypes, int flags,
            IWin32Window owner, string title, string dialogName, out DataType newDataType, out UnitType newUnitType, out string newFormat)
        {
            using (var form = new Form { Text = title, ClientSize = new System.Drawing.Size(320, 120), FormBorderStyle = FormBorderStyle.FixedDialog })
            {
                var types = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 10, Top = 10, Width = 300 };
                types.Items.AddRange(Enum.GetNames(typeof(DataType)).Where(n => disabledTypes == null || !disabledTypes.Any(d => d.ToString() == n)).ToArray());
                types.SelectedItem = dataType.ToString();
                var formatBox = new TextBox { Left = 10, Top = 45, Width = 300, Text = format ?? string.Empty };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 150, Top = 80 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 235, Top = 80 };
                form.Controls.AddRange(new Control[] { types, formatBox, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                DialogResult result = form.ShowDialog(owner);
                newDataType = types.SelectedItem is string name ? (DataType)Enum.Parse(typeof(DataType), name) : dataType;
                newUnitType = unitType;
                newFormat = formatBox.Text;
                return result;
            }
        }
    }
}
