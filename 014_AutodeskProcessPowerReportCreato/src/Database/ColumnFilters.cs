using System.Collections.Generic;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    /// Represents collection of filter and sort order.
    /// </summary>
    internal class ColumnFilters : Dictionary<PropertyDefinition, ColumnInfo>
    {
    }
}
