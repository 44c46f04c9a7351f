// Stands in for DevExpress.Spreadsheet.Worksheet (DevExpress is not served): a named sheet of rows
// of cell texts.
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Spreadsheet
{
    public class Worksheet
    {
        public Worksheet(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public List<string[]> Rows { get; } = new List<string[]>();

        /// <summary>Replaces this sheet's cells with a copy of the other sheet's.</summary>
        public void CopyFrom(Worksheet source)
        {
            Rows.Clear();
            Rows.AddRange(source.Rows.Select(row => (string[])row.Clone()));
        }
    }
}
