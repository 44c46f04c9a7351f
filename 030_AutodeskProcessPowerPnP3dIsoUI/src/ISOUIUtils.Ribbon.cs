using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>The area and unit helpers the workspace ribbon calls.</summary>
    public partial class ISOUIUtils
    {
        /// <summary>The ids of the no-draw areas of the current iso drawing.</summary>
        public static ObjectIdCollection GetNodrawAreaIds()
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            foreach (AreaData area in Commands.NoDrawAreas)
                ids.Add(area.m_AreaId);
            return ids;
        }

        /// <summary>Forgets the areas read from the drawing (ReadFromEngine reads them again).</summary>
        public static void ClearCache()
        {
            Commands.DrawArea = new AreaData();
            Commands.NoDrawAreas.Clear();
            Commands.TableAreas.Clear();
            Commands.NAData = null;
            Commands.m_doesDrawAreaExist = false;
            Commands.m_doesNorthArrowExist = false;
        }

        /// <summary>
        /// A size typed in the project's units (a number; imperial also feet and inches, 1'-2 1/2"; metric may end in
        /// "mm") as a number; false for other text, and for a negative size unless allowed.
        /// </summary>
        public static bool ConvertSizeFromUserUnitsToDouble(string text, ref double value, ProjectUnitsType units, bool allowNegative = false)
        {
            string s = (text ?? string.Empty).Trim();
            double d;
            if (units == ProjectUnitsType.Metric)
            {
                if (s.EndsWith("mm", System.StringComparison.OrdinalIgnoreCase))
                    s = s.Substring(0, s.Length - 2).Trim();
                if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return false;
            }
            else
            {
                try { d = Autodesk.AutoCAD.Runtime.Converter.StringToDistance(s); }
                catch (System.FormatException) { return false; }
            }
            if (d < 0 && !allowNegative)
                return false;
            value = d;
            return true;
        }
    }
}
