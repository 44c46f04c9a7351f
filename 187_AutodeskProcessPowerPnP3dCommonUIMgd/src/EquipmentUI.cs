using System.Collections.Specialized;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.PnP3dObjects;

namespace Autodesk.ProcessPower.PnP3dCommonUIMgd
{
    /// <summary>Display names of plant classes and properties: the name with a space before each inner capital ("HeatExchanger" -> "Heat Exchanger").</summary>
    public static class DisplayNames
    {
        public static string FindTableName(string tableName)
        {
            return Spaced(tableName);
        }

        public static string FindPropertyName(string prefix, string propertyName)
        {
            return Spaced(propertyName);
        }

        private static string Spaced(string name)
        {
            return string.IsNullOrEmpty(name) ? name : Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])", " ");
        }
    }

    /// <summary>Checks a parameter's value against its type; the error text, or null when the value is valid.</summary>
    public static class Converter
    {
        /// <summary>A parameter is checked against its own type; a plain property is valid.</summary>
        public static string ConvertAndValidate(PropertyInfo pi)
        {
            return ConvertAndValidate(pi, (pi as ParameterInfo)?.Type);
        }

        public static string ConvertAndValidate(PropertyInfo pi, string type)
        {
            string value = pi.Value ?? string.Empty;
            double d;
            bool number = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            switch (type)
            {
                case ParameterInfo.mgdTypeLength:
                    return number && d > 0 ? null : string.Format("{0} must be a length greater than 0.", pi.Name);
                case ParameterInfo.mgdTypeLengthAllowZero:
                    return number && d >= 0 ? null : string.Format("{0} must be a length of 0 or more.", pi.Name);
                case ParameterInfo.mgdTypeLinearOffset:
                case ParameterInfo.mgdTypeAngle:
                case ParameterInfo.mgdTypeNumeric:
                    return number ? null : string.Format("{0} must be a number.", pi.Name);
                case ParameterInfo.mgdTypeBool:
                    bool b;
                    return bool.TryParse(value, out b) || value == "0" || value == "1" ? null : string.Format("{0} must be true or false.", pi.Name);
                default:
                    return null;
            }
        }
    }

    /// <summary>Rows of property grids: the property's display name and value, the property in the row's Tag.</summary>
    public static class DataGridViewUtils
    {
        public static DataGridViewRow AddRow(DataGridView view, object owner, PropertyInfo p)
        {
            return AddRow(view, owner, p, false);
        }

        public static DataGridViewRow AddRow(DataGridView view, object owner, PropertyInfo p, bool readOnly)
        {
            ParameterInfo parameter = p as ParameterInfo;
            string name = parameter != null && !string.IsNullOrEmpty(parameter.DisplayName) ? parameter.DisplayName : DisplayNames.FindPropertyName(null, p.Name);
            int index = view.Rows.Add(name, p.Value);
            DataGridViewRow row = view.Rows[index];
            row.Tag = p;
            row.Cells[1].Tag = p;
            row.ReadOnly = readOnly;
            if (parameter != null && !string.IsNullOrEmpty(parameter.Tooltip))
                row.Cells[0].ToolTipText = parameter.Tooltip;
            return row;
        }
    }

    /// <summary>The property grid of the plant dialogs.</summary>
    public class PropDataGridView : DataGridView
    {
    }

    /// <summary>A combo box cell of the plant property grids.</summary>
    public class PnP3dDataGridViewComboBoxCell : DataGridViewComboBoxCell
    {
    }

    /// <summary>A text cell with a button that switches the value between typed and acquired (IsAcquire).</summary>
    public class PnP3dDataGridViewTextboxButtonCell : DataGridViewTextBoxCell
    {
        public bool IsAcquire { get; set; }
    }
}

namespace Autodesk.ProcessPower.PnP3dCommonUIMgd.Converters
{
    // The converters' namespace as 011 names it in a using; Converter itself is in PnP3dCommonUIMgd.
    internal static class NamespaceMarker { }
}
