using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// The class properties page of project setup: what kind a property of a class is, as the pages (074's 3D class
    /// page too) show it.
    /// </summary>
    public class ClassPropertySettingsUserCtrl : UserControl
    {
        /// <summary>
        /// A virtual property: one the class gets from an external database (a column map entry of a reference of the
        /// class's database from the class's table) without a column of its own.
        /// </summary>
        public static bool IsVirtualProperty(PnPTable table, string propertyName)
        {
            if (table == null || string.IsNullOrEmpty(propertyName) || table.AllColumns.Contains(propertyName) || table.Database == null)
                return false;
            PnPXDbReferenceManager mgr = table.Database.XDbReferenceManager;
            return mgr != null && mgr.References != null && mgr.References.Any(r =>
                r.Referencing != null && string.Compare(r.Referencing.TableName, table.Name, StringComparison.OrdinalIgnoreCase) == 0 &&
                r.ColumnMap.Any(e => string.Compare(e.LocalColumn, propertyName, StringComparison.OrdinalIgnoreCase) == 0));
        }

        /// <summary>A calculated property: a column of the class whose value is an expression over its other properties.</summary>
        public static bool IsCalculatedProperty(PnPTable table, string propertyName)
        {
            return table != null && !string.IsNullOrEmpty(propertyName) && table.AllColumns.Contains(propertyName) &&
                table.AllColumns[propertyName].IsExpression;
        }
    }
}
