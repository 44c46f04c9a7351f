using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// One line's row of the line data table (LDT, an Excel sheet): the header names in sheet order, the column of
    /// each name, and the row's values in the order of AtrNames.
    /// </summary>
    public class LDTData
    {
        public List<string> AtrNames { get; } = new List<string>();
        public Dictionary<string, int> ColumnNameToNumberDic { get; } = new Dictionary<string, int>();
        public List<string> Values { get; } = new List<string>();
    }
}
