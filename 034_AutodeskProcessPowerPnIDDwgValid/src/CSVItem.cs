/*
 * Defines one row of a validation CSV report. CSVItem holds five strings, each defaulting to
 * empty, and CSVItemMap binds them to the column headers Files, Objects, Error Type, Error Action
 * and Error Description, so CsvHelper reads and writes those names instead of the property names.
 */
using System;
using CsvHelper;
using CsvHelper.Configuration;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public class CSVItem
    {
        public string FilesName { get; set; } = string.Empty;
        public string ObjectsName { get; set; } = string.Empty;
        public string ErrType { get; set; }  = string.Empty;
        public string ErrAction { get; set; } = string.Empty;
        public string ErrDespName { get; set; } = string.Empty;
    }

    public sealed class CSVItemMap : ClassMap<CSVItem>
    {
        public CSVItemMap()
        {
            Map(m => m.FilesName).Name("Files");
            Map(m => m.ObjectsName).Name("Objects");
            Map(m => m.ErrType).Name("Error Type");
            Map(m => m.ErrAction).Name("Error Action");
            Map(m => m.ErrDespName).Name("Error Description");
        }
    }
}
