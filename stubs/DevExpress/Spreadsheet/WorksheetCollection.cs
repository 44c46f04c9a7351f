// Stands in for DevExpress.Spreadsheet.WorksheetCollection (DevExpress is not served).
using System.Collections.ObjectModel;

namespace DevExpress.Spreadsheet
{
    public class WorksheetCollection : Collection<Worksheet>
    {
        public Worksheet Add(string name)
        {
            Worksheet sheet = new Worksheet(name);
            Add(sheet);
            return sheet;
        }
    }
}
