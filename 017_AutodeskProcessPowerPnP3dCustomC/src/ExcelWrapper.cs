/*
 * Holds the Excel format version tag, which AddPartProperties adds as a hidden column.
 */
using ClosedXML.Excel;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class ExcelWrapper
    {
        public static string CURRENT_G2_EXCEL_FORMAT_VERSION = "ExcelFormatVersion_2.0";
    }
}
