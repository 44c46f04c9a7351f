/*
 * Holds one spreadsheet's validation outcome: its file name, separate error and warning issue
 * lists, and a summary. The constructor creates all three collections empty, so callers can append
 * to them right away.
 */
using System.Collections.Generic;

namespace CatalogBuilderUI.Validation
{
    public class ExcelReport
    {
        public string FileName { get; set; }
        public List<Issue> Errors { get; set; }
        public List<Issue> Warnings { get; set; }
        public Summary ResultSummary { get; set; }

        public ExcelReport(string excelFileName)
        {
            FileName = excelFileName;
            Errors = new List<Issue>();
            Warnings = new List<Issue>();
            ResultSummary = new Summary();
        }
    }
}
