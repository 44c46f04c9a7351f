using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.Common
{
    public static partial class ExcelUtils
    {
        /// <summary>Whether the workbook's sheet names hold that one (sheet names compare without case, as Excel's do).</summary>
        public static bool HasSheet(List<string> sheetNames, string sheetName)
        {
            return sheetNames != null && sheetNames.Any(name => string.Equals(name, sheetName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
